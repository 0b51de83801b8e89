/*
 * Holds one seat's state in a rummy-style card game and drives that seat's on-screen widgets. Init
 * finds the UI children under a parent transform and treats the seat as the real player when its
 * user id equals GlobalGameManager.USER_ID, otherwise as a bot. The availableCards list is the
 * shared state: each card carries a group id, the grouping methods rewrite those ids, and
 * SetCardGroupPos hands the resulting groups to CardsManager to lay out around
 * cardAnimationTarget. A turn runs OnTurnStarted, PickCard, PutCard, then OnTurnCompleted, and in
 * offline mode a bot plays its whole turn inside a coroutine with random delays.
 * InitGamePlayManager must be called before Init, because Init reads _GamePlayManager.RoomData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;

public class Player : MonoBehaviour
{
    //playerInit
    GamePlayManager _GamePlayManager;
    /// <summary>
    /// Replaced by the PlayerData passed to Init; OnDestroy releases the profile texture stored on
    /// it.
    /// </summary>
    [SerializeField] PlayerData playerData = new PlayerData();
    /// <summary>
    /// Upper bound for the group ids that GetAllCardsGroup scans. Only ids from 0 to
    /// totalCardGroups - 1 are collected, so a card whose id is at or above this value is left out
    /// of the layout.
    /// </summary>
    [SerializeField] public int totalCardGroups = 1;

    Text nameText;
    Text timerText;
    Text messageText;
    Image timerBar;
    Image dropIcon;
    GameObject timerObject;
    GameObject timerBg;
    RectTransform cardAnimationTarget; // Base Trransform for Card to instantiate and then make the animation 
    Transform uiParentTransform;

    // PlayerLogic
    [SerializeField] private List<Card> availableCards;
    /// <summary>
    /// Filled by GetBestCardSequence with the groups returned by GetAllCardsGroup.
    /// </summary>
    List<List<Card>> bestCardSequence;
    [SerializeField] PlayerRole playerRole;
    [SerializeField] PlayerAction currentPlayerAction;
    [SerializeField] bool isAlive = true;
    Card lastTakenCard;
    [SerializeField] public int lastGamePoints;
    [SerializeField] public int bestCardCalculatedPoint;
    static int _totalTurnCount;
    /// <summary>
    /// Incremented in OnTurnStarted only after its early return. A bot compares this count with
    /// botShowCardCount to decide when to declare a show.
    /// </summary>
    [SerializeField] int myTurnCount = 0;
    [SerializeField] private bool isWrongShow;
    /// <summary>
    /// For bots, Init replaces this with Random.Range(5, 15). The integer overload excludes the
    /// upper bound, so the value is 5 to 14.
    /// </summary>
    [SerializeField] int botShowCardCount = 10;
    Text dropText;
    [SerializeField] bool isUserBlockedInOffline;
    [SerializeField] bool isDealer;
    [SerializeField] bool isFoldCard;
    [SerializeField] bool isFirstDrop, isMiddleDrop;
    public bool isPlayerOut;
    public bool isLeft;
    /// <summary>
    /// Reset to zero by a completed turn and incremented by a missed one. In offline mode, three
    /// consecutive misses make OnTurnCompleted call OnDrop for the real player.
    /// </summary>
    int turnMissCount;

    /// <summary>
    /// When isBotHavingWinngCard is set, the bot always draws from the stack and discards the card
    /// it just drew. In that case GetBestCardSequence may also re-initialise its cards before a
    /// show.
    /// </summary>
    bool isBotHavingWinngCard, isBotShowedCard;
    /// <summary>
    /// Kept so that ShowInititalCardTurnAnimation can stop the previous run before starting a new
    /// one.
    /// </summary>
    IEnumerator cardTurnCoroutine;
    /// <summary>
    /// The card count that GetCardCount reports for other players, set from outside through
    /// SetCardCount. For the local user, GetCardCount uses the real list size instead.
    /// </summary>
    int cardCount = GameConstants.CARDS_COUNT_FOR_PLAYERS;
    /// <summary>
    /// Set by TogglePlayerBlockAndLeftBool. Together with isUserLeft1 and IsDrop, it decides
    /// IsPlayerOutOfGame.
    /// </summary>
    public bool isUserBlock1;
    public bool isUserLeft1;
    string latestCardAction = "";
    /// <summary>
    /// Set while the fold coroutine runs, so ToggleFoldCard ignores requests that arrive during the
    /// animation.
    /// </summary>
    bool isShowingFoldAnimation = false;

    /// <summary>
    /// Player Init
    /// </summary>
    /// <param name="pData"></param>
    /// <param name="uiParent"></param>
    /// <param name="lastGamePointsToAssign"></param>
    /// <param name="dealerFlag"></param>
    /// <param name="profileUrl"></param>
    public void Init( PlayerData pData, Transform uiParent, int lastGamePointsToAssign, bool dealerFlag, string profileUrl,bool isHaveWinningCard)
    {
        // Every per-round flag and counter is reset here, so calling Init again for a new round
        // starts from a known state.
        isBotShowedCard = false;
        isBotHavingWinngCard = isHaveWinningCard;
        turnMissCount = 0;
        isPlayerOut = false;
        isWrongShow = false;
        isUserBlockedInOffline = false;
        isAlive = true;
        lastGamePoints = lastGamePointsToAssign;
        isDealer = dealerFlag;
        uiParentTransform = uiParent;
        myTurnCount = 0;

        currentPlayerAction = PlayerAction.NULL;
        // The role comes only from comparing the user id with the global one. Every later
        // real-player or bot branch in this class depends on it.
        if (pData.userId == GlobalGameManager.USER_ID)
        {
            playerRole = PlayerRole.RealPlayer;
        }
        else
        {
            playerRole = PlayerRole.Bot;
            botShowCardCount = UnityEngine.Random.Range(5,15);
        }

        playerData = pData;


        // Each path must exist under uiParent. Transform.Find returns null for a missing child, so
        // the .gameObject access would throw.
        timerBar = uiParent.Find("Timer/Bar").gameObject.GetComponent<Image>();
        dropIcon = uiParent.Find("DropCardImage").gameObject.GetComponent<Image>();
        nameText = uiParent.Find("Name").gameObject.GetComponent<Text>();
        timerText = uiParent.Find("Number").gameObject.GetComponent<Text>();
        timerObject = uiParent.Find("Timer").gameObject;
        timerBg = uiParent.Find("Numberbg").gameObject;
        messageText = uiParent.Find("Message").GetComponent<Text>();
        dropText = uiParent.Find("DropText").GetComponent<Text>();

        if (isDealer)
        {
            uiParent.Find("Dealer").gameObject.SetActive(true);
        }
        else
        {
            uiParent.Find("Dealer").gameObject.SetActive(false);
        }

        // Reads _GamePlayManager, so InitGamePlayManager must already have run. BOOT games show no
        // score text.
        if (_GamePlayManager.RoomData.gameTypeEnum == GameType.BOOT)
        {
            messageText.text = "";
        }
        else
        {
            messageText.text = "Score : " + lastGamePoints;
        }
       

        
        cardAnimationTarget = uiParent.Find("CardAnimationTarget").gameObject.GetComponent<RectTransform>();
        // Only the real player's anchor is raised by cameraPosAdjustAmount. The z coordinate is
        // then forced to 0 for every seat, so cards spawned at this anchor share one depth plane.
        if (playerRole == PlayerRole.RealPlayer)
        {
            Vector3 tempPos = cardAnimationTarget.position;
            tempPos.y += GlobalGameManager.instance.cameraPosAdjustAmount;
            cardAnimationTarget.position = tempPos;
        }
        Vector3 anchorPos = cardAnimationTarget.position;
        anchorPos.z = 0f;
        cardAnimationTarget.position = anchorPos;
        timerText.text = "";
        timerBar.fillAmount = 0;
        // Hides the timer widgets and also clears the bar fill and the text.
        ToggleTimer(false);
        if (playerData != null)
        {
            nameText.text = playerData.userName;
        }
        else
        {
            Debug.LogError("Null Reference Exception Found playerData is null in players script.");
        }

        // The local user reuses the already loaded global profile image. Other players download
        // theirs, but only when a non-empty URL is given.
        if (GetPlayerData().userId == GlobalGameManager.USER_ID)
        {
            if (GlobalGameManager.playerProfileImage != null)
            {
                uiParent.transform.Find("Profile_Frame/Mask/Photo").GetComponent<RawImage>().texture = GlobalGameManager.playerProfileImage;
            }
        }
        else if (profileUrl.Length > 0)
        {
            // The download completes later through the callback. The texture is stored on
            // playerData so that OnDestroy can free it, and the cache name is built from the user
            // id.
            WebServices.instance.DownloadImage(profileUrl, "profileName" + GetPlayerData().userId, (downloadedTexture) =>
            {
                if (downloadedTexture != null)
                {
                    playerData.profileTexture = downloadedTexture;
                    uiParent.transform.Find("Profile_Frame/Mask/Photo").GetComponent<RawImage>().texture = downloadedTexture;
                }
            });
        }
    }


    /// <summary>
    /// InitGamePlayManager
    /// </summary>
    /// <param name="gamePlayManager"></param>
    public void InitGamePlayManager(GamePlayManager gamePlayManager)
    {
        _GamePlayManager = gamePlayManager;
    }


    /// <summary>
    /// Destroys only the texture held by playerData. Init sets that texture only from a completed
    /// download, so the shared global profile image is not touched here.
    /// </summary>
    private void OnDestroy()
    {
        if (playerData != null && playerData.profileTexture != null)
        {
            Object.DestroyImmediate(playerData.profileTexture);
        }
    }

    /// <summary>
    /// validateUserCards When turn ends ,call this function to validate user cards
    /// </summary>
    /// <param name="updatedCards"></param>
    public void ValidateUserCards(CardData[] updatedCards)
    {

        // Reconciles the hand with the server's card list in two passes. The first pass destroys
        // local cards whose id is absent from updatedCards, and the second spawns cards the server
        // lists but the hand lacks. For example, local ids {3,7,9} against server ids {3,9,12}
        // destroys card 7 and creates card 12. Matching is by id presence only, so duplicate ids
        // are not counted.
        for (int j = 0; j < availableCards.Count; j++)
        {
            bool isFound = false;
            int existingCardId = availableCards[j].GetCardData().cardId;
            for (int i = 0; i < updatedCards.Length; i++)
            {
                if (existingCardId == updatedCards[i].cardId)
                {
                    isFound = true;
                    break;
                }
            }

            if (isFound == false)
            {
                Debug.LogError("card id not matched removing card");
                Destroy(availableCards[j].gameObject);
                // After RemoveAt, the next card shifts into index j. The j-- lets the loop examine
                // that card instead of skipping it.
                availableCards.RemoveAt(j);
                j--;
            }

            // When the user is not blocked, the layout is refreshed inside the loop, once for each
            // examined card.
            if (_GamePlayManager.InGameManager.IsUserBlock() == false)
            {
                SetCardGroupPos();
            }
        }

        for (int i = 0; i < updatedCards.Length; i++)
        {
            int cardId = updatedCards[i].cardId;
            bool isFound = false;
            for (int j = 0; j < availableCards.Count; j++)
            {
                if (availableCards[j].GetCardData().cardId == cardId)
                {
                    isFound = true;
                    break;
                }
            }

            if (isFound == false)
            {
                Debug.LogError("adding missing card");
                // The new card starts at the spawn anchor, and the SetCardGroupPos(true) call
                // after the loop animates it into place.
                var newCard = Instantiate(_GamePlayManager.InGameManager.cardsPrefab, _GamePlayManager.InGameManager.allCardsParent).GetComponent<Card>();
                newCard.Init(updatedCards[i], null, false, _GamePlayManager);
                newCard.transform.position = GetCardSpawnTransform().position;
                availableCards.Add(newCard);
            }
        }
        if (_GamePlayManager.InGameManager.IsUserBlock() == false)
        {
            SetCardGroupPos(true);
        }


    }

    /// <summary>
    /// Check isUserBlock or unblock
    /// </summary>
    /// <param name="isBlock1"></param>
    /// <param name="isLeft1"></param>
    public void TogglePlayerBlockAndLeftBool(bool isBlock1, bool isLeft1)
    {
        isUserBlock1 = isBlock1;
        isUserLeft1 = isLeft1;
    }


    /// <summary>
    /// if player out of game and its turn just pass its turn
    /// </summary>
    /// <returns></returns>
    public bool IsPlayerOutOfGame()
    {
        // True when the player is blocked, has left, or has dropped by either kind of drop.
        return isUserBlock1 || isUserLeft1 || IsDrop();
    }


    /// <summary>
    /// Show Dealer Mark
    /// </summary>
    /// <param name="isThisDealer"></param>
    public void ToggleDealerMark(bool isThisDealer)
    {
        isDealer = isThisDealer;
        uiParentTransform.transform.Find("Dealer").gameObject.SetActive(isDealer);
    }

    /// <summary>
    /// Set cards in Players
    /// </summary>
    /// <param name="cardsList"></param>
    public void SetCards(List<Card> cardsList)
    {
        // Copies the list, so later adds and removes here do not change the caller's list.
        availableCards = new List<Card>(cardsList);
    }

    /// <summary>
    /// Undoes the last pick only when PickCard has recorded a card. The work runs as a coroutine
    /// because it waits for a tween.
    /// </summary>
    public void PutBackLastCard()
    {
        if (lastTakenCard != null)
        {
            Debug.Log("<color=yellow>Putting back last card</color>");
            StartCoroutine(ShowCardReturnAnimation());
        }
    }

    /// <summary>
    /// Returns player action
    /// </summary>
    /// <returns></returns>
    public PlayerAction GetPlayerAction()
    {
        return currentPlayerAction;
    }

    /// <summary>
    /// Animation for card put back
    /// </summary>
    /// <returns></returns>
    IEnumerator ShowCardReturnAnimation()
    {
        // Takes the card back out of the hand before tweening it to the discard pile. That way,
        // SortCards and layout calls made during the 0.3 s move no longer include it. The discard
        // pile data is updated, and the object destroyed, only after the wait that matches the
        // tween length.
        GameObject dummyCard = _GamePlayManager.InGameManager.GetTableCards(CardType.DiscardedCard);
            if (dummyCard != null)
            {
                // Clears both this player's action and the drag handler's action, so no drag input
                // applies to the card while it returns.
                currentPlayerAction = PlayerAction.NULL;
                _GamePlayManager.DragHandller.SetPlayerAction(PlayerAction.NULL);

                PutCard(lastTakenCard);
                lastTakenCard.gameObject.transform.DOMove(dummyCard.transform.position, 0.3f).SetEase(Ease.OutCirc);
                lastTakenCard.gameObject.transform.DOScale(dummyCard.transform.localScale, 0.3f);
                yield return new WaitForSeconds(0.3f);
                _GamePlayManager.CardsManager.SetDiscardedCard(lastTakenCard.GetCardData());
                Destroy(lastTakenCard.gameObject);
                if (playerRole == PlayerRole.RealPlayer)
                {
                    SetCardGroupPos();
                }

                SortCards();
            }
            else
            {
                Debug.LogError("Null Reference Exception dummyCard is null ");
            }
            yield return new WaitForSeconds(0.1f);
        
    }


    /// <summary>
    /// Pick a card
    /// </summary>
    /// <param name="card"></param>
    /// <param name="cardPickedFrom"></param>
    public void PickCard(Card card,CardType cardPickedFrom)
    {
        // ResetGroupIds first compacts group ids to 0..n-1, so the distinct-id count from
        // GetTotalGroupNumbers(true) is also the next free id. With 4 groups (ids 0 to 3), the new
        // card gets id 4 and totalCardGroups grows. With 6 or more groups, for example 6, the card
        // joins id 5 and the total is unchanged.
        currentPlayerAction = PlayerAction.PutCard;
        ResetGroupIds();
        int groupNums = GetTotalGroupNumbers(true);
        if (groupNums >= 6)
        {
            card.SetGroupId(groupNums - 1);
        }
        else
        {
            card.SetGroupId(groupNums);
            totalCardGroups++;
        }
        // Remembered so that PutBackLastCard and ShowCardReturnAnimation can return this exact
        // card to the discard pile.
        lastTakenCard = card;
        availableCards.Add(card);

        SortCards();
        
    }
    /// <summary>
    /// Call when a card discarded
    /// </summary>
    /// <param name="card"></param>
    public void PutCard(Card card)
    {
        // Both outcomes are logged. SortCards runs either way, so an auto-sorted hand is laid out
        // again without the card.
        if(!RemoveCard(card))
        {
            Debug.LogError("Unable to remove card");
        }else
        {
            Debug.LogError("Removed a card from player");
        }

        SortCards();
    }

    /// <summary>
    ///  Removes a perticular card
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
    public bool RemoveCard(Card card)
    {
        return availableCards.Remove(card);
    }

    /// <summary>
    /// Inserts a card in availableCards list in givien index
    /// </summary>
    /// <param name="card"></param>
    /// <param name="index"></param>
    public void InsertCard(Card card, int index)
    {
        // List.Insert accepts indexes from 0 to Count; any other index throws
        // ArgumentOutOfRangeException.
        availableCards.Insert(index, card);
    }

    /// <summary>
    /// Call after each turn so the locked joker cards come back to locked state.
    /// </summary>
    public void UnlockJokerCards()
    {
        // Null entries are skipped, so slots whose cards are missing do not stop the others from
        // being unlocked.
        if (availableCards != null)
        {
            for (int i = 0; i < availableCards.Count; i++)
            {
                if (availableCards[i] != null)
                {
                    availableCards[i].UnlockJokerCards();
                }
            }
        }
    }

    /// <summary>
    /// Show card turn animation when game starts
    /// Used to show cards in the end of the game
    /// </summary>
    /// <param name="isShowAnimation"></param>
    public void ShowInititalCardTurnAnimation(bool isShowAnimation)
    {
        // Stopping the stored coroutine first keeps two flip sequences from running interleaved
        // over the same cards.
        if (cardTurnCoroutine != null)
        {
            StopCoroutine(cardTurnCoroutine);
        }
        cardTurnCoroutine = WaitAndShowCardTurnAnimation(isShowAnimation);
        StartCoroutine(cardTurnCoroutine);
    }

    /// <summary>
    /// Shows every cards turn animation
    /// </summary>
    /// <param name="isShowAnimation"></param>
    /// <returns></returns>
    private IEnumerator WaitAndShowCardTurnAnimation(bool isShowAnimation)
    {
        if (availableCards != null && availableCards[0] != null)
        {
            // The real player's cards either flip one by one, 0.1 s apart, or are only unlocked.
            // The hand is then rebuilt in order: layers by x position, default groups by suit
            // icon, alignment within groups, then animated layout. Bot cards are moved to
            // (1000,1000,1000), out of view.
            if (playerRole == PlayerRole.RealPlayer)
            {
                for (int i = 0; i < availableCards.Count; i++)
                {
                    if (isShowAnimation)
                    {
                        availableCards[i].ShowInititalCardTurnAnimation(new Vector3(0f, 180f, 0f), 0.5f);
                        yield return new WaitForSeconds(0.1f);
                    }
                    else
                    {
                        availableCards[i].UnlockJokerCards();
                    }
                }
                ResetCardLayer();
                if (playerRole == PlayerRole.RealPlayer)
                {
                    MakeDefaultGroup();
                }
                AlignCards();
                SetCardGroupPos(true);
            }
            else
            {
                for (int i = 0; i < availableCards.Count; i++)
                {
                    if (availableCards[i] != null)
                    {
                        availableCards[i].gameObject.transform.position = Vector3.one * 1000f;

                    }
                }
            }
        }
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Returns card position 
    /// </summary>
    /// <returns></returns>
    public Vector3 GetCardPos()
    {
        return cardAnimationTarget.position;
    }

    /// <summary>
    /// Card spawn transform is the cardAnimation target stransform
    /// </summary>
    /// <returns></returns>
    public Transform GetCardSpawnTransform()
    {
        return cardAnimationTarget;
    }

    /// <summary>
    /// Call this function when the turn starts
    /// </summary>
    public void OnTurnStarted()
    {
        // If the local user already holds 14 or more cards, only the PutCard action is set. The
        // turn counter, timer and take-card phase are all skipped.
        if(availableCards.Count >= 14 && GetPlayerData().userId == GlobalGameManager.USER_ID)
        {
            _GamePlayManager.DragHandller.SetPlayerAction(PlayerAction.PutCard);
            return;
        }

        myTurnCount++;
        // Shows the timer and starts the bar empty and green for the new turn.
        ToggleTimer(true);
        timerBar.fillAmount = 0;
        timerBar.color = Color.green;

        if (playerData.userId == GlobalGameManager.USER_ID)
        {
            // The drop button is offered to the local user only while no CardSubmissionManager
            // exists.
            if(_GamePlayManager.CardSubmissionManager == null)
            {
               _GamePlayManager.InGameUiManager.ToggleDropButton(true);
            }
        }



        timerBar.fillAmount = 0f;
        currentPlayerAction = PlayerAction.TakeCard;

        // Only the real player gets drag input for taking a card, the glow on the pickable cards,
        // and a vibration. A bot's turn disables drag input.
        if (playerRole == PlayerRole.RealPlayer)
        {
            _GamePlayManager.DragHandller.SetPlayerAction(PlayerAction.TakeCard);
            _GamePlayManager.InGameManager.ToggleCardGlowEffect(true);
            SoundManager.instance.Vibrate();
        }
        else
        {
            _GamePlayManager.InGameManager.ToggleCardGlowEffect(false);
            _GamePlayManager.DragHandller.SetPlayerAction(PlayerAction.NULL);

        }

        // The simulated bot turn starts only offline and only while the game is in the TAKE_CARD
        // state.
        if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE && playerRole == PlayerRole.Bot && _GamePlayManager.InGameManager.GetCurrentInGameState() == InGameState.TAKE_CARD)
        {
            StartCoroutine(WaitAndPerformBotAction());
        }
    }

    /// <summary>
    /// Perform bots every action with a random delay
    /// </summary>
    /// <returns></returns>
    private IEnumerator WaitAndPerformBotAction()
    {

        // Random.Range(3, 8) with integers waits a whole number of seconds from 3 to 7.
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(Random.Range(3, 8));
        // The state is checked again after the delay. If the game has left TAKE_CARD meanwhile,
        // the bot does nothing this turn.
        if(_GamePlayManager.InGameManager.GetCurrentInGameState() != InGameState.TAKE_CARD)
        {
            yield break;
        }
        // Values run from 0 to 3, and only 0 picks the discard pile, so without other overrides
        // the bot takes the discard one time in four.
        int randomVal = UnityEngine.Random.Range(0, 4);
        // When a joker is on the discard pile this picks a value, but a later check forces the
        // stack whatever it is.
        if (_GamePlayManager.CardsManager.IsJokerOnDiscardedCard())
        {
            if (_GamePlayManager.InGameManager.GetTotalTurnCount() <= 1)
            {
                randomVal = 0;
            }
            else
            {
                randomVal = 1;
            }
        }
        CardType cardTypeToPick;
        if (randomVal == 0)
        {
            cardTypeToPick = CardType.DiscardedCard;
        }
        else
        {
            cardTypeToPick = CardType.Stack;
        }

        if (_GamePlayManager.CardsManager.IsJokerOnDiscardedCard())
        {
            cardTypeToPick = CardType.Stack;
        }

        // A bot holding a winning card always draws from the stack. The same flag is also passed
        // to GetCardFrom.
        if (isBotHavingWinngCard)
        {
            cardTypeToPick = CardType.Stack;
        }
        CardData cardData = _GamePlayManager.CardsManager.GetCardFrom(cardTypeToPick, isBotHavingWinngCard);

        // The card is spawned at this seat's anchor, then given zero scale and moved far away.
        // Players see the pick through ShowOpponentCardAnimation rather than through this object.
        Card pickedCard = _GamePlayManager.CardsManager.SpawnCard(_GamePlayManager.InGameManager.cardsPrefab,
                                    GetCardSpawnTransform().gameObject.transform,
                                    cardData,
                                    _GamePlayManager.InGameManager.allCardsParent,
                                    0,
                                    false,
                                    false);

        pickedCard.gameObject.transform.localScale = Vector3.zero;
        pickedCard.gameObject.transform.position = Vector3.one * 1000f;

        PickCard(pickedCard, cardTypeToPick);

        _GamePlayManager.InGameManager.ShowOpponentCardAnimation(GetPlayerData().userId, cardTypeToPick, cardData, cardData, true);

        yield return new WaitForSeconds(Random.Range(3, 8));

        // A winning bot throws back the card it just drew. Otherwise it discards the first
        // non-joker in list order, and only when every card is a joker does it fall back to a
        // random card.
        Card cardToRemove = null;
        if (isBotHavingWinngCard)
        {
            cardToRemove = pickedCard;
        }
        else
        {
            for (int i = 0; i < availableCards.Count; i++)
            {
                if (!_GamePlayManager.CardsManager.IsJokerCard(availableCards[i].GetCardData()))
                {
                    cardToRemove = availableCards[i];
                    break;
                }
            }
        }
        if (cardToRemove == null)
        {
            Debug.LogError("Null reference exception found card to remove not found while searching for best card sequence.");
            cardToRemove = availableCards[UnityEngine.Random.Range(0, availableCards.Count)];
        }

        // The discard delay is a fixed 1 s except on Android, where it is again 3 to 7 whole
        // seconds.
        if (Application.platform != RuntimePlatform.Android)
        {
            yield return new WaitForSeconds(1f);
        }
        else{
            yield return new WaitForSeconds(Random.Range(3, 8));
        }

        PutCard(cardToRemove);

        bool isShowing = false;
        // The show fires once myTurnCount reaches botShowCardCount. With a value of 8, the bot
        // shows on its eighth started turn: the discarded card goes face down, on layer 5, to the
        // finish-card slot.
        if (myTurnCount >= botShowCardCount)
        {
            isShowing = true;
            isBotShowedCard = true;
            cardToRemove.transform.position = this.transform.position;
            cardToRemove.ShowCardPicture(false);
            cardToRemove.SetLayer(5);
            cardToRemove.Move(_GamePlayManager.InGameManager.tableCards[(int)CardType.FinishCard].transform.position, 0.3f, true);
            cardToRemove.Scale(_GamePlayManager.InGameManager.tableCards[(int)CardType.FinishCard].transform.localScale.x, 0.3f);
        }
        
        else if (_GamePlayManager.InGameManager.GetMyPlayerObject().IsDrop() && UnityEngine.Random.Range(0, 5) == 0)
        {
            _GamePlayManager.InGameManager.ShowOpponentCardAnimation(GetPlayerData().userId, CardType.FinishCard, cardToRemove.GetCardData(), cardToRemove.GetCardData(), false, cardToRemove.GetCardData());
            isShowing = true;

        }
        else
        {
            // This is the normal path: animate the discard, then pass the turn. The show paths do
            // not call SwitchTurn.
            _GamePlayManager.InGameManager.ShowOpponentCardAnimation(GetPlayerData().userId, CardType.DiscardedCard, cardToRemove.GetCardData(), cardToRemove.GetCardData(), false, cardToRemove.GetCardData());
            _GamePlayManager.InGameManager.SwitchTurn(GetPlayerData().userId);
            
        }
        yield return new WaitForSeconds(0.1f);
        // A show stops the shared timer and, after 1 s, moves the game to CARD_SUBMISSION and
        // opens the SendCard screen.
        if (isShowing)
        {
            _GamePlayManager.Timer.ToggleTimer(false);
            yield return new WaitForSeconds(1f);
            _GamePlayManager.InGameManager.SetInGameState(InGameState.CARD_SUBMISSION);
            _GamePlayManager.InGameUiManager.ToggleScreen(InGameScreens.SendCard, true);
        }
    }

    /// <summary>
    /// Call this function when turn is completed or called 
    /// </summary>
    /// <param name="isTurnCompleted">false if turn is completed due to any service</param>
    public void OnTurnCompleted(bool isTurnCompleted, bool isGameFinished = false)
    {
        // A completed turn clears the miss streak, and a missed one extends it through OnTurnMiss.
        if (isTurnCompleted)
        {
            turnMissCount = 0;
        }
        else
        {
            OnTurnMiss();
        }

        if (playerRole == PlayerRole.RealPlayer)
        {
            _GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.DiscardPopUp);
            if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
            {
                // Offline, if the real player's turn ends without completion while holding more
                // than CARDS_COUNT_FOR_PLAYERS cards, the picked card is returned to the discard
                // pile.
                if (isTurnCompleted == false && availableCards.Count > GameConstants.CARDS_COUNT_FOR_PLAYERS)
                {
                    PutBackLastCard();
                }
            }
        }

        // Hides this seat's timer and the drop button before the actions are cleared.
        ResetTurn();

        _GamePlayManager.DragHandller.SetPlayerAction(PlayerAction.NULL);
        currentPlayerAction = PlayerAction.NULL;

        // Turn passing here happens only offline and only while the game is not finished. At three
        // or more misses, a real player is dropped through OnDrop instead of passing the turn.
        if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {
            if (isGameFinished == false)
            {
                if (GetTurnMissCount() >= 3)
                {
                    if (playerRole == PlayerRole.RealPlayer)
                    {
                        _GamePlayManager.InGameManager.OnDrop();
                    }
                }
                else
                {
                    _GamePlayManager.InGameManager.SwitchTurn(GetPlayerData().userId);
                }
            }
        }
    }

    /// <summary>
    /// Shared end-of-turn UI cleanup, also used by OnTurnCompleted.
    /// </summary>
    public void ResetTurn()
    {
        ToggleTimer(false);
        _GamePlayManager.InGameUiManager.ToggleDropButton(false);
    }

    /// <summary>
    /// Toggles turn timer off and on
    /// </summary>
    /// <param name="isShow"></param>
    public void ToggleTimer(bool isShow)
    {
        // Showing and hiding both reset the fill and the text, so a new turn never starts with
        // stale timer values.
        timerObject.SetActive(isShow);
        timerText.gameObject.SetActive(isShow);
        timerBg.SetActive(isShow);
        timerBar.fillAmount = 0f;
        timerText.text = "";
    }

    /// <summary>
    /// returns timer bar
    /// </summary>
    /// <returns></returns>
    public Image GetTimerBar()
    {
        return timerBar;
    }

    /// <summary>
    /// returns timer text
    /// </summary>
    /// <returns></returns>
    public Text GetTimerText()
    {
        return timerText;
    }

    /// <summary>
    /// returns player data
    /// </summary>
    /// <returns></returns>
    public PlayerData GetPlayerData()
    {
        return playerData;
    }

    /// <summary>
    /// Returns position next to the last card
    /// </summary>
    /// <returns></returns>
    public Vector3 GetNextCardPos()
    {
        // Offsets the last card's position by DISTANCE_BETWEEN_CARDS on x. On an empty hand, the
        // index -1 throws.
        Vector3 nextCardPos = availableCards[availableCards.Count - 1].gameObject.transform.position;
        nextCardPos.x += GameConstants.DISTANCE_BETWEEN_CARDS;
        return nextCardPos;

    }

    /// <summary>
    /// Returns layer for picked card 
    /// </summary>
    /// <returns></returns>
    public int GetNextCardLayer()
    {
        // ResetCardLayer hands out layers 1..Count, so Count + 1 places a new card above all of
        // them.
        return availableCards.Count + 1;
    }

    /// <summary>
    /// Returns how much cards are selected for moving or grouping
    /// </summary>
    /// <returns></returns>
    public int GetSelectedCardCount()
    {
        int count = 0;
        for (int i = 0; i < availableCards.Count; i++)
        {
            if (availableCards[i].IsSelected())
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Resurn all cards
    /// </summary>
    /// <returns></returns>
    public List<Card> GetCards()
    {
        // Returns the live list, not a copy, so callers that change it change this hand directly.
        // GetAllCards behaves the same.
        return availableCards;
    }

    /// <summary>
    /// Returns last game points
    /// </summary>
    /// <returns></returns>
    public int GetLastGamePoints()
    {
        return lastGamePoints;
    }

    /// <summary>
    /// resets card layer 
    /// </summary>
    public void ResetCardLayer()
    {
        // Orders cards by their x position and assigns layers 1 to n, so the layer increases from
        // left to right.
        List<Card> cardOrder = availableCards.OrderBy(x => x.GetXPos()).ToList();
        for (int i = 0; i < cardOrder.Count; i++)
        {
            cardOrder[i].SetLayer(i + 1);
        }
    }

    /// <summary>
    /// Returns  all cards in a group
    /// </summary>
    /// <param name="groupId"></param>
    /// <returns></returns>
    List<Card> GetGroupOfCard(int groupId)
    {
        List<Card> groupCards = new List<Card>();
        for (int i = 0; i < availableCards.Count; i++)
        {
            // The Unity boolean check skips destroyed cards, and submitted cards are also left out
            // of the group.
            if (availableCards[i] && availableCards[i].GetGroupId() == groupId && !availableCards[i].ISSubmited())
            {
                groupCards.Add(availableCards[i]);
            }
        }
        return groupCards;
    }

    /// <summary>
    /// Returns all cards grouped
    /// </summary>
    /// <returns></returns>
    public List<List<Card>> GetAllCardsGroup()
    {
        // Scans ids 0..totalCardGroups-1 in order and keeps only the non-empty groups. With
        // totalCardGroups 3 and cards only in ids 0 and 2, it returns two lists.
        List<List<Card>> allCardsGroup = new List<List<Card>>();
        for (int i = 0; i < totalCardGroups; i++)
        {
            var group = new List<Card>(GetGroupOfCard(i));
            if (group != null && group.Count > 0)
            {
                allCardsGroup.Add(group);
            }
        }
        return allCardsGroup;
    }

    /// <summary>
    /// Sets card pos
    /// </summary>
    /// <param name="isAnimate"></param>
    public void SetCardGroupPos(bool isAnimate = true)
    {
        // Only non-animated calls compact group ids first. Animated calls lay out the current ids
        // as they are.
        if (isAnimate == false)
        {
            ResetGroupIds();
        }
        List<List<Card>> cardsGroup = GetAllCardsGroup();
        _GamePlayManager.CardsManager.SetCardGroupPos(cardsGroup, GetCardPos(), availableCards.Count, isAnimate);
    }

    /// <summary>
    /// Returns selected card
    /// </summary>
    /// <returns></returns>
    public Card GetSelectedCard()
    {
        // Returns the first selected card in list order, or null when none is selected.
        for (int i = 0; i < availableCards.Count; i++)
        {
            if (availableCards[i].IsSelected())
            {
                return availableCards[i];
            }
        }
        return null;
    }

    /// <summary>
    /// returns all selected card
    /// </summary>
    /// <returns></returns>
    public List<Card> GetAllSelectedCard()
    {
        // Besides collecting the selected cards, this unselects each one.
        var selectedCards = new List<Card>();
        for (int i = 0; i < availableCards.Count; i++)
        {
            if (availableCards[i].IsSelected())
            {
                availableCards[i].UnSelectCard();
                selectedCards.Add(availableCards[i]);
            }
        }

        return selectedCards;
    }

    /// <summary>
    /// Makes group
    /// </summary>
    public void MakeGroupOfSelectedCard()
    {
        // Moves the selected cards into a new group 0 at the front, sorted, and shifts every other
        // card's id up by one. For example, with A and B in group 0, C in group 1, and A selected,
        // the result is A:0, B:1, C:2, with A first in the list.
        if (CanMakeGroupOfSelectedCard())
        {
            bool isAnyCardSelected = false;
            var selectedCards = new List<Card>();
            for (int i = 0; i < availableCards.Count; i++)
            {
                if (availableCards[i].IsSelected())
                {
                    availableCards[i].UnSelectCard();
                    isAnyCardSelected = true;
                    availableCards[i].SetGroupId(0);
                    selectedCards.Add(availableCards[i]);
                    // RemoveAt followed by i-- keeps the loop from skipping the card that shifts
                    // into slot i.
                    availableCards.RemoveAt(i);
                    i--;
                }
                else
                {
                    availableCards[i].SetGroupId(availableCards[i].GetGroupId() + 1);
                }
            }
            if (isAnyCardSelected)
            {
                totalCardGroups++;


                selectedCards = new List<Card>(CardsManager.SortCard(selectedCards, true));
                // Inserting at index 0 from the last card backwards leaves the sorted selection at
                // the front in its sorted order.
                for (int i = selectedCards.Count - 1; i >= 0; i--)
                {
                    availableCards.Insert(0, selectedCards[i]);
                }
            }
            SetCardGroupPos(true);
            return;
        }
        else
        {
            // This branch runs when the selection is exactly one whole group. selectedGroupId ends
            // as the id of the last selected card.
            int selectedGroupId = -1;
            for (int i = 0; i < availableCards.Count; i++)
            {
                if (availableCards[i].IsSelected())
                {
                    selectedGroupId = availableCards[i].GetGroupId();
                }
            }

            // Only a whole group that is not already first gets moved to the front with the same
            // renumbering. A selected group 0 is just unselected and laid out again.
            if (selectedGroupId > 0)
            {
                bool isAnyCardSelected = false;
                var selectedCards = new List<Card>();
                for (int i = 0; i < availableCards.Count; i++)
                {
                    if (availableCards[i].IsSelected())
                    {
                        availableCards[i].UnSelectCard();
                        isAnyCardSelected = true;
                        availableCards[i].SetGroupId(0);
                        selectedCards.Add(availableCards[i]);
                        availableCards.RemoveAt(i);
                        i--;
                    }
                    else
                    {
                        availableCards[i].SetGroupId(availableCards[i].GetGroupId() + 1);
                    }
                }
                if (isAnyCardSelected)
                {
                    totalCardGroups++;

                    selectedCards = new List<Card>(CardsManager.SortCard(selectedCards, true));
                    for (int i = selectedCards.Count - 1; i >= 0; i--)
                    {
                        availableCards.Insert(0, selectedCards[i]);
                    }
                }
                SetCardGroupPos(true);
                return;
            }
            else
            {
                for (int i = 0; i < availableCards.Count; i++)
                {
                    if (availableCards[i].IsSelected())
                    {
                        availableCards[i].UnSelectCard();
                    }
                }
                SetCardGroupPos(true);
                Debug.Log("avoiding card group moving to left because its already to left side");
            }
        }
    }

    /// <summary>
    /// Creates group of same icon and set othe themto different group
    /// </summary>
    public void MakeDefaultGroup()
    {
        // Each card joins the group of the first earlier card with the same icon, or opens a new
        // id. Icons [H,S,H,D] give ids 0,1,0,2, with totalCardGroups reaching 2; the final +2
        // makes it 4, so ids 0 to 3 are scanned.
        totalCardGroups = -1;
        for (int i = 0; i < availableCards.Count; i++)
        {
            int groupId = GetGroupIdByIcon(availableCards[i].GetCardData().cardIcon, i);
            if (groupId >= 0)
            {
                availableCards[i].SetGroupId(groupId);
            }
            else
            {
                totalCardGroups++;
                availableCards[i].SetGroupId(totalCardGroups);
            }
        }
        totalCardGroups += 2;
    }

    /// <summary>
    /// Looks only at cards before index, returning the group of the first one with the same icon,
    /// or -1 if none.
    /// </summary>
    int GetGroupIdByIcon(CardIcon cardIcon, int index)
    {
        for (int i = 0; i < index; i++)
        {
            if (availableCards[i].GetCardData().cardIcon == cardIcon)
            {
                return availableCards[i].GetGroupId();
            }
        }
        return -1;
    }

    private Card GetFirstSelectedCard()
    {
        for (int i = 0; i < availableCards.Count; i++)
        {
            if (availableCards[i].IsSelected())
            {
                return availableCards[i];
            }
        }

        return null;
    }

    /// <summary>
    /// True when the selection is not exactly one whole group: some selected card lies in another
    /// group, or some unselected card shares the first selected card's group. With nothing
    /// selected, groupId stays -1, so it returns true only if some card has id -1.
    /// </summary>
    public bool CanMakeGroupOfSelectedCard()
    {
        Card firstSelectedCard = GetFirstSelectedCard();
        int groupId = -1;
        if (firstSelectedCard != null)
        {
            groupId = firstSelectedCard.GetGroupId();
        }
        else
        {
            Debug.LogError("Null reference Exception firstSelectedCard is null");
        }

        for (int i = 0; i < availableCards.Count; i++)
        {
            if (availableCards[i].IsSelected())
            {
                if (availableCards[i].GetGroupId() != groupId)
                {
                    return true;
                }
            }
            else
            {
                if (availableCards[i].GetGroupId() == groupId)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Validates extra cards. Special case for 14 card when 14 th card picked from deck.
    /// </summary>
    public void ValidateCards()
    {
        // Handles a hand larger than CARDS_COUNT_FOR_PLAYERS. On the local player's own turn, a
        // pending refresh flag keeps the extra card and clears the flag; any other case returns
        // the last picked card. The flag is then cleared in every case.
        if (availableCards.Count > GameConstants.CARDS_COUNT_FOR_PLAYERS)
        {
            if (_GamePlayManager.InGameManager.IsOurPlayerTurn())
            {
                if (_GamePlayManager.InGameManager.GetRefreshingAndValidating())
                {
                    _GamePlayManager.InGameManager.SetRefreshingAndValidating(false);
                }
                else
                {
                    PutBackLastCard();
                }

            }
            else
            {
                PutBackLastCard();
            }
        }
        if (_GamePlayManager.InGameManager.GetRefreshingAndValidating() == true)
        {
            _GamePlayManager.InGameManager.SetRefreshingAndValidating(false);
        }
    }

    /// <summary>
    /// Returns all cards
    /// </summary>
    /// <returns></returns>
    public List<Card> GetAllCards()
    {
        return availableCards;
    }

    public void SetCardCount(int cardCount)
    {
        this.cardCount = cardCount;
    }

    public int GetCardCount()
    {
        // The local user's count is always the real hand size. Other seats report the value last
        // given to SetCardCount, which starts at CARDS_COUNT_FOR_PLAYERS.
        if (playerData.userId == GlobalGameManager.USER_ID)
        {
            return availableCards.Count;
        }
        return cardCount;
    }

    /// <summary>
    /// Removes Card From Available in case of 14 th card
    /// </summary>
    /// <param name="num"></param>
    /// <param name="icon"></param>
    public void RemoveCardFromAvailable(CardNumber num, CardIcon icon)
    {
        // Acts only on an oversized hand and removes just the first card with the given number and
        // icon. Group ids are compacted before the object is destroyed.
        if (availableCards.Count <= GameConstants.CARDS_COUNT_FOR_PLAYERS)
        {
            Debug.LogError("Cards are already validated");
            return;
        }
        for (int i = 0; i < availableCards.Count; i++)
        {
            CardData tempCardData = availableCards[i].GetCardData();
            if (tempCardData.cardNumber == num && tempCardData.cardIcon == icon)
            {
                Card cardToDestroy = availableCards[i];
                Debug.LogError("Removing 14th Card");
                availableCards.RemoveAt(i);
                ResetGroupIds();
                Destroy(cardToDestroy.gameObject);
                return;
            }
        }
    }

    /// <summary>
    /// Returns turn count of user
    /// </summary>
    /// <returns></returns>
    public int GetMyTurnCount()
    {
        return myTurnCount;
    }

    public bool IsUserBlock()
    {
        return isUserBlockedInOffline;
    }

    /// <summary>
    /// Returns total groups of user
    /// </summary>
    /// <param name="isPickCard"></param>
    /// <returns></returns>
    public int GetTotalGroupNumbers(bool isPickCard = false)
    {
        // Counts distinct group ids. With isPickCard, every group is counted; otherwise groups
        // whose every card is selected are excluded. Ids {0,0,1,2} with all of group 1 selected
        // give 3 - 1 = 2.
        var groupIdList = new List<int>();
        var groupCardList = new Dictionary<int, List<Card>>();
        for (int i = 0; i < availableCards.Count; i++)
        {
            if (!groupIdList.Contains(availableCards[i].GetGroupId()))
            {
                groupIdList.Add(availableCards[i].GetGroupId());
            }
            if (!groupCardList.ContainsKey(availableCards[i].GetGroupId()))
            {
                groupCardList.Add(availableCards[i].GetGroupId(), new List<Card>());
                groupCardList[availableCards[i].GetGroupId()].Add(availableCards[i]);
            }
            else
            {
                groupCardList[availableCards[i].GetGroupId()].Add(availableCards[i]);
            }
        }

        if (isPickCard)
        {
            return groupIdList.Count;
        }
        int groupTobeRemoved = 0;
        for (int i = 0; i < groupIdList.Count; i++)
        {
            int groupId = groupIdList[i];
            int selectedCount = 0;
            for (int j = 0; j < groupCardList[groupId].Count; j++)
            {
                if (groupCardList[groupId][j].IsSelected())
                {
                    selectedCount++;
                }
            }

            if (selectedCount == groupCardList[groupId].Count)
            {
                groupTobeRemoved++;
            }
        }
        return groupIdList.Count - groupTobeRemoved;
    }

    /// <summary>
    /// Resets group ids for each card
    /// </summary>
    void ResetGroupIds()
    {
        // Renumbers groups to 0..n-1 in left-to-right order, judged by the x position of each
        // group's first card in list order. If group 5 starts at x = -2 and group 0 at x = 1, they
        // become 0 and 1. totalCardGroups is not changed here.
        var groupIdList = new List<int>();
        var groupCardList = new Dictionary<int, List<Card>>();
        for (int i = 0; i < availableCards.Count; i++)
        {
            if (!groupIdList.Contains(availableCards[i].GetGroupId()))
            {
                groupIdList.Add(availableCards[i].GetGroupId());
            }
            if (!groupCardList.ContainsKey(availableCards[i].GetGroupId()))
            {
                groupCardList.Add(availableCards[i].GetGroupId(), new List<Card>());
                groupCardList[availableCards[i].GetGroupId()].Add(availableCards[i]);
            }
            else
            {
                groupCardList[availableCards[i].GetGroupId()].Add(availableCards[i]);
            }
        }
        List<List<Card>> sortedGroupCardList = groupCardList.Values.ToList().OrderBy(x => x[0].GetXPos()).ToList();
        int newGroupId = 0;
        foreach (var group in sortedGroupCardList)
        {
            // The reverse lookup compares list references, so it finds the dictionary entry that
            // owns this exact group list.
            int oldGroupId = groupCardList.FirstOrDefault(x => x.Value == group).Key;
            foreach (var card in groupCardList[oldGroupId])
            {
                card.SetGroupId(newGroupId);
            }
            newGroupId++;
        }
    }



    /// <summary>
    /// Toggles need layer visibility
    /// </summary>
    /// <param name="isShow"></param>
    /// <param name="points"></param>
    public void ToggleUI(bool isShow, int points = 0)
    {
        // isAlive mirrors isShow. Only hiding changes the message, and showing the UI again leaves
        // the text as it was.
        isAlive = isShow;
        if (isShow == false)
        {
            if (_GamePlayManager.RoomData.gameTypeEnum == GameType.BOOT)
            {
                messageText.text = "";
            }
            else
            {
                messageText.text = "LOST Point : " + points;
            }
        }
    }

    /// <summary>
    /// Returns if player alive or not
    /// </summary>
    /// <returns></returns>
    public bool IsUserAlive()
    {
        return isAlive;
    }

    /// <summary>
    /// Align cards if selected List cards into a grouped set
    /// </summary>
    public void AlignCards()
    {
        // Groups any pending selection first, then clears all selections. The per-group order
        // returned by CardsManager.AlignCard is written back into availableCards from index 0
        // before the animated layout.
        if (GetSelectedCardCount() > 0)
        {
            MakeGroupOfSelectedCard();
        }
        ResetSelectedCards();
        var cardsGroup = CardsManager.AlignCard(GetAllCardsGroup());
        int count = 0;
        for (int i = 0; i < cardsGroup.Count; i++)
        {
            for (int j = 0; j < cardsGroup[i].Count; j++)
            {
                availableCards[count] = cardsGroup[i][j];
                count++;
            }
        }
        _GamePlayManager.CardsManager.SetCardGroupPos(cardsGroup, GetCardPos(), availableCards.Count, true);
    }

    /// <summary>
    /// Unselect the cards which are selected
    /// </summary>
    public void ResetSelectedCards()
    {
        for (int i = 0; i < availableCards.Count; i++)
        {
            availableCards[i].UnSelectCard();
        }
    }

    public bool IsDealer()
    {
        return isDealer;
    }

    public bool IsFirstDrop()
    {
        return isFirstDrop;
    }

    public bool IsMiddleDrop()
    {
        return isMiddleDrop;
    }

    public bool IsDrop()
    {
        return isMiddleDrop || isFirstDrop;
    }

    /// <summary>
    /// When both drop flags are set, the first-drop points take precedence.
    /// </summary>
    public int GetDropPoints()
    {
        RoomData data = _GamePlayManager.RoomData;
        if (isFirstDrop)
        {
            return data.firstDropPoint;
        }
        else if (isMiddleDrop)
        {
            return data.middleDropPoint;
        }
        return 0;
    }

    /// <summary>
    /// Swaps the drop icon and label. If both flags are set, the label reads FIRST DROP.
    /// </summary>
    public void ToggleDrop(bool isFirstDrop1, bool isMiddleDrop1)
    {
        isFirstDrop = isFirstDrop1;
        isMiddleDrop = isMiddleDrop1;
        if (isFirstDrop || isMiddleDrop)
        {
            dropIcon.sprite = _GamePlayManager.InGameUiManager.GetPlayerDropIcon(true);
            dropText.gameObject.SetActive(true);
            if (isFirstDrop)
            {
                dropText.text = "FIRST DROP";
            }
            else
            {
                dropText.text = "MIDDLE DROP";
            }
        }
        else
        {
            dropIcon.sprite = _GamePlayManager.InGameUiManager.GetPlayerDropIcon(false);
            dropText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only turns the label on; passing false leaves it as it is.
    /// </summary>
    public void ShowWrongShowText(bool isShow)
    {
        if (isShow)
        {
            dropText.gameObject.SetActive(true);
            dropText.text = "WRONG SHOW";
        }
    }

    /// <summary>
    /// Hides or shows the whole seat UI without changing isLeft.
    /// </summary>
    public void TogglePlayerLeft(bool isShow)
    {
        ToggleUserProfile(!isShow);
    }

    public void TogglePlayerOut(bool isShow)
    {
        isPlayerOut = isShow;
        ToggleUserProfile(!isShow);
    }

    public string GetLatestCardAction()
    {
        return latestCardAction;
    }
    public void SetLatestCardAction(string action)
    {
        latestCardAction = action;
    }
    public bool IsPlayerOut()
    {
        return isPlayerOut;
    }
    void ToggleUserProfile(bool isShow)
    {
        uiParentTransform.gameObject.SetActive(isShow);
    }

    /// <summary>
    /// Requests that arrive while an animation is running are ignored. A forced fold always folds;
    /// otherwise the state toggles.
    /// </summary>
    public void ToggleFoldCard(bool isForceFullyFold = false)
    {
        if (isShowingFoldAnimation == false)
        {
            if (isForceFullyFold)
            {
                isFoldCard = true;
            }
            else
            {
                isFoldCard = !isFoldCard;
            }

            StartCoroutine(WaitAndShowCardFoldAnimation());

        }
    }
    /// <summary>
    /// Folding lays the cards face down in a strip 0.1 apart, centred on the spawn anchor. For 13
    /// cards the strip is 1.3 wide, so x runs from anchor - 0.65 to anchor + 0.55. Unfolding shows
    /// the faces and lays the groups out again. The guard is cleared after 0.4 s, past the 0.3 s
    /// moves.
    /// </summary>
    IEnumerator WaitAndShowCardFoldAnimation()
    {
        isShowingFoldAnimation = true;
        Vector3 startPos = GetCardSpawnTransform().position;
        float cardSpacing = 0.1f;
        float width = cardSpacing * availableCards.Count;
        width = width / 2f;
        startPos.x += -width;
        if (isFoldCard)
        {
            _GamePlayManager.CardsManager.DestroyAllCardStrip();
            for (int i = 0; i < availableCards.Count; i++)
            {
                availableCards[i].HideCardPicture();
                availableCards[i].Move(startPos, 0.3f, true);
                startPos.x += cardSpacing;
            }
        }
        else
        {
            for (int i = 0; i < availableCards.Count; i++)
            {
                availableCards[i].ShowCardPicture(false);
            }
            SetCardGroupPos(true);
        }
        yield return new WaitForSeconds(0.4f);
        isShowingFoldAnimation = false;

    }

    List<Card> GetCardOrder()
    {
        return null;
    }

    public void DummySetCardGroupPos(List<List<Card>> cardsGroup)
    {
        // Lays out a caller-supplied grouping at this seat's anchor without touching the cards'
        // group ids.
        _GamePlayManager.CardsManager.SetCardGroupPos(cardsGroup, GetCardPos(), availableCards.Count, true);
    }

    /// <summary>
    /// Without a winning card, any seat falls back to grouping by suit icon. For a winning bot that
    /// has not shown yet, each card has a one-in-three chance of being re-initialised with the next
    /// remaining card. totalCardGroups is then set to 7, so ids 0 to 6 are collected.
    /// </summary>
    public List<List<Card>> GetBestCardSequence()
    {

        if (isBotHavingWinngCard == false)
        {
            MakeDefaultGroup();
        }
        else if (playerRole == PlayerRole.Bot)
        {
            if (isBotShowedCard == false)
            {
                List<CardData> remainingCards = _GamePlayManager.CardsManager.GetAllRemainingCard();
                int index = 0;
                for (int i = 0; i < availableCards.Count; i++)
                {
                    if (UnityEngine.Random.Range(0, 3) == 0)
                    {
                        availableCards[i].Init(remainingCards[index], null, false, _GamePlayManager);
                        index++;
                    }
                }
            }
            totalCardGroups = 7;
        }
        bestCardSequence = GetAllCardsGroup();
        
        if (bestCardSequence == null)
        {
            Debug.LogError("Null Reference exception found card range not found");
        }
        return bestCardSequence;
    }

    public int GetBestCardCalculatedPoint()
    {
        return bestCardCalculatedPoint;
    }

    /// <summary>
    /// Toggles wong show variable
    /// </summary>
    /// <param name="isShow"></param>
    public void ToggleWrongShow(bool isShow)
    {
        isWrongShow = isShow;
    }

    /// <summary>
    /// Retrns if user is ypying a wrong show if used with ValidateCardOrder() then can be shown more accurately
    /// </summary>
    /// <returns></returns>
    public bool IsWrongShow()
    {
        return isWrongShow;
    }

    /// <summary>
    /// Increments the variabke turn count
    /// No need to decrement using if user skips it show be drop in online mode
    /// </summary>
    public void OnTurnMiss()
    {
        // OnTurnCompleted calls this for an incomplete turn, and the streak lasts until a
        // completed turn resets it.
        turnMissCount++;
    }

    /// <summary>
    /// returns if yur missed turn count
    /// </summary>
    /// <returns></returns>
    public int GetTurnMissCount()
    {
        return turnMissCount;
    }


    /// <summary>
    /// Runs only for the local user with auto sorting on and a non-empty hand. The external sorter
    /// reorders the list and returns a group count; only a positive count replaces totalCardGroups
    /// and triggers a new layout.
    /// </summary>
    public void SortCards()
    {
        if(GetPlayerData().userId == GlobalGameManager.USER_ID && _GamePlayManager.InGameUiManager.IsAutoSortingOn() && availableCards != null && availableCards.Count > 0)
        {
            int totalGroups = CardSortingManager.instance.SortCards(availableCards);
            if(totalGroups > 0)
            {
                totalCardGroups = totalGroups;
                
                SetCardGroupPos();
            }
        }
    }
}
