/*
 * Runs a 15-slot prize wheel whose spins are limited by a cooldown. On Start it requests the prize
 * list and writes the prizes onto the wheel's child labels. It then sends a login request only to
 * read the last spin date, from which SetTimer decides whether a spin is available or a countdown
 * starts. A spin picks a random slot, tweens the wheel onto it, and when the tween ends starts a
 * thirty-minute countdown and posts the slot's coin value as a reward. Every server reply arrives
 * at OnServerResponseFound, which dispatches on the request type.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;
public class FortuneWheelScript : MonoBehaviour
{
    public Transform wheel;
    public Text remainingTimeText;
    /// <summary>
    /// Each slot covers 360 / 15 = 24 degrees, the step Spin uses per column index, and the wheel
    /// needs at least this many children because Spin picks an index below this count.
    /// </summary>
    const int TOTAL_COLUMNS_IN_WHEEL = 15;
    Quaternion inititalWheelRotation;
    int columnIndex;
    const float duration = 5f;
    const int numberOfRounds = 5;
    bool isSpinning;
    System.TimeSpan oneSecond = new System.TimeSpan(0, 0, 1);
    /// <summary>
    /// The starting value is replaced by SetTimer or Spin before the countdown normally runs, and
    /// it is also the value OnDestroy writes to PlayerPrefs.
    /// </summary>
    System.TimeSpan remainigTime = new System.TimeSpan(0, 0, 20);

    const string PREFS_KEY = "spinRemainingTime";
    /// <summary>
    /// Stays false until SetTimer or UpdateTime finds one second or less remaining, so no spin is
    /// possible before the server replies.
    /// </summary>
    bool isSpinAvailable;

    public List<int> prizes;

    /// <summary>
    /// Parsed from the spun slot's label; a value of 0 makes the reward reply show a consolation
    /// message instead of the server's text.
    /// </summary>
    int prizeCoins;

    /// <summary>
    /// int.Parse throws on a label it cannot read, such as an empty one, before any request is
    /// sent; the loading screen stays up until the AddRewardCoins reply is handled.
    /// </summary>
    void AddRewardCoins(string coins)
    {
        Debug.Log("Adding Reward of " + coins);
        prizeCoins = int.Parse(coins);
        AddRewardData postData = new AddRewardData()
        {
            userId = GlobalGameManager.USER_ID + "",
            coins = coins

        };
        string jsonData = JsonMapper.ToJson(postData);

        MainMenuController.instance.ToggleScreen(global::ScreenType.LOADING, true, true);
        WebServices.instance.SendRequest(RequestType.AddRewardCoins, jsonData, true, true, OnServerResponseFound, null, null);
    }
    /// <summary>
    /// Only "spin" and "close" are handled; any other event name is just logged as an error.
    /// </summary>
    public void OnClickOnButton(string eventName)
    {
        if (eventName == "spin")
        {
            Spin();
        }
        else if (eventName == "close")
        {
            MainMenuController.instance.DestroyOldScreens(global::ScreenType.FORTUNE_WHEEL, true);
        }
        else
        {
            Debug.LogError("Unhandled event found " + eventName);
        }
    }


    private int GetElderSiblingIndex(int difference, int fromSilblingIndex, Transform originalSibling)
    {
        fromSilblingIndex -= 3;
        if (fromSilblingIndex < 0)
        {
            fromSilblingIndex = originalSibling.parent.childCount + fromSilblingIndex;
        }
        return fromSilblingIndex;
    }
    /// <summary>
    /// Captures the starting rotation so each spin can reset to it, then begins the prizes, login
    /// and timer request chain.
    /// </summary>
    private void Start()
    {
        remainingTimeText.text = "";
        inititalWheelRotation = wheel.transform.rotation;
        GetSpinPrizes();
    }

    /// <summary>
    /// Ignored while a tween runs or before the cooldown ends; clearing isSpinAvailable at once
    /// blocks a second spin until a new countdown finishes.
    /// </summary>
    private void Spin()
    {
        if (isSpinning || !isSpinAvailable)
        {
            return;
        }


        isSpinning = true;
        isSpinAvailable = false;
        // Random.Range with int bounds excludes the upper bound, giving an index from 0 to 14.
        columnIndex = UnityEngine.Random.Range(0, TOTAL_COLUMNS_IN_WHEEL);
        var transform = wheel.GetChild(columnIndex).Find("Text");
        var text = transform.GetComponent<Text>();
        // The reward is whatever text the chosen slot shows, captured before the tween starts.
        string coin = text.text;



        // Resetting first makes the added angle relative to the same start every time; without it
        // the offset would pile onto the previous spin's end position.
        wheel.rotation = inititalWheelRotation;
        // Five full turns plus 24 degrees per slot; for example, column 3 gives 72 + 1800 = 1872
        // degrees added about the local forward axis over five seconds.
        float angle = 24 * columnIndex + (5 * 360);
        wheel.DORotate(Vector3.forward * angle, duration, RotateMode.LocalAxisAdd).OnComplete(() =>
        {
            isSpinning = false;
            // After a spin the cooldown is thirty minutes, not the 24 hours SetTimer derives from
            // the server date.
            remainigTime = new System.TimeSpan(0, 30, 0);
            ToggleCountDown(true);
            AddRewardCoins(coin);

        });
    }

    /// <summary>
    /// Editor-only shortcut: pressing A sets and saves a two-second countdown, so the spin becomes
    /// available again almost at once.
    /// </summary>
    void Update()
    {
        if (Application.isEditor && Input.GetKeyDown(KeyCode.A))
        {
            Debug.LogError(remainigTime);
            remainigTime = new System.TimeSpan(0, 0, 2);
            isSpinning = false;
            ToggleCountDown(true);
            PlayerPrefs.SetString(PREFS_KEY, remainigTime.ToString());
        }
    }

    /// <summary>
    /// First step of the chain; the reply is handled in the GetSpinWheelPrizes branch of
    /// OnServerResponseFound.
    /// </summary>
    private void GetSpinPrizes()
    {
        MainMenuController.instance.ToggleScreen(global::ScreenType.LOADING, true, true);
        WebServices.instance.SendRequest(RequestType.GetSpinWheelPrizes, "{}", true, true, OnServerResponseFound, null, null);
    }

    /// <summary>
    /// Builds a Login request from the stored player details, and its reply carries lastSpinDate,
    /// which feeds SetTimer. Mobile logins send the number and password, while other logins send
    /// the social id in both fields.
    /// </summary>
    void GetServerTime()
    {
        string postData;

        PlayerPersonalDetails playerData = GlobalGameManager.instance.GetPlayerPersonalDetails();

        LoginData details = new LoginData();
        LoginType currentLoginType = GlobalGameManager.instance.GetLoginType();
        details.email = currentLoginType == LoginType.MobileNo ? playerData.mobileNo : playerData.socialId;
        details.password = currentLoginType == LoginType.MobileNo ? playerData.password : playerData.socialId;
        details.LoginType = currentLoginType == LoginType.MobileNo ? "phone" : "Facebook";
        details.deviceId = GlobalGameManager.instance.GetDeviceId();


        postData = JsonMapper.ToJson(details);

        MainMenuController.instance.ToggleScreen(global::ScreenType.LOADING, true, true);
        WebServices.instance.SendRequest(RequestType.Login, postData, true, true, OnServerResponseFound, null, null);
    }

    /// <summary>
    /// An empty list returns before GetServerTime, so the timer is never set and spinning stays
    /// unavailable.
    /// </summary>
    void UpdatePrizes()
    {
        if (prizes.Count == 0)
        {
            return;
        }
        // Slots beyond the list's length get a random entry from it; with 10 prizes and 15
        // children, slots 10 to 14 repeat random prizes.
        for (int i = 0; i < wheel.childCount; i++)
        {
            string currentPrize = "";
            if (i <= prizes.Count - 1)
            {
                currentPrize = prizes[i] + "";
            }
            else
            {
                currentPrize = prizes[UnityEngine.Random.Range(0, prizes.Count)] + "";
            }
            var transform = wheel.GetChild(i).Find("Text");
            var text = transform.GetComponent<Text>();
            text.text = currentPrize;
        }

        GetServerTime();
    }
    /// <summary>
    /// When errorMessage is non-empty or the response is empty, the loading screen is closed and
    /// processing ends before any request-specific branch runs.
    /// </summary>
    public void OnServerResponseFound(RequestType requestCode, string serverResponse, bool isShowErrorMessage, string errorMessage)
    {
        Debug.Log("Enter in method OnServerResponseFound serverResponse = " + serverResponse + " requestCode = " + requestCode);

        if (!string.IsNullOrEmpty(errorMessage))
        {
            if (isShowErrorMessage)
            {
                if (string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = "Server response not found.";
                }
                MainMenuController.instance.ShowMessage(errorMessage, null);
            }
            MainMenuController.instance.DestroyOldScreens(global::ScreenType.LOADING);

            return;
        }

        if (string.IsNullOrEmpty(serverResponse))
        {
            MainMenuController.instance.DestroyOldScreens(global::ScreenType.LOADING);
            MainMenuController.instance.ShowMessage("Server response not found.", null);
            return;
        }

        if (requestCode == RequestType.Login)
        {
            MainMenuController.instance.DestroyOldScreens(global::ScreenType.LOADING);


            Debug.Log(serverResponse);
            JsonData jsonData = JsonMapper.ToObject(serverResponse);
            if (jsonData["status"].Equals(true)) //Login Success
            {

                string timer = jsonData["result"]["lastSpinDate"].ToString();


                SetTimer(timer);

            }
            else
            {
                string errorMesssgae = "";
                // The key is chosen by a substring test on the raw reply text, so a reply
                // containing "response" anywhere makes it read the response field.
                if (serverResponse.Contains("response"))
                {
                    errorMesssgae = jsonData["response"].ToString();
                }
                else
                {
                    errorMesssgae = jsonData["message"].ToString();
                }
                if (errorMesssgae.Contains("User Not Verified"))
                {
                    string emailId = jsonData["result"][0]["emailId"].ToString();
                }
                else if (errorMesssgae.Contains("User is blocked by admin"))
                {
                    // Blocked users get a two-button dialog whose confirm action opens the portal
                    // URL.
                    MainMenuController.instance.ShowMessage(errorMesssgae + " get in touch with us to unblock your record", () =>
                    {

                        Application.OpenURL(GlobalGameManager.instance.GetPortalURL());
                        return;

                    }, () => { }, "Contact Us", "Cancel"); ;
                }
                else if (!errorMesssgae.Contains("Device Id not matched") && isShowErrorMessage && errorMesssgae.Length > 0)
                {
                    MainMenuController.instance.ShowMessage(errorMesssgae, null);
                }
            }

            return;
        }
        if (requestCode == RequestType.AddRewardCoins)
        {
            MainMenuController.instance.DestroyOldScreens(global::ScreenType.LOADING);

            JsonData jsonData = JsonMapper.ToObject(serverResponse);

            // A reply without a message field is treated as failure: a generic notice appears, and
            // dismissing it closes the wheel and refreshes user records.
            if (!serverResponse.Contains("message"))
            {
                MainMenuController.instance.ShowMessage("Something went wrong.", () =>
                               {
                                   OnClickOnButton("close");
                                   MainMenuController.instance.FetchUserRecords();

                               });
                return;

            }

            string value = "";

            if (prizeCoins == 0)
            {
                value = "Better luck next time!";
            }
            else
            {
                value = jsonData["message"].ToString();
            }

            // Dismissing the message closes the wheel and refreshes the user's records.
            MainMenuController.instance.ShowMessage(value, () =>
            {
                OnClickOnButton("close");
                MainMenuController.instance.FetchUserRecords();

            });

            return;
        }
        if (requestCode == RequestType.GetSpinWheelPrizes)
        {
            MainMenuController.instance.DestroyOldScreens(global::ScreenType.LOADING);
            Debug.Log(serverResponse);
            JsonData jsonData = JsonMapper.ToObject(serverResponse);
            // A failed status shows the server message and hides the wheel screen when the message
            // is dismissed.
            if (!jsonData["status"].Equals(true))
            {
                MainMenuController.instance.ShowMessage(jsonData["message"].ToString(), () =>
                {
                    MainMenuController.instance.ToggleScreen(ScreenType.FORTUNE_WHEEL, false, true);

                });
                return;
            }

            prizes = new List<int>();

            int count = jsonData["result"].Count;

            // Caps parsing at 15 entries, so any further prizes in a longer result list are
            // ignored.
            int max = count >= TOTAL_COLUMNS_IN_WHEEL ? TOTAL_COLUMNS_IN_WHEEL : count;
            for (int i = 0; i < max; i++)
            {

                string value = jsonData["result"][i]["value"].ToString();
                prizes.Add(int.Parse(value));
            }

            UpdatePrizes();

            return;
        }

        Debug.LogError("Unhandled Server response " + requestCode);

    }
    /// <summary>
    /// Remaining time is 24 hours minus the time since the last spin; a spin 10 hours ago leaves 14
    /// hours and starts the countdown. An empty or zeroed date gives zero remaining, so spinning is
    /// available.
    /// </summary>
    private void SetTimer(string serverTimer)
    {
        if (serverTimer == "" ||
            serverTimer == "0000-00-00 00:00:00")
        {
            remainigTime = new System.TimeSpan(0, 0, 0);
        }
        else
        {
            remainigTime = new System.TimeSpan(24, 0, 0) - (System.DateTime.Now - DateTime.Parse(serverTimer)); // 24 Hours
        }
        if (remainigTime.TotalSeconds <= 1)
        {
            ToggleSpinAvailable(true);
        }
        else
        {
            ToggleSpinAvailable(false);
            ToggleCountDown(true);
        }
    }
    /// <summary>
    /// Starts or stops a one-second repeating call of UpdateTime by method name; the IsInvoking
    /// checks stop a second start from doubling the tick rate.
    /// </summary>
    void ToggleCountDown(bool isStart)
    {
        if (isStart)
        {
            if (!IsInvoking("UpdateTime")) { InvokeRepeating("UpdateTime", 1f, 1f); }
        }
        else
        {
            if (IsInvoking("UpdateTime")) { CancelInvoke("UpdateTime"); }
        }
    }

    /// <summary>
    /// Counts down one second per call and shows hours, minutes and seconds without zero padding,
    /// such as 0:5:9; at one second or less it stops itself and enables spinning.
    /// </summary>
    void UpdateTime()
    {
        remainigTime = remainigTime.Subtract(oneSecond);
        remainingTimeText.text = "Please come back after " +
            remainigTime.Hours + ":" +
            remainigTime.Minutes + ":" +
            remainigTime.Seconds;
        if (remainigTime.TotalSeconds <= 1)
        {
            ToggleCountDown(false);
            ToggleSpinAvailable(true);
        }
    }
    /// <summary>
    /// Stores the remaining time as TimeSpan text under PREFS_KEY when the object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        PlayerPrefs.SetString(PREFS_KEY, remainigTime.ToString());
    }
    /// <summary>
    /// Passing false only clears the flag; the label keeps whatever text the countdown last wrote.
    /// </summary>
    void ToggleSpinAvailable(bool isShow)
    {
        isSpinAvailable = isShow;
        if (isShow)
        {
            remainingTimeText.text = "Spin is Available";
        }
    }
}
