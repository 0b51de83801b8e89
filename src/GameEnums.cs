// The project's own enums that src/ uses and the first commit does not define.
// Values follow how the code indexes and stores them (see each comment).

public enum GameScenes { MainMenu = 0, GamePlay = 1 } // index GlobalGameManager.gameScensPrefabs

/// <summary>
/// POINTS and BEST_OF are aliases of POINT, so all three equal 0 and compare equal. ToString on any
/// of them may print any of the three names, because .NET picks freely among members that share a
/// value.
/// </summary>
public enum GameType // index sprite and progress arrays: POINT, DEAL, POOL
{
    POINT = 0,
    DEAL = 1,
    POOL = 2,
    BOOT = 3,
    POINTS = POINT,
    BEST_OF = POINT
}

/// <summary>
/// Members count up from ONLINE = 0, so POOL here is 6, not the 2 of GameType.POOL. A cast between
/// the two enums maps by number, not by name.
/// </summary>
public enum GameMode { ONLINE = 0, OFFLINE, PLAY_WITH_FRIENDS, TOURNAMENT, ONLINE_TOURNAMENT, FUN_MODE, POOL }

/// <summary>
/// RANDOM takes its value from GameMode.ONLINE, so (GameMode)PlayWithType.RANDOM is ONLINE, and
/// both stay 0 only while ONLINE is 0.
/// </summary>
public enum PlayWithType { RANDOM = (int)GameMode.ONLINE }

public enum CardType // index InGameManager.tableCards
{
    /// <summary>
    /// NULL = -1 lies outside any array, so it has to be ruled out before a CardType is used as an
    /// index. Table and CloseCard share Stack's 0, so they address the same entry.
    /// </summary>
    NULL = -1,
    Stack = 0,
    DiscardedCard = 1,
    FinishCard = 2,
    Table = Stack,
    CloseCard = Stack
}

/// <summary>
/// Values run from TWO = 0 to ACE = 12, then JOKER = 13. A number card's value is its face minus
/// two (TEN is 8), and ACE ranks above KING in any numeric comparison.
/// </summary>
public enum CardNumber { TWO = 0, THREE, FOUR, FIVE, SIX, SEVEN, EIGHT, NINE, TEN, JACK, QUEEN, KING, ACE, JOKER }

/// <summary>
/// JOKER = 4 follows the four suits, so a real suit is any value below 4.
/// </summary>
public enum CardIcon { CLUB = 0, DIAMOND = 1, HEART = 2, SPADES = 3, JOKER = 4 }

public enum CardsGroupType { SET = 0, PURE_SEQUENCE = 1, IMPURE_SEQUENCE = 2, NORMAL = 3 }

/// <summary>
/// After the alias PickCard = TakeCard (both 1), the next implicit value counts on from 1, so
/// PutCard is 2. NULL = 0 makes default(PlayerAction) NULL.
/// </summary>
public enum PlayerAction { NULL = 0, TakeCard, PickCard = TakeCard, PutCard }

public enum PlayerRole { RealPlayer, Bot }

/// <summary>
/// NULL comes first, so a SocketState field not yet set reads as NULL.
/// </summary>
public enum SocketState { NULL, Connecting, WaitingForOpponent, InitializingCards, Game_Running, ReConnecting }

public enum SocketEvetns
{
    CONNECT, DISCONNECT, RECONNECT_ATTEMPT, OnReconnected, PLAY_GAME, ON_TABLE_JOIN_STATUS_FOUND,
    MATCH_MAKING_COUNT_DOWN, TOSS_DATA, TOSS_TIMER, JOKER_CARD_DETAILS, BOTS_DETAILS, ON_TURN_CHANGE,
    PLAYER_TURN_COUNT_DOWN, DISCARDED_CARD_DATA, ON_SHUFFLE_CARD_RESPONSE_FOUND, SHOW_CARD_TIME,
    ON_CORRECT_SHOW_COUNT_DOWN_FOUND, TABLE_RESULT, NEXT_ROUND_COUNT_DOWN, GAME_OVER_COUNT_DOWN,
    ON_CHAT_RESPONSE_FOUND, ON_FORCE_LEFT_RESPONSE_FOUND, ON_PRIVATE_ROOM_DETAILS_FOUND,
    ON_REMATCH_DETAILS_FOUND, ON_REMATCH_TIMER_FOUND
}

/// <summary>
/// Each member's position is its GAME_URLS index: Login is 2 and uses GAME_URLS[2]. Inserting or
/// reordering members moves every later request to another URL, and GetOTPForLogin at 27 needs at
/// least 28 URLs.
/// </summary>
public enum RequestType // index GameConstants.GAME_URLS
{
    GetApiToken = 0, Registration, Login, OTP_Verification, ResendOTP, GetGameVersion, ForgotPassword,
    ChangePassword, ChangeEmail, UpdateUserProfile, GetRoomDetails, SetPlayerprogressData, GetPlayerProgressData,
    GetWithdrawAmountLimit, SendRedeemRequest, GetTournaments, UpdateSessionTables, GetSupportMessage,
    SendSupportMessage, GetKycDetails, SetKycDetails, GetTransaction, GetGameHistory, Logout, GetSettings,
    CancelWithdrawOrder, GetActiveOffers, GetOTPForLogin
}

/// <summary>
/// LOGIN is 3, REGISTER 4 and ENTER_OTP 5. LoginType copies these numbers, so reordering this list
/// changes them there too.
/// </summary>
public enum RegistrationScreens // index RegistrationManager.registrationScreens
{
    CAPTCHA, CHANGE_EMAIL, CHANGE_PASSWORD, LOGIN, REGISTER, ENTER_OTP, ENTER_MOBILE, FORGOT_PASSWORD, LOGIN_WITH_OTP
}

public enum LoginType // NONE, Normal and Facebook are saved; the rest are registration screen indexes
{
    NONE = 0,
    Normal,
    Facebook,
    /// <summary>
    /// LOGIN = 3 stays clear of the saved values 0 to 2 only because RegistrationScreens.LOGIN sits
    /// fourth. Moving LOGIN, REGISTER or ENTER_OTP before index 3 would make them equal to NONE,
    /// Normal or Facebook.
    /// </summary>
    LOGIN = (int)RegistrationScreens.LOGIN,
    REGISTER = (int)RegistrationScreens.REGISTER,
    LOGIN_CONFIRMATION = (int)RegistrationScreens.ENTER_OTP
}

public enum RegistrationButtonEvents
{
    /// <summary>
    /// NULL = 0 makes an unset event field read as NULL; the same holds for MainMenuButtonEvent and
    /// InGameUiEvents.
    /// </summary>
    NULL = 0, LOGIN, REGISTER, FORGOT_PASSWORD, CHANGE_EMAIL, LOGIN_WITH_OTP, SUBMIT, SUBMIT_MOBILE,
    VERIFY_OTP, RE_SEND_OTP, ClOSE_POPUP
}

public enum ScreenType // index MainMenuController.screens
{
    SPLASH, REGISTRATION, MAIN_MENU, ROOM_TYPE_SELECTION, ROOM_SELECTION, PRIVATE_ROOM, PAYMENT, TABLE_SELECTION,
    SUPPORT, NOTIFICATION, SETTINGS, PLAYER_PROFILE, KYC_VERIFICATION, REFER_EARN, THEME, MY_ACCOUNT, TRANSACTIONS,
    GAME_HISTORY, ACTIVE_OFFERS_SCREEN, REDEEM, TUTORIAL, HOW_TO_PLAY, MESSAGE, INSURANCE, DOWNLOAD_APK_SCREEN,
    /// <summary>
    /// NULL is last, so its value, 30, equals the number of screens listed before it and is not one
    /// of them.
    /// </summary>
    LOADING, LOADING_EMPTY, FETCHING_DATA, TOP_MENU, BOTTOM_MENU, NULL
}

public enum InGameScreens // index InGameUiManager's screen prefabs
{
    Loading, ResultScreen, SendCard, MeldCard, Chat, Settings, Info, AddTable, LeavePopUp, DiscardPopUp,
    /// <summary>
    /// NULL here is 16, the count of the screens listed before it.
    /// </summary>
    GroupPopUp, OpenCardHistory, InGameMessage, MessageScreen, SocketMessage, PLAY_WITH_FRIENDS, NULL
}

public enum HeadingType { WithCoins, WithoutCoins, withoutScoreWithCoins }

public enum MainMenuButtonEvent
{
    NULL = 0, HOME, GAME, PLAY_NOW, PLAYER_PROFILE, QUIT_GAME, HELP, PRIVATE_TABLE, CREATE_ROOM, JOIN_ROOM,
    ADD_CASH, WITHDRAW, TABLE_SELECTION, SUPPPORT, NOTIFICATION, REFER_EARN, SHARE_CODE, LOGOUT, INSURANCE,
    FACEBOOK, MY_ACCOUNT, KYC, TRANSACTIONS, TUTORIAL, GAME_HISTORY, ACTIVE_OFFERS, SETTINGS, TURNAMENT,
    SCRATCH_CARD_POINTS, UPDATE_APP
}

public enum InGameUiEvents
{
    NULL = 0, Sort, Group, Discard, Drop, Finish, Chat, Info, Settings, AddTable, GoToLobby, Leave_Room, Next
}

public enum UIHandllerScreen { MainMenu, InGame, Registration }

public enum PlayWithFriendsScreen { RoomCode, JoinRoom, RoomDetails }

public enum VirtualKeyboardType { Otp, Amount, Birthdate }

public enum AnimationDirection { HIDE, FADE, SCALE, LEFT, RIGHT, TOP, BOTTOM }

public enum FireBaseEvents
{
    Game_Launch, Registration, Logout, Profile, Update_Profile, Change_Password, Check_Kyc_Status, Add_Cash,
    Settings_Main_Menu, Settings_Ingame, Help, Tournaments, Share_Referral_Code, Share_Room_Code,
    Scrath_Card_Points, Online_Mode_Joined, Fun_Mode_Joined, Private_Table_Joined, Change_Table, Go_To_Lobby,
    Leave_Table, Game_Close, Open_Deck, Auto_Split, Manual_Split, First_Drop, Middle_Drop, Wrong_Show, Re_Join,
    Reconnecting, Message_Send, Message_View
}

public enum PrefsKey // the name is the PlayerPrefs key
{
    /// <summary>
    /// Because the member name is the stored key, renaming a member reads a new key and leaves
    /// values saved under the old name unreachable. Reordering the members is harmless.
    /// </summary>
    UserId, LoginType, StayLoggedIn, Settings, PersonalDetails, PlayerProgressData, PreviousMatchDetails,
    SelectedAmbienceIndex, TableSpriteIndex
}

public enum SettingsType { MUSIC, VIBRATION, SOUND_EFFECTS } // index SettingsData.settings

public enum GamePoints { COINS, AVAILABLE_BALANCE } // index PlayerPersonalDetails.gamePoints
