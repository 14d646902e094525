using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player profile screen: shows the profile picture once it is downloaded
/// </summary>
public class PlayerProfileManager : MonoBehaviour
{
    public static PlayerProfileManager instance;
    public GameObject profileImage;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    public void OnProfileDownloaded()
    {
        profileImage.transform.Find("Mask/Photo").GetComponent<RawImage>().texture = GlobalGameManager.playerProfileImage;
    }
}
