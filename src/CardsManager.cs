/*
 * Holds the cards' data and visuals for a card game in which groups are scored as pure or impure
 * sequences, sets or plain groups. Init fills a static table of 52 face sprites. GetCardSprite,
 * getCardDataBySpriteIndex and ParseCardData all read from it, so Init must run before them. In
 * offline games closeCardsList acts as the draw stack, taken from its end or its front, and
 * openCardsList acts as the discard pile with its top at the end. WaitAndGenerateRandomCardIndex
 * builds, shuffles and deals these lists. SetCardGroupPos lays out the local hand and draws group
 * strips, using AIBrainScript to classify and score the groups. IsJokerCard depends on the wild
 * joker chosen through SetWildJokerCard.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class CardsManager : MonoBehaviour
{
    /// <summary>
    /// Awake writes this component into the manager, so the reference must be assigned in the
    /// inspector before play starts.
    /// </summary>
    [SerializeField]
    private GamePlayManager _GamePlayManager = null;

    public Color[] colors = null;
    public Color jokerCardColor = default;
    public Color normalCardColor = default;
    public Color discardedCardColor = default;
    public Color secondBoardAnimationColor = default;
    public Color cardSelectColor = default;

    /// <summary>
    /// Init takes the last entry as the default back, so the array must hold at least one sprite.
    /// </summary>
    public Sprite[] cardBackSideVariations = null;
    /// <summary>
    /// Static, so the back sprite is shared by every instance and by the static helpers; SpawnCard
    /// gives it to every card that is not a turn card.
    /// </summary>
    public static Sprite currentCardBackSideSprite = null;
    /// <summary>
    /// Static copy of jokerCardSprite, set in Awake, so that the static GetCardSprite and
    /// getCardDataBySpriteIndex can return the joker face.
    /// </summary>
    public static Sprite _jokerCardSprite = null;
    public Sprite jokerCardSprite = null;
    /// <summary>
    /// Shown in the discard slot whenever there is no discard to display.
    /// </summary>
    public Sprite blackTransperentCard = null;

    public Sprite validGroupIcon = null;
    public Sprite inValidGroupIcon = null;

    /// <summary>
    /// Instantiated once per qualifying group under allStripsParent; DestroyAllCardStrip removes
    /// every child of that parent before a new layout.
    /// </summary>
    public GameObject cardGroupStripPrefab = null;
    public Transform allStripsParent = null;

    /// <summary>
    /// Card component in the table slot indexed by CardType.DiscardedCard; it is bound in Init, or
    /// later by SetDiscardedCard if InGameManager was missing then.
    /// </summary>
    private Card discardedCard = null;
    /// <summary>
    /// Stays null until a SetWildJokerCard call, and while it is null IsJokerCard treats no card as
    /// a joker.
    /// </summary>
    private CardData wildjokerCard = null;
    /// <summary>
    /// Used only in online play: SetCardStack stores it and GetCardFrom hands out a copy of it.
    /// </summary>
    private CardData cardsStack = null;
    /// <summary>
    /// The discard that lies under the top one; TakeOutDiscardedCard and
    /// ShowOldDiscardedCardOnTable put it back on view.
    /// </summary>
    private CardData oldDiscardedCard = null;
    /// <summary>
    /// Face sprites laid out in four blocks of 13: spades 0-12, hearts 13-25, clubs 26-38, diamonds
    /// 39-51, each running ace, king, queen down to two.
    /// </summary>
    private static Sprite[] cardSprites = null;
    /// <summary>
    /// Offline discard pile, with the top card last; entries are the same CardData objects that
    /// move between the two lists.
    /// </summary>
    private List<CardData> openCardsList = null;
    /// <summary>
    /// Offline draw stack. GetCardFrom pops from its end, and dealing takes from its front.
    /// </summary>
    private List<CardData> closeCardsList = null;
    /// <summary>
    /// Set only while WaitAndShufleCards runs, and it blocks CheckAvailableCardsInDeck from
    /// reshuffling at the same time.
    /// </summary>
    private bool isShuffling = false;

    /// <summary>
    /// A JSON array of strings. Each string lists groups split by '#', and each group lists card
    /// ids split by '_'; the ids are matched against cardId, which is the sprite index.
    /// </summary>
    public TextAsset botCardsFile = null;

    /// <summary>
    /// Registers with the game manager and publishes the joker sprite statically; this happens
    /// before any Init call from other objects' Start.
    /// </summary>
    private void Awake()
    {
        _GamePlayManager.CardsManager = this;
        isShuffling = false;
        _jokerCardSprite = jokerCardSprite;
    }
    /// <summary>
    /// Loads the face sprites and binds the discard slot. At least 52 sprites must load from the
    /// resource folder, and their load order decides which sprite each index maps to.
    /// </summary>
    public void Init()
    {
        // Resources.LoadAll returns every Sprite asset under that path; only the first 52 are
        // kept.
        var allCardspictures = Resources.LoadAll<Sprite>("Cards/RupayCards");
        cardSprites = new Sprite[52];
        for (var i = 0; i < 52; i++)
        {
            cardSprites[i] = allCardspictures[i];
        }
        currentCardBackSideSprite = cardBackSideVariations[cardBackSideVariations.Length - 1];
        // InGameManager can be null here, and SetDiscardedCard binds the slot on first use
        // instead.
        if (_GamePlayManager.InGameManager != null)
        {
            discardedCard = _GamePlayManager.InGameManager.tableCards[(int)CardType.DiscardedCard].GetComponent<Card>();
        }
    }
    public static Sprite GetCardBackSideSprite()
    {
        return currentCardBackSideSprite;
    }
    /// <summary>
    /// Keeps a fresh CardData with only the number, icon and sprite of the given card, so later
    /// changes to the caller's object do not move the wild joker; table slot 3 shows it.
    /// </summary>
    public void SetWildJokerCard(CardData cardData)
    {
        //WILD JOKER CARD WHICH IS SHOWN ON THE TABLE BEFORE STARTING THE GAME.
        wildjokerCard = new CardData();
        wildjokerCard.cardNumber = cardData.cardNumber;
        wildjokerCard.cardIcon = cardData.cardIcon;
        wildjokerCard.cardsSprite = cardData.cardsSprite;
        _GamePlayManager.InGameManager.tableCards[3].GetComponent<SpriteRenderer>().sprite = wildjokerCard.cardsSprite; //UPDATING THE WILD JOKER CARD ON THE UI
    }
    /// <summary>
    /// Reads the wild joker from a server JSON array, taking its first element. A response that
    /// LitJson parses as the JSON value false is ignored and leaves the old wild joker in place.
    /// </summary>
    public void SetWildJokerCard(string serverResponse)
    {
        //WILD JOKER CARD WHICH IS SHOWN ON THE TABLE BEFORE STARTING THE GAME.
        Debug.Log("Enter in set wild joker card = " + serverResponse);
        var jsonMap = JsonMapper.ToObject(serverResponse);
        if (jsonMap.Equals(false))
        {
            return;
        }
        wildjokerCard = ParseCardData(jsonMap[0]);
        _GamePlayManager.InGameManager.tableCards[3].GetComponent<SpriteRenderer>().sprite = wildjokerCard.cardsSprite; //UPDATING THE WILD JOKER CARD ON THE UI
    }

    /// <summary>
    /// Builds CardData from a server card object whose three fields are parsed from their string
    /// form; a non-numeric value makes Parse throw. For example, cardTypeValue 2 and cardNumber 11
    /// give HEART and JACK, and the sprite index is 12 - 9 + 13 = 16.
    /// </summary>
    public static CardData ParseCardData(JsonData cardJson)
    {
        long cardIndex = long.Parse(cardJson["cardIndex"].ToString());
        int cardTypeValue = int.Parse(cardJson["cardTypeValue"].ToString());
        int cardNumber = int.Parse(cardJson["cardNumber"].ToString());
        CardData cardData = new CardData { serverCardObject = new ServerCardObject(cardIndex, cardTypeValue, cardNumber), cardIndex = cardIndex, cardIcon = GetCardIcon(cardTypeValue), cardNumber = GetCardNumber(cardNumber) };
        cardData.cardsSprite = GetCardSprite(cardData);
        return cardData;
    }

    public void ShowCardAnimation(AllPlayersCard[] listOfCards, int playerWhosTurn, System.Action<int, bool> callbackMethod)
    {
        StartCoroutine(WaitAndShowCardAnimation(listOfCards, playerWhosTurn, callbackMethod));
    }

    /// <summary>
    /// Waits briefly, enlarges the local player's cards, then deals them one by one into a centred
    /// row while the other hands leave the screen; the callback fires about a second after the last
    /// card moves.
    /// </summary>
    private IEnumerator WaitAndShowCardAnimation(AllPlayersCard[] listOfCards, int playerWhosTurn, System.Action<int, bool> callbackMethod)
    {
        yield return new WaitForSeconds(0.1f);
        // Stays 0 when no active entry matches the local user, so in that case player 0's cards
        // are the ones animated.
        int myPlayerIndex = 0;
        Vector3 myCardCenterPos = Vector3.zero;
        for (int i = 0; i < listOfCards.Length; i++)
        {
            // Entries marked out are skipped even if they belong to the local user.
            if (listOfCards[i].isOut == false && listOfCards[i].playerData.userId == GlobalGameManager.USER_ID)
            {
                myPlayerIndex = i;
                myCardCenterPos = listOfCards[i].cardTargetPos;
                for (int j = 0; j < listOfCards[i].cardObjectList.Count; j++)
                {
                    Vector3 newScale = listOfCards[i].cardObjectList[j].transform.localScale;
                    // Adds 0.5 on every axis. A card at scale 1 becomes 1.5.
                    newScale = newScale + (Vector3.one * 0.5f);
                    listOfCards[i].cardObjectList[j].transform.localScale = newScale;
                }
            }
        }
       
        // The row starts six card spacings to the right of the target and steps one spacing left
        // for each card, so 13 cards span from +6 to -6 spacings and are centred on the target's
        // x.
        float deckTotalWidth = 6;
        deckTotalWidth *= GameConstants.DISTANCE_BETWEEN_CARDS;
        deckTotalWidth = myCardCenterPos.x + deckTotalWidth;
        myCardCenterPos.x = deckTotalWidth;
        Vector3 ownerPos = myCardCenterPos;
        ownerPos.x = 0;
        int layerOrder = 1;
        bool isOfflineGame = GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE;
        _GamePlayManager.PlayCardDistributeSound();
        // Counts down from index 12, so every hand must hold at least 13 entries; null entries are
        // skipped. Each card index waits 0.01 s per player.
        for (int i = 12; i >= 0; i--)
        {
            for (int j = 0; j < listOfCards.Length; j++)
            {
                if (listOfCards[j].cardObjectList[i] != null)
                {
                    Card cardObject = listOfCards[j].cardObjectList[i];
                    if (cardObject.IsSelected())
                    {
                        cardObject.UnSelectCard(false, false);
                    }
                    if (j == myPlayerIndex)
                    {
                        cardObject.InitialScaleForAnimation(2.5f, 1);
                        cardObject.Move(myCardCenterPos, 1, true);
                        myCardCenterPos.x += -GameConstants.DISTANCE_BETWEEN_CARDS;
                        cardObject.SetLayer(layerOrder);
                        layerOrder++;
                    }
                    else if (isOfflineGame == true)
                    {
                        cardObject.transform.position = Vector3.one * 100;
                    }
                    else
                    {
                        // In online play the other players' card objects are not needed locally
                        // after the deal.
                        Destroy(cardObject.gameObject);
                    }
                }
                yield return new WaitForSeconds(0.01f);
            }
        }
        if (_GamePlayManager.InGameManager != null)
        {
            _GamePlayManager.InGameManager.HideCardActionPopUps();
        }
        yield return new WaitForSeconds(1);
        // The second argument is always true here.
        callbackMethod(playerWhosTurn, true);
        yield return new WaitForSeconds(3f);
    }

    /// <summary>
    /// Places the hand group by group around cardMidlePos and, offline, draws a strip under each
    /// group of two or more cards. It then updates the points text from AIBrainScript's score over
    /// all the cards not yet submitted.
    /// </summary>
    public void SetCardGroupPos(List<List<Card>> cardGroups, Vector3 cardMidlePos, float totalCards, bool isAnimate = true)
    {
        float distanceBetweenCards = GameConstants.DISTANCE_BETWEEN_CARDS;
        float cardGroupDistance = GameConstants.DISTANCE_BETWEEN_CARDS_GROUP;
        // With more than 9 groups both spacings shrink in proportion to the group count; the gap
        // between groups never drops below 4.
        if (cardGroups.Count() > 9)
        {
            distanceBetweenCards -= 0.07153f * cardGroups.Count();
            cardGroupDistance -= 0.05007f * cardGroups.Count();
        }
        if (cardGroupDistance < 4)
        {
            cardGroupDistance = 4;
        }

        List<CardStrip> allStripList = new List<CardStrip>();
        // One counter per CardsGroupType name, indexed by the enum's int value, filled as strips
        // are created.
        int[] totalGroupsCount = new int[System.Enum.GetNames(typeof(CardsGroupType)).Length];
        DestroyAllCardStrip();
        // The gaps sit between groups, so there is one fewer gap than groups, clamped to 0 for an
        // empty list.
        int nubberOfAvailableSpaceLeft = cardGroups.Count - 1;

        if (nubberOfAvailableSpaceLeft < 0)
        {
            nubberOfAvailableSpaceLeft = 0;
        }

        float cardDistance = distanceBetweenCards;
        // The last card of each group adds no card step (see the check below), so the number of
        // card steps is total cards minus groups.
        totalCards -= cardGroups.Count;
        // Example with spacing 2, group gap 4, 13 cards per player and 13 cards in 4 groups: 9
        // steps give 9*2 + 3*4 = 30 against a maximum of 26. The excess of 4 spread over 9 steps
        // shrinks the spacing to about 1.556, which gives a width of 26 and a start at
        // cardMidlePos.x - 13.
        float defaultDeckWidth = (totalCards * distanceBetweenCards) + (nubberOfAvailableSpaceLeft * cardGroupDistance);
        float newMaxDeckWidth = GameConstants.CARDS_COUNT_FOR_PLAYERS * distanceBetweenCards;
        float finalDistance = defaultDeckWidth - newMaxDeckWidth;
        if (finalDistance < 0)
        {
            finalDistance = 0;
        }
        finalDistance /= totalCards;
        cardDistance -= finalDistance;
        // Lower bound on card spacing. Below it cards would overlap too much, so the hand may grow
        // wider than the maximum.
        if (cardDistance < 1.55f)
        {
            cardDistance = 1.55f;
        }
        float finalDeckWidth = (totalCards * cardDistance) + (nubberOfAvailableSpaceLeft * cardGroupDistance);
        finalDeckWidth /= 2;
        Vector3 xPos = cardMidlePos;
        xPos.x -= finalDeckWidth;
        float rowY = xPos.y;
        // Layers start at 10 and increase along the whole hand, so cards further right draw on
        // top.
        int cardLayer = 10;
        List<List<Card>> fullSetOfGroupOrder = new List<List<Card>>();
        for (int groupIndex = 0; groupIndex < cardGroups.Count; groupIndex++)
        {
            float minPos = float.PositiveInfinity;
            float maxPos = float.NegativeInfinity;
            int submittedCard = 0;
            List<Card> orderedCard = new List<Card>();
            for (int cardIndex = 0; cardIndex < cardGroups[groupIndex].Count; cardIndex++)
            {
                // Submitted cards are left where they are and take no space in the row.
                if (cardGroups[groupIndex][cardIndex].ISSubmited() == false)
                {
                    cardGroups[groupIndex][cardIndex].SetLayer(cardLayer);
                    cardLayer++;
                    orderedCard.Add(cardGroups[groupIndex][cardIndex]);
                    if (cardGroups[groupIndex][cardIndex].IsSelected())
                    {
                        // A selected card is raised by a fixed offset over the row's baseline.
                        xPos.y = rowY + GameConstants.SELECTED_CARD_UPWARD_POS;
                    }
                    else
                    {
                        xPos.y = rowY;
                    }
                    // Releases any drag on the card first, so the drag handler does not fight the
                    // move animation.
                    _GamePlayManager.DragHandller.RemoveIfDragging(cardGroups[groupIndex][cardIndex]);
                    cardGroups[groupIndex][cardIndex].Move(xPos, GameConstants.CARD_MOVE_ANIMATION_DURATION, isAnimate);
                    if (xPos.x < minPos)
                    {
                        minPos = xPos.x;
                    }
                    if (xPos.x > maxPos)
                    {
                        maxPos = xPos.x;
                    }
                    if (cardIndex < cardGroups[groupIndex].Count - 1)
                    {
                        xPos.x += cardDistance;
                    }
                    // Such a card reserves one more slot after itself, leaving a gap where a dummy
                    // card can go.
                    if (cardGroups[groupIndex][cardIndex].IsMakeForSpaceForDummyCard())
                    {
                        xPos.x += cardDistance;
                    }
                }
                else
                {
                    submittedCard++;
                }
            }
            fullSetOfGroupOrder.Add(orderedCard);

            // The group gap is added after every group, the last one included; this affects only
            // the unused trailing position.
            xPos.x += cardGroupDistance;
            // Strips appear only offline and only for groups with at least two placed cards.
            if (orderedCard.Count >= 2 && GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
            {
                float finalLineLength = Vector3.Distance(new Vector3(minPos, 0, 0), new Vector3(maxPos, 0, 0));
                // The strip's length ratio grows with the span between the group's first and last
                // card, scaled by the group scale factor and offset by 1.
                float lengthHeightRatio = (finalLineLength / 0.5f) * GameConstants.CARD_GROUP_SCALE_FACTOR;
                lengthHeightRatio += 1;
                Vector3 stripPos = new Vector3(minPos + (finalLineLength / 2), cardMidlePos.y + -1.2f - 0.83317f - 0.848249f - 0.36f - 0.321f, 0);
                stripPos.x += GameConstants.CARD_GROUP_PADDING;
                CardStrip newStrip = Instantiate(cardGroupStripPrefab, allStripsParent).GetComponent<CardStrip>();
                CardsGroupType cardGroupType = GetGroupType(orderedCard);
                // Points are worked out from the whole group, submitted cards included, while the
                // group type uses only the cards placed in the row.
                newStrip.groupPoints = CalculateCardPoints(cardGroups[groupIndex]);
                totalGroupsCount[((int)cardGroupType)] += 1;
                newStrip.SetStrip(stripPos, lengthHeightRatio, minPos + -0.86f - 0.5f, maxPos + 0.956f + 0.5f - 0.42f, cardGroupType, _GamePlayManager);
                allStripList.Add(newStrip);
            }
        }
        // Sorting by cardGroupOrder gives each strip its rank i, which SetGroupMessage then uses.
        allStripList = allStripList.OrderBy(o => o.cardGroupOrder).ToList();
        // These static counters are zeroed before SetGroupMessage runs on every strip, so counts
        // from an earlier layout do not carry over.
        CardStrip.totalPureSequenceCount = CardStrip.totalImpureSequenceCount = 0;
        CardGroupData cardGroupData = _GamePlayManager.AIBrainScript.CalculateCardPoints(fullSetOfGroupOrder);
        _GamePlayManager.InGameUiManager.UpdatePointsText("" + cardGroupData.totalCardGroupPoint);
        for (int i = 0; i < allStripList.Count; i++)
        {
            allStripList[i].SetGroupMessage(totalGroupsCount, i);
        }
    }

    /// <summary>
    /// Checks run from the strictest to the loosest, so a group that passes more than one check
    /// gets the first matching type. A group that matches none is NORMAL.
    /// </summary>
    public CardsGroupType GetGroupType(List<Card> cardsList)
    {
        if (_GamePlayManager.AIBrainScript.IsPureSequence(cardsList) == true)
        {
            return CardsGroupType.PURE_SEQUENCE;
        }
        else if (_GamePlayManager.AIBrainScript.IsImPureSequence(cardsList) == true)
        {
            return CardsGroupType.IMPURE_SEQUENCE;
        }
        else if (_GamePlayManager.AIBrainScript.IsSet(cardsList) == true)
        {
            return CardsGroupType.SET;
        }
        return CardsGroupType.NORMAL;
    }

    /// <summary>
    /// Maps server suit codes: 0 club, 1 diamond, 2 heart, 3 spades, 5 joker. Any other code logs
    /// an error and becomes CLUB.
    /// </summary>
    public static CardIcon GetCardIcon(int cardIconName)
    {
        switch (cardIconName)
        {
            case 0: return CardIcon.CLUB;
            case 1: return CardIcon.DIAMOND;
            case 2: return CardIcon.HEART;
            case 3: return CardIcon.SPADES;
            case 5: return CardIcon.JOKER;
        }
        Debug.LogError("UnhandledCard Icon Name Fonund in CardsManager.GetCardIcon = " + cardIconName);
        return CardIcon.CLUB;
    }
    /// <summary>
    /// Maps server ranks 1 to 13 (ace to king) and 0 to joker. Any other value logs an error and
    /// becomes ACE.
    /// </summary>
    public static CardNumber GetCardNumber(int cardNumberName)
    {
        switch (cardNumberName)
        {
            case 1: return CardNumber.ACE;
            case 2: return CardNumber.TWO;
            case 3: return CardNumber.THREE;
            case 4: return CardNumber.FOUR;
            case 5: return CardNumber.FIVE;
            case 6: return CardNumber.SIX;
            case 7: return CardNumber.SEVEN;
            case 8: return CardNumber.EIGHT;
            case 9: return CardNumber.NINE;
            case 10: return CardNumber.TEN;
            case 11: return CardNumber.JACK;
            case 12: return CardNumber.QUEEN;
            case 13: return CardNumber.KING;
            case 0: return CardNumber.JOKER;
        }
        Debug.LogError("UnhandledCard card Number Name Fonund in CardsManager.GetCardNumber = " + cardNumberName);
        return CardNumber.ACE;
    }
    /// <summary>
    /// A joker by either number or icon gives the shared joker sprite. Other cards index the table
    /// as 12 minus the number's int value plus a suit offset: ace of spades gives 0, two of
    /// diamonds gives 12 + 39 = 51.
    /// </summary>
    public static Sprite GetCardSprite(CardData cardData)
    {

        if (cardData.cardNumber == CardNumber.JOKER || cardData.cardIcon == CardIcon.JOKER)
        {
            return _jokerCardSprite;
        }
        int numberValue = ((int)cardData.cardNumber);
        int cardIndex = 12 - numberValue;
        switch (cardData.cardIcon)
        {
            case CardIcon.HEART: cardIndex += 13; break;
            case CardIcon.CLUB: cardIndex += 26; break;
            case CardIcon.DIAMOND: cardIndex += 39; break;
            case CardIcon.SPADES: break;
            // An unexpected icon logs an error but keeps the spades offset, so a sprite is still
            // returned.
            default: Debug.LogError("Card icon not found = " + cardData.cardIcon); break;
        }
        // An index past the table is logged and gives null; the table must already be filled by
        // Init.
        if (cardIndex < cardSprites.Length)
        {
            return cardSprites[cardIndex];
        }
        Debug.LogError("Index out of range exception found cardSprite not found for icon = " + cardData.cardIcon + "  cardNumber = " + cardData.cardNumber + "  index = " + cardIndex + "  calculated cardIndex = " + numberValue);
        return null;
    }

    /// <summary>
    /// Decides whether an ace plays low: it counts the missing ranks in TWO..SEVEN and in
    /// KING..EIGHT and returns true when fewer are missing low. For 2,3,4,A: 3 low against 6 high,
    /// so true. A tie keeps the ace high.
    /// </summary>
    private static bool IsAceWillBeAtLeft(List<Card> availableCards)
    {
        int missingLowCount = 0;
        int missingHighCount = 0;
        CardNumber cardNumberToCheck = CardNumber.TWO;
        // Stepping the enum with ++ from TWO six times covers TWO to SEVEN; the loop below covers
        // KING down to EIGHT.
        for (int i = 0; i < 6; i++)
        {
            if (IsNumberExist(availableCards, cardNumberToCheck) == false)
            {
                missingLowCount++;
            }
            cardNumberToCheck++;
        }
        cardNumberToCheck = CardNumber.KING;
        for (int i = 0; i < 6; i++)
        {
            if (IsNumberExist(availableCards, cardNumberToCheck) == false)
            {
                missingHighCount++;
            }
            cardNumberToCheck--;
        }
        return missingLowCount < missingHighCount;
    }

    /// <summary>
    /// Bubble-sorts the given list in place by number, moves the aces to the front when they play
    /// low, and can reverse the result. The list must hold at least one card because element 0 is
    /// read first.
    /// </summary>
    public static List<Card> SortCard(List<Card> listOfCards, bool isShortInAscendingOrder)
    {
        Card temp = listOfCards[0];
        for (int i = 0; i < listOfCards.Count; i++)
        {
            for (int j = 0; j < listOfCards.Count - 1; j++)
            {
                CardNumber first = listOfCards[j].GetCardData().cardNumber;
                CardNumber second = listOfCards[j + 1].GetCardData().cardNumber;
                if (first > second)
                {
                    temp = listOfCards[j];
                    listOfCards[j] = listOfCards[j + 1];
                    listOfCards[j + 1] = temp;
                }
            }
        }
        // Aces sort after KING by value, so when they play low they are removed and put back at
        // the front, ordered by icon.
        if (IsNumberExist(listOfCards, CardNumber.ACE) == true && IsAceWillBeAtLeft(listOfCards) == true)
        {
            List<Card> aceToChange = new List<Card>();
            for (int j = 1; j < listOfCards.Count; j++)
            {
                if (listOfCards[j].GetCardData().cardNumber == CardNumber.ACE)
                {
                    aceToChange.Add(listOfCards[j]);
                    listOfCards.RemoveAt(j);
                    // Steps back after RemoveAt so the card that moved into slot j is checked too.
                    j--;
                }
            }
            aceToChange = new List<Card>(SortCardIconWise(aceToChange));
            for (int j = aceToChange.Count() - 1; j >= 0; j--)
            {
                listOfCards.Insert(0, aceToChange[j]);
            }
        }
        // A descending result is a new list; an ascending one is the same list object the caller
        // passed in.
        if (isShortInAscendingOrder == false)
        {
            List<Card> reversedCards = new List<Card>();
            for (int i = listOfCards.Count - 1; i >= 0; i--)
            {
                reversedCards.Add(listOfCards[i]);
            }
            return reversedCards;
        }
        else
        {
            return listOfCards;
        }
    }
    /// <summary>
    /// Bubble-sorts by the icon enum's order in place and returns the same list.
    /// </summary>
    private static List<Card> SortCardIconWise(List<Card> availableCards)
    {

        for (int i = 0; i < availableCards.Count(); i++)
        {
            for (int j = 0; j < availableCards.Count() - 1; j++)
            {
                if (availableCards[j].GetCardData().cardIcon > availableCards[j + 1].GetCardData().cardIcon)
                {
                    Card temp = availableCards[j];
                    availableCards[j] = availableCards[j + 1];
                    availableCards[j + 1] = temp;
                }
            }
        }
        return availableCards;
    }
    private static bool IsNumberExist(List<Card> listOfCards, CardNumber cardNumber)
    {
        for (int i = 0; i < listOfCards.Count; i++)
        {
            if (listOfCards[i].GetCardData().cardNumber == cardNumber)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Counts by IsJokerCard, so wild jokers count along with printed jokers, and the result is 0
    /// until a wild joker is set.
    /// </summary>
    public int CountJokerCardInList(List<Card> availableCards)
    {
        int countJoker = 0;
        for (int j = 0; j < availableCards.Count; j++)
        {
            if (IsJokerCard(availableCards[j].GetCardData()) == true)
            {
                countJoker++;
            }
        }
        return countJoker;
    }

    /// <summary>
    /// Looks only for the printed joker, not for cards that are wild because of their number.
    /// </summary>
    public static bool IsOriginalJokerExistInList(List<Card> availableCards)
    {
        for (int j = 0; j < availableCards.Count; j++)
        {
            if (availableCards[j].GetCardData().cardNumber == CardNumber.JOKER)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true as soon as two different non-joker cards share an icon; jokers are ignored, and
    /// lists with fewer than two non-jokers give false.
    /// </summary>
    public bool IsDuplicateIconExist(List<Card> availableCards)
    {
        for (int i = 0; i < availableCards.Count; i++)
        {
            CardNumber number = availableCards[i].GetCardData().cardNumber;
            if (IsJokerCard(availableCards[i].GetCardData()) == false)
            {
                for (int j = 0; j < availableCards.Count; j++)
                {
                    if (i != j)
                    {
                        number = availableCards[j].GetCardData().cardNumber;
                        if (IsJokerCard(availableCards[j].GetCardData()) == false && availableCards[i].GetCardData().cardIcon == availableCards[j].GetCardData().cardIcon)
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
    /// Each non-joker scores its number's int value plus 2, capped at 10. With TWO at 0, a two
    /// scores 2, a nine 9, and ten to king and ace 10; for example 5, K, A and a wild joker total 5
    /// + 10 + 10 = 25.
    /// </summary>
    public int CalculateCardPoints(List<Card> availableCards, bool isSequenceAvailable = true)
    {
        int overAllPoints = 0;
        for (int j = 0; j < availableCards.Count; j++)
        {
            CardNumber number = availableCards[j].GetCardData().cardNumber;
            if (IsJokerCard(availableCards[j].GetCardData()) == false)
            {
                int points = (int)number + 2;
                if (points > 10)
                {
                    points = 10;
                }
                overAllPoints += points;
            }
        }
        return overAllPoints;
    }

    /// <summary>
    /// Jokers are skipped. The first non-joker sets the number that all the others must match, and
    /// JOKER serves as the "not set yet" marker, so an empty or all-joker list returns true.
    /// </summary>
    public bool IsAllCardsNumberSame(List<Card> availableCards)
    {
        CardNumber currentNumber = CardNumber.JOKER;
        for (int j = 0; j < availableCards.Count; j++)
        {
            CardNumber number = availableCards[j].GetCardData().cardNumber;
            if (IsJokerCard(availableCards[j].GetCardData()) == false)
            {
                if (currentNumber != CardNumber.JOKER)
                {
                    if (number != currentNumber)
                    {
                        return false;
                    }
                }
                else
                {
                    currentNumber = number;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Steps to the next rank in a cycle: ACE goes to TWO, KING (11) goes to 12, which is ACE, and
    /// any value above 12 also maps to ACE; QUEEN gives KING.
    /// </summary>
    public static CardNumber GetNextValidCardNumber(CardNumber cardNumber)
    {
        if (cardNumber == CardNumber.ACE)
        {
            return CardNumber.TWO;
        }
        int nextNumber = (int)cardNumber;
        nextNumber++;
        if (nextNumber > 12)
        {
            return CardNumber.ACE;
        }
        return (CardNumber)nextNumber;
    }

    /// <summary>
    /// True only for an ace strictly between the first and last card, so lists shorter than three
    /// always give false.
    /// </summary>
    public static bool IS_A_InCenter(List<Card> availableCards)
    {
        for (int j = 1; j < availableCards.Count - 1; j++)
        {
            if (availableCards[j].GetCardData().cardNumber == CardNumber.ACE)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the card drawn from the stack or the discard pile. Offline it removes the card from
    /// the local lists; online it returns a copy of the server's stack card or the displayed
    /// discard. It returns null after logging when nothing can be taken.
    /// </summary>
    public CardData GetCardFrom(CardType cardType, bool isAvoidJoker = false)
    {
        CardData cardData = null;
        if (cardType == CardType.Table)
        {
            if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
            {
                // Offline draws need at least two cards left in the stack; with one or none, the
                // result is null.
                if (closeCardsList.Count > 1)
                {
                    // Takes the first non-joker counting from the front, wild jokers included in
                    // the test, and falls back to the top card when every card is a joker.
                    if (isAvoidJoker == true)
                    {
                        int nonJokerIndex = -1;
                        for (int i = 0; i < closeCardsList.Count; i++)
                        {
                            if (IsJokerCard(closeCardsList[i]) == false)
                            {
                                nonJokerIndex = i;
                                break;
                            }
                        }
                        if (nonJokerIndex >= 0)
                        {
                            cardData = closeCardsList[nonJokerIndex];
                            closeCardsList.RemoveAt(nonJokerIndex);
                        }
                        else
                        {
                            cardData = closeCardsList[closeCardsList.Count - 1];
                            closeCardsList.RemoveAt(closeCardsList.Count - 1);
                        }
                    }
                    else
                    {
                        cardData = closeCardsList[closeCardsList.Count - 1];
                        closeCardsList.RemoveAt(closeCardsList.Count - 1);
                    }
                }
                else
                {
                    Debug.LogError("Null reference exception no card available in stack.");
                }
            }
            else
            {
                if (cardsStack != null)
                {
                    // The copy keeps the returned card separate from cardsStack, so a later
                    // SetCardStack does not change a card that was already drawn.
                    cardData = new CardData(cardsStack);
                    cardData.cardIcon = cardsStack.cardIcon;
                    cardData.cardNumber = cardsStack.cardNumber;
                    cardData.cardsSprite = cardsStack.cardsSprite;
                    cardData.serverCardObject = new ServerCardObject(cardsStack.serverCardObject);
                }
                else
                {
                    Debug.LogError("Null reference found cardStack is null while getting card from table");
                }
            }
        }
        else if (cardType == CardType.DiscardedCard)
        {
            if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
            {
                if (openCardsList.Count > 0)
                {
                    cardData = new CardData();
                    cardData = openCardsList[openCardsList.Count - 1];
                    openCardsList.RemoveAt(openCardsList.Count - 1);
                    // The new top of the pile is stored as the old discard, so
                    // TakeOutDiscardedCard can show it again; an emptied pile shows the blank
                    // image instead.
                    if (openCardsList.Count > 0)
                    {
                        SetOldDiscardedCard(openCardsList[openCardsList.Count - 1]);
                    }
                    else
                    {
                        discardedCard.ShowCardPicture(blackTransperentCard);
                        discardedCard.ToggleJokerIcon(false);
                    }
                }
                else
                {
                    // A reshuffle needs a discard to keep in view, so an empty pile leaves the
                    // stack as it is.
                    CheckAvailableCardsInDeck();
                    Debug.LogError("Null reference exception no card available in discarded card .");
                }
            }
            else
            {
                cardData = new CardData();
                // Online, the discard is whatever the table slot is showing right now.
                cardData = discardedCard.GetCardData();
            }
        }
        else
        {
            Debug.LogError("Card Type Not Valid in CardsMAnager.GetCardFrom   cardType = " + cardType);
        }
        return cardData;
    }

    /// <summary>
    /// Instantiates a card at the spawn transform's position and scale under the given parent and
    /// sets its sorting layer. With null cardData the card is never initialised.
    /// </summary>
    public Card SpawnCard(GameObject cardPrefab, Transform cardSpawnTransform, CardData cardData, Transform allCardsParent, int orderInLayer = 0, bool isTurnCard = false, bool isHideJokerCard = false)
    {
        Card newCard = Instantiate(cardPrefab, cardSpawnTransform.position, Quaternion.identity).GetComponent<Card>();
        // Assigning transform.parent keeps the world position, so the card stays at the spawn
        // point.
        newCard.gameObject.transform.parent = allCardsParent;
        newCard.transform.localScale = cardSpawnTransform.localScale;
        if (cardData != null)
        {
            if (isTurnCard == true)
            {
                // Turn cards get no back sprite; all other cards get the current shared back.
                newCard.Init(cardData, null, isHideJokerCard, _GamePlayManager);
            }
            else
            {
                newCard.Init(cardData, currentCardBackSideSprite, isHideJokerCard, _GamePlayManager);
            }
        }

        if (isTurnCard == true)
        {
            newCard.ShowCardPicture(false);
        }
        newCard.SetLayer(orderInLayer);
        return newCard;
    }

    /// <summary>
    /// Puts the stored old discard back on view without pushing it onto the offline pile; a null
    /// old discard shows the blank image.
    /// </summary>
    public void TakeOutDiscardedCard()
    {
        SetDiscardedCard(oldDiscardedCard, false);
    }

    public CardData GetDiscardedCardObject()
    {
        return discardedCard.GetCardData();
    }
    /// <summary>
    /// Offline, when isAddIntoQueue is set, a non-null card is pushed onto the pile. The slot is
    /// then bound if needed and shows either the card face or the blank image.
    /// </summary>
    public void SetDiscardedCard(CardData cardData, bool isAddIntoQueue = true)
    {
        if (isAddIntoQueue == true && GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {
            if (cardData != null)
            {
                openCardsList.Add(cardData);
            }
        }
        if (discardedCard == null)
        {
            discardedCard = _GamePlayManager.InGameManager.tableCards[(int)CardType.DiscardedCard].GetComponent<Card>();
        }
        if (cardData != null)
        {
            discardedCard.Init(cardData, null, false, _GamePlayManager);
            discardedCard.ShowCardPicture(false);
        }
        else
        {
            discardedCard.ShowCardPicture(blackTransperentCard);
            discardedCard.ToggleJokerIcon(false);
        }
    }

    /// <summary>
    /// Logs when the old discard already matches the one on view, by icon and number, but still
    /// shows it again, which offline also pushes it onto the pile.
    /// </summary>
    public void ShowOldDiscardedCardOnTable()
    {
        if (oldDiscardedCard != null && (oldDiscardedCard.cardIcon == discardedCard.GetCardData().cardIcon) && oldDiscardedCard.cardNumber == discardedCard.GetCardData().cardNumber)
        {
            Debug.LogError("Card is already Set");
        }
        SetDiscardedCard(oldDiscardedCard);
    }

    public void SetCardStack(CardData cardData)
    {
        cardsStack = cardData;
    }
    public void SetOldDiscardedCard(CardData cardData)
    {
        oldDiscardedCard = cardData;
    }

    /// <summary>
    /// Before a wild joker is chosen nothing counts as a joker. After that, printed jokers always
    /// count. If the wild card is itself a printed joker, every ace counts; otherwise every card
    /// with the wild card's number counts, whatever its suit, so a wild 7 of hearts makes all 7s
    /// jokers.
    /// </summary>
    public bool IsJokerCard(CardData cardData)
    {
        if (wildjokerCard == null)
        {
            return false;
        }
        if (cardData.cardNumber == CardNumber.JOKER)
        {
            return true;
        }
        if (wildjokerCard.cardNumber == CardNumber.JOKER)
        {
            if (cardData.cardNumber == CardNumber.ACE)
            {
                return true;
            }
        }
        else if (wildjokerCard.cardNumber == cardData.cardNumber)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts the ranks strictly between two cards going upward with wrap-around: 3 to 6 gives 2 (4
    /// and 5), ACE to THREE gives 1 (the two). Equal cards give 13, and a joker is logged and gives
    /// 1.
    /// </summary>
    public static int CountCardsDistance(CardNumber firstCard, CardNumber secondCard)
    {
        if (firstCard == secondCard)
        {
            return 13;
        }

        // KING is handled apart: with an ACE the result is 0 since the two are adjacent; otherwise
        // it is the count between the other card and KING, so QUEEN gives 0 and TEN gives 2.
        if (firstCard == CardNumber.KING || secondCard == CardNumber.KING)
        {
            CardNumber otherCard = firstCard;
            if (firstCard == CardNumber.KING)
            {
                otherCard = secondCard;
            }
            if (otherCard == CardNumber.ACE)
            {
                return 0;
            }
            return (11 - (int)otherCard) - 1;
        }
        if (firstCard == CardNumber.JOKER || secondCard == CardNumber.JOKER)
        {
            Debug.LogError("Unexpected Card Number found card number= Joker while calculating Card Distance.");
            return 1;
        }
        bool foundDistance = false;
        int iterationCount = 0;
        int distance = 0;
        int cardNumberFirst = (int)firstCard;
        int cardNumberSecond = (int)secondCard;
        while (foundDistance == false)
        {
            iterationCount++;
            cardNumberFirst++;
            // Wraps past ACE (12) back to 0, so counting can continue from TWO.
            if (cardNumberFirst > 12)
            {
                cardNumberFirst = 0;
            }
            if (cardNumberFirst == cardNumberSecond)
            {
                return distance;
            }
            distance++;
            if (cardNumberFirst > 15)
            {
                Debug.LogError("Loop Going in Infinete Hence Forcefully Breaking loop in CardsManager.CountCardsDistance");
                return 15;
            }
        }
        return 10; //Never  Reached
    }
    /// <summary>
    /// Gives 52 once Init has run; before that the static array is null.
    /// </summary>
    public static int GetTotalCardSpriteCount()
    {
        return cardSprites.Length;
    }
    /// <summary>
    /// Turns a sprite index into card data using the layout of the sprite table; cardId stays the
    /// index so bot hands can find the card. For 16: hearts block, offset 3, so JACK of hearts. An
    /// index of 52 or more gives a printed joker carrying that index.
    /// </summary>
    public static CardData getCardDataBySpriteIndex(int index)
    {
        CardData cardData = new CardData();
        cardData.cardId = index;
        if (index < GetTotalCardSpriteCount())
        {
            cardData.cardsSprite = cardSprites[index];
            int spriteIndex = index;
            if (index < 13)
            {
                cardData.cardIcon = CardIcon.SPADES;
            }
            else if (index < 26)
            {
                cardData.cardIcon = CardIcon.HEART;
                spriteIndex -= 13;
            }
            else if (index < 39)
            {
                cardData.cardIcon = CardIcon.CLUB;
                spriteIndex -= 26;
            }
            else
            {
                cardData.cardIcon = CardIcon.DIAMOND;
                spriteIndex -= 39;
            }
            switch (spriteIndex)
            {
                case 0: cardData.cardNumber = CardNumber.ACE; break;
                case 1: cardData.cardNumber = CardNumber.KING; break;
                case 2: cardData.cardNumber = CardNumber.QUEEN; break;
                case 3: cardData.cardNumber = CardNumber.JACK; break;
                case 4: cardData.cardNumber = CardNumber.TEN; break;
                case 5: cardData.cardNumber = CardNumber.NINE; break;
                case 6: cardData.cardNumber = CardNumber.EIGHT; break;
                case 7: cardData.cardNumber = CardNumber.SEVEN; break;
                case 8: cardData.cardNumber = CardNumber.SIX; break;
                case 9: cardData.cardNumber = CardNumber.FIVE; break;
                case 10: cardData.cardNumber = CardNumber.FOUR; break;
                case 11: cardData.cardNumber = CardNumber.THREE; break;
                case 12: cardData.cardNumber = CardNumber.TWO; break;
                default: cardData.cardNumber = CardNumber.ACE; Debug.LogError("Card index is not valid - " + spriteIndex + "  index = " + index); break;
            }
        }
        else
        {
            cardData.cardsSprite = _jokerCardSprite;
            cardData.cardIcon = CardIcon.JOKER;
            cardData.cardNumber = CardNumber.JOKER;
            cardData.cardIndex = index;
        }
        return cardData;
    }
    public void InitializeOfflineGame(int playerCount, System.Action<List<AllPlayersCard>, int> callBackMethod, List<AllPlayersCard> previousMatchData)
    {
        StartCoroutine(WaitAndGenerateRandomCardIndex(playerCount, callBackMethod, previousMatchData));
    }
    /// <summary>
    /// Builds a two-deck offline shoe, shuffles it into closeCardsList, picks the wild joker, and
    /// then deals a new hand or carries over previous hands. It hands the players and a random
    /// starting user id to the callback.
    /// </summary>
    private IEnumerator WaitAndGenerateRandomCardIndex(int playerCount, System.Action<List<AllPlayersCard>, int> callBackMethod, List<AllPlayersCard> previousMatchData)
    {
        int totalCardVariations = GetTotalCardSpriteCount();
        List<CardData> allCardsData = new List<CardData>();
        for (int i = 0; i < totalCardVariations; i++)
        {
            CardData card = getCardDataBySpriteIndex(i);
            allCardsData.Add(card);
            // Builds one card per frame to spread the work across frames.
            yield return new WaitForEndOfFrame();
        }

        // Adds one printed joker; AddRange with the list itself then doubles everything, giving
        // two references to each CardData, 106 entries for 52 faces.
        allCardsData.Add(getCardDataBySpriteIndex(totalCardVariations));
        allCardsData.AddRange(allCardsData);

        closeCardsList = new List<CardData>();
        openCardsList = new List<CardData>();
        // i is decremented and then incremented, so it stays 0 and the loop runs until the source
        // list is empty. Each pass moves a random card, which produces a random order.
        for (int i = 0; i < allCardsData.Count; i--, i++)
        {
            int index = Random.Range(0, allCardsData.Count);
            closeCardsList.Add(allCardsData[index]);
            allCardsData.RemoveAt(index);
        }
        bool isWildCardFound = false;
        int wildCardIndex = 0;
        yield return new WaitForEndOfFrame();
        // Takes the first card from the front that is not a printed joker, makes it the wild joker
        // and removes it from the stack.
        while (isWildCardFound == false)
        {
            CardData cardToCheck = closeCardsList[wildCardIndex];
            if (cardToCheck.cardNumber != CardNumber.JOKER)
            {
                isWildCardFound = true;
                SetWildJokerCard(cardToCheck);
                closeCardsList.RemoveAt(wildCardIndex);
            }
            if (wildCardIndex < closeCardsList.Count)
            {
                wildCardIndex++;
            }
        }

        if (previousMatchData != null)
        {
            for (int i = 0; i < previousMatchData.Count; i++)
            {
                // Players still in the match get their cards cleared to be dealt afresh; the
                // others keep theirs, and each kept card removes one matching icon and number from
                // the stack.
                if (previousMatchData[i].isLost == false && previousMatchData[i].isOut == false && previousMatchData[i].isLeft == false)
                {
                    previousMatchData[i].cardData = null;
                }
                else
                {
                    for (int j = 0; j < previousMatchData[i].cardData.Count; j++)
                    {
                        for (int k = 0; k < closeCardsList.Count; k++)
                        {
                            if (closeCardsList[k].cardIcon == previousMatchData[i].cardData[j].cardIcon && closeCardsList[k].cardNumber == previousMatchData[i].cardData[j].cardNumber)
                            {
                                closeCardsList.RemoveAt(k);
                                // Ends the inner search after the first match, so only one of the
                                // two copies is removed.
                                k = 1000;
                            }
                        }
                    }
                }
            }
        }

        List<AllPlayersCard> allPlayersList = null;
        if (previousMatchData != null)
        {
            allPlayersList = new List<AllPlayersCard>(previousMatchData);
        }
        PlayerPersonalDetails personalData = GlobalGameManager.instance.GetPlayerPersonalDetails();
        string[] botsName = _GamePlayManager.InGameManager.GetBotsName(playerCount);

        int cardLayer = 20;

        float distanceBetweenCards = 0.05f;
        float startPosX = _GamePlayManager.InGameManager.cardsAnimationStartPos.transform.position.x;
        Vector3 cardSpawnPos = _GamePlayManager.InGameManager.cardsAnimationStartPos.position;
        Vector3 cardScale = _GamePlayManager.InGameManager.cardsAnimationStartPos.localScale;
        cardSpawnPos.z = 0;
        // Lays every dealt card in one row 0.05 apart, centred on the animation start. For 2
        // players with 13 cards each, 26 cards give a start offset of -0.65.
        startPosX += -(distanceBetweenCards * (playerCount * GameConstants.CARDS_COUNT_FOR_PLAYERS) / 2f);
        int cardNameIndex = 0;
        if (allPlayersList == null)
        {
            bool isBotHavingWinningCard = false;
            GameType gameType = _GamePlayManager.RoomData.gameTypeEnum;
            float gameOrPoint = _GamePlayManager.RoomData.gameOrPoint;
            allPlayersList = new List<AllPlayersCard>();
            for (int playerIndex = 0; playerIndex < playerCount; playerIndex++)
            {
                bool isMyData = false;
                AllPlayersCard allPlayerData = new AllPlayersCard();
                PlayerData playerData = new PlayerData();

                allPlayerData.profileUrl = "";
                // In a fresh deal the local user is always seat 0; bots take their seat number as
                // user id and the first word of their name.
                if (playerIndex == 0)
                {
                    isMyData = true;
                    playerData.userId = GlobalGameManager.USER_ID;
                    playerData.userName = personalData.userName;
                    playerData.socketId = "" + playerData.userId;
                }
                else
                {
                    playerData.userId = playerIndex;
                    playerData.userName = botsName[playerIndex].Split(' ')[0];
                    playerData.socketId = "" + playerData.userId;
                }
                if (gameType == GameType.DEAL)
                {
                    // Deal games start each player with 80 points times the room's game value.
                    allPlayerData.points = (int)(80 * gameOrPoint);
                }
                allPlayerData.playerData = playerData;
                allPlayerData.cardObjectList = new List<Card>();
                // Only the first bot gets a hand from the bot file; its size is whatever that
                // entry lists.
                if (isBotHavingWinningCard == false && playerData.userId != GlobalGameManager.USER_ID)
                {
                    bool isWinningCard = true;
                    isBotHavingWinningCard = true;
                    JsonData cardsList = JsonMapper.ToObject(botCardsFile.text);
                    string[] groupsCards = cardsList[Random.Range(0, cardsList.Count)].ToString().Split('#');
                    for (int groupCount = 0; groupCount < groupsCards.Length; groupCount++)
                    {
                        string[] sequenceCards = groupsCards[groupCount].Split('_');
                        foreach (var cardIndex in sequenceCards)
                        {
                            int indexOfCards = FindIndexOfCards(int.Parse(cardIndex), closeCardsList);
                            // When a listed id is no longer in the stack, a random card is taken
                            // instead and the bot's hand is no longer marked as winning.
                            if (indexOfCards < 0)
                            {
                                indexOfCards = Random.Range(0, closeCardsList.Count);
                                isWinningCard = false;
                            }
                            CardData cardData = closeCardsList[indexOfCards];
                            closeCardsList.RemoveAt(indexOfCards);
                            Card newCard = SpawnCard(_GamePlayManager.InGameManager.cardsPrefab, _GamePlayManager.InGameManager.cardsAnimationStartPos, cardData, _GamePlayManager.InGameManager.allCardsParent, cardLayer, false, true);
                            newCard.name = "C_" + cardNameIndex;
                            newCard.transform.position = cardSpawnPos;
                            newCard.transform.localScale = cardScale;
                            newCard.SetGroupId(groupCount);
                            Vector3 newPos = newCard.transform.position;
                            newPos.x = startPosX;
                            startPosX += distanceBetweenCards;
                            newCard.transform.position = newPos;
                            cardLayer++;
                            allPlayerData.cardObjectList.Add(newCard);
                            cardNameIndex++;
                            // Other players' cards are moved far off-screen at once; only the
                            // local hand stays in the deal row.
                            if (isMyData == false)
                            {
                                newCard.transform.position = Vector3.one * 1000;
                            }
                        }
                    }
                    if (isWinningCard == true)
                    {
                        allPlayerData.isBotHavingWinningCard = true;
                    }
                }
                else
                {
                    // Every other hand takes the front cards of the stack in order.
                    for (int cardIndex = 0; cardIndex < GameConstants.CARDS_COUNT_FOR_PLAYERS; cardIndex++)
                    {
                        CardData cData = closeCardsList[0];
                        closeCardsList.RemoveAt(0);
                        Card newCard = SpawnCard(_GamePlayManager.InGameManager.cardsPrefab, _GamePlayManager.InGameManager.cardsAnimationStartPos, cData, _GamePlayManager.InGameManager.allCardsParent, cardLayer, false, true);
                        newCard.name = "C_" + cardNameIndex;
                        cardNameIndex++;
                        newCard.transform.position = cardSpawnPos;
                        newCard.transform.localScale = cardScale;
                        Vector3 newPos = newCard.transform.position;
                        newPos.x = startPosX;
                        startPosX += distanceBetweenCards;
                        newCard.transform.position = newPos;
                        cardLayer++;
                        allPlayerData.cardObjectList.Add(newCard);
                        if (isMyData == false)
                        {
                            newCard.transform.position = Vector3.one * 1000;
                        }
                    }
                }
                // Each player's hand is spawned in its own frame.
                yield return new WaitForEndOfFrame();
                allPlayersList.Add(allPlayerData);
            }
        }
        else
        {
            for (int i = 0; i < allPlayersList.Count; i++)
            {
                allPlayersList[i].cardObjectList = new List<Card>();
                bool isMyData = false;
                if (allPlayersList[i].playerData.userId == GlobalGameManager.USER_ID)
                {
                    isMyData = true;
                }
                // Carried-over hands are respawned from their kept data; cleared hands take fresh
                // cards from the front of the stack.
                if (allPlayersList[i].cardData != null)
                {
                    for (int cardIndex = 0; cardIndex < allPlayersList[i].cardData.Count; cardIndex++)
                    {
                        Card newCard = SpawnCard(_GamePlayManager.InGameManager.cardsPrefab, _GamePlayManager.InGameManager.cardsAnimationStartPos, allPlayersList[i].cardData[cardIndex], _GamePlayManager.InGameManager.allCardsParent, cardLayer, false, true);
                        newCard.name = "C_" + cardNameIndex;
                        newCard.transform.position = cardSpawnPos;
                        newCard.transform.localScale = cardScale;
                        Vector3 newPos = newCard.transform.position;
                        newPos.x = startPosX;
                        startPosX += distanceBetweenCards;
                        newCard.transform.position = newPos;
                        cardLayer++;
                        allPlayersList[i].cardObjectList.Add(newCard);
                        if (isMyData == false)
                        {
                            newCard.transform.position = Vector3.one * 1000;
                        }
                    }
                }
                else
                {
                    for (int cardIndex = 0; cardIndex < GameConstants.CARDS_COUNT_FOR_PLAYERS; cardIndex++)
                    {
                        Card newCard = SpawnCard(_GamePlayManager.InGameManager.cardsPrefab, _GamePlayManager.InGameManager.cardsAnimationStartPos, closeCardsList[0], _GamePlayManager.InGameManager.allCardsParent, 0, false, true);
                        newCard.name = "C_" + cardNameIndex;
                        newCard.transform.position = cardSpawnPos;
                        newCard.transform.localScale = cardScale;
                        Vector3 newPos = newCard.transform.position;
                        newPos.x = startPosX;
                        startPosX += distanceBetweenCards;
                        newCard.transform.position = newPos;
                        closeCardsList.RemoveAt(0);
                        allPlayersList[i].cardObjectList.Add(newCard);
                        if (isMyData == false)
                        {
                            newCard.transform.position = Vector3.one * 1000;
                        }
                    }
                }
                yield return new WaitForEndOfFrame();
            }
        }

        // The starting turn goes to a random player in the list, which must not be empty.
        callBackMethod(allPlayersList, allPlayersList[Random.Range(0, allPlayersList.Count)].playerData.userId);
    }

    /// <summary>
    /// Returns the first index with the given cardId, or -1. Both copies share one CardData, so
    /// either copy is the one found.
    /// </summary>
    private static int FindIndexOfCards(int cardId, List<CardData> listToSearch)
    {
        for (int i = 0; i < listToSearch.Count; i++)
        {
            if (listToSearch[i].cardId == cardId)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Splits cards into totalGroups groups in order, with the remainder going to the front of the
    /// first group. For 13 cards in 4 groups the remainder is 1: group 0 gets 4 cards and the rest
    /// 3 each. totalGroups must be positive, since integer % by zero throws.
    /// </summary>
    public static List<List<Card>> CreateCardGroup(List<Card> availableCards, int totalGroups)
    {
        List<List<Card>> cardGroups = new List<List<Card>>();
        int remainingCardCount = availableCards.Count % totalGroups;
        int totalCardPerGroup = 0;
        if (remainingCardCount > 0)
        {
            totalCardPerGroup = (availableCards.Count - remainingCardCount) / totalGroups;
        }
        else
        {
            totalCardPerGroup = availableCards.Count / totalGroups;
        }
        int cardIndex = remainingCardCount;
        for (int i = 0; i < totalGroups; i++)
        {
            List<Card> newGroup = new List<Card>();
            if (i == 0)
            {
                for (int j = 0; j < remainingCardCount; j++)
                {
                    newGroup.Add(availableCards[j]);
                }
            }
            for (int j = 0; j < totalCardPerGroup; j++)
            {
                newGroup.Add(availableCards[cardIndex]);
                cardIndex++;
            }
            cardGroups.Add(newGroup);
        }
        return cardGroups;
    }

    /// <summary>
    /// Flattens the groups in order into a new list; the Card objects are not copied.
    /// </summary>
    public static List<Card> ConvertInToSingleList(List<List<Card>> listGroup)
    {
        List<Card> fullList = new List<Card>();
        for (int i = 0; i < listGroup.Count; i++)
        {
            for (int j = 0; j < listGroup[i].Count; j++)
            {
                fullList.Add(listGroup[i][j]);
            }
        }
        return fullList;
    }

    /// <summary>
    /// The discard slot must be bound, since its data is read directly.
    /// </summary>
    public bool IsJokerOnDiscardedCard()
    {
        return IsJokerCard(discardedCard.GetCardData());
    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame, so childCount holds steady during the
    /// loop, but the old strips remain children until then.
    /// </summary>
    public void DestroyAllCardStrip()
    {
        for (int i = 0; i < allStripsParent.childCount; i++)
        {
            Destroy(allStripsParent.GetChild(i).gameObject);
        }
    }

    public CardData GetWildJokerCard()
    {
        return wildjokerCard;
    }

    public void CheckAvailableCardsInDeck()
    {
        // A reshuffle only happens offline, when fewer than 8 cards are left in the stack, the
        // local user holds the turn and a discard is there to keep. The top discard stays in view;
        // every other discarded card is shuffled back under the stack.
        if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE && isShuffling == false && closeCardsList.Count() < 8 && openCardsList.Count() > 0 && _GamePlayManager.InGameManager.GetCurrentTurn() == GlobalGameManager.USER_ID)
        {
            _GamePlayManager.Timer.PauseTimer();
            _GamePlayManager.DragHandller.ToggleDragging(false);
            CardData currentDiscardedCard = openCardsList[openCardsList.Count() - 1];
            openCardsList.RemoveAt(openCardsList.Count() - 1);
            closeCardsList.AddRange(openCardsList);
            openCardsList.Clear();
            // The whole stack is permuted here, both the cards left in it and the cards returned
            // from the pile, and it all runs in one frame, so isShuffling is never set.
            List<CardData> list = new List<CardData>();
            int count = closeCardsList.Count();
            for (int i = 0; i < count; i++)
            {
                int index = Random.Range(0, closeCardsList.Count());
                list.Add(closeCardsList[index]);
                closeCardsList.RemoveAt(index);
            }
            // Each pass removes one card, so after count passes the stack should be empty;
            // anything left is logged and kept in front of the shuffled cards.
            if (closeCardsList.Count() > 0)
            {
                Debug.LogError("Something went wrong card shuffling not succed");
            }
            closeCardsList.AddRange(list);
            openCardsList.Add(currentDiscardedCard);
            // Only the sprite is refreshed, because the top discard is the same card as before.
            discardedCard.ShowCardPicture(currentDiscardedCard.cardsSprite);

            _GamePlayManager.Timer.ResumeTimer();
            _GamePlayManager.DragHandller.ToggleDragging(true);
        }
    }




    /// <summary>
    /// A coroutine version of the reshuffle that plays the shuffle animation and sets isShuffling
    /// while it runs. It also pauses the timer and dragging, yields every tenth card, and closes
    /// the socket message screen at the end.
    /// </summary>
    private IEnumerator WaitAndShufleCards()
    {
        _GamePlayManager.InGameManager.ShowShuffleCardAnimation();
        isShuffling = true;
        _GamePlayManager.Timer.PauseTimer();
        _GamePlayManager.DragHandller.ToggleDragging(false);
        CardData currentDiscardedCard = openCardsList[openCardsList.Count() - 1];
        openCardsList.RemoveAt(openCardsList.Count() - 1);
        closeCardsList.AddRange(openCardsList);
        openCardsList.Clear();
        List<CardData> cardDataToShuffle = new List<CardData>();
        int requireCardCount = closeCardsList.Count();
        int iterationCount = 0;
        yield return new WaitForSeconds(1);
        while (iterationCount < requireCardCount)
        {
            int index = Random.Range(0, closeCardsList.Count());
            cardDataToShuffle.Add(closeCardsList[index]);
            closeCardsList.RemoveAt(index);
            if (cardDataToShuffle.Count() % 10 == 0)
            {
                yield return new WaitForSeconds(0.01f);
            }
            iterationCount++;
        }
        yield return new WaitForSeconds(0.1f);
        if (closeCardsList.Count() > 0)
        {
            Debug.LogError("Something went wrong card shuffling not succed");
        }
        closeCardsList.AddRange(cardDataToShuffle);
        openCardsList.Add(currentDiscardedCard);
        discardedCard.ShowCardPicture(currentDiscardedCard.cardsSprite);

        _GamePlayManager.Timer.ResumeTimer();
        _GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.SocketMessage, false);
        _GamePlayManager.DragHandller.ToggleDragging(true);
        isShuffling = false;
    }
    /// <summary>
    /// Sorts each group ascending and writes the result back. Empty groups are skipped by the inner
    /// loop, so SortCard never reads element 0 of an empty list.
    /// </summary>
    public static List<List<Card>> AlignCard(List<List<Card>> availableCards)
    {
        for (int i = 0; i < availableCards.Count(); i++)
        {
            for (int j = 0; j < availableCards[i].Count(); j++)
            {
                availableCards[i] = SortCard(availableCards[i], true);
            }
        }
        return availableCards;
    }

    /// <summary>
    /// Picks one random card per equal band of the number range and fills the array from the end,
    /// so the last slot holds the lowest band. For example, 13 usable values and 4 sprites give
    /// bands of 3 ([0,3), [3,6), ...). More sprites than values makes the band 0, and every number
    /// becomes 0.
    /// </summary>
    public static Sprite[] GetCardSpriteForOfflineTossAnimation(int numberOfSprites)
    {
        Sprite[] spriteList = new Sprite[numberOfSprites];
        int totalIcon = System.Enum.GetNames(typeof(CardIcon)).Length;
        int bandSize = (int)((System.Enum.GetNames(typeof(CardNumber)).Length - 1) / (float)numberOfSprites);
        int maxLimit = bandSize;
        for (int i = 0; i < numberOfSprites; i++)
        {
            CardData cardData = new CardData();
            // The icon is chosen from every CardIcon name, so JOKER can come up and then gives the
            // joker sprite.
            cardData.cardIcon = (CardIcon)Random.Range(0, totalIcon);
            cardData.cardNumber = (CardNumber)Random.Range(maxLimit - bandSize, maxLimit);
            spriteList[numberOfSprites - (i + 1)] = GetCardSprite(cardData);
            maxLimit += bandSize;
        }
        return spriteList;
    }

    /// <summary>
    /// Returns a new list with the stack first and then the discard pile; the CardData objects
    /// themselves are shared, not copied.
    /// </summary>
    public List<CardData> GetAllRemainingCard()
    {
        List<CardData> list = new List<CardData>();
        list.AddRange(closeCardsList);
        list.AddRange(openCardsList);
        return list;
    }
}
