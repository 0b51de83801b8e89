/*
 * Runs the in-game table UI for a card game: it sets up the camera, table and background art,
 * stacks popup screens on fixed layer parents, turns button clicks into game actions, and shows
 * table, coin and multi-table info. A screen is shown by picking its layer from its type and
 * closing any other screen on that layer. If other screens were still there, the request is
 * retried after a short delay; if the layer is empty, the prefab is spawned. Message popups get
 * their text and callbacks through an object array whose layout must match what SpawnScreen reads.
 * After each spawn, card dragging is turned on or off depending on which layers hold screens.
 * Events from the active-tables list and user records refresh the small-table thumbnails and the
 * coin text until the object is destroyed.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



/// <summary>
/// Each value is cast to int and used as an index into screenLayers, so the order of that inspector
/// array must follow these values.
/// </summary>
public enum UIScreenLayers
{
    LAYER_1 = 0, // these all are fixed positions please don't change this layers 
    LAYER_2 = 1,
    LAYER_3 = 2,
    LAYER_4 = 3,
    LAYER_5 = 4,
    LAYER_6 = 5,
    LAYER_7 = 6,
    LAYER_8 = 7
}


/// <summary>
/// Holds the UI state for one table scene: the cached socket message text, the button lock, auto
/// sort, the wait-for-turn guard and the last active-table list.
/// </summary>
public class InGameUiManager : MonoBehaviour
{

    [SerializeField]
    private GamePlayManager _GamePlayManager;

    public Canvas canvas;
    public Text calculatedtPointsText;

    public Text tableMessage;
    public Text tableId;
    public Text tableEntryAmountText;
    public Text winAmountText;
    public Text availableCoinsText;

    /// <summary>
    /// Parent transforms for the popup layers, indexed by (int)UIScreenLayers; the children of a
    /// parent are the screens open on that layer.
    /// </summary>
    public Transform[] screenLayers;

    /// <summary>
    /// Screen prefabs indexed by (int)InGameScreens; a null slot or a too-short array only logs an
    /// error when that screen is requested.
    /// </summary>
    public GameObject[] screens;
    public GameObject dropButton;
    public GameObject sortButton;
    public GameObject openDeckButton;
    public GameObject winningAmountText;
    public GameObject waitForTurnPrefab;
    public GameObject autoSortIcon;



    public Button[] leaveButtons;
    public Transform openDeckButtonTarget;
    public Transform waitForTurnMessageLayer;
    public Image coinsOnTableMessage;

    public Sprite playerCardDropIcon, playerNormalCardIcon;
    public Sprite rupeeIcon, chipsIcon;

    public SpriteRenderer tableImage;
    public SpriteRenderer background;
    public Sprite[] ambienceSprites;


    /// <summary>
    /// Cached when a SocketMessage screen is spawned, so later socket messages update the same text
    /// rather than spawning again.
    /// </summary>
    private Text socketMessageText;
    /// <summary>
    /// Set through ToggleButtonLock; while true, the Leave_Room, Discard, Group and Finish events
    /// return early.
    /// </summary>
    private bool isButtonLock;
    private bool isAutoSortingActive;
    /// <summary>
    /// Guards the wait-for-turn popup so only one instance animates at a time.
    /// </summary>
    private bool isWaitForTurnRoutineRunning;




    #region Multi-table Fields

    [Header("For Multi-table...")]
    [SerializeField] private Transform smallTableContainer;

    [Header("For Multi-table...")]
    [SerializeField] private Transform smallTableContainer_Secondary;
    [SerializeField] private GameObject smallTablePrefab;
    [SerializeField] private GameObject multiTableUI;
    /// <summary>
    /// Last active-table list, sorted by socketTableID; it is kept so a secondary container set
    /// later can be filled without waiting for the next event.
    /// </summary>
    private List<GamePlayManager.SerializableData> currentActiveTables = new List<GamePlayManager.SerializableData>();



    #endregion




    private void Awake()
    {
        // Raises the camera size to at least 5.3 and leaves larger values unchanged;
        // AdjustTablePos and AdjustBackground in Start read this size.
        Camera.main.orthographicSize = Camera.main.orthographicSize < 5.3f ? 5.3f : Camera.main.orthographicSize;
        if (canvas != null)
        {
            canvas.worldCamera = Camera.main;

            // Camera render mode is needed so the canvas draws through the main camera set just
            // above.
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
        }
        else
            Debug.LogError("Null Reference Exception found canvas is null in InGameUiMAnager.Awake");

    }

    private void Start()
    {
        // Hides the drop button and shows the waiting texts before any game data arrives.
        ToggleDropButton(false);
        ShowTableId("", isShowInitialMessage: true); // to set the initial message
        ShowTableMessage("Connecting...");

        // These subscriptions are removed in OnDestroy; without that, the static events would keep
        // calling into a destroyed manager.
        ActiveTablesManager.ActiveTablesUpdate_Event += ActiveTablesUpdated;

        GlobalGameManager.UserRecordsUpdated_Event += UpdateAvailableCoinsText;

        UpdatePointsText("", false, false);

        // Destroy is deferred until the end of the frame, so childCount and the indexes stay valid
        // while this loop clears every LAYER_2 screen.
        for (int i = 0; i < screenLayers[(int)UIScreenLayers.LAYER_2].childCount; i++)
        {
            Destroy(screenLayers[(int)UIScreenLayers.LAYER_2].GetChild(i).gameObject);
        }

        AdjustTablePos();
        AdjustBackground();


        // The open deck button is placed at its target and hidden; ToggleOpenDeck repeats this
        // placement each time it is shown.
        openDeckButton.transform.position = openDeckButtonTarget.position;
        openDeckButton.SetActive(false);

        // The friends screen opens only on a fresh join in friends mode, not when reconnecting.
        if (!_GamePlayManager.IsReconnecting() && GlobalGameManager.instance.GetGameMode() == GameMode.PLAY_WITH_FRIENDS)
        {
            ToggleScreen(InGameScreens.PLAY_WITH_FRIENDS, true);
        }

        coinsOnTableMessage.sprite = GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE ? chipsIcon : rupeeIcon;
        // The winning amount label is shown for every game type except POINT.
        winningAmountText.SetActive(_GamePlayManager.RoomData.gameTypeEnum != GameType.POINT);
        UpdateAvailableCoinsText();
    }

    private void OnDestroy()
    {
        ActiveTablesManager.ActiveTablesUpdate_Event -= ActiveTablesUpdated;

        GlobalGameManager.UserRecordsUpdated_Event -= UpdateAvailableCoinsText;
    }

    /// <summary>
    /// Flips auto sort and its icon. Turning it on also sorts the local player's cards right away,
    /// if that player exists.
    /// </summary>
    public void ToggleAutoSorting()
    {
        isAutoSortingActive = !isAutoSortingActive;
        autoSortIcon.SetActive(isAutoSortingActive);


        if (isAutoSortingActive && _GamePlayManager.InGameManager.GetMyPlayerObject() != null)
        {
            _GamePlayManager.InGameManager.GetMyPlayerObject().SortCards();
        }
    }

    /// <summary>
    /// Shows or hides the icon's parent, which is the whole auto sort button, not just the tick
    /// icon.
    /// </summary>
    public void ToggleAutoSortButton(bool isShow)
    {
        autoSortIcon.transform.parent.gameObject.SetActive(isShow);
    }

    public bool IsAutoSortingOn()
    {
        return isAutoSortingActive;
    }

    public void ToggleLeaveButtons(bool isShow)
    {
        if (leaveButtons != null)
        {
            for (int i = 0; i < leaveButtons.Length; i++)
            {
                if (leaveButtons[i] != null)
                {
                    if (isShow)
                    {
                        leaveButtons[i].GetComponent<Image>().ApplyColor(Color.white);// If colors need to be adjusted

                    }
                    else
                    {
                        leaveButtons[i].GetComponent<Image>().ApplyColor(Color.white);

                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks the saved ambience sprite, index 0 by default, and stretches it to cover the camera
    /// view, with a 0.03 margin on each axis. For example, size 5.3 gives a height of 10.6; on a
    /// 1920x1080 screen the width is 10.6 / 1080 * 1920 ≈ 18.84, so a sprite 19.2 units wide gets
    /// scaleX ≈ 0.98 + 0.03 = 1.01.
    /// </summary>
    public void AdjustBackground()
    {
        // The saved index must be within ambienceSprites, or this throws.
        background.sprite = ambienceSprites[PlayerPrefsData.GetInt(PrefsKey.SelectedAmbienceIndex, 0)];
        float spriteWidth = background.sprite.bounds.size.x; // get the size of the background sprite
        float spriteHeight = background.sprite.bounds.size.y;

        double cameraHeight = Camera.main.orthographicSize * 2; // calculate the height of the camera
        float scaleX = (float)((cameraHeight / Screen.height * Screen.width) / spriteWidth) + 0.03f; // scale the sprite to fill the camera width
        float scaleY = (float)(cameraHeight / spriteHeight) + 0.03f; // scale the sprite to fill the camera height

        background.transform.localScale = new Vector3(scaleX, scaleY, 1f); // set the scale of the sprite
    }

    /// <summary>
    /// To set position of table as per camera width..
    /// </summary>
    private void AdjustTablePos()
    {
        // The offset is the gap between the initial and the current camera size times 0.16969. A
        // camera larger than the initial size gives a negative value and moves the table down.
        // Translate adds to the current position, so each call shifts the table again; Start calls
        // it once.
        float heightToAdjust = (GlobalGameManager.INITITAL_CAM_SIZE - Camera.main.orthographicSize) * 0.169690f;
        tableImage.transform.Translate(0, heightToAdjust, 0);
    }

    /// <summary>
    /// Leaves the table: hides player UI, optionally tells the server, clears the table id and game
    /// data, then unloads this scene back to the previous one.
    /// </summary>
    IEnumerator WaitAndLeaveTable(bool isSendLeaveTableRequest)
    {
        _GamePlayManager.InGameManager.HidePlayerUI();
        // Offline games never send a leave request; online games wait 2 seconds after sending it
        // before going on.
        if (isSendLeaveTableRequest && _GamePlayManager.RoomData.gameMode != GameMode.OFFLINE)
        {
            _GamePlayManager.SocketController.LeaveTable();
            yield return new WaitForSeconds(2.0f);
        }

        yield return new WaitForEndOfFrame();
        // The id is read before SetTableId clears it, so the scene unload below can still name the
        // table that was left.
        string oldTableId = _GamePlayManager.SocketController.GetTableId();

        if (isSendLeaveTableRequest)
        {

            _GamePlayManager.SocketController.SetTableId("", 0);

        }


        _GamePlayManager.InGameManager.FlushGameData();

        if (_GamePlayManager.RoomData.gameMode != GameMode.OFFLINE)
        {
            // Falls back to the manager's TableID when the socket had no table id, for example
            // when no leave request was sent and none was set.
            GlobalGameManager.instance.LoadLastSceneByremovingCurrentScene(string.IsNullOrEmpty(oldTableId) ? _GamePlayManager.TableID : oldTableId);
        }
        else
        {
            GlobalGameManager.instance.LoadLastSceneByremovingCurrentScene(_GamePlayManager.TableID);
        }
    }

    /// <summary>
    /// Runs as a coroutine because leaving waits for the server request and a frame end before the
    /// scene changes.
    /// </summary>
    public void GoToMainMenu(bool isSendLeaveTableRequest)
    {
        StartCoroutine(WaitAndLeaveTable(isSendLeaveTableRequest));

    }



    /// <summary>
    /// Every event plays the click sound first, even when a locked button then makes the case
    /// return early.
    /// </summary>
    public void HandleUiEvents(InGameUiEvents eventType)
    {
        SoundManager.instance.PlayClickSound();
        switch (eventType)
        {
            case InGameUiEvents.Leave_Room:
                if (isButtonLock)
                {
                    Debug.LogError("Button is lock");
                    return;
                }
                Player playerObject = _GamePlayManager.InGameManager.GetMyPlayerObject();

                // In paid online POOL games where the local player's lastGamePoints is below
                // gameOrPoint, a two-button popup warns about the automatic drop; "Ok" loads the
                // main menu and "Back" does nothing.
                if (_GamePlayManager.RoomData.gameMode != GameMode.OFFLINE && !_GamePlayManager.RoomData.isFree && _GamePlayManager.RoomData.gameTypeEnum == GameType.POOL && playerObject != null && playerObject.lastGamePoints < _GamePlayManager.RoomData.gameOrPoint)
                {
                    ShowMessage("The game has already started. You will be automatically dropped if you don't come back.", () =>
                    {
                        GlobalGameManager.instance.LoadScene(GameScenes.MainMenu);

                    }, null, "Ok", "Back");
                }
                else
                {
                    // With two lambdas and one string, this resolves to the dual-button overload,
                    // with "Leave Table" as the head. Confirming logs the event, blocks this table
                    // id in ActiveTablesManager and leaves with a leave request.
                    ShowInGameMessage("Are you sure you want to quit this game?", () =>
                    {
                        FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Leave_Table);
                        ActiveTablesManager.AddToBlockedTables(_GamePlayManager.TableID);
                        GoToMainMenu(true);
                    }, () =>
                    { }, "Leave Table");
                }
                break;
            case InGameUiEvents.GoToLobby:
                // Minimizes the scenes instead of leaving, so the table stays active, and closes
                // the leave popup.
                GlobalGameManager.instance.MinimizeScenes(true);
                ToggleScreen(InGameScreens.LeavePopUp, false);
                FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Go_To_Lobby);

                break;

            case InGameUiEvents.Discard:
                if (isButtonLock)
                {
                    Debug.LogError("Buton is lock");
                    return;
                }
                // Closes the discard popup and locks the buttons until the pending unlock runs.
                DestroyOldScreen(InGameScreens.DiscardPopUp, true);

                Player player1 = _GamePlayManager.InGameManager.GetMyPlayerObject();
                if (player1 != null)
                {
                    Card selectedCard = player1.GetSelectedCard();
                    if (selectedCard != null)
                    {
                        // The card is unselected first; it is only reported as discarded when the
                        // player's action is PutCard, so clicks at other times just clear the
                        // selection.
                        selectedCard.UnSelectCard(false);
                        if (player1.GetPlayerAction() == PlayerAction.PutCard)
                        {
                            _GamePlayManager.InGameManager.OnPlayerActionCompleted(PlayerAction.PutCard, CardType.DiscardedCard, selectedCard);
                        }
                    }
                    else
                    {
                        Debug.LogError("Null Reference Exception Found card is null in InGameUiManager.HandleUiEvents event Type = Discard  totalSelectedCard = " + _GamePlayManager.InGameManager.GetMyPlayerObject().GetSelectedCardCount());
                    }
                }
                else
                {
                    Debug.LogError("Null Reference Exception Found myPlayerObject is null in InGameUiManager.HandleUiEvents event Type = Discard");
                }
                break;

            case InGameUiEvents.Group:
                if (isButtonLock)
                {
                    Debug.LogError("Buton is lock");
                    return;
                }
                DestroyOldScreen(InGameScreens.GroupPopUp, true);

                Player player = _GamePlayManager.InGameManager.GetMyPlayerObject();
                if (player != null)
                {
                    // Blocks the seventh group: with 6 groups or more, only a message is shown.
                    if (player.GetTotalGroupNumbers() >= 6)
                    {
                        ShowInGameMessage("Sorry, you cannot make more than 6 groups.", null);
                    }
                    else
                        player.MakeGroupOfSelectedCard();
                }
                else
                {
                    Debug.LogError("Null Reference Exception found myplayerobject is null in InGameUiManager.handleEvents event = Group");
                }

                break;

            case InGameUiEvents.Finish:
                if (isButtonLock)
                {
                    Debug.LogError("Buton is lock");
                    return;
                }

                Player player2 = _GamePlayManager.InGameManager.GetMyPlayerObject();
                if (player2 != null)
                {
                    Card selectedCard = player2.GetSelectedCard();
                    if (selectedCard != null)
                    {
                        // Same flow as Discard, but the card is reported as a FinishCard.
                        selectedCard.UnSelectCard(false);
                        if (player2.GetPlayerAction() == PlayerAction.PutCard)
                        {
                            _GamePlayManager.InGameManager.OnPlayerActionCompleted(PlayerAction.PutCard, CardType.FinishCard, selectedCard);
                        }
                    }
                    else
                    {
                        Debug.LogError("Null Reference Exception Found card is null in InGameUiManager.HandleUiEvents event Type = Discard");
                    }
                }
                else
                {
                    Debug.LogError("Null Reference Exception Found myPlayerObject is null in InGameUiManager.HandleUiEvents event Type = Discard");
                }
                break;

            case InGameUiEvents.Next:

                ToggleScreen(InGameScreens.OpenCardHistory, true);

                FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Open_Deck);

                break;

            case InGameUiEvents.Drop:
                // CanUseDropHere decides whether a drop is allowed here at all; if not, nothing is
                // shown.
                if (!_GamePlayManager.InGameManager.CanUseDropHere())
                {
            
                    return;
                }
                else if (_GamePlayManager.InGameManager.GetMyPlayerObject().GetMyTurnCount() > 1)
                {

                    ShowInGameMessage("Are you sure you want to drop? You will lose this game by " + _GamePlayManager.RoomData.middleDropPoint + " points", () =>
                    {
                        _GamePlayManager.InGameManager.OnDrop();
                    }, () => { }, "Drop");

                }
                else
                {
                    ShowInGameMessage("Are you sure you want to drop? You will lose this game by " + _GamePlayManager.RoomData.firstDropPoint + " points", () =>
                    {
                        _GamePlayManager.InGameManager.OnDrop();
                    }, () => { }, "Drop");
                }
                break;

            case InGameUiEvents.Sort:
                // Aligns the local player's cards and closes every LAYER_3 popup, such as the
                // discard and group popups.
                _GamePlayManager.InGameManager.GetMyPlayerObject().AlignCards();
                DestroyOldScreen(UIScreenLayers.LAYER_3);
                break;

            case InGameUiEvents.Settings:
                // Acts as a toggle; the analytics event is logged only when the settings screen is
                // closed.
                if (IsScreenActive(InGameScreens.Settings))
                {
                    ToggleScreen(InGameScreens.Settings, false);
                    FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Settings_Ingame);
                }
                else
                {
                    ToggleScreen(InGameScreens.Settings, true);
                }
                break;

            case InGameUiEvents.Chat:

                // Chat opens or closes only while the socket reports Game_Running; in any other
                // state the chat screen is forced closed.
                if (_GamePlayManager.SocketController != null && _GamePlayManager.SocketController.GetSocketState() == SocketState.Game_Running)
                {
                    ToggleScreen(InGameScreens.Chat, !IsScreenActive(InGameScreens.Chat));
                }
                else
                {
                    ToggleScreen(InGameScreens.Chat, false);
                }

                break;

            case InGameUiEvents.Info:

                ToggleScreen(InGameScreens.Info, !IsScreenActive(InGameScreens.Info));

                break;

            case InGameUiEvents.AddTable:

                // Opening is refused with a toast when the add-table screen is closed and no more
                // tables can be added. When it is already open, it can always be closed.
                if (!IsScreenActive(InGameScreens.AddTable) && !ActiveTablesManager.Instance.CanAddMoreTable())
                {
                    Debug.LogError("Cannot add more tables.");
                    NativeFunctionalityIntegration.SharedInstance.ShowToastMessage("Cannot add more than 3 tables.");
                }
                else
                {

                    ToggleScreen(InGameScreens.AddTable, !IsScreenActive(InGameScreens.AddTable));
                }

                break;

            default:

                Debug.LogError("Unhandlled Event found = " + eventType);
                break;
        }
    }

    /// <summary>
    /// Retry path used by ToggleScreen when other screens on the layer were still present. It waits
    /// 0.02 s for quick-launch screens and 0.2 s for others, then calls ToggleScreen again with the
    /// same arguments, which may wait again if those screens remain.
    /// </summary>
    IEnumerator WaitForAnimationToEnd(InGameScreens screenType, bool isShow, bool isLockButton, object[] messageOptions, Vector3 tableButtonPos)
    {
        if (CanQuickLauch(screenType))
            yield return new WaitForSeconds(0.02f);
        else
            yield return new WaitForSeconds(0.2f);

        ToggleScreen(screenType, isShow, isLockButton, messageOptions, tableButtonPos);

    }

    public void ShowSortButton(bool isShow)
    {
        sortButton.SetActive(isShow);
    }
    /// <summary>
    /// Single-button layout: [0] true, [1] message, [2] callback, [3] button text. SpawnScreen
    /// reads these indexes, so both places must change together.
    /// </summary>
    public void ShowMessage(string messageToShow, System.Action callBackMethod = null, string okButtonText = "OK")
    {
        Debug.LogError("messageToShow = " + messageToShow, _GamePlayManager.gameObject);
        object[] options = new object[] { new object(), new object(), new object(), new object() };
        options[0] = true;
        options[1] = messageToShow;
        options[2] = callBackMethod;
        options[3] = okButtonText;

        ToggleScreen(InGameScreens.MessageScreen, true, false, options);
    }

    /// <summary>
    /// Dual-button layout: [0] false, [1] message, [2] yes action, [3] no action, [4] yes text, [5]
    /// no text.
    /// </summary>
    public void ShowMessage(string messageToShow, System.Action onClickOnYes, System.Action onClickOnNo, string yesButtonText = "Yes", string noButtontext = "No")
    {
        object[] options = new object[] { new object(), new object(), new object(), new object(), new object(), new object() };
        options[0] = false;
        options[1] = messageToShow;
        options[2] = onClickOnYes;
        options[3] = onClickOnNo;
        options[4] = yesButtonText;
        options[5] = noButtontext;

        ToggleScreen(InGameScreens.MessageScreen, true, false, options);
    }

    /// <summary>
    /// Same layout as the single-button ShowMessage, plus the head text at [4], for the
    /// InGameMessage screen.
    /// </summary>
    public void ShowInGameMessage(string messageToShow, System.Action callBackMethod = null, string head = "Message", string okButtonText = "OK")
    {
        object[] options = new object[] { new object(), new object(), new object(), new object(), new object() };
        options[0] = true;
        options[1] = messageToShow;
        options[2] = callBackMethod;
        options[3] = okButtonText;
        options[4] = head;

        ToggleScreen(InGameScreens.InGameMessage, true, false, options);
    }

    /// <summary>
    /// Dual-button layout with the head text added at [6].
    /// </summary>
    public void ShowInGameMessage(string messageToShow, System.Action onClickOnYes, System.Action onClickOnNo, string head, string yesButtonText = "Yes", string noButtontext = "No")
    {
        object[] options = new object[] { new object(), new object(), new object(), new object(), new object(), new object(), new object() };
        options[0] = false;
        options[1] = messageToShow;
        options[2] = onClickOnYes;
        options[3] = onClickOnNo;
        options[4] = yesButtonText;
        options[5] = noButtontext;
        options[6] = head;

        ToggleScreen(InGameScreens.InGameMessage, true, false, options);
    }
    /// <summary>
    /// Opens or closes a screen on its layer. DestroyOldScreen returns 0 when this screen type is
    /// already on the layer, which ends the call; if isShow is false, that screen has already been
    /// toggled off. It returns 1 when other screens were present and closed, which defers the
    /// request through WaitForAnimationToEnd. It returns 2 when the layer was empty, which spawns
    /// the screen if isShow is true.
    /// </summary>
    public void ToggleScreen(InGameScreens screenType, bool isShow, bool isLockButton = false, object[] messageOptions = null, Vector3 tableButtonPos = new Vector3())
    {
        if (screenType == InGameScreens.PLAY_WITH_FRIENDS)
        {
            Debug.LogError("PLAY_WITH_FRIENDS = " + isShow);
        }
        // The lock is applied before any early return, so even a request that does nothing updates
        // the lock state.
        ToggleButtonLock(isLockButton);

        int screenTypeIntenger = (int)screenType;

        UIScreenLayers layer = GetScreenLayer(screenType);

        int checkOldScreen = DestroyOldScreen(layer, screenType, isShow);


        if (checkOldScreen == 0)
            return;

        else if (checkOldScreen == 1)
        {
            StartCoroutine(WaitForAnimationToEnd(screenType, isShow, isLockButton, messageOptions, tableButtonPos));
            return;
        }



        if (isShow)
        {
            if (screenTypeIntenger < screens.Length)
            {
                if (screens[screenTypeIntenger] != null)
                {
                    SpawnScreen(layer, screenType, messageOptions, tableButtonPos);
                }
                else
                {
                    Debug.LogError("Null Reference Exception Found screen is null = " + screenType);
                }
            }
            else
            {
                Debug.LogError("Index Out of range Exeption please assign screen " + screenType);
            }
        }

    }

    /// <summary>
    /// Instantiates the prefab under its layer parent and gives it the GamePlayManager. It then
    /// does the per-type setup: it caches the socket text, or fills the message popups from
    /// messageOptions. The drag state is rechecked at the end.
    /// </summary>
    private void SpawnScreen(UIScreenLayers uiLayer, InGameScreens screenName, object[] messageOptions, Vector3 tableButtonPos)
    {
        GameObject gm = Instantiate(screens[(int)screenName], screenLayers[(int)uiLayer]);
        gm.GetComponent<ScreenScript>().SetGamePlayManager(_GamePlayManager);
        switch (screenName)
        {
            case InGameScreens.SocketMessage:
                // Expects a child named "Text" with a Text component in the SocketMessage prefab.
                socketMessageText = gm.transform.Find("Text").gameObject.GetComponent<Text>();
                break;

            case InGameScreens.MessageScreen:
                if (messageOptions != null)
                {
                    // Only a length above 2 is checked. Shorter arrays log an error and leave the
                    // popup unfilled, while a wrong layout still fails at the casts.
                    if (messageOptions.Length > 2)
                    {
                        if ((bool)messageOptions[0])
                        {
                            gm.GetComponent<MessageScript>().ShowSingleButtonPopUp((string)messageOptions[1], (System.Action)messageOptions[2], (string)messageOptions[3]);
                        }
                        else
                        {
                            gm.GetComponent<MessageScript>().ShowDualButtonPopUp((string)messageOptions[1], (System.Action)messageOptions[2], (System.Action)messageOptions[3], (string)messageOptions[4], (string)messageOptions[5]);
                        }
                    }
                    else
                    {
                        Debug.LogError("Array index out of range exception found messageOptions array is not valid = " + messageOptions.Length);
                    }
                }
                else
                {
                    Debug.LogError("Null reference exception found messagOptions are null");
                }
                break;

            case InGameScreens.InGameMessage:

                if (messageOptions != null)
                {
                    if (messageOptions.Length > 2)
                    {
                        if ((bool)messageOptions[0])
                        {
                            gm.GetComponent<InGameMessageScript>().ShowSingleButtonPopUp((string)messageOptions[1], (System.Action)messageOptions[2], (string)messageOptions[3], (string)messageOptions[4]);
                        }
                        else
                        {
                            gm.GetComponent<InGameMessageScript>().ShowDualButtonPopUp((string)messageOptions[1], (System.Action)messageOptions[2], (System.Action)messageOptions[3], (string)messageOptions[4], (string)messageOptions[5], (string)messageOptions[6]);
                        }
                    }
                    else
                    {
                        Debug.LogError("Array index out of range exception found messageOptions array is not valid = " + messageOptions.Length);
                    }
                }
                else
                {
                    Debug.LogError("Null reference exception found messagOptions are null");
                }
                break;


        }
        CheckCardsOnUI();
    }

    /// <summary>
    /// Toggles off every screen of the given type on its layer, with both flags false, and then
    /// sets the button lock.
    /// </summary>
    public void DestroyOldScreen(InGameScreens screenName, bool isLockButton = false)
    {
        UIScreenLayers layer = GetScreenLayer(screenName);

        for (int i = 0; i < screenLayers[(int)layer].childCount; i++)
        {
            ScreenScript screenScript = screenLayers[(int)layer].GetChild(i).gameObject.GetComponent<ScreenScript>();
            if ((InGameScreens)screenScript.GetScreenType() == screenName)
            {
                screenScript.ToggleScreen(false, false);
            }
        }

        ToggleButtonLock(isLockButton);
    }

    /// <summary>
    /// Toggles off every screen on the given layer, of any type.
    /// </summary>
    public void DestroyOldScreen(UIScreenLayers uiLayer, bool isLockButton = false)
    {
        for (int i = 0; i < screenLayers[(int)uiLayer].childCount; i++)
        {
            screenLayers[(int)uiLayer].GetChild(i).gameObject.GetComponent<ScreenScript>().ToggleScreen(false, false);
        }

        ToggleButtonLock(isLockButton);
    }

    /// <summary>
    /// Destroy old screen of particular layer and return status that is the screen state same or not
    /// </summary>
    /// <param name="uiLayer"></param>
    /// <param name="screenName"></param>
    /// <returns> 1 for is same state and  0 for not same state and 2 for no screen </returns>
    public int DestroyOldScreen(UIScreenLayers uiLayer, InGameScreens screenName, bool isShow)
    {
        // Set when any screen of a different type was found and told to close; then the caller
        // must wait before spawning.
        bool isAnyScreenActive = false;
        ScreenScript screenToShow = null;
        for (int i = 0; i < screenLayers[(int)uiLayer].childCount; i++)
        {
            ScreenScript screenScript = screenLayers[(int)uiLayer].GetChild(i).gameObject.GetComponent<ScreenScript>();

            if ((InGameScreens)screenScript.GetScreenType() != screenName)
            {
                isAnyScreenActive = true;
                screenLayers[(int)uiLayer].GetChild(i).gameObject.GetComponent<ScreenScript>().ToggleScreen(false);

            }
            else
            {
                screenToShow = screenScript;
            }
        }

        // Closing: the matching screen is toggled off here, and again in the branches below, so a
        // close request reaches it in every case.
        if (!isShow && screenToShow != null)
        {
            screenToShow.ToggleScreen(false);
        }

        if (isAnyScreenActive)
        {
            if (screenToShow != null)
            {
                if (!isShow)
                    screenToShow.ToggleScreen(false);

                return 0;
            }
            else
            {
                return 1;
            }
        }
        else
        {
            if (screenToShow != null)
            {
                if (!isShow)
                    screenToShow.ToggleScreen(false);

                return 0;
            }
            else
            {
                return 2;
            }
        }
    }

    /// <summary>
    /// Maps each screen type to its layer; any type not listed, such as Info or AddTable, falls
    /// back to LAYER_6. Screens sharing a layer replace each other through ToggleScreen.
    /// </summary>
    public UIScreenLayers GetScreenLayer(InGameScreens screenName)
    {
        switch (screenName)
        {
            case InGameScreens.SendCard:
            case InGameScreens.ResultScreen:
            case InGameScreens.Settings:
                return UIScreenLayers.LAYER_2;


            case InGameScreens.DiscardPopUp:
            case InGameScreens.GroupPopUp:
            case InGameScreens.MeldCard:

                return UIScreenLayers.LAYER_3;


            case InGameScreens.OpenCardHistory:
            case InGameScreens.Chat:
            case InGameScreens.PLAY_WITH_FRIENDS:
                return UIScreenLayers.LAYER_4;

            case InGameScreens.SocketMessage:
                return UIScreenLayers.LAYER_5;


            case InGameScreens.Loading:
            case InGameScreens.MessageScreen:

            case InGameScreens.LeavePopUp:
            case InGameScreens.InGameMessage:
                return UIScreenLayers.LAYER_6;
            default:
                return UIScreenLayers.LAYER_6;
        }
    }

    /// <summary>
    /// Counts any child of the screen's layer with a matching type, whatever state that child is
    /// in.
    /// </summary>
    public bool IsScreenActive(InGameScreens screenName)
    {
        UIScreenLayers layer = GetScreenLayer(screenName);
        int childCount = screenLayers[(int)layer].childCount;
        for (int i = 0; i < childCount; i++)
        {
            if ((InGameScreens)screenLayers[(int)layer].GetChild(i).gameObject.GetComponent<ScreenScript>().GetScreenType() == screenName)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// To Get Current active  Layer 6 screen else layer 4 else layer 2
    /// </summary>
    /// <returns></returns>
    public InGameScreens GetDestroyableActiveScreen()
    {
        for (int i = 0; i < screenLayers[(int)UIScreenLayers.LAYER_6].childCount; i++)
            return (InGameScreens)screenLayers[(int)UIScreenLayers.LAYER_6].GetChild(i).gameObject.GetComponent<ScreenScript>().GetScreenType();

        for (int i = 0; i < screenLayers[(int)UIScreenLayers.LAYER_4].childCount; i++)
            return (InGameScreens)screenLayers[(int)UIScreenLayers.LAYER_4].GetChild(i).gameObject.GetComponent<ScreenScript>().GetScreenType();

        for (int i = 0; i < screenLayers[(int)UIScreenLayers.LAYER_2].childCount; i++)
            return (InGameScreens)screenLayers[(int)UIScreenLayers.LAYER_2].GetChild(i).gameObject.GetComponent<ScreenScript>().GetScreenType();

        for (int i = 0; i < screenLayers[(int)UIScreenLayers.LAYER_3].childCount; i++)
            return (InGameScreens)screenLayers[(int)UIScreenLayers.LAYER_3].GetChild(i).gameObject.GetComponent<ScreenScript>().GetScreenType();

        return InGameScreens.NULL;
    }

    /// <summary>
    /// Same search as IsScreenActive, but returns the first matching screen object, or null when
    /// none is found.
    /// </summary>
    public GameObject GetScreen(InGameScreens screenName)
    {
        UIScreenLayers layer = GetScreenLayer(screenName);
        int childCount = screenLayers[(int)layer].childCount;
        for (int i = 0; i < childCount; i++)
        {
            ScreenScript screenScript = screenLayers[(int)layer].GetChild(i).gameObject.GetComponent<ScreenScript>();
            if ((InGameScreens)screenScript.GetScreenType() == screenName)
            {
                return screenScript.gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Uses the cached text when present; otherwise it requests the SocketMessage screen. If that
    /// spawn was deferred because another LAYER_5 screen existed, the text is still null, so the
    /// message is not shown and an error is logged.
    /// </summary>
    public void ShowSocketMessage(string message)
    {
        if (socketMessageText != null)
            socketMessageText.text = message;
        else
        {
            ToggleScreen(InGameScreens.SocketMessage, true);
            if (socketMessageText != null)
                socketMessageText.text = message;
            else
            {
                ToggleScreen(InGameScreens.SocketMessage, true);
                Debug.LogError("Null Reference Exception found socketMessageText is null ");
            }
        }
    }

    /// <summary>
    /// Any pending unlock is cancelled first, so an older scheduled unlock cannot clear a newer
    /// state. A lock schedules UnlockButtonEvents with zero delay, so it lasts only until Unity
    /// runs that invoke, not until a later call.
    /// </summary>
    public void ToggleButtonLock(bool isLockButtons)
    {
        if (IsInvoking("UnlockButtonEvents"))
        {
            CancelInvoke("UnlockButtonEvents");
        }

        isButtonLock = isLockButtons;

        if (isLockButtons)
        {
            Invoke("UnlockButtonEvents", 0.0f);
        }
    }

    public bool IsButtonLock()
    {
        return isButtonLock;
    }

    private void UnlockButtonEvents()
    {
        isButtonLock = false;
    }

    public void UpdatePointsText(string str, bool isChangeParentStatus = false, bool isShow = false)
    {

        // Returns early when the GameObject check is null.
        if (gameObject == null)
            return;

        // The call either shows or hides the points panel (the text's parent) or sets the text,
        // never both; the null-conditional chain skips a missing text or parent in the toggle
        // branch only.
        if (isChangeParentStatus)
        {
            calculatedtPointsText?.transform.parent?.gameObject?.SetActive(isShow);
        }
        else
        {
            calculatedtPointsText.text = str;
        }
    }

    public void UpdateAvailableCoinsText()
    {
        // Shows the first entry of gamePoints as given; it also runs on every UserRecordsUpdated
        // event.
        availableCoinsText.text = GlobalGameManager.instance.GetPlayerPersonalDetails().gamePoints[0];
    }

    public void ToggleDropButton(bool isShow)
    {
        // In DEAL games the drop button is always hidden, whatever isShow is.
        if (_GamePlayManager.RoomData.gameTypeEnum == GameType.DEAL)
            isShow = false;

        if (isShow)
            dropButton.SetActive(true);
        else
            dropButton.SetActive(false);
    }

    public void ToggleOpenDeck(bool isShow)
    {
        openDeckButton.transform.position = openDeckButtonTarget.position;
        openDeckButton.SetActive(isShow);
    }

    public void ToggleSortButton(bool isShow)
    {
        if (sortButton != null)
        {
            sortButton.SetActive(false);
        }
    }

    public bool CanQuickLauch(InGameScreens screenName)
    {
        if (screenName == InGameScreens.OpenCardHistory || screenName == InGameScreens.Settings || screenName == InGameScreens.Chat)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Rechecks drag permission after every spawn; the check waits until the end of the frame
    /// before counting the layer children.
    /// </summary>
    public void CheckCardsOnUI()
    {
        StartCoroutine(WaitAndCheckScreensOnCard());
    }

    IEnumerator WaitAndCheckScreensOnCard()
    {
        yield return new WaitForEndOfFrame();

        // While the user-block popup is active, dragging stays off and the layer checks are
        // skipped.
        if (_GamePlayManager.InGameManager.IsUserBlockPopUpActive())
        {
            _GamePlayManager.DragHandller.ToggleDragging(false);
            yield break;
        }

        // Any screen on LAYER_4 or LAYER_6 disables dragging. LAYER_3 popups never block it, and
        // on LAYER_2 only screens other than SendCard do.
        if (screenLayers[(int)UIScreenLayers.LAYER_4].childCount > 0 || screenLayers[(int)UIScreenLayers.LAYER_6].childCount > 0)
        {
            _GamePlayManager.DragHandller.ToggleDragging(false);
        }
        else
        {
            bool havingActiveScreens = false;
            if (screenLayers[(int)UIScreenLayers.LAYER_2].childCount > 0)
            {
                for (int i = 0; i < screenLayers[(int)UIScreenLayers.LAYER_2].childCount; i++)
                {
                    if ((InGameScreens)screenLayers[(int)UIScreenLayers.LAYER_2].GetChild(i).GetComponent<ScreenScript>().GetScreenType() != InGameScreens.SendCard)
                    {
                        havingActiveScreens = true;
                        // Setting i to 100 ends the loop after the first blocking screen, as long
                        // as the layer has no more than 100 children.
                        i = 100;

                    }
                }
            }
            _GamePlayManager.DragHandller.ToggleDragging(!havingActiveScreens);
        }
    }

    #region Table



    public void ShowTableMessage(string messageToShow)
    {
        if (tableMessage != null)
            tableMessage.text = messageToShow;
        else
            Debug.LogError("Null reference exception found table maessge text is null");
    }

    /// <summary>
    /// To show table id and to show entry amount and reward(win) amount
    /// </summary>
    /// <param name="tableIdToAssign"></param>
    public void ShowTableId(string tableIdToAssign, bool isShowInitialMessage = false)
    {
        if (tableId != null)
        {
            if (isShowInitialMessage)
            {

                tableId.text = "Waiting For Game";
                tableEntryAmountText.text = "";

                winAmountText.text = "";

                return;// because we need only "Waiting for game" so retrun form here. There is no need to update other dtails like table id, entry amount and etc.....

            }
            else
                tableId.text = tableIdToAssign;
        }
        else
            Debug.LogError("Null reference exception found tableId text is null");


        if (tableEntryAmountText != null)
        {
            if (tableIdToAssign.Length > 0)
            {
                // Entry shows entryFee; POINT games show entryFee * gameOrPoint instead. For
                // example, a fee of 0.5 with 80 points shows 40.
                tableEntryAmountText.text = _GamePlayManager.RoomData.entryFee.ToString();
                if (_GamePlayManager.RoomData.gameTypeEnum == GameType.POINT)
                {

                    tableEntryAmountText.text = (_GamePlayManager.RoomData.entryFee * _GamePlayManager.RoomData.gameOrPoint) + "";
                }
                if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
                {
                    if (_GamePlayManager.RoomData.gameTypeEnum == GameType.POINT)
                    {
                        // Offline POINT tables show a fixed entry of 10; the offline switch below
                        // then sets the win text.
                        tableEntryAmountText.text = "10";
                        winAmountText.text = "";
                    }
                }
                else
                {
                    // Online win amount is the total pool less the commission percentage. For
                    // example, fee 50 with 4 players gives 200; a commission of 10 becomes 0.1, so
                    // 200 - 20 = 180 and the text shows "180.00". A commission of 0 or less blanks
                    // the text.
                    float totalEntryFee = _GamePlayManager.RoomData.entryFee * _GamePlayManager.InGameManager.GetMatchDetals().players.Count;
                    string commission = _GamePlayManager.RoomData.adminCommission.ToString();
                    if (!string.IsNullOrEmpty(commission))
                    {
                        float commissionFloat = float.Parse(commission);
                        if (commissionFloat > 0)
                        {
                            commissionFloat = commissionFloat / 100;
                            totalEntryFee -= totalEntryFee * commissionFloat;
                            winAmountText.text = totalEntryFee.ToString("0.00");
                        }
                        else
                        {
                            winAmountText.text = "";
                        }
                    }
                    else
                    {
                        winAmountText.text = "";
                    }
                }

                if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
                {
                    // Offline win text: POINT shows gameOrPoint per point, as in "80/Pt.". DEAL
                    // and POOL show twice the entry fee, so a fee of 100 shows 200.
                    switch (_GamePlayManager.RoomData.gameTypeEnum)
                    {
                        case GameType.POINT:
                            winAmountText.text = _GamePlayManager.RoomData.gameOrPoint + "/Pt.";
                            break;

                        case GameType.DEAL:
                            winAmountText.text = (_GamePlayManager.RoomData.entryFee * 2) + "";
                            break;

                        case GameType.POOL:
                            winAmountText.text = (_GamePlayManager.RoomData.entryFee * 2) + "";
                            break;


                    }

                }
            }
            else
            {
                tableEntryAmountText.text = "";
            }



        }
        else
            Debug.LogError("Null reference exception found tableEntryAmountText text is null");




    }

    #endregion

    public Sprite GetPlayerDropIcon(bool isDrop)
    {
        return isDrop ? playerCardDropIcon : playerNormalCardIcon;
    }

    /// <summary>
    /// Shows the popup only when there is no CardSubmissionManager and no popup is already running;
    /// extra calls are ignored.
    /// </summary>
    public void ShowWaitForTurnMessage(CardType cardType)
    {

        if (_GamePlayManager.CardSubmissionManager == null && !isWaitForTurnRoutineRunning)
        {
            // cardType is cast to int and used as an index into tableCards, so each value used
            // must have a matching entry there.
            StartCoroutine(WaitAndShowWaitForTurnMessage(_GamePlayManager.InGameManager.tableCards[(int)cardType].transform));
        }
    }

    IEnumerator WaitAndShowWaitForTurnMessage(Transform spawnTransform)
    {
        isWaitForTurnRoutineRunning = true;
        GameObject gm = Instantiate(waitForTurnPrefab, waitForTurnMessageLayer);
        Vector3 pos = spawnTransform.position;
        // Places the popup 3.2 world units below the clicked table card.
        pos.y += -32f / 10f;
        gm.transform.position = pos;
        // The popup grows from zero over 0.3 s, stays until 2 s after the spawn, shrinks over 0.3
        // s and is destroyed 1 s later. The guard flag is cleared only after that, so the next
        // popup can appear about 3 s after the previous one.
        gm.transform.localScale = Vector3.zero;
        gm.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(2.0f);
        gm.transform.DOScale(0, 0.3f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(1);
        Destroy(gm);
        isWaitForTurnRoutineRunning = false;
    }

    /// <summary>
    /// Returns the chat screen's ChatUiManager, or null when chat is closed or the screen lacks
    /// that component.
    /// </summary>
    public ChatUiManager GetChatUiManager()
    {
        GameObject gm = GetScreen(InGameScreens.Chat);
        if (gm != null)
        {
            if (gm.transform.TryGetComponent<ChatUiManager>(out ChatUiManager chatUiManager))
            {
                return chatUiManager;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the friends screen's manager, or null when that screen is not open.
    /// </summary>
    public PlayWithFriendsModeManager GetPlayWithFriendsManager()
    {
        GameObject gm = GetScreen(InGameScreens.PLAY_WITH_FRIENDS);
        if (gm != null)
        {
            if (gm.transform.TryGetComponent<PlayWithFriendsModeManager>(out PlayWithFriendsModeManager playWithFriendsUiManager))
            {
                return playWithFriendsUiManager;
            }
        }
        return null;
    }


    #region Multi-table methods

    /// <summary>
    /// Sorting by socketTableID keeps the thumbnails in a fixed order. Both containers are synced
    /// from the same list; only the primary one passes isOnTable true.
    /// </summary>
    private void ActiveTablesUpdated(List<GamePlayManager.SerializableData> activeTables)
    {

        currentActiveTables = activeTables.OrderBy(t => t.socketTableID).ToList();
        InitSmallTablesInContainer(currentActiveTables, smallTableContainer, true);
        InitSmallTablesInContainer(currentActiveTables, smallTableContainer_Secondary, false);


    }

    /// <summary>
    /// Syncs the container with the list: children whose table id is no longer active are
    /// destroyed, and surviving children are recorded by their object name. Then a thumbnail is
    /// spawned for each active table whose socketTableID is not among those names. A null container
    /// is skipped.
    /// </summary>
    private void InitSmallTablesInContainer(List<GamePlayManager.SerializableData> activeTables, Transform container, bool isOnTable)
    {
        if (container == null)
            return;
        List<string> containerTableIDs = new List<string>();
        for (int i = 0; i < container.childCount; i++)
        {
            if (container.GetChild(i).TryGetComponent(out SmallTable smallTable))
            {
                string tableId = smallTable.GetTableID();
                if (!activeTables.Contains(tableId))//If new tables are not containing old ids, then destroy that tables
                {
                    // Destroy is deferred until the end of the frame, so removing children here
                    // does not shift the indexes of this loop.
                    Destroy(container.GetChild(i).gameObject);
                }
                else
                    containerTableIDs.Add(container.GetChild(i).name);//If new tables are containing old ids, then add these ids to a list to check whether all ids are added in UI or need to add new ids
            }
        }

        for (int i = 0; i < activeTables.Count; i++)
        {
            if (!containerTableIDs.Contains(activeTables[i].socketTableID))
            {
                GameObject _smallTable = Instantiate(smallTablePrefab, container);
                _smallTable.GetComponent<SmallTable>().Init(activeTables[i], isOnTable);
            }
        }
    }

    public void ToggleMultiTable(bool isShow)
    {
        multiTableUI?.SetActive(isShow);
    }

    /// <summary>
    /// A container set later is filled right away from the cached list, so it does not stay empty
    /// until the next update event.
    /// </summary>
    public void SetSecondaryMultiTableUIContainer(Transform container)
    {
        smallTableContainer_Secondary = container;
        InitSmallTablesInContainer(currentActiveTables, smallTableContainer_Secondary, false);
    }

    #endregion
}
