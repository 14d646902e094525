using UnityEngine;

/// <summary>
/// The registration screen: shows its page (a UIScreenState number: register, log in, OTP)
/// </summary>
public class RegistrationManager : MonoBehaviour
{
    public static RegistrationManager instance;
    public GameObject[] pages;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    public void ShowScreen(string screenState)
    {
        int index = int.Parse(screenState);
        for (int i = 0; i < pages.Length; i++)
            pages[i].SetActive(i == index);
    }

    /// <summary>
    /// Hides the pages shown; true when any was shown, so the caller waits for it to go
    /// </summary>
    public bool DestroyAllScreen()
    {
        bool isAnyShown = false;
        foreach (GameObject page in pages)
        {
            if (page.activeSelf)
            {
                isAnyShown = true;
                page.SetActive(false);
            }
        }
        return isAnyShown;
    }
}
