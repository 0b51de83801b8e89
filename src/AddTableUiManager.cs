/*
 * Drives a screen for picking a room to add as another table. It loads the room list from the
 * server, then narrows it by game type, player count, sub-type and entry fee before starting a
 * game in the chosen room. Start requests the list unless the mode is offline. SelectGameType then
 * runs a coroutine that filters the rooms, builds a button for each player count and each
 * sub-type, and selects the first of each. Every selection recomputes the fee list, resets the
 * slider to index 0 and looks up the room matching all current choices, which turns Play on or
 * off. The three index fields and the derived lists are shared by all these steps, so each index
 * must stay in range for the list it reads.
 */
using LitJson;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static AddTableUiManager;

public class AddTableUiManager : MonoBehaviour
{
    /// <summary>
    /// Every room from the last successful server reply; emptied before each reply is parsed.
    /// </summary>
    [SerializeField]
    private List<RoomData> downloadedRoomDetails = new List<RoomData>();
    [SerializeField]
    private List<Button> gameTypeButtons = new List<Button>();

    /// <summary>
    /// Rooms of the current game type left after the mode filter, ordered by entry fee and then by
    /// player count.
    /// </summary>
    [SerializeField]
    private List<RoomData> currentRooms = new List<RoomData>();

    List<int> availablePlayersCount = new List<int>();
    List<SubGameTypeAddTable> availableSubGameTypes = new List<SubGameTypeAddTable>();
    /// <summary>
    /// Distinct fees in ascending order for the chosen player count and sub-type; the slider steps
    /// over this list's indices.
    /// </summary>
    [SerializeField]
    List<float> availableEntryAmounts = new List<float> ();

    /// <summary>
    /// One sub-room choice: BEST_OF rooms are told apart by type alone, other types by type and
    /// gameOrPoint.
    /// </summary>
    [Serializable]
    public class SubGameTypeAddTable
    {
        public GameType type;
        public string title;
        public float gameOrPoint { get; set; }

        public SubGameTypeAddTable(RoomData room)
        {
            type = room.gameTypeEnum;
            title = room.roomTitle;
            gameOrPoint = room.gameOrPoint;
        }

        /// <summary>
        /// E.g. a POOL room with gameOrPoint 101 shows "Pool 101"; every type other than BEST_OF
        /// and POOL is shown as "Deal".
        /// </summary>
        public string GetDisplayeName()
        {
            if (type == GameType.BEST_OF)
            {
                return title;
            }
            else
            {
                if (type == GameType.POOL)
                {
                    return "Pool " + gameOrPoint;
                }
                else
                {
                    return "Deal " + gameOrPoint;
                }
            }
        }
        /// <summary>
        /// Matches on type, and for rooms other than BEST_OF also on gameOrPoint by exact float
        /// equality.
        /// </summary>
        public bool IsSameRoom(RoomData roomData, bool isDebug = false)
        {
            if (roomData.gameTypeEnum == GameType.BEST_OF)
            {   
                return (roomData != null && roomData.gameTypeEnum == type);
            }
            else
            {
                return (roomData != null && roomData.gameTypeEnum == type && roomData.gameOrPoint == gameOrPoint);

            }
        }
    }


    private GamePlayManager _GamePlayManager;
    [SerializeField]
    private Button playButton;

    private SubRoomSelection subRoom;

    [SerializeField]
    private GameObject loadingScreen;

    [SerializeField]
    private int currentPlayersIndex;
    [SerializeField]
    private int currentSubRoomIndex;
    [SerializeField]
    private int currentEntryFeeIndex;

    public GameObject playersTab;
    public GameObject entreFeeTab;
    public GameObject sliderTab;
    private GameType currentGameType;
    public GameObject sliderWindow;

    //Set Up...

    [Header("Prefabs...")]

    [SerializeField]
    private GameObject buttonPrefab;

    [Header("References...")]

    [SerializeField]
    private Transform playersContainer;

    [SerializeField]
    private Transform subTypeContainer;

    [SerializeField]
    private Text entryText;
    [SerializeField]
    private Text entryLabel;

    [SerializeField]
    private Text minValue;

    [SerializeField]
    private Text maxValue;
    [SerializeField]
    private Slider valueSlider;

    void Start()
    {
        valueSlider.onValueChanged.AddListener(OnSliderValueChanged);

        // The game manager comes from the ScreenScript on this object; offline mode sends no
        // request and keeps the serialized room list.
        _GamePlayManager = GetComponent<ScreenScript>().GetGamePlayManager();

        subRoom = GetComponentInChildren<SubRoomSelection>();

        playButton.onClick.AddListener(OnClickOnPlay);

        if(_GamePlayManager.RoomData.gameMode != GameMode.OFFLINE)
        {
            ShowLoadingScreen(true);
            // The reply is handled in OnServerResponseFound, which does not rebuild the buttons,
            // so new rooms appear on the next SelectGameType.
            WebServices.instance.SendRequest(RequestType.GetRoomDetails, "{}", true, true, OnServerResponseFound);
        }

    }
    [SerializeField]
    private RoomData currentRoom;

    private void OnClickOnPlay()
    {
        SoundManager.instance.PlayClickSound();

        // The table limit is checked before anything starts, so a refused click leaves this screen
        // open.
        if(!ActiveTablesManager.Instance.CanAddMoreTable())
        {
            Debug.LogError("Cannot add more tables.");
            NativeFunctionalityIntegration.SharedInstance.ShowToastMessage("Cannot add more than 3 tables.");
            return;
        }

        // The game starts on the GamePlayManager found among the parents, and this object is
        // destroyed once the room has been handed over.
        GamePlayManager manager = transform.GetComponentInParent<GamePlayManager>();

        MainMenuController.instance.StartGame(currentRoom, manager);
        Destroy(gameObject);
    }

    /// <summary>
    /// type is both a GameType value and an index into gameTypeButtons, so the buttons must follow
    /// enum order; the selected one is disabled to mark it.
    /// </summary>
    public void SelectGameType(int type)
    {
        MainMenuController.instance.SetRoomType((GameType)type);
        List<RoomData> gameTypeRooms = GetRooms((GameType)type);

        InitSubRoomSelection(type);

        // Set here from the unfiltered count for the type; the coroutine later overrides it once
        // the room is resolved.
        playButton.interactable = gameTypeRooms.Count > 0;

        for (int i = 0; i < gameTypeButtons.Count; i++)
        {
            gameTypeButtons[i].interactable = i != type;
        }

    }

    /// <summary>
    /// Moves the slider by one index within its bounds; setting value raises onValueChanged, which
    /// updates the fee and the room.
    /// </summary>
    public void OnClickOnPlus(bool isPlus)
    {
        float value = valueSlider.value;
        if (isPlus)
        {
            if (value == valueSlider.maxValue)
                return;
            value++;
        }
        else
        {
            if (value == valueSlider.minValue)
                return;
            value--;
        }
        valueSlider.value = value;
    }






    List<RoomData> GetRooms(GameType type)
    {
        List<RoomData> listOfRooms = new List<RoomData>();

        foreach (var item in downloadedRoomDetails)
        {
            if (item.gameTypeEnum == type)
            {
                listOfRooms.Add(item);
            }
        }

        return listOfRooms;
    }

    private void ShowLoadingScreen(bool isShow = true)
    {
        loadingScreen?.SetActive(isShow);
    }


    public void OnServerResponseFound(RequestType requestCode, string serverResponse, bool isShowErrorMessage, string errorMessage)
    {
        MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING);

        ShowLoadingScreen(false);
        // An error with a message shows that message and switches to the main menu, leaving the
        // room list as it was.
        if (isShowErrorMessage && errorMessage.Length > 0)
        {
            MainMenuController.instance.ShowMessage(errorMessage, null, "OK");
            MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU);
        }
        else
        {
            // The list is emptied first, so a failed or unexpected reply leaves no rooms rather
            // than stale ones.
            downloadedRoomDetails.Clear();


            if (requestCode == RequestType.GetRoomDetails)
            {
                // A reply of zero or one characters is ignored, which leaves the list empty.
                if (serverResponse.Length > 1)
                {
                    JsonData jsonData = JsonMapper.ToObject(serverResponse);
                    if (jsonData["success"].ToString() == "1")
                    {


                        // userObject holds the room array; it is turned back into JSON so
                        // Newtonsoft can map it to RoomData.
                        downloadedRoomDetails = JsonConvert.DeserializeObject<List<RoomData>>(jsonData["userObject"].ToJson());
                    }
                    else
                    {
                        MainMenuController.instance.ShowMessage(jsonData["message"].ToString(), null, "OK");
                    }
                }
            }
            else
            {
                Debug.LogError("Something went wrong request code is different = " + requestCode);
            }
        }
    }


    public void InitSubRoomSelection(int type)
    {
        StartCoroutine(InitSubRoomSelection((GameType)type));
    }




    /// <summary>
    /// The yields spread the work over several frames.
    /// </summary>
    IEnumerator InitSubRoomSelection(GameType mGameType)
    {
        currentGameType = mGameType;

        // Tournament mode keeps only online table rooms and friends mode only private ones; other
        // modes keep every room of the type.
        if (GlobalGameManager.instance.GetGameMode() == GameMode.ONLINE_TOURNAMENT)
        {
            currentRooms = downloadedRoomDetails.Where(r => r.IsOnlineTableRoom() && r.gameTypeEnum == mGameType).OrderBy(r => r.entryFee).ThenBy(r => r.players).ToList();

        }else if(GlobalGameManager.instance.GetGameMode() == GameMode.PLAY_WITH_FRIENDS)
        {
            currentRooms = downloadedRoomDetails.Where(r => r.IsPrivateTableRoom() && r.gameTypeEnum == mGameType).OrderBy(r => r.entryFee).ThenBy(r => r.players).ToList();
        }
        else
        {
            currentRooms = downloadedRoomDetails.Where(r => r.gameTypeEnum == mGameType).OrderBy(r => r.entryFee).ThenBy(r => r.players).ToList();
        }

        yield return null;

        ShowSliderWindow(currentRooms.Count > 0);

        availablePlayersCount = GetListOfAvailablePlayersCount(currentRooms);

        availableSubGameTypes = GetListOfAvailableSubGameTypes(currentRooms);

        yield return null;

        InitiatePlayersSelection();

        InitiateSubRoomTypeSelection(mGameType);

        yield return null;

        // Index 0 is used for both players and sub-room; the sub-room index may still point into an
        // earlier type's longer list, so it starts at 0 too. With no rooms (offline mode, or before
        // the server reply) there is nothing to select, no entry fee and no room, and Play is off.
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

        CheckForTabs();
        InitiateSliderValues();
    }

    /// <summary>
    /// A tab is hidden only when there is exactly one choice; with none, it stays visible.
    /// </summary>
    public void CheckForTabs()
    {
        playersTab.SetActive(availablePlayersCount.Count != 1);

        sliderTab.SetActive(availableEntryAmounts.Count != 1);
    }

    /// <summary>
    /// E.g. player counts [4, 2, 4, 6] give [2, 4, 6]; the players button at position i shows the
    /// i-th entry.
    /// </summary>
    public static List<int> GetListOfAvailablePlayersCount(List<RoomData> rooms)
    {
        List<int> playersCount = new List<int>();
        for (int i = 0; i < rooms.Count; i++)
        {
            if (!playersCount.Contains(rooms[i].players))
            {
                playersCount.Add(rooms[i].players);
            }
        }

        return playersCount.OrderBy(o => o).ToList();
    }

    private void InitiateSubRoomTypeSelection(GameType mGameType)
    {
        // BEST_OF rooms are matched by type alone, so their sub-type row is hidden.
        subTypeContainer.parent.gameObject.SetActive(mGameType != GameType.BEST_OF);

        subTypeContainer.EmptyContainer();

        if (availableSubGameTypes == null)
            return;

        for (int i = 0; i < availableSubGameTypes.Count; i++)
        {
            // Copying i gives each listener its own index instead of the loop's final value.
            int index = i;
            SubGameTypeAddTable subGameType = availableSubGameTypes[i];
            Button mBtn = Instantiate(buttonPrefab,subTypeContainer).GetComponent<Button>();
            mBtn.GetComponentInChildren<Text>(true).text = subGameType.GetDisplayeName(); // the row may be hidden (points)
            mBtn.onClick.AddListener(() =>
            {
                OnSelectSubRoom(index);
            });
        }
    }

    /// <summary>
    /// Disabling the chosen button marks the selection; buttons are created in list order, so child
    /// i is sub-type i.
    /// </summary>
    private void OnSelectSubRoom(int index)
    {
        for (int i = 0; i < subTypeContainer.childCount; i++)
        {
            subTypeContainer.GetChild(i).GetComponent<Button>().interactable = index != i;
        }

        currentSubRoomIndex = index;



        availableEntryAmounts = GetListOfAvailableEntryAmounts(currentRooms, availablePlayersCount[currentPlayersIndex] , availableSubGameTypes[currentSubRoomIndex]);

        InitiateSliderValues();





        SetPlayButtonInteractable();
    }

    private void OnSelectPlayers(int index)
    {
        for (int i = 0; i < playersContainer.childCount; i++)
        {
            playersContainer.GetChild(i).GetComponent<Button>().interactable = index != i;
        }

        currentPlayersIndex = index;

        // availableSubGameTypes is never null after the coroutine sets it, so this indexes by
        // currentSubRoomIndex, which the coroutine resets to 0 before the first call.
        SubGameTypeAddTable selectedSubGameType = ((availableSubGameTypes != null) ? availableSubGameTypes[currentSubRoomIndex]:null);

        availableEntryAmounts = GetListOfAvailableEntryAmounts(currentRooms, availablePlayersCount[currentPlayersIndex], selectedSubGameType);

        InitiateSliderValues();

        SetPlayButtonInteractable();
    }

    private void SetPlayButtonInteractable()
    {

        // The fee index comes from the slider and must be in range for the current fee list;
        // InitiateSliderValues resets it to 0 before this runs. No fee means no room.
        currentRoom = availableEntryAmounts.Count == 0 ? null : GetRoomFromList(currentRooms, availablePlayersCount[currentPlayersIndex], availableEntryAmounts[currentEntryFeeIndex], availableSubGameTypes[currentSubRoomIndex]);
        playButton.interactable = currentRoom != null;
    }

    /// <summary>
    /// Returns the first room with that player count, fee and sub-type, or null. E.g. if 2 players
    /// with a fee of 50 exist only under Pool 101, choosing Pool 201 yields null and Play stays
    /// off.
    /// </summary>
    public static RoomData GetRoomFromList(List<RoomData> rooms, int playersCount,float entryFee,SubGameTypeAddTable subGameType)
    {
        for (int i = 0; i < rooms.Count; i++)
        {
            RoomData data = rooms[i];

            if (data.players == playersCount && data.entryFee == entryFee)
            {
                Debug.LogWarning(subGameType.IsSameRoom(data, true));
            }

            if (data.players == playersCount && data.entryFee == entryFee && subGameType.IsSameRoom(data))
            {
                return data;
            }
        }

        return null;
    }

    private void InitiateSliderValues()
    {
        // An empty list (no room for this player count and sub-type) leaves the slider as it was.
        if (availableEntryAmounts == null || availableEntryAmounts.Count == 0)
            return;

        valueSlider.minValue = 0;
        // Slider steps over list indices 0..Count-1, not fee amounts; e.g. fees [10, 50, 100] give
        // a range 0..2 with labels 10 and 100.
        valueSlider.maxValue = availableEntryAmounts.Count - 1;


        minValue.text = "" + availableEntryAmounts[0];
        maxValue.text = "" + availableEntryAmounts[availableEntryAmounts.Count - 1];


        // Called directly because setting a slider to the value it already holds raises no event,
        // so the index, label and room would not refresh.
        OnSliderValueChanged(0);
    }

    private void OnSliderValueChanged(float index)
    {
        // Fractional slider values are cut to a whole index, and the handle is moved to match it.
        valueSlider.value = (int)index;
        currentEntryFeeIndex = (int)index;

        Debug.LogError(availableEntryAmounts[currentEntryFeeIndex]);


        entryText.text = availableEntryAmounts[currentEntryFeeIndex] + "";
        SetPlayButtonInteractable();
    }

    private void InitiatePlayersSelection()
    {
        playersContainer.EmptyContainer();

        if (availablePlayersCount == null)
            return;

        for (int i = 0; i < availablePlayersCount.Count; i++)
        {
            int index = i;

            int playerCount = availablePlayersCount[i];

            Button mBtn = Instantiate(buttonPrefab, playersContainer).GetComponent<Button>();
            mBtn.GetComponentInChildren<Text>().text = "" + playerCount;
            mBtn.onClick.AddListener(() =>
            {
                OnSelectPlayers(index);
            });
        }
    }

    /// <summary>
    /// Assumes rooms is already filtered to one game type. Only players and, for sub-types other
    /// than BEST_OF, gameOrPoint are compared. E.g. rooms (2, Pool 101, 50), (2, Pool 101, 10) and
    /// (2, Pool 201, 100) with players 2 and Pool 101 give [10, 50].
    /// </summary>
    public static List<float> GetListOfAvailableEntryAmounts(List<RoomData> rooms, int players, SubGameTypeAddTable subGameType = null)
    {
        List<float> entryFees = new List<float>();
        for (int i = 0; i < rooms.Count; i++)
        {

            if (subGameType != null && subGameType.type != GameType.BEST_OF)
            {   if(rooms[i].players == players && rooms[i].gameOrPoint == subGameType.gameOrPoint)
                {
                    if (!entryFees.Contains(rooms[i].entryFee))
                    {
                        entryFees.Add(rooms[i].entryFee);
                    }
                }   
            }
            else
            {
                if (rooms[i].players == players)
                {
                    if (!entryFees.Contains(rooms[i].entryFee))
                    {
                        entryFees.Add(rooms[i].entryFee);
                    }
                }
            }
        }


        return entryFees.OrderBy(o => o).ToList();
    }

    /// <summary>
    /// Keeps the first room of each BEST_OF type and of each other type and gameOrPoint pair, in
    /// order of first appearance, which for currentRooms is ascending fee.
    /// </summary>
    public static List<SubGameTypeAddTable> GetListOfAvailableSubGameTypes(List<RoomData> rooms)
    {
        List<SubGameTypeAddTable> subGameTypes = new List<SubGameTypeAddTable>();
        for (int i = 0; i < rooms.Count; i++)
        {
            if (rooms[i].gameTypeEnum == GameType.BEST_OF)
            {
                if(!subGameTypes.Any(r => r.type == rooms[i].gameTypeEnum))
                {
                    subGameTypes.Add(new SubGameTypeAddTable(rooms[i]));
                }
            }
            else
            {
                if(!subGameTypes.Any(r => r.type == rooms[i].gameTypeEnum && r.gameOrPoint == rooms[i].gameOrPoint))
                {
                    subGameTypes.Add(new SubGameTypeAddTable(rooms[i]));
                }
            }
        }

        return subGameTypes;
    }

    public void ShowSliderWindow(bool isShow)
    {
        sliderWindow.SetActive(isShow);
    }

    /// <summary>
    /// Every distinct fee in rooms, in ascending order, whatever the player count or sub-type.
    /// </summary>
    public static List<float> GetListOfAvailableEntryAmounts(List<RoomData> rooms)
    {
        List<float> entryFees = new List<float>();
        for (int i = 0; i < rooms.Count; i++)
        {
            if (!entryFees.Contains(rooms[i].entryFee))
            {
                entryFees.Add(rooms[i].entryFee);
            }
        }


        return entryFees.OrderBy(o => o).ToList();
    }

}
