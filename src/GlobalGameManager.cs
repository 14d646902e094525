/*
 * Keeps one object alive across scene loads that holds the player's saved records, the chosen room
 * and mode, and the scene shown. Awake reads the personal details, progress and settings once from
 * PlayerPrefsData, and later calls are served from these cached copies. Each setter replaces a
 * copy and writes it back as JSON under its PrefsKey. Room data, game mode and scene live only in
 * memory. LoadScene spawns a scene prefab and removes the previous one after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using fruit_dagger;

/// <summary>
/// Keeps the player's data across scenes: the signed-in player's details, progress, settings,
/// the room being joined, the game mode and the flags the games read. Saved data is read from
/// and written to the device through PlayerPrefsData.
/// </summary>
public class GlobalGameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run; any later copy destroys itself.
    /// </summary>
    public static GlobalGameManager instance;
    /// <summary>
    /// Static, so it outlives instances; LogOut sets it to 0, and SocketController sends it with
    /// every event.
    /// </summary>
    public static int USER_ID;
    public static bool IsRoomJoiner;
    public static bool isFirstTimeLoading = true;
    public static bool isFirstTimeLoading_popup = true;
    public static Texture2D playerProfileImage;
    public static Sprite userProfileSprite;

    public GamePackage gamePackage = GameConstants.GAME_PACKAGE;
    public Sprite defaultUserProfileSprite;
    /// <summary>
    /// Indexed by (int)GameScenes, so its two entries are MainMenu (0) and GamePlay (1).
    /// </summary>
    public GameObject[] gameScensPrefabs = new GameObject[2];
    /// <summary>
    /// Holds the prefab instance shown now; LoadScene hands it to the delayed destroy before
    /// replacing it.
    /// </summary>
    [System.NonSerialized]
    public GameObject previousScene;

    public Teenpatti_Games Teenpatti_GameType;
    public LudomodefromOutside LudomodefromOutside;
    public bool isludo_play_click;
    public bool istimer_game;
    public bool ispool_game;
    public bool isDeal_game;
    public bool tokenmoving;
    public float T_winning_amount;

    public string firebasetoken;
    public bool isfirebasetoken_submit;
    public string notice_text;

    public int all_banner;
    public List<Sprite> banner_imageList = new List<Sprite>();
    public int all_Popup_banner;
    public List<Sprite> Popup_banner_imageList = new List<Sprite>();

    public string paymentgateway_url;
    public string paymentgateway_menualupi;
    public string paymentgateway_barcodeurl;
    public Sprite barcodeImageMenual;
    public string selected_upiamount;
    public string coinpackangeresponce;
    public int selectId;

    private PlayerPersonalDetails playerPersonalDetails;
    private PlayerProgressData playerProgressData;
    private SettingsData settingsData;
    /// <summary>
    /// Starts as an empty RoomData, so GetRoomDetails has an object to return before SetRoomData is
    /// called; SocketController reads its roomId.
    /// </summary>
    private RoomData roomData = new RoomData();
    /// <summary>
    /// Defaults to OFFLINE, the first GameMode value, until SetGameMode is called.
    /// </summary>
    private GameMode gameMode;
    private GameScenes currentScene;
    private bool isPreviousMatch;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        // Keeps this object, and with it the cached data, when scenes change.
        DontDestroyOnLoad(gameObject);
        // Loaded before any getter can run, so the getters return the device's saved data from the
        // start.
        playerPersonalDetails = PlayerPrefsData.GetPlayerPersonalDetails();
        playerProgressData = PlayerPrefsData.GetPlayerProgressData();
        settingsData = PlayerPrefsData.GetSettingsData();
    }

    public PlayerPersonalDetails GetPlayerPersonalDetails()
    {
        return playerPersonalDetails;
    }

    public void SetPlayerPersonalDetails(PlayerPersonalDetails details)
    {
        playerPersonalDetails = details;
        // Updates the cache and the device together, so the next launch's Awake reads the same
        // details.
        PlayerPrefsData.SaveData(PrefsKey.PlayerPersonalDetails, JsonMapper.ToJson(details));
    }

    public PlayerProgressData GetPlayerProgressData()
    {
        return playerProgressData;
    }

    public void SetPlayerProgressData(PlayerProgressData data)
    {
        playerProgressData = data;
        PlayerPrefsData.SaveData(PrefsKey.PlayerProgressData, JsonMapper.ToJson(data));
    }

    public SettingsData GetSettingsData()
    {
        return settingsData;
    }

    public void SetSettingsData(SettingsData data)
    {
        settingsData = data;
        PlayerPrefsData.SaveData(PrefsKey.SettingsData, JsonMapper.ToJson(data));
    }

    public LoginType GetLoginType()
    {
        // Reads the cached details, so it reflects the last SetPlayerPersonalDetails call or what
        // Awake loaded.
        return playerPersonalDetails.loginType;
    }

    public string GetDeviceId()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    public string GetPortalURL()
    {
        return GameConstants.GAME_PORTAL_URL;
    }

    public void SetGameMode(GameMode mode)
    {
        gameMode = mode;
    }

    public GameMode GetGameMode()
    {
        return gameMode;
    }

    public void SetRoomData(RoomData room)
    {
        roomData = room;
    }

    public RoomData GetRoomDetails()
    {
        return roomData;
    }

    /// <summary>
    /// Marks whether the room being joined is the match left unfinished on this device
    /// </summary>
    public void TogglePreviousMatchStatus(bool isPreviousMatch)
    {
        this.isPreviousMatch = isPreviousMatch;
    }

    /// <summary>
    /// Signs the player out: the saved details go back to a guest's
    /// </summary>
    public void LogOut()
    {
        USER_ID = 0;
        // Order matters: the key is deleted and saved before the re-read, so the cache is rebuilt
        // without the old details.
        PlayerPrefs.DeleteKey(PrefsKey.PlayerPersonalDetails.ToString());
        PlayerPrefsData.SaveAll();
        playerPersonalDetails = PlayerPrefsData.GetPlayerPersonalDetails();
    }

    public GameScenes GetSceneName()
    {
        return currentScene;
    }

    /// <summary>
    /// Opens a scene of the app: its prefab replaces the one shown before
    /// </summary>
    public void LoadScene(GameScenes gameScene)
    {
        currentScene = gameScene;
        if (previousScene != null)
            WaitAndDestroyOldScreen(previousScene);
        previousScene = Instantiate(gameScensPrefabs[(int)gameScene]);
    }

    public void WaitAndDestroyOldScreen(GameObject oldScreen)
    {
        StartCoroutine(DestroyAfterDelay(oldScreen));
    }

    IEnumerator DestroyAfterDelay(GameObject oldScreen)
    {
        // WaitForSeconds counts scaled time, so with Time.timeScale at 0 the old scene is not
        // destroyed until time runs again.
        yield return new WaitForSeconds(GameConstants.NEXT_SCREEN_COME_DELAY);
        Destroy(oldScreen);
    }
}
