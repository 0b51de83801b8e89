/*
 * Holds the game's shared tuning values and server endpoints as statics on a MonoBehaviour.
 * Gameplay timing, card layout and API limits are compile-time constants, while TURN_TIMER, the
 * app URL and the version fields stay writable. The server URLs are properties that are recomputed
 * on every read from SERVER_HOST, so each port or path is joined onto the same host. GAME_URLS
 * gathers the endpoints into one array, and AppDetails holds the API key string.
 */
using UnityEngine;

public class GameConstants : MonoBehaviour
{
    #region Static Variables For Game Scene
    /// <summary>
    /// Unlike the values around it, this is a mutable static and can be changed at run time.
    /// </summary>
    public static int TURN_TIMER = 45;
    public static readonly Vector3 GAME_SCENE_DEFAULT_POSITION = new Vector3(2000f, 2000f, 0f);
    public const float SPLASH_SCREEN_DURATION = 2f;
    public const float OUT_ANIMATION_TIME = 0f;
    public const float IN_ANIMATION_TIME = 0.4f;
    public const float NEXT_SCREEN_COME_DELAY = 0.2f;
    public const bool IsNoCashVersion = false;
    public const bool IsTestVersion = false;
    public const bool EnableMultiTable = true;
    public const int MAX_CARDS_POINT = 80;
    public const int CARD_SBMIT_TIMER_LIMIT = 34;
    public const int RESULT_SCREEN_TIMER_LIMIT = 11;
    public const int BUFFER_TIME = 3;
    public const int CARDS_COUNT_FOR_PLAYERS = 13;
    public const int TOP_CARD_LAYER = 30;
    public const float CARD_GROUP_PADDING = 0.053f;
    public const float CARD_GROUP_SCALE_FACTOR = 0.2885f;
    public const float DISTANCE_BETWEEN_CARDS = 2.1f;
    public const float DISTANCE_BETWEEN_CARDS_GROUP = 3.5f;
    public const float MAX_MOVEMENT_FOR_DRAG = 20f;
    public const float SELECTED_CARD_UPWARD_POS = 0.5f;
    public const float CARD_MOVE_ANIMATION_DURATION = 0.3f;
    public const float TABLE_NOTIFICATION_DELAY = 4f;
    public const int MAX_CONCURRENT_TABLES_ALLOWED = 3;
    public const string DEFAULT_GREY_COLOR = "#555555";

    #endregion

    #region Static Variables For Drop Constants
    public const string DROP_CONSTANT = "drop";
    #endregion

    #region Static Variables For Game API Calls

    public static string AppURL = "";

    public static string AppVersion =  "";

    /// <summary>
    /// The array is built once, when the class is initialised, so it keeps the host as it was read
    /// at that moment, while the properties below read it again on every access. The entries carry
    /// no names, so an endpoint can only be identified by its position.
    /// </summary>
    public static string[] GAME_URLS = new string[]
    {
        COMMON_API_URL + "/getApiToken",
        COMMON_API_URL + "/signUp",
        COMMON_API_URL + "/login1",
        COMMON_API_URL + "/OtpVerify",
        COMMON_API_URL + "/resendOtp",
        COMMON_API_URL + "/getGameVersion",
        COMMON_API_URL + "/forgotPassword",
        COMMON_API_URL + "/changePassword",
        COMMON_API_URL + "/GetUserDataByEmail",
        COMMON_API_URL + "/updateProfile",
        COMMON_API_URL + "/getRoomDetails",
        COMMON_API_URL + "/updateplayerProgress", 
        COMMON_API_URL + "/getplayerProgress", 
        COMMON_API_URL + "/getWithdrawAmountLimit", 
        PHP_BASE + "Withdraw/addWithdrawAmount", 
        COMMON_API_URL + "/getTournaments", 
        COMMON_API_URL + "/updateGameTable", 
        COMMON_API_URL + "/getSupport", 
        COMMON_API_URL + "/addSupport", 
        PHP_BASE + "Kyc/getKyc",
        PHP_BASE + "Kyc/addKyc", 
        COMMON_API_URL + "/getTransactions", 
        COMMON_API_URL + "/getGameHistory",
        COMMON_API_URL + "/logout",
        COMMON_API_URL + "/getSettings",
        PHP_BASE + "Withdraw/cancelWithdrawAmount", 
        COMMON_API_URL + "/getActiveOffer", 
        COMMON_API_URL + "/getOtpForLogin"
    };
    #endregion

    public const string GAME_PLATFORM = "custom";
    public const string FACEBOOK_LOGIN_TYPE = "Facebook";

    public const float API_TIME_OUT_LIMIT = 15.0f;
    public const int API_RETRY_LIMIT = 1;
    public const int INTERNET_CHECK_INTERVAL = 3;
    public const float PROGRESS_BAR_UPDATE_DELAY = 0.1f;  

    public const float MAX_WAITING_TIME_TO_START_RECONNECT_PROTOCOl = 4.0f;

    #region Important Links

    public const string SMS_SENDER = "ELNEBEX";
    // Every server URL is built from this host: the setting RUMMY_SERVER_HOST, or the game's own server.
    public static string SERVER_HOST => System.Environment.GetEnvironmentVariable("RUMMY_SERVER_HOST") ?? "203.0.113.10";
    public static string BASE_URL => "http://" + SERVER_HOST;
    public const string GAME_PORTAL_URL = "https://www.cardtable.example/";
    public const string PRIVACY_POLICY = "";
    public const string TERMS_N_CONDITION = "";
    
    public static string COMMON_API_URL => BASE_URL + ":3001";
    public static string RUMMY_BASE_URL => BASE_URL + ":3002/";
    /// <summary>
    /// SERVER_URL is the same string as RUMMY_BASE_URL, trailing slash included.
    /// </summary>
    public static string SERVER_URL => RUMMY_BASE_URL;
    public static string URL_LOCATION => BASE_URL + "/cardgame/new";
    
    public static string PRACTICE_GAME_URL => BASE_URL + ":3011";
    /// <summary>
    /// PHP_BASE ends with a slash, so GAME_URLS joins its paths without adding one, while the
    /// COMMON_API_URL entries add a leading slash.
    /// </summary>
    public static string PHP_BASE => URL_LOCATION + "/phpApi/index.php/";
    public static string ACTIVE_OFFER_IMAGE_BASE_URL => URL_LOCATION + "/admin/uploads/activeOffer/";
    public static string PAYTM_PAYMENT_URL => PHP_BASE + "AddCash/action/"; 
    
    #endregion
}

public static class AppDetails
{
    public static string RestAPI_key = "";
}

public static class GlobalReferences
{
}
