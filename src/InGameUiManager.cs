using UnityEngine;

/// <summary>
/// The game play scene's screens (InGameScreens values index screens)
/// </summary>
public class InGameUiManager : MonoBehaviour
{
    public static InGameUiManager instance;
    public GameObject[] screens;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    public void DestroyOldScreen(InGameScreens screen)
    {
        if ((int)screen < screens.Length)
            screens[(int)screen].SetActive(false);
    }
}
