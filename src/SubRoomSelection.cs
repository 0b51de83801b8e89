/*
 * Drives a panel for choosing a rummy room from a list of RoomData. Init takes the game type and
 * the candidate rooms, sets the labels, panels and heading for that type, then makes rooms[0] the
 * current room. The pool, deal and player-count selectors search selectedRooms for a matching
 * room. SetCurrentRoom makes a room current: it recolours the player buttons, resets the slider
 * and shows the matching mid-value group. SelectPlayers instead moves its match to the front and
 * reruns Init. OnClickOnPlay hands currentRoom to MainMenuController.StartGame, and RoomDetails is
 * a separate plain data holder.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SubRoomSelection : MonoBehaviour
{
    private GameType selectedType;
    public Text headingText;
    public Image headingImage;
    public Sprite[] headingSprites;
    public GameObject poolRummySelection;
    public GameObject dealRummySelection;
    public GameObject pointFee;
    public Transform[] playersTransform;
    public Transform[] dealTypes;
    public Transform[] poolTypes;

    public Transform midValues;

    [SerializeField]
    private Button playButton;
    [SerializeField]
    private List<RoomData> selectedRooms;
    [SerializeField]
    private RoomData currentRoom;

    public Text entryText;
    public Text entryLabel;
    public Text minValue;
    public Text maxValue;
    public Slider valueSlider;

    /// <summary>
    /// Matched against RoomData.roomTitle; indexes 0 and 1 line up with the two deal-type buttons
    /// in dealTypes.
    /// </summary>
    string[] dealRooms = { "Bo2", "Bo3" };
    string[] poolRooms = { "101", "201" };
    string[] twoPlayerValues;

    [SerializeField]
    private GameObject loadingScreen;

    void Start()
    {
        valueSlider.onValueChanged.AddListener(OnSliderValueChanged);
    }

    /// <summary>
    /// Needs a non-empty rooms list, since rooms[0] is read with no check, and (int)type must be a
    /// valid index into headingSprites. The optional UI references are null-checked, but pointFee
    /// and playersTransform must be assigned.
    /// </summary>
    public void Init(GameType type, List<RoomData> rooms)
    {
        Debug.Log("enter in init = " + rooms.Count);
        selectedType = type;
        selectedRooms = rooms;

        if (type == GameType.POOL)
        {
            entryLabel.text = "Point value:";
        }
        else
        {
            entryLabel.text = "Entry Fee:";
        }

        if (poolRummySelection != null)
        {
            poolRummySelection.SetActive(type == GameType.POOL);
        }
        if (dealRummySelection != null)
        {
            dealRummySelection.SetActive(type == GameType.DEAL);
        }

        if (headingText != null)
        {
            switch (type)
            {
                case GameType.POOL:
                    headingText.text = "Pool Rummy";
                    break;
                case GameType.POINT:
                    headingText.text = "Point Rummy";
                    break;
                default:
                    headingText.text = "Deal Rummy";
                    break;
            }
        }

        if (type != GameType.POINT)
        {
            pointFee.SetActive(false);
        }
        else
        {
            pointFee.SetActive(true);
        }

        if (headingImage != null)
        {
            headingImage.sprite = headingSprites[(int)type];
        }

        Debug.Log("playerCount at 0 = " + rooms[0].players);
        // Passing isInit true also selects rooms[0]'s own pool or deal sub-type (101 or 201, Bo2
        // or Bo3), so a player-count switch through SelectPlayers keeps it.
        SetCurrentRoom(rooms[0], true);

        // Outside offline mode, deal rummy hides the second player button, the one SelectPlayers
        // maps to six players.
        if (GlobalGameManager.instance.GetGameMode() != GameMode.OFFLINE)
        {
            playersTransform[1].gameObject.SetActive(type != GameType.DEAL);
        }
    }

    /// <summary>
    /// Every selector uses the same button convention: the selected button gets an opaque white
    /// image and black text, the other a transparent image and white text. A room with exactly 2
    /// players highlights the first player button, and any other count highlights the second.
    /// </summary>
    private void SetCurrentRoom(RoomData data, bool isInit = false)
    {
        currentRoom = data;

        if (currentRoom.players == 2)
        {
            playersTransform[0].GetComponent<Image>().color = new Color(1f, 1f, 1f);
            playersTransform[0].Find("Text").GetComponent<Text>().color = Color.black;
            playersTransform[1].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            playersTransform[1].Find("Text").GetComponent<Text>().color = Color.white;
        }
        else
        {
            playersTransform[1].GetComponent<Image>().color = new Color(1f, 1f, 1f);
            playersTransform[1].Find("Text").GetComponent<Text>().color = Color.black;
            playersTransform[0].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            playersTransform[0].Find("Text").GetComponent<Text>().color = Color.white;
        }

        InitSlider();
        ShowMidValues(currentRoom.roomTitle);

        // Only Init passes isInit. SelectPoolType and SelectDealType call SetCurrentRoom without
        // it, so the two methods do not loop back into each other.
        if (isInit)
        {
            if (data.gameTypeEnum == GameType.POOL)
            {
                // gameOrPoint 201 selects the second pool button; any other value, such as 101,
                // selects the first.
                SelectPoolType(data.gameOrPoint == 201 ? 1 : 0);
            }
            else if (data.gameTypeEnum == GameType.DEAL)
            {
                SelectDealType(data.roomTitle == dealRooms[1] ? 1 : 0);
            }
        }
    }

    /// <summary>
    /// Enables only the child of midValues whose name equals the room title, for example a child
    /// named "Bo2" for a Bo2 room; if no name matches, every child is hidden.
    /// </summary>
    private void ShowMidValues(string roomType)
    {
        for (int i = 0; i < midValues.childCount; i++)
        {
            Transform child = midValues.GetChild(i);
            child.gameObject.SetActive(child.name == roomType);
        }
    }

    /// <summary>
    /// type 0 searches for 101 and any other value for 201. The first room with that gameOrPoint
    /// and the same player count as the current room becomes current. The buttons are recoloured
    /// only when such a room is found; otherwise currentRoom and the buttons stay as they were.
    /// </summary>
    public void SelectPoolType(int type)
    {
        int poolPoints = 101;
        if(type == 0)
        {
            poolPoints = 101;
        }
        else
        {
            poolPoints = 201;
        }

        Debug.LogError($"Searching for {poolPoints}");
        bool isFound = false;
        for (int i = 0; i < selectedRooms.Count; i++)
        {
            if (selectedRooms[i].gameOrPoint == poolPoints && selectedRooms[i].players == currentRoom.players)
            {
                SetCurrentRoom(selectedRooms[i]);
                isFound = true;
                break;
            }
        }

        if(isFound)
        {
            if (type == 0)
            {
                poolTypes[0].GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                poolTypes[0].Find("Text").GetComponent<Text>().color = Color.black;
                poolTypes[1].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
                poolTypes[1].Find("Text").GetComponent<Text>().color = Color.white;
            }
            else
            {
                poolTypes[1].GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                poolTypes[1].Find("Text").GetComponent<Text>().color = Color.black;
                poolTypes[0].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
                poolTypes[0].Find("Text").GetComponent<Text>().color = Color.white;
            }
        }
        else
        {
            Debug.LogError("Match not found");
        }
    }

    /// <summary>
    /// type must be 0 or 1 to index dealRooms. The first room whose title matches becomes current
    /// whatever its player count, and the deal buttons are recoloured even when no room matches.
    /// </summary>
    public void SelectDealType(int type)
    {
        for (int i = 0; i < selectedRooms.Count; i++)
        {
            if (selectedRooms[i].roomTitle == dealRooms[type])
            {
                SetCurrentRoom(selectedRooms[i]);
                break;
            }
        }

        for (int i = 0; i < dealTypes.Length; i++)
        {
            dealTypes[i].GetComponent<Image>().color = (i == type) ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0f);
            dealTypes[i].Find("Text").GetComponent<Text>().color = (i == type) ? Color.black : Color.white;
        }
    }

    /// <summary>
    /// playerIndex 0 means 2 players and any other value means 6. For pool rooms the match must
    /// also keep the current gameOrPoint, so the 101 or 201 choice survives the switch.
    /// </summary>
    public void SelectPlayers(int playerIndex)
    {
        int playerCount;
        if (playerIndex == 0)
        {
            playerCount = 2;
        }
        else
        {
            playerCount = 6;
        }

        for (int i = 0; i < selectedRooms.Count; i++)
        {
            if (selectedRooms[i].players == playerCount)
            {
                if (this.currentRoom.gameTypeEnum != GameType.POOL || selectedRooms[i].gameOrPoint == this.currentRoom.gameOrPoint)
                {
                    // Rebuilds the list with the match first and the rest in their old order, so
                    // Init, which starts from rooms[0], picks it. Example: [A(2), B(6), C(2)] with
                    // playerIndex 1 becomes [B, A, C].
                    List<RoomData> reorderedRooms = new List<RoomData>();
                    reorderedRooms.Add(selectedRooms[i]);
                    selectedRooms.RemoveAt(i);
                    for (int j = 0; j < selectedRooms.Count; j++)
                    {
                        reorderedRooms.Add(selectedRooms[j]);
                    }

                    if (playerIndex == 0)
                    {
                        playersTransform[0].GetComponent<Image>().color = new Color(1f, 1f, 1f);
                        playersTransform[0].Find("Text").GetComponent<Text>().color = Color.black;
                        playersTransform[1].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
                        playersTransform[1].Find("Text").GetComponent<Text>().color = Color.white;
                    }
                    else
                    {
                        playersTransform[1].GetComponent<Image>().color = new Color(1f, 1f, 1f);
                        playersTransform[1].Find("Text").GetComponent<Text>().color = Color.black;
                        playersTransform[0].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
                        playersTransform[0].Find("Text").GetComponent<Text>().color = Color.white;
                    }

                    Init(selectedType, reorderedRooms);
                    return;
                }
            }
        }

        // No room has that player count, so only the buttons and the slider change, and
        // currentRoom keeps its old player count.
        if (playerIndex == 0)
        {
            playersTransform[0].GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            playersTransform[0].Find("Text").GetComponent<Text>().color = Color.black;
            playersTransform[1].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            playersTransform[1].Find("Text").GetComponent<Text>().color = Color.white;
        }
        else
        {
            playersTransform[1].GetComponent<Image>().color = new Color(1f, 1f, 1f);
            playersTransform[1].Find("Text").GetComponent<Text>().color = Color.black;
            playersTransform[0].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            playersTransform[0].Find("Text").GetComponent<Text>().color = Color.white;
        }

        InitSlider();
    }

    /// <summary>
    /// Keeps the slider on whole numbers by truncating; for example 3.7 becomes 3.
    /// </summary>
    public void OnSliderValueChanged(float value)
    {
        valueSlider.value = (int)value;
    }

    /// <summary>
    /// Sets the slider range from 0 to GetMaxSliderValue and moves the slider to 0 through the
    /// rounding listener.
    /// </summary>
    void InitSlider()
    {
        int numberOfPlayers = 2;
        int maxSliderValue = GetMaxSliderValue(numberOfPlayers);

        valueSlider.minValue = 0;
        valueSlider.maxValue = maxSliderValue;

        OnSliderValueChanged(0f);
    }

    int GetMaxSliderValue(int numberOfPlayers)
    {
        return 0;
    }

    /// <summary>
    /// Steps the slider by one. The exact equality checks against minValue and maxValue work
    /// because OnSliderValueChanged keeps the value whole and InitSlider sets whole bounds.
    /// </summary>
    public void OnClickOnPlus(bool isPlus)
    {
        float value = valueSlider.value;
        if (isPlus)
        {
            if (value == valueSlider.maxValue)
            {
                return;
            }
            value += 1;
        }
        else
        {
            if (value == valueSlider.minValue)
            {
                return;
            }
            value -= 1;
        }
        valueSlider.value = value;
    }

    /// <summary>
    /// Stops without starting a game when ActiveTablesManager refuses another table. In any mode
    /// other than offline, this panel is stored as MainMenuController.currentRoomSelection and its
    /// loading screen is shown before StartGame is called.
    /// </summary>
    public void OnClickOnPlay()
    {
        SoundManager.instance.PlayClickSound();

        if (!ActiveTablesManager.Instance.CanAddMoreTable())
        {
            Debug.LogError("Cannot add more tables.");
            return;
        }

        if (currentRoom.gameMode != GameMode.OFFLINE)
        {
            MainMenuController.instance.currentRoomSelection = this;
            HideLoadingScreen(false);
        }

        // GetComponentInParent searches this object and its parents and returns null if none has a
        // GamePlayManager; the result is passed on as it is.
        GamePlayManager gamePlayManager = GetComponentInParent<GamePlayManager>();


        MainMenuController.instance.StartGame(currentRoom, gamePlayManager);
    }

    /// <summary>
    /// true hides the loading screen and false shows it; with no screen assigned the call does
    /// nothing.
    /// </summary>
    public void HideLoadingScreen(bool isHide)
    {
        if (loadingScreen == null)
        {
            return;
        }
        loadingScreen.SetActive(!isHide);
    }
}

/// <summary>
/// Plain data holder with no behaviour of its own. Most counts and amounts are stored as strings,
/// while gameOrPoint, currentRound and sortingOrder are ints.
/// </summary>
public class RoomDetails
{
    public string roomId;
    public string roomIdToShow;
    public string title;
    public string subtitle;
    public string playersCount;
    public string values;
    public string valueType;
    public int gameOrPoint;
    public bool isDropAvailable;
    public bool isRoomJoiner;
    public string requireAmountForEntry;
    public string maxPointLimit;
    public GameMode gameMode;
    public GameType gameType;
    public string firstDrop;
    public string middleDrop;
    public string commission;
    public int currentRound;
    public int sortingOrder;
    public string[] totalRoomValues;
    public string[] totalPlayers;
}
