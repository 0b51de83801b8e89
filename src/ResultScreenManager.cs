/*
 * Drives the end-of-round score window of a card table. It turns each player's final hand into a
 * row showing name, points, running score, coins, result text and laid-out cards, then counts down
 * to the next round, a rematch or leaving. In offline games Start adds a WinnersRecord for the
 * local player and then one per bot; once the list holds a record for every seat,
 * ShowOfflineMatchDetails picks the winner, applies DEAL or POOL scoring, snapshots totals for the
 * next round through StoreDataToPrevious and redraws the rows. Online, each server result message
 * goes to ShowWinnersDetails, which rebuilds winnersList through SortWinnersList, redraws, and may
 * offer a pool rejoin when GetRejoinPoint allows. ShowTime and UpdateCountDown share
 * timerCountDown, isGameOver and isNextRoundStart, which choose the heading layout, the timer text
 * and what happens at zero; the replay pop-up feeds the rematch flag read there.
 */
using System.Linq;

using System.Collections;

using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;

using LitJson;





/// <summary>

/// this class will be attached to result screen prefab

/// this class will set result screen like player name,points and remaining time also set points in 

/// ui elements

/// </summary>

public class ResultScreenManager : MonoBehaviour

{

    /// <summary>
    /// Substrings looked for in the local player's splitMessage inside ShowWinnersDetails. The auto
    /// value is tested first, so a message containing both is shown as an auto split.
    /// </summary>
    private const string AUTO_SPLIT_CONSTANT = "autoSplit";
    private const string MANUAL_SPLIT_CONSTANT = "manualSplit";


    /// <summary>
    /// Set in Start from the ScreenScript on the same object. Every other method, OnDestroy
    /// included, dereferences it, so none of them may run before Start has run.
    /// </summary>
    private GamePlayManager _GamePlayManager;
    //reference to GamePlayManager classs




    public Color winningColor, normalColor, myPlayerColor, leftColor;       // result screen user container color

    /// <summary>
    /// WiningBg is applied to winner rows, both by InitiateWinner and directly in
    /// ShowOfflineMatchDetails.
    /// </summary>
    public Sprite WiningBg, NormalBg;                                 // result screen user container background

    public Image jokerImage;                                 // reference to joker image

    public GameObject replayPopUp;                                  // reference to Replay pop up

    /// <summary>
    /// Row prefabs indexed by the HeadingType value that AdjustHeading returns, so their order must
    /// match headingObjects and the enum. Each prefab needs children named Cards, Name, Points,
    /// Score, Coins, ResultMessage (with a Win child), FirstPos, LastPos and, for the extra row,
    /// Left, because rows are filled by Transform.Find with these names.
    /// </summary>
    public GameObject[] playerResultData;                                   // reference to player result row

    public Transform container;                                     //  to destroy player result row elements attach in this cotainer

    public Text timerText, entryAmountText, winAmountText;               // text for remaining time        



    public Text tableDetails;                                       // text that displays mode and deal/points/pool of the match    

    public Scrollbar scrollBar;                                     //  to set result container view to top

    /// <summary>
    /// isGameOver is overwritten by every ShowTime call with its isOver argument, which defaults to
    /// false, and StoreMatchData sets it for POINT games. isRejoinning becomes true once a rejoin
    /// request is sent, and from then on ShowWinnersDetails keeps the rejoin button hidden.
    /// </summary>
    private bool isGameOver = false, isRejoinning = false;                               // this will be true if match is over

    /// <summary>
    /// Filled by GetRejoinPoint in ShowWinnersDetails. It is shown in the rejoin confirmation text
    /// and sent with the rejoin request.
    /// </summary>
    private int rejoinPoint = 0;


    /// <summary>
    /// Counts ShowWinnersDetails calls. After the second call an unchanged row count skips the
    /// rebuild, and the local win counter is raised only when the count is exactly 2, so repeated
    /// messages cannot add the same win twice.
    /// </summary>
    int resultMessageCount;
    /// <summary>
    /// The remainingTime from the last ShowTime call. A call that leaves it out sets this to 0, and
    /// ShowWinnersDetails only reconsiders the rejoin button while it is above 0.
    /// </summary>
    private int currentTimer;
    /// <summary>
    /// Offline, ShowMyPlayerData and OnBestSequenceFound each add one record per player. Online,
    /// ShowWinnersDetails replaces the whole list with SortWinnersList's output on every message.
    /// </summary>
    [SerializeField]


    private List<WinnersRecord> winnersList = new List<WinnersRecord>();        //to store all players winning recoards(score etc..)



    /// <summary>
    /// Picks the WithoutCoins heading, the "next round" timer text and, at zero, whether
    /// UpdateCountDown loads the next offline round. Offline, ShowTime resets it to the opposite of
    /// isGameOver on every call, so StoreMatchData's value only holds until the next ShowTime that
    /// passes isOver.
    /// </summary>
    [SerializeField]
    private bool isNextRoundStart = false;              //  this will handle points that awarded to players 



    /// <summary>
    /// Lets ShowTime open the replay pop-up on its own at most once. Clicking an answer in the
    /// pop-up also sets it.
    /// </summary>
    [SerializeField]
    private bool isReplayActionTaken = false;           // once user did some action on replay popup animation(buttonclick animation) this will became true

    /// <summary>
    /// Becomes true the first time the pop-up is shown, and nothing in this class sets it back.
    /// From then on ShowTime may replace the timer text with rematch progress.
    /// </summary>
    [SerializeField]
    private bool isIgnoreGameOverTimer = false;         // once user did some action on replay popup timer will be ignored

    /// <summary>
    /// Snapshot built by StoreDataToPrevious and handed to StartLoadingOfflineGame when the next
    /// round starts. GetUSerPoints reads it, so that method needs the snapshot to have been built
    /// first.
    /// </summary>
    private List<AllPlayersCard> oldMatchDetails;

    /// <summary>
    /// The user's rematch choice. SetReplayColor draws it as the replay image's alpha, and it is
    /// copied into InGameManager.isClickedOnRematched, which UpdateCountDown reads at zero.
    /// </summary>
    private bool wishToReplay;

    public Image replayImage;

    public GameObject[] headingObjects;

    public GameObject waitingForOtherPlayersText;

    [SerializeField]
    private GameObject multiTableUI;

    [SerializeField]
    private Transform smallTableContainer;

    /// <summary>
    /// Makes the split message and its analytics event fire only once, although ShowWinnersDetails
    /// can run for several server messages.
    /// </summary>
    private bool isSplitMessageAlreadyShowed;

    public GameObject rejoinButton;

    /// <summary>
    /// Seconds left on the result countdown. StoreMatchData and ToggleResultTimer both add to it
    /// rather than assign it, so their amounts stack whichever runs first.
    /// </summary>
    private int timerCountDown;

    /// <summary>
    /// Set once, when the pop-up is forced closed in the last seconds while a rematch is selected.
    /// </summary>
    private bool isRematchRequestSent;


    /// <summary>
    /// Undoes what Start changed on the table: removes any message screen, reapplies the user-block
    /// state InGameManager reports, returns the game state to GAME_RUNNING and stops the winning
    /// sound.
    /// </summary>
    private void OnDestroy()
    {
        _GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.MessageScreen, false);
        _GamePlayManager.InGameManager.ToggleUserBlock(_GamePlayManager.InGameManager.IsUserBlock());
        _GamePlayManager.InGameManager.SetInGameState(InGameState.GAME_RUNNING);
        SoundManager.instance.ToggleWinningSound(false);
    }

    /// <summary>
    /// Registers this screen as the game's ResultManager, tears down in-game overlays and controls,
    /// fills the header texts, adds the local row and, offline, the bot records. In offline games,
    /// adding the last bot record renders the whole table synchronously inside this method.
    /// </summary>
    private void Start()

    {

        _GamePlayManager = GetComponent<ScreenScript>().GetGamePlayManager();
        _GamePlayManager.ResultManager = this;
        // The multi-table panel is shown only for paid POOL rooms, and any POOL room hands its
        // small-table container to the UI manager.
        ToggleMultiTable(_GamePlayManager.RoomData.gameMode == GameMode.POOL && !_GamePlayManager.RoomData.isFree);
        if (_GamePlayManager.RoomData.gameMode == GameMode.POOL)
        {
            _GamePlayManager.InGameUiManager?.SetSecondaryMultiTableUIContainer(smallTableContainer);
        }
        // ToggleAutoSorting flips the current state, so it is called only when sorting is on,
        // which leaves sorting off either way before the button is hidden.
        if (_GamePlayManager.InGameUiManager.IsAutoSortingOn())
        {
            _GamePlayManager.InGameUiManager.ToggleAutoSorting();
        }
        _GamePlayManager.InGameUiManager.ToggleAutoSortButton(false);
        _GamePlayManager.InGameUiManager.ToggleScreen(InGameScreens.Info, false);

        waitingForOtherPlayersText.SetActive(false);

        tableDetails.text = GetTableDetails();


        // Raises the match's round number each time a result screen opens. Offline,
        // RoomData.currentRound is raised too, and the DEAL checks in StoreMatchData and
        // ShowOfflineMatchDetails compare it with gameOrPoint.
        _GamePlayManager.InGameManager.GetMatchDetals().currentRoundNo++;
        if (_GamePlayManager.RoomData.gameMode == GameMode.OFFLINE)
        {
            _GamePlayManager.CardsManager.SetOldDiscardedCard(null);
            _GamePlayManager.RoomData.currentRound++;
        }

        _GamePlayManager.InGameManager.isClickedOnRematched = false;
        _GamePlayManager.InGameManager.isRestartMatch = false;

        ToggleReplayPopUp(false);

        _GamePlayManager.InGameUiManager.ShowTableMessage("");
        _GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.OpenCardHistory);
        _GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.MessageScreen);
        _GamePlayManager.InGameUiManager.DestroyOldScreen(UIScreenLayers.LAYER_3);


        _GamePlayManager.InGameManager.ToggleUserBlock(false);  //unlock all ui elements
        _GamePlayManager.InGameUiManager.ToggleDropButton(false);

        //  ui changing
        _GamePlayManager.InGameManager.SetInGameState(InGameState.RESULT);  // this will set game state this is required

        // Clears any rows already in the container before the local row is added.
        DestroyAllChildElements();
        ShowTime("");
        // Offline games show neither the entry fee nor the prize.
        entryAmountText.text = _GamePlayManager.RoomData.entryFee.ToString();
        if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {
            winAmountText.text = "";
            entryAmountText.text = "";
        }
        else
        {
            _GamePlayManager.InGameManager.UpdateCoins();
            if (_GamePlayManager.RoomData.gameTypeEnum != GameType.POINT)
            {
                // Prize shown for non-POINT online games is the whole pot less the admin
                // percentage; for example entry 10 with 4 players and commission 15 gives 40 − 40
                // × 0.15 = 34, shown "34.00". A negative commission blanks the text, and POINT
                // rooms get their amount later from the winner's record in ShowWinnersDetails.
                float amount = _GamePlayManager.RoomData.entryFee * _GamePlayManager.InGameManager.GetMatchDetals().players.Count;
                float commition = _GamePlayManager.RoomData.adminCommission;
                if (commition >= 0)
                {
                    commition = (commition / 100);
                    amount = amount - (amount * commition);

                    winAmountText.text = amount.ToString("0.00");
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
        // When GetSubmitedCardsSprite returns null, ShowMyPlayerData is not called, so neither the
        // local row nor, offline, the local record is added.
        Sprite[] myCards = _GamePlayManager.InGameManager.GetSubmitedCardsSprite();
        int myCardPoint = _GamePlayManager.InGameManager.GetSubmitedCardsPoint();

        if (myCards != null)
        {
            if (_GamePlayManager.RoomData.gameMode != GameMode.OFFLINE)
            {
                ShowMyPlayerData(myCards, myCardPoint);
            }
            else
            {
                // Offline, if any of the first numberOfPlayers players dropped, the local points
                // shown are replaced by the local player's drop points.
                bool isDrop = false;
                MatchData _MatchDetail = _GamePlayManager.InGameManager.GetMatchDetals();
                if (_MatchDetail != null)
                {


                    for (int i = 0; i < _MatchDetail.numberOfPlayers; i++)
                    {
                        isDrop |= _MatchDetail.players[i].IsDrop();
                    }
                    if (isDrop)
                    {
                        myCardPoint = _GamePlayManager.InGameManager.GetMyPlayerObject().GetDropPoints();
                    }
                }
                ShowMyPlayerData(myCards, myCardPoint);
            }
        }
        // if offline mode
        if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {
            // Offline only: each bot gets a record from its best card sequence. Its points come
            // from AIBrainScript when nobody dropped, or its own drop points when anyone did, and
            // its running total is the Score of the matching userId in the previous round's
            // snapshot, or 0 on the first round. Each OnBestSequenceFound call adds a record, and
            // the one that fills every seat triggers ShowOfflineMatchDetails.
            MatchData _MatchDetail = _GamePlayManager.InGameManager.GetMatchDetals();
            List<AllPlayersCard> oldDetails = GlobalGameManager.instance.GetoldMatchDetailsOffline();
            if (_MatchDetail != null)
            {
                bool isDrop = false;
                for (int i = 0; i < _MatchDetail.numberOfPlayers; i++)
                {
                    isDrop |= _MatchDetail.players[i].IsDrop();
                }
                for (int i = 0; i < _MatchDetail.numberOfPlayers; i++)
                {
                    if (_MatchDetail.players[i].GetPlayerData().userId != GlobalGameManager.USER_ID)
                    {
                        if (oldDetails != null)
                        {
                            // When previous data exists but holds no entry for a bot's userId, no
                            // record is added for that bot.
                            for (int j = 0; j < oldDetails.Count; j++)
                            {
                                if (_MatchDetail.players[i].GetPlayerData().userId == oldDetails[j].playerData.userId)
                                {
                                    List<List<Card>> cards = _MatchDetail.players[i].GetBestCardSequence();
                                    int cardPoint = 0;
                                    if (!isDrop)
                                    {
                                        cardPoint = _GamePlayManager.AIBrainScript.CalculateCardPoints(cards).totalCardGroupPoint;
                                    }
                                    else
                                    {
                                        cardPoint = _MatchDetail.players[i].GetDropPoints();
                                    }
                                    OnBestSequenceFound(cards, cardPoint, _MatchDetail.players[i], oldDetails[j].Score);
                                }
                            }

                        }
                        else
                        {
                            List<List<Card>> cards = _MatchDetail.players[i].GetBestCardSequence();
                            int cardPoint = 0;
                            if (!isDrop)
                            {
                                cardPoint = _GamePlayManager.AIBrainScript.CalculateCardPoints(cards).totalCardGroupPoint;
                            }
                            else
                            {
                                cardPoint = _MatchDetail.players[i].GetDropPoints();
                            }

                            Debug.LogError("botCardPointprevious = " + _MatchDetail.players[i].lastGamePoints);
                            Debug.LogError("botCardPoint = " + cardPoint);

                            OnBestSequenceFound(cards, cardPoint, _MatchDetail.players[i], 0);
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("Null Reference exception found matchData is null in ResultScreenManager... ");
            }
            // Offline POINT rooms start the countdown here; DEAL and POOL start it from
            // StoreMatchData once all records exist.
            if (_GamePlayManager.RoomData.gameTypeEnum == GameType.POINT)
            {
                ToggleResultTimer(true);
            }
        }
        else
        {
            // Online, raises the played-match counter stored at the index of this game type's enum
            // value.
            GlobalGameManager.instance.GetPlayerPrgressData().totalMatches[(int)(_GamePlayManager.RoomData.gameTypeEnum)]++;
        }
        // A printed joker is drawn with the shared joker sprite; any other wild card is drawn with
        // its own sprite.
        if (jokerImage != null)
        {
            CardData jokerCard = _GamePlayManager.CardsManager.GetWildJokerCard();
            if (jokerCard != null)
            {
                if (jokerCard.cardNumber == CardNumber.JOKER)
                {
                    jokerImage.sprite = _GamePlayManager.CardsManager.jokerCardSprite;
                }
                else
                {
                    jokerImage.sprite = jokerCard.cardsSprite;
                }
            }
            else
            {
                Debug.LogError("Null reference exception found wild joker is null in ResultScreenManager.Start");
            }
        }
        else
        {
            Debug.LogError("Null reference exception found jokerImage is null");
        }

        // Chooses the heading from the state at this point. ShowOfflineMatchDetails and
        // ShowWinnersDetails call AdjustHeading again after isNextRoundStart may have changed.
        AdjustHeading();




    }

    public void ToggleMultiTable(bool isShow)
    {
        multiTableUI?.SetActive(isShow);
    }
    /// <summary>
    /// Hides every heading, then shows one: POINT rooms get withoutScoreWithCoins, otherwise
    /// WithoutCoins while a next round is due, else WithCoins. The returned index also selects the
    /// row prefab from playerResultData, so the heading and the row layout always match.
    /// </summary>
    private int AdjustHeading()
    {
        HeadingType headingOption = HeadingType.WithCoins;
        for (int i = 0; i < headingObjects.Length; i++)
        {
            headingObjects[i].SetActive(false);
        }
        if (_GamePlayManager.RoomData.gameTypeEnum == GameType.POINT)
        {
            headingOption = HeadingType.withoutScoreWithCoins;
        }
        else if (isNextRoundStart)
        {
            headingOption = HeadingType.WithoutCoins;
        }
        else
        {
            headingOption = HeadingType.WithCoins;
        }
        headingObjects[(int)headingOption].SetActive(true);
        return (int)headingOption;
    }

    /// <summary>
    /// Linear search of the previous-round snapshot by userId; returns that player's stored points,
    /// or 0 when the id is not present.
    /// </summary>
    public int GetUSerPoints(int userId)
    {
        for (int i = 0; i < oldMatchDetails.Count; i++)
        {
            if (oldMatchDetails[i].playerData.userId == userId)
            {
                return oldMatchDetails[i].points;
            }
        }
        return 0;
    }



    /// <summary>
    /// Compares the list size with RoomData.players, the room's seat count, rather than the match's
    /// player list. Every add that leaves the count at or above that number runs
    /// ShowOfflineMatchDetails again.
    /// </summary>
    private void AddIntoWinnersList(WinnersRecord winnerRecord)
    {
        winnersList.Add(winnerRecord);
        if (winnersList.Count >= _GamePlayManager.RoomData.players)
        {
            ShowOfflineMatchDetails();
        }
    }

    /// <summary>
    /// Builds the offline record for a bot from its best grouping. A wrong show replaces the
    /// computed points with GameConstants.MAX_CARDS_POINT, and totalScore is the running score
    /// carried over from earlier rounds.
    /// </summary>
    public void OnBestSequenceFound(List<List<Card>> availableCards, int calculcatedPoint, Player playerObject, int totalScore)
    {
        WinnersRecord winnerRecord = new WinnersRecord();
        winnerRecord.cardPoints = calculcatedPoint;
        winnerRecord.cardSprites = new Sprite[availableCards.Count];
        winnerRecord.playerData = playerObject.GetPlayerData();
        winnerRecord.cardGroups = new List<List<CardData>>(GetCardDataList(availableCards));
        winnerRecord.isWrongShow = playerObject.IsWrongShow();
        if (playerObject.IsWrongShow())
        {
            winnerRecord.cardPoints = GameConstants.MAX_CARDS_POINT;
        }
        winnerRecord.TotalScore = totalScore;

        // cardSprites has one slot per group and the inner loop writes the same slot for every
        // card, so each slot ends holding the last card of its group.
        for (int j = 0; j < availableCards.Count; j++)
        {
            for (int k = 0; k < availableCards[j].Count; k++)
            {
                winnerRecord.cardSprites[j] = availableCards[j][k].GetCardData().cardsSprite;
            }
        }
        AddIntoWinnersList(winnerRecord);
    }

    /// <summary>
    /// Finds the highest TotalScore and counts the records at that value; more than one means a
    /// tie. For example totals 40, 40 and 25 give a maximum of 40, a count of 2, and true.
    /// </summary>
    private bool IsTyeMatch()
    {
        int maxScore = -100;
        for (int i = 0; i < winnersList.Count; i++)
        {
            if (winnersList[i].TotalScore > maxScore)
            {
                maxScore = winnersList[i].TotalScore;
            }
        }
        int countOfSameScore = 0;
        for (int i = 0; i < winnersList.Count; i++)
        {
            if (winnersList[i].TotalScore >= maxScore)
            {
                countOfSameScore++;
            }
        }
        return countOfSameScore > 1;
    }

    /// <summary>
    /// Acts only once every match player has a record. POOL and DEAL snapshot the round through
    /// StoreDataToPrevious, then the game ends, with 5 extra seconds, on a DEAL tie, on the final
    /// DEAL round, or when at most one player is still in; otherwise the next round is due. POINT
    /// games end at once and get no countdown from here.
    /// </summary>
    private void StoreMatchData()
    {
        if (winnersList.Count >= _GamePlayManager.InGameManager.GetMatchDetals().players.Count)
        {
            if (_GamePlayManager.RoomData.gameTypeEnum == GameType.POOL ||
                _GamePlayManager.RoomData.gameTypeEnum == GameType.DEAL)
            {
                bool isMaxRoundFinished = false;
                int numberOfPlayers = 0;
                if (_GamePlayManager.RoomData.gameTypeEnum == GameType.DEAL)
                {
                    // A DEAL match runs gameOrPoint rounds; for example with gameOrPoint 2,
                    // currentRound 2 marks the last one.
                    if (_GamePlayManager.RoomData.currentRound >= _GamePlayManager.RoomData.gameOrPoint)
                    {
                        isMaxRoundFinished = true;
                    }
                }
                bool isTyeMatch = false;
                if (_GamePlayManager.RoomData.gameTypeEnum == GameType.DEAL)
                {
                    isTyeMatch = IsTyeMatch();
                }
                numberOfPlayers = StoreDataToPrevious();
                if (isTyeMatch || isMaxRoundFinished || numberOfPlayers <= 1)
                {
                    isNextRoundStart = false;
                    timerCountDown += 5;
                }
                else
                {
                    //make room refresh to store new values
                    isNextRoundStart = true;
                }
                ToggleResultTimer(true);
            }
            else
            {
                isNextRoundStart = false;
                isGameOver = true;
                timerCountDown += 5;
            }
        }
    }

    /// <summary>
    /// Snapshots each record whose player object still exists: player data, the lost, dealer and
    /// left flags, and points. DEAL takes the record's TotalScore; other types take the player's
    /// lastGamePoints plus this round's cardPoints. Returns how many players are not out, not left
    /// and not lost, which StoreMatchData uses to end the game at one or fewer.
    /// </summary>
    private int StoreDataToPrevious()
    {
        int numberOfPlayers = 0;
        List<AllPlayersCard> details = new List<AllPlayersCard>();
        for (int i = 0; i < winnersList.Count; i++)
        {
            Player playerObject = _GamePlayManager.InGameManager.GetPlayerObject(winnersList[i].playerData.userId);
            if (playerObject != null)
            {
                AllPlayersCard alCard = new AllPlayersCard();
                alCard.playerData = new PlayerData(playerObject.GetPlayerData());
                alCard.isLost = playerObject.IsPlayerOut();
                alCard.isDealer = playerObject.IsDealer();
                alCard.isLeft = playerObject.isLeft;
                if (_GamePlayManager.RoomData.gameTypeEnum == GameType.DEAL)
                {
                    alCard.points = winnersList[i].TotalScore;
                }
                else
                {
                    alCard.points = playerObject.lastGamePoints + winnersList[i].cardPoints;
                }

                alCard.profileUrl = "";
                alCard.Score = alCard.points;
                if (_GamePlayManager.RoomData.gameTypeEnum == GameType.POOL)
                {
                    // A POOL player whose points reach gameOrPoint is out and keeps no cards; for
                    // example 70 + 35 = 105 against 101 marks the player out.
                    if (alCard.points >= _GamePlayManager.RoomData.gameOrPoint)
                    {
                        alCard.isOut = true;
                    }
                    else
                    {
                        alCard.cardData = new List<CardData>();
                        List<Card> cards = playerObject.GetAllCards();
                        for (int j = 0; j < cards.Count; j++)
                        {
                            CardData card = new CardData(cards[j].GetCardData());
                            alCard.cardData.Add(card);
                        }
                    }
                }
                else
                {
                    alCard.cardData = new List<CardData>();
                    List<Card> cards = playerObject.GetAllCards();
                    for (int j = 0; j < cards.Count; j++)
                    {
                        CardData card = new CardData(cards[j].GetCardData());
                        alCard.cardData.Add(card);
                    }
                }
                if (!alCard.isOut && !alCard.isLeft && !alCard.isLost)
                {
                    numberOfPlayers++;
                }

                details.Add(alCard);
            }
        }


        // Passes the dealer flag to the next entry in snapshot order, wrapping from the last to
        // the first; with three entries, a dealer at index 1 moves to 2, and one at 2 moves to 0.
        // Only the first flagged entry is moved.
        for (int k = 0; k < details.Count; k++)
        {
            if (details[k].isDealer)
            {
                details[k].isDealer = false;
                if (k >= details.Count - 1)
                {
                    details[0].isDealer = true;
                    break;
                }
                details[k + 1].isDealer = true;
                break;
            }
        }
        // The snapshot is kept here for the next-round load and also handed to GlobalGameManager.
        oldMatchDetails = details;
        GlobalGameManager.instance.SetOldMatchData(details);
        return numberOfPlayers;
    }
    private int GetPlayerScore()
    {
        return -1;
    }



    /// <summary>
    /// DEAL only. Each non-winner's TotalScore becomes lastGamePoints minus this round's
    /// cardPoints, and their points are summed onto the winner's lastGamePoints. For example a
    /// winner at 80 and losers at 80 with 20 and 15 points end at 115, 60 and 65. Records whose
    /// player object is missing are skipped, and winnerIndex stays 0 when no record is flagged
    /// winner.
    /// </summary>
    private void UpdateWinnerScoreForBestOfRound(bool isFinal)
    {
        if (_GamePlayManager.RoomData.gameTypeEnum == GameType.DEAL)
        {
            int score = 0;
            int winnerIndex = 0;
            for (int i = 0; i < winnersList.Count; i++)
            {
                Player playerObject = _GamePlayManager.InGameManager.GetPlayerObject(winnersList[i].playerData.userId);
                if (playerObject != null)
                {
                    if (!winnersList[i].isWinner)
                    {
                        score += winnersList[i].cardPoints;
                        winnersList[i].TotalScore = playerObject.lastGamePoints - winnersList[i].cardPoints;
                    }
                    else
                    {
                        winnerIndex = i;
                        winnersList[i].TotalScore = playerObject.lastGamePoints;
                    }
                }
            }
            winnersList[winnerIndex].TotalScore += score;
            // On the final deal the winner flag moves to the highest TotalScore; the strict
            // comparison keeps the earliest record on a tie.
            if (isFinal)
            {
                int maxScore = -100;
                int indexWinner = 0;
                for (int i = 0; i < winnersList.Count; i++)
                {
                    if (winnersList[i].TotalScore > maxScore)
                    {
                        maxScore = winnersList[i].TotalScore;
                        indexWinner = i;
                    }
                    winnersList[i].isWinner = false;
                }
                winnersList[indexWinner].isWinner = true;
            }
        }
    }

    /// <summary>
    /// Removes an entry whenever the same userId appears later, so the last occurrence survives.
    /// Stepping i back re-checks the element that shifted into the slot; ids 5, 7, 5 become 7, 5.
    /// </summary>
    private void RemoveDuplicateEntries()
    {
        for (int i = 0; i < winnersList.Count; i++)
        {
            if (IsDuplicateEntry(i + 1, winnersList[i].playerData.userId))
            {
                winnersList.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Expects the caller's data[0], the array of per-player entries. Returns the joker card of the
    /// first entry whose player exists and is alive, or null when none does.
    /// </summary>
    private CardData GetJokerCardFromWinnerList(JsonData data)
    {
        Debug.LogError(data.ToJson());
        int count = data.Count;
        for (int i = 0; i < count; i++)
        {
            Player playerObect = _GamePlayManager.InGameManager.GetPlayerObject(int.Parse(data[i]["userId"].ToString()));
            if (playerObect != null)
            {
                if (playerObect.IsUserAlive())
                {
                    return new CardData(data[i]["jocker"]);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// True when userId occurs anywhere from index to the end of winnersList.
    /// </summary>
    private bool IsDuplicateEntry(int index, int userId)
    {
        for (int i = index; i < winnersList.Count; i++)
        {
            if (winnersList[i].playerData.userId == userId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Offline POOL only. When the local player submitted points and made a wrong show, every bot's
    /// round points become 0 and records still at a total of 0 take their cardPoints. Otherwise,
    /// unless the local player dropped, each bot's cardPoints are added to its total; a local drop
    /// changes nothing.
    /// </summary>
    private void UpdatePlayerScoresForPoolMode()
    {

        if (_GamePlayManager.RoomData.gameTypeEnum == GameType.POOL)
        {
            if (_GamePlayManager.InGameManager.GetSubmitedCardsPoint() > 0 && _GamePlayManager.InGameManager.GetMyPlayerObject().IsWrongShow())
            {
                for (int i = 0; i < winnersList.Count; i++)
                {
                    if (winnersList[i].playerData.userId != GlobalGameManager.USER_ID)
                    {
                        winnersList[i].cardPoints = 0;
                    }
                    if (winnersList[i].TotalScore == 0)
                    {
                        Debug.LogError("TotalScore = " + winnersList[i].TotalScore);
                        Debug.LogError("cardPoints = " + winnersList[i].cardPoints);
                        winnersList[i].TotalScore += winnersList[i].cardPoints;
                    }
                }
            }
            else if (!_GamePlayManager.InGameManager.GetMyPlayerObject().IsDrop())
            {
                for (int i = 0; i < winnersList.Count; i++)
                {
                    // The local record already holds this round's points (ShowMyPlayerData).
                    if (winnersList[i].playerData.userId != GlobalGameManager.USER_ID)
                    {
                        winnersList[i].TotalScore += winnersList[i].cardPoints;
                    }
                }
            }

        }
    }


    /// <summary>
    /// Offline result pipeline, run once every seat has a record: pick the winner, apply DEAL or
    /// POOL scoring, snapshot through StoreMatchData, then rebuild every row. The clearing loops
    /// use Destroy, which takes effect at the end of the frame, so the child count does not shrink
    /// inside the loop.
    /// </summary>
    private void ShowOfflineMatchDetails()
    {
        waitingForOtherPlayersText.SetActive(false);
        for (int i = 0; i < container.childCount; i++)
        {
            Destroy(container.GetChild(i).gameObject);
        }

        // Positive local points mean the local player did not win, so the bot with the fewest
        // cardPoints below the starting bound of 100 wins, and the earliest one wins a tie.
        // Otherwise the local record is the winner.
        if (_GamePlayManager.InGameManager.GetSubmitedCardsPoint() > 0)
        {
            int minPoints = 100;
            int minIndex = 100;
            for (int i = 0; i < winnersList.Count; i++)
            {
                if (winnersList[i].playerData.userId != GlobalGameManager.USER_ID)
                {
                    if (winnersList[i].cardPoints < minPoints)
                    {
                        minPoints = winnersList[i].cardPoints;
                        minIndex = i;
                    }
                }
            }
            winnersList[minIndex].isWinner = true;
        }
        else
        {
            for (int i = 0; i < winnersList.Count; i++)
            {
                if (winnersList[i].playerData.userId == GlobalGameManager.USER_ID)
                {
                    winnersList[i].isWinner = true;
                }
            }

        }


        if (_GamePlayManager.RoomData.gameTypeEnum == GameType.DEAL)
        {
            // gameOrPoint is turned into text and parsed, and the final-round scoring runs once
            // currentRound reaches it.
            if (_GamePlayManager.RoomData.currentRound >= int.Parse(_GamePlayManager.RoomData.gameOrPoint.ToString()))
            {
                UpdateWinnerScoreForBestOfRound(true);
            }
            else
            {
                UpdateWinnerScoreForBestOfRound(false);
            }
        }
        else if (_GamePlayManager.RoomData.gameTypeEnum == GameType.POOL)
        {
            UpdatePlayerScoresForPoolMode();
        }
        // Must come after the score updates, since the snapshot reads TotalScore and cardPoints,
        // and before AdjustHeading, since it sets isNextRoundStart.
        StoreMatchData();

        DestroyAllChildElements();

        int headindAdjustedIndex = AdjustHeading();

        RoomData roomData = _GamePlayManager.RoomData;
        bool isWrongsShow = false;
        bool isMyPlayerDropped = false;
        // When the local record shows a first or middle drop, no row in the table gets its cards
        // laid out.
        for (int i = 0; i < winnersList.Count; i++)
        {
            if (winnersList[i].playerData.userId == GlobalGameManager.USER_ID)
            {
                if (winnersList[i].isFirstDrop || winnersList[i].isMiddleDrop)
                {
                    isMyPlayerDropped = true;
                    break;
                }
                isWrongsShow = _GamePlayManager.InGameManager.GetMyPlayerObject().IsWrongShow();
                break;
            }
        }
        for (int i = 0; i < winnersList.Count; i++)
        {
            // Offline rows keep winnersList order, which starts with the local record because
            // ShowMyPlayerData added it first.
            GameObject resultRow = Instantiate(playerResultData[headindAdjustedIndex], container);
            if (roomData.gameTypeEnum != GameType.POINT)
            {
                resultRow.transform.Find("Score").GetComponent<Text>().text = winnersList[i].TotalScore.ToString();
            }
            resultRow.transform.Find("Name").gameObject.GetComponent<Text>().text = winnersList[i].playerData.userName;
            resultRow.transform.Find("Points").gameObject.GetComponent<Text>().text = winnersList[i].cardPoints == 0 ? winnersList[i].cardPoints.ToString() : "" + winnersList[i].cardPoints;
            resultRow.transform.Find("Coins").gameObject.GetComponent<Text>().text = GetOfflineWinningAmount(winnersList[i].isWinner);

            if (winnersList[i].isWinner)
            {
                if (winnersList[i].playerData.userId == GlobalGameManager.USER_ID)
                {
                    SoundManager.instance.ToggleWinningSound(true);
                }
                // In rooms with two seats or fewer the winner's points are shown as 0.
                if (roomData.players <= 2)
                {
                    resultRow.transform.Find("Points").gameObject.GetComponent<Text>().text = "0";
                }
                resultRow.transform.Find("ResultMessage").gameObject.GetComponent<Text>().text = "Winner";
                resultRow.GetComponent<Image>().sprite = WiningBg;
                resultRow.transform.Find("ResultMessage").GetComponent<Text>().enabled = false;
                resultRow.transform.Find("ResultMessage/Win").gameObject.SetActive(true);
                resultRow.transform.Find("Points").GetComponent<Text>().color = normalColor;
                resultRow.transform.Find("Score").GetComponent<Text>().color = normalColor;
                resultRow.transform.Find("Name").GetComponent<Text>().color = normalColor;
            }
            else
            {
                // Result text precedence for non-winners: first drop, then middle drop, then wrong
                // show for the local player, otherwise Lost.
                if (winnersList[i].isFirstDrop)
                {
                    resultRow.transform.Find("ResultMessage").gameObject.GetComponent<Text>().text = "First-Drop";
                }
                else if (winnersList[i].isMiddleDrop)
                {
                    resultRow.transform.Find("ResultMessage").gameObject.GetComponent<Text>().text = "Middle-Drop";
                }
                else if (winnersList[i].playerData.userId == GlobalGameManager.USER_ID)
                {
                    if (_GamePlayManager.InGameManager.GetMyPlayerObject().IsWrongShow())
                    {
                        resultRow.transform.Find("ResultMessage").gameObject.GetComponent<Text>().text = "Wrong Show";
                    }
                    else
                    {
                        resultRow.transform.Find("ResultMessage").gameObject.GetComponent<Text>().text = "Lost";
                    }
                }
                else
                {
                    resultRow.transform.Find("ResultMessage").gameObject.GetComponent<Text>().text = "Lost";
                }
                if (winnersList[i].playerData.userId == GlobalGameManager.USER_ID)
                {
                    resultRow.GetComponent<Image>().color = myPlayerColor;
                }
                else
                {
                    resultRow.GetComponent<Image>().color = normalColor;
                }
            }
            // Anchors read by WaitAndArangeCardSequence to place the cards between FirstPos and
            // LastPos.
            winnersList[i].firstCardPos = resultRow.transform.Find("FirstPos").gameObject.transform;
            winnersList[i].lastCardPos = resultRow.transform.Find("LastPos").gameObject.transform;
            Image[] cardImage = resultRow.transform.Find("Cards").gameObject.GetComponentsInChildren<Image>();
            if (!isMyPlayerDropped)
            {
                ArrangeCardSequence(cardImage, winnersList[i]);

            }


        }
    }
    /// <summary>
    /// Also stops every coroutine on this component, which cancels pending card layouts and a
    /// pending WaitAndShowMessage. Destroy takes effect at frame end, so the index loop visits
    /// every child.
    /// </summary>
    private void DestroyAllChildElements()
    {
        StopAllCoroutines(); // the card layouts of the rows destroyed here
        for (int i = 0; i < container.childCount; i++)
        {
            Destroy(container.GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// Online result path, called with each server message. data[0] holds one entry per player; the
    /// records are parsed, sorted, flagged and drawn. The waiting text stays on while no live
    /// player has a record.
    /// </summary>
    public void ShowWinnersDetails(string serverResponse)
    {
        JsonData data = JsonMapper.ToObject(serverResponse);
        winnersList = new List<WinnersRecord>(SortWinnersList(data));
        resultMessageCount++;
        waitingForOtherPlayersText.SetActive(winnersList.Count == 0);
        CardData jokerCard = GetJokerCardFromWinnerList(data[0]);
        if (jokerCard != null)
        {
            jokerImage.gameObject.SetActive(true);
            jokerImage.sprite = jokerCard.cardsSprite;
        }

        // After the second message (the one that counts a win), if the row count already equals
        // the record count, the rows are not built again; the joker image is still updated above.
        if (winnersList.Count == container.childCount && resultMessageCount > 2)
        {
            return;
        }
        // Reached on the first two messages, or whenever the row count differs from the record
        // count.
        DestroyAllChildElements();


        int headindAdjustedIndex = AdjustHeading();
        bool isMePlayerWrongShowed = _GamePlayManager.InGameManager.GetMyPlayerObject().IsWrongShow();
        bool isAnyPlayerDropped = false;
        bool isThisWrongShow = false;
        int numberOfDropedPlayers = 0;
        int numberOfLeftPlayers = 0;


        // numberOfLeftPlayers counts records that are not out; the drop count and the wrong-show
        // flag decide below whose cards are laid out.
        for (int i = 0; i < winnersList.Count; i++)
        {
            if (winnersList[i].isFirstDrop || winnersList[i].isMiddleDrop)
            {
                numberOfDropedPlayers++;
                isAnyPlayerDropped = true;
            }
            if (winnersList[i].isOut == false)
            {
                numberOfLeftPlayers++;
            }
            if (winnersList[i].isWrongShow)
            {
                isThisWrongShow = true;
            }
        }
        // POOL: a split for the local player is announced once, with its amount, and sent as an
        // analytics event. The amount must parse as a float.
        if (_GamePlayManager.RoomData.gameTypeEnum == GameType.POOL)
        {

            string amount = "0";
            for (int i = 0; i < winnersList.Count; i++)
            {
                if (winnersList[i].playerData.userId == GlobalGameManager.USER_ID)
                {
                    if (winnersList[i].splitMessage.Contains(AUTO_SPLIT_CONSTANT))
                    {
                        amount = winnersList[i].splitAmount;
                        if (!isSplitMessageAlreadyShowed)
                        {
                            _GamePlayManager.InGameUiManager.ShowMessage("AUTO SPLIT \n you will get +" + amount + " coins", null);
                            isSplitMessageAlreadyShowed = true;
                            FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Auto_Split, (float.Parse(amount)));
                        }

                    }
                    else if (winnersList[i].splitMessage.Contains(MANUAL_SPLIT_CONSTANT))
                    {
                        amount = winnersList[i].splitAmount;
                        if (!isSplitMessageAlreadyShowed)
                        {
                            _GamePlayManager.InGameUiManager.ShowMessage("SPLIT \n you will get +" + amount + " coins", null);
                            isSplitMessageAlreadyShowed = true;
                            FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Manual_Split, float.Parse(amount));
                        }
                    }
                }
            }
            Debug.Log("......................going In This 1");
            // Only paid pools with time left revisit the rejoin button. The button shows when
            // GetRejoinPoint returns a positive score and the user has not already rejoined; with
            // no time left its state is not changed here.
            if (!_GamePlayManager.RoomData.isFree)
            {
                if (currentTimer > 0)
                {
                    Debug.Log("......................going In This 2");
                    Debug.Log("isRejoining : " + isRejoinning + "  current Time : " + currentTimer);
                    if (!isRejoinning)
                    {
                        Debug.Log("......................going In This 3");
                        int reJoinPoint = GetRejoinPoint(winnersList);
                        Debug.LogError(".........poolRejoinPoint : " + reJoinPoint);
                        if (reJoinPoint > 0)
                        {
                            Debug.Log("......................going In This 4");


                            rejoinButton.SetActive(true);


                            rejoinPoint = reJoinPoint;
                        }
                        else
                        {
                            rejoinButton.SetActive(false);
                        }
                    }
                    else
                    {
                        rejoinButton.SetActive(false);
                    }
                }

            }
        }
        else
        {
            rejoinButton.SetActive(false);
        }
        // Only players found alive get a row. The Points text gets a "+" whenever
        // pointsForSorting, parsed from the same value, is nonzero; "12" shows "+12" and "0" shows
        // "0".
        for (int i = 0; i < winnersList.Count(); i++)
        {
            Player playerObject = _GamePlayManager.InGameManager.GetPlayerObject(winnersList[i].playerData.userId);
            if (playerObject != null && playerObject.IsUserAlive())
            {
                GameObject resultRow = Instantiate(playerResultData[headindAdjustedIndex], container);
                Image[] cardImage = resultRow.transform.Find("Cards").gameObject.GetComponentsInChildren<Image>();
                resultRow.transform.Find("Name").gameObject.GetComponent<Text>().text = winnersList[i].playerData.userName;
                resultRow.transform.Find("Points").gameObject.GetComponent<Text>().text = winnersList[i].pointsForSorting != 0 ? "+" + winnersList[i].currentCardPoint : winnersList[i].currentCardPoint.ToString();
                if (_GamePlayManager.RoomData.gameTypeEnum == GameType.POINT)
                {
                    // POINT rooms show the total multiplied by 10 and truncated; a total of "2.5"
                    // shows 25.
                    resultRow.transform.Find("Score").GetComponent<Text>().text = "" + (int)(float.Parse(winnersList[i].totalCardPoint) * 10);
                }
                else
                {
                    resultRow.transform.Find("Score").GetComponent<Text>().text = winnersList[i].totalCardPoint;
                }

                if (winnersList[i].isWinner)
                {
                    if (_GamePlayManager.RoomData.gameTypeEnum == GameType.POINT)
                    {
                        winAmountText.text = winnersList[i].winningOrLosingAmount;
                    }
                    resultRow.transform.Find("ResultMessage").gameObject.GetComponent<Text>().text = "Winner";
                    InitiateWinner(resultRow);
                    // The winner row moves to the top, above the local row that SortWinnersList
                    // put first.
                    resultRow.transform.SetSiblingIndex(0);
                    resultRow.GetComponent<Image>().color = winningColor;

                    // Coins are filled only when the game is over, or in POINT rooms every round.
                    // The local win counter is raised only on the second message.
                    if (isGameOver)
                    {
                        if (winnersList[i].playerData.userId == GlobalGameManager.USER_ID)
                        {
                            if (resultMessageCount == 2)
                            {
                                GlobalGameManager.instance.GetPlayerPrgressData().winMatches[(int)(_GamePlayManager.RoomData.gameTypeEnum)]++;    //winning increment
                            }
                        }
                        resultRow.transform.Find("Coins").gameObject.GetComponent<Text>().text = "+" + winnersList[i].winningOrLosingAmount;
                    }
                    else
                    {
                        if (_GamePlayManager.RoomData.gameTypeEnum == GameType.POINT)
                        {
                            resultRow.transform.Find("Coins").gameObject.GetComponent<Text>().text = "+" + winnersList[i].winningOrLosingAmount;
                        }
                    }
                }
                else
                {
                    if (isGameOver)
                    {
                        resultRow.transform.Find("Coins").gameObject.GetComponent<Text>().text = "-" + winnersList[i].winningOrLosingAmount;
                    }
                    else
                    {
                        if (_GamePlayManager.RoomData.gameTypeEnum == GameType.POINT)
                        {
                            resultRow.transform.Find("Coins").gameObject.GetComponent<Text>().text = "-" + winnersList[i].winningOrLosingAmount;
                        }
                    }
                    if (winnersList[i].isFirstDrop)
                    {
                        resultRow.transform.Find("ResultMessage").gameObject.GetComponent<Text>().text = "First-Drop";
                    }
                    else if (winnersList[i].isMiddleDrop)
                    {
                        resultRow.transform.Find("ResultMessage").gameObject.GetComponent<Text>().text = "Middle-Drop";
                    }
                    else if (winnersList[i].resultStatus != null && winnersList[i].resultStatus.result.Contains("wrongShow"))
                    {
                        resultRow.transform.Find("ResultMessage").gameObject.GetComponent<Text>().text = "Wrong Show";
                    }
                    else if (winnersList[i].resultStatus != null && winnersList[i].resultStatus.result.Contains(GameConstants.DROP_CONSTANT))
                    {
                        resultRow.transform.Find("ResultMessage").gameObject.GetComponent<Text>().text = "Drop";
                    }
                    else
                    {
                        resultRow.transform.Find("ResultMessage").gameObject.GetComponent<Text>().text = "Lost";
                    }
                    if (winnersList[i].playerData.userId == GlobalGameManager.USER_ID)
                    {
                        resultRow.GetComponent<Image>().color = myPlayerColor;
                    }
                    else
                    {
                        resultRow.GetComponent<Image>().color = normalColor;
                    }
                }
                // Two-player match: after a wrong show only the local row shows cards, and only if
                // the local player made the wrong show; otherwise both rows show cards unless
                // anyone dropped. Larger match: cards are laid out only while dropped players
                // number fewer than the not-out players minus one, and dropped players' rows stay
                // empty. For example 1 dropped of 4 lays out the other three rows; 3 of 4 lays out
                // none.
                if (winnersList[i].cardGroups != null)
                {
                    winnersList[i].firstCardPos = resultRow.transform.Find("FirstPos").gameObject.transform;
                    winnersList[i].lastCardPos = resultRow.transform.Find("LastPos").gameObject.transform;
                    if (_GamePlayManager.InGameManager.GetMatchDetals().players.Count == 2)
                    {
                        if (isThisWrongShow)
                        {
                            if (isMePlayerWrongShowed)
                            {
                                if (winnersList[i].playerData.userId == GlobalGameManager.USER_ID)
                                {
                                    ArrangeCardSequence(cardImage, winnersList[i]);
                                }
                            }
                        }
                        else
                        {
                            if (isAnyPlayerDropped == false)
                            {
                                ArrangeCardSequence(cardImage, winnersList[i]);
                            }
                        }
                    }
                    else
                    {
                        if (numberOfDropedPlayers < numberOfLeftPlayers - 1)
                        {
                            if (winnersList[i].isFirstDrop || winnersList[i].isMiddleDrop)
                            {

                            }
                            else
                            {
                                ArrangeCardSequence(cardImage, winnersList[i]);
                            }
                        }
                    }


                }

                // A message containing this text adds a second row for the record with its Left
                // marker shown and tinted leftColor; its ResultMessage is hidden while a next
                // round is due.
                if (winnersList[i].splitMessage.Contains("All players are left"))
                {

                    GameObject resultRowLeft = Instantiate(playerResultData[headindAdjustedIndex], container);
                    resultRowLeft.transform.Find("ResultMessage").gameObject.SetActive(!isNextRoundStart);
                    GameObject leftRowObject = resultRowLeft.transform.Find("Left").gameObject;
                    leftRowObject.SetActive(true);
                    leftRowObject.GetComponent<Image>().color = leftColor;
                }
            }
            else if (playerObject == null)
            {
                Debug.LogError("Null reference exception found player object is null in ResultScreenManager.ShowMyPlayerData");
            }
            else if (playerObject.IsUserAlive() == false)
            {
                Debug.Log("Hiding Player Result");
            }
        }
    }

    /// <summary>
    /// Sets the timer text and records the state passed in. After the pop-up has been shown and a
    /// rematch chosen, the text instead reports the rematch countdown or that a new match is
    /// loading. With 5 or fewer seconds left the pop-up is forced shut; with 6 to 20 left in a
    /// finished game it opens the first time only, for example remainingTime 15 with isOver true.
    /// </summary>
    public void ShowTime(string message, bool isOver = false, int remainingTime = 0)
    {
        if (isIgnoreGameOverTimer)
        {
            if (_GamePlayManager.InGameManager.isClickedOnRematched)
            {
                if (_GamePlayManager.InGameManager.isRestartMatch)
                {
                    timerText.text = "Loading new match";
                }
                else
                {
                    timerText.text = "Game starts in " + remainingTime + " Second(s)";
                }
            }
            else
            {
                timerText.text = message;
            }
        }
        else
        {
            timerText.text = message;
        }
        isGameOver = isOver;
        // Offline, any call without isOver true marks a next round as due, including the
        // ShowTime("") in Start.
        if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {
            isNextRoundStart = !isGameOver;
        }
        currentTimer = remainingTime;
        if (currentTimer <= 5)
        {
            ToggleReplayPopUp(false, true);
        }
        else if (currentTimer <= 20 && isGameOver && isReplayActionTaken == false)
        {
            isReplayActionTaken = true;
            ToggleReplayPopUp(true);
        }
    }

    /// <summary>
    /// Offline, builds the local record: TotalScore is the previous round's Score plus this round's
    /// points, or just the points on the first round, and stays 0 when previous data lacks the
    /// local id. Online it only shows the waiting text. Both then add a placeholder row with "--"
    /// texts and the local cards; offline also fills the result text. Without a local player object
    /// the whole screen destroys itself.
    /// </summary>
    public void ShowMyPlayerData(Sprite[] playerCardSprite, int calculatedPoints)
    {
        if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {
            Player selfPlayerObject = _GamePlayManager.InGameManager.GetMyPlayerObject();
            WinnersRecord winnerRecord = new WinnersRecord();
            List<AllPlayersCard> oldDetails = GlobalGameManager.instance.GetoldMatchDetailsOffline();
            if (oldDetails != null)
            {
                for (int j = 0; j < oldDetails.Count; j++)
                {
                    if (selfPlayerObject.GetPlayerData().userId == oldDetails[j].playerData.userId)
                    {
                        winnerRecord.TotalScore = oldDetails[j].Score + calculatedPoints;
                    }
                }
            }
            else
            {
                winnerRecord.TotalScore = calculatedPoints;
            }
            winnerRecord.playerData = _GamePlayManager.InGameManager.GetMyPlayerObject().GetPlayerData();
            winnerRecord.cardPoints = calculatedPoints;
            winnerRecord.cardSprites = playerCardSprite;
            winnerRecord.cardGroups = new List<List<CardData>>(GetCardDataList(_GamePlayManager.InGameManager.GetMyPlayerObject().GetAllCardsGroup()));
            winnerRecord.isFirstDrop = _GamePlayManager.InGameManager.GetMyPlayerObject().IsFirstDrop();
            winnerRecord.isMiddleDrop = _GamePlayManager.InGameManager.GetMyPlayerObject().IsMiddleDrop();
            AddIntoWinnersList(winnerRecord);
        }
        else
        {
            waitingForOtherPlayersText.SetActive(true);
        }
        Player playerObject = _GamePlayManager.InGameManager.GetMyPlayerObject();
        if (playerObject != null)
        {
            int headingIndex = AdjustHeading();
            GameObject resultRow = Instantiate(playerResultData[headingIndex], container);
            Image[] cardImage = resultRow.transform.Find("Cards").gameObject.GetComponentsInChildren<Image>();
            // A throwaway record used only to lay out this row's cards; it is not added to
            // winnersList.
            WinnersRecord record = new WinnersRecord();
            record.cardGroups = GetCardDataList(playerObject.GetAllCardsGroup());
            record.firstCardPos = resultRow.transform.Find("FirstPos").gameObject.transform;
            record.lastCardPos = resultRow.transform.Find("LastPos").gameObject.transform;
            if (!_GamePlayManager.InGameManager.GetMyPlayerObject().IsDrop())
            {
                ArrangeCardSequence(cardImage, record);
            }
            resultRow.transform.Find("Name").gameObject.GetComponent<Text>().text = playerObject.GetPlayerData().userName;
            resultRow.transform.Find("Points").gameObject.GetComponent<Text>().text = "--";
            resultRow.transform.Find("ResultMessage").gameObject.GetComponent<Text>().text = "--";
            resultRow.transform.Find("Score").GetComponent<Text>().text = "--";
            resultRow.transform.Find("Coins").GetComponent<Text>().text = "--";
            if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
            {
                // Offline result text precedence: 0 points means Winner, then first drop, middle
                // drop, wrong show when the local player showed first, otherwise Lost.
                if (calculatedPoints == 0)
                {
                    resultRow.transform.Find("ResultMessage").GetComponent<Text>().text = "Winner";
                }
                else if (playerObject.IsFirstDrop())
                {
                    resultRow.transform.Find("ResultMessage").GetComponent<Text>().text = "First-Drop";
                }
                else if (playerObject.IsMiddleDrop())
                {
                    resultRow.transform.Find("ResultMessage").GetComponent<Text>().text = "Middle-Drop";
                }
                else if (_GamePlayManager.InGameManager.IsMeShowedFirstCard())
                {
                    resultRow.transform.Find("ResultMessage").GetComponent<Text>().text = "Wrong Show";
                }
                else
                {
                    resultRow.transform.Find("ResultMessage").GetComponent<Text>().text = "Lost";
                }
            }
        }
        else
        {
            Destroy(gameObject);
            Debug.LogError("Null reference exception found player object is null in ResultScreenManager.ShowMyPlayerData");
        }
    }

    /// <summary>
    /// InvokeRepeating ticks first after 0.1 seconds and then every second. The IsInvoking guards
    /// keep a second start from doubling the ticks and make stopping a no-op when nothing runs.
    /// </summary>
    public void ToggleResultTimer(bool isShow)
    {
        if (isShow)
        {
            if (!IsInvoking("UpdateCountDown"))
            {
                // The countdown starts at 11 only when none is running, so a second call keeps the
                // current count; the 5 extra seconds that StoreMatchData may have added stay on top.
                timerCountDown += GameConstants.RESULT_SCREEN_TIMER_LIMIT;
                InvokeRepeating("UpdateCountDown", 0.1f, 1f);
            }
        }
        else
        {
            if (IsInvoking("UpdateCountDown"))
            {
                CancelInvoke("UpdateCountDown");
            }
        }
    }

    /// <summary>
    /// Each tick lowers the count; at zero it stops, flushes the table data and then either loads
    /// the next offline round from the snapshot, reloads the scene for a rematch with round and old
    /// data cleared, or leaves for the main menu. The text is refreshed even on the final tick.
    /// </summary>
    private void UpdateCountDown()
    {
        if (timerCountDown > 0)
        {
            timerCountDown--;
            if (timerCountDown <= 0)
            {
                ToggleResultTimer(false);
                _GamePlayManager.InGameManager.FlushGameData(false, false);
                if (isNextRoundStart && oldMatchDetails != null)
                {
                    _GamePlayManager.InGameManager.StartLoadingOfflineGame(oldMatchDetails);
                    _GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.ResultScreen, false);
                }
                else if (_GamePlayManager.InGameManager.isClickedOnRematched)
                {
                    _GamePlayManager.RoomData.currentRound = 0;
                    GlobalGameManager.instance.SetOldMatchData(null);
                    _GamePlayManager.InGameManager.ReloadGameScene();
                }
                else
                {
                    // The game is over: the next game starts from fresh totals, as a rematch does.
                    GlobalGameManager.instance.SetOldMatchData(null);
                    _GamePlayManager.InGameManager.WaitAndLeaveTable("Game over", 2);
                    GlobalGameManager.instance.LoadScene(GameScenes.MainMenu, "");
                }
            }
        }
        else
        {
            ToggleResultTimer(false);
        }
        if (isNextRoundStart)
        {
            ShowTime("Get ready, Next round starts in " + timerCountDown + " second(s)");
        }
        else
        {
            if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
            {
                // Offline end-of-game ticks pass isOver and the count, which lets ShowTime open
                // the replay pop-up at 20 seconds or less and close it at 5 or less.
                ShowTime(" Game ends in " + timerCountDown + " Second(s)", true, timerCountDown);
            }
            else
            {
                ShowTime(" Next round starts in " + timerCountDown + " Second(s)");
            }
        }

    }

    /// <summary>
    /// Layout runs in a coroutine, so DestroyAllChildElements can cancel it when rows are rebuilt.
    /// </summary>
    private void ArrangeCardSequence(Image[] cardImage, WinnersRecord winnerRecords)
    {
        StartCoroutine(WaitAndArangeCardSequence(cardImage, winnerRecords));
    }

    /// <summary>
    /// Waits a frame or so, then spreads the cards from FirstPos towards LastPos, adding one unit
    /// between groups. For example a span of 100 with 3 groups and 13 images leaves 100 − 2 = 98,
    /// or about 7.54 per card. The row needs at least as many images as there are cards.
    /// </summary>
    private IEnumerator WaitAndArangeCardSequence(Image[] cardImage, WinnersRecord winnerRecords)
    {
        yield return new WaitForSeconds(0.001f);
        Vector3 startPos = winnerRecords.firstCardPos.position;
        float length = winnerRecords.lastCardPos.position.x - startPos.x;
        float extraSpacing = 1.0f;
        length -= (winnerRecords.cardGroups.Count - 1) * extraSpacing;
        length /= cardImage.Length;
        Vector3 newPos = startPos;
        int k = 0;
        for (int i = 0; i < winnerRecords.cardGroups.Count; i++)
        {
            for (int j = 0; j < winnerRecords.cardGroups[i].Count; j++)
            {
                // A printed joker uses the shared joker sprite in normal color with no icon; a
                // wild card of any other rank keeps its own sprite, takes the joker tint and shows
                // the joker icon.
                if (_GamePlayManager.CardsManager.IsJokerCard(winnerRecords.cardGroups[i][j]))
                {
                    if (winnerRecords.cardGroups[i][j].cardNumber == CardNumber.JOKER)
                    {
                        cardImage[k].sprite = _GamePlayManager.CardsManager.jokerCardSprite;
                        cardImage[k].color = _GamePlayManager.CardsManager.normalCardColor;
                        cardImage[k].transform.Find("Joker_Icon").gameObject.SetActive(false);
                    }
                    else
                    {
                        cardImage[k].sprite = winnerRecords.cardGroups[i][j].cardsSprite;
                        cardImage[k].color = _GamePlayManager.CardsManager.jokerCardColor;
                        cardImage[k].transform.Find("Joker_Icon").gameObject.SetActive(true);
                    }
                }
                else
                {
                    cardImage[k].sprite = winnerRecords.cardGroups[i][j].cardsSprite;
                    cardImage[k].color = _GamePlayManager.CardsManager.normalCardColor;
                    cardImage[k].transform.Find("Joker_Icon").gameObject.SetActive(false);
                }
                cardImage[k].transform.position = newPos;
                newPos.x += length;
                k++;
            }
            newPos.x += extraSpacing;
        }
    }

    /// <summary>
    /// Converts groups of Card into groups of CardData, keeping both the grouping and the order.
    /// </summary>
    private List<List<CardData>> GetCardDataList(List<List<Card>> availableCards)
    {
        List<List<CardData>> outputArray = new List<List<CardData>>();
        for (int i = 0; i < availableCards.Count; i++)
        {
            List<CardData> cards = new List<CardData>();
            for (int j = 0; j < availableCards[i].Count; j++)
            {
                cards.Add(availableCards[i][j].GetCardData());
            }
            outputArray.Add(cards);
        }
        return outputArray;
    }
    /// <summary>
    /// Online POINT rooms give "POINTS"; other online types give the type name and gameOrPoint,
    /// such as "POOL 101"; offline gives an empty string.
    /// </summary>
    private string GetHeading()
    {
        if (GlobalGameManager.instance.GetGameMode() != GameMode.OFFLINE)
        {
            if (_GamePlayManager.RoomData.gameTypeEnum == GameType.POINT)
            {
                return "POINTS";
            }
            else
            {
                return _GamePlayManager.RoomData.gameTypeEnum + " " + _GamePlayManager.RoomData.gameOrPoint;
            }
        }
        return "";
    }

    /// <summary>
    /// False once the game is over, in rooms of two seats or fewer, when the local player is out or
    /// anyone is rejoining; otherwise true when two to four players are not out.
    /// </summary>
    private bool IsSplitActive(List<WinnersRecord> onlinePlayersList)
    {
        if (isGameOver || _GamePlayManager.RoomData.players <= 2)
        {
            return false;
        }
        int noOfPlayerLeft = 0;
        for (int i = 0; i < onlinePlayersList.Count; i++)
        {
            if (onlinePlayersList[i].playerData.userId == GlobalGameManager.USER_ID)
            {
                if (onlinePlayersList[i].isOut == true)
                {
                    return false;
                }
            }
            if (onlinePlayersList[i].isRejoininnig)
            {
                return false;
            }
            if (!onlinePlayersList[i].isOut)
            {
                noOfPlayerLeft++;
            }
        }
        return noOfPlayerLeft >= 2 && noOfPlayerLeft <= 4;
    }
    /// <summary>
    /// Returns the local player's splitAmount, or "0" when no record has the local id.
    /// </summary>
    private string GetMySplitAmount(List<WinnersRecord> playersList)
    {
        for (int i = 0; i < playersList.Count; i++)
        {
            if (playersList[i].playerData.userId == GlobalGameManager.USER_ID)
            {
                return playersList[i].splitAmount;
            }
        }
        return "0";
    }

    /// <summary>
    /// Applies the winner style: winning background, text result hidden in favor of the Win marker,
    /// and normalColor on the text fields.
    /// </summary>
    private void InitiateWinner(GameObject resultRow)
    {
        resultRow.GetComponent<Image>().sprite = WiningBg;
        resultRow.transform.Find("ResultMessage").GetComponent<Text>().enabled = false;
        resultRow.transform.Find("ResultMessage/Win").gameObject.SetActive(true);
        resultRow.transform.Find("Coins").GetComponent<Text>().color = normalColor;
        resultRow.transform.Find("Points").GetComponent<Text>().color = normalColor;
        resultRow.transform.Find("Score").GetComponent<Text>().color = normalColor;
        resultRow.transform.Find("Name").GetComponent<Text>().color = normalColor;
    }

    /// <summary>
    /// Parses data[0] into records for living players, then puts the local record first and the
    /// rest in ascending order of this round's points. OrderBy keeps server order among equal
    /// points.
    /// </summary>
    private List<WinnersRecord> SortWinnersList(JsonData data)
    {
        List<WinnersRecord> winners = new List<WinnersRecord>();
        int entiresCount = data[0].Count;
        for (int i = 0; i < entiresCount; i++)
        {
            WinnersRecord recordObject = new WinnersRecord();
            Player playerObject = _GamePlayManager.InGameManager.GetPlayerObject(int.Parse(data[0][i]["userId"].ToString()));
            if (playerObject != null)
            {
                if (playerObject.IsUserAlive())
                {
                    recordObject.playerData = playerObject.GetPlayerData();
                    recordObject.currentCardPoint = data[0][i]["gamePoints"].ToString();
                    recordObject.totalCardPoint = data[0][i]["totalPoints"].ToString();
                    recordObject.winningOrLosingAmount = data[0][i]["winningAmount"].ToString();
                    recordObject.splitMessage = data[0][i]["message"].ToString();
                    // Each flag is true only when the JSON value equals true.
                    recordObject.isWinner = data[0][i]["isWinner"].Equals(true);
                    recordObject.isRejoininnig = data[0][i]["isReJoin"].Equals(true);
                    recordObject.isSplit = data[0][i]["isSplit"].Equals(true);
                    recordObject.isFirstDrop = data[0][i]["isFirstDrop"].Equals(true);
                    recordObject.isMiddleDrop = data[0][i]["isMiddleDrop"].Equals(true);
                    if (data[0][i]["splitAmount"] == null)
                    {
                        recordObject.splitAmount = "0";
                    }
                    else
                    {
                        // The amount is reformatted with two decimals; "12.5" becomes "12.50".
                        recordObject.splitAmount = float.Parse(data[0][i]["splitAmount"].ToString()).ToString("0.00");
                    }
                    if (data[0][i]["cardGroup"] != null)
                    {

                        if (data[0][i]["cardGroup"].Count > 0)
                        {
                            if (data[0][i]["cardGroup"]["result"] != null)
                            {
                                recordObject.isWrongShow = data[0][i]["cardGroup"]["result"].ToString().Contains("wrongShow");
                            }
                        }


                    }
                    recordObject.resultStatus = null;
                    // Sorting uses this round's points, not the running total; in POOL a player
                    // whose total points reach gameOrPoint is marked out.
                    recordObject.pointsForSorting = float.Parse(recordObject.currentCardPoint);
                    if (_GamePlayManager.RoomData.gameTypeEnum == GameType.POOL)
                    {
                        // In POOL a total of "105" with gameOrPoint 101 marks the player out.
                        recordObject.isOut = float.Parse(recordObject.totalCardPoint) >= _GamePlayManager.RoomData.gameOrPoint;
                    }
                    else
                    {
                        recordObject.isOut = false;
                    }
                    bool isGroupsProcessed = false;
                    if (data[0][i]["cardGroup"] != null)
                    {
                        if (data[0][i]["cardGroup"].Count > 0)
                        {
                            recordObject.resultStatus = new ResultStatus();
                            recordObject.resultStatus.result = data[0][i]["cardGroup"]["result"].ToString();
                            recordObject.resultStatus.groups = null;
                            if (data[0][i]["cardGroup"]["groups"].Count > 0)
                            {
                                int globalCounter = 0;
                                recordObject.cardGroups = new List<List<CardData>>();
                                for (int k = 0; k < data[0][i]["cardGroup"]["groups"].Count; k++)
                                {
                                    List<CardData> currentGroup = new List<CardData>();
                                    // groups lists group sizes that split the flat cards array in
                                    // order; sizes 3, 4, 6 take cards 0–2, 3–6 and 7–12.
                                    for (int j = 0; j < int.Parse(data[0][i]["cardGroup"]["groups"][k].ToString()); j++)
                                    {
                                        CardData card = new CardData(data[0][i]["cards"][globalCounter]);
                                        globalCounter++;
                                        currentGroup.Add(card);
                                    }
                                    recordObject.cardGroups.Add(currentGroup);
                                }
                                isGroupsProcessed = true;
                            }
                            else
                            {
                                Debug.LogError("groups is null or empty in sort method resultScreen");
                            }
                        }
                        else
                        {
                            Debug.LogError("cardGroup is null or empty in sort method resultScreen");
                        }
                    }
                    else
                    {
                        Debug.LogError("cardGroup is null or empty in sort method resultScreen");
                    }
                    // Without group data every card of the entry goes into one group, so the row
                    // still shows the hand.
                    if (isGroupsProcessed == false)
                    {
                        Debug.LogError("Card Groups not found In ResultScreenManager.Sortcards for " + recordObject.playerData.userId);
                        recordObject.cardGroups = new List<List<CardData>>();
                        List<CardData> allCards = new List<CardData>();
                        for (int j = 0; j < data[0][i]["cards"].Count; j++)
                        {
                            CardData card = new CardData(data[0][i]["cards"][j]);
                            allCards.Add(card);
                        }
                        recordObject.cardGroups.Add(allCards);
                    }
                    winners.Add(recordObject);
                }
            }
        }
        // The local record is removed before sorting and put back at the front, so it stays first
        // whatever its points.
        WinnersRecord myRecord = null;
        for (int i = 0; i < winners.Count(); i++)
        {
            if (winners[i].playerData.userId == GlobalGameManager.USER_ID)
            {
                myRecord = winners[i];
                winners.RemoveAt(i);
                break;
            }
        }
        winners = winners.OrderBy(s => s.pointsForSorting).ToList();
        if (myRecord != null)
        {
            winners.Insert(0, myRecord);
        }
        else
        {
            Debug.LogError("Null Reference exception found myrecord is null in resultScreenManager.SortWinnersList");
        }

        return winners;
    }

    /// <summary>
    /// POOL only, and false when the game is over or the room has two seats or fewer. Counts
    /// records whose total is above 79, or above 174 when gameOrPoint is over 200, and is true when
    /// exactly one is. Empty totals are rewritten to "0" in the records themselves.
    /// </summary>
    public bool OtherCanRejoin(List<WinnersRecord> winnersRecord)
    {
        if (isGameOver || _GamePlayManager.RoomData.players <= 2)
        {
            return false;
        }
        if (_GamePlayManager.RoomData.gameTypeEnum == GameType.POOL)
        {
            int poolPoints = int.Parse(_GamePlayManager.RoomData.gameOrPoint.ToString());
            int newThresholdPoint = 79;
            if (poolPoints > 200)
            {
                newThresholdPoint = 174;
            }
            int count = 0;
            for (int i = 0; i < winnersRecord.Count; i++)
            {
                if (string.IsNullOrEmpty(winnersRecord[i].totalCardPoint))
                {
                    winnersRecord[i].totalCardPoint = "0";
                }
                if (winnersRecord[i].totalCardPoint.Length <= 0)
                {
                    winnersRecord[i].totalCardPoint = "0";
                }
                if (int.Parse(winnersRecord[i].totalCardPoint) > newThresholdPoint)
                {
                    count++;
                }
            }
            return count == 1;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// POOL only; -1 means no rejoin. The local total must exceed gameOrPoint, every other total
    /// must be at most the threshold (79, or 174 above 200), and at least two others must exist;
    /// the result is the highest other total plus one. With target 101, local 105 and others 40 and
    /// 62, it returns 63. Ids are read from winnersList at each index, and ShowWinnersDetails
    /// passes that same list.
    /// </summary>
    public int GetRejoinPoint(List<WinnersRecord> winnersRecord)
    {
        if (isGameOver || _GamePlayManager.InGameManager.GetMatchDetals().players.Count < 2)
        {
            return -1;
        }
        if (_GamePlayManager.RoomData.gameTypeEnum == GameType.POOL)
        {
            int poolPoints = int.Parse(_GamePlayManager.RoomData.gameOrPoint.ToString());
            int newThresholdPoint = 79;
            if (poolPoints > 200)
            {
                newThresholdPoint = 174;
            }
            bool isMe = false;
            List<int> scores = new List<int>();
            for (int i = 0; i < winnersRecord.Count; i++)
            {
                if (string.IsNullOrEmpty(winnersRecord[i].totalCardPoint))
                {
                    winnersRecord[i].totalCardPoint = "0";
                }
                if (winnersRecord[i].totalCardPoint.Length <= 0)
                {
                    winnersRecord[i].totalCardPoint = "0";
                }
                int score = int.Parse(winnersRecord[i].totalCardPoint);
                if (winnersList[i].playerData.userId == GlobalGameManager.USER_ID)
                {
                    if (score > poolPoints)
                    {
                        isMe = true;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    if (score <= newThresholdPoint)
                    {
                        scores.Add(score);
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            if (isMe)
            {
                if (scores.Count > 1)
                {
                    scores.Sort();
                    if (scores[scores.Count - 1] > newThresholdPoint)
                    {
                        return -1;
                    }
                    else
                    {
                        return scores[scores.Count - 1] + 1;
                    }
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Shows the message after one second; DestroyAllChildElements cancels it if rows are rebuilt
    /// first.
    /// </summary>
    private IEnumerator WaitAndShowMessage(string messageToShow)
    {
        yield return new WaitForSeconds(1.0f);
        _GamePlayManager.InGameUiManager.ShowMessage(messageToShow);
    }

    /// <summary>
    /// Accepting needs the first gamePoints balance to reach requireAmountForEntry, or both flags
    /// fall back to false with a message. The pop-up is hidden before isClickedOnRematched is set,
    /// and the rematch request is sent only when the answer is still yes.
    /// </summary>
    public void OnClickOnReplayPopUp(bool isReplay)
    {
        wishToReplay = isReplay;
        if (isReplay)
        {
            if (float.Parse(GlobalGameManager.instance.GetPlayerPersonalDetails().gamePoints[0]) < float.Parse(_GamePlayManager.RoomData.requireAmountForEntry.ToString()))
            {
                _GamePlayManager.InGameUiManager.ShowMessage("You don't have enough coins to Replay the game.");
                isReplay = wishToReplay = false;
            }
        }
        isReplayActionTaken = true;
        ToggleReplayPopUp(false);
        _GamePlayManager.InGameManager.isClickedOnRematched = isReplay;
        if (isReplay)
        {
            _GamePlayManager.SocketController.SendReMatchRequest();
        }
    }

    /// <summary>
    /// Showing the pop-up sets isIgnoreGameOverTimer, and the bottom header's layout group is
    /// enabled only while it shows. Tournament and play-with-friends rooms never show it. Forced
    /// hiding in the last seconds notes once that a rematch was chosen.
    /// </summary>
    private void ToggleReplayPopUp(bool isShow, bool isNeglectTime = false)
    {
        if (isShow)
        {
            isIgnoreGameOverTimer = true;
        }
        transform.Find("Panel/BottomHeader/Image").GetComponent<HorizontalLayoutGroup>().enabled = isShow;
        if (_GamePlayManager.RoomData.gameMode == GameMode.TOURNAMENT || _GamePlayManager.RoomData.gameMode == GameMode.PLAY_WITH_FRIENDS)
        {
            replayPopUp.SetActive(false);
        }
        else
        {
            replayPopUp.SetActive(isShow);
            // Showing the pop-up resets the wish to false, so the rematch only happens after the
            // user picks it; hiding it keeps the user's choice.
            wishToReplay = !isShow && wishToReplay;
            if (isShow)
            {
                _GamePlayManager.InGameManager.isClickedOnRematched = wishToReplay;
            }
            else if (isNeglectTime)
            {
                if (isRematchRequestSent == false && _GamePlayManager.InGameManager.isClickedOnRematched)
                {
                    isRematchRequestSent = true;
                }
            }
            SetReplayColor();
        }
    }

    /// <summary>
    /// Flips the rematch choice. Turning it on in an online room requires enough balance, or it is
    /// turned back off with a message; offline there is no check. The result is copied into
    /// isClickedOnRematched.
    /// </summary>
    public void ToggleWishToReplay()
    {
        wishToReplay = !wishToReplay;
        if (wishToReplay)
        {
            RoomData roomData = _GamePlayManager.RoomData;
            if (roomData.gameMode != GameMode.OFFLINE)
            {
                if (float.Parse(roomData.requireAmountForEntry.ToString()) > float.Parse(GlobalGameManager.instance.GetPlayerPersonalDetails().gamePoints[0]))
                {
                    _GamePlayManager.InGameUiManager.ShowMessage("You don't have sufficient balance for rematch");
                    wishToReplay = false;
                    SetReplayColor();
                    return;
                }
            }
        }
        _GamePlayManager.InGameManager.isClickedOnRematched = wishToReplay;
        SetReplayColor();
    }

    /// <summary>
    /// Full alpha shows the replay image when a rematch is chosen; zero alpha hides it.
    /// </summary>
    private void SetReplayColor()
    {
        replayImage.color = wishToReplay ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0);
    }

    /// <summary>
    /// True only for a two-player match in which any record is a wrong show; missing managers or
    /// match data give false.
    /// </summary>
    public bool IsHideCards(WinnersRecord[] winnerRecords)
    {
        if (_GamePlayManager.InGameManager != null)
        {
            if (_GamePlayManager.InGameManager.GetMatchDetals() != null)
            {
                if (_GamePlayManager.InGameManager.GetMatchDetals().numberOfPlayers == 2)
                {
                    for (int i = 0; i < winnerRecords.Length; i++)
                    {
                        if (winnerRecords[i].isWrongShow)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True when any record in the list is a wrong show, false for an empty list.
    /// </summary>
    private bool IsWrongShow(List<WinnersRecord> winnerRecords)
    {
        for (int i = 0; i < winnerRecords.Count; i++)
        {
            if (winnerRecords[i].isWrongShow)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds the header line, for example "Score Window | Game ID: 77 | Deal #:3" for DEAL; any
    /// type outside the three cases keeps only the prefix.
    /// </summary>
    private string GetTableDetails()
    {
        string details = "Score Window | ";
        string tableId = _GamePlayManager.SocketController.GetTableId();
        string roundNo = "" + _GamePlayManager.SocketController.GetRoundNo();
        switch (_GamePlayManager.RoomData.gameTypeEnum)
        {
            case GameType.POINT:
                details += "Game ID: " + tableId;
                break;
            case GameType.DEAL:
                details += "Game ID: " + tableId + " | Deal #:" + roundNo;
                break;
            case GameType.POOL:
                details += "Game ID: " + tableId + " | Round #:" + roundNo;
                break;
        }

        return details;
    }

    /// <summary>
    /// Leaving goes through the UI manager's Leave_Room event.
    /// </summary>
    public void OnClickOnBackButton()
    {
        _GamePlayManager.InGameUiManager.HandleUiEvents(InGameUiEvents.Leave_Room);
    }

    /// <summary>
    /// With enough balance the user gets a confirmation. Its callback checks the button again,
    /// since a later ShowWinnersDetails may have hidden it while the dialog was open, then sends
    /// rejoinPoint, hides the button and sets isRejoinning so it is not shown again. Without enough
    /// balance the button is hidden.
    /// </summary>
    public void OnClickOnRejoin()
    {
        if (float.Parse(GlobalGameManager.instance.GetPlayerPersonalDetails().gamePoints[0]) >= _GamePlayManager.RoomData.requireAmountForEntry)
        {
            _GamePlayManager.InGameUiManager.ShowMessage("Are you sure you wants to Re-Join to this table? you will lose " + _GamePlayManager.RoomData.entryFee + " coins and you will begin with " + rejoinPoint + " score.",
            delegate
            {
                if (rejoinButton.activeInHierarchy)
                {
                    _GamePlayManager.SocketController.SendRejoinRequest(rejoinPoint);
                    rejoinButton.gameObject.SetActive(false);
                    isRejoinning = true;
                    FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Re_Join);
                }
                else
                {
                    StartCoroutine(WaitAndShowMessage("Re-Join time ended"));
                }
            });
        }
        else
        {
            _GamePlayManager.InGameUiManager.ShowMessage("You don't have sufficient coins to Rejoin this table");
            rejoinButton.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Offline rows show "--" in the coins column whatever isWinner is.
    /// </summary>
    string GetOfflineWinningAmount(bool isWinner)
    {

        return "--";
    }
}




/// <summary>
/// One row of the result table. Offline records use the numeric cardPoints and TotalScore; online
/// records carry the server's strings in currentCardPoint, totalCardPoint and
/// winningOrLosingAmount. firstCardPos and lastCardPos are filled when a row is drawn.
/// </summary>
public class WinnersRecord
{

    public PlayerData playerData;               //  data of the player

    public bool isWinner, isSplit, isRejoininnig, isOut, isWrongShow, isFirstDrop, isMiddleDrop;       // this will determinde winning or losing
    public int winnwerPosition;                                        // position of player like 1st,2nd,3rd,4th....
    public string splitAmount;


    /// <summary>
    /// Kept as the text received from the server; callers parse them with float.Parse or int.Parse
    /// when they need numbers.
    /// </summary>
    public string currentCardPoint, totalCardPoint, winningOrLosingAmount, splitMessage;

    public Sprite[] cardSprites;                                //  to store cards of player

    public int cardPoints;                                      // calculated card points

    /// <summary>
    /// This round's points parsed from currentCardPoint; used for sorting and to decide the "+"
    /// prefix on the Points text.
    /// </summary>
    public float pointsForSorting;

    /// <summary>
    /// Null unless the server entry had a non-empty cardGroup; its result text decides Wrong Show
    /// or Drop labels.
    /// </summary>
    public ResultStatus resultStatus;



    public Transform firstCardPos, lastCardPos;

    /// <summary>
    /// Offline running score across rounds, and the DEAL score online snapshots read.
    /// </summary>
    public int TotalScore;
    public List<List<CardData>> cardGroups;

}
