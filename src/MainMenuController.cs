/*
 * Runs the lobby of a client that launches many downloadable games. It stacks prefab screens onto
 * layered parents and routes each menu button event through HandleUiEvents. It talks to the
 * backend through WebServices for login, app version, device-id and referral requests.
 * ToggleScreen asks DestroyOldScreens to hide whatever else sits on the target layer, then spawns
 * the prefab, does nothing, or retries after 0.2 seconds. Each backend reply requested here comes
 * back into OnServerResponseFound, which updates the player details held by GlobalGameManager,
 * refreshes the text fields and may chain another request such as a re-login. Buttons share one
 * lock flag that ToggleButtonLock sets and clears half a second later.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using DG.Tweening;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using fruit_dagger;

// <summary>
/// This class controlls the all main menu ui events, also is links backend server services with the UI
/// </summary>
public class MainMenuController : MonoBehaviour
{
    #region PUBLIC_VARS
    /// <summary>
    /// Static handle assigned in Awake. Code in this class also calls ShowMessage and ToggleScreen
    /// through it, including from inside lambdas and coroutines.
    /// </summary>
    public static MainMenuController instance;
    /// <summary>
    /// Awake binds this canvas to the main camera. ChangeCanvasScallerProperty later edits the
    /// CanvasScaler on the same GameObject, so that component must be present.
    /// </summary>
    public Canvas canvas;
    public ScreenType showScreen;
    public Image backgroundImage;
    public GameObject userProfileImage;
    /// <summary>
    /// Parents for spawned screens, indexed by casting a UIScreenLayers value to int.
    /// IsScreenActive, ToggleScreen and the DestroyOldScreens overloads all call
    /// GetComponent&lt;ScreenScript&gt;() on every child, so each child placed under these
    /// transforms needs that component.
    /// </summary>
    public Transform[] screenLayer;
    /// <summary>
    /// Screen prefabs indexed by casting a ScreenType to int. SpawnScreen clones entries from here,
    /// the LAYER_3 branch of ToggleScreen activates the entry itself instead of cloning it, and
    /// some game buttons activate entries 25 and 18 directly.
    /// </summary>
    public GameObject[] screens;
    /// <summary>
    /// Shows gamePoints[0], which the login reply fills with the sum of the main and win wallets.
    /// </summary>
    public Text coinText;
    /// <summary>
    /// Shows the win wallet on its own, formatted by Utility.ConvertAmountText.
    /// </summary>
    public Text coinText_winwallet;
    public Text userName;
    public Text currentTimeText;
    public Text onlinePlayersText;
    public Text ReferralCodeText;
    /// <summary>
    /// UpdateAllText writes the same gullak_wallet value, prefixed with a rupee sign, into all
    /// three of these fields.
    /// </summary>
    public Text Bonus1_txt, Bonus2_txt, Bonus3_txt;
    /// <summary>
    /// Set to true by the support, withdraw, transaction and KYC buttons before the profile screen
    /// opens. Nothing in this class resets it.
    /// </summary>
    public bool isSupportProfile;
    /// <summary>
    /// Chosen by the button that opens PLAYER_PROFILE, just before ToggleScreen is called, so the
    /// value always reflects the most recent profile-opening button.
    /// </summary>
    public profile_screens_enums profile_screen_type;
    /// <summary>
    /// Prefab that CheckPreviousGameAvailable instantiates under this object's parent. A new clone
    /// is created on every call.
    /// </summary>
    public GameObject previousGameStatus;
    public Image TableSelected;
    public Image AmbienceSelected;
    public Sprite[] tableSprites;
    public Sprite[] ambienceSprites;
    /// <summary>
    /// Shown at the start of Start and hidden again by Init 0.2 seconds later.
    /// </summary>
    public GameObject gamehide;
    public GameObject dummyObject;
    /// <summary>
    /// The popup for a game in progress; ToggleCurrentGamePopUp shows it with the name stored by
    /// ToggleRuningGame.
    /// </summary>
    public GameObject runningGameObject;
    /// <summary>
    /// The popup for when no game is running. WaitAndShowNoGameScreen scales it in and out, and
    /// both toggles hide it.
    /// </summary>
    public GameObject noGameObject;
    /// <summary>
    /// UpdateLevel looks up the child objects "Text" and "Bar" under this object; both must exist.
    /// </summary>
    public GameObject levelBar;
    /// <summary>
    /// SpawnScreen picks one of these three logos for the SPLASH screen, based on
    /// GlobalGameManager.instance.gamePackage.
    /// </summary>
    public Sprite thunderLogo;
    public Sprite fairLogo;
    public Sprite rockLogo;
    /// <summary>
    /// Shown only on the first load, filled from GlobalGameManager.notice_text inside Init.
    /// </summary>
    public GameObject Notice;
    public Text Notice_txt;
    public Text UserIDText;
    /// <summary>
    /// Cloned once per downloaded banner sprite by change_target_start_. The clones are parented
    /// under popupbanner_image_transform.
    /// </summary>
    public GameObject popupbanner_image_prefab;
    public GameObject popupbanner_image_transform;
    #endregion

    #region PRIVATE_VARS
    /// <summary>
    /// True while menu buttons are locked. ToggleButtonLock schedules the reset half a second
    /// later, and most HandleUiEvents cases return immediately while it is set.
    /// </summary>
    private bool isButtonLock;
    /// <summary>
    /// Cached by SpawnScreen when a FETCHING_DATA screen is created. It is null until then, and
    /// both OnProgressBarUpdated and FetchUserRecords skip it while it is null.
    /// </summary>
    private Image progressBarImage;
    /// <summary>
    /// Set by StartGame. While it is true, FetchUserRecords skips the version check. The next
    /// successful login reply clears it and calls ProcedToJoinRoom.
    /// </summary>
    private bool isLoadInGame;
    /// <summary>
    /// Written by ToggleRuningGame and read when ToggleCurrentGamePopUp shows the running-game
    /// popup.
    /// </summary>
    private string runningGameName = "";
    private bool isRunningGameAvailable;
    /// <summary>
    /// Guards against starting a second no-game animation while one is still running.
    /// </summary>
    private bool isShowingNoGameScreenAnimation;
    #endregion

    #region UNITY_CALLBACKS
    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        // Assigned before the canvas check, so the static handle exists even when the canvas
        // reference is missing.
        instance = this;
        if (canvas == null)
        {
            Debug.LogError("Null Reference Exception found canvas is null in MAinMenuController.Awake");
            return;
        }
        // Camera.main returns the first enabled camera tagged MainCamera, or null if there is
        // none.
        canvas.worldCamera = Camera.main;
    }
    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start()
    {
        // The banner coroutine runs alongside the rest of Start and may keep waiting over many
        // frames until GlobalGameManager reports its banners.
        StartCoroutine(change_target_start_());

        SoundManager.instance.ToggleBgMusic(true);
        // Hides both current-game popups so the menu opens without either of them.
        ToggleCurrentGamePopUp(false);
        gamehide.SetActive(true);
        // Init is called by name through Invoke after 0.2 seconds. The string is only resolved at
        // run time, so renaming Init would stop it from running without any compile error.
        Invoke("Init", 0.2f);
        // Spawns a previous-game status prefab on every Start. CheckInternetConnectivity spawns
        // another one when the connection returns.
        CheckPreviousGameAvailable();
        // UpdateCurrentTime is also invoked by name: first after 0.1 seconds, then every 60
        // seconds for as long as this component lives.
        InvokeRepeating("UpdateCurrentTime", 0.1f, 60.0f);
        SetTableImageIcon();
        SetAmbienceIcon();
        // On the first load with a cached profile image, the photo is assigned and Start returns
        // at once. In that case the reachability check below does not run.
        if (GlobalGameManager.isFirstTimeLoading)
        {
            if (GlobalGameManager.playerProfileImage != null)
            {
                userProfileImage.transform.Find("Mask/Photo").GetComponent<RawImage>().texture = GlobalGameManager.playerProfileImage;
                return;
            }
        }
        else
        {
            // On later loads the cached photo is applied when present, and execution continues to
            // the reachability check.
            if (GlobalGameManager.playerProfileImage != null)
            {
                userProfileImage.transform.Find("Mask/Photo").GetComponent<RawImage>().texture = GlobalGameManager.playerProfileImage;
            }
        }
        // Application.internetReachability only reports whether a network interface is usable, not
        // whether the server answers. WebServices.IsInternetAvailable is the check used elsewhere
        // for the backend.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
            return;
        }
    }
    /// <summary>
    /// Waits for the global banner count to become positive, then for the downloaded sprite list to
    /// reach that count. It then clones the banner prefab once per sprite, but only while the
    /// first-time popup flag is set. After the loop the flag is cleared, so later menu loads skip
    /// the cloning. If the count stays zero, the coroutine keeps waiting until this object is
    /// destroyed.
    /// </summary>
    public IEnumerator change_target_start_()
    {
        yield return new WaitUntil(() => GlobalGameManager.instance.all_Popup_banner > 0);
        Debug.Log("calling from change target" + GlobalGameManager.instance.all_Popup_banner + " images count = " + GlobalGameManager.instance.Popup_banner_imageList.Count);
        // Waiting for the full count means the foreach below runs over a complete list instead of
        // one still being filled by the downloader.
        yield return new WaitUntil(() => GlobalGameManager.instance.Popup_banner_imageList.Count == GlobalGameManager.instance.all_Popup_banner);
        foreach (Sprite images_temp in GlobalGameManager.instance.Popup_banner_imageList)
        {
            // The flag is checked per sprite but only cleared after the loop, so every sprite of
            // the first pass gets a clone.
            if (GlobalGameManager.isFirstTimeLoading_popup)
            {
                GameObject images_instint = Instantiate(MainMenuController.instance.popupbanner_image_prefab, MainMenuController.instance.popupbanner_image_transform.transform);

                // Chained assignment: the sprite is placed on the clone's Image, the same sprite
                // is kept in images_sprite, and the next line writes the source sprite's name back
                // onto it.
                Sprite images_sprite = images_instint.GetComponent<Image>().sprite = images_temp;
                images_sprite.name = images_temp.name;
                Debug.LogError("banner image from mainmenu = " + images_sprite.name);
            }
        }
        GlobalGameManager.isFirstTimeLoading_popup = false;
    }
    /// <summary>
    /// Use to handle button clicks from ui
    /// </summary>
    public void HandleUiEvents(MainMenuButtonEvent eventType)
    {
        // Each event first plays the click sound and hides the current-game popups, then the
        // switch picks a case. Most cases begin with a reachability check and a button-lock check
        // and return early on either. The game cases read
        // EventSystem.current.currentSelectedGameObject, so they expect to be triggered by a UI
        // button click that leaves a selection, and that button needs a child at the path
        // download/downloading.
        Debug.Log("Button Event Calling MAin MEnu = " + eventType);
        SoundManager.instance.PlayClickSound();
        ToggleCurrentGamePopUp(false);
        switch (eventType)
        {
            case MainMenuButtonEvent.HOME:
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                    return;
                }
                if (isButtonLock)
                {
                    Debug.LogError("Button is lock returning from method ..");
                    return;
                }
                // HOME reopens the main menu screen. Because it shares LAYER_1 with the profile
                // and games screens, those are hidden first.
                ToggleScreen(ScreenType.MAIN_MENU, true);
                break;
            case MainMenuButtonEvent.GAME:
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                    return;
                }
                if (isButtonLock)
                {
                    Debug.LogError("Button is lock returning from method ..");
                    return;
                }
                // GAME and TURNAMENT only show a "Coming Soon" message after the usual checks.
                ShowMessage("Coming Soon");
                break;
            case MainMenuButtonEvent.TURNAMENT:
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                    return;
                }
                if (isButtonLock)
                {
                    Debug.LogError("Button is lock returning from method ..");
                    return;
                }
                ShowMessage("Coming Soon");
                break;
            case MainMenuButtonEvent.SETTINGS:
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                    return;
                }
                if (isButtonLock)
                {
                    Debug.LogError("Button is lock returning from method ..");
                    return;
                }
                // SETTINGS works as a toggle: it closes the screen if one is already present on
                // LAYER_2, otherwise it opens one and hides whatever else is on that layer.
                if (IsScreenActive(ScreenType.SETTINGS))
                    ToggleScreen(ScreenType.SETTINGS, false);
                else
                    ToggleScreen(ScreenType.SETTINGS, true);
                break;
            case MainMenuButtonEvent.PLAY_NOW:
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                    return;
                }
                // PLAY_NOW skips the button-lock check. It switches to online mode and starts the
                // same loading sequence that LoadInGameScene uses.
                GlobalGameManager.instance.SetGameMode(GameMode.ONLINE);
                StartCoroutine(WaitAndLoadScene());
                break;
            case MainMenuButtonEvent.FruitLine:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }
                    // An active downloading child marks a download already running for this
                    // button, so a repeated tap does nothing until it finishes.
                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        // An empty slot 12 means the bundle has not been loaded yet, so the
                        // download coroutine starts. Otherwise the cached object is instantiated
                        // directly.
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[12] == null)
                        {
                            StartCoroutine(Loadassetsbundle.instance.loadassets(
                                 "https://game-assets.example/partner-a/fruitline",
                                  "fruit_line_gamescene",
                                  EventSystem.current.currentSelectedGameObject,
                                  gameassetsdownloadlist.FruitLine));
                        }
                        else
                        {
                            // Any object recorded in previousScene is handed to
                            // WaitAndDestroyOldScreen, and the background music is stopped, before
                            // the new game object is created.
                            if (GlobalGameManager.instance.previousScene != null)
                                GlobalGameManager.instance.WaitAndDestroyOldScreen(GlobalGameManager.instance.previousScene);

                            SoundManager.instance.ToggleBgMusic(false);
                            Instantiate(global_all_scene_manager.instance.assetsbundlelistgameobject[12]);
                        }
                    }
                }
                break;
            case MainMenuButtonEvent.Teenpatti:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }

                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        // Teen patti variants require a verified login. Otherwise a two-button
                        // prompt opens the registration screen in login or register state, passing
                        // the UIScreenState number as text.
                        if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
                        {
                            ShowMessage("Please login to continue", () =>
                            {
                                ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.LOGIN).ToString());
                            }, () =>
                            {
                                ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.REGISTER).ToString());
                            }, "Login", "Register");
                            return;
                        }
                        if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                        {
                            // When slot 1 is filled, the game type is set to Classic and
                            // screens[25] is activated instead of instantiating the bundle.
                            // Otherwise loadassets_and_wait is given the same Classic type to
                            // apply once the download completes.
                            if (global_all_scene_manager.instance.assetsbundlelistgameobject[1] != null)
                            {
                                GlobalGameManager.instance.Teenpatti_GameType = Teenpatti_Games.Classic;
                                screens[25].SetActive(true);
                            }
                            else
                                StartCoroutine(Loadassetsbundle.instance.loadassets_and_wait(
                                            "https://game-assets.example/main/teenpatti",
                                             "teenpatti_object",
                                              EventSystem.current.currentSelectedGameObject, true, Teenpatti_Games.Classic));
                        }
                    }
                    break;
                }
            case MainMenuButtonEvent.roullet12:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }

                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        // The roulette cases do not instantiate their slot. When the bundle is
                        // present, they call DataManager.PlayButton_Click with a value that
                        // differs per case (4 here, 2 for roullet36).
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[8] == null)
                        {
                            StartCoroutine(Loadassetsbundle.instance.loadassets(
                                "https://game-assets.example/main/roulette12",
                                 "table_12_casino",
                                  EventSystem.current.currentSelectedGameObject,
                                  gameassetsdownloadlist.Roulette12));
                        }
                        else
                        {
                            if (GlobalGameManager.instance.previousScene != null)
                                GlobalGameManager.instance.WaitAndDestroyOldScreen(GlobalGameManager.instance.previousScene);

                            SoundManager.instance.ToggleBgMusic(false);
                            casino_roulette.DataManager.Instance.PlayButton_Click(4);
                        }
                    }

                    break;
                }
            case MainMenuButtonEvent.roullet36:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }

                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[7] == null)
                        {
                            StartCoroutine(Loadassetsbundle.instance.loadassets(
                                 "https://game-assets.example/main/roulette",
                                  "table_casino_36",
                                   EventSystem.current.currentSelectedGameObject,
                                   gameassetsdownloadlist.Roulette36));
                        }
                        else
                        {
                            if (GlobalGameManager.instance.previousScene != null)
                                GlobalGameManager.instance.WaitAndDestroyOldScreen(GlobalGameManager.instance.previousScene);

                            SoundManager.instance.ToggleBgMusic(false);
                            casino_roulette.DataManager.Instance.PlayButton_Click(2);
                        }
                    }

                    break;
                }
            case MainMenuButtonEvent.Spin2win:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }
                    // Spin2win needs no bundle. It resets the global winning amount and loads
                    // build index 8 with SceneManager.LoadScene, which by default replaces the
                    // current scene.
                    GlobalGameManager.instance.T_winning_amount = 0;
                    SceneManager.LoadScene(8);

                    break;
                }
            case MainMenuButtonEvent.Andar_bahar:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }
                    // Andar bahar follows the common bundle pattern: slot 3 is checked, downloaded
                    // if empty, otherwise instantiated after the previous scene is released.
                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[3] == null)
                        {
                            StartCoroutine(Loadassetsbundle.instance.loadassets(
                                 "https://game-assets.example/partner-b/andarbahar",
                                  "andarbahar_gamescene",
                                  EventSystem.current.currentSelectedGameObject,
                                  gameassetsdownloadlist.andarbahar));
                        }
                        else
                        {
                            if (GlobalGameManager.instance.previousScene != null)
                                GlobalGameManager.instance.WaitAndDestroyOldScreen(GlobalGameManager.instance.previousScene);

                            SoundManager.instance.ToggleBgMusic(false);
                            Instantiate(global_all_scene_manager.instance.assetsbundlelistgameobject[3]);
                        }
                    }

                    break;
                }
            case MainMenuButtonEvent.zhandimundi:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }

                    // Zhandimundi uses slot 13 in the same download-or-instantiate pattern as the
                    // other bundle games.
                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[13] == null)
                        {
                            StartCoroutine(Loadassetsbundle.instance.loadassets(
                                 "https://game-assets.example/partner-a/zhandu",
                                  "zhandimundi",
                                  EventSystem.current.currentSelectedGameObject,
                                 gameassetsdownloadlist.zhandi));
                        }
                        else
                        {
                            if (GlobalGameManager.instance.previousScene != null)
                                GlobalGameManager.instance.WaitAndDestroyOldScreen(GlobalGameManager.instance.previousScene);

                            SoundManager.instance.ToggleBgMusic(false);
                            Instantiate(global_all_scene_manager.instance.assetsbundlelistgameobject[13]);
                        }
                    }

                    break;
                }
            case MainMenuButtonEvent.sevenupdown:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }

                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[4] == null)
                        {
                            StartCoroutine(Loadassetsbundle.instance.loadassets(
                                "https://game-assets.example/main/7updown",
                                 "7updown_gamescene",
                                 EventSystem.current.currentSelectedGameObject,
                                 gameassetsdownloadlist.sevenupdown));
                        }
                        else
                        {
                            if (GlobalGameManager.instance.previousScene != null)
                                GlobalGameManager.instance.WaitAndDestroyOldScreen(GlobalGameManager.instance.previousScene);

                            SoundManager.instance.ToggleBgMusic(false);
                            Instantiate(global_all_scene_manager.instance.assetsbundlelistgameobject[4]);
                        }
                    }
                    break;
                }
            case MainMenuButtonEvent.Dragon_Vs_Tiger:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }

                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[2] == null)
                        {
                            StartCoroutine(Loadassetsbundle.instance.loadassets(
                                 "https://game-assets.example/main/dragonvstiger",
                                  "dragon_vs_tiger_gamescene",
                                  EventSystem.current.currentSelectedGameObject,
                                  gameassetsdownloadlist.dragonvstiger));
                        }
                        else
                        {
                            if (GlobalGameManager.instance.previousScene != null)
                                GlobalGameManager.instance.WaitAndDestroyOldScreen(GlobalGameManager.instance.previousScene);

                            SoundManager.instance.ToggleBgMusic(false);
                            Instantiate(global_all_scene_manager.instance.assetsbundlelistgameobject[2]);
                        }
                    }
                    break;
                }
            case MainMenuButtonEvent.DreamCatcher:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }

                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[11] == null)
                        {
                            StartCoroutine(Loadassetsbundle.instance.loadassets(
                                 "https://game-assets.example/main/dream",
                                  "Dream_Catcher_game_object",
                                  EventSystem.current.currentSelectedGameObject,
                                  gameassetsdownloadlist.DreamCatcher));
                        }
                        else
                        {
                            if (GlobalGameManager.instance.previousScene != null)
                                GlobalGameManager.instance.WaitAndDestroyOldScreen(GlobalGameManager.instance.previousScene);

                            SoundManager.instance.ToggleBgMusic(false);
                            Instantiate(global_all_scene_manager.instance.assetsbundlelistgameobject[11]);
                        }
                    }
                    break;
                }
            case MainMenuButtonEvent.Aviator:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }
                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[6] == null)
                        {
                            StartCoroutine(Loadassetsbundle.instance.loadassets(
                                 "https://game-assets.example/partner-c/aviator",
                                  "aviator",
                                  EventSystem.current.currentSelectedGameObject,
                                  gameassetsdownloadlist.Aviator));
                        }
                        else
                        {
                            if (GlobalGameManager.instance.previousScene != null)
                                GlobalGameManager.instance.WaitAndDestroyOldScreen(GlobalGameManager.instance.previousScene);

                            SoundManager.instance.ToggleBgMusic(false);
                            // Aviator forces portrait orientation before its object is
                            // instantiated.
                            Screen.orientation = ScreenOrientation.Portrait;
                            Instantiate(global_all_scene_manager.instance.assetsbundlelistgameobject[6]);
                        }
                    }
                    break;
                }
            case MainMenuButtonEvent.Fruit_Cutter:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }
                    // Fruit_Cutter is gated by login like the teen patti cases. With slot 9
                    // filled, it sets the game type to AK47, activates screens[18] and returns.
                    // Otherwise it starts a plain download.
                    if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
                    {
                        ShowMessage("Please login to continue", () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.LOGIN).ToString());
                        }, () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.REGISTER).ToString());
                        }, "Login", "Register");
                        return;
                    }
                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[9] != null)
                        {
                            GlobalGameManager.instance.Teenpatti_GameType = Teenpatti_Games.AK47;
                            screens[18].SetActive(true);
                            return;
                        }
                        else
                        {
                            StartCoroutine(Loadassetsbundle.instance.loadassets(
                                "https://game-assets.example/partner-d/fruitcutter",
                                 "fruit_Cutter_gamescene",
                                 EventSystem.current.currentSelectedGameObject,
                                 gameassetsdownloadlist.Fruit_Cutter));
                        }
                    }
                    break;
                }
            case MainMenuButtonEvent.Car_roulette:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }

                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[10] == null)
                        {
                            StartCoroutine(Loadassetsbundle.instance.loadassets(
                                 "https://game-assets.example/main/car_roulette",
                                  "car_roulette_game_scene",
                                  EventSystem.current.currentSelectedGameObject,
                                  gameassetsdownloadlist.car_roulette));
                        }
                        else
                        {
                            if (GlobalGameManager.instance.previousScene != null)
                                GlobalGameManager.instance.WaitAndDestroyOldScreen(GlobalGameManager.instance.previousScene);

                            SoundManager.instance.ToggleBgMusic(false);
                            Instantiate(global_all_scene_manager.instance.assetsbundlelistgameobject[10]);
                        }
                    }
                    break;
                }
            // Plain Ludo behaves exactly like Ludo_online, including the ludo_online mode. All
            // five Ludo cases share slot 5 and the same bundle, and differ only in the
            // LudomodefromOutside value.
            case MainMenuButtonEvent.Ludo:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }
                    // The play-click flag is set before the download check, so it becomes true
                    // even when the tap only starts a download or hits one already running.
                    GlobalGameManager.instance.isludo_play_click = true;
                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[5] == null)
                        {
                            StartCoroutine(Loadassetsbundle.instance.loadassets(
                                 "https://game-assets.example/partner-e/ludo",
                                  "GlobalGameManager",
                                  EventSystem.current.currentSelectedGameObject,
                                  gameassetsdownloadlist.ludo));
                        }
                        else
                        {
                            if (GlobalGameManager.instance.previousScene != null)
                                GlobalGameManager.instance.WaitAndDestroyOldScreen(GlobalGameManager.instance.previousScene);

                            // Orientation and mode are set before Instantiate because Unity runs
                            // the new object's Awake during Instantiate, so its scripts can
                            // already read them.
                            Screen.orientation = ScreenOrientation.Portrait;
                            GlobalGameManager.instance.LudomodefromOutside = LudomodefromOutside.ludo_online;
                            Instantiate(global_all_scene_manager.instance.assetsbundlelistgameobject[5]);
                        }
                    }
                    break;
                }
            case MainMenuButtonEvent.Ludo_online:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }
                    GlobalGameManager.instance.isludo_play_click = true;
                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[5] == null)
                        {
                            StartCoroutine(Loadassetsbundle.instance.loadassets(
                                 "https://game-assets.example/partner-e/ludo",
                                  "GlobalGameManager",
                                  EventSystem.current.currentSelectedGameObject,
                                  gameassetsdownloadlist.ludo));
                        }
                        else
                        {
                            if (GlobalGameManager.instance.previousScene != null)
                                GlobalGameManager.instance.WaitAndDestroyOldScreen(GlobalGameManager.instance.previousScene);

                            Screen.orientation = ScreenOrientation.Portrait;
                            GlobalGameManager.instance.LudomodefromOutside = LudomodefromOutside.ludo_online;
                            Instantiate(global_all_scene_manager.instance.assetsbundlelistgameobject[5]);
                        }
                    }
                    break;
                }
            case MainMenuButtonEvent.Ludo_computer:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }
                    GlobalGameManager.instance.isludo_play_click = true;
                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[5] == null)
                        {
                            StartCoroutine(Loadassetsbundle.instance.loadassets(
                                 "https://game-assets.example/partner-e/ludo",
                                  "GlobalGameManager",
                                  EventSystem.current.currentSelectedGameObject,
                                  gameassetsdownloadlist.ludo));
                        }
                        else
                        {
                            if (GlobalGameManager.instance.previousScene != null)
                                GlobalGameManager.instance.WaitAndDestroyOldScreen(GlobalGameManager.instance.previousScene);

                            Screen.orientation = ScreenOrientation.Portrait;
                            GlobalGameManager.instance.LudomodefromOutside = LudomodefromOutside.ludo_computer;
                            Instantiate(global_all_scene_manager.instance.assetsbundlelistgameobject[5]);
                        }
                    }
                    break;
                }
            case MainMenuButtonEvent.Ludo_timer:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }
                    GlobalGameManager.instance.isludo_play_click = true;
                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[5] == null)
                        {
                            StartCoroutine(Loadassetsbundle.instance.loadassets(
                                 "https://game-assets.example/partner-e/ludo",
                                  "GlobalGameManager",
                                  EventSystem.current.currentSelectedGameObject,
                                  gameassetsdownloadlist.ludo));
                        }
                        else
                        {
                            if (GlobalGameManager.instance.previousScene != null)
                                GlobalGameManager.instance.WaitAndDestroyOldScreen(GlobalGameManager.instance.previousScene);

                            Screen.orientation = ScreenOrientation.Portrait;
                            GlobalGameManager.instance.LudomodefromOutside = LudomodefromOutside.ludo_timer;
                            Instantiate(global_all_scene_manager.instance.assetsbundlelistgameobject[5]);
                        }
                    }
                    break;
                }
            case MainMenuButtonEvent.Ludo_local:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }
                    GlobalGameManager.instance.isludo_play_click = true;
                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[5] == null)
                        {
                            StartCoroutine(Loadassetsbundle.instance.loadassets(
                                 "https://game-assets.example/partner-e/ludo",
                                  "GlobalGameManager",
                                  EventSystem.current.currentSelectedGameObject,
                                  gameassetsdownloadlist.ludo));
                        }
                        else
                        {
                            if (GlobalGameManager.instance.previousScene != null)
                                GlobalGameManager.instance.WaitAndDestroyOldScreen(GlobalGameManager.instance.previousScene);

                            Screen.orientation = ScreenOrientation.Portrait;
                            GlobalGameManager.instance.LudomodefromOutside = LudomodefromOutside.ludo_local;
                            Instantiate(global_all_scene_manager.instance.assetsbundlelistgameobject[5]);
                        }
                    }
                    break;
                }
            case MainMenuButtonEvent.Ludo_private:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }
                    GlobalGameManager.instance.isludo_play_click = true;
                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[5] == null)
                        {
                            StartCoroutine(Loadassetsbundle.instance.loadassets(
                                 "https://game-assets.example/partner-e/ludo",
                                  "GlobalGameManager",
                                  EventSystem.current.currentSelectedGameObject,
                                  gameassetsdownloadlist.ludo));
                        }
                        else
                        {
                            if (GlobalGameManager.instance.previousScene != null)
                                GlobalGameManager.instance.WaitAndDestroyOldScreen(GlobalGameManager.instance.previousScene);

                            Screen.orientation = ScreenOrientation.Portrait;
                            GlobalGameManager.instance.LudomodefromOutside = LudomodefromOutside.ludo_private;
                            Instantiate(global_all_scene_manager.instance.assetsbundlelistgameobject[5]);
                        }
                    }
                    break;
                }
            case MainMenuButtonEvent.Teenpatti_ak47:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }
                    if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
                    {
                        ShowMessage("Please login to continue", () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.LOGIN).ToString());
                        }, () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.REGISTER).ToString());
                        }, "Login", "Register");
                        return;
                    }
                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[1] != null)
                        {
                            // The AK47 variant reuses slot 1 and screens[25] like Classic, and
                            // only changes the game type that is stored.
                            GlobalGameManager.instance.Teenpatti_GameType = Teenpatti_Games.AK47;
                            screens[25].SetActive(true);
                        }
                        else
                            StartCoroutine(Loadassetsbundle.instance.loadassets_and_wait(
                                        "https://game-assets.example/main/teenpatti",
                                         "teenpatti_object",
                                          EventSystem.current.currentSelectedGameObject,
                                          true,
                                          Teenpatti_Games.AK47));
                    }
                    break;
                }
            case MainMenuButtonEvent.PointRummy:
                {

                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }
                    if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
                    {
                        ShowMessage("Please login to continue", () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.LOGIN).ToString());
                        }, () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.REGISTER).ToString());
                        }, "Login", "Register");
                        return;
                    }

                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        // Rummy uses slot 0. With the bundle present, it copies the object into
                        // gameScensPrefabs[1] and calls OnlineClickOnPlay(false), but only when a
                        // MainMenuRoomHandller instance exists. Otherwise the tap has no effect.
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[0] == null)
                            StartCoroutine(Loadassetsbundle.instance.loadassets_and_wait(
                                        "https://game-assets.example/main/rummy",
                                         "GamePlay",
                                          EventSystem.current.currentSelectedGameObject, false, Teenpatti_Games.AK47));
                        else
                        {
                            if (MainMenuRoomHandller.instance != null)
                            {
                                GlobalGameManager.instance.gameScensPrefabs[1] = global_all_scene_manager.instance.assetsbundlelistgameobject[0];
                                MainMenuRoomHandller.instance.OnlineClickOnPlay(false);
                            }
                        }
                    }
                    break;
                }
            case MainMenuButtonEvent.PoolRummy:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }
                    if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
                    {
                        ShowMessage("Please login to continue", () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.LOGIN).ToString());
                        }, () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.REGISTER).ToString());
                        }, "Login", "Register");
                        return;
                    }

                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        // PoolRummy passes an extra true to the download call and calls
                        // OnlineClickOnPlay(true) when the bundle is already present.
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[0] == null)
                            StartCoroutine(Loadassetsbundle.instance.loadassets_and_wait(
                                        "https://game-assets.example/main/rummy",
                                         "GamePlay",
                                          EventSystem.current.currentSelectedGameObject, false, Teenpatti_Games.AK47, true));
                        else
                        {
                            if (MainMenuRoomHandller.instance != null)
                            {
                                GlobalGameManager.instance.gameScensPrefabs[1] = global_all_scene_manager.instance.assetsbundlelistgameobject[0];
                                MainMenuRoomHandller.instance.OnlineClickOnPlay(true);
                            }
                        }
                    }
                    break;
                }
            case MainMenuButtonEvent.DealRummy:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }
                    if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
                    {
                        ShowMessage("Please login to continue", () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.LOGIN).ToString());
                        }, () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.REGISTER).ToString());
                        }, "Login", "Register");
                        return;
                    }

                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        // DealRummy downloads with the same arguments as PoolRummy, but with the
                        // bundle present it calls OnlineClickOnDeal instead.
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[0] == null)
                            StartCoroutine(Loadassetsbundle.instance.loadassets_and_wait(
                                        "https://game-assets.example/main/rummy",
                                         "GamePlay",
                                          EventSystem.current.currentSelectedGameObject, false, Teenpatti_Games.AK47, true));
                        else
                        {
                            if (MainMenuRoomHandller.instance != null)
                            {
                                GlobalGameManager.instance.gameScensPrefabs[1] = global_all_scene_manager.instance.assetsbundlelistgameobject[0];
                                MainMenuRoomHandller.instance.OnlineClickOnDeal();
                            }
                        }
                    }
                    break;
                }
            case MainMenuButtonEvent.Teenpatti_muflish:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }
                    if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
                    {
                        ShowMessage("Please login to continue", () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.LOGIN).ToString());
                        }, () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.REGISTER).ToString());
                        }, "Login", "Register");
                        return;
                    }
                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[1] != null)
                        {
                            // Unlike Classic and AK47, the Muflish and Joker cases stop the
                            // background music before activating screens[25].
                            SoundManager.instance.ToggleBgMusic(false);
                            GlobalGameManager.instance.Teenpatti_GameType = Teenpatti_Games.Muflish;
                            screens[25].SetActive(true);
                        }
                        else
                            StartCoroutine(Loadassetsbundle.instance.loadassets_and_wait(
                                        "https://game-assets.example/main/teenpatti",
                                         "teenpatti_object",
                                          EventSystem.current.currentSelectedGameObject,
                                          true,
                                          Teenpatti_Games.Muflish));
                    }
                    break;
                }
            case MainMenuButtonEvent.Teenpatti_joker:
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MainMenuController.instance.ShowMessage("PLease check your internet Connection!");
                        return;
                    }
                    if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
                    {
                        ShowMessage("Please login to continue", () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.LOGIN).ToString());
                        }, () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.REGISTER).ToString());
                        }, "Login", "Register");
                        return;
                    }

                    if (!EventSystem.current.currentSelectedGameObject.transform.Find("download/downloading").gameObject.active)
                    {
                        if (global_all_scene_manager.instance.assetsbundlelistgameobject[1] != null)
                        {
                            SoundManager.instance.ToggleBgMusic(false);
                            GlobalGameManager.instance.Teenpatti_GameType = Teenpatti_Games.Joker;
                            screens[25].SetActive(true);
                        }
                        else
                            StartCoroutine(Loadassetsbundle.instance.loadassets_and_wait("https://game-assets.example/main/teenpatti", "teenpatti_object", EventSystem.current.currentSelectedGameObject, true, Teenpatti_Games.Joker));
                    }
                    break;
                }
            case MainMenuButtonEvent.PLAYER_PROFILE:
                {
                    if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
                    {
                        ShowMessage("Please login to continue", () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.LOGIN).ToString());
                        }, () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.REGISTER).ToString());
                        }, "Login", "Register");
                        return;
                    }
                    // The profile buttons also refuse while a PlayerProfileManager instance
                    // exists, so a second profile screen cannot open over one already present.
                    if (isButtonLock || (PlayerProfileManager.instance != null))
                    {
                        Debug.LogError("Button is lock returning from method ..");
                        return;
                    }
                    // The plain profile button picks its section but leaves isSupportProfile at
                    // whatever value an earlier button set.
                    profile_screen_type = profile_screens_enums.profile;
                    ToggleScreen(ScreenType.PLAYER_PROFILE, true);
                    break;
                }
            case MainMenuButtonEvent.UPDATE_APP:
                {
                    // Opens the portal address supplied by GlobalGameManager in the system
                    // browser.
                    Application.OpenURL(GlobalGameManager.instance.GetPortalURL());
                    break;
                }
            case MainMenuButtonEvent.QUIT_GAME:
                {
                    // Quitting asks for confirmation first; the No callback is empty, so declining
                    // just closes the popup.
                    ShowMessage("Do you really want to exit?", () =>
                    {
                        Debug.LogError("Quit Game Called...");
                        Application.Quit();
                    }, () =>
                    {

                    }, "Yes", "No");
                    break;
                }
            case MainMenuButtonEvent.HELP:
                {
                    if (isButtonLock)
                    {
                        Debug.LogError("Button is lock returning from method ..");
                        return;
                    }
                    ToggleScreen(ScreenType.HOW_TO_PLAY, true);
                    break;
                }
            case MainMenuButtonEvent.PRIVATE_TABLE:
                {
                    if (isButtonLock)
                    {
                        Debug.LogError("Button is lock returning from method ..");
                        return;
                    }

                    // PRIVATE_TABLE works as a toggle. An open panel is closed and the room
                    // handler is told OnChangeMode(2). Otherwise the backend check runs first, and
                    // its failure popup returns to the main menu when OK is pressed.
                    if (IsScreenActive(ScreenType.PRIVATE_ROOM))
                    {
                        DestroyOldScreens(ScreenType.PRIVATE_ROOM);
                        MainMenuRoomHandller.instance.OnChangeMode(2);
                    }
                    else
                    {
                        if (!WebServices.instance.IsInternetAvailable())
                        {
                            ShowMessage("Internet connection not found, please check your internet connection.", () =>
                            {
                                ToggleScreen(ScreenType.MAIN_MENU, true);
                            });
                            return;
                        }
                        ToggleScreen(ScreenType.PRIVATE_ROOM, true);
                    }
                    break;
                }
            case MainMenuButtonEvent.CREATE_ROOM:
                {
                    if (isButtonLock)
                    {
                        Debug.LogError("Button is lock returning from method ..");
                        return;
                    }
                    if (!WebServices.instance.IsInternetAvailable())
                    {
                        ShowMessage("Internet connection not found, please check your internet connection.");
                        return;
                    }
                    // Creating a room closes the private-room panel, marks this player as the room
                    // creator and opens room selection.
                    DestroyOldScreens(ScreenType.PRIVATE_ROOM);
                    GlobalGameManager.IsRoomJoiner = false;
                    ToggleScreen(ScreenType.ROOM_SELECTION, true);
                    break;
                }
            case MainMenuButtonEvent.JOIN_ROOM:
                {
                    if (isButtonLock)
                    {
                        Debug.LogError("Button is lock returning from method ..");
                        return;
                    }
                    if (!WebServices.instance.IsInternetAvailable())
                    {
                        ShowMessage("Internet connection not found, please check your internet connection.");
                        return;
                    }
                    // Joining marks the player as joiner, switches to friends mode and goes
                    // straight to the loading sequence, with no balance check at this point.
                    DestroyOldScreens(ScreenType.PRIVATE_ROOM);
                    GlobalGameManager.IsRoomJoiner = true;
                    GlobalGameManager.instance.SetGameMode(GameMode.PLAY_WITH_FRIENDS);
                    LoadInGameScene();
                    break;
                }
            case MainMenuButtonEvent.ADD_CASH:
                {
                    if (isButtonLock)
                    {
                        Debug.LogError("Button is lock returning from method ..");
                        return;
                    }
                    if (!WebServices.instance.IsInternetAvailable())
                    {
                        ShowMessage("Internet connection not found, please check your internet connection.");
                        return;
                    }
                    if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
                    {
                        ShowMessage("Please login to continue", () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.LOGIN).ToString());
                        }, () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.REGISTER).ToString());
                        }, "Login", "Register");
                        return;
                    }
                    // ADD_CASH toggles the payment screen after the lock, backend and login checks
                    // have passed.
                    if (IsScreenActive(ScreenType.PAYMENT))
                    {
                        ToggleScreen(ScreenType.PAYMENT, false);
                    }
                    else
                    {
                        ToggleScreen(ScreenType.PAYMENT, true);
                    }
                    break;
                }
            case MainMenuButtonEvent.ROOMS:
                {
                    if (isButtonLock)
                    {
                        Debug.LogError("Button is lock returning from method ..");
                        return;
                    }
                    ToggleScreen(ScreenType.ROOM_SELECTION, true);
                    break;
                }
            case MainMenuButtonEvent.SELECT_TABLE:
                {
                    if (isButtonLock)
                    {
                        Debug.LogError("Button is lock returning from method ..");
                        return;
                    }
                    if (IsScreenActive(ScreenType.TABLE_SELECTION))
                    {
                        ToggleScreen(ScreenType.TABLE_SELECTION, false);
                    }
                    else
                    {
                        ToggleScreen(ScreenType.TABLE_SELECTION, true);
                    }
                    break;
                }
            case MainMenuButtonEvent.CARD_BUTTON:
                {
                    if (isButtonLock)
                    {
                        Debug.LogError("Button is lock returning from method ..");
                        return;
                    }
                    // The card screen is toggled by negating its current presence, with the lock
                    // flag passed explicitly.
                    ToggleScreen(ScreenType.CARD_SELECTION, !IsScreenActive(ScreenType.CARD_SELECTION), true);
                    break;
                }
            case MainMenuButtonEvent.SUPPORT_BUTTON:
                {
                    if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
                    {
                        ShowMessage("Please login to continue", () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.LOGIN).ToString());
                        }, () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.REGISTER).ToString());
                        }, "Login", "Register");
                        return;
                    }

                    if (isButtonLock || (PlayerProfileManager.instance != null))
                    {
                        Debug.LogError("Button is lock returning from method ..");
                        return;
                    }
                    // Support, withdraw, transaction and KYC share one pattern: login gate, lock
                    // or open-profile guard, then set isSupportProfile and the profile section
                    // before opening PLAYER_PROFILE.
                    isSupportProfile = true;
                    profile_screen_type = profile_screens_enums.support;
                    ToggleScreen(ScreenType.PLAYER_PROFILE, true);
                    break;
                }
            case MainMenuButtonEvent.Withdrawl:
                {
                    if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
                    {
                        ShowMessage("Please login to continue", () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.LOGIN).ToString());
                        }, () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.REGISTER).ToString());
                        }, "Login", "Register");
                        return;
                    }

                    if (isButtonLock || (PlayerProfileManager.instance != null))
                    {
                        Debug.LogError("Button is lock returning from method ..");
                        return;
                    }
                    isSupportProfile = true;
                    profile_screen_type = profile_screens_enums.withdraw;
                    ToggleScreen(ScreenType.PLAYER_PROFILE, true);
                    break;
                }
            case MainMenuButtonEvent.Transaction:
                {
                    Debug.LogError("transaction button click");
                    if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
                    {
                        ShowMessage("Please login to continue", () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.LOGIN).ToString());
                        }, () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.REGISTER).ToString());
                        }, "Login", "Register");
                        return;
                    }

                    if (isButtonLock || (PlayerProfileManager.instance != null))
                    {
                        Debug.LogError("Button is lock returning from method ..");
                        return;
                    }
                    isSupportProfile = true;
                    profile_screen_type = profile_screens_enums.transaction;
                    ToggleScreen(ScreenType.PLAYER_PROFILE, true);
                    break;
                }
            case MainMenuButtonEvent.KYC:
                {
                    Debug.LogError("transaction button click");
                    if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
                    {
                        ShowMessage("Please login to continue", () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.LOGIN).ToString());
                        }, () =>
                        {
                            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.REGISTER).ToString());
                        }, "Login", "Register");
                        return;
                    }

                    if (isButtonLock || (PlayerProfileManager.instance != null))
                    {
                        Debug.LogError("Button is lock returning from method ..");
                        return;
                    }
                    isSupportProfile = true;
                    profile_screen_type = profile_screens_enums.kyc;
                    ToggleScreen(ScreenType.PLAYER_PROFILE, true);
                    break;
                }
            case MainMenuButtonEvent.SCRATCH_CARD_POINTS:
                {
                    break;
                }
            case MainMenuButtonEvent.SHARE:
                {
                    break;
                }
            case MainMenuButtonEvent.FORTUNE_WHEEL:
                {
                    if (isButtonLock)
                    {
                        Debug.LogError("Button is lock returning from method ..");
                        return;
                    }
                    // The fortune wheel, identity, ambience, coupon and leaderboard buttons each
                    // toggle their own screen by negating IsScreenActive.
                    ToggleScreen(ScreenType.FORTUNE_WHEEL, !IsScreenActive(ScreenType.FORTUNE_WHEEL));
                    break;
                }
            case MainMenuButtonEvent.IDENTITY:
                {
                    if (isButtonLock)
                    {
                        Debug.LogError("Button is lock returning from method ..");
                        return;
                    }
                    ToggleScreen(ScreenType.IDENTITY_SCREEN, !IsScreenActive(ScreenType.IDENTITY_SCREEN));
                    break;
                }
            case MainMenuButtonEvent.AMBIENCE:
                {
                    if (isButtonLock)
                    {
                        Debug.LogError("Button is lock returning from method ..");
                        return;
                    }
                    ToggleScreen(ScreenType.AMBIENCE, !IsScreenActive(ScreenType.AMBIENCE));
                    break;
                }
            case MainMenuButtonEvent.COUPON:
                {
                    if (isButtonLock)
                    {
                        Debug.LogError("Button is lock returning from method ..");
                        return;
                    }
                    ToggleScreen(ScreenType.COUPON_SCREEN, !IsScreenActive(ScreenType.COUPON_SCREEN));
                    break;
                }
            case MainMenuButtonEvent.LEADERBOARD:
                {
                    if (isButtonLock)
                    {
                        Debug.LogError("Button is lock returning from method ..");
                        return;
                    }
                    ToggleScreen(ScreenType.LEADERBOARD, !IsScreenActive(ScreenType.LEADERBOARD));
                    break;
                }
            case MainMenuButtonEvent.TOURNAMENT:
                {
                    // TOURNAMENT toggles its screen without checking the button lock.
                    ToggleScreen(ScreenType.TOURNAMENT, !IsScreenActive(ScreenType.TOURNAMENT));
                    break;
                }
            case MainMenuButtonEvent.FACEBOOK:
                {

                    break;
                }
            default:
                {
                    // Events not covered above are only logged.
                    Debug.LogError("Unhandled Main Menu Event Found = " + eventType);
                    break;
                }
        }
    }
    #endregion

    #region PRIVATE_METHODS
    /// <summary>
    /// Use this method to toggle the ui screens
    /// </summary>
    private void Init()
    {
        // Runs 0.2 seconds after Start. It hides gamehide, refreshes the text, and clears leftover
        // children from screenLayer entries 0, 1 and 3. It then takes one of two paths: on first
        // load, the notice, splash and delayed login check; on later loads, straight to the main
        // menu plus a user-record fetch.
        gamehide.SetActive(false);
        UpdateAllText();
        // Destroy is deferred until the end of the frame, so childCount stays constant during
        // these loops and indexing by i visits each child exactly once.
        for (int i = 0; i < screenLayer[0].childCount; i++)
        {//Destroying old screens
            Destroy(screenLayer[0].GetChild(i).gameObject);
        }
        for (int i = 0; i < screenLayer[1].childCount; i++)
        {//Destroying old screens
            Destroy(screenLayer[1].GetChild(i).gameObject);
        }
        for (int i = 0; i < screenLayer[3].childCount; i++)
        {//Destroying old screens
            Destroy(screenLayer[3].GetChild(i).gameObject);
        }
        if (GlobalGameManager.isFirstTimeLoading)
        {
            Notice.SetActive(true);
            // The empty catch swallows any failure while reading the notice text, so the notice
            // stays visible with whatever text it already had.
            try
            {
                Notice_txt.text = GlobalGameManager.instance.notice_text;
            }
            catch { }
            // The flag is cleared before the splash appears, so later Init runs (such as returning
            // from a game) take the else branch. Start reads the same flag and has already run by
            // now.
            GlobalGameManager.isFirstTimeLoading = false;
            ToggleScreen(ScreenType.SPLASH, true, false);
            StartCoroutine(WaitAndHideSplashScreen());
        }
        else
        {
            // On later loads, banner children whose names match the downloaded sprites are hidden.
            // The surrounding try/catch lets the menu open even if the list or parent is missing.
            try
            {
                foreach (Sprite c in GlobalGameManager.instance.Popup_banner_imageList)
                {
                    if (MainMenuController.instance.popupbanner_image_transform.transform.Find(c.name) != null)
                    {
                        MainMenuController.instance.popupbanner_image_transform.transform.Find(c.name).gameObject.SetActive(false);
                    }
                }
            }
            catch { }
            ToggleScreen(ScreenType.MAIN_MENU, true);
            // Only verified players fetch their record. If the backend is unreachable, a
            // two-second poll starts and performs the fetch once it succeeds.
            if (GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
            {
                if (WebServices.instance.IsInternetAvailable())
                {
                    FetchUserRecords();
                }
                else
                {
                    ToggleNetCheckRoutine(true);
                }
            }
        }
    }

    /// <summary>
    /// Use this method to check that the given screen is active or not
    /// </summary>
    /// <param name="screenName">Screen type which is active or not</param>
    /// <returns></returns>
    private bool IsScreenActive(ScreenType screenName)
    {
        //Taking new UIScreenLayer here...
        UIScreenLayers uiScreenLayer = GetScreenLayer(screenName);
        // Only the layer that GetScreenLayer assigns to screenName is scanned. A screen still
        // counts as active while it is hiding, as long as its object has not been destroyed.
        // Example: SETTINGS is looked up on LAYER_2.
        for (int i = 0; i < screenLayer[(int)uiScreenLayer].childCount; i++)
        {
            if ((ScreenType)screenLayer[(int)uiScreenLayer].GetChild(i).gameObject.GetComponent<ScreenScript>().GetScreenType() == screenName)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Use this method to know whether the main menu buttons are locked
    /// </summary>
    /// <returns></returns>
    public bool IsButtonLock()
    {
        return isButtonLock;
    }

    /// <summary>
    /// Use this method to get the ui layer on which the given screen is spawned
    /// </summary>
    /// <param name="screenType"></param>
    /// <returns></returns>
    public UIScreenLayers GetScreenLayer(ScreenType screenType)
    {
        // Screen types that share a layer replace one another, because ToggleScreen hides every
        // other visible screen on the target layer before showing one. Any type not listed,
        // including NULL, falls to LAYER_1.
        switch (screenType)
        {
            case ScreenType.MAIN_MENU:
            case ScreenType.GAMES:
            case ScreenType.PLAYER_PROFILE:
                return UIScreenLayers.LAYER_1;
            case ScreenType.TOP_MENU:
            case ScreenType.BOTTOM_MENU:
                return UIScreenLayers.LAYER_1;
            // Opening any of these LAYER_2 panels, for example SETTINGS, hides PAYMENT or
            // COUPON_SCREEN if one is showing.
            case ScreenType.PRIVATE_ROOM:
            case ScreenType.SETTINGS:
            case ScreenType.PAYMENT:
            case ScreenType.CARD_SELECTION:
            case ScreenType.SUPPORT:
            case ScreenType.COUPON_SCREEN:
            case ScreenType.LEADERBOARD:
                return UIScreenLayers.LAYER_2;
            // MESSAGE gets its own layer, so popups do not push other screens away. LOADING and
            // SPLASH share LAYER_7 and replace each other.
            case ScreenType.MESSAGE:
                return UIScreenLayers.LAYER_5;
            case ScreenType.LOADING:
            case ScreenType.SPLASH:
                return UIScreenLayers.LAYER_7;
            case ScreenType.REGISTRATION:
            case ScreenType.TABLE_SELECTION:
            case ScreenType.TUTORIAL:
            case ScreenType.ROOM_SELECTION:
            case ScreenType.HOW_TO_PLAY:
            case ScreenType.FORTUNE_WHEEL:
            case ScreenType.IDENTITY_SCREEN:
            case ScreenType.AMBIENCE:
            case ScreenType.TOURNAMENT:
                return UIScreenLayers.LAYER_4;
            case ScreenType.FETCHING_DATA:
                return UIScreenLayers.LAYER_6;
            default:
                return UIScreenLayers.LAYER_1;
        }
    }

    /// <summary>
    /// Use this method to get the top most active screen, checking the upper layers first
    /// </summary>
    /// <returns></returns>
    public ScreenType GetDestroyableActiveScreen()
    {
        // Checks screenLayer entries from index 5 down to 0 and returns the type of the first
        // child of the first non-empty one. Entries beyond index 5 are not examined. Example: if
        // entries 4 and 1 both have children, the first child of entry 4 is reported; if all six
        // are empty, the result is ScreenType.NULL.
        int[] layerOrder = { 5, 4, 3, 2, 1, 0 };
        foreach (int layerIndex in layerOrder)
        {
            if (screenLayer[layerIndex].childCount > 0)
                return (ScreenType)screenLayer[layerIndex].GetChild(0).gameObject.GetComponent<ScreenScript>().GetScreenType();
        }
        return ScreenType.NULL;
    }

    /// <summary>
    /// Use to call GlobalGameManager.LoadScene () functionality, after show loading screen and destroy old screens
    /// </summary>
    public void LoadInGameScene()
    {
        // Goes through WaitAndLoadScene, so main-menu screens are hidden and the loading screen
        // appears before GlobalGameManager loads gameplay.
        StartCoroutine(WaitAndLoadScene());
    }

    /// <summary>
    /// Use this method to handle actions on click of current game button
    /// </summary>
    public void OnClickOnCurrentGame()
    {
        // Marks the previous-match status as shown and reads the match saved in prefs. An empty
        // saved string logs and stops.
        GlobalGameManager.instance.TogglePreviousMatchStatus(true);
        RoomData room = new RoomData();
        string previousMatchDetails = PlayerPrefsData.GetString(PrefsKey.PreviousMatchDetails, "");
        if (previousMatchDetails.Length <= 0)
        {
            Debug.LogError("Null Reference excption found previous match details not found...");
            return;
        }

        // The parsed RoomData replaces the placeholder created above. Its isRoomJoiner value is
        // copied to the static flag so the gameplay scene joins in the same role.
        room = JsonUtility.FromJson<RoomData>(previousMatchDetails);
        if (room == null)
        {
            Debug.LogError("Null Reference exception got null object while parsing previous match data.");
            return;
        }

        GlobalGameManager.instance.SetRoomData(room);
        GlobalGameManager.IsRoomJoiner = room.isRoomJoiner;
        LoadInGameScene();
    }

    /// <summary>
    /// Called when login got failed
    /// </summary>
    private void OnLoginFailed()
    {

    }

    /// <summary>
    /// Called when the progress bar updates
    /// </summary>
    /// <param name="progress"></param>
    /// <param name="requestType"></param>
    public void OnProgressBarUpdated(float progress, RequestType requestType)
    {
        // The bar does not follow the reported value closely. Below 0.8, each callback adds 0.1 to
        // the current fill only while the fill is at most 0.8; for example, fill 0.3 tweens to
        // 0.4, and fill 0.85 stays. From 0.8 on, it tweens to progress + 0.1, so 0.9 reaches 1.0.
        // Each tween lasts 0.1 seconds.
        if (progressBarImage != null)
        {
            if (progress >= 0.8f)
            {
                progressBarImage.DOFillAmount(progress + 0.1f, 0.1f);
            }
            else
            {
                float progressIndex = progressBarImage.fillAmount;
                if (progressIndex <= 0.8f)
                    progressBarImage.DOFillAmount(progressIndex + 0.1f, 0.1f);
            }
        }
    }

    /// <summary>
    /// Called when server responce found .
    /// </summary>
    /// <param name="requestType"></param>
    /// <param name="serverResponse"></param>
    /// <param name="isShowErrorMessage"></param>
    /// <param name="errorMessage"></param>
    public void OnServerResponseFound(RequestType requestType, string serverResponse, bool isShowErrorMessage, string errorMessage)
    {
        // This is the callback passed to every SendRequest call in this class, and the branches
        // dispatch on requestType. Login replies may chain further requests (device-id update,
        // referral update) whose replies come back here and trigger another Login request.
        if (requestType == RequestType.Login)
        {
            // The fetching screen closes on every login reply, whether it succeeded or not.
            DestroyOldScreens(ScreenType.FETCHING_DATA);
            // A transport or server error shows its message with OnLoginFailed as the OK action.
            // If the backend is unreachable, polling starts so the fetch repeats once it returns.
            if (isShowErrorMessage && errorMessage.Length > 0)
            {
                ShowMessage(errorMessage, OnLoginFailed);
                if (!WebServices.instance.IsInternetAvailable())
                {
                    ToggleNetCheckRoutine(true);
                }
                DestroyOldScreens(ScreenType.LOADING);
                return;
            }
            // An empty body with no error message is treated as an unresponsive server.
            if (serverResponse.Length <= 0)
            {
                ShowMessage("Server is not responding please try again later.");
                DestroyOldScreens(ScreenType.LOADING);
                return;
            }
            if (serverResponse.Length > 0)
            {
                DestroyOldScreens(ScreenType.LOADING);
                JsonData responseData = JsonMapper.ToObject(serverResponse);
                // The reply counts as a failure only when success is not "6" and status equals
                // false. The text to inspect comes from the "response" key if the raw body
                // contains that word, otherwise from "message".
                if (responseData["success"].ToString() != "6" && responseData["status"].Equals(false))
                {
                    string messageToShow = "";
                    if (serverResponse.Contains("response"))
                        messageToShow = responseData["response"].ToString();
                    else
                        messageToShow = responseData["message"].ToString();
                    Debug.LogError(messageToShow);
                    // Failure messages are matched by substring. A blocked user gets a contact
                    // prompt, an unverified user goes to OTP confirmation, a device mismatch opens
                    // the device-id prompt, and anything else logs the player out and shows the
                    // login screen.
                    if (messageToShow.Contains("User is blocked by admin"))
                    {
                        ShowMessage("Your record is obstructed by administrator please reach us to unblock your account."
                            , () =>
                            {
                                Application.OpenURL(GlobalGameManager.instance.GetPortalURL());
                            },
                            () =>
                            {

                            },
                            "Contact Us",
                            "Cancel");
                        return;
                    }
                    else if (messageToShow.Contains("User Not Verified"))
                    {
                        ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.OTP_CONFIRMATION).ToString());
                        return;
                    }
                    else if (messageToShow.Contains("Device Id not matched"))
                    {
                        // The cached mobile number and password are passed to UpdateDeviceID.
                        // Whatever the prompt's choice, it runs later, so this branch returns
                        // immediately.
                        PlayerPersonalDetails playerData = GlobalGameManager.instance.GetPlayerPersonalDetails();
                        UpdateDeviceID(playerData.mobileNo, playerData.password);
                        return;
                    }
                    GlobalGameManager.instance.LogOut();
                    UpdateAllText();
                    ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.LOGIN).ToString());
                    ShowMessage("Authorization failed " + responseData["message"] + " please login again to continue");
                    return;
                }
                PlayerPersonalDetails playerProfile = GlobalGameManager.instance.GetPlayerPersonalDetails();
                // The user id is parsed as an integer into the static USER_ID and mirrored as a
                // string on the profile. savetocken later needs it to be non-zero to post the
                // token.
                GlobalGameManager.USER_ID = int.Parse(responseData["result"]["userId"].ToString());
                playerProfile.userId = GlobalGameManager.USER_ID.ToString();
                // Token submission starts only when a token is already held. The coroutine waits
                // five seconds before using USER_ID.
                if (!string.IsNullOrEmpty(GlobalGameManager.instance.firebasetoken))
                {
                    StartCoroutine(savetocken(GlobalGameManager.instance.firebasetoken));
                }
                playerProfile.userName = responseData["result"]["userName"].ToString();
                playerProfile.emailId = responseData["result"]["emailId"].ToString();
                playerProfile.mobileNo = responseData["result"]["mobile"].ToString();
                playerProfile.countryName = responseData["result"]["countryName"].ToString();
                playerProfile.socialId = responseData["result"]["socialId"].ToString();

                // An empty or absent profile address is stored as an empty string rather than kept
                // from an earlier session.
                if (responseData["result"]["userProfile"] != null && responseData["result"]["userProfile"].ToString().Length > 0)
                {
                    playerProfile.userProfileImageUrl = responseData["result"]["userProfile"].ToString();
                }
                else
                {
                    playerProfile.userProfileImageUrl = "";
                }

                // The referral code is only overwritten when the reply carries a non-empty one, so
                // an older code is kept otherwise.
                if (responseData["result"]["referalCode"] != null && responseData["result"]["referalCode"].ToString().Length > 0)
                {
                    playerProfile.referralCode = responseData["result"]["referalCode"].ToString();
                }

                if (responseData["result"]["mainWallet"] != null && responseData["result"]["mainWallet"].ToString().Length > 0)
                {
                    // The main wallet is written twice: here into gamePoints[1] with a "000"
                    // default, and further down into mainWallet with a "0" default.
                    playerProfile.gamePoints[1] = Utility.DeleteDecimals(responseData["result"]["mainWallet"].ToString());
                }
                else
                {
                    playerProfile.gamePoints[1] = "000";
                }

                if (responseData["result"]["winWallet"] != null && responseData["result"]["winWallet"].ToString().Length > 0)
                {
                    playerProfile.winWallet = Utility.DeleteDecimals(responseData["result"]["winWallet"].ToString());
                }
                else
                {
                    playerProfile.winWallet = "000";
                }

                // A positive referral amount sends the referral update and stops here. That reply
                // triggers a fresh login, so the remaining fields and the total are filled on the
                // next pass. Example: "25" takes this path, "0" continues below.
                if (responseData["result"]["referredAmt"] != null && responseData["result"]["referredAmt"].ToString().Length > 0 && float.Parse(responseData["result"]["referredAmt"].ToString()) > 0)
                {
                    UpdateUserReferrAmount();
                    return;
                }


                if (responseData["result"]["mainWallet"] != null && responseData["result"]["mainWallet"].ToString().Length > 0)
                {
                    playerProfile.mainWallet = Utility.DeleteDecimals(responseData["result"]["mainWallet"].ToString());
                }
                else
                {
                    playerProfile.mainWallet = "0";
                }
                if (responseData["result"]["gullak_wallet"] != null && responseData["result"]["gullak_wallet"].ToString().Length > 0)
                {
                    playerProfile.gullak_wallet = Utility.DeleteDecimals(responseData["result"]["gullak_wallet"].ToString());
                }
                else
                {
                    playerProfile.gullak_wallet = "0";
                }
                // The win wallet is assigned again with a "0" default, replacing the "000" default
                // set above for the same case.
                if (responseData["result"]["winWallet"] != null && responseData["result"]["winWallet"].ToString().Length > 0)
                {
                    playerProfile.winWallet = Utility.DeleteDecimals(responseData["result"]["winWallet"].ToString());
                }
                else
                {
                    playerProfile.winWallet = "0";
                }

                // The bonus is parsed only when the raw text contains "bonus2" anywhere. Otherwise
                // bonusCoins keeps its previous value.
                if (serverResponse.Contains("bonus2"))
                {
                    if (responseData["result"]["bonus2"] != null && responseData["result"]["bonus2"].ToString().Length > 0)
                    {
                        playerProfile.bonusCoins = float.Parse(responseData["result"]["bonus2"].ToString());
                    }
                }
                Debug.Log("win wallete = " + playerProfile.winWallet);
                Debug.Log("main wallete = " + playerProfile.mainWallet);
                // The displayed total is the float sum of the two wallets, converted back to text.
                // Example: mainWallet "120" and winWallet "30" give gamePoints[0] = "150".
                playerProfile.gamePoints[0] = (float.Parse(playerProfile.mainWallet) + float.Parse(playerProfile.winWallet)).ToString();
                GlobalGameManager.instance.SetPlayerPersonalDetails(playerProfile);
                UpdateAllText();
                // When StartGame requested a game before this login, the flag is consumed here and
                // the room balance is checked against the fresh total.
                if (isLoadInGame)
                {
                    isLoadInGame = false;
                    ProcedToJoinRoom();
                }
                // The profile photo is requested after every successful login, and
                // OnUserProfileDownloaded applies it or falls back to the default sprite.
                WebServices.instance.DownloadImage(playerProfile.userProfileImageUrl, "userProfile", OnUserProfileDownloaded);
                return;
            }
        }
        else if (requestType == RequestType.GetAppVersion)
        {
            // The version reply is acted on only when there is no error and the body is non-empty.
            // Other cases fall through without any message.
            if (errorMessage.Length <= 0 && serverResponse.Length > 0)
            {
                JsonData data = JsonMapper.ToObject(serverResponse);
                Debug.LogError("game update api calling responce = " + serverResponse + data["result"][0]["maintainance"]);
                // Only the first entry of the result array is read. A maintenance value of exactly
                // "Yes" shows the server's message and quits when OK is pressed.
                if (data["result"][0]["maintainance"].ToString() == "Yes")
                {
                    ShowMessage(data["result"][0]["maintainanceMsg"].ToString(), () =>
                    {
                        Application.Quit();
                    });
                }
                else
                {
                    // Versions are compared as exact strings, so "1.2" and "1.2.0" count as
                    // different and trigger the update prompt.
                    if (data["result"][0]["version"].ToString() == Application.version)
                    {
                        Debug.Log("Version upto date.. ");
                        return;
                    }
                    // The asset cache and all PlayerPrefs are wiped before the prompt appears,
                    // whichever button the player then presses.
                    Caching.ClearCache();
                    PlayerPrefs.DeleteAll();

                    ShowMessage("New app version found, please download latest version to continue.",
                        () =>
                        {
                            StartCoroutine(WaitAndCloseApplication());
                        },
                        () =>
                        {
                            Application.Quit();
                        },
                        "Download", "Cancel");
                }
                return;
            }
        }
        else if (requestType == RequestType.GetPlayerProgressData)
        {
            // The progress reply needs a success value containing "1". A playerProgress string of
            // ten characters or fewer is treated as empty.
            JsonData data = JsonMapper.ToObject(serverResponse);
            if (!data["success"].ToString().Contains("1"))
            {
                Debug.LogError("Unable to update player progress data raw data is empty");
                return;
            }
            string rawData = data["data"][0]["playerProgress"].ToString();
            if (rawData.Length <= 10)
            {
                Debug.LogError("Unable to update player progress data raw data is empty");
                return;
            }
            // Backslashes are stripped so the embedded JSON text can be parsed by PlayerPrefsData,
            // and the level bar is then refreshed.
            rawData = rawData.Replace("\\", "");
            GlobalGameManager.instance.SetPlayerProgressData(PlayerPrefsData.GetPlayerProgressData(rawData));
            UpdateLevel();
        }
        else if (requestType == RequestType.UpdateDeviceId)
        {
            JsonData response = JsonMapper.ToObject(serverResponse);
            string mesageToShow = response["message"].ToString();
            PlayerPersonalDetails player = GlobalGameManager.instance.GetPlayerPersonalDetails();
            // A successful device-id update rebuilds the login payload from the cached player and
            // logs in again. That reply re-enters the Login branch above, without a progress
            // callback.
            if (mesageToShow.Contains("Device Id updated successfully"))
            {
                LoginData loginDetails = new LoginData();
                LoginType loginType;
                loginType = GlobalGameManager.instance.GetLoginType();
                // Login type 0 sends the mobile number and password with the "phone" label. Any
                // other type sends the social id as both identifier and password, with the
                // "Facebook" label.
                loginDetails.email = (int)loginType == 0 ? player.mobileNo : player.socialId;
                loginDetails.password = (int)loginType == 0 ? player.password : player.socialId;
                loginDetails.LoginType = (int)loginType == 0 ? "phone" : "Facebook";
                loginDetails.deviceId = GlobalGameManager.instance.GetDeviceId();
                string data = JsonMapper.ToJson(loginDetails);
                WebServices.instance.SendRequest(RequestType.Login, data, true, true,
                    OnServerResponseFound, null, null);
            }
            else
            {
                // On failure the loading screen closes without locking buttons, the login screen
                // opens, and the cached player is marked unverified.
                DestroyOldScreens(ScreenType.LOADING, false);
                ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.LOGIN).ToString());
                player.IsOtpVerified = false;
                string messageToShow = "";
                if (serverResponse.Contains("response"))
                    messageToShow = response["response"].ToString();
                else
                    messageToShow = response["message"].ToString();
                if (messageToShow.Contains("User is blocked by admin"))
                {
                    ShowMessage(messageToShow + " Please contact us to unblock your account", () =>
                    {
                        Application.OpenURL(GlobalGameManager.instance.GetPortalURL());
                    },
                        () =>
                        {

                        },
                        "Contact Us",
                        "Cancel");
                    return;
                }
                else if (isShowErrorMessage && messageToShow.Length > 0)
                {
                    ShowMessage(messageToShow);
                    return;
                }
            }
        }
        else if (requestType == RequestType.UpdateReferredAmount)
        {
            // Whatever the referral reply contains, the loading screen closes and a full login is
            // sent again with the progress callback. This re-login fills the wallets that the
            // Login branch skipped.
            DestroyOldScreens(ScreenType.LOADING, false);
            PlayerPersonalDetails player = GlobalGameManager.instance.GetPlayerPersonalDetails();
            JsonData response = JsonMapper.ToObject(serverResponse);
            LoginData loginDetails = new LoginData();
            LoginType loginType;
            loginType = GlobalGameManager.instance.GetLoginType();
            loginDetails.email = (int)loginType == 0 ? player.mobileNo : player.socialId;
            loginDetails.password = (int)loginType == 0 ? player.password : player.socialId;
            loginDetails.LoginType = (int)loginType == 0 ? "phone" : "Facebook";
            loginDetails.deviceId = GlobalGameManager.instance.GetDeviceId();
            string data = JsonMapper.ToJson(loginDetails);
            WebServices.instance.SendRequest(RequestType.Login, data, true, true,
                OnServerResponseFound, OnProgressBarUpdated, null);
        }
        else
        {
            // Request types with no branch here are only logged.
            Debug.LogError("Unexpected Request type found = " + requestType);
        }
    }
    IEnumerator savetocken(string tocken)
    {
        // Waits five seconds, leaving time for the login reply to set USER_ID.
        yield return new WaitForSeconds(5.0f);
        // With a user id, the token is posted as a form and marked submitted. Without one, the
        // token is kept and marked unsubmitted, so a later attempt can reuse it.
        if (GlobalGameManager.USER_ID != 0)
        {
            GlobalGameManager.instance.isfirebasetoken_submit = true;
            WWWForm form = new WWWForm();
            form.AddField("user_id", GlobalGameManager.USER_ID);
            form.AddField("device_token", tocken);
            UnityWebRequest www = UnityWebRequest.Post("http://api.example:2001/updateDeviceToken", form);
            yield return www.SendWebRequest();
        }
        else
        {
            GlobalGameManager.instance.firebasetoken = tocken;
            GlobalGameManager.instance.isfirebasetoken_submit = false;
        }

    }
    /// <summary>
    /// Used to change profile details for testing purpooses only
    /// </summary>
    /// <param name="index"></param>
    public void OnTestUserSelected(int index)
    {
        // Overwrites the cached e-mail, password and profile address with one of two fixed test
        // accounts (index 1, or any other value), then runs the full login fetch with those
        // details.
        PlayerPersonalDetails playerDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();
        if (index == 1)
        {
            playerDetails.emailId = "tester.two@example.com";
            playerDetails.password = "<TEST_PASSWORD>";
            playerDetails.userProfileImageUrl = "";
        }
        else
        {
            playerDetails.emailId = "tester.one@example.com";
            playerDetails.password = "<TEST_PASSWORD>";
            playerDetails.userProfileImageUrl = "";
        }
        FetchUserRecords();
    }

    /// <summary>
    /// Called when profile image downloaded
    /// </summary>
    /// <param name="userProfileSprite"></param>
    public void OnUserProfileDownloaded(Texture2D userProfileSprite)
    {
        // A null download falls back to the texture of the default profile sprite, so
        // playerProfileImage is never left null after this callback.
        if (userProfileSprite != null)
        {
            GlobalGameManager.playerProfileImage = userProfileSprite;
        }
        else
        {
            GlobalGameManager.playerProfileImage = GlobalGameManager.instance.defaultUserProfileSprite.texture;
        }
        // An open profile screen is told the image changed.
        if (PlayerProfileManager.instance != null)
        {
            PlayerProfileManager.instance.OnProfileDownloaded();
        }
        // Unity overloads == for destroyed objects, so this check skips the UI update when the
        // callback arrives after the controller was destroyed, for example after a scene change.
        if (this != null)
        {
            userProfileImage.transform.Find("Loading").gameObject.SetActive(false);
            userProfileImage.transform.Find("Mask/Photo").GetComponent<RawImage>().texture = GlobalGameManager.playerProfileImage;
        }
    }

    /// <summary>
    /// Checkes the room balance and tell us weather user can join the specific room or not based on his balance
    /// </summary>
    private void ProcedToJoinRoom()
    {
        // Entry is allowed for offline rooms, or when the entry amount is at most the wallet
        // total. Example: entry "50" against total "150" loads the game; entry "200" shows the
        // buy-coins prompt, which opens the portal. An online room also needs the backend
        // reachable.
        RoomData room = GlobalGameManager.instance.GetRoomDetails();
        if (room.gameMode == GameMode.OFFLINE || float.Parse(room.requireAmountForEntry) <= float.Parse(GlobalGameManager.instance.GetPlayerPersonalDetails().gamePoints[0]))
        {
            if (room.gameMode != GameMode.OFFLINE && !WebServices.instance.IsInternetAvailable())
            {
                Debug.LogError("Internet connection not available");
                ShowMessage("Internet connection not available, please check your internet connection and try again.");
                return;
            }
            LoadInGameScene();
        }
        else
        {
            ShowMessage("You don't have enough coins to get into the room, so please buy some coins to start. You want to buy some coins?", () =>
            {
                Application.OpenURL(GlobalGameManager.instance.GetPortalURL());
            }, () =>
            {

            }, "Yes", "No");
        }
    }

    /// <summary>
    /// use this method to set the ambienc icons
    /// </summary>
    public void SetAmbienceIcon()
    {
    }
    /// <summary>
    /// Use set the background image for main menu
    /// </summary>
    /// <param name="spriteToAssign"></param>
    public void SetBackground(Sprite spriteToAssign)
    {
        backgroundImage.sprite = spriteToAssign;
    }
    /// <summary>
    /// use for TableImageIcon
    /// </summary>
    public void SetTableImageIcon()
    {
    }

    /// <summary>
    /// ShowMessage to user on the top of every screen
    /// </summary>
    /// <param name="messageToShow"></param>
    /// <param name="callBackMethod"></param>
    public void ShowMessage(string messageToShow, Action callBackMethod = null, string okButtonText = "OK")
    {
        // The single-button form never locks buttons. The OK label travels in the yes-text slot,
        // which SpawnScreen hands to ShowSingleButtonPopUp.
        ToggleScreen(ScreenType.MESSAGE, true, false, messageToShow, false, true, callBackMethod, null, null, okButtonText);
    }

    /// <summary>
    /// Use this method to show pop up on top of all other screens
    /// </summary>
    /// <param name="messageToShow"></param>
    /// <param name="onClickOnYes"></param>
    /// <param name="onClickOnNo"></param>
    /// <param name="yesButtonText"></param>
    /// <param name="noButtontext"></param>
    public void ShowMessage(string messageToShow, Action onClickOnYes, Action onClickOnNo, string yesButtonText = "Yes", string noButtontext = "No", bool iswithdraw = false)
    {
        // The two-button form forwards both callbacks, both labels and the withdraw flag to the
        // message screen. Like the single-button form, it does not lock buttons.
        ToggleScreen(ScreenType.MESSAGE, true, false, messageToShow, false, false, null, onClickOnYes, onClickOnNo, yesButtonText, noButtontext, iswithdraw);
    }

    /// <summary>
    /// Spawns the required screen
    /// </summary>
    /// <param name="screenType"></param>
    /// <param name="uiLayer"></param>
    /// <param name="messageToShow"></param>
    /// <param name="isShowSingleButtonPopUp"></param>
    /// <param name="onClickOnMessageOkButton"></param>
    /// <param name="onClickOnMessageYesButton"></param>
    /// <param name="onClickOnMessageNoButton"></param>
    /// <param name="messagePopUpYesButtonText"></param>
    /// <param name="messagePopUpNoButtonText"></param>
    private void SpawnScreen(ScreenType screenType, UIScreenLayers uiLayer, string messageToShow, bool isShowSingleButtonPopUp = true,
        Action onClickOnMessageOkButton = null, Action onClickOnMessageYesButton = null, Action onClickOnMessageNoButton = null,
        string messagePopUpYesButtonText = "", string messagePopUpNoButtonText = "", bool iswithdraw = false)
    {
        // Clones screens[(int)screenType] under the layer's parent and shows it, then applies
        // per-type setup. For a MESSAGE, the single-button flag picks the popup style.
        GameObject temp = Instantiate(screens[(int)screenType], screenLayer[(int)uiLayer]);
        temp.GetComponent<ScreenScript>().ToggleScreen(true);
        if (screenType == ScreenType.MESSAGE)
        {
            if (isShowSingleButtonPopUp)
                temp.GetComponent<MessageScript>().ShowSingleButtonPopUp(messageToShow, onClickOnMessageOkButton, messagePopUpYesButtonText);
            else
                temp.GetComponent<MessageScript>().ShowDualButtonPopUp(messageToShow, onClickOnMessageYesButton, onClickOnMessageNoButton, messagePopUpYesButtonText, messagePopUpNoButtonText, iswithdraw);
        }
        else if (screenType == ScreenType.REGISTRATION)
        {
            // For REGISTRATION, the message argument carries the UIScreenState number as text, for
            // example the LOGIN value, and RegistrationManager opens that state.
            temp.GetComponent<RegistrationManager>().ShowScreen(messageToShow);
        }
        else if (screenType == ScreenType.FETCHING_DATA)
        {
            // The fetching screen's bar at BarBg/Bar is cached so login progress callbacks can
            // fill it. FetchUserRecords resets it to zero.
            progressBarImage = temp.transform.Find("BarBg/Bar").GetComponent<Image>();
        }
        else if (screenType == ScreenType.SPLASH)
        {
            // The splash logo is chosen by game package. Any package other than the two named ones
            // gets fairLogo.
            if (GlobalGameManager.instance.gamePackage == GamePackage.PokerPublic)
            {
                temp.transform.Find("Icon").GetComponent<Image>().sprite = thunderLogo;
            }
            else if (GlobalGameManager.instance.gamePackage == GamePackage.RockRummy)
            {
                temp.transform.Find("Icon").GetComponent<Image>().sprite = rockLogo;
            }
            else
            {
                temp.transform.Find("Icon").GetComponent<Image>().sprite = fairLogo;
            }
        }
    }

    /// <summary>
    /// Use this method to spawn required room on request
    /// </summary>
    /// <param name="game"></param>
    public void StartGame(RoomData room)
    {
        // In friends mode, the room takes the static joiner flag and the friends mode before any
        // checks run.
        if (GlobalGameManager.instance.GetGameMode() == GameMode.PLAY_WITH_FRIENDS)
        {
            room.isRoomJoiner = GlobalGameManager.IsRoomJoiner;
            room.gameMode = GameMode.PLAY_WITH_FRIENDS;
            GlobalGameManager.instance.SetGameMode(GameMode.PLAY_WITH_FRIENDS);
        }
        // Online rooms need a verified login; otherwise the login/register prompt appears and
        // nothing loads.
        if (room.gameMode != GameMode.OFFLINE && !GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
        {
            ShowMessage("Please login to continue", () =>
            {
                ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.LOGIN).ToString());
            }, () =>
            {
                ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.REGISTER).ToString());
            }, "Login", "Register");
            return;
        }
        Debug.LogError(room.requireAmountForEntry);
        // Same balance rule as ProcedToJoinRoom: offline rooms, or entry at most the wallet total.
        // Here a shortfall offers the payment screen and closes room selection.
        if (room.gameMode == GameMode.OFFLINE || float.Parse(room.requireAmountForEntry) <= float.Parse(GlobalGameManager.instance.GetPlayerPersonalDetails().gamePoints[0]))
        {
            if (room.gameMode != GameMode.OFFLINE)
            {
                if (!WebServices.instance.IsInternetAvailable())
                {
                    Debug.LogError("Internet connection not available");
                    ShowMessage("Internet connection not available, please check your internet connection and try again.");
                    return;
                }
            }
            // The room is stored and isLoadInGame is set before loading, which also makes a later
            // FetchUserRecords skip its version check.
            GlobalGameManager.instance.SetRoomData(room);
            isLoadInGame = true;
            LoadInGameScene();
        }
        else
        {
            ShowMessage("You don't have enough coins to get into the room, so please buy some coins to start. You want to buy some coins?", () =>
            {
                ToggleScreen(ScreenType.PAYMENT, true);
                ToggleScreen(ScreenType.ROOM_SELECTION, false);
            }, () =>
            {

            }, "Yes", "No");
        }
    }

    /// <summary>
    /// Use this method to block or unblock all the buttons in the main menu screen
    /// </summary>
    public void ToggleButtonLock(bool isLockButtons)
    {
        // Any pending unlock is cancelled first, so repeated locks extend the lock: each lock
        // clears half a second after the most recent call. Passing false unlocks at once and
        // schedules nothing.
        if (IsInvoking("UnlockButtonEvents"))
        {
            CancelInvoke("UnlockButtonEvents");
        }
        isButtonLock = isLockButtons;
        if (isLockButtons)
            Invoke("UnlockButtonEvents", 0.5f);
    }

    /// <summary>
    /// Use this method to toggle the door open and close animation on click of current game button
    /// </summary>
    /// <param name="isShow"></param>
    public void ToggleCurrentGamePopUp(bool isShow)
    {
        // Hiding clears both popups. Showing displays the running game's name when one is
        // recorded; otherwise it plays the no-game animation unless that animation is already
        // running.
        if (!isShow)
        {
            runningGameObject.SetActive(false);
            noGameObject.SetActive(false);
        }
        else
        {
            if (isRunningGameAvailable)
            {
                runningGameObject.SetActive(true);
                runningGameObject.transform.Find("Text").GetComponent<Text>().text = runningGameName;
            }
            else
            {
                if (!isShowingNoGameScreenAnimation)
                {
                    StartCoroutine(WaitAndShowNoGameScreen());
                }
            }
        }
    }

    /// <summary>
    /// Use to enable disable network check route
    /// </summary>
    /// <param name="isShow"></param>
    private void ToggleNetCheckRoutine(bool isShow)
    {
        // Polls CheckInternetConnectivity every two seconds, starting after two seconds. The
        // IsInvoking checks keep a second repeating invoke from stacking and make stopping safe to
        // call when no poll is running.
        if (isShow)
        {
            if (!IsInvoking("CheckInternetConnectivity"))
            {
                InvokeRepeating("CheckInternetConnectivity", 2.0f, 2.0f);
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

    /// <summary>
    /// Use this method to toggle the running game pop up which shows when player is already playing any game
    /// </summary>
    /// <param name="isShow"></param>
    public void ToggleRuningGame(bool isShow, string tableName = "Game")
    {
        // Only stores the state and name. The running-game popup itself appears on the next
        // ToggleCurrentGamePopUp(true), while false hides both popups at once.
        isRunningGameAvailable = isShow;
        runningGameName = tableName;
        if (!isShow)
        {
            runningGameObject.SetActive(false);
            noGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Use this method to toggle ui screens
    /// </summary>
    /// <param name="screenType"></param>
    /// <param name="isShow"></param>
    /// <param name="isLockScreen"></param>
    /// <param name="messageToShow"></param>
    /// <param name="isAvoidDestroy"></param>
    /// <param name="isShowSingleButtonPopUp"></param>
    /// <param name="onClickOnMessageOkButton"></param>
    /// <param name="onClickOnMessageYesButton"></param>
    /// <param name="onClickOnMessageNoButton"></param>
    /// <param name="messagePopUpYesButtonText"></param>
    /// <param name="messagePopUpNoButtonText"></param>
    public void ToggleScreen(ScreenType screenType, bool isShow = true, bool isLockScreen = true, string messageToShow = "",
        bool isAvoidDestroy = false, bool isShowSingleButtonPopUp = true, Action onClickOnMessageOkButton = null,
        Action onClickOnMessageYesButton = null, Action onClickOnMessageNoButton = null, string messagePopUpYesButtonText = "",
        string messagePopUpNoButtonText = "", bool iswithdraw = false)
    {
        //Taking new UIScreenLayer here...
        UIScreenLayers uiScreenLayer = GetScreenLayer(screenType);

        //Blocking buttons if required
        if (isLockScreen)
        {
            // The lock set here expires by itself after half a second through ToggleButtonLock.
            ToggleButtonLock(true);
        }

        //if screen is registration and we receive false for its toggle_show then
        //we will check that RegistrationManager script is spawned or not, if it is
        //spawned then we will start animation and after that we will run the normal
        //process
        if (screenType == ScreenType.REGISTRATION && isShow == false && RegistrationManager.instance != null)
        {
            // Closing registration while its manager exists: if DestroyAllScreen reports true, the
            // whole call is retried after 0.2 seconds. Because each retry calls DestroyAllScreen
            // again, this repeats until it returns false.
            if (RegistrationManager.instance.DestroyAllScreen())
            {
                StartCoroutine(WaitForAnimationToEnd(screenType, isShow, isLockScreen, messageToShow, isAvoidDestroy, isShowSingleButtonPopUp, onClickOnMessageOkButton, onClickOnMessageYesButton, onClickOnMessageNoButton, messagePopUpYesButtonText, messagePopUpNoButtonText));
                return;
            }
        }
        // DestroyOldScreens hides the other visible screens on the target layer and reports what
        // it found. The result decides whether to stop, retry later, or show or hide now.
        switch (DestroyOldScreens(uiScreenLayer, screenType, isShow, messageToShow, isAvoidDestroy))
        {
            // 0 means a visible copy of this screen type already sits on the layer. When showing,
            // it is kept and no duplicate is spawned. When hiding, it has just been hidden.
            case 0:
                {
                    return;
                }
            // 1 means other visible screens were just told to hide. The call repeats after 0.2
            // seconds, when those screens report IsHiding and are skipped, so the second pass
            // usually returns 2. Example: opening SETTINGS while PAYMENT shows hides PAYMENT now
            // and spawns SETTINGS on the retry.
            case 1:
                {
                    StartCoroutine(WaitForAnimationToEnd(screenType, isShow, isLockScreen, messageToShow, isAvoidDestroy, isShowSingleButtonPopUp, onClickOnMessageOkButton, onClickOnMessageYesButton, onClickOnMessageNoButton, messagePopUpYesButtonText, messagePopUpNoButtonText));
                    break;
                }
            // 2 means nothing visible is on the layer. LAYER_3 screens are never cloned: the scene
            // object in screens is activated or hidden directly. Every other layer gets a new
            // clone when showing.
            case 2:
                {
                    if (isShow)
                    {
                        if (uiScreenLayer != UIScreenLayers.LAYER_3)
                        {
                            SpawnScreen(screenType, uiScreenLayer, messageToShow, isShowSingleButtonPopUp,
                                onClickOnMessageOkButton, onClickOnMessageYesButton, onClickOnMessageNoButton,
                                messagePopUpYesButtonText, messagePopUpNoButtonText, iswithdraw);
                        }
                        else
                        {
                            screens[(int)screenType].SetActive(true);
                            screens[(int)screenType].GetComponent<ScreenScript>().ToggleScreen(true);
                        }
                    }
                    else
                    {
                        if (uiScreenLayer == UIScreenLayers.LAYER_3)
                            screens[(int)screenType].GetComponent<ScreenScript>().ToggleScreen(false);
                    }
                    break;
                }
            default:
                {
                    Debug.LogError("Unexpecte show screen method type found...");
                    break;
                }
        }
    }
    /// <summary>
    /// Use this method to unblock ui buttons
    /// </summary>
    private void UnlockButtonEvents()
    {
        isButtonLock = false;
    }
    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    void Update()
    {
        // Pressing C clears every PlayerPrefs entry and logs whether the settings key still
        // exists.
        if (Input.GetKeyDown(KeyCode.C))
        {
            PlayerPrefs.DeleteAll();
            Debug.Log(PlayerPrefsData.HasKey(PrefsKey.SettingsData));
        }
        if (Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape))
        {
            GameScenes sceneName = GlobalGameManager.instance.GetSceneName();
        }
    }
    #endregion

    #region UI_UPDATES
    #region UPDATE_TEXT
    /// <summary>
    /// Updates all the text which are in main menu screen
    /// </summary>
    public void UpdateAllText()
    {
        // Refreshes the main-menu texts from the cached player details. Null wallet strings are
        // passed to the formatter as empty strings.
        PlayerPersonalDetails playerDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();
        UserIDText.text = "ID : " + GlobalGameManager.USER_ID;
        coinText.text = Utility.ConvertAmountText(playerDetails.gamePoints[0] ?? "");
        coinText_winwallet.text = Utility.ConvertAmountText(playerDetails.winWallet ?? "");
        userName.text = playerDetails.userName;
        ReferralCodeText.text = playerDetails.referralCode;
        Bonus1_txt.text = "₹" + playerDetails.gullak_wallet;
        Bonus2_txt.text = "₹" + playerDetails.gullak_wallet;
        Bonus3_txt.text = "₹" + playerDetails.gullak_wallet;
    }

    /// <summary>
    /// Use this methd to update current time
    /// </summary>
    void UpdateCurrentTime()
    {
        string minutes;
        DateTime dateTime = DateTime.Now;
        minutes = dateTime.Minute.ToString();
        dateTime = DateTime.Now;
        string hours = dateTime.Hour.ToString();

        // Pads single-digit values with a leading zero: minute 7 becomes "07", hour 9 becomes
        // "09".
        if (minutes.Length <= 1)
        {
            minutes = "0" + minutes;
        }
        if (hours.Length <= 1)
        {
            hours = "0" + hours;
        }
    }

    /// <summary>
    /// Show the update device id pop up and if device id is already available then it will update otherwise it will logout the session...
    /// </summary>
    /// <param name="mobile"></param>
    /// <param name="password"></param>
    public void UpdateDeviceID(string mobile, string password)
    {
        // On Yes, builds an UpdateDeviceIdData from the given mobile number, the password (or the
        // social id for non-phone logins) and device information, shows the loading screen, and
        // sends the update. Its reply is handled by the UpdateDeviceId branch. On No, logs out and
        // opens the login screen.
        instance.ShowMessage("This account is already used on a different device. Do you want to close another session of your device and start with this app?", () =>
        {
            UpdateDeviceIdData deviceIdDetails = new UpdateDeviceIdData();
            LoginType loginType;
            loginType = GlobalGameManager.instance.GetLoginType();
            deviceIdDetails.email = mobile;
            deviceIdDetails.password = (int)loginType == 0 ? password : GlobalGameManager.instance.GetPlayerPersonalDetails().socialId;
            deviceIdDetails.LoginType = "phone";
            deviceIdDetails.deviceId = GlobalGameManager.instance.GetDeviceId();
            deviceIdDetails.playerId = "playerID";
            // An empty device name from SystemInfo is replaced by "Undefined".
            if (SystemInfo.deviceName != "")
                deviceIdDetails.deviceName = SystemInfo.deviceName;
            else
                deviceIdDetails.deviceName = "Undefined";
            deviceIdDetails.deviceOs = SystemInfo.operatingSystem;
            deviceIdDetails.deviceRam = SystemInfo.systemMemorySize.ToString();
            deviceIdDetails.deviceModel = SystemInfo.deviceModel;
            deviceIdDetails.deviceProcessor = SystemInfo.processorType;
            instance.ToggleScreen(ScreenType.LOADING, true);
            string response = WebServices.instance.SendRequest(RequestType.UpdateDeviceId, JsonMapper.ToJson(deviceIdDetails),
                true, true, OnServerResponseFound, null, null);
        }, () =>
        {
            GlobalGameManager.instance.LogOut();
            UpdateAllText();
            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.LOGIN).ToString());
        }, "Yes", "No");
    }

    /// <summary>
    /// Use this method to update user level
    /// </summary>
    public void UpdateLevel()
    {
        if (levelBar == null)
        {
            Debug.LogError("Null Reference Exception found Level bar is null");
            return;
        }

        // Utility.GetUserLevel returns at least three numbers. The first is shown as the level,
        // and the second divided by the third fills the bar. Example: {3, 40, 100} shows "Level :
        // 3" with fill 0.4.
        int[] userLevel = Utility.GetUserLevel(GlobalGameManager.instance.GetPlayerProgressData());
        levelBar.transform.Find("Text").GetComponent<Text>().text = "Level : " + userLevel[0];
        levelBar.transform.Find("Bar").GetComponent<Image>().fillAmount = ((float)userLevel[1] / (float)userLevel[2]);
    }

    /// <summary>
    /// Use this method to update user profile image on the main menu screen
    /// </summary>
    public void UpdateUserProfile()
    {
        // Applies the cached profile texture and hides the loading indicator. It expects
        // playerProfileImage to be set already.
        userProfileImage.transform.Find("Loading").gameObject.SetActive(false);
        userProfileImage.transform.Find("Mask/Photo").GetComponent<RawImage>().texture = GlobalGameManager.playerProfileImage;
    }

    /// <summary>
    /// Use this method to update user referral amount if any user used this users device code
    /// </summary>
    private void UpdateUserReferrAmount()
    {
        Debug.LogError("Updating Referal Amount");
        // The body is built by string concatenation. USER_ID 42 gives {"userId":"42"}. The reply
        // goes to the UpdateReferredAmount branch, which logs in again.
        string requestBody = "{" + "\"userId\":" + "\"" + GlobalGameManager.USER_ID + "\"" + "}";
        instance.ToggleScreen(ScreenType.LOADING, true);
        string response = WebServices.instance.SendRequest(RequestType.UpdateReferredAmount, requestBody, true, true,
            OnServerResponseFound, null, null);
    }
    #endregion
    #endregion

    public void ChangeCanvasScallerProperty(float valueToAssign)
    {
        // In a CanvasScaler, 0 matches the reference width and 1 matches the reference height;
        // values in between blend the two.
        canvas.gameObject.GetComponent<CanvasScaler>().matchWidthOrHeight = valueToAssign;
    }
    #region WAITING_METHODS
    /// <summary>
    /// Use to Close application after some delay, will be used when force closing new version APK
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitAndCloseApplication()
    {
        // Opens the portal first, then waits one second before quitting.
        Application.OpenURL(GlobalGameManager.instance.GetPortalURL());
        yield return new WaitForSeconds(1.0f);
        Application.Quit();
    }

    /// <summary>
    /// Hides the splash screen after some delay
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitAndHideSplashScreen()
    {
        // The splash stays for two seconds, is hidden, and after another half second the login
        // state decides the next screen.
        yield return new WaitForSeconds(2.0f);
        DestroyOldScreens(ScreenType.SPLASH);
        yield return new WaitForSeconds(0.5f);

        // An unverified player is logged out and sent to login. A verified one gets the main menu
        // and either an immediate fetch or the two-second reconnect poll.
        if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
        {
            GlobalGameManager.instance.LogOut();
            UpdateAllText();
            ToggleScreen(ScreenType.REGISTRATION, true, false, ((int)UIScreenState.LOGIN).ToString());
        }
        else
        {
            ToggleScreen(ScreenType.MAIN_MENU, true, true, "", false, true, null, null, null, "");
            if (!WebServices.instance.IsInternetAvailable())
            {
                ToggleNetCheckRoutine(true);
            }
            else
            {
                FetchUserRecords();
            }
        }
    }

    /// <summary>
    /// Loads the game scene after luanching new screen
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitAndLoadScene()
    {
        // Hides the main-menu layer, then yields; WaitForSeconds(0) still waits until the next
        // frame.
        DestroyOldScreens(UIScreenLayers.LAYER_1);
        yield return new WaitForSeconds(0.0f);
        ToggleScreen(ScreenType.LOADING, true);
        // The loading screen just opened is passed to ScreenScript with isAvoidDestroy true, and
        // the button lock is cleared, before GlobalGameManager loads the gameplay scene.
        DestroyOldScreens(ScreenType.LOADING, false, true);
        GlobalGameManager.instance.LoadScene(GameScenes.GamePlay);

    }

    /// <summary>
    /// Use to show no game running screen and play door animation meanwhile
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitAndShowNoGameScreen()
    {
        // The guard flag is set first so ToggleCurrentGamePopUp will not start a second run. The
        // popup pops in over 0.3 seconds, stays two seconds, then shrinks.
        isShowingNoGameScreenAnimation = true;
        Vector3 originalScale = noGameObject.transform.localScale;
        noGameObject.transform.localScale = Vector3.zero;
        noGameObject.SetActive(true);
        noGameObject.transform.DOScale(originalScale, 0.3f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(2.0f);
        noGameObject.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.5f);
        // After the shrink, the original scale is restored on the hidden object, so the next run
        // starts from the correct size.
        noGameObject.transform.localScale = originalScale;
        noGameObject.SetActive(false);
        isShowingNoGameScreenAnimation = false;
    }

    /// <summary>
    /// Use to wait until the animation to end and then destroy  screen
    /// </summary>
    /// <param name="screenType"></param>
    /// <param name="isShow"></param>
    /// <param name="isLockScreen"></param>
    /// <param name="messageToShow"></param>
    /// <param name="isAvoidDestroy"></param>
    /// <param name="isShowSingleButtonPopUp"></param>
    /// <param name="onClickOnMessageOkButton"></param>
    /// <param name="onClickOnMessageYesButton"></param>
    /// <param name="onClickOnMessageNoButton"></param>
    /// <param name="messagePopUpYesButtonText"></param>
    /// <param name="messagePopUpNoButtonText"></param>
    /// <returns></returns>
    IEnumerator WaitForAnimationToEnd(ScreenType screenType, bool isShow, bool isLockScreen = true, string messageToShow = ""
        , bool isAvoidDestroy = false, bool isShowSingleButtonPopUp = true, Action onClickOnMessageOkButton = null,
        Action onClickOnMessageYesButton = null, Action onClickOnMessageNoButton = null, string messagePopUpYesButtonText = "",
        string messagePopUpNoButtonText = "")
    {
        // Waits 0.2 seconds, then repeats the ToggleScreen call with the same arguments (except
        // the withdraw flag). ToggleScreen relies on this to retry after hiding screens.
        yield return new WaitForSeconds(0.2f);
        ToggleScreen(screenType, isShow, isLockScreen, messageToShow, isAvoidDestroy,
            isShowSingleButtonPopUp, onClickOnMessageOkButton,
            onClickOnMessageYesButton, onClickOnMessageNoButton, messagePopUpYesButtonText, messagePopUpNoButtonText);
    }

    #endregion

    #region EXTERNAL_METHODS
    #region DESTROY_METHODS
    /// <summary>
    /// An overload of DestroyOldScreens(UIScreenLayers uiLayer, ScreenType screenType, bool isShow, string messageToShow, bool isAvoidDestroy) method ,
    /// which will forcefully destroys all the screens on provided screen layer
    /// </summary>
    /// <param name="uiLayer"></param>
    public void DestroyOldScreens(ScreenType screenType, bool isLockButton = true, bool isAvoidDestroy = false)
    {
        // Hides every screen of the given type on its layer, passing isAvoidDestroy through to
        // ScreenScript. The lock is then set: the default true locks buttons for half a second,
        // and false unlocks them at once.
        UIScreenLayers uiLayer = GetScreenLayer(screenType);
        for (int index = 0; index < screenLayer[(int)uiLayer].childCount; index++)
        {
            ScreenScript destroyableScreen = screenLayer[(int)uiLayer].GetChild(index).gameObject.GetComponent<ScreenScript>();
            if ((ScreenType)destroyableScreen.GetScreenType() == screenType)
            {
                destroyableScreen.ToggleScreen(false, isAvoidDestroy);
            }
        }

        ToggleButtonLock(isLockButton);
    }
    /// <summary>
    /// An overload of DestroyOldScreens(UIScreenLayers uiLayer, ScreenType screenType, bool isShow, string messageToShow, bool isAvoidDestroy) method ,
    /// which will forcefully destroys all the screens on provided screen layer
    /// </summary>
    /// <param name="uiLayer"></param>
    public void DestroyOldScreens(UIScreenLayers uiLayer)
    {
        // Hides every child of the layer with isAvoidDestroy false, whatever its type, and leaves
        // the button lock unchanged.
        for (int index = 0; index < screenLayer[(int)uiLayer].childCount; index++)
        {
            screenLayer[(int)uiLayer].GetChild(index).gameObject.GetComponent<ScreenScript>().ToggleScreen(false, false);
        }
    }

    /// <summary>
    /// Use this method to remove all unwanted screens and to manage which to remove and which to show
    /// 0 = Control no longer required
    /// 1 = Deprecate, but should show again
    /// 2 = Deprecate, and no need to show again.
    /// </summary>
    /// <param name="uiLayer"></param>
    /// <param name="screenType"></param>
    /// <param name="isShow"></param>
    /// <param name="messageToShow"></param>
    /// <param name="isAvoidDestroy"></param>
    /// <returns></returns>
    int DestroyOldScreens(UIScreenLayers uiLayer, ScreenType screenType, bool isShow, string messageToShow, bool isAvoidDestroy)
    {
        // Both flags start empty. Screens that already report IsHiding are skipped, so a repeated
        // call does not hide the same screen twice.
        bool isDeprecatedScreensFound = false;
        ScreenScript deprecatedScreen = null;
        int index = (int)uiLayer;
        for (int i = 0; i < screenLayer[index].childCount; i++)
        {
            // If already destroy controle will not go in this block to avoid the frequent destroy that's why we are storing already
            // destroy screen in a different list .. SO next time when controller will call again it will not go in this block
            ScreenScript currentScreen = screenLayer[index].GetChild(i).gameObject.GetComponent<ScreenScript>();
            if (!currentScreen.IsHiding())
            {
                // A visible screen of the requested type is remembered rather than hidden. Any
                // other visible screen on the layer is hidden immediately.
                if ((ScreenType)currentScreen.GetScreenType() == screenType)
                {
                    deprecatedScreen = currentScreen;
                    isDeprecatedScreensFound = true;
                }
                else
                {
                    screenLayer[index].GetChild(i).gameObject.GetComponent<ScreenScript>().ToggleScreen(false, isAvoidDestroy);
                    isDeprecatedScreensFound = true;
                }
            }
        }
        // When closing, the remembered screen is hidden now. When showing, it is left as it is.
        if (!isShow)
        {
            if (deprecatedScreen != null)
            {
                deprecatedScreen.ToggleScreen(false, isAvoidDestroy);
            }
        }
        // Any remembered screen yields 0. Otherwise 1 when something else was hidden, or 2 when
        // the layer had no visible screens.
        if (isDeprecatedScreensFound)
            return deprecatedScreen != null ? 0 : 1;
        else
            return deprecatedScreen != null ? 0 : 2;
    }
    #endregion

    /// <summary>
    /// Use to download the profile photo if not found on the client side and user changes his/her profile 
    /// </summary>
    public void DownloadProfilePhoto()
    {
        // A download starts only when no profile texture is cached and the player has a non-empty
        // profile address.
        PlayerPersonalDetails playerDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();
        if (GlobalGameManager.playerProfileImage == null)
        {
            if (playerDetails.userProfileImageUrl.Length > 0)
            {
                Debug.LogError("ImageURl = " + playerDetails.userProfileImageUrl);
                WebServices.instance.DownloadImage(playerDetails.userProfileImageUrl, "userProfile", OnUserProfileDownloaded);
            }
            else
            {
                Debug.LogError("Profile url not found to download");
            }
        }
    }

    /// <summary>
    /// Use to check the app version and inform user if needed, an alert will show to user if server version and client version not match
    /// </summary>
    public void CheckAppVersion()
    {
        // Sends an empty JSON object. The GetAppVersion branch of OnServerResponseFound handles
        // the reply.
        string requestData = "{}";
        WebServices.instance.SendRequest(RequestType.GetAppVersion, requestData, true, true, OnServerResponseFound);
    }

    /// <summary>
    /// Use this to check game back end connectivity,
    /// and if the connection is available then it will automatically fetch player records
    /// </summary>
    private void CheckInternetConnectivity()
    {
        // Once the backend answers, polling stops, the user record is fetched again, and a new
        // previous-game status prefab is spawned.
        if (WebServices.instance.IsInternetAvailable())
        {
            ToggleNetCheckRoutine(false);
            FetchUserRecords();
            CheckPreviousGameAvailable();
        }
    }

    /// <summary>
    /// Use this method to check that any game match is in progress and force this user to re-join the match
    /// </summary>
    public void CheckPreviousGameAvailable()
    {
        // Each call adds a fresh clone beside this object, under the same parent.
        Instantiate(previousGameStatus, transform.parent);
    }

    /// <summary>
    /// Use this method to close other sessions of the user of different device because backend restricted multi session, only one device user can play it once
    /// </summary>
    /// <param name="oldPortNumber"></param>
    /// <param name="otherTables"></param>
    public void CloseOtherSessions(string oldPortNumber, string otherTables)
    {

        // The record is refetched with isUpdateDeviceId true, which skips the app-version check.
        FetchUserRecords(true);
        if (otherTables.Length > 0)
        {
            string[] tableArr = null;
            // A list without commas becomes a single entry: "t1" gives ["t1"], and "t1,t2" gives
            // ["t1","t2"].
            if (!otherTables.Contains(","))
            {
                tableArr = new string[1];
                tableArr[0] = otherTables;
            }
            else
            {
                tableArr = otherTables.Split(new char[1] { ',' });
            }
            string liveUrl = "http://api.example:2001/";
            // Drops the last five characters of the base address (its port digits and trailing
            // slash), then appends oldPortNumber and the endpoint path. So the old port "3005"
            // targets the same host on port 3005 at /forceLeftPlayer.
            string url = liveUrl.Substring(0, liveUrl.Length - 5);
            url = url + oldPortNumber + "/forceLeftPlayer";
            WebServices.instance.ClosePreviousTableSessions(tableArr, url);
        }
    }

    /// <summary>
    /// Use this method to check user login and user profile data
    /// And he will procedural forward according to his login status
    /// if he is already logged in then will goto main menu other wise
    /// will show login screen.
    /// </summary>
    public void FetchUserRecords(bool isUpdateDeviceId = false, bool isCheckLoginSessions = false)
    {
        // Shows the fetching screen with its progress bar, or the plain loading screen when
        // checking login sessions. Then it sends a login built from the cached details; the reply
        // is handled by the Login branch of OnServerResponseFound.
        Debug.Log("Fetching user records isUpdateDeviceId = " + isUpdateDeviceId + "  isCheckLoginSessions = " + isCheckLoginSessions);
        if (!isCheckLoginSessions)
        {
            ToggleScreen(ScreenType.FETCHING_DATA, true);
        }
        else
        {
            ToggleScreen(ScreenType.LOADING, true);
        }

        PlayerPersonalDetails playerDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();
        LoginData loginDetails = new LoginData();
        LoginType loginType;
        loginType = GlobalGameManager.instance.GetLoginType();
        // Login type 0 sends the mobile number and password as "phone". Any other type sends the
        // social id in both fields as "Facebook".
        loginDetails.email = (int)loginType == 0 ? playerDetails.mobileNo : playerDetails.socialId;
        loginDetails.password = (int)loginType == 0 ? playerDetails.password : playerDetails.socialId;
        loginDetails.LoginType = (int)loginType == 0 ? "phone" : "Facebook";
        loginDetails.deviceId = GlobalGameManager.instance.GetDeviceId();
        string data = JsonMapper.ToJson(loginDetails);
        if (progressBarImage != null)
        {
            // The bar is reset to empty before the request, so OnProgressBarUpdated starts from
            // zero.
            progressBarImage.fillAmount = 0;
        }
        string response = WebServices.instance.SendRequest(RequestType.Login, data, true, true,
            OnServerResponseFound, OnProgressBarUpdated, null);

        // The version check also runs after each normal fetch, but not while a game load is
        // pending or during a device-id refetch.
        if (!isLoadInGame && !isUpdateDeviceId)
        {
            CheckAppVersion();
        }
    }
    #endregion
    public string getCoins()
    {
        // Returns the wallet total in the same format as coinText. A null total is formatted as an
        // empty string.
        string coin = Utility.ConvertAmountText(GlobalGameManager.instance.GetPlayerPersonalDetails().gamePoints[0] ?? "");

        return coin;
    }

}
