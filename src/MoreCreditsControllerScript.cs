/*
 * Runs the free-credits panel. It fetches reward amounts from the "FreeCredits" server property,
 * asks server events how long remains on the fortune-wheel and hourly timers, and counts those
 * timers down each frame until their buttons unlock. The hourly claim and the rewarded video add
 * credits through the menu's AddCredits, while the fortune button loads its own scene.
 * InitMoreCreditsController must run first, since it stores the MenuController the handlers use.
 * When offline, or when the property request fails, all four buttons are disabled and show
 * placeholder captions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using System;

using GameSparks;
using GameSparks.Api;
using GameSparks.Core;
using GameSparks.Platforms.DesktopPC;

using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

using ZalsaNia;

public class MoreCreditsControllerScript : MonoBehaviour
{
    #region Interface


    //Assotiated refs
    [HideInInspector]
	public MenuControllerScript MenuController = null;


    // Buttons
    public Button ReelFortuneButton = null;
    public Button EveryHourButton = null;
    public Button OfferButton = null;
    public Button VideoRewardButton = null;


    // Captions
    public Text ReelFortuneCaptionTimerText = null;
    public Text ReelFortuneCaptionTimerValue = null;
    public Text ReelFortuneCaptionReadyText = null;

    public Text EveryHourCaptionTimerText = null;
    public Text EveryHourCaptionTimerValue = null;
    public Text EveryHourCaptionReadyText = null;

    public Text OfferCaptionReadyText = null;
    public Text VideoCaptionReadyText = null;

    public Text OfferCaptionButtonText = null;
    public Text VideoCaptionButtonText = null;

    #endregion

    /// <summary>
    /// Server times arrive in milliseconds, and dividing by this value turns them into seconds for
    /// the countdowns.
    /// </summary>
    int MsecInSec = 1000;

    // Timer state
    private float m_FortuneWheelTime = 0f;
    /// <summary>
    /// Seconds left on each countdown, for this field and m_FortuneWheelTime. Update ticks a timer
    /// only while it is above zero.
    /// </summary>
    private float m_EveryHourTime = 0f;

    // Reward get from server
    private int m_EveryHourReward = 0;
    private int m_WatchVideoReward = 0;
    private int m_GetOfferReward = 0;

    /// <summary>
	/// Init button values
	/// </summary>
	public void InitMoreCreditsController(MenuControllerScript Delegate)
    {
        MenuController = Delegate;


        // When offline no request is sent, and the panel stays disabled.
        if (!UserManager.Instance.InternetExists)
        {
            DisabledAllButtons();
            return;
        }

        // Get free credits rewards from server
        new GameSparks.Api.Requests.GetPropertyRequest().SetPropertyShortCode("FreeCredits").Send((GameSparks.Api.Responses.GetPropertyResponse PropertyResponse) =>
        {
            if (PropertyResponse.HasErrors)
            {
                DisabledAllButtons();
                return;
            }

            // The offer and video buttons are enabled only on this success path. The two timed
            // buttons take their state from the server queries called below.
            OfferButton.interactable = true;
            VideoRewardButton.interactable = true;

            GSData Properties = PropertyResponse.Property; // json object

            // Each reward sits under its own key and is read as its Reward value, so all three
            // keys must be present.
            GSData EveryHourData = Properties.GetGSData("EveryHour");
            m_EveryHourReward = (int)EveryHourData.GetInt("Reward");

            GSData WatchVideoData = Properties.GetGSData("WatchVideo");
            m_WatchVideoReward = (int)WatchVideoData.GetInt("Reward");

            GSData GetOfferData = Properties.GetGSData("GetOffer");
            m_GetOfferReward = (int)GetOfferData.GetInt("Reward");

            UpdateFortuneWheelButtonState();
            UpdateEveryHourButtonState();
        });
    }


    /// <summary>
    /// Formats time as hours, minutes and seconds
    /// </summary> 
    private string GetTimeText(float _TimeInSec)
    {
        // Negative input shows as zero. TimeSpan.Hours is the hours within a day, so 3725 seconds
        // gives 01:02:05, and a span of a day or more shows only the hours past whole days.
        if (_TimeInSec < 0)
            _TimeInSec = 0;

        TimeSpan t = TimeSpan.FromSeconds(_TimeInSec);
        return string.Format("{0:D2}:{1:D2}:{2:D2}",
                        t.Hours,
                        t.Minutes,
                        t.Seconds);
    }


    /// <summary>
    /// Formats time, leaving out hours when there are none
    /// </summary> 
    private string GetTimeTextShort(float _TimeInSec)
    {
        if (_TimeInSec < 0)
            _TimeInSec = 0;

        TimeSpan t = TimeSpan.FromSeconds(_TimeInSec);

        // Under an hour the hours field is left out: 125 seconds shows 02:05, while 3725 seconds
        // shows 01:02:05.
        if (t.Hours == 0)
            return string.Format("{0:D2}:{1:D2}",
                t.Minutes,
                t.Seconds);
        else
        {
            return string.Format("{0:D2}:{1:D2}:{2:D2}",
                t.Hours,
                t.Minutes,
                t.Seconds);
        }
    }


    /// <summary>
    /// Update Fortune Wheel Button State
    /// </summary>
    private void UpdateFortuneWheelButtonState()
    {
		// Asks the server for the spin period and the time since the last spin, both in ms. Once
		// the elapsed time exceeds the period, the button unlocks with the ready caption.
		// Otherwise the remainder becomes the countdown: a period of 3,600,000 with 3,000,000
		// elapsed gives 600 s, shown as 00:10:00. An error response changes nothing.
		new GameSparks.Api.Requests.LogEventRequest()
			.SetEventKey("USER_FREE_CREDITS_FORTUNE_GET_SPIN_TIME")
			.Send((response) => {
				if (!response.HasErrors)
				{
					GSData scriptData = response.ScriptData;

					//Get data acquired from cloud function LogEventRequest_USER_FREE_CREDITS_FORTUNE_GET_SPIN_TIME
					long SpinPeriod = (long)scriptData.GetLong("FortuneSpinPeriod");
					long DeltaTime = (long)scriptData.GetLong("FortuneSpinDeltaTime");

					if (DeltaTime > SpinPeriod)
					{
						m_FortuneWheelTime = 0f;

						ReelFortuneButton.interactable = true;

						ReelFortuneCaptionTimerText.gameObject.SetActive(false);
						ReelFortuneCaptionTimerValue.gameObject.SetActive(false);

						ReelFortuneCaptionReadyText.gameObject.SetActive(true);
					}
					else
					{
						m_FortuneWheelTime = (float)(SpinPeriod - DeltaTime) / (float)MsecInSec;

						ReelFortuneButton.interactable = false;

						ReelFortuneCaptionTimerText.gameObject.SetActive(true);
						ReelFortuneCaptionTimerValue.gameObject.SetActive(true);

						ReelFortuneCaptionReadyText.gameObject.SetActive(false);
					}

					ReelFortuneCaptionTimerValue.text = GetTimeText(m_FortuneWheelTime);
				}
			});
    }


    /// <summary>
    /// Update Every Hour Button State
    /// </summary>
    private void UpdateEveryHourButtonState()
    {
		// Same logic as the fortune query, using the hourly period and the short format, so 600 s
		// reads 10:00.
		new GameSparks.Api.Requests.LogEventRequest()
			.SetEventKey("USER_FREE_CREDITS_EVERY_HOUR_GET_TIME")
			.Send((response) => {
				if (!response.HasErrors)
				{
					GSData scriptData = response.ScriptData;

					//Get data acquired from cloud function LogEventRequest_USER_FREE_CREDITS_EVERY_HOUR_GET_TIME
					long SpinPeriod = (long)scriptData.GetLong("EveryHourPeriod");
					long DeltaTime = (long)scriptData.GetLong("EveryHourDeltaTime");

					if (DeltaTime > SpinPeriod)
					{
						m_EveryHourTime = 0f;

						EveryHourButton.interactable = true;

						EveryHourCaptionTimerText.gameObject.SetActive(false);
						EveryHourCaptionTimerValue.gameObject.SetActive(false);

						EveryHourCaptionReadyText.gameObject.SetActive(true);
					}
					else
					{
						m_EveryHourTime = (float)(SpinPeriod - DeltaTime) / (float)MsecInSec;

						EveryHourButton.interactable = false;

						EveryHourCaptionTimerText.gameObject.SetActive(true);
						EveryHourCaptionTimerValue.gameObject.SetActive(true);

						EveryHourCaptionReadyText.gameObject.SetActive(false);
					}

					EveryHourCaptionTimerValue.text = GetTimeTextShort(m_EveryHourTime);
				}
			});
    }


    /// <summary>
    /// Counts each active timer down by frame time and refreshes its caption. On crossing zero the
    /// button is enabled, the caption shows zeros because formatting clamps negatives, and the
    /// timer stops ticking.
    /// </summary>
    private void Update()
    {
        // EveryHour 

        if (m_EveryHourTime > 0)
        {
            m_EveryHourTime -= Time.deltaTime;
            EveryHourCaptionTimerValue.text = GetTimeTextShort(m_EveryHourTime);
            if (m_EveryHourTime <= 0)
                EveryHourButton.interactable = true;

        }

        //timer value decrements at every update cycle
        // ReelFortune

        if (m_FortuneWheelTime > 0)
        {
            m_FortuneWheelTime -= Time.deltaTime;
            ReelFortuneCaptionTimerValue.text = GetTimeText(m_FortuneWheelTime);
            if (m_FortuneWheelTime <= 0)
                ReelFortuneButton.interactable = true;
        }
    }


    /// <summary>
    /// Callbacks
    /// </summary>
    public void OnReelFortuneButtonPressed()
    {
        //Pressing button loads Fortune wheel scene
        SceneManager.LoadScene("FortuneWheel");
    }

    public void OnEveryHourButtonPressed()
    {
        // The button stays disabled while the claim is sent; credits are added and saved only after
        // the server records the claim, and a failed request enables the button again.
        EveryHourButton.interactable = false;

		new GameSparks.Api.Requests.LogEventRequest()
			.SetEventKey("USER_FREE_CREDITS_EVERY_HOUR_SET_TIME")
			.Send((response) => {
				if (!response.HasErrors)
				{
					// Querying again after the claim restarts the hourly countdown from the
					// server's new elapsed time.
					MenuController.AddCredits(m_EveryHourReward, true, true);
					UpdateEveryHourButtonState();
				}
				else
				{
					EveryHourButton.interactable = true;
				}
			});
    }
    
    /// <summary>
    /// Holds the ad flag false while the video plays and restores it in the callback. Credits come
    /// from UserManager.AdsBonusVideoRewardCredits and are added only when the callback reports
    /// true.
    /// </summary>
    public void OnVideoRewardButtonPressed()
    {
        MenuController.LobbyController.m_CanShowStartAppAds = false;
        Ads.Instance.RewardedVideo.Show((bool Value) => 
        {
            if (Value)
            {
                MenuController.AddCredits((int)UserManager.Instance.AdsBonusVideoRewardCredits, true, true);
            }

            MenuController.LobbyController.m_CanShowStartAppAds = true;
        });
    }

    /// <summary>
    /// This method sets the ad flag false and does not restore it.
    /// </summary>
    public void OnOfferButtonPressed()
    {
        MenuController.LobbyController.m_CanShowStartAppAds = false;
        Ads.Instance.OfferWall.Show();
    }

    /// <summary>
    /// Used when offline or after a failed property request. The "-----" placeholders replace both
    /// timer values and the offer and video button captions.
    /// </summary>
    private void DisabledAllButtons()
    {
        EveryHourButton.interactable = false;
        EveryHourCaptionTimerValue.text = "-----";

        ReelFortuneButton.interactable = false;
        ReelFortuneCaptionTimerValue.text = "-----";

        OfferButton.interactable = false;
        OfferCaptionButtonText.text = "-----";

        VideoRewardButton.interactable = false;
        VideoCaptionButtonText.text = "-----";
    }
}
