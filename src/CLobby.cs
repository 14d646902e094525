/*
 * Controls the lobby scene. On start it logs an analytics event, refreshes the tournament badge
 * and loads the StartApp ad. Quitting logs an exit event, shows that ad and then closes the
 * application after a short delay.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CLobby : MonoBehaviour
{
    public bool RequiredInternet;
    public MenuControllerScript MenuController;
    public Canvas CanvasLoader;
    public Canvas CanvasBase;

    public GameObject LockScreenPanel;

    public AudioClip ButtonClick;

    public GoogleAnalyticsV3 GoogleAnalytic;

    /// <summary>
    /// Seconds between showing the exit ad and calling Application.Quit.
    /// </summary>
    private float QuitTimeout = 0.3f;

    private bool m_IsApplicationExiting = false;

    public LoginManager m_LoginManager;
    public Text DebugText;

    private bool m_NeedLoadTournamentHistory = false;

    public Image TornamentNotification;
    public Text TornamentNotificationText;
    public Image FreeCreditsNotification;
    public Text FreeCreditsNotificationText;

    

    // Start is called before the first frame update
    private void Start()
    {
        GoogleAnalytic.LogEvent(Application.productName, "MainMenu", "Start", 1);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;

        UpdateNotification();

        LoadStartApp();
    }

    public void ExitGame()
    {
        GoogleAnalytic.LogEvent(Application.productName, "MainMenu", "Exit", 1);
        m_IsApplicationExiting = true;
        ShowStartApp();
        // Quit runs in a coroutine on this component, so it needs this object to stay active for
        // QuitTimeout seconds.
        StartCoroutine(DelayAction(QuitTimeout, () => {  
            Application.Quit();
        }));
    }

	void LoadStartApp()
	{
		StartApp.StartAppWrapper.loadAd();
		StartApp.StartAppWrapper.init();
	}

	void ShowStartApp()
	{
		StartApp.StartAppWrapper.showAd();
	}

	private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Asks UserManager for the tournament notification count and updates the badge in the
    /// callback. Zero hides the badge, and any other count shows it with the number as text, such
    /// as "3", and marks tournament history as needing a load.
    /// </summary>
    public void UpdateNotification()
    {
        UserManager.Instance.GetTornamentNotificationsCount
                (
                    (int NotificationsCount) =>
                    {
                        if (NotificationsCount == 0)
                        {
                            TornamentNotification.gameObject.SetActive(false);
                        }
                        else
                        {
                            TornamentNotification.gameObject.SetActive(true);
                            TornamentNotificationText.text = Convert.ToString(NotificationsCount);

                            m_NeedLoadTournamentHistory = true;
                        }
                    }
                );
    }

    [HideInInspector]
    public bool m_CanShowStartAppAds = true;
}
