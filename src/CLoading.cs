/*
 * Runs the loading scene that sends the player on to the Lobby scene. Start applies display and
 * frame settings, seeds the stored credits on first launch, shows the lock panel and checks the
 * connection. With no connection the lobby loads at once; otherwise Update waits for the
 * GameSparks service and then StartConnect tries a Facebook login, falling back to a guest login.
 * When the service does not come up in time, the lobby loads offline. After a login, Init fetches
 * the "pack_slots" property and copies its server settings into ObscuredPrefs before the lobby
 * loads.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CLoading : MonoBehaviour
{
    /// <summary>
    /// Grace period in seconds before GameSparks availability is checked at all.
    /// </summary>
    public float MinTimeoutDelayGameSpark = 2f;
    private float MinCurrentTimeoutDelayGameSpark = 0f;
    /// <summary>
    /// Seconds of waiting for GameSparks, counted only after the grace period ends, before giving
    /// up and loading offline.
    /// </summary>
    public float TimeoutDelayGameSpark = 20f;
    private float CurrentTimeoutDelayGameSpark = 0f;
    /// <summary>
    /// Gates all polling in Update; set only by StartLoading and cleared once a connection attempt
    /// or offline start begins.
    /// </summary>
    private bool RunTimeoutDelayGameSpark = false;

    /// <summary>
    /// Credits given on first launch, when no "Credits" key is stored yet.
    /// </summary>
    public int DefaultCredits = 1000;

    public LoginManager m_LoginManager;
    public GameObject LockScreenPanel;

    private void Start()
    {
        RunTimeoutDelayGameSpark = false;

        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Set before the first ObscuredPrefs call below, so that every later read and write uses
        // this key.
        ObscuredPrefs.CryptoKey = CSlotMachineBase.AntiCheatCryptoKey; 

        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;

        Debug.Log("DEFAULT CREDITS");
        // Only a first launch gets the default; an existing balance is kept and only logged.
        if (!ObscuredPrefs.HasKey("Credits"))
        {
            ObscuredPrefs.SetInt("Credits", DefaultCredits);
            ObscuredPrefs.Save();
            Debug.Log("SAVE DEFAULT CREDITS: "+DefaultCredits);
        }
        else
        {
            Debug.Log("Key Credits exists:" + ObscuredPrefs.GetInt("Credits"));
        }

        StartLoading();
    }

    private void StartLoading()
    {
        ShowWaitingPanel();

        // InternetExists is read straight after this call, so the check is treated as finished
        // when the call returns.
        UserManager.Instance.CheckInternetConnection();
        if (UserManager.Instance.InternetExists==true)
        {
            RunTimeoutDelayGameSpark = true;
        }
        else
        {
            Init(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Polling runs only between StartLoading finding a connection and either a connection
        // attempt or the timeout.
        if (RunTimeoutDelayGameSpark == false)
        {
            return;
        }

        // The grace timer keeps growing after it passes, so once the grace period ends every frame
        // checks GS.Available. The timeout clock starts only then: with the defaults, the offline
        // start comes about 2 + 20 = 22 seconds after loading begins.
        MinCurrentTimeoutDelayGameSpark += Time.deltaTime;
        if (MinCurrentTimeoutDelayGameSpark >= MinTimeoutDelayGameSpark)
        {
            if (GameSparks.Core.GS.Available == true)
            {
                // Cleared before StartConnect so the login chain starts only once.
                RunTimeoutDelayGameSpark = false;
                StartConnect();
            }
            else
            {
                CurrentTimeoutDelayGameSpark += Time.deltaTime;
                if (CurrentTimeoutDelayGameSpark > TimeoutDelayGameSpark)
                {
                    RunTimeoutDelayGameSpark = false;
                    Debug.Log("start by timeout " + TimeoutDelayGameSpark);
                    Init(false);
                }
            }

        }  
    }

    private void StartConnect()
    {
        // The stored flag tells CallFBInit whether a Facebook login was saved, and the callback
        // reports whether the login worked.
        bool IsFBLoged = ObscuredPrefs.GetBool("FacebookLoged", false);
        Debug.Log("FacebookLoged=" + IsFBLoged);

        m_LoginManager.CallFBInit(
            (bool IsFBLoggedIn) =>
            {
                if (IsFBLoggedIn == true)
                {
                    Init(IsFBLoggedIn);
                }
                else
                {
                    // A failed Facebook login falls back to a guest login, and the guest result
                    // alone decides Init.
                    m_LoginManager.GuestAutorization(
                       (bool IsGuestLoggedIn) =>
                       {
                           Init(IsGuestLoggedIn);
                       }
                   );
                }
            }, IsFBLoged
        );
    }

    private void ShowWaitingPanel()
    {
        LockScreenPanel.SetActive(true);
    }

    /// <summary>
    /// The argument is the login result, stored through SetLoggedIn. Only when it is true are the
    /// server properties fetched. Lobby loads in every case, after the fetch when there is one.
    /// </summary>
    public void Init(bool _IsInternetAvaible)
    {
        UserManager.Instance.SetLoggedIn(_IsInternetAvaible);

        if (_IsInternetAvaible)
        {
            SetServerProperties(
                (bool IsGameSparkParseOK)=> 
                {
                    if (IsGameSparkParseOK==true)
                    {
                        LoadAndroidFile();
                    }

                    // Lobby loads even when the property fetch fails, so the prefs stored by the
                    // last good fetch stay in use.
                    SceneManager.LoadScene("Lobby");
                }
            );
        }
        else
        {
            SceneManager.LoadScene("Lobby");
        }
    }

    /// <summary>
    /// Reports false, with nothing stored, when GameSparks is unavailable or the request returns
    /// errors. Otherwise each known top-level key found is copied into ObscuredPrefs, and keys that
    /// are absent leave their stored values untouched. The callback gets true after a single Save.
    /// </summary>
    public void SetServerProperties(Action<bool> _Callback)
    {
        if (!GameSparks.Core.GS.Available)
        {
            _Callback(false);
            return;
        }
        new GameSparks.Api.Requests.GetPropertyRequest()
            .SetPropertyShortCode("pack_slots")
            .Send(PropertyResponse => {

				if (PropertyResponse.HasErrors)
				{
					_Callback(false);
					return;
				}

				GSData ServerVariablesData = PropertyResponse.Property;

				if (ServerVariablesData.ContainsKey("RequiredMinVersion"))
				{
					ObscuredPrefs.SetString("RequiredMinVersion", ServerVariablesData.GetString("RequiredMinVersion"));
				}
				
				if (ServerVariablesData.ContainsKey("RecommendedMinVersion"))
				{
					ObscuredPrefs.SetString("RecommendedMinVersion", ServerVariablesData.GetString("RecommendedMinVersion"));
				}
				
				if (ServerVariablesData.ContainsKey("AdsBannerChangePeriod"))
				{
					// The server name AdsBannerChangePeriod is stored under the pref name
					// BannerVerboseRefresh.
					ObscuredPrefs.SetInt("BannerVerboseRefresh", ServerVariablesData.GetInt("AdsBannerChangePeriod").Value);
				}

				if (ServerVariablesData.ContainsKey("AdsBonusVideoRewardCredits"))
				{
					ObscuredPrefs.SetInt("AdsBonusVideoRewardCredits", ServerVariablesData.GetInt("AdsBonusVideoRewardCredits").Value);
				}

				if (ServerVariablesData.ContainsKey("slot_update_url"))
				{
					ObscuredPrefs.SetString("SlotUpdateUrl", ServerVariablesData.GetString("slot_update_url"));
				}

				if (ServerVariablesData.ContainsKey("image_update_recommended_url"))
				{
					ObscuredPrefs.SetString("ImageUpdateRecommendedUrl", ServerVariablesData.GetString("image_update_recommended_url"));
				}

				if (ServerVariablesData.ContainsKey("image_update_required_url"))
				{
					ObscuredPrefs.SetString("ImageUpdateRequiredUrl", ServerVariablesData.GetString("image_update_required_url"));
				}

				if (ServerVariablesData.ContainsKey("text_update_recommended"))
				{
					ObscuredPrefs.SetString("UpdateRecommendedText", ServerVariablesData.GetString("text_update_recommended"));
				}
				
				if (ServerVariablesData.ContainsKey("text_update_required"))
				{
					ObscuredPrefs.SetString("UpdateRequiredText", ServerVariablesData.GetString("text_update_required"));
				}
				
				List<SlotStoreFileMibevel> SlotStoreFiles = new List<SlotStoreFileMibevel>();
				// Each nested GSData entry describes one slot machine, and entries of any other
				// type are skipped.
				foreach (KeyValuePair<string, object> SlotData in ServerVariablesData.BaseData)
				{
					if (SlotData.Value.GetType() != typeof(GSData))
					{
						continue;
					}

					// Defaults for this slot when the server omits a field. For example, an entry
					// with only SceneName and MaxLines 20 stores MaxLines 20, SpinRandMin 10,
					// SpinRandMax 15, ChanceScatterInBonus 5 and ShowReal false.
					string SceneName = string.Empty;
					int MaxLines = 15;
					int SpinRandMin = 10;
					int SpinRandMax = 15;
					int ChanceScatterInBonus = 5;
					bool ShowReal = false;

					GSData SlotVariablesData = SlotData.Value as GSData;

					if (SlotVariablesData.ContainsKey("SceneName"))
					{
						if (SlotVariablesData.ContainsKey("SceneName"))
						{
							SceneName = SlotVariablesData.GetString("SceneName");
						}
						if (SlotVariablesData.ContainsKey("MaxLines"))
						{
							MaxLines = SlotVariablesData.GetInt("MaxLines").Value;
						}
						if (SlotVariablesData.ContainsKey("SpinRandMin"))
						{
							SpinRandMin = SlotVariablesData.GetInt("SpinRandMin").Value;
						}
						if (SlotVariablesData.ContainsKey("SpinRandMax"))
						{
							SpinRandMax = SlotVariablesData.GetInt("SpinRandMax").Value;
						}
						if (SlotVariablesData.ContainsKey("ChanceScatterInBonus"))
						{
							ChanceScatterInBonus = SlotVariablesData.GetInt("ChanceScatterInBonus").Value;
						}
						if (SlotVariablesData.ContainsKey("ShowReal"))
						{
							ShowReal = SlotVariablesData.GetBoolean("ShowReal").Value;
						}
						// Only the slot whose SceneName equals UserManager's SlotSceneName reaches
						// the prefs. If several entries match, the last one enumerated wins, and
						// with no match the per-slot prefs keep their earlier values.
						if (UserManager.Instance.SlotSceneName == SceneName)
						{
							ObscuredPrefs.SetInt("MaxLines", MaxLines);
							ObscuredPrefs.SetInt("SpinRandMin", SpinRandMin);
							ObscuredPrefs.SetInt("SpinRandMax", SpinRandMax);
							ObscuredPrefs.SetInt("ChanceScatterInBonus", ChanceScatterInBonus);
							ObscuredPrefs.SetBool("ShowReal", ShowReal);
					}
					}
				}
				ObscuredPrefs.Save();

				_Callback(true);
            });
    }

    private void LoadAndroidFile()
    {
    }

    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }
}
