/*
 * Runs one card table in a Unity scene: it builds the seat layout, spawns a Player per
 * participant, plays the toss, shuffle and deal animations as coroutines with DOTween, handles the
 * local user's picks, discards, drops and shows, and applies socket messages or the offline flow.
 * Online, OnPlayerDataFound calls ShowPlayerData, then ParsePlayerData, Init, SpawnPlayers and
 * SetPlayerCards, and the deal ends in WaitForCardTurnAnimation, which sets GAME_RUNNING. Offline,
 * Start calls StartLoadingOfflineGame, which hands Init to the cards manager, and the toss
 * coroutine then spawns the players. Later turns arrive through OnNextTurnDataFound and
 * SwitchTurn. The shared state is matchData, CurrentTurn (a user id), onlinePlayersTurnOrder and a
 * set of per-deal flags, and FlushGameData tears it down between deals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Match phases stored by SetInGameState. TAKE_CARD is an alias that shares GAME_RUNNING's value,
/// so comparing against either name gives the same result, and a switch cannot list both as
/// separate cases.
/// </summary>
public enum InGameState { 
    NULL,
    LOADING_GAME,
    GAME_RUNNING,
    RESULT,
    CARD_SUBMISSION,
    TAKE_CARD = GAME_RUNNING
}

/// <summary>
/// One instance per table scene. It reaches every other table system (UI, cards, sockets, timer,
/// drag handling, history, results) through the serialized GamePlayManager reference.
/// </summary>
public class InGameManager : MonoBehaviour {

    /// <summary>
    /// Every collaborator call goes through this reference, so it must be assigned in the inspector
    /// before Start runs, or the first line of Start throws.
    /// </summary>
    [SerializeField]private GamePlayManager _GamePlayManager;
    /// <summary>
    /// User ids in the order the server lists players, rebuilt on every player-data message. Server
    /// turn indexes are turned into user ids through this list by GetPlayerIdFromPlayerOrder, and
    /// GetPreviousPlayerId walks it backwards.
    /// </summary>
    [SerializeField] private List<int> onlinePlayersTurnOrder = new List<int>();
    [SerializeField] private InGameState inGameState = InGameState.NULL;

    /// <summary>
    /// Start replaces this with a random integer from 100000 up to 999998 for offline play, because
    /// Random.Range with integer bounds excludes its maximum.
    /// </summary>
    public double roomIdForOffline =1000;

    /// <summary>
    /// Seat layouts indexed by player count minus two: entry 0 is the two-seat table. A match with
    /// n players needs at least n-1 entries, or SpawnPlayers logs an error and spawns nobody.
    /// </summary>
    public GameObject[] UiTablePrefab;
    public GameObject playerPrefab;
    public GameObject cardsPrefab;
    public GameObject userBlockPopUp;
    public GameObject tossCardPrefab;
    public GameObject cardsDeck;

    public Transform boardParent;
    public Transform tableCardsParent;
    public Transform cardsAnimationStartPos;
    public Transform allCardsParent;

    /// <summary>
    /// Indexed by casting a CardType to int (Stack, DiscardedCard, FinishCard). The animations also
    /// use the fixed slot 3 and the last entry directly, so the array order must match those uses.
    /// </summary>
    public GameObject[] tableCards;

    /// <summary>
    /// Created fresh by Init and set to null by FlushGameData. Every player lookup checks it first,
    /// so between a flush and the next Init all lookups return null.
    /// </summary>
    [SerializeField]private MatchData matchData;
    /// <summary>
    /// Holds the user id of the player whose turn it is, not a seat index. It is written by
    /// WaitForCardTurnAnimation and SwitchTurn, and read by the timer-expiry and turn checks.
    /// </summary>
    [SerializeField] private int CurrentTurn;

    /// <summary>
    /// Assigned in SpawnPlayers when the user's entry is met. ToggleCardGlowEffect reads this field
    /// directly, while the rest of the class searches matchData through GetMyPlayerObject.
    /// </summary>
    private Player myPlayerObject;

    /// <summary>
    /// Filled together with submitedCardsPoint by OnCardSubmited and read back through the getters.
    /// The array holds one sprite per hand card in group order.
    /// </summary>
    private Sprite[] submitedCardsSprite;
    private int submitedCardsPoint;

    /// <summary>
    /// Child objects looked up once in Start, so later toggles need no searching. They are switched
    /// on and off on their own, independently of the table card objects that own them.
    /// </summary>
    private GameObject discardedCardHighLight;
    private GameObject finishCardHighLight;
    private GameObject discardedCardGlow;
    private GameObject stackCardGlow;

    /// <summary>
    /// Set by OnCardSubmited and cleared by FlushGameData. While it is false, a card-submit
    /// countdown opens the SendCard screen and may trigger the opponent finish-card animation.
    /// </summary>
    [SerializeField] private bool isCardDataSubmited;
    /// <summary>
    /// Mirrors the server's isBlocked value for the user. Init uses it to decide whether the block
    /// pop-up is shown, and IsUserBlock returns it.
    /// </summary>
    [SerializeField] private bool isUserOut;
    [SerializeField] private bool isMeSubmitedFirstCard;
    /// <summary>
    /// Lets OnTossDataFound start the online toss only once per deal, and makes ShowPlayerData show
    /// real opponent names after the toss. Init and FlushGameData clear it.
    /// </summary>
    [SerializeField] private bool isTossAnimationShowed;
    /// <summary>
    /// Limits the opponent finish-card animation to one run per deal. It is cleared in
    /// FlushGameData.
    /// </summary>
    [SerializeField] private bool isFinishCardShown;
    /// <summary>
    /// Set once the deal animation has been started. When a previous table is available, a true
    /// value makes WaitAndShowTableCardAnimation skip the animation. FlushGameData clears it.
    /// </summary>
    [SerializeField] private bool IsCardDistributeAnimationShown;

    /// <summary>
    /// Player names in the order of the last player-data list, the user included. The online toss
    /// indexes it by toss entry position, so both lists are expected to share one order.
    /// </summary>
    List<string> joinedPlayerNames = new List<string>();
    JsonData playerDealerOrder;

    /// <summary>
    /// isClickedOnRematched and isRestartMatch are read together in OnNextMatchCountDownFound. When
    /// the game-over countdown reaches zero, they decide whether the table is rejoined or left.
    /// </summary>
    public bool isClickedOnRematched;
    public bool isRestartMatch;
    public GameObject finishedCard;

    /// <summary>
    /// Runs on scene load before Start and sets a flag on the global manager. No table state is
    /// touched here.
    /// </summary>
    private void Awake()
    {
        GlobalGameManager.instance.isShowGameModeScreen = true;
    }

    /// <summary>
    /// The user's hand as the server last listed it, filled by ValidateUserCards. SwitchTurn passes
    /// it to the player object for checking whenever it holds at least one card.
    /// </summary>
    private CardData[] userCardsForValidations;
    /// <summary>
    /// Set when the user confirms a show. While isCardSentToServer is still false, this flag lets a
    /// correct-show countdown reach the card submission manager.
    /// </summary>
    private bool isMeShowingCard;
    public bool isCardSentToServer;
    public bool isRefreshingAndValidating;
    /// <summary>
    /// The server's turn counter, written from turn messages. GetTotalTurnCount reports it plus
    /// one, which is the value the joker-on-discard rule compares against.
    /// </summary>
    [SerializeField]private int totalTurnCount = 0;

    /// <summary>
    /// Prepares the table before any match data exists: it sets defaults, caches highlight and glow
    /// objects, hides the piles and the deck, then offline starts a match at once. Every mode logs
    /// its join event.
    /// </summary>
    void Start()
    {
        _GamePlayManager.InGameUiManager.ToggleAutoSortButton(false);
        _GamePlayManager.InGameUiManager.ToggleLeaveButtons(false);
        if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {
            // Offline tables get a random id so GetRoomId has something to show. The value is
            // drawn fresh on each scene start.
            roomIdForOffline = UnityEngine.Random.Range(100000, 999999);

            RoomData room = _GamePlayManager.RoomData;
            // A drop point whose text is empty or "0" counts as unset. Offline matches then fall
            // back to 20 for a first drop and 40 for a middle drop, which OnDrop charges.
            if (string.IsNullOrEmpty(room.firstDropPoint.ToString()) || room.firstDropPoint.ToString() == "0")
            {
                room.firstDropPoint = 20;
            }
            if (string.IsNullOrEmpty(room.middleDropPoint.ToString()) || room.middleDropPoint.ToString() == "0")
            {
                room.middleDropPoint = 40;
            }
        }

        // A turn timer constant that is zero or negative is replaced by 45 before any turn can
        // start. The change applies to the shared constant, so it affects later tables too.
        if(GameConstants.TURN_TIMER <= 0)
        {
            GameConstants.TURN_TIMER = 45;
        }

        cardsDeck.SetActive(false);
        // Find returns null when no child has the given name. Each table card prefab must
        // therefore carry children named "HighLight" or "Glow", or these lines throw before the
        // table is ready.
        discardedCardHighLight = tableCards[(int)CardType.DiscardedCard].transform.Find("HighLight").gameObject;
        finishCardHighLight = tableCards[(int)CardType.FinishCard].transform.Find("HighLight").gameObject;
        discardedCardGlow = tableCards[(int)CardType.DiscardedCard].transform.Find("Glow").gameObject;
        stackCardGlow = tableCards[(int)CardType.Stack].transform.Find("Glow").gameObject;

        // Only a fresh offline table shows the loading message. Init removes the SocketMessage
        // screen once the deal starts.
        if (!GlobalGameManager.instance.IsPreviousTableAvailable() && GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {
            _GamePlayManager.InGameUiManager.ShowSocketMessage("Loading...");
        }

        // The cards manager is initialised before anything spawns cards. Both the deal and the
        // toss depend on it.
        _GamePlayManager.CardsManager.Init();
        cardsAnimationStartPos.gameObject.SetActive(false);
        tableCardsParent.gameObject.SetActive(false);
        allCardsParent.gameObject.SetActive(true);
        ToggleUserBlock(false);
        ToggleCardGlowEffect(false);

        CardsManager.GetCardBackSideSprite();

        // All table piles start hidden. The deal animation or WaitForCardTurnAnimation turns them
        // on once cards exist.
        for (int i = 0; i < tableCards.Length; i++)
        {
            tableCards[i].SetActive(false);
        }

        // Only offline starts a match from here. Online play waits for player data that arrives
        // through OnPlayerDataFound.
        if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {
            StartLoadingOfflineGame();
            FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Fun_Mode_Joined,0);
        }
        else if (GlobalGameManager.instance.GetGameMode() == GameMode.PLAY_WITH_FRIENDS)
        {
            FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Private_Table_Joined,0);
        }
        else if (GlobalGameManager.instance.GetGameMode() == GameMode.ONLINE)
        {
            FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Online_Mode_Joined,0);
        }
    }

    /// <summary>
    /// Builds the seat layout from a server player list before any card exists. Seat 0 always holds
    /// the local user and the other players fill seats 1, 2, ... in list order. Every seat's timer
    /// bar, message and number text is cleared.
    /// </summary>
    public void ShowPlayerData(JsonData data)
    {
        // Removes the loading message first so the seats are visible at once.
        _GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.SocketMessage);

        // Destroy is deferred until the end of the frame, so childCount does not shrink during
        // this loop and every old layout is removed. The new layout is added beside them.
        for (int i = 0; i < boardParent.childCount; i++)
        {
            Destroy(boardParent.GetChild(i).gameObject);
        }

        // A list with zero or one player still gets the two-seat layout. For example, 1 player
        // becomes 2 and uses UiTablePrefab[0], while 4 players use UiTablePrefab[2].
        int totalPlayers = data[0].Count;
        if (totalPlayers <= 1)
        {
            totalPlayers = 2;
        }

        Transform tableTransform = Instantiate(UiTablePrefab[totalPlayers - 2], boardParent).transform;
        int anotherPlayerUiIndex = 1;

        joinedPlayerNames = new List<string>();
        // The loop runs over seat children, not players. A layout with more seats than players
        // hides the extras, and players beyond the seat count get no seat.
        for (int i = 0; i < tableTransform.childCount; i++)
        {
            if (i < data[0].Count)
            {
                if (int.Parse(data[0][i]["userId"].ToString()) == GlobalGameManager.USER_ID)
                {
                    //user player
                    tableTransform.GetChild(0).gameObject.SetActive(true);
                    tableTransform.GetChild(0).Find("Timer/Bar").GetComponent<Image>().fillAmount = 0;
                    tableTransform.GetChild(0).Find("Message").GetComponent<Text>().text = "";
                    tableTransform.GetChild(0).Find("Number").GetComponent<Text>().text = "";
                    tableTransform.GetChild(0).Find("Name").GetComponent<Text>().text = data[0][i]["userName"].ToString();
                }
                else
                {
                    //another player
                    tableTransform.GetChild(anotherPlayerUiIndex).gameObject.SetActive(true);
                    tableTransform.GetChild(anotherPlayerUiIndex).Find("Timer/Bar").GetComponent<Image>().fillAmount = 0;
                    tableTransform.GetChild(anotherPlayerUiIndex).Find("Message").GetComponent<Text>().text = "";
                    tableTransform.GetChild(anotherPlayerUiIndex).Find("Number").GetComponent<Text>().text = "";

                    // While an online table still waits for opponents and no toss has run,
                    // opponents show a placeholder name. The toss animation later writes the real
                    // names from joinedPlayerNames.
                    if (_GamePlayManager.RoomData.gameMode == GameMode.ONLINE && _GamePlayManager.SocketController.GetSocketState() == SocketState.WaitingForOpponent && !isTossAnimationShowed)
                    {
                        tableTransform.GetChild(anotherPlayerUiIndex).Find("Name").GetComponent<Text>().text = "Player Name";
                    }
                    else
                    {
                        tableTransform.GetChild(anotherPlayerUiIndex).Find("Name").GetComponent<Text>().text = data[0][i]["userName"].ToString();
                    }

                    anotherPlayerUiIndex++;

                    
                }
                // Every player's name is recorded in data order, the user included, so the toss
                // can look names up by the same position.
                joinedPlayerNames.Add(data[0][i]["userName"].ToString());
            }
            else
            {
                // Seats past the player count are hidden by their own index. This differs from the
                // occupied seats, which use 0 for the user and a running index for the others.
                tableTransform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Starts a deal from per-player card lists. It resets per-deal flags and buttons, creates a
    /// new MatchData and rotates the list so the user comes first. Online it spawns players at
    /// once; offline it plays the toss first. ParsePlayerData calls it online, and it is the
    /// callback handed to the offline card setup.
    /// </summary>
    public void Init(List<AllPlayersCard> playersInGame, int playerIdWhosTurn)
    {
        isMeShowingCard = false;
        isCardSentToServer = false;
        _GamePlayManager.InGameUiManager.ToggleAutoSortButton(true);
        _GamePlayManager.InGameUiManager.ToggleLeaveButtons(true);

        cardsDeck.SetActive(false);
        isTossAnimationShowed = false;
        _GamePlayManager.InGameUiManager.ShowTableMessage("");
        _GamePlayManager.DragHandller.SetPlayerAction(PlayerAction.NULL);
        UpdateCoins();
        if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {
            _GamePlayManager.InGameUiManager.ToggleScreen(InGameScreens.SocketMessage, false);
        }

        tableCardsParent.gameObject.SetActive(true);
        allCardsParent.gameObject.SetActive(true);
        ToggleCardSubmissionBool(false);

        // Until SpawnPlayers fills this new object's player list, GetPlayerObject and
        // GetMyPlayerObject find nothing.
        matchData = new MatchData();

        matchData.numberOfPlayers = playersInGame.Count;

        if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {
            CardData jokerCardForDiscardedCard = new CardData();
            jokerCardForDiscardedCard.cardIcon = CardIcon.JOKER;
            jokerCardForDiscardedCard.cardNumber = CardNumber.JOKER;
            jokerCardForDiscardedCard.cardsSprite = _GamePlayManager.CardsManager.jokerCardSprite;
            // Offline, a card taken from the stack through GetCardFrom is placed as the open
            // discard before the toss runs.
            _GamePlayManager.CardsManager.SetDiscardedCard(_GamePlayManager.CardsManager.GetCardFrom(CardType.Stack), true);
        }
    

        if(GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {
            // Both modes pass the rotated list, so entry 0 is the user. Offline waits for the toss
            // animation before spawning the players.
            StartCoroutine(WaitAndShowOfflineTossAnimation(ReArangeOnlinePlayersList(playersInGame), playerIdWhosTurn));
        }
        else
        {
            SpawnPlayers(ReArangeOnlinePlayersList(playersInGame), playerIdWhosTurn);

            // checking user approoch denying user from playing for online mode
            if (GetMyPlayerObject().IsUserAlive())
            {
                // Only an alive user has the block pop-up changed here, following the out flag
                // taken from the last player-data message. A user who is not alive keeps the
                // current pop-up state.
                if (isUserOut)
                    ToggleUserBlock(true);
                else
                    ToggleUserBlock(false);
            }
        }
        
        // The state stays LOADING_GAME, with dragging off, until the deal animation ends and
        // WaitForCardTurnAnimation sets GAME_RUNNING.
        _GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.SocketMessage);
        ToggleCardHighLight(false, CardType.DiscardedCard,true);
        SetInGameState(InGameState.LOADING_GAME);
        _GamePlayManager.DragHandller.ToggleDragging(false);
        // The table id shown is built by Utility.GetRoomId from the socket's table id.
        _GamePlayManager.InGameUiManager.ShowTableId(Utility.GetRoomId(_GamePlayManager.SocketController.GetTableId(),true,_GamePlayManager), false);
    }

    /// <summary>
    /// Hands the room's player count and Init to the cards manager, which is expected to call Init
    /// with the dealt hands. previousMatchData is passed through unchanged and is null for a new
    /// game.
    /// </summary>
    public void StartLoadingOfflineGame(List<AllPlayersCard> previousMatchData = null)
    {
        _GamePlayManager.CardsManager.InitializeOfflineGame(_GamePlayManager.RoomData.players, Init, previousMatchData);
    }

    /// <summary>
    /// Rotates the list so the local user comes first while keeping the cyclic seat order. For
    /// example, [A, Me, B, C] becomes [Me, B, C, A]. Only the first entry with the user's id
    /// counts, and if the id is absent the result is an empty list.
    /// </summary>
    List<AllPlayersCard> ReArangeOnlinePlayersList(List<AllPlayersCard> playersInGame)
    {
        List<AllPlayersCard> reArangeOnlinePlayersList = new List<AllPlayersCard>();
        bool isCurrentIdFound = false;
        int currentIndex = 0;

        // find current index
        for (int i = 0; i < playersInGame.Count; i++)
        {
            if (!isCurrentIdFound && playersInGame[i].playerData.userId == GlobalGameManager.USER_ID)
            {
                isCurrentIdFound = true;
                currentIndex = i;
            }

            if (isCurrentIdFound)
            {
                reArangeOnlinePlayersList.Add(playersInGame[i]);
            }
        }

        for (int i = 0; i < currentIndex; i++)
        {
            reArangeOnlinePlayersList.Add(playersInGame[i]);
        }

        return reArangeOnlinePlayersList;
    }

    /// <summary>
    /// Hides the seat layouts without destroying them, so a later ShowPlayerData or SpawnPlayers
    /// still replaces them.
    /// </summary>
    public void HidePlayerUI()
    {
        for (int i = 0; i < boardParent.childCount; i++)
        {
            boardParent.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Creates one Player per entry and binds entry i to seat child i. Because the list was
    /// rotated, the user lands in seat 0. It then records the user's object, offers an exit to an
    /// eliminated user, stores each hand's target position and starts the deal through
    /// SetPlayerCards.
    /// </summary>
    void SpawnPlayers(List<AllPlayersCard> playersInGame,int playerIdWhosTurn)
    {
        for (int i = 0; i < boardParent.childCount; i++)
        {
            Destroy(boardParent.GetChild(i).gameObject);
        }

        Transform tableTransform = null;

        // A layout exists only for 2 up to Length+1 players. With 3 layouts, 2, 3 and 4 players
        // are covered; 5 players leave tableTransform null, so an error is logged and no player is
        // created.
        if (matchData.numberOfPlayers > 1 && matchData.numberOfPlayers <= UiTablePrefab.Length+1)
        {
            tableTransform = Instantiate(UiTablePrefab[matchData.numberOfPlayers - 2], boardParent).transform;
        }

        if (tableTransform != null)
        {
            tableTransform.gameObject.SetActive(true);
            matchData.players = new List<Player>();

            for (int i = 0; i < playersInGame.Count; i++)
            {
                Player player = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity).GetComponent<Player>();
                player.InitGamePlayManager(_GamePlayManager);

                player.Init(playersInGame[i].playerData, tableTransform.GetChild(i), playersInGame[i].points,
                    playersInGame[i].isDealer,playersInGame[i].profileUrl, playersInGame[i].isBotHavingWinningCard);

                player.SetCards(playersInGame[i].cardObjectList);

                player.ToggleDrop(playersInGame[i].isFirstDrop, playersInGame[i].isMiddleDrop);

                if (playersInGame[i].playerData.userId == GlobalGameManager.USER_ID)
                {
                    myPlayerObject = player;

                    // An eliminated user is asked whether to leave. "Yes" adds the table to the
                    // blocked tables and returns to the main menu; "No" closes the prompt with no
                    // effect.
                    if (playersInGame[i].isOut)
                    {
                        _GamePlayManager.InGameUiManager.UpdatePointsText("", true, false);
                        _GamePlayManager.InGameUiManager.ShowMessage("You are elimintaed do you want to go to lobby?", () =>{

                            ActiveTablesManager.AddToBlockedTables(_GamePlayManager.TableID);
                            _GamePlayManager.InGameUiManager.GoToMainMenu(true);
                        },()=> { }, "Yes", "No");
                    }
                    else
                    {
                        _GamePlayManager.InGameUiManager.UpdatePointsText("", true, true);
                    }
                }
                
                matchData.players.Add(player);
                // The hand's target position is written back onto the entry. That same list is
                // later passed as an array to CardsManager.ShowCardAnimation.
                playersInGame[i].cardTargetPos = player.GetCardPos();

                // Players who have lost keep their seat, but their UI is switched off and their
                // points are shown.
                if (playersInGame[i].isLost)
                {
                    player.ToggleUI(false, playersInGame[i].points);
                }

                player.TogglePlayerLeft(playersInGame[i].isLeft);
                player.TogglePlayerOut(playersInGame[i].isOut);
            }

            // This check only logs an error; the deal still starts through SetPlayerCards.
            if(myPlayerObject == null)
            {
                Debug.LogError("Null Reference Exception My PlayerObject is null my id = "+GlobalGameManager.USER_ID);
            }


            SetPlayerCards(playersInGame, playerIdWhosTurn);
        }
        else
        {
            Debug.LogError("Null Reference Exception Found tableTransform is null in InGameManager.SpawnPlayer.");
        }

        // The discarded-card history is rebuilt from the new match data after every spawn.
        if(_GamePlayManager.DiscardedCardHistoryManager != null)
        {
            _GamePlayManager.DiscardedCardHistoryManager.Init(matchData);
        }
        else
        {
            Debug.LogError("Null reference exception found = Discarded cardhitsory manager is null");
        }
    }

    /// <summary>
    /// Guards the shuffle coroutine so overlapping calls are ignored rather than stacking clones on
    /// the table.
    /// </summary>
    bool isShuffleAnimationRunning = false;

    public void ShowShuffleCardAnimation()
    {
        if (!isShuffleAnimationRunning)
        {
            StartCoroutine(WaitAndShowShuffleCardAnimation());
        }
    }

    /// <summary>
    /// Plays the shuffle with clones so the real piles can be hidden and restored unchanged. The
    /// fourth table card and the discard clone fly into the stack over 0.3 s. Then 10 back-side
    /// cards each rise to the user's card spawn height and drop back at 0.15 s apiece, and a 0.1 s
    /// wait follows, about 1.9 s in all.
    /// </summary>
    IEnumerator WaitAndShowShuffleCardAnimation()
    {
        isShuffleAnimationRunning = true;
        float animationTime = 0.3f;
        GameObject stack = Instantiate(tableCards[(int)CardType.Stack], Vector3.zero, Quaternion.identity);
        stack.transform.position = tableCards[(int)CardType.Stack].transform.position;
        stack.transform.localScale = tableCards[(int)CardType.Stack].transform.localScale;

        GameObject joker = Instantiate(tableCards[3], Vector3.zero, Quaternion.identity);
        joker.transform.position = tableCards[3].transform.position;
        joker.transform.localScale = tableCards[3].transform.localScale;

        GameObject discardedCard = Instantiate(tableCards[(int)CardType.DiscardedCard], Vector3.zero, Quaternion.identity);
        discardedCard.transform.position = tableCards[(int)CardType.DiscardedCard].transform.position;
        discardedCard.transform.localScale = tableCards[(int)CardType.DiscardedCard].transform.localScale;

        for (int i = 0; i < tableCards.Length; i++)
        {
            tableCards[i].gameObject.SetActive(false);
        }

        // Hands are hidden for the whole shuffle and shown again at the end, together with the
        // piles.
        allCardsParent.gameObject.SetActive(false);
        joker.transform.DOMove(stack.transform.position, animationTime);
        joker.transform.DORotateQuaternion(stack.transform.rotation, animationTime);
        discardedCard.transform.DOMove(stack.transform.position, animationTime);
        yield return new WaitForSeconds(animationTime);

        Destroy(joker);
        Destroy(discardedCard);
        for (int i = 0; i < 10; i++)
        {
            SpriteRenderer card = Instantiate(cardsPrefab, Vector3.zero, Quaternion.identity).GetComponent<SpriteRenderer>();
            card.sprite = CardsManager.GetCardBackSideSprite();
            // Each card is drawn one layer above the previous one, starting at 10, so later cards
            // cover earlier ones.
            card.sortingOrder = i + 10;
            card.transform.position = stack.transform.position;
            card.transform.localScale = stack.transform.localScale;
            Vector3 topCardPos = card.transform.position;
            topCardPos.y = GetMyPlayerObject().GetCardSpawnTransform().position.y;
            card.transform.DOMove(topCardPos, animationTime / 2);
            yield return new WaitForSeconds(animationTime / 2);
            card.transform.DOMove(stack.transform.position, animationTime / 2);
            // Each card is destroyed 0.3 s after its return tween starts, and that tween takes
            // 0.15 s, so it disappears after landing on the stack.
            Destroy(card.gameObject, animationTime);
        }

        Destroy(stack, animationTime / 2);
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < tableCards.Length; i++)
        {
            tableCards[i].gameObject.SetActive(true);
        }
        allCardsParent.gameObject.SetActive(true);

        isShuffleAnimationRunning = false;
    }

    /// <summary>
    /// The deal intro. The full animation runs unless a previous table is available and the
    /// distribution was already shown. In that case it waits 1 s and calls OnCardAnimationEnded
    /// with no card-turn animation.
    /// </summary>
    private IEnumerator WaitAndShowTableCardAnimation(List<AllPlayersCard> playersInGame, int playerIdWhosTurn)
    {
        yield return new WaitForSeconds(0.1f);

        if (!GlobalGameManager.instance.IsPreviousTableAvailable() || !IsCardDistributeAnimationShown)
        {
            // Hand cards are hidden so they appear only after the table cards land. Null entries,
            // left as placeholders by ParsePlayerData, are skipped.
            for (int i = 0; i < playersInGame.Count; i++)
            {
                for (int j = 0; j < playersInGame[i].cardObjectList.Count; j++)
                {
                    if (playersInGame[i].cardObjectList[j] != null)
                        playersInGame[i].cardObjectList[j].gameObject.SetActive(false);
                }
            }

            cardsDeck.SetActive(true);
            _GamePlayManager.PlayCardMoveSound();
            // The deck moves to the stack slot in 0.3 s while it scales to 1.62864 times its size
            // over 0.5 s, and the 0.4 s wait lets the move finish first.
            cardsDeck.transform.DOMove(tableCards[(int)CardType.Stack].transform.position, 0.3f);
            Transform leftJokerImageTransform = tableCards[tableCards.Length-1].transform;
            cardsDeck.transform.DOScale(Vector3.one * 1.62864f, .5f);
            yield return new WaitForSeconds(.4f);

            // A copy of the wild joker is spawned at the deck with its collider off. It slides to
            // x = -10 at the deck's height, then to the last table card's slot. Its picture is
            // switched off halfway through the second move, and the copy is destroyed once the
            // real piles appear.
            Card leftWildJoker = _GamePlayManager.CardsManager.SpawnCard(cardsPrefab, cardsDeck.transform, _GamePlayManager.CardsManager.GetWildJokerCard(),
                allCardsParent, 10, false, true);

            leftWildJoker.GetComponent<BoxCollider2D>().enabled = false;
            leftWildJoker.transform.localScale = leftJokerImageTransform.localScale;
            leftWildJoker.transform.Rotate(0, -180, 0);
            var endpos = cardsDeck.transform.position;
            endpos.x = -10;
            leftWildJoker.gameObject.transform.DOMove(endpos, 0.3f);
            leftWildJoker.transform.DORotate(new Vector3(0, 180, 0), 0.3f);
            _GamePlayManager.PlayCardMoveSound();
            yield return new WaitForSeconds(.4f);
            leftWildJoker.GetComponent<SpriteRenderer>().sortingOrder = 1;
            leftWildJoker.transform.DOMove(leftJokerImageTransform.position, 0.3f);
            leftWildJoker.transform.DORotateQuaternion(leftJokerImageTransform.rotation, 0.3f);
            yield return new WaitForSeconds(.15f);
            leftWildJoker.ShowCardPicture(false);
            yield return new WaitForSeconds(.15f);

            // A copy of the open discard flies to the discard slot while turning a further 180
            // degrees about its local axis. Its picture is switched off after 0.15 s.
            Card discardedCard = _GamePlayManager.CardsManager.SpawnCard(cardsPrefab, cardsDeck.transform, _GamePlayManager.CardsManager.GetDiscardedCardObject(),
                allCardsParent, 10, false, true);

            discardedCard.GetComponent<BoxCollider2D>().enabled = false;
            discardedCard.transform.localScale = cardsDeck.transform.localScale;
            discardedCard.transform.Rotate(0, -180, 0);
            discardedCard.gameObject.transform.DOMove(tableCards[(int)CardType.DiscardedCard].transform.position, 0.3f);
            discardedCard.transform.DORotate(new Vector3(0, 180, 0), 0.3f, RotateMode.LocalAxisAdd);
            _GamePlayManager.PlayCardMoveSound();
            yield return new WaitForSeconds(.15f);
            discardedCard.ShowCardPicture(false);
            yield return new WaitForSeconds(.3f);

            for (int i = 0; i < tableCards.Length; i++)
            {
                tableCards[i].SetActive(true);
            }

            // The finish slot stays hidden after the deal and is shown only by later code paths.
            tableCards[(int)CardType.FinishCard].SetActive(false);

            Destroy(leftWildJoker.gameObject);
            Destroy(discardedCard.gameObject);

            for (int i = 0; i < playersInGame.Count; i++)
            {
                for (int j = 0; j < playersInGame[i].cardObjectList.Count; j++)
                {
                    if (playersInGame[i].cardObjectList[j] != null) playersInGame[i].cardObjectList[j].gameObject.SetActive(true);
                }
            }
        }
        else
        {
            yield return new WaitForSeconds(1);
        }

        cardsDeck.SetActive(false);
        // This repeats the test at the top. A table that is rejoined skips the distribution.
        // Otherwise the sort button is disabled, CardsManager.ShowCardAnimation gets
        // OnCardAnimationEnded as its callback, and the flag is set so a later Init for this table
        // skips the deal.
        if (GlobalGameManager.instance.IsPreviousTableAvailable() && IsCardDistributeAnimationShown)
        {
            OnCardAnimationEnded(playerIdWhosTurn, false);
        }
        else
        {
            _GamePlayManager.InGameUiManager.ToggleSortButton(false);
            _GamePlayManager.CardsManager.ShowCardAnimation(playersInGame.ToArray(), playerIdWhosTurn, OnCardAnimationEnded);
            IsCardDistributeAnimationShown = true;
        }
    }

    /// <summary>
    /// Places the deck at the animation start position before the deal coroutine moves it onto the
    /// stack.
    /// </summary>
    void SetPlayerCards(List<AllPlayersCard> playersInGame,int playerIdWhosTurn)
    {
        cardsDeck.transform.position = cardsAnimationStartPos.position;
        StartCoroutine(WaitAndShowTableCardAnimation(playersInGame,playerIdWhosTurn));
    }

    /// <summary>
    /// Its (id, bool) signature lets it be passed as the callback to
    /// CardsManager.ShowCardAnimation. It only defers to the coroutine.
    /// </summary>
    public void OnCardAnimationEnded(int playerIdWhosTurn,bool isShowCardAnimation)
    {
        StartCoroutine(WaitForCardTurnAnimation(playerIdWhosTurn, isShowCardAnimation));
    }

    /// <summary>
    /// Switches to GAME_RUNNING, records the turn, shows the piles and enables dragging unless the
    /// block pop-up is open. After 2 s it starts the turn: offline it runs the full timer with
    /// OnTurnTimeEnded as expiry; online it only binds the timer to that player's text and bar,
    /// which OnPlayerCountDownFound then drives.
    /// </summary>
    IEnumerator WaitForCardTurnAnimation(int playerIdWhosTurn,bool isShowCardAnimation)
    {
        GetMyPlayerObject().ShowInititalCardTurnAnimation(isShowCardAnimation);
        SetInGameState(InGameState.GAME_RUNNING);
        tableCardsParent.gameObject.SetActive(true);

        CurrentTurn = playerIdWhosTurn;
        GetMyPlayerObject().UnlockJokerCards();
        GetMyPlayerObject().SetCardGroupPos(true);

        cardsDeck.SetActive(false);
        for (int i = 0; i < tableCards.Length; i++)
        {
            tableCards[i].SetActive(true);
        }

        if (!IsUserBlockPopUpActive())
        {
            _GamePlayManager.DragHandller.ToggleDragging(true);
        }
        
        GetMyPlayerObject().UnlockJokerCards();
        yield return new WaitForSeconds(2f);

        Player player = GetPlayerObject(CurrentTurn);
        if (player != null)
        {
            if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
            {
                // The second argument is true once this player has missed at least one turn.
                _GamePlayManager.Timer.ToggleTimer(true, player.GetTurnMissCount() > 0, player.GetTimerText(), player.GetTimerBar(), OnTurnTimeEnded);
            }
            else
                _GamePlayManager.Timer.SetTimerText(player.GetTimerText(), player.GetTimerBar());

            player.OnTurnStarted();
        }
        else
        {
            Debug.LogError("Null Reference Exception Found player is null in InGameManager.OnCardAnimationEnded.");
        }

        // Online, the Game_Running socket state is what lets OnNextTurnDataFound call SwitchTurn
        // and OnPlayerCountDownFound update the timer.
        if (GlobalGameManager.instance.GetGameMode() != GameMode.OFFLINE)
            _GamePlayManager.SocketController.SetSocketState(SocketState.Game_Running);
        _GamePlayManager.InGameUiManager.ToggleSortButton(true);
    }

    /// <summary>
    /// Returns the id of the seat after the given player, wrapping to the first. With players [A,
    /// B, C], C gives A and A gives B. An id not in the list leaves the index at 0, so the second
    /// player is returned.
    /// </summary>
    int GetNextPlayersId(int playerIdWhosTurn)
    {
        int indexWhosTurn = 0;
        for (int i = 0; i < matchData.players.Count; i++)
        {
            if (matchData.players[i].GetPlayerData().userId == playerIdWhosTurn)
            {
                indexWhosTurn = i;
                break;
            }
        }

        indexWhosTurn++;
        if (indexWhosTurn >= matchData.players.Count)
        {
            indexWhosTurn = 0;
        }

        return matchData.players[indexWhosTurn].GetPlayerData().userId;
    }

    /// <summary>
    /// Returns a user id, not a seat index.
    /// </summary>
    public int GetCurrentTurn()
    {
        return CurrentTurn;
    }
    /// <summary>
    /// This method will return definately a player and the player whos turn it is currently.
    /// </summary>
    /// <returns></returns>
    public Player GetCurrentTurnPlayer()
    {
        return GetPlayerObject(CurrentTurn);
    }

    /// <summary>
    /// Ends the current turn for every player and starts the next one. Offline, the argument is the
    /// player who just acted and the next seat is computed. Online, it is already the new turn
    /// holder sent by the server. It also clears highlights and glow, checks the user's hand,
    /// resets each player's turn, and starts or binds the timer.
    /// </summary>
    public void SwitchTurn(int playerIdWhosTurn)
    {
        // The hand the server last sent is checked against the user's cards on every turn change,
        // while any such hand is stored.
        if (userCardsForValidations != null && userCardsForValidations.Length > 0 && GetMyPlayerObject() != null)
        {
            GetMyPlayerObject().ValidateUserCards(userCardsForValidations);
        }
        // Uses the id as passed in, before the offline conversion below, so offline the history
        // screen closes when the user has just acted.
        if (playerIdWhosTurn == GlobalGameManager.USER_ID)
        {
            _GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.OpenCardHistory);
        }
        _GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.MessageScreen);
        ToggleCardHighLight(false, CardType.DiscardedCard, true);
        ToggleCardGlowEffect(false);
        if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {
            playerIdWhosTurn = GetNextPlayersId(playerIdWhosTurn);
        }
        else
        {
            GetMyPlayerObject().ValidateCards();
        }

        // Every player's turn state is reset before the new holder's OnTurnStarted.
        for (int i = 0; i < matchData.players.Count; i++)
        {
            matchData.players[i].ResetTurn();
        }

        CurrentTurn = playerIdWhosTurn;
        Player player = GetPlayerObject(CurrentTurn);
        if (player != null)
        {
            if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
            {
                _GamePlayManager.Timer.ToggleTimer(true, player.GetTurnMissCount() > 0, player.GetTimerText(), player.GetTimerBar(), OnTurnTimeEnded);
            }
            else
                _GamePlayManager.Timer.SetTimerText(player.GetTimerText(), player.GetTimerBar());
            player.OnTurnStarted();
        }
        else
        {
            Debug.LogError("Null reference exception found plyer is null..");
        }

        // After each switch the cards manager checks how many cards remain in the deck.
        _GamePlayManager.CardsManager.CheckAvailableCardsInDeck();
    }

    /// <summary>
    /// Returns true only when the block pop-up is closed, the user has a player object, and that
    /// object's action is PickCard, which is the start of the user's turn.
    /// </summary>
    public bool CanUseDropHere()
    {
        if (IsUserBlockPopUpActive())
        {
            Debug.LogError("Block PopUp active cannot use drop button here..");
            return false;
        }
        Player player = GetPlayerObject(GlobalGameManager.USER_ID);
        if (player != null)
        {
            if (player.GetPlayerAction() == PlayerAction.PickCard)
            {
                return true;
            }

            return false;
        }
        else
        {
            Debug.LogError("Null reference exception found plyer is null..");
            return false;
        }
    }

    /// <summary>
    /// This method is called only if this user has not completed his turn and time will up..
    /// </summary>
    public void OnTurnTimeEnded()
    {
        // Completes the turn holder's turn as unfinished (false) and clears the glow. Offline it
        // is passed to Timer.ToggleTimer as the expiry callback.
        Player player = GetPlayerObject(CurrentTurn);
        if (player != null)
        {
            player.OnTurnCompleted(false);
        }
        ToggleCardGlowEffect(false);
    }

    /// <summary>
    /// A linear search by user id. It returns null and logs an error when the match data is not
    /// ready or the id is absent.
    /// </summary>
    public Player GetPlayerObject(int id)
    {
        if (matchData != null && matchData.players != null)
        {
            for (int i = 0; i < matchData.players.Count; i++)
            {
                if (matchData.players[i].GetPlayerData().userId == id)
                {
                    return matchData.players[i];
                }
            }
        }
        Debug.LogError("Null Reference Exception in GetPlayerObject InGAmeuiManager ");
        return null;
    }

    /// <summary>
    /// The same search keyed by socket id, which ParsePlayerData fills from the optional "socketId"
    /// field.
    /// </summary>
    public Player GetPlayerObject(string socketId)
    {
        if (matchData != null && matchData.players != null)
        {
            for (int i = 0; i < matchData.players.Count; i++)
            {
                if (matchData.players[i].GetPlayerData().socketId == socketId)
                {
                    return matchData.players[i];
                }
            }
        }
        Debug.LogError("Null Reference Exception in GetPlayerObject player object is null ");
        return null;
    }

    /// <summary>
    /// Like GetPlayerObject, but for the user and without logging, so it can be called before any
    /// players exist.
    /// </summary>
    public Player GetMyPlayerObject()
    {
        if (matchData != null && matchData.players != null)
        {
            for (int i = 0; i < matchData.players.Count; i++)
            {
                if (matchData.players[i].GetPlayerData().userId == GlobalGameManager.USER_ID)
                {
                    return matchData.players[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// True only when a player holds CurrentTurn and that player's id is the user's.
    /// </summary>
    public bool IsOurPlayerTurn()
    {
        if (GetPlayerObject(CurrentTurn) == null)
            return false;

        if (GetPlayerObject(CurrentTurn).GetPlayerData().userId == GlobalGameManager.USER_ID)
            return true;

        return false;
    }

    /// <summary>
    /// The flag is read and written only through this getter and SetRefreshingAndValidating.
    /// </summary>
    public bool GetRefreshingAndValidating() {

        return isRefreshingAndValidating;
    }

    public void SetRefreshingAndValidating(bool isValidating)
    {
        isRefreshingAndValidating = isValidating;
    }

    public void ToggleTableCards(bool isShow)
    {
        tableCardsParent.gameObject.SetActive(isShow);
    }

    /// <summary>
    /// Rejects only CardType.NULL. Any other value indexes tableCards directly, so it must be a
    /// valid slot.
    /// </summary>
    public GameObject GetTableCards(CardType cardType)
    {
        if(cardType == CardType.NULL)
        {
            Debug.LogError("Index Out of range exception table card not found = "+cardType);
            return null;
        }

        return tableCards[(int)cardType];
    }

    /// <summary>
    /// The entry point after the user drags or taps a pile. From the second turn on, a joker on the
    /// discard cannot be picked: GetTotalTurnCount returns the stored count plus one, so the check
    /// passes once the stored count is 1 or more. Actions are also refused while the SendCard
    /// screen is open.
    /// </summary>
    public void OnPlayerActionCompleted(PlayerAction playerAction, CardType tableCardType, Card cardToPut = null)
    {
        if(_GamePlayManager.InGameManager.GetTotalTurnCount() > 1 && playerAction == PlayerAction.PickCard && tableCardType == CardType.DiscardedCard && _GamePlayManager.CardsManager.IsJokerOnDiscardedCard())
        {
            Debug.LogError("Cannot take joker card");
            return;
        }
        ToggleCardGlowEffect(false);
        if (_GamePlayManager.InGameUiManager.IsScreenActive(InGameScreens.SendCard))
        {
            Debug.LogError("Send Card Screen IsActive Hence cannot drop card");
            return;
        }
        StartCoroutine(WaitAndShowCardAnimations(playerAction, tableCardType, cardToPut));
    }

    /// <summary>
    /// Pick branch: spawns a copy from the chosen pile, tells the server, removes it from the
    /// discard, adds it to the hand and sets the action to PutCard. Put branch: a discard moves and
    /// scores the card, then after 0.4 s updates the pile and history and destroys the copy. A
    /// finish asks for confirmation and, if accepted, starts the show.
    /// </summary>
    IEnumerator WaitAndShowCardAnimations(PlayerAction playerAction, CardType tableCardType, Card cardToPut = null)
    {
        if (playerAction == PlayerAction.PickCard)
        {
            Card card = null;
            _GamePlayManager.InGameUiManager.ToggleDropButton(false);
            if (tableCardType == CardType.Stack || tableCardType == CardType.DiscardedCard)
            {
                // The copy is drawn on the user's next card layer so it sits above the existing
                // hand.
                card = _GamePlayManager.CardsManager.SpawnCard(cardsPrefab, tableCards[(int)tableCardType].transform,
                    _GamePlayManager.CardsManager.GetCardFrom(tableCardType), allCardsParent, GetMyPlayerObject().GetNextCardLayer(), true);
                // Online, the server is told which card was taken and from which pile before the
                // local hand changes.
                if (GlobalGameManager.instance.GetGameMode() != GameMode.OFFLINE)
                    _GamePlayManager.SocketController.SendCardGetRequest(card.GetCardData().serverCardObject, tableCardType);

                if (tableCardType == CardType.DiscardedCard)
                {
                    _GamePlayManager.CardsManager.TakeOutDiscardedCard();
                }

                card.ResetScale();
                // After a pick, the drag handler and the player expect a put. That action is what
                // makes ToggleCardHighLight and OnSelectCard offer the discard options.
                _GamePlayManager.DragHandller.SetPlayerAction(PlayerAction.PutCard);
                GetMyPlayerObject().PickCard(card, tableCardType);
                GetMyPlayerObject().ResetCardLayer();
                GetMyPlayerObject().SetCardGroupPos(true);
                _GamePlayManager.PlayCardMoveSound();

                if (GetMyPlayerObject().GetSelectedCardCount() == 1 && playerAction == PlayerAction.PutCard)
                {
                    _GamePlayManager.InGameUiManager.ToggleScreen(InGameScreens.DiscardPopUp, true);
                }
                // Re-evaluates the current selection with the player's new action so the matching
                // pop-up shows.
                OnSelectCard(null, GetMyPlayerObject().GetPlayerAction());

                // History records a pick (true) from this pile by the user.
                _GamePlayManager.DiscardedCardHistoryManager.UpdateDiscardedCardHistory(true, tableCardType, card.GetCardData(),GetMyPlayerObject().GetPlayerData().userId);
            }
            else
            {
                Debug.LogError("Null Reference Exception Found Card is null in InGameManager.WaitAndShowCardAnimations tableCardType = " + tableCardType);
            }
        }
        else if (playerAction == PlayerAction.PutCard)
        {
            if (cardToPut != null)
            {
                bool isCardShow = false;
                if (tableCardType == CardType.DiscardedCard)
                {
                    // Online, the drop request carries the hand's points computed during a drop.
                    // With isSendToServer false and the mid-turn flag true, that call adds no
                    // wrong-show or drop tag, forces no maximum and sends nothing itself.
                    GetMyPlayerObject().PutCard(cardToPut);
                    if (GlobalGameManager.instance.GetGameMode() != GameMode.OFFLINE)
                        _GamePlayManager.SocketController.SendCardDropRequest(cardToPut.GetCardData().serverCardObject,
                            CalculateCardPointsForSubmission(false, false, true));

                    _GamePlayManager.PlayCardMoveSound();
                    cardToPut.Move(tableCards[(int)CardType.DiscardedCard].transform.position, 0.3f);
                    cardToPut.Scale(tableCards[(int)CardType.DiscardedCard].transform.localScale.x, 0.3f);
                }
                else if (tableCardType == CardType.FinishCard)
                {
                    // isWaitForResult is set by either button, and the coroutine waits for it. The
                    // card is unselected and the hand regrouped before the dialog, so a cancel
                    // leaves the hand as it was.
                    bool isWaitForResult = false;
                    cardToPut.UnSelectCard(false);
                    GetMyPlayerObject().SetCardGroupPos(true);
                    _GamePlayManager.InGameUiManager.ShowInGameMessage("Are you sure you wanted to show cards?", () =>
                    {
                        // Auto-sort is turned off and its button hidden so the hand order cannot
                        // change during submission.
                        if (_GamePlayManager.InGameUiManager.IsAutoSortingOn())
                        {
                            _GamePlayManager.InGameUiManager.ToggleAutoSorting();
                        }
                        _GamePlayManager.InGameUiManager.ToggleAutoSortButton(false);
                        // Marks the user as the one who showed first.
                        // CalculateCardPointsForSubmission then tags any positive hand points as
                        // "wrongShow".
                        ToggleCardSubmissionBool(true);
                        GetMyPlayerObject().PutCard(cardToPut);
                        // The hand, without the shown card, is flagged as a wrong show before
                        // sending if it still scores points.
                        if (_GamePlayManager.AIBrainScript.CalculateCardPoints(GetMyPlayerObject().GetAllCardsGroup()).totalCardGroupPoint > 0)
                        {
                            GetMyPlayerObject().ToggleWrongShow(true);
                        }
                        cardToPut.GetComponent<BoxCollider2D>().enabled = false;
                        if (GlobalGameManager.instance.GetGameMode() != GameMode.OFFLINE)
                        {
                            // A new ServerCardObject is built from the card's own, and is sent
                            // with the player's latest card action.
                            ServerCardObject serverCardPut = new ServerCardObject(cardToPut.GetCardData().serverCardObject);

                            _GamePlayManager.SocketController.SendShowCardRequest(serverCardPut, GetMyPlayerObject().GetLatestCardAction());

                        }

                        cardToPut.Move(tableCards[(int)CardType.FinishCard].transform.position, 0.3f);
                        cardToPut.Scale(tableCards[(int)CardType.FinishCard].transform.localScale.x, 0.3f);

                        if(GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
                        {
                            // Offline, the turn timer is stopped so expiry cannot end the turn
                            // during the show.
                            _GamePlayManager.Timer.ToggleTimer(false);
                        }

                        isCardShow = true;
                        isWaitForResult = true;
                        _GamePlayManager.InGameUiManager.DestroyOldScreen(UIScreenLayers.LAYER_3);
                        // Lets OnCorrectShowCountDownFound forward countdowns to the submission
                        // manager.
                        isMeShowingCard = true;
                        
                    }, () =>
                    {
                        isCardShow = false;
                        isWaitForResult = true;
                        _GamePlayManager.InGameUiManager.DestroyOldScreen(UIScreenLayers.LAYER_3);
                    }, "Finish", "Yes", "No");
                    
                    yield return new WaitUntil(()=>isWaitForResult);

                    // On "No", the card stays in the hand, highlights clear, and the coroutine
                    // ends before the turn is completed, so the user still has to discard.
                    if (!isCardShow)
                    {
                        ToggleCardHighLight(false, CardType.DiscardedCard,true);
                        yield break;
                    }
                }
                else
                {
                    Debug.LogError("Unahandled Card Put Destination Found.. destination = " + tableCardType + "   in InGameManager.WaitAndShowCardAnimations ");
                }

                // The 0.4 s wait outlasts the 0.3 s move and scale tweens, so the card has landed
                // before the piles change.
                yield return new WaitForSeconds(0.4f);

                if (tableCardType == CardType.DiscardedCard)
                {
                    _GamePlayManager.CardsManager.SetDiscardedCard(cardToPut.GetCardData(),true);
                    _GamePlayManager.DiscardedCardHistoryManager.UpdateDiscardedCardHistory(false, tableCardType, cardToPut.GetCardData(), GetMyPlayerObject().GetPlayerData().userId);
                }
                else if (tableCardType == CardType.FinishCard)
                {
                    // A show moves the match to CARD_SUBMISSION and opens SendCard. The shown card
                    // object stays on the finish slot rather than being destroyed.
                    SetInGameState(InGameState.CARD_SUBMISSION);
                    _GamePlayManager.InGameUiManager.ToggleScreen(InGameScreens.SendCard, true);
                }
                
                if (tableCardType != CardType.FinishCard)
                {
                    Destroy(cardToPut.gameObject);
                }
                _GamePlayManager.DragHandller.SetPlayerAction(PlayerAction.NULL);
                // Completes the turn as finished, passing whether it ended with a show.
                GetMyPlayerObject().OnTurnCompleted(true, isCardShow);
                GetMyPlayerObject().SetCardGroupPos(true);
                OnSelectCard(null, PlayerAction.NULL);
            }
            else
            {
                Debug.LogError("Null Reference Exception picked card is null in WaitAndShowCardAnimations");
            }
        }

        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Skips the user's own id, because that card was already moved by WaitAndShowCardAnimations,
    /// and skips unknown players. The id string is parsed as an int, which throws on text that is
    /// not numeric.
    /// </summary>
    void ShowFinishCardAnimation(string userId, CardData card)
    {
        if (userId == GlobalGameManager.USER_ID + "")
            return;
        Player user = GetPlayerObject(int.Parse(userId));
        if (user == null)
            return;
        StartCoroutine(WaitAndShowFinishCardAnimation(user, card));
    }

    /// <summary>
    /// Spawns the shown card at the finish slot, sends it to the showing player's hand position,
    /// then one frame later moves it to the finish slot over 0.3 s. The object is kept in
    /// finishedCard.
    /// </summary>
    IEnumerator WaitAndShowFinishCardAnimation(Player user, CardData cardData)
    {
        Debug.LogError("Showing Finish card animation");
        Card card = _GamePlayManager.CardsManager.SpawnCard(cardsPrefab, tableCards[(int)CardType.FinishCard].transform,
            cardData, allCardsParent, GetMyPlayerObject().GetNextCardLayer(), true);
        card.GetComponent<BoxCollider2D>().enabled = false;
        finishedCard = card.gameObject;
        card.Move(user.GetCardPos(), 1, false);
        yield return null;
        card.Move(tableCards[(int)CardType.FinishCard].transform.position, 0.3f);
        card.Scale(tableCards[(int)CardType.FinishCard].transform.localScale.x, 0.3f);
    }

    /// <summary>
    /// Stores the user's hand from a player list whose game has started. The array stays until the
    /// next such message replaces it; SwitchTurn reads it.
    /// </summary>
    void ValidateUserCards(JsonData data)
    {
        if (data.Count > 0 && IsGameStarted(data))
        {
            for (int i = 0; i < data[0].Count; i++)
            {
                if (int.Parse(data[0][i]["userId"].ToString()) == GlobalGameManager.USER_ID)
                {
                    userCardsForValidations = new CardData[data[0][i]["cards"].Count];
                    for (int j = 0; j < data[0][i]["cards"].Count; j++)
                    {
                        userCardsForValidations[j] = CardsManager.ParseCardData(data[0][i]["cards"][j]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the height of the user's hand position.
    /// </summary>
    public float GetSelectedCardPosY()
    {
        return GetMyPlayerObject().GetCardPos().y;
    }

    /// <summary>
    /// Called during a drag. It finds the hand card nearest the dragged card, counting only cards
    /// closer than the drag's distance from its start. For example, after a 2-unit drag with cards
    /// 1.5 and 0.8 away, the 0.8 card wins. The card is then reinserted at that index; with no such
    /// card it snaps back.
    /// </summary>
    public Card MakeSpaceForCard(Card card, Vector2 cardInitialPos, int cardInitialLayer, Card previousNearestCard)
    {
        if (card == null)
        {
            Debug.LogError("Null Reference exception found card is null");
            return null;
        }

        Vector3 targetPos = Vector3.zero;
        int indexToBeChanged = -1;


        List<Card> cardOnHand = GetMyPlayerObject().GetCards();
        float distance = Vector2.Distance(card.gameObject.transform.position, cardInitialPos);

        Card nearestCard = null;
        int groupId = card.GetGroupId();

        for (int i = 0; i < cardOnHand.Count; i++)
        {
            cardOnHand[i].ToggleCardSpace(false);
            if (card != cardOnHand[i])
            {
                float tempDistance = Vector2.Distance(card.gameObject.transform.position, cardOnHand[i].gameObject.transform.position);
                if (tempDistance < distance)
                {
                    indexToBeChanged = i;
                    targetPos = cardOnHand[i].gameObject.transform.position;
                    distance = tempDistance;
                    // The group id follows each closer candidate, so it ends as the nearest card's
                    // group.
                    card.SetGroupId(cardOnHand[i].GetGroupId());
                    nearestCard = cardOnHand[i];
                }
            }
        }

        // When the nearest card is the same as on the previous call, the original group is
        // restored and nothing is reordered. This keeps the hand from reshuffling on every drag
        // frame.
        if(previousNearestCard != null && nearestCard != null && previousNearestCard == nearestCard)
        {
            card.SetGroupId(groupId);
            return nearestCard;
        }

        if (indexToBeChanged >= 0 && indexToBeChanged < cardOnHand.Count)
        {
            if (!GetMyPlayerObject().RemoveCard(card))
            {
                Debug.LogError("Unable to remove card in InGameManager.OnCardDragComplete ");
            }
            GetMyPlayerObject().InsertCard(card, indexToBeChanged);
            GetMyPlayerObject().ResetCardLayer();
            GetMyPlayerObject().SetCardGroupPos(true);
        }
        else
        {
            card.Move(cardInitialPos, 0.3f);
            card.SetLayer(cardInitialLayer);
        }

        return nearestCard;
    }

    /// <summary>
    /// Runs on release with the same nearest-card rule, but only when the card moved at most 3.5
    /// units vertically. That distance is fixed for the whole drag, so a 4-unit vertical move
    /// rejects every candidate and the card returns to its start.
    /// </summary>
    public void OnCardDragComplete(Card card, Vector2 cardInitialPos, int cardInitialLayer)
    {
        if (card == null)
        {
            Debug.LogError("Null Reference exception found card is null");
            return;
        }

        Vector2 targetPos = Vector3.zero;
        int indexToBeChanged = -1;


        List<Card> cardOnHand = GetMyPlayerObject().GetCards();
        float distance = Vector2.Distance(card.gameObject.transform.position, cardInitialPos);
        float moveYDistance = Vector2.Distance(new Vector2(0, card.gameObject.transform.position.y), new Vector2(0, cardInitialPos.y));

        for (int i = 0; i < cardOnHand.Count; i++)
        {
            cardOnHand[i].ToggleCardSpace(false);
            if (card != cardOnHand[i])
            {
                float tempDistance = Vector2.Distance(card.gameObject.transform.position, cardOnHand[i].gameObject.transform.position);
                if (tempDistance < distance && moveYDistance <= 3.5f)
                {
                    indexToBeChanged = i;
                    targetPos = cardOnHand[i].gameObject.transform.position;
                    distance = tempDistance;
                    card.SetGroupId(cardOnHand[i].GetGroupId());

                }
            }
        }

        if (indexToBeChanged >= 0 && indexToBeChanged < cardOnHand.Count)
        {
            if (!GetMyPlayerObject().RemoveCard(card))
            {
                Debug.LogError("Unable to remove card in InGameManager.OnCardDragComplete ");
            }
            GetMyPlayerObject().InsertCard(card, indexToBeChanged);
            GetMyPlayerObject().ResetCardLayer();
            // Unlike MakeSpaceForCard, it regroups with false.
            GetMyPlayerObject().SetCardGroupPos(false);
        }
        else
        {
            card.Move(cardInitialPos, 0.3f);
            card.SetLayer(cardInitialLayer);
        }
    }

    public void HideCardActionPopUps()
    {
        _GamePlayManager.InGameUiManager.DestroyOldScreen(UIScreenLayers.LAYER_2);
    }

    /// <summary>
    /// Toggles the card's selection unless it is submitted, then picks the pop-up by the number of
    /// selected cards. None closes layer 3. One shows the discard pop-up only during PutCard. Two
    /// or more show the group pop-up. A null card just re-evaluates.
    /// </summary>
    public void OnSelectCard(Card card, PlayerAction playerAction)
    {
        SoundManager.instance.PlayClickSound();
        if (card != null)
        {
            if (card.ISSubmited())
            {
                Debug.LogError("This card is submited cannot ToggleCardSelection.");
                return;
            }
            card.ToggleCardSelection();
        }

        int selectedCardCount = GetMyPlayerObject().GetSelectedCardCount();

        if (selectedCardCount <= 0)
        {
            _GamePlayManager.InGameUiManager.DestroyOldScreen(UIScreenLayers.LAYER_3);
            return;
        }

        if (selectedCardCount == 1)
        {
            if (playerAction == PlayerAction.PutCard)
            {

                _GamePlayManager.InGameUiManager.ToggleScreen(InGameScreens.DiscardPopUp, true);
            }
            else
            {
                _GamePlayManager.InGameUiManager.DestroyOldScreen(UIScreenLayers.LAYER_3);
            }
        }
        else
        {
            _GamePlayManager.InGameUiManager.ToggleScreen(InGameScreens.GroupPopUp, true);
        }
    }

    /// <summary>
    /// Finds the player's position in the turn order, then steps backwards up to Count-1 seats,
    /// skipping players who dropped or showed wrongly. With order [11, 22, 33], input 11 starts at
    /// 0 and checks 33, then 22. If none qualify, the user's own id is returned.
    /// </summary>
    int GetPreviousPlayerId(int index)
    {
        for (int i = 0; i < onlinePlayersTurnOrder.Count; i++)
        {
            if (index == onlinePlayersTurnOrder[i])
            {
                // The parameter is reused: from here on it holds a position, no longer an id.
                index = i;
                break;
            }
        }

        for (int i = 1; i < onlinePlayersTurnOrder.Count; i++)
        {
            index--;
            if (index < 0)
                index = onlinePlayersTurnOrder.Count - 1;

            Player player = GetPlayerObject(GetPlayerIdFromPlayerOrder(index));
            if (player == null)
                continue;

            if (!player.IsDrop() && !player.IsWrongShow())
                return GetPlayerIdFromPlayerOrder(index);
        }
        return GlobalGameManager.USER_ID;
    }

    /// <summary>
    /// Steps back reductant-1 times from `from`, wrapping below 0 to lastIndex. With from 0,
    /// reductant 3 and lastIndex 4, it goes 0 to 4 to 3 and returns 3. A reductant of 1 or less
    /// returns `from` unchanged.
    /// </summary>
    int GetReducedIndex(int from,int reductant,int lastIndex)
    {
        int reducedIndex = from;
        for(int i = 1; i < reductant; i++)
        {
            reducedIndex--;
            if (reducedIndex < 0)
                reducedIndex = lastIndex;
        }
        return reducedIndex;
    }

    /// <summary>
    /// Maps a seat position to a user id. A position outside the list logs an error and returns the
    /// position itself, which callers then use as an id.
    /// </summary>
    int GetPlayerIdFromPlayerOrder(int index)
    {
        for (int i = 0; i < onlinePlayersTurnOrder.Count; i++)
        {
            if (index == i)
            {
                return onlinePlayersTurnOrder[i];
            }
        }
        Debug.LogError("Player Turn Id Not Found from index = "+index);
        return index;
    }

    // This Method is called when some another player has taken the card..
    public void ShowOpponentCardAnimation(int playerId, CardType cardType,
        CardData stackCardData, CardData discardedCardData, bool isShowCardGetAnimation,CardData oldOpenCard = null)
    {
        // Used for opponents' picks and for their drops or shows, chosen by
        // isShowCardGetAnimation.
        StartCoroutine(WaitAndShowOpponentCardAnimation(playerId, cardType, stackCardData, discardedCardData, isShowCardGetAnimation,oldOpenCard));
    }

    /// <summary>
    /// When isShowCardGetAnimation is true, the event is a pick: a copy flies from the pile to the
    /// player's hand and the piles update at once. When false, it is a drop or show: a copy grows
    /// from the player's spawn point onto the pile, and the piles update after 0.12 s. Each copy is
    /// destroyed after 0.4 s.
    /// </summary>
    IEnumerator WaitAndShowOpponentCardAnimation(int playerId, CardType cardPickedFrom,
        CardData stackCardData, CardData discardedCardData, bool isShowCardGetAnimation,CardData oldOpenCard)
    {
        Player player = GetPlayerObject(playerId);
        CardData card;
        bool isFromDiscardedCard = false;

        if (cardPickedFrom == CardType.DiscardedCard)
        {
            card = discardedCardData;
            isFromDiscardedCard = true;
        }
        else
        {
            card = stackCardData;
            isFromDiscardedCard = false;
        }

        if (isShowCardGetAnimation)
        {
            if (player != null)
            {
                // The copy is drawn on layer 100 so it passes above the hands and piles.
                Card animatedCard = _GamePlayManager.CardsManager.SpawnCard(cardsPrefab, GetTableCards(cardPickedFrom).transform,
                card, allCardsParent, 100, isFromDiscardedCard, true);

                if (animatedCard != null)
                {
                    _GamePlayManager.PlayCardMoveSound();
                    animatedCard.Move(player.GetCardPos(), 0.3f);
                    Destroy(animatedCard.gameObject, 0.4f);
                }
                else
                {
                    Debug.LogError("Null Reference Exception found card is null in WaitAndShowOpponentCardAnimation while showing card get animation");
                }

                _GamePlayManager.DiscardedCardHistoryManager.UpdateDiscardedCardHistory(true, cardPickedFrom, card, player.GetPlayerData().userId);

            }
            else
            {
                Debug.LogError("Null Reference Exception found player object is null in ShowOpponentCardAnimation id is = " + playerId + "   while showing card get animation");
            }
        }
        else
        {
            if (player != null)
            {
                Card animatedCard = _GamePlayManager.CardsManager.SpawnCard(cardsPrefab, player.GetCardSpawnTransform(),
                    card, allCardsParent, 100, isFromDiscardedCard, true);
                // The copy starts at zero scale, then is reset and tweened to the pile's scale, so
                // it appears to grow out of the player.
                animatedCard.transform.localScale = Vector3.zero;
                animatedCard.gameObject.name = "opponnetCard";

                if (animatedCard != null)
                {
                    animatedCard.Move(GetTableCards(cardPickedFrom).transform.position, 0.3f);
                    _GamePlayManager.PlayCardMoveSound();
                    animatedCard.ResetScale();
                    animatedCard.Scale(GetTableCards(cardPickedFrom).transform.localScale.x, 0.3f);
                    Destroy(animatedCard.gameObject, 0.4f);
                }
                else
                {
                    Debug.LogError("Null Reference Exception found card is null in WaitAndShowOpponentCardAnimation while showing card drop aniamtion ");
                }

                // A drop onto the finish slot is an opponent's show. It is marked as a wrong show
                // when their best points are positive, SendCard opens, and the discard history is
                // left untouched.
                if (cardPickedFrom == CardType.FinishCard)
                {
                    if (player.GetBestCardCalculatedPoint() > 0)
                    {
                        player.ToggleWrongShow(true);
                    }
                    _GamePlayManager.InGameUiManager.ToggleScreen(InGameScreens.SendCard, true);
                }
                else
                {
                    _GamePlayManager.DiscardedCardHistoryManager.UpdateDiscardedCardHistory(false, cardPickedFrom, card, player.GetPlayerData().userId);
                }

            }
            else
            {
                Debug.LogError("Null Reference Exception found player object is null in ShowOpponentCardAnimation id is = " + playerId + "   while showing card drop animation.");
            }
        }

        if (isShowCardGetAnimation)
        {
            if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
            {
                // Offline, a pick from the discard just removes the top card. Online, the server's
                // state is applied instead: the previous open card after a discard pick, or the
                // new stack and discard after a stack pick.
                if (cardPickedFrom == CardType.DiscardedCard)
                    _GamePlayManager.CardsManager.TakeOutDiscardedCard();
            }
            else
            {
                if (cardPickedFrom == CardType.DiscardedCard)
                {
                    _GamePlayManager.CardsManager.SetDiscardedCard(oldOpenCard, true);
                }
                else
                {
                    _GamePlayManager.CardsManager.SetCardStack(stackCardData);
                    _GamePlayManager.CardsManager.SetDiscardedCard(discardedCardData, true);
                }
            }
        }

        yield return new WaitForSeconds(0.12f);

        if (!isShowCardGetAnimation)
        {
            // After a drop, offline play shows the oldOpenCard argument as the discard, while
            // online play applies the server's stack and discard.
            if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
            {
                _GamePlayManager.CardsManager.SetDiscardedCard(oldOpenCard, true);
            }
            else
            {
                _GamePlayManager.CardsManager.SetCardStack(stackCardData);
                _GamePlayManager.CardsManager.SetDiscardedCard(discardedCardData, true);
            }
        }
    }
    
    /// <summary>
    /// Asks the main menu controller to refresh the balance.
    /// </summary>
    public void UpdateCoins()
    {
        MainMenuController.instance.RefreshBalance();
    }

    /// <summary>
    /// A Login response refreshes the stored player details. For an online game that is not a
    /// points game, if the balance did not change (compared as truncated ints), the room's entry
    /// amount is subtracted locally. For example, 500 before and after with an entry of 50 gives
    /// "450.00". Other request types only log.
    /// </summary>
    public void OnServerResponseFound(RequestType requestType, string serverResponse, bool isShowErrorMessage, string errorMessage)
    {
        if (requestType == RequestType.Login)
        {

            // Any error message or an empty body abandons the update.
            if (errorMessage.Length > 0 || serverResponse.Length <= 0)
            {
                Debug.LogError("Coin Updatation failed.");
                return;
            }
            else
            {
                JsonData jsonData = JsonMapper.ToObject(serverResponse);

                if (jsonData["status"].Equals(true))
                {
                    PlayerPersonalDetails playerPersonalDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();
                    // UpdateData fills this same stored object, so the old balance is read first.
                    string prevPoints = playerPersonalDetails.gamePoints[0];
                    playerPersonalDetails.UpdateData(jsonData);

                    if (GlobalGameManager.instance.GetGameMode() != GameMode.OFFLINE && _GamePlayManager.RoomData.gameTypeEnum != GameType.POINTS)
                    {
                        int prevBal = (int)float.Parse(prevPoints);
                        int currentBal = (int)float.Parse(playerPersonalDetails.gamePoints[0]);
                        if (prevBal == currentBal)
                        {
                            float balance = float.Parse(playerPersonalDetails.gamePoints[0]);
                            balance -= float.Parse(_GamePlayManager.RoomData.requireAmountForEntry.ToString());
                            playerPersonalDetails.gamePoints[0] = balance.ToString("0.00");
                        }
                    }

                    GlobalGameManager.instance.SetPlayerPersonalDetails(playerPersonalDetails);
                    _GamePlayManager.InGameUiManager.UpdateAvailableCoinsText();
                }
            }
        }
        else if (requestType == RequestType.UpdateSessionTables)
        {
            Debug.Log("Update session table response found = " + serverResponse);
        }
        else
        {
            Debug.LogError("Unexpected Request type found = " + requestType);
        }
    }

    /// <summary>
    /// Refuses a second toss while one is running. The running flag stays set well past the visible
    /// animation.
    /// </summary>
    void ShowTossAnimation(JsonData data)
    {
        if (!isTossAnimationRunning)
        {
            StartCoroutine(WaitAndShowTossAnimation(data));
        }
        else
        {
            Debug.LogError("Cannot run double coroutine because its already running coroutine = WaitAndShowTossAnimation");
        }
    }

    bool isTossAnimationRunning = false;

    /// <summary>
    /// After a 2 s delay, each toss entry gets a card flying to its seat, the highest card wins,
    /// and the winner is announced. The message clears after 5 s, and the running flag is held 10 s
    /// more, about 17 s in all.
    /// </summary>
    IEnumerator WaitAndShowTossAnimation(JsonData data)
    {
        isTossAnimationRunning = true;
        yield return new WaitForSeconds(2f);
        float animationDuration = 5f;

        playerDealerOrder = data;

        if (boardParent.childCount > 0)
        {
            Transform tableTransform = boardParent.GetChild(0);
            // The layout needs at least as many seats as there are toss entries.
            if(tableTransform.childCount >= data[0]["arrayTurn"].Count)
            {
                int anotherPlayerUiIndex = 1;

                GameObject highRankCard = null;
                CardData highRankCarddata = null;
                string dealerName = "";
                
                _GamePlayManager.PlayCardMoveSound();
                for (int i = 0; i < data[0]["arrayTurn"].Count; i++)
                {
                    int cardNumber = int.Parse(data[0]["arrayTurn"][i]["num"].ToString());
                    int cardType = int.Parse(data[0]["arrayTurn"][i]["type"].ToString());

                    // Server numbers start at 2, so num 2 maps to index 0 and num 14 to 12. Values
                    // outside that range are clamped and logged. The type is shifted the same way,
                    // from 1..4 to 0..3.
                    cardNumber -= 2;
                    if (cardNumber < 0)
                    {
                        cardNumber = 0;
                        Debug.LogError("Card number is not valid for toss animation = " + data[0]["arrayTurn"][i]["num"]);
                    }
                    else if (cardNumber > 12)
                    {
                        Debug.LogError("Card number is not valid for toss animation = " + data[0]["arrayTurn"][i]["num"]);
                        cardNumber = 12;
                    }

                    cardType--;
                    if (cardType < 0)
                    {
                        cardType = 0;
                        Debug.LogError("Card number is not valid for toss animation = " + data[0]["arrayTurn"][i]["type"]);
                    }
                    else if (cardType > 3)
                    {
                        Debug.LogError("Card number is not valid for toss animation = " + data[0]["arrayTurn"][i]["type"]);
                        cardType = 3;
                    }

                    CardData cardData = new CardData();
                    cardData.cardNumber = (CardNumber)cardNumber;
                    cardData.cardIcon = (CardIcon)cardType;
                    cardData.cardsSprite = CardsManager.GetCardSprite(cardData);

                    GameObject tossCard = Instantiate(tossCardPrefab,allCardsParent);
                    tossCard.GetComponent<SpriteRenderer>().sprite = cardData.cardsSprite;
                    tossCard.transform.position = cardsAnimationStartPos.position;
                    // The first card starts as the winner. A later card wins with a higher number
                    // or, on an equal number, a higher type; a full tie keeps the earlier card. So
                    // (10, type 1) loses to (10, type 3), and any 12 beats a 10.
                    if (highRankCard == null)
                    {
                        highRankCard = tossCard;
                        highRankCarddata = cardData;
                        // The name shown is the user name followed directly by the id, or "You"
                        // for the local user.
                        dealerName = data[0]["arrayTurn"][i]["userName"].ToString() + data[0]["arrayTurn"][i]["userId"];
                        if (data[0]["arrayTurn"][i]["userId"].ToString() == GlobalGameManager.USER_ID + "")
                        {
                            dealerName = "You";
                        }
                    }
                    else
                    {
                        if (cardNumber > (int)highRankCarddata.cardNumber)
                        {
                            highRankCard = tossCard;
                            highRankCarddata = cardData;
                            dealerName = data[0]["arrayTurn"][i]["userName"].ToString() + data[0]["arrayTurn"][i]["userId"];
                            if (data[0]["arrayTurn"][i]["userId"].ToString() == GlobalGameManager.USER_ID + "")
                            {
                                dealerName = "You";
                            }
                        }
                        else if ((int)highRankCarddata.cardNumber == cardNumber)
                        {
                            if (cardType > (int)highRankCarddata.cardIcon)
                            {
                                highRankCard = tossCard;
                                highRankCarddata = cardData;
                                dealerName = data[0]["arrayTurn"][i]["userName"].ToString() + data[0]["arrayTurn"][i]["userId"];
                                if (data[0]["arrayTurn"][i]["userId"].ToString() == GlobalGameManager.USER_ID + "")
                                {
                                    dealerName = "You";
                                }
                            }
                        }
                    }

                    Vector3 targetPos = Vector3.zero;
                    Vector3 targetScale = tossCard.transform.localScale;

                    // Seat 0 is the user and other seats follow in order. Seat names are rewritten
                    // from joinedPlayerNames at the same position i, and opponent targets are
                    // lowered by 0.9 units.
                    if (int.Parse(data[0]["arrayTurn"][i]["userId"].ToString()) == GlobalGameManager.USER_ID)
                    {
                        targetPos = tableTransform.GetChild(0).Find("CardAnimationTarget").position;
                        tableTransform.GetChild(0).Find("Name").GetComponent<Text>().text = joinedPlayerNames[i];
                    }
                    else
                    {
                        targetPos = tableTransform.GetChild(anotherPlayerUiIndex).Find("CardAnimationTarget").position;
                        tableTransform.GetChild(anotherPlayerUiIndex).Find("Name").GetComponent<Text>().text = joinedPlayerNames[i];
                        targetPos.y = targetPos.y + -0.9f;
                        anotherPlayerUiIndex++;


                    }

                    tossCard.transform.localScale = Vector3.zero;
                    tossCard.transform.DOMove(targetPos, 0.3f);
                    tossCard.transform.DOScale(targetScale, 0.3f);

                    // Every toss card's first child is hidden here. After the loop, it is shown
                    // again only on the winning card.
                    tossCard.transform.GetChild(0).gameObject.SetActive(false);
                    Destroy(tossCard,animationDuration);
                }

                if (highRankCard != null)
                {
                    highRankCard.transform.GetChild(0).gameObject.SetActive(true);
                    _GamePlayManager.InGameUiManager.ShowTableMessage(dealerName + " have won the toss and will play first");
                }
                else
                {
                    Debug.LogError("Null Reference exception found highrank card is null while showing toss animation");
                }
            }
            else
            {
                Debug.LogError("Null reference exception found cannot show toss animation because all players UI object not found total = "+tableTransform.childCount+ "  require = "+ data[0]["arrayTurn"].Count);
            }
            
        }
        else
        {
            Debug.LogError("Null reference exception found boardParent doesn't have any child to show toss animation");
        }

        yield return new WaitForSeconds(animationDuration);
        _GamePlayManager.InGameUiManager.ShowTableMessage("");
        yield return new WaitForSeconds(10);

        isTossAnimationRunning = false;
    }

    /// <summary>
    /// The offline toss, played only in round 0; later rounds spawn directly. Each player gets a
    /// toss sprite, and the turn holder's is swapped to sprites[0]. The dealer is the seat before
    /// the turn holder. Seats are shown in random order. After 5 s the players spawn, and a further
    /// 3 s pass.
    /// </summary>
    IEnumerator WaitAndShowOfflineTossAnimation(List<AllPlayersCard> playersInGame, int playerIdWhosTurn)
    {
        _GamePlayManager.InGameUiManager.ShowTableMessage("");

        if (_GamePlayManager.RoomData.currentRound == 0)
        {
            allCardsParent.gameObject.SetActive(false);
            List<AllPlayersCard> playerList = new List<AllPlayersCard>();

            Sprite[] sprites = CardsManager.GetCardSpriteForOfflineTossAnimation(playersInGame.Count);
            List<AllPlayersCard> palyers = new List<AllPlayersCard>(playersInGame);

            int playerPos = -1;
            for (int i = 0; i < palyers.Count; i++)
            {
                palyers[i].cardSpriteForTossAnimation = sprites[i];

                // Only an opponent holding the first turn sets playerPos. When the user starts, it
                // stays -1.
                if (palyers[i].playerData.userId == playerIdWhosTurn && playerIdWhosTurn != GlobalGameManager.USER_ID)
                {
                    playerPos = i;
                }
            }

            string playerWhoWillPlayFirstName = "";
            // Only a positive index counts as an opponent starter; otherwise the message names
            // "You". With the starter at index 2, that player gets sprites[0] and player 0 gets
            // sprites[2].
            if (playerPos > 0)
            {
                palyers[playerPos].cardSpriteForTossAnimation = sprites[0];
                palyers[0].cardSpriteForTossAnimation = sprites[playerPos];
                playerWhoWillPlayFirstName = playersInGame[playerPos].playerData.userName;

            }
            else
            {
                playerWhoWillPlayFirstName = "You";
            }


            // With the starter at index 2, index 1 is the dealer. When playerPos is 0 or less, the
            // last entry is the dealer.
            if (playerPos <= 0)
            {
                playersInGame[playersInGame.Count - 1].isDealer = true;

            }
            else
            {
                playersInGame[playerPos - 1].isDealer = true;
            }

            // Draws a random entry without replacement. The i-- keeps i at 0 until the copy is
            // empty, so 3 entries take exactly 3 draws and each appears once.
            for (int i = 0; i < palyers.Count; i++)
            {
                int randomIndex = UnityEngine.Random.Range(0, palyers.Count);
                playerList.Add(palyers[randomIndex]);
                palyers.RemoveAt(randomIndex);
                i--;
            }

            for (int i = 0; i < boardParent.childCount; i++)
            {
                Destroy(boardParent.GetChild(i).gameObject);
            }
            // The layout is chosen by the room's player setting, not by the list length.
            Transform tableTransform = Instantiate(UiTablePrefab[_GamePlayManager.RoomData.players - 2], boardParent).transform;
            int anotherPlayerUiIndex = 1;
            for (int i = 0; i < tableTransform.childCount; i++)
            {
                if (i < playerList.Count)
                {
                    if (playerList[i].playerData.userId == GlobalGameManager.USER_ID)
                    {
                        //user player
                        tableTransform.GetChild(0).gameObject.SetActive(true);
                        tableTransform.GetChild(0).Find("Timer/Bar").GetComponent<Image>().fillAmount = 0;
                        tableTransform.GetChild(0).Find("Message").GetComponent<Text>().text = "";
                        tableTransform.GetChild(0).Find("Number").GetComponent<Text>().text = "";
                        tableTransform.GetChild(0).Find("Name").GetComponent<Text>().text = playerList[i].playerData.userName;
                    }
                    else
                    {
                        //another player
                        tableTransform.GetChild(anotherPlayerUiIndex).gameObject.SetActive(true);
                        tableTransform.GetChild(anotherPlayerUiIndex).Find("Timer/Bar").GetComponent<Image>().fillAmount = 0;
                        tableTransform.GetChild(anotherPlayerUiIndex).Find("Message").GetComponent<Text>().text = "";
                        tableTransform.GetChild(anotherPlayerUiIndex).Find("Number").GetComponent<Text>().text = "";
                        tableTransform.GetChild(anotherPlayerUiIndex).Find("Name").GetComponent<Text>().text = playerList[i].playerData.userName;
                        anotherPlayerUiIndex++;
                    }
                }
                else
                {
                    tableTransform.GetChild(i).gameObject.SetActive(false);
                }
            }

            float animationDuration = 5f;
            if (boardParent.childCount > 0)
            {
                Transform table = boardParent.GetChild(0);
                if (table.childCount >= playerList.Count)
                {
                    int anotherPlayerIndex = 1;

                    _GamePlayManager.PlayCardMoveSound();
                    for (int i = 0; i < playerList.Count; i++)
                    {
                        // Toss cards are parented to this object. The first child is shown only on
                        // the turn holder's card.
                        GameObject tossCard = Instantiate(tossCardPrefab, transform);
                        tossCard.GetComponent<SpriteRenderer>().sprite = playerList[i].cardSpriteForTossAnimation;
                        tossCard.transform.position = cardsAnimationStartPos.position;


                        Vector3 targetPos = Vector3.zero;
                        Vector3 targetScale = tossCard.transform.localScale;

                        if (playerList[i].playerData.userId == GlobalGameManager.USER_ID)
                        {
                            targetPos = table.GetChild(0).Find("CardAnimationTarget").position;
                        }
                        else
                        {
                            targetPos = table.GetChild(anotherPlayerIndex).Find("CardAnimationTarget").position;
                            targetPos.y = targetPos.y + -0.9f;
                            anotherPlayerIndex++;


                        }

                        tossCard.transform.localScale = Vector3.zero;
                        tossCard.transform.DOMove(targetPos, 0.3f);
                        tossCard.transform.DOScale(targetScale, 0.3f);

                        if (playerList[i].playerData.userId == playerIdWhosTurn)
                        {
                            tossCard.transform.GetChild(0).gameObject.SetActive(true);
                        }
                        else
                        {
                            tossCard.transform.GetChild(0).gameObject.SetActive(false);
                        }
                        Destroy(tossCard, animationDuration);
                    }
                    _GamePlayManager.InGameUiManager.ShowTableMessage(playerWhoWillPlayFirstName+" have won the toss and will play first");
                }
            }
            else
            {
                Debug.LogError("Null reference exception found boardParent doesn't have any child to show toss animation");
            }

            yield return new WaitForSeconds(animationDuration);
            _GamePlayManager.InGameUiManager.ShowTableMessage("");

            allCardsParent.gameObject.SetActive(true);
            // The players spawn in the original rotated order, not the shuffled display order.
            // SpawnPlayers replaces the toss layout.
            SpawnPlayers(playersInGame, playerIdWhosTurn);

            yield return new WaitForSeconds(3f);
        }
        else
        {
            allCardsParent.gameObject.SetActive(true);
            SpawnPlayers(playersInGame, playerIdWhosTurn);
        }
    }

    

    /// <summary>
    /// Returns the user's cards from a reconnect response. It returns null on an empty list, after
    /// flushing to a waiting table when the round number differs from the socket's, or when the
    /// game has not started or the user is absent.
    /// </summary>
    public CardData[] ParseUserCardsAfterReconnectig(string serverResponse)
    {
        JsonData jsonData = JsonMapper.ToObject(serverResponse);

        if (jsonData[0].Count > 0)
        {
            if(int.Parse(jsonData[0][0]["matchRound"].ToString()) != _GamePlayManager.SocketController.GetRoundNo())
            {
                FlushGameData(true);
                return null;
            }
        }
        else
        {
            return null;
        }

        if (jsonData.Count > 0 && IsGameStarted(jsonData))
        {
            for (int i = 0; i < jsonData[0].Count; i++)
            {
                if (int.Parse(jsonData[0][i]["userId"].ToString()) == GlobalGameManager.USER_ID)
                {
                    CardData[] cards = new CardData[jsonData[0][i]["cards"].Count];
                    for (int j = 0; j < cards.Length; j++)
                    {
                        cards[j] = CardsManager.ParseCardData(jsonData[0][i]["cards"][j]);
                    }
                    return cards;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Builds a text of "number_icon" entries separated by four spaces.
    /// </summary>
    string PrintCards(CardData[] cards)
    {
        string data = "";
        for(int i = 0; i < cards.Length; i++)
        {
            data += cards[i].cardNumber + "_" + cards[i].cardIcon + "    ";
        }

        return data;
    }

    public void UpdateUserCards(CardData[] reconectingCardsData)
    {
        // Update user matchdata player cards

        if(reconectingCardsData == null || reconectingCardsData.Length == 0)
        {
            return;
        }

        // Brings the local hand in line with the server's by matching number and icon. First,
        // local cards with no match are destroyed, each match using up one server card. Then
        // server cards with no match are spawned. For example, local [X, X, Y] against server [X,
        // Z] keeps one X, destroys the second X and the Y, and adds Z.
        Player player = GetMyPlayerObject();

        if(player != null)
        {
            List<Card> myCards = player.GetAllCards();

            if (myCards != null)
            {
                List<CardData> serverList = new List<CardData>();
                for (int i = 0; i < reconectingCardsData.Length; i++)
                {
                    serverList.Add(reconectingCardsData[i]);
                }

                for (int i = 0; i < myCards.Count; i++)
                {
                    bool isFound = false;

                    for (int j = 0; j < serverList.Count; j++)
                    {
                        if (myCards[i].GetCardData().cardNumber == serverList[j].cardNumber && myCards[i].GetCardData().cardIcon == serverList[j].cardIcon)
                        {
                            isFound = true;
                            serverList.RemoveAt(j);
                            // Moving j past the end stops the inner loop after the first match, so
                            // duplicates are counted one for one.
                            j = serverList.Count + 1;
                        }
                    }

                    if (!isFound)
                    {
                        Destroy(myCards[i].gameObject);
                        // Stepping i back rechecks the card that shifted into this position after
                        // the removal.
                        myCards.RemoveAt(i);
                        i--;
                    }

                }

                // The second pass uses up matches from a copy, so the list being added to is not
                // scanned while it grows.
                List<Card> myAllCards = new List<Card>(myCards);

                for (int i = 0; i < reconectingCardsData.Length; i++)
                {
                    bool isFound = false;

                    for (int j = 0; j < myAllCards.Count; j++)
                    {
                        if (myAllCards[j].GetCardData().cardNumber == reconectingCardsData[i].cardNumber && myAllCards[j].GetCardData().cardIcon == reconectingCardsData[i].cardIcon)
                        {
                            isFound = true;
                            myAllCards.RemoveAt(j);
                            j = myAllCards.Count + 1;
                        }
                    }

                    if (!isFound)
                    {
                        // New cards join group 0 with their picture shown. SetCardGroupPos then
                        // places them.
                        Card newCard = Instantiate(cardsPrefab, allCardsParent).GetComponent<Card>();
                        newCard.Init(reconectingCardsData[i], null, false, _GamePlayManager);

                        myCards.Add(newCard);

                        newCard.SetGroupId(0);
                        newCard.ShowCardPicture(true);
                    }
                }

                player.SetCardGroupPos(true);
            }
        }
    }

    /// <summary>
    /// A rematch restart is flagged when the first list in the response holds more than one entry.
    /// </summary>
    public void OnRematchDetailsFound(string serverResponse)
    {
        if(JsonMapper.ToObject(serverResponse)[0].Count > 1)
        {
            isRestartMatch = true;
        }
        else
        {
            isRestartMatch = false;
        }
    }

    /// <summary>
    /// The online toss plays once per deal. The flag is set even when ShowTossAnimation refuses
    /// because a toss is running.
    /// </summary>
    public void OnTossDataFound(string serverResponse)
    {
        if (!isTossAnimationShowed)
        {
            ShowTossAnimation(JsonMapper.ToObject(serverResponse));
            isTossAnimationShowed = true;
        }
    }

    public void OnBotDataFound(string serverResponse)
    {
        StartCoroutine(WaitAndCalculateBotPoints(serverResponse));
    }

    /// <summary>
    /// Waits 1 s, then checks once a second, up to 10 times, for the wild joker. It then scores the
    /// bot's cards: indexes 0-2, 3-6, 7-9 and 10 onward form four groups. For a winning bot, the
    /// reserve cards are scored the same way. Scores of zero or less are sent as 2.
    /// </summary>
    IEnumerator WaitAndCalculateBotPoints(string serverResponse)
    {
        yield return new WaitForSeconds(1);
        bool isFinished = false;
        int counter = 0;
        int maxCounter = 10;
        while (!isFinished) {
            yield return new WaitForSeconds(1);
            if (_GamePlayManager.CardsManager.GetWildJokerCard() != null)
            {
                BotsCardData cardDataToSend = new BotsCardData();
                isFinished = true;
                JsonData data = JsonMapper.ToObject(serverResponse);
                cardDataToSend.userId = data[0]["userId"].ToString();
                cardDataToSend.reservePoint = 0;
                List<List<Card>> botsCard = new List<List<Card>>();
                botsCard.Add(new List<Card>());
                botsCard.Add(new List<Card>());
                botsCard.Add(new List<Card>());
                botsCard.Add(new List<Card>());

                for (int i = 0; i < data[0]["cards"].Count; i++)
                {
                    CardData cardData = CardsManager.ParseCardData(data[0]["cards"][i]);

                    // Scoring needs Card objects, so each card is spawned, grouped, and destroyed
                    // right after scoring. One card is spawned per frame.
                    Card spawnedCard = _GamePlayManager.CardsManager.SpawnCard(cardsPrefab, allCardsParent,
                        cardData, allCardsParent, 0, false, false);

                    if (i <= 2)
                    {
                        botsCard[0].Add(spawnedCard);
                    }
                    else if (i <= 6)
                    {
                        botsCard[1].Add(spawnedCard);
                    }

                    else if (i <= 9)
                    {
                        botsCard[2].Add(spawnedCard);
                    }
                    else
                    {
                        botsCard[3].Add(spawnedCard);
                    }

                    yield return new WaitForEndOfFrame();
                }

                cardDataToSend.point = _GamePlayManager.AIBrainScript.CalculateCardPoints(botsCard).totalCardGroupPoint;

                for (int i = 0; i < botsCard.Count; i++)
                {
                    for (int j = 0; j < botsCard[i].Count; j++)
                    {
                        Destroy(botsCard[i][j].gameObject);
                    }
                }

                if (data[0]["isWinnerBot"].Equals(true))
                {
                    botsCard = new List<List<Card>>();
                    botsCard.Add(new List<Card>());
                    botsCard.Add(new List<Card>());
                    botsCard.Add(new List<Card>());
                    botsCard.Add(new List<Card>());

                    for (int i = 0; i < data[0]["reserverBotWrongCards"].Count; i++)
                    {

                        CardData cardData = CardsManager.ParseCardData(data[0]["reserverBotWrongCards"][i]);

                        Card spawnedCard = _GamePlayManager.CardsManager.SpawnCard(cardsPrefab, allCardsParent,
                            cardData, allCardsParent, 0, false, false);

                        if (i <= 2)
                        {
                            botsCard[0].Add(spawnedCard);
                        }
                        else if (i <= 6)
                        {
                            botsCard[1].Add(spawnedCard);
                        }

                        else if (i <= 9)
                        {
                            botsCard[2].Add(spawnedCard);
                        }
                        else
                        {
                            botsCard[3].Add(spawnedCard);
                        }

                        yield return new WaitForEndOfFrame();
                    }

                    cardDataToSend.reservePoint = _GamePlayManager.AIBrainScript.CalculateCardPoints(botsCard).totalCardGroupPoint;

                    for (int i = 0; i < botsCard.Count; i++)
                    {
                        for (int j = 0; j < botsCard[i].Count; j++)
                        {
                            Destroy(botsCard[i][j].gameObject);
                        }
                    }
                }

                if (cardDataToSend.point <= 0) //this check added to prevent card show as wrong card show instead of card show
                {
                    cardDataToSend.point = 2;
                }

                if (cardDataToSend.reservePoint <= 0) //this check added to prevent card show as wrong card show instead of card show
                {
                    cardDataToSend.reservePoint = 2;
                }

                _GamePlayManager.SocketController.SendBotCardPoints(cardDataToSend);
            }
            // The counter caps the wait: if the joker never appears, the loop ends after 10 checks
            // without sending anything.
            counter++;
            if(counter >= maxCounter)
            {
                isFinished = true;
            }
        }
    }

    /// <summary>
    /// Forwards the same response to the open-card history and the deck history if each exists; a
    /// missing one only logs.
    /// </summary>
    public void OnDiscardedCardDataFound(string serverResponse)
    {
       if(OpenCardHistoryUIManager.instance != null)
        {
            OpenCardHistoryUIManager.instance.OnServerResponseFound(serverResponse);
        }
        else
        {
            Debug.LogError("Null reference exception found OpenCardHistoryUiManager is null..");
        }

        if (DeckHistory.instance != null)
        {
            DeckHistory.instance.OnServerResponseFound(serverResponse);
        }
        else
        {
            Debug.LogError("Null reference exception found OpenCardHistoryUiManager is null..");
        }
    }

    /// <summary>
    /// Applies only while the game runs. The first and third values are parsed as floats and
    /// truncated, so "12.7" gives 12. A running countdown also closes layer 2 when the result or
    /// SendCard screen is open.
    /// </summary>
    public void OnPlayerCountDownFound(string serverResponse)
    {
        if (_GamePlayManager.SocketController.GetSocketState() != SocketState.Game_Running)
        {
            return;
        }

        JsonData data = JsonMapper.ToObject(serverResponse);
        
        _GamePlayManager.Timer.ShowTimer(
            (int)float.Parse(data[0].ToString()), (int)float.Parse(data[2].ToString()));

        if(_GamePlayManager.InGameUiManager.IsScreenActive(InGameScreens.ResultScreen) || _GamePlayManager.InGameUiManager.IsScreenActive(InGameScreens.SendCard))
        {
            _GamePlayManager.InGameUiManager.DestroyOldScreen(UIScreenLayers.LAYER_2);
        }
    }

    /// <summary>
    /// Users who are out ignore this message. With SendCard open and a submission manager present,
    /// the remaining time is passed on. Otherwise, if the user has not submitted, SendCard opens
    /// and the shower's finish card animates once.
    /// </summary>
    public void OnCardSubmitCountDownFound(string serverResponse)
    {
        if (GetMyPlayerObject() == null || GetMyPlayerObject().IsPlayerOutOfGame())
        {
            return;
        }

        JsonData jsonData = JsonMapper.ToObject(serverResponse);
        int time = int.Parse(jsonData[0].ToString());
        string userIdWhoShowedCard = jsonData[1]["userId"].ToString();
        string actionMessage = "";
        if (jsonData[1].Keys.Contains("playerAction") && jsonData[1]["playerAction"] != null)
        {
            actionMessage = jsonData[1]["playerAction"].ToString();
        }

        Player me = GetMyPlayerObject();
        if(me!=null)
            me.IsPlayerOut();

        CardData card = null;
        // The card may sit directly on the entry or under a "card" key. The first constructor that
        // does not throw is used.
        try
        {
            card = new CardData(jsonData[1]);
        }
        catch
        {
            card = new CardData(jsonData[1]["card"]);
        }
        if (_GamePlayManager.InGameUiManager.IsScreenActive(InGameScreens.SendCard) && _GamePlayManager.CardSubmissionManager != null)
        {
            _GamePlayManager.CardSubmissionManager.ShowRemainingTime(time, userIdWhoShowedCard, actionMessage, card);
        }
        else if (!isCardDataSubmited)
        {
            _GamePlayManager.InGameUiManager.ToggleScreen(InGameScreens.SendCard, true);
            
            if (!isFinishCardShown)
            {
                ShowFinishCardAnimation(jsonData[1]["userId"].ToString(), card);
                isFinishCardShown = true;
            }
        }
    }
    
    /// <summary>
    /// Acts only before a result manager exists and while the user is still in the game. A
    /// countdown is forwarded only when the user showed and has not yet sent cards. Without a
    /// submission manager, SendCard opens if the user is the one who showed.
    /// </summary>
    public void OnCorrectShowCountDownFound(string serverResponse)
    {
        if(_GamePlayManager.ResultManager == null && GetMyPlayerObject() != null && !GetMyPlayerObject().IsPlayerOutOfGame())
        {
            JsonData jsonData = JsonMapper.ToObject(serverResponse);
            int time = int.Parse(jsonData[0].ToString());
            string userIdWhoShowedCard = jsonData[1]["userId"].ToString();
            
            string actionMessage = "";
            if (jsonData[1].Keys.Contains("playerAction") && jsonData[1]["playerAction"] != null)
            {
                actionMessage = jsonData[1]["playerAction"].ToString();
            }

            Player me = GetMyPlayerObject();
            if (me != null)
                me.IsPlayerOut();

            CardData card = null;
            try
            {
                card = new CardData(jsonData[1]);
            }
            catch
            {
                card = new CardData(jsonData[1]["card"]);
            }
            if (isMeShowingCard && !isCardSentToServer)
            {
                if (_GamePlayManager.CardSubmissionManager != null)
                {
                    _GamePlayManager.CardSubmissionManager.OnCorrectShowCountDownFound(time, userIdWhoShowedCard, actionMessage, card);
                }
                else
                {
                    if (userIdWhoShowedCard == GlobalGameManager.USER_ID + "")
                    {
                        _GamePlayManager.InGameUiManager.ToggleScreen(InGameScreens.SendCard, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// An existing result manager shows the winners. Otherwise the result screen opens, unless the
    /// next-match countdown has already reached zero.
    /// </summary>
    public void OnResultFound(string serverResponse)
    {
        if (_GamePlayManager.ResultManager != null)
        {
            _GamePlayManager.ResultManager.ShowWinnersDetails(serverResponse);
        }
        else
        {
            if(TimeForResultScreenToOff == true)
            {
                return;
            }
            _GamePlayManager.InGameUiManager.ToggleScreen(InGameScreens.ResultScreen, true);
        }
    }

    /// <summary>
    /// Each tick clears TimeForResultScreenToOff, and zero sets it. At the end of a game, a player
    /// who clicked rematch flushes, keeps the connection and rejoins. Anyone else flushes with a
    /// connection reset and returns to the previous scene. Between matches, zero flushes without a
    /// reset or a join request.
    /// </summary>
    public void OnNextMatchCountDownFound(string serverResponse, bool isGameOver = false)
    {
        JsonData data = JsonMapper.ToObject(serverResponse);
        int count = int.Parse(data[0].ToString());
        TimeForResultScreenToOff = false;
        if (isGameOver)
        {
            if (_GamePlayManager.ResultManager != null)
            {
                _GamePlayManager.ResultManager.ShowTime("Game ends in " + count + " Second(s)", true, count);
            }

            if (count <= 0)
            {
                TimeForResultScreenToOff = true;
                if (isRestartMatch && isClickedOnRematched)
                {
                    FlushGameData(true, true);
                }
                else if(isClickedOnRematched)
                {
                    FlushGameData(true, true);
                }
                else
                {
                    FlushGameData(false, false);
                    CloseThisTableAndOpenMenu();
                }
                
            }
        }
        else
        {
            if (_GamePlayManager.ResultManager != null)
            {
                _GamePlayManager.ResultManager.ShowTime("Next match will start in " + count, false, count);
            }

            if (count <= 0)
            {
                TimeForResultScreenToOff = true;
                FlushGameData(true, false);
            }
        }
        
    }

    /// <summary>
    /// Applies one server turn update: piles, the old open card, the turn holder and the total turn
    /// count. With no card event it only switches turns. A "get" event animates an opponent's pick,
    /// and a "drop" event animates the previous player's discard before the turn switches.
    /// </summary>
    public void OnNextTurnDataFound(string serverResponse)
    {
        JsonData jsonData = JsonMapper.ToObject(serverResponse);
        CardData stackCardData = new CardData(jsonData[0]["turnAndCard"]["nextcard"]);
        CardData discardedCardData = new CardData(jsonData[0]["turnAndCard"]["openCard"]);
        // The server sends a seat index, which is mapped to a user id through
        // onlinePlayersTurnOrder.
        int playerIdWhosTurn = GetPlayerIdFromPlayerOrder(int.Parse(jsonData[0]["turnAndCard"]["currentTurnIndex"].ToString()));

        CardData oldOpenCard = null;
        // A false oldOpenCard means there is none. The cards manager stores the value either way.
        if (jsonData[0]["turnAndCard"]["oldOpenCard"].Equals(false))
        {
            oldOpenCard = null;
            _GamePlayManager.CardsManager.SetOldDiscardedCard(null);
        }
        else
        {
            oldOpenCard = new CardData(jsonData[0]["turnAndCard"]["oldOpenCard"]);
            _GamePlayManager.CardsManager.SetOldDiscardedCard(oldOpenCard);
        }

        if (jsonData[0]["turnAndCard"]["cardEvent"].Equals(false))
        {
            if (_GamePlayManager.SocketController.GetSocketState() == SocketState.Game_Running)
            {
                SwitchTurn(playerIdWhosTurn);
                GetPlayerObject(playerIdWhosTurn).SetLatestCardAction(jsonData[0]["turnAndCard"]["whichCard"].ToString());
            }
            _GamePlayManager.CardsManager.SetCardStack(stackCardData);

            // The discard shown depends on whichCard. "openCard" with a hand no larger than the
            // normal count shows the new open card, and false or "nextcard" does the same. Any
            // other case falls back to the old open card.
            if (jsonData[0]["turnAndCard"]["whichCard"].ToString() == "openCard" && GetPlayerObject(playerIdWhosTurn).GetCardCount() <= GameConstants.CARDS_COUNT_FOR_PLAYERS)
            {
                _GamePlayManager.CardsManager.SetDiscardedCard(discardedCardData, true);
            }
            else if (jsonData[0]["turnAndCard"]["whichCard"].Equals(false) || jsonData[0]["turnAndCard"]["whichCard"].ToString() == "nextcard")
            {
                _GamePlayManager.CardsManager.SetDiscardedCard(discardedCardData, true);    
            }
            else
            {
                Debug.LogError("<color=yellow>Setting discarded card as null </color>" + GetPlayerObject(playerIdWhosTurn).GetCardCount());
                _GamePlayManager.CardsManager.SetDiscardedCard(oldOpenCard, true);
            }
        }
        else
        {
            if (jsonData[0]["turnAndCard"]["cardEvent"].ToString().Contains("get"))
            {
                CardType cardPickedFrom = CardType.NULL;
                if (jsonData[0]["turnAndCard"]["whichCard"].ToString().Contains("openCard"))
                {
                    cardPickedFrom = CardType.DiscardedCard;
                }
                else
                {
                    cardPickedFrom = CardType.Stack;
                }

                // Only an opponent's pick is animated. The user's own pick was already animated
                // locally, so only the piles are set.
                if (playerIdWhosTurn != GlobalGameManager.USER_ID)
                {
                    if (cardPickedFrom == CardType.DiscardedCard)
                    {
                        ShowOpponentCardAnimation(playerIdWhosTurn, cardPickedFrom, stackCardData, discardedCardData, true,oldOpenCard);
                    }
                    else
                    {
                        ShowOpponentCardAnimation(playerIdWhosTurn, cardPickedFrom, stackCardData, discardedCardData, true);
                    }
                }
                else
                {
                    
                    if (cardPickedFrom == CardType.DiscardedCard)
                    {
                        _GamePlayManager.CardsManager.SetDiscardedCard(oldOpenCard, true);
                    }
                    else
                    {
                        _GamePlayManager.CardsManager.SetDiscardedCard(discardedCardData, true);
                    }
                    
                    _GamePlayManager.CardsManager.SetCardStack(stackCardData);
                }

                GetPlayerObject(playerIdWhosTurn).SetLatestCardAction(jsonData[0]["turnAndCard"]["whichCard"].ToString());
            }
            else if (jsonData[0]["turnAndCard"]["cardEvent"].ToString().Contains("drop"))
            {
                CardType cardPutType = CardType.DiscardedCard;

                // The discarding player is found by stepping back from the new turn holder past
                // players who dropped or showed wrongly.
                int discardingPlayerId = GetPreviousPlayerId(playerIdWhosTurn);

                if (discardingPlayerId != GlobalGameManager.USER_ID)
                {
                    ShowOpponentCardAnimation(discardingPlayerId, cardPutType, stackCardData, discardedCardData, false);
                }
                else
                {
                    _GamePlayManager.CardsManager.SetCardStack(stackCardData);
                    _GamePlayManager.CardsManager.SetDiscardedCard(discardedCardData, true);
                }

                // SwitchTurn runs only in Game_Running, so messages during setup update only the
                // piles.
                if (_GamePlayManager.SocketController.GetSocketState() == SocketState.Game_Running)
                {
                    SwitchTurn(playerIdWhosTurn);
                }

                GetPlayerObject(playerIdWhosTurn).SetLatestCardAction(jsonData[0]["turnAndCard"]["whichCard"].ToString());
            }
            else
            {
                Debug.LogError("Unhandled Card Event found in OnNextTurnDataFound data is = "+ jsonData[0]["turnAndCard"]["cardEvent"]);
                if (_GamePlayManager.SocketController.GetSocketState() == SocketState.Game_Running)
                {
                    SwitchTurn(playerIdWhosTurn);
                }
                _GamePlayManager.CardsManager.SetCardStack(stackCardData);
                _GamePlayManager.CardsManager.SetDiscardedCard(discardedCardData, true);
            }
        }

        // The turn count is optional. A missing or unreadable value is logged and the old count is
        // kept.
        try
        {
            SetTotalTurnCount(int.Parse(jsonData[0]["turnAndCard"]["totalTurnCount"].ToString()));
        }
        catch
        {
            Debug.LogError("totalTurnCount not found");
        }
        
    }

    public void SetTotalTurnCount(int count)
    {
        totalTurnCount = count;
    }

    /// <summary>
    /// Reports the stored count plus one, so a stored 0 gives 1. The joker rule's "&gt; 1"
    /// therefore passes from the second server turn.
    /// </summary>
    public int GetTotalTurnCount()
    {
        return totalTurnCount + 1;
    }

    /// <summary>
    /// Friends tables show a generic wait at 20 s or more, and a countdown below that: 15 shows
    /// "Waiting for other players: 15". Other modes always show the raw value.
    /// </summary>
    public void OnMatchCountDownChanged(string serverResponse)
    {
        JsonData jsonData = JsonMapper.ToObject(serverResponse);

        if (_GamePlayManager.RoomData.gameMode == GameMode.PLAY_WITH_FRIENDS)
        {
            int time = int.Parse(jsonData[0].ToString());
            if (time >= 20)
            {
                _GamePlayManager.InGameUiManager.ShowTableMessage("Waiting for other players to join.");
            }
            else
            {
                _GamePlayManager.InGameUiManager.ShowTableMessage("Waiting for other players: " + time);
            }
        }
        else
        {
            _GamePlayManager.InGameUiManager.ShowTableMessage("Waiting For Opponent: " + jsonData[0].ToString());
        }
    }

    /// <summary>
    /// Marks only players whose id equals dealerId and clears every other mark.
    /// </summary>
    void UpdateDealerMark(int dealerId)
    {
        for (int i = 0; i < matchData.players.Count; i++)
        {
            if (matchData.players[i].GetPlayerData().userId == dealerId)
            {
                matchData.players[i].ToggleDealerMark(true);
            }
            else
            {
                matchData.players[i].ToggleDealerMark(false);
            }
        }
    }

    /// <summary>
    /// Called whenever some data is comming from server about online players.
    /// </summary>
    public void OnPlayerDataFound(string serverResponse)
    {
        // Reads the socket state before parsing; it chooses between setting up a new deal and
        // refreshing a running one.
        SocketState socketState = _GamePlayManager.SocketController.GetSocketState();

        JsonData data = JsonMapper.ToObject(serverResponse);

        // An empty player list ends the wait: the table is flushed and left after 2 s.
        if (data[0].Count <= 0)
        {
            WaitAndLeaveTable("Opponent waiting time out",2);
            return;
        }

        _GamePlayManager.SocketController.SetTableId(data[0][0]["tableId"].ToString(),int.Parse(data[0][0]["matchRound"].ToString()));

        // While waiting, a started game sets up a new deal: names, the stored hand, the
        // InitializingCards state, parsing and the turn order. A game not yet started only
        // refreshes the names.
        if (socketState == SocketState.WaitingForOpponent)
        {
            
            if (data.Count > 0 && IsGameStarted(data))
            {
                ShowPlayerData(data);
                ValidateUserCards(data); // the new deal's hand, not the last deal's
                _GamePlayManager.SocketController.SetSocketState(SocketState.InitializingCards);

                StartCoroutine(ParsePlayerData(data));

                onlinePlayersTurnOrder.Clear();
                for (int i = 0; i < data[0].Count; i++)
                {
                    int userId = int.Parse(data[0][i]["userId"].ToString());
                    onlinePlayersTurnOrder.Add(userId);

                    if (userId == GlobalGameManager.USER_ID)
                    {
                        
                        // The user's isBlocked value sets both the out flag and the block pop-up.
                        if (data[0][i]["isBlocked"].Equals(true))
                        {
                            ToggleUserOut(true);
                            ToggleUserBlock(true);
                        }
                        else
                        {
                            ToggleUserOut(false);
                            ToggleUserBlock(false);
                        }
                    }
                }
            }
            else
            {
                ShowPlayerData(data);
            }

            

        }
        else
        {
            // On a running table, every player's left, out, card count, drop, wrong-show and
            // dealer state is refreshed from the message.
            SetInGameState(InGameState.GAME_RUNNING);
            ValidateUserCards(data);
            onlinePlayersTurnOrder.Clear();
            _GamePlayManager.SocketController.SetTableId(data[0][0]["tableId"].ToString(), int.Parse(data[0][0]["matchRound"].ToString()));
            for (int i = 0; i < data[0].Count; i++)
            {
                int userId = int.Parse(data[0][i]["userId"].ToString());
                onlinePlayersTurnOrder.Add(userId);

                // isGameBlock becomes a player's out state. The user's own block flags come from
                // isBlocked instead, as in ParsePlayerData.
                bool isBlock = data[0][i]["isGameBlock"].Equals(true);
                bool isLeft = data[0][i]["isLeft"].Equals(true);


                if (userId == GlobalGameManager.USER_ID)
                {
                    if (data[0][i]["isBlocked"].Equals(true))
                    {
                        ToggleUserOut(true);
                        ToggleUserBlock(true);
                    }
                    else
                    {
                        ToggleUserOut(false);
                        ToggleUserBlock(false);
                    }
                }

                Player player = GetPlayerObject(userId);

                if (player != null)
                {
                    player.TogglePlayerBlockAndLeftBool(isBlock, isLeft);
                    player.TogglePlayerLeft(isLeft);
                    player.TogglePlayerOut(isBlock);
                    player.SetCardCount(data[0][i]["cards"].Count);
                    player.ToggleDrop(data[0][i]["isFirstDrop"].Equals(true), data[0][i]["isMiddleDrop"].Equals(true));

                    // The wrong-show field is optional, so any exception while reading it is
                    // ignored.
                    try
                    {
                        player.ShowWrongShowText( data[0][i]["isWrongShow"].Equals(true));
                        player.ToggleWrongShow(data[0][i]["isWrongShow"].Equals(true));
                    }
                    catch { }

                    if (data[0][i]["isDealer"].Equals(true))
                    {
                        UpdateDealerMark(player.GetPlayerData().userId);
                    }
                }
                else
                {
                    Debug.LogError("Null Reference exception found player object is null in OnPlayerDataFound id = " + userId);
                }
            }
        }
    }

    /// <summary>
    /// True when any player is flagged as started; an empty list gives false.
    /// </summary>
    bool IsGameStarted(JsonData data)
    {
        bool isGameStarted = false;

        for (int i = 0; i < data[0].Count; i++)
        {
            isGameStarted |= data[0][i]["isStart"].Equals(true);
        }

        return isGameStarted;
    }

    /// <summary>
    /// Builds one entry per player from the server list, spawns card objects, finds the turn
    /// holder, then calls Init. It yields briefly after each player, so the cards are spread over
    /// several frames.
    /// </summary>
    IEnumerator ParsePlayerData(JsonData data)
    {
        if (data.Count > 0 && IsGameStarted(data))
        {
            List<AllPlayersCard> listOfOnlinePlayers = new List<AllPlayersCard>();
            List<int> alivePlayersList = new List<int>();
            int playerIdWhosTurn = 0;
            // The layer counter is shared by all players, so every card gets its own sorting layer
            // from 5 upward. Two hands of 13 would use 5 to 30.
            int cardLayer = 5;
            for (int i = 0; i < data[0].Count; i++)
            {
                bool IsMe = false;

                AllPlayersCard onlinePlayer = new AllPlayersCard();
                onlinePlayer.cardObjectList = new List<Card>();
                onlinePlayer.playerData = new PlayerData();

                onlinePlayer.playerData.userId = int.Parse(data[0][i]["userId"].ToString());
                onlinePlayer.playerData.socketId = (data[0][i].Keys.Contains("socketId")) ? data[0][i]["socketId"].ToString() : "";
                onlinePlayer.playerData.userName = data[0][i]["userName"].ToString();

                onlinePlayer.isDealer = data[0][i]["isDealer"].Equals(true);
                onlinePlayer.isFirstDrop = data[0][i]["isFirstDrop"].Equals(true);
                onlinePlayer.isMiddleDrop = data[0][i]["isMiddleDrop"].Equals(true);
                onlinePlayer.points = int.Parse(data[0][i]["totalPoints"].ToString());
                onlinePlayer.isBlock = data[0][i]["isBlocked"].Equals(true);
                onlinePlayer.isOut = data[0][i]["isGameBlock"].Equals(true);
                onlinePlayer.isLeft = data[0][i]["isLeft"].Equals(true);

                if (onlinePlayer.playerData.userId == GlobalGameManager.USER_ID)
                {
                    IsMe = true;
                }

                if (data[0][i]["profileImage"] != null)
                {
                    onlinePlayer.profileUrl = data[0][i]["profileImage"].ToString();
                }
                else
                {
                    onlinePlayer.profileUrl = "";
                }


                if (!onlinePlayer.isLeft && !onlinePlayer.isOut)
                {
                    alivePlayersList.Add(onlinePlayer.playerData.userId);
                }

                if (data[0][i]["isturn"].Equals(true))
                {
                    playerIdWhosTurn = onlinePlayer.playerData.userId;
                }

                // In pool games, a player is lost at or above the room limit. With a limit of 101,
                // a total of 101 is lost.
                if (_GamePlayManager.RoomData.gameTypeEnum == GameType.POOL)
                {
                    if (int.Parse(data[0][i]["totalPoints"].ToString()) >= _GamePlayManager.RoomData.gameOrPoint)
                    {
                        onlinePlayer.isLost = true;
                    }
                }

                // On a rejoined table, only the user's cards are spawned. Opponent cards that are
                // spawned are parked at (1000, 1000, 1000), away from view.
                if (!GlobalGameManager.instance.IsPreviousTableAvailable() || onlinePlayer.playerData.userId == GlobalGameManager.USER_ID)
                {
                    for (int j = 0; j < data[0][i]["cards"].Count; j++)
                    {
                        CardData cardObjectData = CardsManager.ParseCardData(data[0][i]["cards"][j]);

                        Card spawnedCard = _GamePlayManager.CardsManager.SpawnCard(cardsPrefab, cardsAnimationStartPos,
                           cardObjectData, allCardsParent, cardLayer, false, true);
                        cardLayer++;
                        if (spawnedCard != null)
                        {
                            onlinePlayer.cardObjectList.Add(spawnedCard);
                        }
                        else
                        {
                            Debug.LogError("Null Reference Exception card is null while spawning it issue occure in ParsePlayerData.");
                        }
                        if (!IsMe)
                        {
                            spawnedCard.transform.position = (Vector3.one * 1000);
                        }
                    }

                }

                // Short hands are padded with null entries up to at least the normal hand size.
                // Animations and deal loops skip those nulls.
                if (onlinePlayer.cardObjectList.Count < GameConstants.CARDS_COUNT_FOR_PLAYERS)
                {
                    for (int j = onlinePlayer.cardObjectList.Count - 1; j < GameConstants.CARDS_COUNT_FOR_PLAYERS; j++)
                    {
                        onlinePlayer.cardObjectList.Add(null);
                    }
                }

                listOfOnlinePlayers.Add(onlinePlayer);

                yield return new WaitForSeconds(0.001f);
            }


            Init(listOfOnlinePlayers, playerIdWhosTurn);
        }

        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Flushes with a connection reset, shows the message, and schedules LeaveTable after
    /// waitingTime unless a call is already pending. Then it clears the table id.
    /// </summary>
    public void WaitAndLeaveTable(string messageToShow,float waitingTime)
    {
        Debug.LogError(messageToShow??"");
        FlushGameData();
        _GamePlayManager.InGameUiManager.ShowSocketMessage(messageToShow);
        if (!IsInvoking("LeaveTable"))
        {
            Invoke("LeaveTable", waitingTime);
        }

        _GamePlayManager.SocketController.SetTableId("",0);
    }

    void LeaveTable()
    {
        _GamePlayManager.InGameUiManager.ToggleScreen(InGameScreens.Loading, true);
        CloseThisTableAndOpenMenu();       
    }

    void CloseThisTableAndOpenMenu()
    {
        GlobalGameManager.instance.LoadLastSceneByremovingCurrentScene(_GamePlayManager.TableID);
    }

    /// <summary>
    /// Set when a next-match countdown reaches zero. OnResultFound then stops opening the result
    /// screen.
    /// </summary>
    bool TimeForResultScreenToOff = false;
    #region Reload
    /// <summary>
    /// Tears down the current deal. isResetData false resets the socket connection, and true keeps
    /// it, returns to waiting and clears pop-ups, highlights and the block. sendJoinRequest then
    /// asks to join again. Players and hand cards are destroyed in both cases.
    /// </summary>
    public void FlushGameData(bool isResetData = false, bool sendJoinRequest = false)
    {
        cardsDeck.SetActive(false);
        _GamePlayManager.InGameUiManager.ShowTableMessage("");
        isTossAnimationShowed = false;
        IsCardDistributeAnimationShown = false;

        if (!isResetData)
        {
            if(_GamePlayManager.SocketController!=null)
            _GamePlayManager.SocketController.ResetConnection(false);
        }
        else
        {
            _GamePlayManager.SocketController.SetSocketState(SocketState.WaitingForOpponent);
        }


        if (matchData != null)
        {
            if (matchData.players != null)
            {
                for (int i = 0; i < matchData.players.Count; i++)
                {
                    Destroy(matchData.players[i].gameObject);
                }
            }

            matchData = null;
        }

        // Starts at index 1, keeping the first child of allCardsParent.
        for (int i = 1; i < allCardsParent.childCount; i++)
        {
            Destroy(allCardsParent.GetChild(i).gameObject);
        }

        cardsAnimationStartPos.gameObject.SetActive(false);
        tableCardsParent.gameObject.SetActive(false);
        ToggleCardSubmissionBool(false);
        _GamePlayManager.CardsManager.DestroyAllCardStrip();
        for (int i = 0; i < tableCards.Length; i++)
        {
            tableCards[i].SetActive(false);
        }
        allCardsParent.gameObject.SetActive(true);

        if (isResetData)
        {
            _GamePlayManager.SocketController.SetSocketState(SocketState.WaitingForOpponent);

            _GamePlayManager.InGameUiManager.DestroyOldScreen(UIScreenLayers.LAYER_2);
            _GamePlayManager.InGameUiManager.DestroyOldScreen(UIScreenLayers.LAYER_3);
            _GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.OpenCardHistory);
            ToggleCardGlowEffect(false);
            ToggleCardHighLight(false, CardType.DiscardedCard,true);
            ToggleUserBlock(false);
            _GamePlayManager.DragHandller.ToggleDragging(true);
        }
        isCardDataSubmited = false;
        isFinishCardShown = false;
        if (sendJoinRequest)
        {
            _GamePlayManager.SocketController.SendGameJoinRequest();
        }
    }
    #endregion

    #region CardSubmission
    /// <summary>
    /// Stores the submitted sprites and points for the result screens and marks this deal as
    /// submitted.
    /// </summary>
    public void OnCardSubmited(Sprite[] sprites, int calculatedPoint)
    {
        submitedCardsSprite = sprites;
        submitedCardsPoint = calculatedPoint;
        isCardDataSubmited = true;
    }

    #endregion

    #region Getter
    public Sprite[] GetSubmitedCardsSprite()
    {
        return submitedCardsSprite;
    }

    public int GetSubmitedCardsPoint()
    {
        return submitedCardsPoint;
    }

    public MatchData GetMatchDetals()
    {
        return matchData;
    }

    #endregion

    /// <summary>
    /// Both highlights are hidden when isHideAll is set or the user is not in PutCard. Otherwise,
    /// showing one pile's highlight hides the other, so at most one is lit.
    /// </summary>
    public void ToggleCardHighLight(bool isShow, CardType cardType, bool isHideAll = false)
    {
        if (GetMyPlayerObject() == null)
            return;
        if(isHideAll || GetMyPlayerObject().GetPlayerAction() != PlayerAction.PutCard)
        {
            discardedCardHighLight.SetActive(false);
            finishCardHighLight.SetActive(false);
            return;
        }
        
        if (cardType == CardType.DiscardedCard)
        {
            if (isShow)
            {
                discardedCardHighLight.SetActive(true);
                finishCardHighLight.SetActive(false);
            }
            else
            {
                discardedCardHighLight.SetActive(false);
            }
        }
        else if (cardType == CardType.FinishCard)
        {
            if (isShow)
            {
                finishCardHighLight.SetActive(true);
                discardedCardHighLight.SetActive(false);
            }
            else
            {
                finishCardHighLight.SetActive(false);
            }
        }
        else
        {
            Debug.LogError("Unexpected cardType found while toggling card highlight cardType = "+cardType);
        }
    }

    /// <summary>
    /// Reads myPlayerObject, so SpawnPlayers must have run first. During a pick, the glow is shown
    /// after 0.4 s through Invoke; in any other case, both glows are hidden at once.
    /// </summary>
    public void ToggleCardGlowEffect(bool isShow)
    {
        if (isShow)
        {
            if (myPlayerObject.GetPlayerAction() == PlayerAction.PickCard)
            {
                Invoke("WaitAndToggleCardGlowEffect", 0.4f);
            }
            else
            {
                discardedCardGlow.SetActive(false);
                stackCardGlow.SetActive(false);
            }
        }
        else
        {
            discardedCardGlow.SetActive(false);
            stackCardGlow.SetActive(false);
        }
    }

    /// <summary>
    /// From the second turn on, the discard glow stays off when a joker is on the discard, matching
    /// the pick refusal in OnPlayerActionCompleted. The stack always glows.
    /// </summary>
    void WaitAndToggleCardGlowEffect()
    {
        if (_GamePlayManager.InGameManager.GetTotalTurnCount() > 1 && _GamePlayManager.CardsManager.IsJokerOnDiscardedCard())
        {
            discardedCardGlow.SetActive(false);
        }
        else
        {
            discardedCardGlow.SetActive(true);
        }
        stackCardGlow.SetActive(true);
    }

    #region user blocking actions
    public void SetInGameState(InGameState currentInGameState)
    {
        inGameState = currentInGameState;
    }

    public InGameState GetCurrentInGameState()
    {
        return inGameState;
    }

    /// <summary>
    /// Records the server's block state for the user; IsUserBlock returns it.
    /// </summary>
    public void ToggleUserOut(bool isOut)
    {
        isUserOut = isOut;
    }

    public bool IsUserBlock()
    {
        return isUserOut;
    }

    /// <summary>
    /// Returns false when no pop-up is assigned, after logging.
    /// </summary>
    public bool IsUserBlockPopUpActive()
    {
        if (userBlockPopUp != null)
        {
            return userBlockPopUp.activeInHierarchy;
        }
        else
        {
            Debug.LogError("Null Reference Exception found userBlockPopUp is null in IsUserBlockPopUpActive.InGameManager");
        }

        return false;
    }

    /// <summary>
    /// The sort button and dragging follow the opposite of isShow. Offline and deal games also hide
    /// the drop button. The pop-up opens only for an alive user but always closes, and the points
    /// text is updated with it.
    /// </summary>
    public void ToggleUserBlock(bool isShow)
    {
        _GamePlayManager.InGameUiManager.ToggleSortButton(!isShow);

        if (_GamePlayManager.RoomData.gameMode == GameMode.OFFLINE || _GamePlayManager.RoomData.gameTypeEnum == GameType.DEAL)
        {
            _GamePlayManager.InGameUiManager.ToggleDropButton(false);
            _GamePlayManager.DragHandller.ToggleDragging(!isShow);
            
            if (isShow && GetMyPlayerObject() != null && GetMyPlayerObject().IsUserAlive())
            {
                if (userBlockPopUp != null)
                {
                    ShowUserBlock(isShow);
                    _GamePlayManager.InGameUiManager.UpdatePointsText("", true, !isShow);
                }
                else
                {
                    Debug.LogError("Null Reference Exception found userBlockPopUp is null.. ");
                }
            }
            else if(!isShow)
            {
                if (userBlockPopUp != null)
                {
                    ShowUserBlock(isShow);
                    _GamePlayManager.InGameUiManager.UpdatePointsText("", true, !isShow);
                }
                else
                {
                    Debug.LogError("Null Reference Exception found userBlockPopUp is null.. ");
                }
            }
        }
        else
        {
            _GamePlayManager.DragHandller.ToggleDragging(!isShow);

            if (isShow && GetMyPlayerObject() != null && GetMyPlayerObject().IsUserAlive())
            {
                if (userBlockPopUp != null)
                {
                    ShowUserBlock(isShow);
                    _GamePlayManager.InGameUiManager.UpdatePointsText("", true, !isShow);
                }
                else
                {
                    Debug.LogError("Null Reference Exception found userBlockPopUp is null.. ");
                }
            }
            else if (!isShow)
            {
                if (userBlockPopUp != null)
                {
                    ShowUserBlock(isShow);
                    _GamePlayManager.InGameUiManager.UpdatePointsText("", true, !isShow);
                }
                else
                {
                    Debug.LogError("Null Reference Exception found userBlockPopUp is null.. ");
                }
            }
        }
    }

    public void ShowUserBlock(bool isShow)
    {
        userBlockPopUp.SetActive(isShow);
    }
#endregion

    /// <summary>
    /// The user's drop. More than one turn counts as a middle drop, otherwise as a first drop.
    /// Online, the hand is sent with the drop tag. Offline, the room's drop points are charged,
    /// submitted sprites recorded, and either the result screen opens (two players) or the turn
    /// moves on from the user.
    /// </summary>
    public void OnDrop()
    {
        if (GetMyPlayerObject().GetMyTurnCount() > 1)
        {
            FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Middle_Drop,0f);
        }
        else
        {
            FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.First_Drop, 0f);
        }

        ToggleUserBlock(true);
        _GamePlayManager.InGameUiManager.ToggleDropButton(false);
        _GamePlayManager.DragHandller.ToggleDragging(false);
        GetMyPlayerObject().ToggleFoldCard(true);
        if (GlobalGameManager.instance.GetGameMode() != GameMode.OFFLINE)
        {
            _GamePlayManager.SocketController.SendChatMessage(GlobalGameManager.USER_ID, GameConstants.DROP_CONSTANT, "");
        }


        if (GetMyPlayerObject().GetMyTurnCount() > 1)
        {
            GetMyPlayerObject().ToggleDrop(false, true);
        }
        else
        {
            GetMyPlayerObject().ToggleDrop(true, false);
        }

        if (GlobalGameManager.instance.GetGameMode() != GameMode.OFFLINE)
        {
            CalculateCardPointsForSubmission(true); // do not comment this for any cause
        }
        else
        {
            int point = 0;
            if (GetMyPlayerObject().GetMyTurnCount() > 1)
            {
                point = _GamePlayManager.RoomData.middleDropPoint;
            }
            else
            {
                point = _GamePlayManager.RoomData.firstDropPoint;
            }

            // The sprite array has the normal hand size, so it assumes the hand holds no more
            // cards than that.
            Sprite[] sprites = new Sprite[GameConstants.CARDS_COUNT_FOR_PLAYERS];
            
            List<List<Card>> cardGrp = GetMyPlayerObject().GetAllCardsGroup();
            int[] cardsInGroup = new int[cardGrp.Count];
            int spritesIndex = 0;
            for (int i = 0; i < cardGrp.Count; i++)
            {
                
                for (int j = 0; j < cardGrp[i].Count; j++)
                {
                    sprites[spritesIndex] = cardGrp[i][j].GetCardData().cardsSprite;
                    spritesIndex++;
                }
            }

            OnCardSubmited(sprites, point);

            if (GetMatchDetals().numberOfPlayers <= 2)
            {
                SetInGameState(InGameState.RESULT);
                _GamePlayManager.InGameUiManager.ToggleScreen(InGameScreens.ResultScreen, true);
            }
            else
            {
                // Offline, SwitchTurn treats this id as the player who just acted and moves to the
                // next seat.
                SwitchTurn(GetMyPlayerObject().GetPlayerData().userId);
            }
        }
    }

    /// <summary>
    /// Returns consecutive names from a random start, wrapping around. With 5 names, a start of 3
    /// and 4 needed, indexes 3, 4, 0 and 1 are used. Asking for more than exist repeats names.
    /// </summary>
    public string[] GetBotsName(int totalNamesRequire)
    {
        string[] names = new string[totalNamesRequire];

        JsonData nameData = JsonMapper.ToObject(Resources.Load<TextAsset>("Files/BotsName").text);
        int count = nameData.Count;
        int index = UnityEngine.Random.Range(0, count);

        for (int i = 0; i < totalNamesRequire; i++)
        {
            names[i] = nameData[index].ToString();
            index++;
            if(index >= count)
            {
                index = 0;
            }
        }

        return names;
    }

    /// <summary>
    /// Set when the user confirms a show and cleared on each Init and flush. It decides whether
    /// positive points are tagged as "wrongShow".
    /// </summary>
    public void ToggleCardSubmissionBool(bool isShow)
    {
        isMeSubmitedFirstCard = isShow;
    }

    public bool IsMeShowedFirstCard()
    {
        return isMeSubmitedFirstCard;
    }

    /// <summary>
    /// Scores the user's grouped hand. When called at turn end, with the mid-turn flag false, a
    /// user's own turn raises any positive score to MAX_CARDS_POINT, while online a zero score
    /// outside the user's turn becomes 2. The hand is tagged "wrongShow" after a show, or with the
    /// drop constant for a drop. When sending, it records the submission and sends the cards.
    /// </summary>
    public SendCardData CalculateCardPointsForSubmission(bool isSendDropEvent, bool isSendToServer = true, bool isCalculateWhileDropingOrPickingCard = false)
    {
        SendCardData cardsData = new SendCardData();

        cardsData.cardGroup = new ResultStatus();
        cardsData.cardGroup.result = "";

        cardsData.point = GameConstants.MAX_CARDS_POINT;


        List<ServerCardObject> allCards = new List<ServerCardObject>();
        Sprite[] sprites = new Sprite[GameConstants.CARDS_COUNT_FOR_PLAYERS];
        int index = 0;
        List<List<Card>> cardGroup = GetMyPlayerObject().GetAllCardsGroup();
        // Group sizes let the receiver split the flat card list back into the user's groups.
        int[] cardCountInGroup = new int[cardGroup.Count];

        for (int i = 0; i < cardGroup.Count; i++)
        {
            cardCountInGroup[i] = cardGroup[i].Count;

            if (cardGroup[i] == null)
            {
                Debug.LogError("Null Reference Exeption cannot submit card one of group is null index = " + i);
                return cardsData;
            }
            for (int j = 0; j < cardGroup[i].Count; j++)
            {
                allCards.Add(cardGroup[i][j].GetCardData().serverCardObject);
                sprites[index] = cardGroup[i][j].GetCardData().cardsSprite;
                index++;
            }
        }

        cardsData.point = _GamePlayManager.AIBrainScript.CalculateCardPoints(cardGroup).totalCardGroupPoint;
        if (!isCalculateWhileDropingOrPickingCard)
        {
            if (GetCurrentTurn() == GlobalGameManager.USER_ID)
            {
                if (cardsData.point > 0)
                {
                    // On the user's turn, any score above zero becomes the maximum: 15 points
                    // would be sent as MAX_CARDS_POINT.
                    cardsData.point = GameConstants.MAX_CARDS_POINT;
                }
            }
            else
            {
                if (cardsData.point <= 0 && GlobalGameManager.instance.GetGameMode() != GameMode.OFFLINE)
                {
                    cardsData.point = 2;
                }
            }
        }
        if (IsMeShowedFirstCard())
        {
            if (!isCalculateWhileDropingOrPickingCard)
            {
                if (cardsData.point > 0)
                {
                    cardsData.cardGroup.result = "wrongShow";
                    FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Wrong_Show,0f);
                }
            }
        }
        else
        {
            if (!isCalculateWhileDropingOrPickingCard)
            {
                if (isSendDropEvent)
                {
                    cardsData.cardGroup.result = GameConstants.DROP_CONSTANT;
                }
            }
        }

        cardsData.cards = allCards.ToArray();
        cardsData.cardGroup.groups = cardCountInGroup;

        if (isSendToServer)
        {
            OnCardSubmited(sprites, cardsData.point);
            _GamePlayManager.SocketController.SendAllCards(cardsData, isSendDropEvent);
        }
        else
        {
            // When nothing is sent, any tag is cleared, so the result carries only points and
            // cards.
            cardsData.cardGroup.result = "";
        }

        // Set after all adjustments: online, a zero score outside the user's turn has already
        // become 2, so isCard is false.
        cardsData.isCard = cardsData.point == 0;
        return cardsData;
    }

    /// <summary>
    /// Counts players who neither showed wrongly nor are blocked.
    /// </summary>
    public int GetActivePlayers()
    {
        int count = 0;
        for (int i = 0; i < matchData.players.Count; i++)
        {
            if (!matchData.players[i].IsWrongShow() && !matchData.players[i].IsUserBlock())
            {
                count += 1;
            }
        }

        return count;
    }

    /// <summary>
    /// Disconnects, then offers only "OK", which quits the application.
    /// </summary>
    public void OnFoceLeftResponseFound()
    {
        _GamePlayManager.SocketController.ResetConnection(false);

        _GamePlayManager.InGameUiManager.ShowMessage("Another session is running with same account", () =>
        {
            Application.Quit();
        },"OK");
    }

    public void ReloadGameScene()
    {
        Debug.LogError("ReloadGameScene", _GamePlayManager.gameObject);
        StartCoroutine(ReloadGame());
    }

    /// <summary>
    /// Flushes twice, 0.2 s apart, keeping the connection and returning to waiting, then reloads
    /// the gameplay scene with the same table id and room data.
    /// </summary>
    IEnumerator ReloadGame()
    {
        GamePlayManager gamePlayManager = _GamePlayManager;

        FlushGameData(true);
        yield return new WaitForSeconds(0.2f);
        FlushGameData(true);
        yield return new WaitForSeconds(0.2f);
        GlobalGameManager.instance.LoadScene(GameScenes.GamePlay, gamePlayManager.TableID, gamePlayManager.RoomData);
        // The table's id is registered, so LoadScene hands this same table back: its new match starts here.
        gamePlayManager.InGameManager.StartLoadingOfflineGame();
    }

    /// <summary>
    /// Starts at index 1, so the first child of allCardsParent is kept, as in FlushGameData.
    /// </summary>
    public void DestroyAllCards()
    {
        for (int i = 1; i < allCardsParent.childCount; i++)
        {
            Destroy(allCardsParent.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Use this if you want to enable or disable the collider on card with this you can block player to pick up a card during animation time
    /// </summary>
    /// <param name="enable"></param>
    public void EnableAllCards(bool enable = true)
    {
        // Switches every card under allCardsParent except the first child, then the table piles'
        // colliders, so no card can be picked while disabled.
        for (int i = 1; i < allCardsParent.childCount; i++)
        {
            if (allCardsParent.GetChild(i)?.gameObject != null)
            {
                allCardsParent.GetChild(i)?.gameObject.GetComponent<Card>()?.EnableCard(enable);
            }
            else
            {
                Debug.LogError("Game Object is null");
            }
        }
        for (int i = 0; i < tableCards.Length; i++)
        {
            var card = tableCards[i];
            var cardCollider = card.GetComponent<Collider2D>();
            if (cardCollider != null)
                cardCollider.enabled = enable;
        }
    }

    /// <summary>
    /// Waits 2 s, then regroups the hand.
    /// </summary>
    IEnumerator WaitAndAdjustCardPos()
    {
        yield return new WaitForSeconds(2f);
        RefreshCardPosition();
    }

    /// <summary>
    /// Both calls are skipped when the user has no player object.
    /// </summary>
    void RefreshCardPosition()
    {
        GetMyPlayerObject()?.UnlockJokerCards();
        GetMyPlayerObject()?.SetCardGroupPos(false);
    }
}
