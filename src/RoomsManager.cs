/*
 * Downloads the room list once at start, then lets the player narrow the rooms of one game type
 * down to a single room by seat count, sub type and entry fee, and hands that room to the main
 * menu to start a game. The server reply fills downloadedRoomDetails. InitSubRoomSelection filters
 * it by game mode and type into currentRooms, derives the seat and sub type lists, builds a button
 * for each and selects the first of both. Every change of seat count or sub type rebuilds the fee
 * list, which the slider indexes. Each change ends in SetPlayButtonInteractable, which looks up
 * the matching room and enables Play only if one exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class RoomsManager : MonoBehaviour
{
    /// <summary>
    /// Index into availablePlayersCount, kept in range by the selection buttons and the plus and
    /// minus steps.
    /// </summary>
    [SerializeField] private int currentPlayersIndex;
    /// <summary>
    /// Index into availableSubGameTypes; both this and the seat index are reset to 0 whenever a
    /// game type is opened.
    /// </summary>
    [SerializeField] private int currentSubRoomIndex;
    /// <summary>
    /// Index into availableEntryAmounts, set only from the slider value truncated to int.
    /// </summary>
    [SerializeField] private int currentEntryFeeIndex;

    /// <summary>
    /// Replaced on each reply that passes the error check: it is cleared first and refilled only
    /// when the reply reports success.
    /// </summary>
    [SerializeField] private List<RoomData> downloadedRoomDetails = new List<RoomData>();
    /// <summary>
    /// Rooms of the open game type that the current mode allows, sorted by fee and then seat count.
    /// They are the same RoomData objects as in downloadedRoomDetails, so a change to one shows in
    /// both lists.
    /// </summary>
    [SerializeField] private List<RoomData> currentRooms = new List<RoomData>();


    /// <summary>
    /// Distinct seat counts of currentRooms, ascending.
    /// </summary>
    private List<int> availablePlayersCount = new List<int>();
    /// <summary>
    /// Distinct sub types of currentRooms, in order of first appearance.
    /// </summary>
    private List<SubGameType> availableSubGameTypes = new List<SubGameType>();
    /// <summary>
    /// Distinct fees for the chosen seat count and sub type, ascending; the slider runs over its
    /// indexes, not over the amounts.
    /// </summary>
    [SerializeField] private List<float> availableEntryAmounts = new List<float>();

    public GameObject playersTab, entreFeeTab, sliderTab;
    private GameType currentGameType;


    /// <summary>
    /// One choice in the sub type row, copied from the first room seen with that type and
    /// gameOrPoint, or from the first Point room for Point.
    /// </summary>
    [Serializable]
    public class SubGameType
    {
        public float gameOrPoint { get; set; }
        public GameType type;
        public string title;

        public SubGameType(RoomData room)
        {
            type = room.gameTypeEnum;
            title = room.roomTitle;
            gameOrPoint = room.gameOrPoint;
        }

        /// <summary>
        /// Point shows the room title; Pool with gameOrPoint 101 shows "Pool 101"; Deal and any
        /// other type show "Deal" with the number.
        /// </summary>
        public string GetDisplayeName()
        {
            switch (type)
            {
                case GameType.POINT:
                {
                    return title;
                }
                case GameType.DEAL:
                {
                    return $"Deal {gameOrPoint}";
                }
                case GameType.POOL:
                {
                    return $"Pool {gameOrPoint}";
                }

                default:
                {
                    return $"Deal {gameOrPoint}";
                }
            }
        }

        /// <summary>
        /// Point rooms match on type alone, since all Point rooms share one sub type; Deal and Pool
        /// also need an exactly equal gameOrPoint.
        /// </summary>
        public bool IsSameRoom(RoomData roomData, bool isDebug = false)
        {
            if (roomData.gameTypeEnum == GameType.POINT)
            {
                return roomData != null && roomData.gameTypeEnum == type;
            }

            return roomData != null && roomData.gameTypeEnum == type && roomData.gameOrPoint == gameOrPoint;
        }
    }

    [Header("Header")]
    public Text headingText;
    public Image headingImage;
    public Sprite[] headingSprites;
    public GameObject sliderWindow;
    [Header("Prefabs...")]
    [SerializeField]
    private GameObject buttonPrefab;
    [Header("References...")]
    [SerializeField]
    private Transform playersContainer;
    [SerializeField]
    private Transform subTypeContainer;
    [SerializeField] private Text entryText, entryLabel, minValue, maxValue;
    [SerializeField] private Slider valueSlider;
    [SerializeField] private Button playButton;

    [SerializeField] private RoomData currentRoom;

    private void Start()
    {
        // In free mode no fee is picked, so the fee slider and its tab stay hidden.
        if (GlobalGameManager.instance.IsFreeMode())
        {
            sliderWindow.SetActive(false);
            valueSlider.gameObject.SetActive(false);

            entreFeeTab.SetActive(false);
            sliderTab.SetActive(false);
        }

        valueSlider.onValueChanged.AddListener(OnSliderValueChanged);
        playButton.onClick.AddListener(OnClickOnPlay);

        LoadRooms();
    }

    private void LoadRooms()
    {
        // The reply arrives later in OnServerResponseFound, so the room list stays empty until
        // then.
        WebServices.instance.SendRequest(RequestType.GetRoomDetails, "{}", true, true,
            OnServerResponseFound);
    }

    public void ShowSliderWindow(bool isShow) { sliderWindow.SetActive(isShow); }


    /// <summary>
    /// Yields one frame between stages, so the lists, buttons and heading are filled over several
    /// frames.
    /// </summary>
    private IEnumerator InitSubRoomSelection(GameType mGameType)
    {
        currentGameType = mGameType;
        // Online and Play with friends keep only the rooms visible in that mode; offline and any
        // other mode take every room of the type.
        if (GlobalGameManager.instance.GetGameMode() == GameMode.ONLINE)
        {
            currentRooms = downloadedRoomDetails.Where(r => r.IsOnlineTableRoom() && r.gameTypeEnum == mGameType)
                .OrderBy(r => r.entryFee).ThenBy(r => r.players).ToList();
        }
        else if (GlobalGameManager.instance.GetGameMode() == GameMode.PLAY_WITH_FRIENDS)
        {
            currentRooms = downloadedRoomDetails.Where(r => r.IsPrivateTableRoom() && r.gameTypeEnum == mGameType)
                .OrderBy(r => r.entryFee).ThenBy(r => r.players).ToList();
        }
        else if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {
            currentRooms = downloadedRoomDetails.Where(r => r.gameTypeEnum == mGameType)
                .OrderBy(r => r.entryFee).ThenBy(r => r.players).ToList();

            // These are the shared RoomData objects, so the offline mark also stays on the entries
            // in downloadedRoomDetails.
            foreach (var room in currentRooms)
            {
                room.gameMode = GameMode.OFFLINE;
            }
        }
        else
        {
            currentRooms = downloadedRoomDetails.Where(r => r.gameTypeEnum == mGameType)
                .OrderBy(r => r.entryFee).ThenBy(r => r.players).ToList();
        }

        yield return null;

        // The slider window is only shown when the type has at least one room.
        if (currentRooms.Count > 0)
        {
            ShowSliderWindow(true);
        }
        else { ShowSliderWindow(false); }

        // Must run before the button builders and OnSelectPlayers(0), which index these lists;
        // with no rooms they are empty and nothing is selected below.
        availablePlayersCount = GetListOfAvailablePlayersCount(currentRooms);
        availableSubGameTypes = GetListOfAvailableSubGameTypes(currentRooms);
        yield return null;

        InitiatePlayersSelection();
        InitiateSubRoomTypeSelection(mGameType);
        yield return null;
        // Players first, then sub room: both selectors rebuild the fee list from the current index
        // of the other, so both start at 0, as an earlier type's longer lists may have left them.
        // With no rooms (none of this type, or the list has not arrived or failed) there is no fee
        // and no room, and Play is off.
        currentPlayersIndex = 0;
        currentSubRoomIndex = 0;
        if (currentRooms.Count > 0)
        {
            OnSelectPlayers(0);
            OnSelectSubRoom(0);
        }
        else
        {
            availableEntryAmounts.Clear();
            SetPlayButtonInteractable();
        }

        yield return null;

        // Any type other than Point and Pool gets the Deal heading.
        headingText.text = mGameType == GameType.POINT
            ? "Point Rummy"
            : mGameType == GameType.POOL
                ? "Pool Rummy"
                : "Deal Rummy";

        // headingSprites needs an entry at each GameType value cast to int.
        headingImage.sprite = headingSprites[(int) mGameType];


        CheckForTabs();

        // Runs again after both selections, so the slider ends on the final fee list.
        if (!GlobalGameManager.instance.IsFreeMode())
        {
            InitiateSliderValues();
        }
    }

    /// <summary>
    /// A tab with exactly one choice is hidden; zero or several choices leave it shown. The fee tab
    /// is left alone in free mode.
    /// </summary>
    public void CheckForTabs()
    {
        playersTab.SetActive(availablePlayersCount.Count != 1);

        if (!GlobalGameManager.instance.IsFreeMode())
        {
            sliderTab.SetActive(availableEntryAmounts.Count != 1);
        }
    }

    private void InitiatePlayersSelection()
    {
        playersContainer.EmptyContainer();

        if (availablePlayersCount == null)
        {
            return;
        }

        for (var i = 0; i < availablePlayersCount.Count; i++)
        {
            // Copies i for this iteration; a for loop's variable is shared by every iteration, so
            // capturing i directly would hand each button the final count.
            var index = i;
            var playerCount = availablePlayersCount[i];
            var button = Instantiate(buttonPrefab, playersContainer).GetComponent<Button>();
            button.GetComponentInChildren<Text>().text = playerCount.ToString();
            button.onClick.AddListener(() => OnSelectPlayers(index));
        }
    }

    private void InitiateSubRoomTypeSelection(GameType mGameType)
    {
        // Point rooms fold into one sub type, so the whole sub type row is hidden for Point.
        subTypeContainer.parent.gameObject.SetActive(mGameType != GameType.POINT);

        subTypeContainer.EmptyContainer();

        if (availableSubGameTypes == null)
        {
            return;
        }

        for (var i = 0; i < availableSubGameTypes.Count; i++)
        {
            var index = i;
            var subGameType = availableSubGameTypes[i];
            var button = Instantiate(buttonPrefab, subTypeContainer).GetComponent<Button>();
            // Passing true also finds a Text that is inactive.
            button.GetComponentInChildren<Text>(true).text = subGameType.GetDisplayeName();
            button.onClick.AddListener(() => OnSelectSubRoom(index));
        }
    }

    private void InitiateSliderValues()
    {
        // An empty list (no room for this seat count and sub type) leaves the slider as it was.
        if (availableEntryAmounts == null || availableEntryAmounts.Count == 0)
        {
            return;
        }

        valueSlider.minValue = 0;
        // Fees 10, 50 and 100 give a slider range of 0 to 2, with the labels 10 and 100.
        valueSlider.maxValue = availableEntryAmounts.Count - 1;
        minValue.text = availableEntryAmounts[0].ToString();
        maxValue.text = availableEntryAmounts[availableEntryAmounts.Count - 1].ToString();
        // Called directly rather than by setting the slider, so the fee text, fee index and room
        // refresh even when the slider already sits at 0.
        OnSliderValueChanged(0);
    }

    /// <summary>
    /// Entry point for UI events, which pass an int; the int is cast to GameType as it stands.
    /// </summary>
    public void InitSubRoomSelection(int type) { StartCoroutine(InitSubRoomSelection((GameType) type)); }


    private void OnSelectPlayers(int index)
    {
        for (var i = 0; i < playersContainer.childCount; i++)
        {
            // The chosen button is disabled to mark it, and every other button is enabled.
            playersContainer.GetChild(i).GetComponent<Button>().interactable = index != i;
        }

        currentPlayersIndex = index;

        // With no sub type list the fee list filters on seat count only.
        var subGameType = availableSubGameTypes?[currentSubRoomIndex];
        availableEntryAmounts = GetListOfAvailableEntryAmounts(currentRooms,
            availablePlayersCount[currentPlayersIndex], subGameType);
        // Resets the fee index to 0 when the new fee list has entries, before the room lookup
        // below uses it.
        InitiateSliderValues();

        SetPlayButtonInteractable();
    }

    private void OnSelectSubRoom(int index)
    {
        for (var i = 0; i < subTypeContainer.childCount; i++)
        {
            subTypeContainer.GetChild(i).GetComponent<Button>().interactable = index != i;
        }

        currentSubRoomIndex = index;
        availableEntryAmounts = GetListOfAvailableEntryAmounts(currentRooms,
            availablePlayersCount[currentPlayersIndex], availableSubGameTypes[currentSubRoomIndex]);
        InitiateSliderValues();


        SetPlayButtonInteractable();
    }

    private void OnSliderValueChanged(float index)
    {
        // The cast truncates, so a value of 1.7 selects fee index 1 and the slider is set back to
        // 1.
        valueSlider.value = (int) index;
        currentEntryFeeIndex = (int) index;
        // Indexes the fee list directly, so it must only run while that list has entries;
        // InitiateSliderValues calls it only then.
        entryText.text = availableEntryAmounts[currentEntryFeeIndex].ToString();
        SetPlayButtonInteractable();
    }

    /// <summary>
    /// Steps the seat index by one and rebuilds fees, slider, room and tabs as a button selection
    /// does.
    /// </summary>
    public void OnClickOnPlayerCount(bool isPlus)
    {
        var previousIndex = currentPlayersIndex;
        Debug.Log(availablePlayersCount.Count + " is available player count " + isPlus + " " + currentPlayersIndex);
        if (isPlus)
        {
            Debug.Log(currentPlayersIndex + " true");
            // With three seat counts and the index at 2, plus returns without any change; minus at
            // 0 does the same.
            if (previousIndex >= availablePlayersCount.Count - 1) { return; }

            currentPlayersIndex++;
        }
        else
        {
            Debug.Log(currentPlayersIndex + " false ");
            if (previousIndex == 0) { return; }

            currentPlayersIndex--;
        }

        var subGameType = availableSubGameTypes?[currentSubRoomIndex];
        availableEntryAmounts = GetListOfAvailableEntryAmounts(currentRooms,
            availablePlayersCount[currentPlayersIndex], subGameType);
        InitiateSliderValues();

        SetPlayButtonInteractable();

        CheckForTabs();
    }

    /// <summary>
    /// Steps the sub type index by one within the list bounds, like OnClickOnPlayerCount does for
    /// seats.
    /// </summary>
    public void OnClickOnGameTypeCount(bool isPlus)
    {
        var previousIndex = currentSubRoomIndex;
        if (isPlus)
        {
            if (previousIndex >= availableSubGameTypes.Count - 1) { return; }

            currentSubRoomIndex++;
        }
        else
        {
            if (previousIndex == 0) { return; }

            currentSubRoomIndex--;
        }

        availableEntryAmounts = GetListOfAvailableEntryAmounts(currentRooms,
            availablePlayersCount[currentPlayersIndex], availableSubGameTypes[currentSubRoomIndex]);
        InitiateSliderValues();


        SetPlayButtonInteractable();
        CheckForTabs();
    }

    /// <summary>
    /// Relies on currentEntryFeeIndex fitting the fee list; InitiateSliderValues resets it to 0
    /// each time the list is rebuilt with entries.
    /// </summary>
    private void SetPlayButtonInteractable()
    {
        // Null when no room has this exact seat, fee and sub type mix, or no fee at all, and that
        // is what disables Play.
        currentRoom = availableEntryAmounts.Count == 0
            ? null
            : GetRoomFromList(currentRooms, availablePlayersCount[currentPlayersIndex],
                availableEntryAmounts[currentEntryFeeIndex], availableSubGameTypes[currentSubRoomIndex]);

        playButton.interactable = currentRoom != null;
    }

    private void OnClickOnPlay()
    {
        SoundManager.instance.PlayClickSound();

        // When ActiveTablesManager reports no room for another table, a toast is shown and no game
        // starts.
        if (!ActiveTablesManager.Instance.CanAddMoreTable())
        {
            Debug.LogError("Cannot add more tables.");
            NativeFunctionalityIntegration.SharedInstance.ShowToastMessage("Cannot add more than 3 tables.");
            return;
        }

        // currentRoom is set whenever Play is interactable, and goes to StartGame with the
        // GamePlayManager above this screen, if any.
        GamePlayManager gamePlayManager = transform.GetComponentInParent<GamePlayManager>();
        MainMenuController.instance.StartGame(currentRoom, gamePlayManager);
    }

    /// <summary>
    /// Steps the slider by one index. Setting value raises onValueChanged, so OnSliderValueChanged
    /// updates the fee and the room. At either end the slider is left untouched.
    /// </summary>
    public void OnClickOnPlus(bool isPlus)
    {
        var value = valueSlider.value;
        if (isPlus)
        {
            if (value == valueSlider.maxValue) { return; }

            value += 1;
        }
        else
        {
            if (value == valueSlider.minValue) { return; }

            value -= 1;
        }

        valueSlider.value = value;
    }

    public void OnClickOnBack()
    {
        Debug.Log("Going In Back");
        MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true, true);
    }

    public void OnServerResponseFound(RequestType requestCode, string serverResponse, bool isShowErrorMessage,
        string errorMessage)
    {
        // The loading screen is removed first, whether the reply failed or not.
        MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING, true);
        // A reported error shows its message and returns to the main menu, leaving the previous
        // room list in place.
        if (isShowErrorMessage && errorMessage.Length > 0)
        {
            MainMenuController.instance.ShowMessage(errorMessage);
            MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true, true);
            return;
        }

        downloadedRoomDetails.Clear();
        if (requestCode == RequestType.GetRoomDetails)
        {
            // A reply of one character or less counts as empty and leaves the list cleared.
            if (serverResponse.Length > 1)
            {
                JsonData responseJson = JsonMapper.ToObject(serverResponse);

                // success is compared as the string "1"; userObject is then written back to JSON
                // and read by Json.NET into RoomData objects.
                if (responseJson["success"].ToString() == "1")
                {
                    downloadedRoomDetails =
                        JsonConvert.DeserializeObject<List<RoomData>>(responseJson["userObject"].ToJson());
                    return;
                }

                MainMenuController.instance.ShowMessage(responseJson["message"].ToString());
            }
        }
        else
        {
            Debug.LogError("Something went wrong request code is different = " + requestCode);
        }
    }

    /// <summary>
    /// Names must match exactly, including case; anything else, null included, becomes POINT.
    /// </summary>
    public static GameType ParseGameType(string type)
    {
        switch (type)
        {
            case "Point":
                return GameType.POINT;
            case "Deal":
                return GameType.DEAL;
            case "Pool":
                return GameType.POOL;
            default:
                return GameType.POINT;
        }
    }

    /// <summary>
    /// Rooms with 6, 2 and 6 seats give [2, 6].
    /// </summary>
    public static List<int> GetListOfAvailablePlayersCount(List<RoomData> rooms)
    {
        List<int> availablePlayersCount = new List<int>();
        for (int i = 0; i < rooms.Count; i++)
        {
            if (!availablePlayersCount.Contains(rooms[i].players))
            {
                availablePlayersCount.Add(rooms[i].players);
            }
        }

        return availablePlayersCount.OrderBy(o => o).ToList();
    }

    /// <summary>
    /// Keeps the order of first appearance, which for currentRooms follows fee and then seats, not
    /// gameOrPoint. Pool 201 at fee 10 and Pool 101 at fee 50 give [Pool 201, Pool 101]. All Point
    /// rooms fold into the first one seen.
    /// </summary>
    public static List<SubGameType> GetListOfAvailableSubGameTypes(List<RoomData> rooms)
    {
        List<SubGameType> availableSubGameTypes = new List<SubGameType>();
        for (int i = 0; i < rooms.Count; i++)
        {
            if (rooms[i].gameTypeEnum == GameType.POINT)
            {
                if (!availableSubGameTypes.Any(r => r.type == rooms[i].gameTypeEnum))
                {
                    availableSubGameTypes.Add(new SubGameType(rooms[i]));
                }
            }
            else if (!availableSubGameTypes.Any(r => r.type == rooms[i].gameTypeEnum
                                                     && r.gameOrPoint == rooms[i].gameOrPoint))
            {
                availableSubGameTypes.Add(new SubGameType(rooms[i]));
            }
        }

        return availableSubGameTypes;
    }

    /// <summary>
    /// Distinct fees over every room, ascending.
    /// </summary>
    public static List<float> GetListOfAvailableEntryAmounts(List<RoomData> rooms)
    {
        List<float> availableEntryAmounts = new List<float>();
        for (int i = 0; i < rooms.Count; i++)
        {
            if (!availableEntryAmounts.Contains(rooms[i].entryFee))
            {
                availableEntryAmounts.Add(rooms[i].entryFee);
            }
        }

        return availableEntryAmounts.OrderBy(o => o).ToList();
    }

    /// <summary>
    /// For a Deal or Pool sub type a room must match seats and gameOrPoint but not type, so the
    /// rooms should already be of one type, as currentRooms is. A null or Point sub type filters on
    /// seats only. Rooms (2 seats, Pool 101, fee 10), (2, Pool 201, fee 50) and (6, Pool 101, fee
    /// 20), with 2 seats and Pool 101, give [10].
    /// </summary>
    public static List<float> GetListOfAvailableEntryAmounts(List<RoomData> rooms, int players,
        SubGameType subGameType = null)
    {
        List<float> availableEntryAmounts = new List<float>();
        for (int i = 0; i < rooms.Count; i++)
        {
            if (subGameType != null && subGameType.type != GameType.POINT)
            {
                if (rooms[i].players == players
                    && rooms[i].gameOrPoint == subGameType.gameOrPoint
                    && !availableEntryAmounts.Contains(rooms[i].entryFee))
                {
                    availableEntryAmounts.Add(rooms[i].entryFee);
                }
            }
            else if (rooms[i].players == players && !availableEntryAmounts.Contains(rooms[i].entryFee))
            {
                availableEntryAmounts.Add(rooms[i].entryFee);
            }
        }

        return availableEntryAmounts.OrderBy(o => o).ToList();
    }

    /// <summary>
    /// Returns the first room in list order with equal seats, an exactly equal fee and a matching
    /// sub type, or null. subGameType must not be null. Exact float equality holds because the fees
    /// were taken from these same rooms.
    /// </summary>
    public static RoomData GetRoomFromList(List<RoomData> rooms, int playersCount, float entryFee,
        SubGameType subGameType)
    {
        for (int i = 0; i < rooms.Count; i++)
        {
            RoomData r = rooms[i];
            if (r.players == playersCount && r.entryFee == entryFee)
            {
                // Logs the sub type match for each room that already matches seats and fee.
                Debug.LogWarning(subGameType.IsSameRoom(r, true));
            }

            if (r.players == playersCount && r.entryFee == entryFee && subGameType.IsSameRoom(r))
            {
                return r;
            }
        }

        return null;
    }
}

/// <summary>
/// One room as sent by the server. Json.NET fills both the public fields and the auto-properties,
/// while Unity's serializer stores only the fields.
/// </summary>
[Serializable]
public class RoomData
{
    public string roomTitle;
    public int roomId { get; set; }
    public string status { get; set; }
    public int players;

    public string gameType;

    /// <summary>
    /// Parsed from gameType on every read.
    /// </summary>
    public GameType gameTypeEnum { get { return RoomsManager.ParseGameType(gameType); } }

    public int firstDropPoint { get; set; }
    public int middleDropPoint { get; set; }
    public int adminCommission;
    public float entryFee;
    public string gameVisible { get; set; }
    public float gameOrPoint;
    public string connectType { get; set; }
    public int currentRound;
    /// <summary>
    /// Stays ONLINE unless InitSubRoomSelection marks the room OFFLINE.
    /// </summary>
    public GameMode gameMode = GameMode.ONLINE;
    public bool isRoomJoiner;
    public bool isFree;

    /// <summary>
    /// A Point room with gameOrPoint 0.5 needs 0.5 * 80 = 40; other types need the entry fee.
    /// </summary>
    public float requireAmountForEntry
    {
        get
        {
            if (gameTypeEnum == GameType.POINT)
            {
                return gameOrPoint * 80;
            }
            else { return entryFee; }
        }
    }

    /// <summary>
    /// Per-player share of the pot after commission. Four players at fee 100 with 10 percent
    /// commission give 400, less 40, then 360 / 4 = 90. The player count comes from the match, not
    /// from players.
    /// </summary>
    public float GetDropValue(InGameManager mInGameManager)
    {
        int players = mInGameManager.GetMatchDetals().numberOfPlayers;
        float amountGiving = players * entryFee;
        float commission = amountGiving * adminCommission / 100;
        return (amountGiving - commission) / players;
    }

    /// <summary>
    /// Same pot after commission without splitting it; the numbers above give 360.
    /// </summary>
    public float GetWinnningAmount(InGameManager mInGameManager)
    {
        float amountGiving = mInGameManager.GetMatchDetals().numberOfPlayers * entryFee;
        float commission = amountGiving * adminCommission / 100;
        return amountGiving - commission;
    }

    /// <summary>
    /// Matches "Both" or any value containing "Private", case-sensitively; IsOnlineTableRoom does
    /// the same with "Online".
    /// </summary>
    public bool IsPrivateTableRoom()
    {
        return gameVisible == "Both" || gameVisible.Contains("Private");
    }

    public bool IsOnlineTableRoom()
    {
        return gameVisible == "Both" || gameVisible.Contains("Online");
    }
}
