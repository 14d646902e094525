/*
 * Holds the game's configuration as class-level values: an ordered list of API endpoints, timing
 * and layout numbers, scene numbers, socket server addresses, and asset bundle locations paired
 * with asset names. Every field is static or const, so callers read them through the type without
 * needing a component reference. Awake is the only behaviour. It keeps the first component alive
 * across scene loads in the static instance field and destroys any later copy's GameObject. The
 * few static fields not given values here start as null or zero until other code sets them.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameConstants : MonoBehaviour
{

    /// <summary>
    /// Endpoints are looked up by position, so inserting or removing an entry shifts every later
    /// index; new ones belong at the end. The entries from index 24 have no labels: 24
    /// addSpinWheel, 25 addWithdrawAmount, 26 getCoupons, 27 leaderboard_new, 28 transition, 29
    /// updateReferToBalance, 30 getTournaments, 31 to 36 the TOURNAMAMENT_URL calls in listed
    /// order, 37 getSpinPrices and 38 bonusAdd, for 39 entries in all. NORMAL_GAMES_URL_2 has no
    /// trailing slash, so its paths start with one, while TOURNAMAMENT_URL ends with a slash and
    /// its paths do not. The array is static and mutable, so any code can overwrite an entry at
    /// runtime.
    /// </summary>
    public static string[] GAME_URLS = {
                                            // [ {0} = get token
                                            NORMAL_GAMES_URL_2 + "/getApiToken",
                                             //{1} = sign up
                                             NORMAL_GAMES_URL_2 +     "/signUp",
                                             //{2} = login
                                             NORMAL_GAMES_URL_2 + "/login",
                                             //{3} = otp verify 
                                             NORMAL_GAMES_URL_2 + "/OtpVerify",
                                            // {4} = forget password
                                            NORMAL_GAMES_URL_2 + "/resendOtp",
                                            // {5} = get application settings
                                            NORMAL_GAMES_URL_2 + "/getSettings",
                                            // {6}/resendOtp
                                            NORMAL_GAMES_URL_2 +"/resendOtp",
                                            // {7} = change password
                                            NORMAL_GAMES_URL_2 +  "/changePassword",
                                           // {8} = user data by email
                                           NORMAL_GAMES_URL_2 +  "/GetUserDataByEmail",
                                           // {9} = update profile
                                           NORMAL_GAMES_URL_2+"/updateProfile",
                                           // {10} = get available rooms which belongs to specific bet amount
                                           NORMAL_GAMES_URL_2+"/getrummyrooms",
                                            // {11} = update player records status {ongoing,left,won/lost}
                                            NORMAL_GAMES_URL_2+"/updateplayerProgress",
                                            // {12} = get on going match
                                            NORMAL_GAMES_URL_2+"/getplayerProgress",
                                            // {13} = withdraw amount from wallet
                                            NORMAL_GAMES_URL_2+"/getWithdrawAmountLimit",
                                            // {14} = send request for wallet withdraw
                                           NORMAL_GAMES_URL_2+"/sendRedeemRequest",
                                            // {15} = tournaments
                                            NORMAL_GAMES_URL_2+"/getTournaments",
                                            // {16} = user account update after win or loss
											NORMAL_GAMES_URL_2+"/updateGameTable", 
                                             // {17} = Support List API
                                               NORMAL_GAMES_URL_2+"/getSupport", 
                                            // {18} = Support Message API
                                               NORMAL_GAMES_URL_2+"/addSupport",
                                                 // {19} = aadd Kyc
                                                    "https://game-server.example/PhpApis/index.php/Kyc/addKyc",
                                                      // {20} = get Kyc
                                                    "https://game-server.example/PhpApis/index.php/Kyc/getKyc",
                                            // {21} = my referr records
                                               NORMAL_GAMES_URL_2+"/myReferrRecord",
                                            // {22} = game history
                                               NORMAL_GAMES_URL_2+"/getGameHistory",
											// {23} = update device id
											   NORMAL_GAMES_URL_2+"/updateDevice",
                                               NORMAL_GAMES_URL_2+"/addSpinWheel",
                                            "https://game-server.example/PhpApis/Withdraw/addWithdrawAmount",
																	NORMAL_GAMES_URL_2+"/getCoupons",
																	NORMAL_GAMES_URL_2+"/leaderboard_new",
                                                                    NORMAL_GAMES_URL_2+"/transition",
                                                                     NORMAL_GAMES_URL_2+"/updateReferToBalance",
                                                                     NORMAL_GAMES_URL_2 + "/getTournaments",

                                                                     TOURNAMAMENT_URL+"getTournamentListByUserId",
                                                                        TOURNAMAMENT_URL+"tournamentRegistration",
                                                                        TOURNAMAMENT_URL+"tournamentUnRegistration",
                                                                        TOURNAMAMENT_URL+"getTournamentUsers",
                                                                        TOURNAMAMENT_URL+"getCurrentTime",
                                                                        TOURNAMAMENT_URL+"winnerList",
                                                                        NORMAL_GAMES_URL_2 + "/getSpinPrices",
                                                                        NORMAL_GAMES_URL_2 + "/bonusAdd",
                                                       
                                                                    };


    public const float SPLASH_SCREEN_DURATION = 2f;
    public const float OUT_ANIMATION_TIME = 0.5f;
    public const float IN_ANIMATION_TIME = 0.4f;
    #region Game Scene Numbers

    /// <summary>
    /// Scene numbers for the lobby and individual games: the lobby is 0 and the game scenes are 7,
    /// 8 and 9. Each value is distinct, so no two names point to the same scene.
    /// </summary>
    public const int spninner_game_scene_count = 8;
    public const int roulette_scene_splace = 9;


    internal const int fruit_dagger_scene_game = 7;
    internal const int lobby_scene_main = 0;

    #endregion

    public const float NEXT_SCREEN_COME_DELAY = 0.2f;
    /// <summary>
    /// Unlike the neighbouring consts, this is a mutable static with no initializer, so it reads 0
    /// until some other code assigns it.
    /// </summary>
    public static float POS_VALIDATE_DELAY;



    /// <summary>
    /// Integer timer limits. The two buffer constants below are kept apart from the limits they sit
    /// beside, so a value such as the 45 turn limit and the 3 turn buffer can be changed
    /// independently.
    /// </summary>
    public const int TURN_TIMER = 45;
    public const int MAX_CARDS_POINT = 80;
    public const int CARD_SBMIT_TIMER_LIMIT = 30;
    public const int RESULT_SCREEN_TIMER_LIMIT = 20;
    public const int PLAYER_TURN_BUFFER_TIME = 3; //To Avoid network latency
    public const int CARD_SUBMIT_BUFFER_TIME = 5; //To Avoid network latency
    /// <summary>
    /// Thirteen cards per player. As a const, this value is compiled into every place that reads
    /// it, so changing it means rebuilding all code that uses it.
    /// </summary>
    public const int CARDS_COUNT_FOR_PLAYERS = 13;
    public const int TOP_CARD_LAYER = 30;



    /// <summary>
    /// Layout spacing values. The group distance of 2.2 exceeds the single-card distance of 1.3 by
    /// 0.9.
    /// </summary>
    public const float CARD_GROUP_PADDING = 0.053f;
    public const float CARD_GROUP_SCALE_FACTOR = 0.2885f;
    public const float DISTANCE_BETWEEN_CARDS = 1.3f;
    public const float DISTANCE_BETWEEN_CARDS_GROUP = 2.2f;

    public const float MAX_MOVEMENT_FOR_DRAG = 20f;
    public const float SELECTED_CARD_UPWARD_POS = 0.5f;
    public const float CARD_MOVE_ANIMATION_DURATION = 0.3f;

    public const float TABLE_NOTIFICATION_DELAY = 4;
    /// <summary>
    /// A withdrawal minimum of 5. Because it is a const, it cannot vary per user or be changed from
    /// server settings at runtime.
    /// </summary>
    public const int MINIMUM_AMOUNT_TO_WITHDRAW = 5;

    public const string DROP_CONSTANT = "drop";
    public const string GAME_PLATFORM = "custom";
    public const string FACEBOOK_LOGIN_TYPE = "Facebook";

    /// <summary>
    /// A float timeout sits alongside an integer retry count. Both are const, so every caller
    /// receives the same fixed values.
    /// </summary>
    public const float API_TIME_OUT_LIMIT = 15f;
    public const int API_RETRY_LIMIT = 1;


    public const int INTERNET_CHECK_INTERVAL = 3;
    public const float PROGRESS_BAR_UPDATE_DELAY = .1f;
    public const float MAX_WAITING_TIME_TO_START_RECONNECT_PROTOCOl = 4f;

    /// <summary>
    /// Being a const enum value, selecting a different package means editing this line and
    /// rebuilding.
    /// </summary>
    public const GamePackage GAME_PACKAGE = GamePackage.RockRummy;
    /// <summary>
    /// GAME_PORTAL_URL, casino_socket_url and the contact links below are static rather than const,
    /// so unlike most addresses here they can be replaced while the game runs.
    /// </summary>
    public static string GAME_PORTAL_URL = "https://portal.example/";

    /// <summary>
    /// The game socket addresses in this block share one host and differ only by port. Moving one
    /// game's server therefore usually means changing just its port here.
    /// </summary>
    public const string andarbahar_socket_url = "http://game-server.example:3006";
    internal const string aviator_socketurl = "http://game-server.example:2009";
    public const string dragon_vs_tiger_socket_url = "http://game-server.example:3005";


    public const string teenpatti_socket_url = "http://game-server.example:3003";
    public const string Car_roulette_socket_url = "http://game-server.example:2010";
    internal static string casino_socket_url = "http://game-server.example:3012";
    public const string Rummy_socket_url = "http://game-server.example:3004";
    public const string zhandimundi_socket_url = "http://game-server.example:3016";
    public const string Ludo_socket_url = "http://game-server.example:2002";
    public const string _7updown_socket_url = "http://game-server.example:3007";

    public const string COMMON_API_URL = "Http://203.0.113.10:3005";

    internal const string FRUIT_Dagger_socket_url = "http://game-server.example:3011";
    public const string NORMAL_GAMES_URL = "http://game-server.example:2001/";
    /// <summary>
    /// Being const, this value can be used by the GAME_URLS initializer above even though it is
    /// declared later. Const values are fixed at compile time, not set by static initialization
    /// order. NORMAL_GAMES_URL just above keeps a trailing slash, but this one has none.
    /// </summary>
    public const string NORMAL_GAMES_URL_2 = "https://game-server.example:2001";
    public const string TOURNAMAMENT_URL = "http://203.0.113.10:3032/";
    public const string PAYMENT_BASE_URL = "https://payments.example/PhpApis";
    public const string PAYTM_PAYMENT_URL = "https://game-server.example/PhpApis/Paytm/pay_by_paytm/";
    internal const string spin2win_url = "http://203.0.113.20:3011";
    internal const string DreamCatcher_Socket_URL = "http://game-server.example:3008";

    /// <summary>
    /// whatsaap_url, email_url, youtubeurl, telegramurl and help_url have no initializer. They stay
    /// null until other code fills them, so readers should expect null before that.
    /// </summary>
    internal static string whatsaap_url;

    internal static string email_url;

    internal static string youtubeurl;

    internal static string telegramurl;

    internal static string help_url;

    /// <summary>SevenUpDown
    /// </summary>

    #region sevenupdown


    [Header("assetsbundle URl")]
    public const string sevenupdownassetsurl = "https://game-assets.example/brand1/7updown";
    /// <summary>
    /// Each game's bundle location is paired with an asset name constant. When a bundle is rebuilt
    /// under a different asset name, both lines of the pair have to change together.
    /// </summary>
    public const string sevenupdownasstsname = "7updown_gamescene";
    /// <summary>
    /// The terms-and-conditions link is exposed as an auto-property with an internal setter. Only
    /// code in the same assembly can assign it, and it is null until then.
    /// </summary>
    public static string Termsandconditionurl { get; internal set; }

    #endregion
    public const string andarbaharassetsurl = "https://game-assets.example/brand2/andarbahar";
    public const string andarbaharasstsname = "andarbahar_gamescene";

    public const string zhandi_mundi_url = "https://game-assets.example/brand3/zhandu";
    public const string zhandi_mundi_name = "zhandimundi";

    public const string dragonassetsurl = "https://game-assets.example/brand1/dragonvstiger";
    public const string dragonasstsname = "dragon_vs_tiger_gamescene";

    public const string Teenpattiassetsurl = "https://game-assets.example/brand1/teenpatti";
    public const string Teenpattiasstsname = "teenpatti_object";

    public const string Ludoassetsurl = "https://game-assets.example/brand4/ludo";
    public const string Ludoasstsname = "GlobalGameManager";

    public const string Rummyassetsurl = "https://game-assets.example/brand1/rummy";
    public const string Rummyasstsname = "GamePlay";

    public const string aviator_URl = "https://game-assets.example/brand5/aviator";
    public const string aviator_name = "aviator";

    public const string Roulette_URl = "https://game-assets.example/brand1/roulette";
    public const string Roulette_name = "table_casino_36";

    public const string Roulette12_URl = "https://game-assets.example/brand1/roulette12";
    public const string Roulette12_name = "table_12_casino";

    public const string fruitcutter_URL = "https://game-assets.example/brand6/fruitcutter";
    public const string fruitcutter_name = "fruit_Cutter_gamescene";

    public const string car_roulette_URL = "https://game-assets.example/brand1/car_roulette";
    public const string car_roulette_name = "car_roulette_game_scene";

    public const string DreamCatcherURL_URL = "https://game-assets.example/brand1/dream";
    public const string DreamCatcherURL_name = "Dream_Catcher_game_object";


    public const string FruitLine_URL = "https://game-assets.example/brand3/fruitline";
    public const string FruitLine_name = "fruit_line_gamescene";



    /// <summary>
    /// The first component to wake becomes instance and is kept across scene loads. A later copy,
    /// such as one in a scene that loads again, destroys its whole GameObject rather than just this
    /// component, so other components on that object go with it.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // DontDestroyOnLoad acts on the whole GameObject and only works for a root object.
            // This component must therefore sit on a root GameObject to survive scene changes.
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// This field is set only in Awake, so it is null before the first GameConstants wakes. The
    /// static values above do not depend on it.
    /// </summary>
    public static GameConstants instance;
}
