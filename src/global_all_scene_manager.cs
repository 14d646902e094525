using UnityEngine;

/// <summary>
/// Keeps the downloaded games' prefabs across scenes; a slot is a gameassetsdownloadlist value
/// (0 rummy, 1 teen patti)
/// </summary>
public class global_all_scene_manager : MonoBehaviour
{
    public static global_all_scene_manager instance;
    public GameObject[] assetsbundlelistgameobject = new GameObject[14];

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }
}
