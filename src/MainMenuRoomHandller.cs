/*
 * Runs the main menu's room and game-list screen. On Start it fills four parallel float lists from
 * a bets JSON string held by a data manager. It then checks each downloadable game in a fixed
 * order: when the game's PlayerPrefs key exists, it hides the icon's "download" child and, if that
 * game's slot in the scene manager's asset-bundle list is null, starts a coroutine to fetch the
 * bundle; when the key is missing, it clears that bundle's cached versions instead. The play
 * handlers check OTP verification and connectivity before setting the global game mode and
 * switching screens. Room details arrive through OnServerResponseFound, which turns each LitJson
 * room entry into RoomData with fallback defaults, sorts the rooms and switches to online mode,
 * while ShowRooms polls connectivity every two seconds while offline.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using LitJson;
using UnityEngine.UI;
using tp.BetCoin;
using System;


#region Serializable Classes

/// <summary>
/// A Unity-serializable record that pairs a player count with a list of Player entries; nothing in
/// this class reads or writes it.
/// </summary>
[System.Serializable]
public class MatchData
{
    public int numberOfPlayers;
    public List<Player> players;
}

#endregion

/// <summary>
/// Exposes its latest instance through a static field so that other menu code can reach it without
/// a scene lookup.
/// </summary>
public class MainMenuRoomHandller : MonoBehaviour
{
   
    #region Public Variables

    /// <summary>
    /// The four lists are parallel: set_bets fills index i of each from the same boot_data entry,
    /// so they always have the same length after a successful call.
    /// </summary>
    public List<float> bet;
    public List<float> entryFee;
    public List<float> potlimit;
    public List<float> chalLimit;
    /// <summary>
    /// Deserializes the bets response with Newtonsoft and, only when status is true, rebuilds all
    /// four lists from result in order. For example, two entries with bm_amount 10 and 50 give bet
    /// [10, 50]. A false status leaves the previous lists (including values set in the Inspector)
    /// untouched. Start wraps the call in a try/catch.
    /// </summary>
    public void set_bets(string data)
    {
        responcebets a = JsonConvert.DeserializeObject<tp.BetCoin.responcebets>(data);
        // If deserialization returns null or result is null, the exception propagates to the
        // caller; Start discards it.
        if (a.status)
        {
            // New lists are assigned rather than cleared, so any code holding a reference to the
            // old lists keeps the old values.
            bet = new List<float>();
            entryFee = new List<float>();
            potlimit = new List<float>();
            chalLimit = new List<float>();
            foreach (boot_data b in a.result)
            {
                bet.Add(b.bm_amount);
                entryFee.Add(b.bm_startbuyin);
                potlimit.Add(b.bm_maxpot);
                // potlimit and chalLimit are both taken from bm_maxpot, so the two lists end up
                // with identical contents.
                chalLimit.Add(b.bm_maxpot);
            }
        }
    }

    /// <summary>
    /// Assigned in Awake and set back to null in OnDestroy; if two handlers exist, the one that ran
    /// Awake last wins.
    /// </summary>
    public static MainMenuRoomHandller instance;

    public GameObject loadingScreen;
    public GameObject roomPrefab;
    public Transform container;
    public Scrollbar scrollBar;
    public Image progressBarImage;
    #endregion

    #region Private Variables

    private int currentMode = 2; 
	//0- fun, 1- play with friends, 2- online

	[SerializeField]
    private List<RoomData> downloadedRoomDetails= new List<RoomData>();

    private bool isLoadRoomDataAgain = false;

    private const int DEFAULT_CHILD = 1;
    /// <summary>
    /// Header only labels this group in the Inspector. Every icon object below must have a direct
    /// child named "download", because check_assetsbundle looks it up with transform.Find and calls
    /// SetActive on the result without a null check.
    /// </summary>
    [Header("gameicon as enum")]

    public GameObject ludo_gameicon;   
    public GameObject ludo1_gameicon;
    public GameObject ludo2_gameicon;
    public GameObject ludo3_gameicon;
    public GameObject ludo4_gameicon;
    
    public GameObject teenpatti_gameicon;
    public GameObject muflis_gameicon;
    public GameObject Joker_gameicon;
    public GameObject AK47_gameicon;

    public GameObject Point_Rummy_gameicon;
    public GameObject Pool_Rummy_gameicon;
    public GameObject Deal_Rummy_gameicon;

    public GameObject andarbahar_gameicon;
    public GameObject zhandimundi_gameicon;

    public GameObject sevenupdown_gameicon;
    public GameObject dragonvstiger_gameicon;

    public GameObject Roulette36_gameicon;
    public GameObject Roulette12_gameicon;

    public GameObject Aviator_gameicon;
    public GameObject FruitCutter_gameicon;
    public GameObject Car_roulette_gameicon;
    public GameObject fruitline_gameicon;
    public GameObject DreamCatcher_gameicon;


    #endregion

  
    /// <summary>
    /// Runs before Start, so other components can use instance from their own Start.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    #region Public Methods

    /// <summary>
    /// Called by name through Invoke after a room response arrives; renaming it without updating
    /// that string silently breaks the delayed scrollbar reset.
    /// </summary>
    private void ChangeSliderValue()
    {
        scrollBar.value = 0;
    }

    /// <summary>
    /// Polled by InvokeRepeating while offline. Once the connection is back, it stops the polling
    /// before calling ShowRooms, so the request is sent once rather than every two seconds; if
    /// ShowRooms finds the network gone again, it restarts the polling.
    /// </summary>
    private void CheckInternetConnectivity()
    {
        if (WebServices.instance.IsInternetAvailable())
        {
            ToggleNetCheckRoutine(false);
            ShowRooms();
        }
    }

    //Destroys all the child object which are instantiated globally
    private void DestroyChildObjects()
    {
        // Unity's Destroy takes effect at the end of the frame, so childCount does not shrink
        // during this loop and each index stays valid.
        for (int i = 0; i < container.childCount; i++)
        {
            Destroy(container.GetChild(i).gameObject);
        }
    }

    //Called up when modifyed with move between modes
    public void OnChangeMode(int modeIndex)
    {
        // Sets the global game mode from the index: 0 fun, 1 play with friends (which also opens
        // the private room screen), 2 online. Any other index only logs an error and leaves the
        // mode unchanged.
        switch (modeIndex)
        {
            case 0:
                GlobalGameManager.instance.SetGameMode(GameMode.FUN_MODE);
                break;

            case 1:
                GlobalGameManager.instance.SetGameMode(GameMode.PLAY_WITH_FRIENDS);
                MainMenuController.instance.ToggleScreen(ScreenType.PRIVATE_ROOM);
                break;

            case 2:
                GlobalGameManager.instance.SetGameMode(GameMode.ONLINE);
                break;

            default:
                Debug.LogError("Unhandled mode index is found = " + modeIndex);
                break;
        }

        // Runs after every index, including unhandled ones.
        SpawnRoomPrefabs();
    }

    private void OnDestroy()
    {
        // Clearing the static reference stops other code from reaching a destroyed component
        // through instance.
        instance = null;
    }

    //Called up when play button clicked from game mode screen
    public void OnlineClickOnPlay(bool ispool)
    {
        // The pool and deal flags are written before any check, so they change even when the login
        // prompt or the offline message is shown instead.
        GlobalGameManager.instance.ispool_game = ispool;
        GlobalGameManager.instance.isDeal_game = false;
        MainMenuController.instance.ToggleCurrentGamePopUp(false);
        if (GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
        {
            if (WebServices.instance.IsInternetAvailable())
            {
                GlobalGameManager.instance.SetGameMode(GameMode.ONLINE);
                MainMenuController.instance.ToggleScreen(ScreenType.ROOM_SELECTION);
            }
            else
            {
                MainMenuController.instance.ShowMessage("Please check your internet connection", null, "OK");
            }
        }
        else
        {
            // An unverified player is first dropped to fun mode, then offered Login and Register.
            // The callbacks open the registration screen with the string arguments "1" and "0"
            // respectively.
            OnChangeMode(0);
            MainMenuController.instance.ShowMessage("Please login to continue", () =>
            {
                MainMenuController.instance.ToggleScreen(ScreenType.REGISTRATION, true, false, 1.ToString());
            }, () =>
            {
                MainMenuController.instance.ToggleScreen(ScreenType.REGISTRATION, true, false, 0.ToString());
            }, "Login", "Register");
        }
    }
    /// <summary>
    /// Follows the same checks as OnlineClickOnPlay, but sets isDeal_game to true and leaves
    /// ispool_game as it was.
    /// </summary>
    public void OnlineClickOnDeal()
    {
        GlobalGameManager.instance.isDeal_game = true;
        MainMenuController.instance.ToggleCurrentGamePopUp(false);
        if (GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
        {
            if (WebServices.instance.IsInternetAvailable())
            {
                GlobalGameManager.instance.SetGameMode(GameMode.ONLINE);
                MainMenuController.instance.ToggleScreen(ScreenType.ROOM_SELECTION);
            }
            else
            {
                MainMenuController.instance.ShowMessage("Please check your internet connection", null, "OK");
            }
        }
        else
        {
            OnChangeMode(0);
            MainMenuController.instance.ShowMessage("Please login to continue", () =>
            {
                MainMenuController.instance.ToggleScreen(ScreenType.REGISTRATION, true, false, 1.ToString());
            }, () =>
            {
                MainMenuController.instance.ToggleScreen(ScreenType.REGISTRATION, true, false, 0.ToString());
            }, "Login", "Register");
        }
    }

    //Called up progress bar updated 
    public void OnProgressBarUpdated(float progress, RequestType requestType)
    {
        // With progress at or above 0.8, it tweens the fill to progress + 0.1 over 0.1 s, e.g.
        // 0.85 goes to 0.95. Below 0.8, the reported progress is ignored and the fill steps up by
        // 0.1 from its current value while that value is at most 0.8, e.g. 0.3 goes to 0.4, while
        // a fill of 0.85 with progress 0.5 is left alone. The step starts from fillAmount as read
        // at call time, so calls within 0.1 s start from a mid-tween value.
        if (progressBarImage != null)
        {
            if (progress >= 0.8f)
            {
                progressBarImage.DOFillAmount(progress + 0.1f, 0.1f);
            }
            else
            {
                float currentVal = progressBarImage.fillAmount;
                if (currentVal <= 0.8f)
                {
                    progressBarImage.DOFillAmount(currentVal + 0.1f, 0.1f);
                }
            }
        }
    }

    //Called up when server response is found
    public void OnServerResponseFound(RequestType requestCode, string serverResponse, bool isShowErrorMessage, string errorMessage)
    {
        Debug.Log("Enter in OnServerResponseFound ");

        // The loading screen is hidden before branching, so the room container becomes visible on
        // both the error path and the success path.
        ToggleLoadingScreen(false);

        // The error path runs only when the flag is set and the message is non-empty. It shows the
        // message and switches to fun mode, and downloadedRoomDetails is not cleared here.
        if (isShowErrorMessage && errorMessage.Length > 0)
        {
            MainMenuController.instance.ShowMessage(errorMessage, null, "OK");
            OnChangeMode(0);
        }
        else
        {
            // Clearing first makes each response replace the room list rather than append to it.
            downloadedRoomDetails.Clear();

            if (requestCode == RequestType.GetRoomDetails)
            {
                // A body of zero or one character is treated as no rooms: the list stays empty,
                // but the code below still sorts it and switches to online mode.
                if (serverResponse.Length > 1)
                {
                    // LitJson parses the whole body here; malformed JSON throws out of this
                    // callback before any room is added. userObject is expected to be an array of
                    // room objects.
                    var N = JsonMapper.ToObject(serverResponse);

                    for (int i = 0; i < N["userObject"].Count; i++)
                    {
                        RoomData data = new RoomData();
                        data.roomId = N["userObject"][i]["roomId"].ToString();
                        data.gameMode = GameMode.ONLINE;
                        // Zero is the default sort key; only Bestof and Pool rooms replace it
                        // below.
                        data.sortingOrder = 0;

                        // Each optional field follows the same pattern: when the key is absent,
                        // log an error and store a fallback; otherwise store the value's string
                        // form.
                        if (N["userObject"][i]["adminCommission"] == null)
                        {
                            Debug.LogError("Null Reference Exception found ... room adminCommission is null");
                            data.commission = "0";
                        }
                        else
                        {
                            data.commission = N["userObject"][i]["adminCommission"].ToString();
                        }
                        if (N["userObject"][i]["valueType"] == null)
                        {
                            Debug.LogError("Null Reference Exception found ... room value is null");
                            data.valueType = "Points";
                        }
                        else
                        {
                            data.valueType = N["userObject"][i]["valueType"].ToString();
                        }

                        if (N["userObject"][i]["roomTitle"] == null)
                        {
                            Debug.LogError("Null Reference Exception found ... room title is null");
                            data.title = "";
                        }
                        else
                        {
                            data.title = N["userObject"][i]["roomTitle"].ToString();
                        }
                        if (N["userObject"][i]["roomSubTitle"] == null)
                        {
                            Debug.LogError("Null Reference Exception found ... room subtitle is null ");
                            data.subtitle = "";
                        }
                        else
                        {
                            data.subtitle = N["userObject"][i]["roomSubTitle"].ToString();
                        }

                        if (N["userObject"][i]["isDropPoint"] == null)
                        {
                            data.isDropAvailable = false;
                        }
                        else
                        {
                            // The match is an ordinal, case-sensitive substring check: "Yes" gives
                            // true, while "yes" or "No" gives false.
                            if (N["userObject"][i]["isDropPoint"].ToString().Contains("Yes"))
                            {
                                data.isDropAvailable = true;
                            }
                            else
                            {
                                data.isDropAvailable = false;
                            }
                        }
                        if (N["userObject"][i]["maxPointLimit"] == null)
                        {
                            Debug.LogError("Null Reference Exception found ... room maxPointLimit is null ");
                            // The fallback is the string "80", because maxPointLimit is stored as
                            // text.
                            data.maxPointLimit = 80.ToString();
                        }
                        else
                        {
                            data.maxPointLimit = N["userObject"][i]["maxPointLimit"].ToString();
                        }
                        if (N["userObject"][i]["gameOrpoint"] == null)
                        {
                            Debug.LogError("Null Reference Exception found ... room gameOrPoint is null");
                            data.gameOrPoint = 0;
                        }
                        else
                        {
                            // int.Parse throws on non-integer text such as "3.5" or "". The rooms
                            // added so far stay in the list, but the sort and the mode switch
                            // after the loop do not run.
                            data.gameOrPoint = int.Parse(N["userObject"][i]["gameOrpoint"].ToString());
                        }
                        if (N["userObject"][i]["firstDropPoint"] == null)
                        {
                            Debug.LogError("Null Reference Exception found ... room firstDropPoint is null");
                            data.firstDrop = "0";
                        }
                        else
                        {
                            data.firstDrop = N["userObject"][i]["firstDropPoint"].ToString();
                        }
                        if (N["userObject"][i]["middleDropPoint"] == null)
                        {
                            Debug.LogError("Null Reference Exception found ... room middleDropPoint is null");
                            data.middleDrop = "0";
                        }
                        else
                        {
                            data.middleDrop = N["userObject"][i]["middleDropPoint"].ToString();
                        }

                        // A missing gameType also forces isDropAvailable to false, overriding the
                        // isDropPoint result, and leaves gameType at its default value.
                        if (N["userObject"][i]["gameType"] == null)
                        {
                            data.isDropAvailable = false;
                        }
                        else
                        {
                            string gameType = N["userObject"][i]["gameType"].ToString();
                            // Exact, case-sensitive comparisons. Bestof and Pool rooms sort by
                            // gameOrPoint, while Point rooms use 0. For example, a Point room (0)
                            // comes before a Bestof room with 3, which comes before a Pool room
                            // with 101. An unrecognised type only logs an error and keeps sort key
                            // 0.
                            if (gameType == "Bestof")
                            {
                                data.gameType = GameType.BEST_OF;
                                data.sortingOrder = data.gameOrPoint;
                            }
                            else if (gameType == "Pool")
                            {
                                data.gameType = GameType.POOL;
                                data.sortingOrder = data.gameOrPoint;
                            }
                            else if (gameType == "Point")
                            {
                                data.gameType = GameType.POINT;
                                data.sortingOrder = 0;
                            }
                            else
                            {
                                Debug.LogError("Game type not found = " + N["userObject"][i]["gameType"]);
                            }
                        }

                        // players and values are copied element by element as strings. These two
                        // keys have no null fallback, so each room entry must contain both arrays.
                        data.totalPlayers = new string[N["userObject"][i]["players"].Count];
                        for (int j = 0; j < data.totalPlayers.Length; j++)
                        {
                            data.totalPlayers[j] = N["userObject"][i]["players"][j].ToString();
                        }

                        data.totalRoomValues = new string[N["userObject"][i]["values"].Count];
                        for (int j = 0; j < data.totalRoomValues.Length; j++)
                        {
                            data.totalRoomValues[j] = N["userObject"][i]["values"][j].ToString();
                        }

                        downloadedRoomDetails.Add(data);
                    }
                }
            }
            else
            {
                Debug.LogError("Something went wrong request code is different = " + requestCode);
            }

            // LINQ OrderBy is a stable sort, so rooms with the same sortingOrder keep the order
            // the server sent them in.
            downloadedRoomDetails = downloadedRoomDetails.OrderBy(s => s.sortingOrder).ToList();
            OnChangeMode(2);

            // The scrollbar reset is delayed by 0.2 s, through the method name string, rather than
            // done immediately.
            Invoke("ChangeSliderValue", 0.2f);
        }
    }

    //called when play with friends room clicked
    public void PlayWithFriendsClickOnPlay()
    {
        MainMenuController.instance.ToggleCurrentGamePopUp(false);
        if (GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
        {
            if (WebServices.instance.IsInternetAvailable())
            {
                GlobalGameManager.instance.SetGameMode(GameMode.PLAY_WITH_FRIENDS);
                MainMenuController.instance.ToggleScreen(ScreenType.PRIVATE_ROOM);
            }
            else
            {
                MainMenuController.instance.ShowMessage("Please check your internet connection", null, "OK");
            }
        }
        else
        {
            MainMenuController.instance.ShowMessage("Please login to continue", () =>
            {
                MainMenuController.instance.ToggleScreen(ScreenType.REGISTRATION, true, false, 1.ToString());
            }, () =>
            {
                MainMenuController.instance.ToggleScreen(ScreenType.REGISTRATION, true, false, 0.ToString());
            }, "Login", "Register");
        }
    }

    //called when need to show rooms request sent with loading screen
    private void ShowRooms()
    {
        if (WebServices.instance.IsInternetAvailable())
        {
            ToggleLoadingScreen(true);

            if (MainMenuController.instance.IsButtonLock())
            {
                return;
            }

            // The lock is taken before sending, so another ShowRooms call returns early until the
            // lock is released elsewhere.
            MainMenuController.instance.ToggleButtonLock(true);

            RoomData data = new RoomData();
            // The request body is a freshly constructed RoomData serialized by LitJson. The
            // response goes to OnServerResponseFound and progress updates go to
            // OnProgressBarUpdated.
            WebServices.instance.SendRequest(RequestType.GetRoomDetails, JsonMapper.ToJson(data), true, true, OnServerResponseFound, OnProgressBarUpdated);
        }
        else
        {
            // When offline, it hides the loading screen and starts the two-second connectivity
            // poll, which calls back into this method once the network returns.
            ToggleLoadingScreen(false);
            ToggleNetCheckRoutine(true);
        }
    }

    //called when game mode changed and spawn the rooms
    private void SpawnRoomPrefabs()
    {

    }
    #endregion

    #region Unity Callbacks
    /// <summary>
    /// The empty catch swallows any failure from set_bets, such as a missing data manager instance
    /// or bad JSON, so the bet lists keep whatever values they already had.
    /// </summary>
    private void Start()
    {
        try
        {
            set_bets(tp.DataManager.Instance.boolresponce_);
        }
        catch { }


        // Reads slot 3 of the asset-bundle list for the log, so the list must already have at
        // least four entries when Start runs.
        Debug.Log("assets downloaded or not = " + global_all_scene_manager.instance.assetsbundlelistgameobject[3]);
       check_assetsbundle();
    }


    /// <summary>
    /// Checks each game the same way. When its PlayerPrefs key is present, it hides the icons'
    /// download markers and, if the game's slot in assetsbundlelistgameobject is null, starts a
    /// loader coroutine with the bundle path, the same key, the icon and an enum entry. When the
    /// key is absent, it clears that bundle name from Unity's cache.
    /// </summary>
    public void check_assetsbundle()
    {

        // Ludo uses slot 5 and hides the marker on all five ludo icons; only ludo_gameicon is
        // passed to the loader.
        if (PlayerPrefs.HasKey("GlobalGameManager")) {

           
            if (global_all_scene_manager.instance.assetsbundlelistgameobject[5] != null)
            {
                ludo_gameicon.transform.Find("download").gameObject.SetActive(false);
                ludo1_gameicon.transform.Find("download").gameObject.SetActive(false);
                ludo2_gameicon.transform.Find("download").gameObject.SetActive(false);
                ludo3_gameicon.transform.Find("download").gameObject.SetActive(false);
                ludo4_gameicon.transform.Find("download").gameObject.SetActive(false);
           

            }
            else
            {
                ludo_gameicon.transform.Find("download").gameObject.SetActive(false);
                ludo1_gameicon.transform.Find("download").gameObject.SetActive(false);
                ludo2_gameicon.transform.Find("download").gameObject.SetActive(false);
                ludo3_gameicon.transform.Find("download").gameObject.SetActive(false);
                ludo4_gameicon.transform.Find("download").gameObject.SetActive(false);
                StartCoroutine(Loadassetsbundle.instance.loadassets("https://cdn.example/studio1/ludo", "GlobalGameManager", ludo_gameicon, gameassetsdownloadlist.ludo));
                

            }


        }
        else
        {

            // Caching.ClearAllCachedVersions removes every cached version of the named bundle, so
            // a later download starts from nothing.
            Caching.ClearAllCachedVersions("ludo");
        }
        // Dragon vs tiger uses slot 2.
        if (PlayerPrefs.HasKey("dragon_vs_tiger_gamescene"))
        {
            if (global_all_scene_manager.instance.assetsbundlelistgameobject[2] != null)
            {
                dragonvstiger_gameicon.transform.Find("download").gameObject.SetActive(false);

            }
            else
            {
                dragonvstiger_gameicon.transform.Find("download").gameObject.SetActive(false);
                StartCoroutine(Loadassetsbundle.instance.loadassets("https://cdn.example/studio2/dragonvstiger", "dragon_vs_tiger_gamescene", dragonvstiger_gameicon, gameassetsdownloadlist.dragonvstiger));
                
            }

        }
        else
        {
            Caching.ClearAllCachedVersions("dragonvstiger");
        }

        // Zhandi mundi uses slot 13, and its cache name "zhandu" differs from its PlayerPrefs key.
        if (PlayerPrefs.HasKey("zhandimundi"))
        {
            if (global_all_scene_manager.instance.assetsbundlelistgameobject[13] != null)
            {
                
                zhandimundi_gameicon.transform.Find("download").gameObject.SetActive(false);

            }
            else
            {
                zhandimundi_gameicon.transform.Find("download").gameObject.SetActive(false);
                StartCoroutine(Loadassetsbundle.instance.loadassets("https://cdn.example/studio3/zhandu", "zhandimundi", zhandimundi_gameicon, gameassetsdownloadlist.zhandi));
                

            }

        }
        else
        {
            Caching.ClearAllCachedVersions("zhandu");
        }

        // Andar bahar uses slot 3, the same slot that Start logs.
        if (PlayerPrefs.HasKey("andarbahar_gamescene"))
        {
            if (global_all_scene_manager.instance.assetsbundlelistgameobject[3] != null)
            {

                andarbahar_gameicon.transform.Find("download").gameObject.SetActive(false);

            }
            else
            {
                andarbahar_gameicon.transform.Find("download").gameObject.SetActive(false);
                StartCoroutine(Loadassetsbundle.instance.loadassets("https://cdn.example/studio4/andarbahar", "andarbahar_gamescene", andarbahar_gameicon, gameassetsdownloadlist.andarbahar));
                

            }

        }
        else
        {
            Caching.ClearAllCachedVersions("andarbahar");
        }

        // Fruit line uses slot 12; this first check only hides the marker and starts no download.
        if (PlayerPrefs.HasKey("fruit_line_gamescene"))
        {
            if (global_all_scene_manager.instance.assetsbundlelistgameobject[12] != null)
            {

                fruitline_gameicon.transform.Find("download").gameObject.SetActive(false);

            }
            else
            {
                fruitline_gameicon.transform.Find("download").gameObject.SetActive(false);
                

            }

        }
        else
        {
            Caching.ClearAllCachedVersions("fruitline");
        }



        //7updown
        if (PlayerPrefs.HasKey("7updown_gamescene"))
        {
            if (global_all_scene_manager.instance.assetsbundlelistgameobject[4] != null)
            {

                sevenupdown_gameicon.transform.Find("download").gameObject.SetActive(false);

            }
            else
            {
                sevenupdown_gameicon.transform.Find("download").gameObject.SetActive(false);
                StartCoroutine(Loadassetsbundle.instance.loadassets("https://cdn.example/studio2/7updown", "7updown_gamescene", sevenupdown_gameicon, gameassetsdownloadlist.sevenupdown));
                

            }

        }
        else
        {
            Caching.ClearAllCachedVersions("7updown");
        }
        //aviator
        if (PlayerPrefs.HasKey("aviator"))
        {
            if (global_all_scene_manager.instance.assetsbundlelistgameobject[6] != null)
            {

                Aviator_gameicon.transform.Find("download").gameObject.SetActive(false);

            }
            else
            {
                Aviator_gameicon.transform.Find("download").gameObject.SetActive(false);
                StartCoroutine(Loadassetsbundle.instance.loadassets("https://cdn.example/studio5/aviator", "aviator", Aviator_gameicon, gameassetsdownloadlist.Aviator));
                
            }

        }
        else
        {
            Caching.ClearAllCachedVersions("aviator");
        }
        //FruitCutter
        if (PlayerPrefs.HasKey("fruit_Cutter_gamescene"))
        {
            if (global_all_scene_manager.instance.assetsbundlelistgameobject[9] != null)
            {

                FruitCutter_gameicon.transform.Find("download").gameObject.SetActive(false);

            }
            else
            {
                FruitCutter_gameicon.transform.Find("download").gameObject.SetActive(false);
                StartCoroutine(Loadassetsbundle.instance.loadassets("https://cdn.example/studio6/fruitcutter", "fruit_Cutter_gamescene", FruitCutter_gameicon, gameassetsdownloadlist.Fruit_Cutter));
                

            }

        }
        else
        {
            Caching.ClearAllCachedVersions("fruitcutter");
        }
        
        // This check repeats the fruit line key and slot 12, and it is the pass that starts the
        // fruit line download when the slot is null.
        if (PlayerPrefs.HasKey("fruit_line_gamescene"))
        {
            if (global_all_scene_manager.instance.assetsbundlelistgameobject[12] != null)
            {

                fruitline_gameicon.transform.Find("download").gameObject.SetActive(false);

            }
            else
            {
                fruitline_gameicon.transform.Find("download").gameObject.SetActive(false);
                StartCoroutine(Loadassetsbundle.instance.loadassets("https://cdn.example/studio3/fruitline", "fruit_line_gamescene", fruitline_gameicon, gameassetsdownloadlist.FruitLine));
                

            }

        }
        else
        {
            Caching.ClearAllCachedVersions("fruitline");
        }


        //DreamCatcher
        if (PlayerPrefs.HasKey("Dream_Catcher_game_object"))
        {
            if (global_all_scene_manager.instance.assetsbundlelistgameobject[11] != null)
            {

                DreamCatcher_gameicon.transform.Find("download").gameObject.SetActive(false);

            }
            else
            {
                DreamCatcher_gameicon.transform.Find("download").gameObject.SetActive(false);
                StartCoroutine(Loadassetsbundle.instance.loadassets("https://cdn.example/studio2/dream", "Dream_Catcher_game_object", DreamCatcher_gameicon, gameassetsdownloadlist.DreamCatcher));
                
            }

        }
        else
        {
            Caching.ClearAllCachedVersions("dream");
        }


        //car_roulette
        if (PlayerPrefs.HasKey("car_roulette_game_scene"))
        {
            if (global_all_scene_manager.instance.assetsbundlelistgameobject[10] != null)
            {

                Car_roulette_gameicon.transform.Find("download").gameObject.SetActive(false);

            }
            else
            {
                Car_roulette_gameicon.transform.Find("download").gameObject.SetActive(false);
                StartCoroutine(Loadassetsbundle.instance.loadassets("https://cdn.example/studio2/car_roulette", "car_roulette_game_scene", Car_roulette_gameicon, gameassetsdownloadlist.car_roulette));
                
            }

        }
        else
        {
            Caching.ClearAllCachedVersions("car_roulette");
        }




        // The 36-number roulette uses slot 7.
        if (PlayerPrefs.HasKey("table_casino_36"))
        {
            if (global_all_scene_manager.instance.assetsbundlelistgameobject[7] != null)
            {

                Roulette36_gameicon.transform.Find("download").gameObject.SetActive(false);

            }
            else
            {
                Roulette36_gameicon.transform.Find("download").gameObject.SetActive(false);
                StartCoroutine(Loadassetsbundle.instance.loadassets("https://cdn.example/studio2/roulette", "table_casino_36", Roulette36_gameicon, gameassetsdownloadlist.Roulette36));
                
            }

        }
        else
        {
            Caching.ClearAllCachedVersions("roulette");
        }
        // The 12-number roulette uses slot 8.
        if (PlayerPrefs.HasKey("table_12_casino"))
        {
            if (global_all_scene_manager.instance.assetsbundlelistgameobject[8] != null)
            {

                Roulette12_gameicon.transform.Find("download").gameObject.SetActive(false);

            }
            else
            {

                Roulette12_gameicon.transform.Find("download").gameObject.SetActive(false);
                StartCoroutine(Loadassetsbundle.instance.loadassets("https://cdn.example/studio2/roulette12", "table_12_casino", Roulette12_gameicon, gameassetsdownloadlist.Roulette12));
                

            }

        }
        else
        {
            Caching.ClearAllCachedVersions("roulette12");
        }
        //Teenpatti
        if (PlayerPrefs.HasKey("teenpatti_object"))
        {
            if (global_all_scene_manager.instance.assetsbundlelistgameobject[1] != null)
            {

                teenpatti_gameicon.transform.Find("download").gameObject.SetActive(false);
                Joker_gameicon.transform.Find("download").gameObject.SetActive(false);
                muflis_gameicon.transform.Find("download").gameObject.SetActive(false);
                AK47_gameicon.transform.Find("download").gameObject.SetActive(false);

            }
            else
            {
                teenpatti_gameicon.transform.Find("download").gameObject.SetActive(false);
                Joker_gameicon.transform.Find("download").gameObject.SetActive(false);
                muflis_gameicon.transform.Find("download").gameObject.SetActive(false);
                AK47_gameicon.transform.Find("download").gameObject.SetActive(false);
                // Passes true and Teenpatti_Games.Classic to loadassets_and_wait.
                StartCoroutine(Loadassetsbundle.instance.loadassets_and_wait("https://cdn.example/studio2/teenpatti", "teenpatti_object", teenpatti_gameicon, true, Teenpatti_Games.Classic));
                

            }

        }
        else
        {
            Caching.ClearAllCachedVersions("teenpatti");
        }
        // The three rummy icons share slot 0 and one bundle. Only the point rummy icon is passed
        // to the loader, with false, Teenpatti_Games.AK47 and an extra true argument.
        if (PlayerPrefs.HasKey("GamePlay"))
        {
            if (global_all_scene_manager.instance.assetsbundlelistgameobject[0] != null)
            {

                Point_Rummy_gameicon.transform.Find("download").gameObject.SetActive(false);
                Pool_Rummy_gameicon.transform.Find("download").gameObject.SetActive(false);
                Deal_Rummy_gameicon.transform.Find("download").gameObject.SetActive(false);

            }
            else
            {
                Point_Rummy_gameicon.transform.Find("download").gameObject.SetActive(false);
                Pool_Rummy_gameicon.transform.Find("download").gameObject.SetActive(false);
                Deal_Rummy_gameicon.transform.Find("download").gameObject.SetActive(false);
                StartCoroutine(Loadassetsbundle.instance.loadassets_and_wait("https://cdn.example/studio2/rummy", "GamePlay", Point_Rummy_gameicon, false, Teenpatti_Games.AK47, true));
                

            }

        }
        else
        {
            Caching.ClearAllCachedVersions("rummy");
        }
    }

    /// <summary>
    /// Keeps the loading screen and the room container mutually exclusive: showing one always hides
    /// the other.
    /// </summary>
    private void ToggleLoadingScreen(bool isShow)
    {
        loadingScreen.SetActive(isShow);
        container.gameObject.SetActive(!isShow);
    }

    /// <summary>
    /// InvokeRepeating first calls CheckInternetConnectivity after 2 s and then every 2 s. The
    /// IsInvoking guards stop a second repeat from stacking on the first and make cancelling a
    /// no-op when nothing is running. The string must match the method name exactly.
    /// </summary>
    private void ToggleNetCheckRoutine(bool isShow)
    {
        if (isShow)
        {
            if (!IsInvoking("CheckInternetConnectivity"))
            {
                InvokeRepeating("CheckInternetConnectivity", 2, 2);
            }
        }
        else
        {
            if (IsInvoking("CheckInternetConnectivity"))
            {
                CancelInvoke("CheckInternetConnectivity");
            }
        }
    }
    #endregion
}
