/*
 * Arranges a player's hand into numbered groups by running the rummy combo search on temporary
 * Card1 copies and writing the results back as group ids on the real Card objects. SortCards
 * converts each Card to a Card1 through the GetCardRank and GetCardSuit conversion pairs, searches
 * once without jokers and again with the jokers added to the leftovers. For each run or set found,
 * MakeCardGroup claims matching real cards. Cards left unclaimed are grouped by suit in
 * MakeGroupOfRemainingCard, and ids are handed out upward from 1 across all three steps, with 0
 * meaning ungrouped.
 */
using System.Collections.Generic;
using rummy;
using rummy.Cards;
using rummy.Utility;
using UnityEngine;

public class CardSortingManager : MonoBehaviour {
    /// <summary>
    /// Supplies CardsManager, which decides which hand cards count as jokers.
    /// </summary>
    [SerializeField]
    private GamePlayManager _GamePlayManager;
    /// <summary>
    /// Assigned in Awake; a later instance overwrites it.
    /// </summary>
    public static CardSortingManager instance;
    /// <summary>
    /// Must carry a Card1 component; one temporary copy is spawned per hand card on each sort.
    /// </summary>
    public GameObject sortingCardPrefab;

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    void Awake () {
        instance = this;
    }

    /// <summary>
    /// Returns the next unused group id, or -1 when no run or set could be grouped, in which case
    /// every card gets back its former id. Example: two runs and a set take ids 1 to 3, leftover
    /// clubs and hearts take 4 and 5, and 6 is returned.
    /// </summary>
    public int SortCards(List<Card> availableCards)
    {
        List<Card1> HandCards = new List<Card1>();
        List<Card1> JokerHandCard = new List<Card1>();
        // Kept so the original grouping can be restored when the sort finds nothing.
        int[] previousGroupIds = new int[availableCards.Count];
        for (int i = 0; i < previousGroupIds.Length; i++)
        {
            previousGroupIds[i] = availableCards[i].GetGroupId();
        }
        for (int i = 0; i < availableCards.Count; i++)
        {
            // Every card starts ungrouped, because MakeCardGroup and MakeGroupOfRemainingCard only
            // consider cards whose id is not above 0.
            availableCards[i].SetGroupId(0);
            // Temporary copy parented to this object; it is destroyed once matched or at the end
            // of the sort.
            Card1 sortingCard = Instantiate(sortingCardPrefab, transform).GetComponent<Card1>();
            sortingCard.SetType(GetCardRank(availableCards[i].GetCardData().cardNumber), GetCardSuit(availableCards[i].GetCardData().cardIcon));
            // Jokers are held apart so the first search works only with natural cards.
            if (_GamePlayManager.CardsManager.IsJokerCard(availableCards[i].GetCardData()))
            {
                sortingCard.issJoker = true;
                JokerHandCard.Add(sortingCard);
            }else
            {
                HandCards.Add(sortingCard);
            }
        }
       
        int currentGroupId = 1;

        List<CardCombo> combos = null;
        // A failing search is logged and treated as finding no combos, so the sort carries on.
        try {
            combos = CardUtil.GetAllUniqueCombos(HandCards, new List<Card1>());
        }catch(System.Exception e)
        {
            Debug.LogError("Error while sortin = " + e);
            combos = new List<CardCombo>();
        }
        for (int comboIndex = 0; comboIndex < combos.Count; comboIndex++)
        {
            for (int seqIndex = 0; seqIndex < combos[comboIndex].Runs.Count; seqIndex++)
            {
                string seq = "";
                for (int cardIndex = 0; cardIndex < combos[comboIndex].Runs[seqIndex].runCards.Count; cardIndex++)
                {
                    seq = seq + combos[comboIndex].Runs[seqIndex].runCards[cardIndex].Suit + "_" +
                        combos[comboIndex].Runs[seqIndex].runCards[cardIndex].Rank + "##";
                }
                Debug.Log("Sequence = "+seqIndex+" "+ seq);
                // An id is spent only when every card of the run was claimed from the real hand;
                // otherwise the same id is offered to the next combo.
                if (MakeCardGroup(availableCards, combos[comboIndex].Runs[seqIndex].runCards, currentGroupId))
                {
                    currentGroupId++;
                    // Each matched copy is destroyed and removed once per combo card, the break
                    // stopping at the first match, so a second identical card elsewhere in the
                    // hand stays for the next pass.
                    for (int cardIndex = 0; cardIndex < combos[comboIndex].Runs[seqIndex].runCards.Count; cardIndex++) {
                        for (int i = 0; i < HandCards.Count; i++) {
                            if (HandCards[i].Suit == combos[comboIndex].Runs[seqIndex].runCards[cardIndex].Suit
                                && HandCards[i].Rank == combos[comboIndex].Runs[seqIndex].runCards[cardIndex].Rank) {
                                Destroy(HandCards [i].gameObject);
                                HandCards.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
            }
            for (int setIndex = 0; setIndex < combos[comboIndex].Sets.Count; setIndex++)
            {
                string set = "";
                for (int cardIndex = 0; cardIndex < combos[comboIndex].Sets[setIndex].setCards.Count; cardIndex++)
                {
                    set = set + combos[comboIndex].Sets[setIndex].setCards[cardIndex].Suit + "_" +
                        combos[comboIndex].Sets[setIndex].setCards[cardIndex].Rank + "##";
                }
                    Debug.Log("Set = "+ setIndex+" "+set);
                // Sets follow the same claim-then-remove rule as runs.
                if (MakeCardGroup(availableCards, combos[comboIndex].Sets[setIndex].setCards, currentGroupId))
                {
                    currentGroupId++;
                    for (int cardIndex = 0; cardIndex < combos[comboIndex].Sets[setIndex].setCards.Count; cardIndex++)
                    {
                        for (int i = 0; i < HandCards.Count; i++)
                        {
                            if (HandCards[i].Suit == combos[comboIndex].Sets[setIndex].setCards[cardIndex].Suit
                                && HandCards[i].Rank == combos[comboIndex].Sets[setIndex].setCards[cardIndex].Rank)
                            {
                                Destroy(HandCards[i].gameObject);
                                HandCards.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }

            }
        }
        // Jokers rejoin only the copies not yet used, so the second search builds combos around
        // the leftovers.
        HandCards.AddRange(JokerHandCard);
        List<CardCombo> combos2 = null;
        try {
            combos2 = CardUtil.GetAllUniqueCombos(HandCards, new List<Card1>());
        } catch (System.Exception e) {
            Debug.LogError("Error while sortin = " + e);
            combos2 = new List<CardCombo>();
        }
        for (int comboIndex = 0; comboIndex < combos2.Count; comboIndex++)
        {
            for (int seqIndex = 0; seqIndex < combos2[comboIndex].Runs.Count; seqIndex++)
            {
                string seq = "";
                for (int cardIndex = 0; cardIndex < combos2[comboIndex].Runs[seqIndex].runCards.Count; cardIndex++)
                {
                    seq = seq + combos2[comboIndex].Runs[seqIndex].runCards[cardIndex].Suit + "_" +
                        combos2[comboIndex].Runs[seqIndex].runCards[cardIndex].Rank + "##";
                }
                Debug.Log("Sequence = " + seqIndex + " " + seq);
                // No copies are removed in this pass; MakeCardGroup still refuses real cards
                // already given a group.
                if (MakeCardGroup(availableCards, combos2[comboIndex].Runs[seqIndex].runCards, currentGroupId))
                {
                    currentGroupId++;
                }
            }
            for (int setIndex = 0; setIndex < combos2[comboIndex].Sets.Count; setIndex++)
            {
                string set = "";
                for (int cardIndex = 0; cardIndex < combos2[comboIndex].Sets[setIndex].setCards.Count; cardIndex++)
                {
                    set = set + combos2[comboIndex].Sets[setIndex].setCards[cardIndex].Suit + "_" +
                        combos2[comboIndex].Sets[setIndex].setCards[cardIndex].Rank + "##";
                }
                Debug.Log("Set = " + setIndex + " " + set);
                if (MakeCardGroup(availableCards, combos2[comboIndex].Sets[setIndex].setCards, currentGroupId))
                {
                    currentGroupId++;
                }
            }
        }


        // Every copy still held, jokers included, is destroyed so none outlive the sort.
        for (int i = 0; i < HandCards.Count; i++)
        {
            Destroy(HandCards[i].gameObject);
        }

        // Id 1 still unused means no combo was grouped in either pass.
        if(currentGroupId == 1)
        {
            for (int i = 0; i < availableCards.Count; i++) {
                availableCards[i].SetGroupId(previousGroupIds[i]);
            }
            return -1;
        }else
        currentGroupId = MakeGroupOfRemainingCard(availableCards, currentGroupId);
        return currentGroupId;
    }

    /// <summary>
    /// Buckets each still-ungrouped card by suit and gives each non-empty bucket its own id in
    /// CardIcon order, returning the id after the last one used. Buckets are indexed by the icon's
    /// integer value, so CardIcon values must run from 0 to one below the number of names. Example:
    /// groupId 4 with leftovers in only two suits assigns 4 and 5 and returns 6.
    /// </summary>
    private int MakeGroupOfRemainingCard(List<Card> availableCards, int groupId)
    {
        List<List<Card>> iconWiseCardList = new List<List<Card>>();
        int totalIcon = System.Enum.GetNames(typeof(CardIcon)).Length;
        for (int i = 0; i < totalIcon; i++)
        {
            iconWiseCardList.Add(new List<Card>());
        }
        for (int i = 0; i < availableCards.Count; i++)
        {
            // Cards already in a combo group keep their id.
            if(availableCards[i].GetGroupId() > 0)
            {
                continue;
            }
            iconWiseCardList[(int)availableCards[i].GetCardData().cardIcon].Add(availableCards[i]);
        }
        for (int i = 0; i < iconWiseCardList.Count; i++)
        {
            // Empty suits use no id.
            if(iconWiseCardList[i].Count > 0)
            {
                for (int j = 0; j < iconWiseCardList[i].Count; j++)
                {
                    iconWiseCardList[i][j].SetGroupId(groupId);
                }
                groupId++;
            }
        }
        return groupId;
    }

    /// <summary>
    /// Claims one distinct, still-ungrouped real card for each Card1 in the combo and gives them
    /// all groupIdToAssign; returns false without changing any id if one card has no match.
    /// </summary>
    private bool MakeCardGroup(List<Card> userCards, List<Card1> cards, int groupIdToAssign)
    {
        // A copy lets a claimed card be removed, so two combo cards cannot match the same real
        // card, while the caller's list stays unchanged.
        List<Card> availableCards = new List<Card>(userCards);
        List<Card> cardsFound = new List<Card>();
        for (int i = 0; i < cards.Count; i++)
        {
            CardNumber number = GetCardRank( cards[i].Rank);
            CardIcon icon = GetCardSuit( cards[i].Suit);
            bool IsCardFound = false;
            for (int j = 0; j < availableCards.Count; j++)
            {
                // Cards belonging to an earlier group cannot be reused.
                if(availableCards[j].GetGroupId() > 0)
                {
                    continue;
                }
                // A JOKER rank in the combo matches any real card whose number is JOKER, whatever
                // its suit.
                if(number == CardNumber.JOKER && availableCards[j].GetCardData().cardNumber == CardNumber.JOKER)
                {
                    cardsFound.Add(availableCards[j]);
                    availableCards.RemoveAt(j);
                    IsCardFound = true;
                    break;
                }else
                if (availableCards[j].GetCardData().cardIcon == icon && availableCards[j].GetCardData().cardNumber == number)
                {
                    cardsFound.Add(availableCards[j]);
                    availableCards.RemoveAt(j);
                    IsCardFound = true;
                    break;
                }
            }
            // All-or-nothing: one missing card aborts before any id is written.
            if (!IsCardFound)
            {
                return false;
            }
        }
        for (int i = 0; i < cardsFound.Count; i++)
        {
            cardsFound[i].SetGroupId(groupIdToAssign);
        }
        return true;
    }
    /// <summary>
    /// Maps the Card1 suit to CardIcon; a value outside the four cases falls back to SPADES.
    /// </summary>
    private CardIcon GetCardSuit(Card1.CardSuit cardSuit)
    {
        switch(cardSuit)
        {
            case Card1.CardSuit.CLUBS:
                return CardIcon.CLUB;

            case Card1.CardSuit.DIAMONDS:
                return CardIcon.DIAMOND;

            case Card1.CardSuit.HEARTS:
                return CardIcon.HEART;

            case Card1.CardSuit.SPADES:
                return CardIcon.SPADES;
        }
        return CardIcon.SPADES;
    }
    /// <summary>
    /// Reverse of the overload above, chosen by argument type; SortCards uses it to build each
    /// copy.
    /// </summary>
    private Card1.CardSuit GetCardSuit(CardIcon cardIcon)
    {
        switch (cardIcon)
        {
            case CardIcon.CLUB:
                return Card1.CardSuit.CLUBS;

            case CardIcon.DIAMOND:
                return Card1.CardSuit.DIAMONDS;

            case CardIcon.HEART:
                return Card1.CardSuit.HEARTS;

            case CardIcon.SPADES:
                return Card1.CardSuit.SPADES;
        }

        return Card1.CardSuit.SPADES;
    }

    /// <summary>
    /// Maps CardNumber to Card1 rank one to one, falling back to JOKER for any unlisted value.
    /// </summary>
    private Card1.CardRank  GetCardRank(CardNumber cardNumber)
    {
        switch (cardNumber)
        {
            case CardNumber.ACE:
                return Card1.CardRank.ACE;
            case CardNumber.TWO:
                return Card1.CardRank.TWO;
            case CardNumber.THREE:
                return Card1.CardRank.THREE;
            case CardNumber.FOUR:
                return Card1.CardRank.FOUR;
            case CardNumber.FIVE:
                return Card1.CardRank.FIVE;
            case CardNumber.SIX:
                return Card1.CardRank.SIX;
            case CardNumber.SEVEN:
                return Card1.CardRank.SEVEN;
            case CardNumber.EIGHT:
                return Card1.CardRank.EIGHT;
            case CardNumber.NINE:
                return Card1.CardRank.NINE;
            case CardNumber.TEN:
                return Card1.CardRank.TEN;
            case CardNumber.JACK:
                return Card1.CardRank.JACK;
            case CardNumber.QUEEN:
                return Card1.CardRank.QUEEN;
            case CardNumber.KING:
                return Card1.CardRank.KING;
            case CardNumber.JOKER:
                return Card1.CardRank.JOKER;
        }
        return Card1.CardRank.JOKER;
    }
    /// <summary>
    /// Reverse mapping that MakeCardGroup uses to compare combo cards with real card data; unlisted
    /// ranks become JOKER.
    /// </summary>
    private CardNumber GetCardRank(Card1.CardRank cardRank)
    {
        switch (cardRank)
        {
            case Card1.CardRank.ACE:
                return CardNumber.ACE;
            case Card1.CardRank.TWO:
                return CardNumber.TWO;
            case Card1.CardRank.THREE:
                return CardNumber.THREE;
            case Card1.CardRank.FOUR:
                return CardNumber.FOUR;
            case Card1.CardRank.FIVE:
                return CardNumber.FIVE;
            case Card1.CardRank.SIX:
                return CardNumber.SIX;
            case Card1.CardRank.SEVEN:
                return CardNumber.SEVEN;
            case Card1.CardRank.EIGHT:
                return CardNumber.EIGHT;
            case Card1.CardRank.NINE:
                return CardNumber.NINE;
            case Card1.CardRank.TEN:
                return CardNumber.TEN;
            case Card1.CardRank.JACK:
                return CardNumber.JACK;
            case Card1.CardRank.QUEEN:
                return CardNumber.QUEEN;
            case Card1.CardRank.KING:
                return CardNumber.KING;
            case Card1.CardRank.JOKER:
                return CardNumber.JOKER;
        }
        return CardNumber.JOKER;
    }
}
