/*
 * Holds app-wide player state and the set of loaded scenes in one long-lived component reached
 * through the static instance field. Start reads the port from the server URL and adapts the
 * camera to the screen aspect. It then loads or creates the saved settings and personal details
 * through Initialise and opens the main menu. Scenes are kept in a GameScenesClass keyed by
 * "MainMenu" or a table id: LoadScene creates or reuses them, ChangeGameScene and
 * LoadLastSceneByremovingCurrentScene switch between them, and other components find the focused
 * table through GetMaximizedTable. The setters write settings and details to PlayerPrefsData, they
 * are saved again on quit, and static events let tables broadcast timer, maximize and id changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Serializable so JsonUtility can round-trip it; settings is indexed by SettingsType and sized to
/// that enum's member count in Initialise and SetSettingsData.
/// </summary>
[Serializable]
public class SettingsData
{
    public bool[] settings;
}
/// <summary>
/// Two parallel arrays; LogOut walks totalMatches with winMatches' indices, so totalMatches must be
/// at least as long.
/// </summary>
[Serializable]
public class PlayerProgressData
{
    public int[] winMatches;
    public int[] totalMatches;
}

public class GlobalGameManager : MonoBehaviour
{
    /// <summary>
    /// Filled in Start from the server URL, so the serialized value is overwritten.
    /// </summary>
    [SerializeField]
    private string GAME_PORT = "";
    [SerializeField]
    private LoginType loginType;

    /// <summary>
    /// Static user id, where 0 marks a guest or logged-out player, as set by Initialise and LogOut.
    /// </summary>
    public static int USER_ID = 0;

    private void Awake()
    {
        // Set in Awake so other components can use instance from their Start; if several exist,
        // the one that wakes last is kept.
        instance = this;
    }

    [SerializeField]
    private string whatsappNumber, supportEmailID;

    public static GlobalGameManager instance;
    [SerializeField]
    private PlayerPersonalDetails playerPersonalDetails = new PlayerPersonalDetails();
    [SerializeField]
    private SettingsData settingsData = new SettingsData();
    [SerializeField]
    private PlayerProgressData playerProgressData = new PlayerProgressData();


    [SerializeField]
    private List<AllPlayersCard> dummyList = new List<AllPlayersCard>();

    /// <summary>
    /// Indexed by the GameScenes value cast to int, so the array order must match that enum.
    /// </summary>
    public GameObject[] gameScensPrefabs;
    public Sprite[] tableSprites;
    public float cameraPosAdjustAmount;

    [SerializeField]
    GameScenesClass Scenes = new GameScenesClass();
    /// <summary>
    /// The most recently instantiated scene object, whichever load method created it.
    /// </summary>
    private GameObject previousScene;
    public const string ConnectType = "";

    [SerializeField]
    private GameScenes currentScene = GameScenes.MainMenu;
    [SerializeField]
    private GameMode gameMode;

    /// <summary>
    /// Set only through SetGameMode, and SetRoomData always clears it.
    /// </summary>
    private bool isFree = false;
    private bool isPreviousMatchAvailable;
    public static bool isFirstTimeLoading = true;
    public static bool IsRoomJoiner = false;
    /// <summary>
    /// Captured in Start before CalculateCameraAdjustAmount changes the camera, so it holds the
    /// unadjusted orthographic size.
    /// </summary>
    public static float INITITAL_CAM_SIZE = 7f;
    /// <summary>
    /// Shared profile texture, which may point at the default sprite's texture; OnApplicationQuit
    /// and LogOut avoid destroying that texture.
    /// </summary>
    public static Texture2D playerProfileImage = null;
    [SerializeField]
    private RoomData currentRoomDetails;
    public string WhatsAppNumber { get => whatsappNumber; }
    public string SupportEmailID { get => supportEmailID; }
    public Sprite defaultUserProfileSprite;

    public bool isShowGameModeScreen;

    // Start is called before the first frame update
    void Start()
    {
        // Single touch only. The port below is the four characters that end one before the URL's
        // last character: for a URL ending ":3000/" that is "3000". A URL shorter than five
        // characters makes Substring throw.
        Input.multiTouchEnabled = false;
        //Setting port 
        GAME_PORT = (GameConstants.SERVER_URL.Substring(GameConstants.SERVER_URL.Length - 5, 4));

        INITITAL_CAM_SIZE = Camera.main.orthographicSize;

        Screen.fullScreen = true;

        //Setting camera size
        CalculateCameraAdjustAmount();

        isFirstTimeLoading = true;

        // Keeps the screen from dimming while the app runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Runs before the first LoadScene, so the saved settings, details and USER_ID are in place
        // when the main menu is instantiated.
        Initialise();

        LoadScene(GameScenes.MainMenu, "");

        FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Game_Launch);

        // Rechecks orientation every second, starting one second after Start.
        InvokeRepeating(nameof(CheckDeviceOrientation), 1, 1);
    }
    void CheckDeviceOrientation()
    {
        // Outside portrait, an upward y acceleration above 0.7 g flips between the two landscape
        // orientations. Any non-portrait value other than LandscapeLeft, including AutoRotation,
        // becomes LandscapeLeft.
        if ((Screen.orientation != ScreenOrientation.Portrait && Screen.orientation != ScreenOrientation.PortraitUpsideDown) && Input.acceleration.y > 0.7f)
        {
            if (Screen.orientation == ScreenOrientation.LandscapeLeft)
            {
                Screen.orientation = ScreenOrientation.LandscapeRight;
            }
            else
            {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            }
        }
    }
    public void Initialise()
    {
        // Both arrays are sized from enum member counts. The restore branch below replaces both
        // objects, so their lengths then come from the saved JSON.
        playerPersonalDetails.gamePoints = new string[Enum.GetNames(typeof(GamePoints)).Length];
        settingsData.settings = new bool[Enum.GetNames(typeof(SettingsType)).Length];

        //Getting player  progress data
        playerProgressData = PlayerPrefsData.GetPlayerProgressData(AppDetails.RestAPI_key);

        // Progress data above is loaded in either case. Saved details are restored only when
        // settings were stored and stay-logged-in is on; otherwise the player starts as a guest,
        // and the guest defaults overwrite whatever was saved.
        if (PlayerPrefsData.HasKey(PrefsKey.Settings) && GetStayLoggedIn())
        {
            settingsData = JsonUtility.FromJson<SettingsData>(PlayerPrefsData.GetString(PrefsKey.Settings, AppDetails.RestAPI_key));
            playerPersonalDetails = JsonUtility.FromJson<PlayerPersonalDetails>(PlayerPrefsData.GetString(PrefsKey.PersonalDetails, AppDetails.RestAPI_key));
        }
        else
        {
            playerPersonalDetails.userName = "Guest";
            // Guest defaults: every setting on and every game point "000".
            for (int i = 0; i < settingsData.settings.Length; i++)
            {
                settingsData.settings[i] = true;
            }
            for (int i = 0; i < playerPersonalDetails.gamePoints.Length; i++)
            {
                playerPersonalDetails.gamePoints[i] = "000";
            }

            PlayerPrefsData.SaveData(PrefsKey.PersonalDetails, JsonUtility.ToJson(playerPersonalDetails));
            PlayerPrefsData.SaveData(PrefsKey.Settings, JsonUtility.ToJson(settingsData));
            PlayerPrefsData.SaveData(PrefsKey.UserId, 0);
            PlayerPrefsData.SaveAll();
        }

        // Read after the branch: the saved user's id after the stay-logged-in restore, else the
        // guest's 0.
        USER_ID = PlayerPrefsData.GetInt(PrefsKey.UserId);
    }

    /// <summary>
    /// Grows the orthographic size by 2.97 and sets the position offset to 1.44 for each unit that
    /// height/width falls below 1.5. For a 1920-wide, 1080-high screen, 1080/1920 = 0.5625, so the
    /// factor is 0.9375. The size then grows by about 2.78 and cameraPosAdjustAmount becomes 1.35.
    /// A 1.5 ratio changes nothing, and a taller screen gives negative values.
    /// </summary>
    private void CalculateCameraAdjustAmount()
    {
        float initial_aspect = 1.5f;
        float adjust_cam = 2.97f;
        float adjust_pos = 1.44f;
        // The float cast keeps the ratio from being truncated by integer division.
        float diffrence_factor = initial_aspect - ((float)Screen.height / Screen.width);
        float adjust_cam_factor = adjust_cam * diffrence_factor;
        cameraPosAdjustAmount = adjust_pos * diffrence_factor;
        Camera.main.orthographicSize = Camera.main.orthographicSize + adjust_cam_factor;
    }


    /// <summary>
    /// Creates the scene prefab at the origin and schedules the previous object for destruction,
    /// without registering anything in Scenes.
    /// </summary>
    public void LoadSceneOld(GameScenes gameScene)
    {
        if (previousScene != null)
        {
            WaitAndDestroyOldScreen(previousScene);
        }
        previousScene = Instantiate(gameScensPrefabs[(int)gameScene], Vector3.zero, Quaternion.identity);
        currentScene = gameScene;
    }

    /// <summary>
    /// Destroys the object one second later and starts the cleanup coroutine; a null object is only
    /// logged, but the cleanup still runs.
    /// </summary>
    private void WaitAndDestroyOldScreen(GameObject gm)
    {
        if (gm != null)
        {
            Destroy(gm, 1);   
        }
        else
        {
            Debug.LogError("Null reference exception found gm is null in GlobalGameManager.WaitAndDestroyOldScreen ");
        }

        StartCoroutine(CollectGarbages());
    }

    /// <summary>
    /// When started from WaitAndDestroyOldScreen, the first two-second wait outlasts the one-second
    /// delayed Destroy, so the old scene's assets are unused when UnloadUnusedAssets runs. A full
    /// collection follows two seconds later, four seconds after the call in all.
    /// </summary>
    IEnumerator CollectGarbages()
    {
        yield return new WaitForSeconds(2);
        Resources.UnloadUnusedAssets();
        yield return new WaitForSeconds(2);
        GC.Collect();
    }
    private void OnApplicationQuit()
    {
        FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Game_Close);
        SaveAllData();

        // The default sprite's texture is shared, so only a different texture is destroyed.
        if (playerProfileImage != null && playerProfileImage != defaultUserProfileSprite.texture)
        {
            DestroyImmediate(playerProfileImage);
        }
    }

    public void SetStayLoggedIn(bool isStay)
    {
        PlayerPrefsData.SaveData(PrefsKey.StayLoggedIn, isStay ? 1 : 0);
    }

    public bool GetStayLoggedIn()
    {
        // A missing key counts as not staying logged in.
        return PlayerPrefsData.HasKey(PrefsKey.StayLoggedIn) && PlayerPrefsData.GetInt(PrefsKey.StayLoggedIn) == 1;
    }

    /// <summary>
    /// Both setters also normalise their arrays and store JSON, and the personal-details setter
    /// raises UserRecordsUpdated_Event; SaveAll then flushes everything.
    /// </summary>
    private void SaveAllData()
    {
        //Save player data
        SetPlayerPersonalDetails(playerPersonalDetails);
        //Save Settings Data
        SetSettingsData(settingsData);
        PlayerPrefsData.SaveAll();
    }
    public GameScenes GetSceneName()
    {
        return currentScene;
    }
    public GameMode GetGameMode()
    {
        return gameMode;
    }
    public void SetGameMode(GameMode gameModeToBeAssign, bool isFree = false)
    {
        // Writes the mode into both the field and currentRoomDetails, so currentRoomDetails must
        // be set before this is called.
        currentRoomDetails.gameMode = gameMode = gameModeToBeAssign;
        this.isFree = isFree;
    }

    public void SetRoomData(RoomData room)
    {
        currentRoomDetails = room;
        // Always passes false, so assigning a room clears the free-mode flag.
        SetGameMode(room.gameMode, false);
    }

    public RoomData GetRoomDetails()
    {
        return currentRoomDetails;
    }

    public PlayerPersonalDetails GetPlayerPersonalDetails()
    {
        return playerPersonalDetails;
    }
    public void SetPlayerPersonalDetails(PlayerPersonalDetails playerDetails)
    {
        int gamePointsLength = Enum.GetNames(typeof(GamePoints)).Length;
        // A missing or short points array is replaced by a full-length one whose entries are null,
        // so existing points are dropped rather than kept, unlike in SetSettingsData.
        if (playerDetails.gamePoints == null || playerDetails.gamePoints.Length < gamePointsLength)
        {
            playerDetails.gamePoints = new string[gamePointsLength];
        }

        playerPersonalDetails = playerDetails;
        UserRecordsUpdated_Event?.Invoke();

        // Listeners are notified before the save happens.
        PlayerPrefsData.SaveData(PrefsKey.PersonalDetails, JsonUtility.ToJson(playerPersonalDetails));
    }

    public PlayerProgressData GetPlayerPrgressData()
    {
        return playerProgressData;
    }

    public SettingsData GetSettingsData()
    {
        return settingsData;
    }
    public void SetSettingsData(SettingsData settings)
    {
        int settingsLength = Enum.GetNames(typeof(SettingsType)).Length;
        // A settings array that is missing or shorter than the enum is replaced with a full-length
        // array before it is stored: the saved values are kept and the missing ones are on, as
        // the defaults are.
        if (settings.settings == null || settings.settings.Length < settingsLength)
        {
            Debug.LogError("Null Reference exception storing null value... settingsLength");
            bool[] savedSettings = settings.settings ?? new bool[0];
            settings.settings = new bool[settingsLength];
            for (int i = 0; i < settingsLength; i++)
            {
                settings.settings[i] = i < savedSettings.Length ? savedSettings[i] : true;
            }
        }
        settingsData = settings;
        PlayerPrefsData.SaveData(PrefsKey.Settings, JsonUtility.ToJson(settingsData));
    }

    public void LogOut()
    {
        Debug.Log("Enter in logout method");
        // The stored id goes to 0, so the next Initialise reads 0 into USER_ID whichever branch it
        // takes.
        PlayerPrefsData.SaveData(PrefsKey.UserId, 0);

        playerPersonalDetails.password = "";

        playerPersonalDetails.emailId = "";
        playerPersonalDetails.mobileNo = "";

        playerPersonalDetails.password = "";
        playerPersonalDetails.userName = "Guest";

        playerPersonalDetails.IsOtpVerified = false;

        USER_ID = 0;

        for (int i = 0; i < playerPersonalDetails.gamePoints.Length; i++)
        {
            playerPersonalDetails.gamePoints[i] = "000";
        }
        // Progress counters are reset in memory only, since the save below covers personal
        // details. The loop uses winMatches' length for both arrays.
        for (int i = 0; i < playerProgressData.winMatches.Length; i++)
        {
            playerProgressData.winMatches[i] = 0;
            playerProgressData.totalMatches[i] = 0;
        }

        // Stores the cleared details, which also raises UserRecordsUpdated_Event and writes them
        // to PlayerPrefsData.
        SetPlayerPersonalDetails(playerPersonalDetails);

        if (playerProfileImage != null && playerProfileImage != defaultUserProfileSprite.texture)
        {
            DestroyImmediate(playerProfileImage);
        }

        // The shared image is now the default texture, which the guard above keeps from being
        // destroyed on a later logout or quit.
        playerProfileImage = defaultUserProfileSprite.texture;

        // The UI refreshes run only for managers that currently exist.
        if (MainMenuController.instance != null)
        {
            MainMenuController.instance.UpdateUserProfile();
        }

        if (PlayerProfileManager.instance != null)
        {
            PlayerProfileManager.instance.OnProfileDownloaded();
        }
        FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Logout);
    }

    public void TogglePreviousMatchStatus(bool isMatchAvailable)
    {
        isPreviousMatchAvailable = isMatchAvailable;
    }
    public bool IsPreviousTableAvailable()
    {
        return isPreviousMatchAvailable;
    }
    public bool IsFreeMode()
    {
        return isFree;
    }
    public string GetServerPort()
    {
        return GAME_PORT;
    }

    public string GetDeviceId()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    public void SetLoginType(LoginType type)
    {
        loginType = type;
        PlayerPrefsData.SaveData(PrefsKey.LoginType, (int)type);
    }
    public LoginType GetLoginType()
    {
        // Reads the stored value on every call, so the value SetLoginType saved replaces the
        // serialized field.
        loginType = (LoginType)PlayerPrefsData.GetInt(PrefsKey.LoginType);
        return loginType;
    }

    public string GetFacebookImageURL(string socialID)
    {
        // Concatenates the social id into a fixed picture URL.
        return "http://graph.facebook.com/" + socialID + "/picture?type=large";
    }

    public List<AllPlayersCard> GetoldMatchDetailsOffline()
    {
        return OldMatchGllobalDetails;
    }

    /// <summary>
    /// Both fields then refer to the same list, so later changes to it show through
    /// GetoldMatchDetailsOffline.
    /// </summary>
    public void SetOldMatchData (List<AllPlayersCard> data)
    {   
        dummyList = data;
        OldMatchGllobalDetails = data;
    }

    private List<AllPlayersCard> OldMatchGllobalDetails; // null until a round stores its totals (ResultScreenManager scores bots from 0 then)
    public int roundNumber;


    public delegate void EventDelegate();
    /// <summary>
    /// A public static delegate field rather than an event, so outside code can invoke or replace
    /// it as well as subscribe. Being static, its handlers stay attached regardless of which
    /// instance is current.
    /// </summary>
    public static EventDelegate UserRecordsUpdated_Event;

    #region Custom Camera Method
    public delegate void PlayerTurnTimer(string tableID, int userId, int time);
    public static event PlayerTurnTimer PlayerTurnTimer_Event;

    public delegate void TableMaximized(string tableID, bool isMaximized);
    public static event TableMaximized TableMaximized_Event;

    public delegate void TableIDUpdated(string previousId, string newId);
    public static event TableIDUpdated TableIDUpdated_Event;

    /// <summary>
    /// Moves only x and y and keeps z, so the camera stays at its depth.
    /// </summary>
    public void SetCameraPostion(Vector3 pos)
    {
        var cameraMain = Camera.main;
        var camPos = cameraMain.transform.position;
        camPos.x = pos.x;
        camPos.y = pos.y;
        cameraMain.transform.position = camPos;
    }

    /// <summary>
    /// Returns null when the existing main menu is reused, the registered object when TableID
    /// already has a scene holder, and otherwise the new instance. IsInitiateMinimized skips
    /// minimizing the other scenes and minimizes the new table instead of activating it.
    /// </summary>
    public GameObject LoadScene(GameScenes gameScene, string TableID ="", RoomData roomData = null, GamePlayManager.SerializableData serializableData = null, bool IsInitiateMinimized = false)
    {
        if (!IsInitiateMinimized)
        {
            MinimizeScenes();
        }

        currentScene = gameScene;
        var size = Vector3.zero;
        int sceneCounts = 1;
        //If the Requested Scene is Main Menu and also main menu is alredy instantiated show Main Menu
        if (gameScene == GameScenes.MainMenu && Scenes.Contains("MainMenu"))
        {
            var mainMenuObject = Scenes.GetObjectFromId("MainMenu");
            // The menu sits at the origin, so the camera returns there before the menu screens are
            // reset.
            SetCameraPostion(Vector3.zero);
            MainMenuController.instance.FetchUserRecords(false, false);
            MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true);
            MainMenuController.instance.ToggleScreen(ScreenType.ROOM_SELECTION, false);
            MainMenuController.instance.ToggleScreen(ScreenType.LOADING_EMPTY);
            ToggleCanvasFormenu(mainMenuObject, true);
            return null;
        }
        else
        {
            size = Vector3.zero;
            sceneCounts = 1;
            // currentScene was just set to gameScene, so this is the gameplay case. Each table
            // takes an unused index and is placed at that multiple of GAME_SCENE_DEFAULT_POSITION;
            // for example, index 2 sits at twice that position, so tables do not overlap in world
            // space.
            if (currentScene == GameScenes.GamePlay)
            {
                sceneCounts = Scenes.GetUnusedSceneIndex();
                size = GameConstants.GAME_SCENE_DEFAULT_POSITION * sceneCounts;
            }
            if (gameScene == GameScenes.GamePlay)
            {
                Debug.LogWarning("Instantiating game scene === " + TableID);
            }
            // The prefab is instantiated even when TableID is already registered; in that case the
            // new one is destroyed and the existing holder's object is returned.
            previousScene = Instantiate(gameScensPrefabs[(int)gameScene], size, Quaternion.identity);
            // The main menu is registered under the fixed key "MainMenu", which the reuse check
            // above looks for.
            if (currentScene == GameScenes.MainMenu)
            {
                Scenes.Add("MainMenu", previousScene);
            }
            else
            {
                //Storing Scene object
                previousScene?.GetComponent<GamePlayManager>()?.SetSceneIndex(sceneCounts);
                // An empty TableID leaves the new table unregistered, so Scenes cannot find it
                // later.
                if (!string.IsNullOrEmpty(TableID))
                {
                    if (Scenes.Contains(TableID))
                    {
                        SceneHolder sceneHolder = Scenes.GetSceneFromId(TableID);
                        if (sceneHolder != null)
                        {
                            if (!IsInitiateMinimized)
                            {
                                sceneHolder.ActivateGameSceneObject();
                            }
                            else
                            {
                                Scenes.MinimizeScreen(sceneHolder);
                            }
                            Destroy(previousScene);
                            return sceneHolder.sceneObject;
                        }
                    }
                    else
                    {
                        // A new id is registered first, then given its room data, then fetched
                        // back as a holder so it can be activated or minimized.
                        Scenes.Add(TableID, previousScene);
                        Scenes.UpdateRoomData(TableID, roomData, serializableData);
                        SceneHolder sceneHolder = Scenes.GetSceneFromId(TableID);
                        if (sceneHolder != null)
                        {
                            if (!IsInitiateMinimized)
                            {
                                sceneHolder.ActivateGameSceneObject();
                            }
                            else
                            {
                                Scenes.MinimizeScreen(sceneHolder);
                            }
                        }
                    }
                }
            }

            // Reached for the main menu, a new table, an unregistered table, and a registered id
            // whose holder lookup returned null.
            return previousScene;
        }
    }

    /// <summary>
    /// With isShowMainMenu set, this also refreshes the active table list and shows room type
    /// selection.
    /// </summary>
    public void MinimizeScenes(bool isShowMainMenu = false)
    {
        Scenes.MinimizeAll(isShowMainMenu);
        if (isShowMainMenu)
        {
            ActiveTablesManager.Instance.FetchActiveTables();
            ActiveTablesManager.Instance.ToggleCurrentGamePopUp(false);
            //Show Main Menu            
            MainMenuController.instance.ToggleScreen(ScreenType.ROOM_TYPE_SELECTION, true);
        }
    }

    private void ToggleCanvasFormenu(GameObject gm, bool isEnabled)
    {
        // Expects a child named "Canvas" with a Canvas component; without one, Find or
        // GetComponent yields null and this line throws.
        gm.transform.Find("Canvas").GetComponent<Canvas>().enabled = isEnabled;
    }

    public void ChangeGameScene(string tableID, bool IsChangingFromLobby = false, GamePlayManager.SerializableData serializableData = null)
    {
        MinimizeScenes();
        var fetchedSceneObject = Scenes.GetGameScene(tableID);
        // An unknown id loads a new table only when coming from the lobby and only for a numeric
        // id; any other unknown id leaves every scene minimized.
        if (fetchedSceneObject == null)
        {
            Debug.LogError("ChangeGameScene:  Table Not Found");
            var roomData = serializableData == null ? null : serializableData.roomData;
            if (IsChangingFromLobby && ExtentionMethods.IsNumericString(tableID))
            {
                LoadScene(GameScenes.GamePlay, tableID, roomData, serializableData);
            }
            return;
        }
        else
        {
            Debug.LogError("ChangeGameScene:  Table Found");
            // An object without a GamePlayManager is hidden by scaling it to zero and disabling
            // its canvas instead of being maximized.
            if (!fetchedSceneObject.TryGetComponent(out GamePlayManager gamePlayManager))
            {
                fetchedSceneObject.transform.localScale = Vector3.zero;
                ToggleCanvasFormenu(fetchedSceneObject, false);
            }
            else
            {
                gamePlayManager.Maximize();
            }
        }
    }
    public void ChangeGameSceneTableId(string previousId, string newId)
    {
        // A matching id returns early, before the scene is re-keyed or the event raised.
        if(previousId == newId)
        {
            return;
        }
        var fetchedSceneObject = Scenes.GetGameScene(previousId);
        if (fetchedSceneObject == null)
        {
            return;
        }
        // Re-keys the scene, updates the table's own TableID, then notifies listeners with both
        // ids; an unknown previous id changes nothing and raises no event.
        Scenes?.Remove(previousId);
        Scenes?.Add(newId, fetchedSceneObject);
        if (fetchedSceneObject.GetComponent<GamePlayManager>() != null)
        {
            fetchedSceneObject.GetComponent<GamePlayManager>().TableID = newId;
        }
        TableIDUpdated_Event?.Invoke(previousId, newId);
    }
    public void LoadLastSceneByremovingCurrentScene(string TableID)
    {
        Scenes.DestroyGameScene(TableID);
        Scenes.Remove(TableID);
        SceneHolder lastTable = null;
        MinimizeScenes();
        // The loop keeps the last entry, in list order, that is not the main menu and still has an
        // object. With one entry or none left, the main menu is loaded instead. If no entry
        // qualifies, nothing is activated.
        if (Scenes.Count > 1)
        {
            foreach (var sceneObj in Scenes.scenes)
            {
                if (sceneObj.id != "MainMenu" && sceneObj.sceneObject != null)
                {
                    if (sceneObj.id != TableID)
                    {
                        if (sceneObj.sceneObject != null)
                        {
                            lastTable = sceneObj;
                        }
                    }
                }
            }
        }
        else
        {
            LoadScene(GameScenes.MainMenu, "");
        }
        if (lastTable != null)
        {
            lastTable.ActivateGameSceneObject();
        }
        // Active tables are fetched again 1.5 seconds later.
        Invoke(nameof(WaitAndFetchActiveTables), 1.5f);
    }

    void WaitAndFetchActiveTables()
    {
        Debug.LogError("WaitAndFetchActiveTables");
        ActiveTablesManager.Instance.FetchActiveTables();
    }

    public GamePlayManager GetMaximizedTable()
    {
        // Null when no table is maximized, and DeviceButtonHandller checks for that before acting.
        if (Scenes.GetMaximizedTableSceneObject() != null)
        {
            return Scenes.GetMaximizedTableSceneObject().GetComponent<GamePlayManager>();
        }
        return null;
    }

    public List<String> GetActiveTablesList()
    {
        return Scenes.GetActiveTablesList();
    }

    /// <summary>
    /// Only relays to static subscribers; nothing happens if none are attached.
    /// </summary>
    public void TriggerTimerEvent(string TableId, int userId, int Timer)
    {
        PlayerTurnTimer_Event?.Invoke(TableId, userId, Timer);
    }

    public void TriggerTableMaximizeEvent(string tableID, bool isMaximized)
    {
        TableMaximized_Event?.Invoke(tableID, isMaximized);
    }

    #endregion //Custom Camera Methods

    #region StoreRooms Data
    /// <summary>
    /// Rooms held for the next StoreRoomDetails upload, unique by socketTableID.
    /// </summary>
    [SerializeField] private List<GamePlayManager.SerializableData> availableRooms = new List<GamePlayManager.SerializableData>();
    public List<GamePlayManager.SerializableData> GetAvailableRooms()
    {
        return availableRooms;
    }
    public void AddToAvailableRooms(GamePlayManager.SerializableData serializableData)
    {
        // The first entry for a socketTableID wins; a later one with the same id is ignored, not
        // merged.
        if (!availableRooms.Any(o => o.socketTableID == serializableData.socketTableID))
        {
            availableRooms.Add(serializableData);
            Debug.Log("Available Room Added = " + availableRooms.Count);
        }
    }
    public void RemoveFromAvailableRooms(GamePlayManager.SerializableData serializableData)
    {
        // Matches by socketTableID only and removes the first match, the only one
        // AddToAvailableRooms allows.
        var room = availableRooms.Where(o => o.socketTableID == serializableData.socketTableID).FirstOrDefault();
        if (room != null)
        {
            availableRooms.Remove(room);
        }
    }
    public void RemoveFromAvailableRooms(string mTableID)
    {
        var room = availableRooms.Where(o => o.socketTableID == mTableID).FirstOrDefault();
        if (room != null)
        {
            availableRooms.Remove(room);
        }
    }
    public bool IsTableMinimized(string mTableID)
    {
        return Scenes.IsTableMinimized(mTableID);
    }

    public void StoreRoomDetails(bool isReset = false)
    {
        // A reset starts from an empty table list but still appends availableRooms and the
        // previous games.
        var _playerProgress = isReset ? new UserGameDetails(new List<GamePlayManager>()) : new UserGameDetails(Scenes.GetRunningTablesList());

            _playerProgress.AddToRunningGamesList(GetAvailableRooms());

            // The work continues in the callback, so this method returns before anything is sent.
            // The upload combines running tables, available rooms and any previous games, tagged
            // with USER_ID as a string. The response callback ignores its arguments and fetches
            // the active tables again.
            GetPreviousGamesStatus((List<GamePlayManager.SerializableData> rooms) =>
            {
                if(rooms.Count>0)
                {
                    _playerProgress.AddToRunningGamesList(rooms);
                }

                var sendData = new
                {
                    userId = USER_ID + "",
                    playerProgress = _playerProgress
                };

                WebServices.instance.SendRequest(RequestType.SetPlayerprogressData, Newtonsoft.Json.JsonConvert.SerializeObject(sendData),
                    false, true,
                    (reqType, respons, isShowError, message) =>
                    {
                        ActiveTablesManager.Instance.FetchActiveTables();
                    });
                return;
            });
    }

    public void GetPreviousGamesStatus(System.Action<List<GamePlayManager.SerializableData>> callBack)
    {
        StartCoroutine(GetPreviousGamesStatusRoutine(callBack));
    }

    private IEnumerator GetPreviousGamesStatusRoutine(System.Action<List<GamePlayManager.SerializableData>> callBack)
    {
        // Instantiates the checker prefab and waits two frames so its Awake and Start have run. It
        // then passes the callback to its Init method through SendMessage.
        GameObject gm = Instantiate(activeTablesChecker);
        yield return null;
        yield return null;
        gm.SendMessage("Init", callBack);
    }

    public void SendLeaveTableRequest(string tableId)
    {
        // Each call creates a new GameObject with a TableStatusManager, which performs the leave.
        GameObject gm = new GameObject("CheckingTableStatus");
        var tableStatus = gm.AddComponent<TableStatusManager>();
        tableStatus.LeaveTable(tableId);
    }

    [SerializeField] private GameObject activeTablesChecker;

    #endregion
}
