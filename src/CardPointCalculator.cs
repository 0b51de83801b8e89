/*
 * Scores a hand that is split into card groups. CalculateCardPoints classifies each group as a
 * pure sequence, an impure sequence, a set or a plain group. It then adds up the point values of
 * the groups that still count, and caps the sum at 80. The classifiers share helpers: SortCard
 * orders cards by number and may move aces to the front, the joker tests compare against
 * CardNumber.JOKER, and CountCardsDistance measures the gaps that jokers must fill. Update runs
 * the calculation on the groups in dummyList when A is pressed, and drops the result.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CardPointCalculator : MonoBehaviour
{
    /// <summary>
    /// Upper bound for the returned total; any larger sum is clamped to this value.
    /// </summary>
    private const int MAX_CARDS_POINT = 80;

    /// <summary>
    /// Inspector-filled groups; each DummyClass holds one group's cards, and the order of this list
    /// becomes the order of cardGroupType in the result.
    /// </summary>
    public List<DummyClass> dummyList = new List<DummyClass>();

    private void Update()

            {
        if (Input.GetKeyDown(KeyCode.A))
        {
            // Each group list is passed as is rather than copied, so the classifiers' own copies
            // are what keep these lists in their original order.
            List<List<CardData>> availableCards = new List<List<CardData>>();
            for (int i = 0; i < dummyList.Count; i++)
            {
                availableCards.Add(dummyList[i].cardsList);
            }
            CalculateCardPoints(availableCards);
        }
    }

    /// <summary>
    /// cardGroupType receives exactly one entry per input group, in input order, and the scoring
    /// loop depends on that because it reads the type at the same index i as the cards.
    /// </summary>
    public static CardGroupData CalculateCardPoints(List<List<CardData>> availableCards)
    {

        CardGroupData cardGroupData = new CardGroupData();
        cardGroupData.cardGroupType = new List<CardsGroupType>();
        cardGroupData.totalCardGroupPoint = 0;
        int pureSequenceCount = 0;
        int impureSequenceCount = 0;
        int setCount = 0;

        // The checks run in priority order and stop at the first match, so each group gets one
        // type; a group of only jokers is reported as an impure sequence before IsSet could reject
        // it.
        for (int i = 0; i < availableCards.Count; i++)
        {
            if (IsPureSequence(availableCards[i]))
            {
                // A pure run of six or more cards counts as two pure sequences. For example, a
                // single seven-card run gives pureSequenceCount 2, which alone makes
                // isSecondSequenceExist true below.
                if (availableCards[i].Count >= 6)
                {
                    pureSequenceCount += 2;
                }
                else
                {
                    pureSequenceCount++;
                }

                cardGroupData.cardGroupType.Add(CardsGroupType.PURE_SEQUENCE);
            }
            else if (IsImPureSequence(availableCards[i]))
            {
                impureSequenceCount++;
                cardGroupData.cardGroupType.Add(CardsGroupType.IMPURE_SEQUENCE);
            }
            else if (IsSet(availableCards[i]))
            {
                setCount++;
                cardGroupData.cardGroupType.Add(CardsGroupType.SET);
            }
            else
            {
                cardGroupData.cardGroupType.Add(CardsGroupType.NORMAL);
            }
        }

        // The second-sequence flag is set only inside the pure branch, so impure sequences with no
        // pure one set neither flag and every group is scored.
        bool isPureSequenceExist = false;
        bool isSecondSequenceExist = false;
        if (pureSequenceCount >= 1)
        {
            isPureSequenceExist = true;
            if ((pureSequenceCount + impureSequenceCount) >= 2)
            {
                isSecondSequenceExist = true;
            }
        }
        // There are three scoring modes. With a pure and a second sequence, only NORMAL groups
        // score. With a pure sequence only, SETs score as well. With no pure sequence, every group
        // scores, sequences included. Example: groups pure(3 cards), set, normal give
        // pureSequenceCount 1 and no second sequence, so the set and the normal group are summed.
        for (int i = 0; i < availableCards.Count; i++)
        {
            if (isPureSequenceExist && isSecondSequenceExist)
            {
                if (cardGroupData.cardGroupType[i] == CardsGroupType.NORMAL)
                {
                    cardGroupData.totalCardGroupPoint += CalculateCardValue(availableCards[i], isPureSequenceExist);
                }
            }
            else if (isPureSequenceExist)
            {
                if ((cardGroupData.cardGroupType[i] == CardsGroupType.NORMAL) || (cardGroupData.cardGroupType[i] == CardsGroupType.SET))
                {
                    cardGroupData.totalCardGroupPoint += CalculateCardValue(availableCards[i], isPureSequenceExist);
                }
            }
            else
            {
                cardGroupData.totalCardGroupPoint += CalculateCardValue(availableCards[i], isPureSequenceExist);
            }
        }

        // Clamps the total: for instance a sum of 95 is returned as 80.
        if (cardGroupData.totalCardGroupPoint > MAX_CARDS_POINT)
        {
            cardGroupData.totalCardGroupPoint = MAX_CARDS_POINT;
        }

        return cardGroupData;
    }

    /// <summary>
    /// A pure sequence has at least three cards, no jokers and a single suit, and after SortCard
    /// each card's number equals GetNextValidCardNumber of the card before it. The method works on
    /// a copy because SortCard reorders the list it is given.
    /// </summary>
    public static bool IsPureSequence(List<CardData> cardData)
    {
        if (cardData.Count() < 3)
        {
            return false;
        }

        List<CardData> availableCards = new List<CardData>(cardData);

        if (availableCards.Count >= 3)
        {
            if (IsOriginalJokerExistInList(availableCards))
            {
                return false;
            }

            // Sorting lets the loop check only neighbours. GetNextValidCardNumber maps ACE to TWO
            // and the top value to ACE, so an ace passes either before the lowest card or after
            // the highest, depending on where SortCard leaves it.
            availableCards = SortCard(availableCards, true);
            CardIcon iconValue = availableCards[0].cardIcon;

            for (int i = 1; i < availableCards.Count; i++)
            {
                if (availableCards[i].cardIcon == iconValue)
                {
                    CardNumber nextNumber = GetNextValidCardNumber(availableCards[i - 1].cardNumber);
                    if (availableCards[i].cardNumber != nextNumber)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// An impure sequence needs at least three cards and at least one joker. Jokers are removed,
    /// and the remaining cards must share a suit. The gaps between sorted neighbours are then
    /// summed, and the group passes when the total is no more than the number of jokers.
    /// </summary>
    public static bool IsImPureSequence(List<CardData> cardData)
    {
        List<CardData> availableCards = new List<CardData>(cardData);
        if (cardData.Count() < 3)
        {
            return false;
        }

        if (availableCards.Count >= 3)
        {
            int jokerCount = CountJokerCardInList(availableCards);

            if (jokerCount == 0)
            {
                return false;
            }

            // Groups of only jokers, or jokers plus one real card, pass immediately; in
            // CalculateCardPoints such groups therefore become impure sequences before IsSet is
            // tried.
            if (jokerCount >= availableCards.Count)
            {
                return true;
            }

            if (jokerCount == (availableCards.Count - 1))
            {
                return true;
            }

            // These are placeholders: the loop below takes the suit and number from the first
            // remaining card, and lastValue only marks that first pass.
            CardIcon iconValue = availableCards[0].cardIcon;
            int lastValue = -1;
            for (int i = 0; i < availableCards.Count; i++)
            {
                if (IsJokerCard(availableCards[i]))
                {
                    // Stepping i back after RemoveAt keeps the index on the element that slid into
                    // place, so adjacent jokers are not skipped.
                    availableCards.RemoveAt(i);
                    i--;
                }
            }

            availableCards = SortCard(availableCards, true);
            int totalDistance = 0;

            for (int i = 0; i < availableCards.Count; i++)
            {
                if (lastValue == -1)
                {
                    iconValue = availableCards[i].cardIcon;
                    lastValue = (int)availableCards[i].cardNumber;
                }
                else
                {
                    if (availableCards[i].cardIcon != iconValue)
                    {
                        return false;
                    }
                }

                // For each neighbouring pair, the shorter of the two wrap-around distances is
                // added. Example: cards 3 and 5 with one joker give distances 1 and 10, so 1 is
                // added, and 1 ≤ 1 makes the group valid. A repeated number yields 13, which
                // exceeds the joker count unless the group holds at least 13 jokers.
                if (i < (availableCards.Count -1))
                {
                    int distance1 = CountCardsDistance(availableCards[i].cardNumber, availableCards[i+1].cardNumber);
                    int distance2= CountCardsDistance(availableCards[i+1].cardNumber, availableCards[i].cardNumber);
                    if (distance1 < distance2)
                    {
                        totalDistance += distance1;
                    }
                    else
                    {
                        totalDistance += distance2;
                    }
                }

            }
            if ((totalDistance == 0) || (totalDistance <= jokerCount))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A set has at least three cards and is not made only of jokers. It passes when exactly one
    /// card is not a joker, or when all non-joker cards share one number and no two of them share a
    /// suit. Jokers are ignored by both helper checks.
    /// </summary>
    public static bool IsSet(List<CardData> cardData)
    {
        if (cardData.Count() < 3)
        {
            return false;
        }
        List<CardData> availableCards = new List<CardData>(cardData);

        int jokerCount = CountJokerCardInList(availableCards);

        bool isDuplicateIconExist = IsDuplicateIconExist(availableCards);
        bool isAllCardsNumberSame = IsAllCardsNumberSame(availableCards);

        if (jokerCount == availableCards.Count)
        {
            return false;
        }

        if (!isDuplicateIconExist && isAllCardsNumberSame)
        {
            return true;
        }

        // Checked before the suit and number tests, so one real card plus two jokers is a set
        // regardless of those tests.
        if (jokerCount == (availableCards.Count - 1))
        {
            return true;
        }

        if (isDuplicateIconExist)
        {
            return false;
        }

        if (!isAllCardsNumberSame)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Bubble-sorts the given list in place by the numeric CardNumber value, so the caller's list
    /// is changed. If the list holds an ace and IsAceWillBeAtLeft agrees, the aces are then moved
    /// to the front. The same list object is returned for ascending order, and a reversed new list
    /// for descending. The list must hold at least one card, because index 0 is read first.
    /// </summary>
    public static List<CardData> SortCard(List<CardData> listOfCards, bool isShortInAscendingOrder)
    {

        CardData firstCard = listOfCards[0];


        for (int i = 0; i < listOfCards.Count; i++)
        {
            for (int j = 0; j < listOfCards.Count - 1; j++)
            {
                CardNumber currentNumber = listOfCards[j].cardNumber;
                int nextNumber = (int)listOfCards[j + 1].cardNumber;
                if ((int)currentNumber > nextNumber)
                {
                    CardData cardData = listOfCards[j];
                    listOfCards[j] = listOfCards[j + 1];
                    listOfCards[j + 1] = cardData;
                }
            }
        }

        if (IsNumberExist(listOfCards, CardNumber.ACE))
        {
            if (IsAceWillBeAtLeft(listOfCards))
            {
                List<CardData> aceCardList = new List<CardData>();
                // Scanning starts at index 1, so a card already at index 0 stays in place; each
                // ace found is removed, and i is stepped back so the following card is not
                // skipped.
                for (int i = 1; i < listOfCards.Count; i++)
                {
                    if (listOfCards[i].cardNumber == CardNumber.ACE)
                    {
                        aceCardList.Add(listOfCards[i]);
                        listOfCards.RemoveAt(i);
                        i--;
                    }
                }
                aceCardList = new List<CardData>(SortCardIconWise(aceCardList));
                // Inserting from the last ace backwards at position 0 leaves the aces at the front
                // in ascending suit order.
                for (int i = aceCardList.Count() - 1; i >= 0; i--)
                {
                    listOfCards.Insert(0, aceCardList[i]);
                }
            }
        }

        if (!isShortInAscendingOrder)
        {
            List<CardData> listOfCardsInDescendingOrder = new List<CardData>();
            for (int i = listOfCards.Count - 1; i >= 0; i--)
            {
                listOfCardsInDescendingOrder.Add(listOfCards[i]);
            }
            return listOfCardsInDescendingOrder;
        }

        return listOfCards;
    }

    /// <summary>
    /// Bubble-sorts by the numeric cardIcon value in place and returns the same list; it is used
    /// only to order the aces that SortCard moves.
    /// </summary>
    private static List<CardData> SortCardIconWise(List<CardData> availableCards)
    {
        for (int i = 0; i < availableCards.Count(); i++)
        {
            for (int j = 0; j < (availableCards.Count() - 1); j++)

            {
                if ((int)availableCards[j].cardIcon > (int)availableCards[j + 1].cardIcon)
                {
                    CardData tempCardData = availableCards[j];
                    availableCards[j] = availableCards[j + 1];
                    availableCards[j + 1] = tempCardData;
                }
            }
        }

        return availableCards;
    }

    /// <summary>
    /// Decides which end the aces belong to by counting missing numbers among the six lowest,
    /// stepping up from TWO, and the six highest, stepping down from KING. This relies on those
    /// enum values being contiguous. Example: TWO, THREE, ACE misses 4 low numbers and 6 high ones,
    /// 4 &lt; 6, so the aces go left. A tie returns false and leaves the aces where the numeric
    /// sort put them.
    /// </summary>
    private static bool IsAceWillBeAtLeft(List<CardData> availableCards)
    {
        int leftCount = 0;
        int rightCount = 0;

        CardNumber cardNumber = CardNumber.TWO;
        for (int i = 0; i < 6; i++)
        {
            if (!IsNumberExist(availableCards, cardNumber))
            {
                leftCount++;

            }
            cardNumber++;
        }

        cardNumber = CardNumber.KING;

        for (int i = 0; i < 6; i++)
        {
            if (!IsNumberExist(availableCards, cardNumber))
            {
                rightCount++;
            }
            cardNumber--;
        }

        return leftCount < rightCount;
    }

    private  static bool IsNumberExist(List<CardData> listOfCards, CardNumber cardNumber)
    {
        for (int i = 0; i < listOfCards.Count; i++)
        {
            if (listOfCards[i].cardNumber == cardNumber)
            {
                return true;
            }
        }
        return false;
    }

    public static int CountJokerCardInList(List<CardData> availableCards)
    {
        int count = 0;
        for (int i = 0; i < availableCards.Count; i++)
        {
            if (IsJokerCard(availableCards[i]))
            {
                count++;
            }
        }
        return count;
    }

    public static bool IsOriginalJokerExistInList(List<CardData> availableCards)
    {
        for (int i = 0; i < availableCards.Count; i++)
        {
            if (availableCards[i].cardNumber == CardNumber.JOKER)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Compares every ordered pair of distinct positions, skipping jokers on both sides, and
    /// returns true on the first pair of real cards that share a suit.
    /// </summary>
    public static bool IsDuplicateIconExist(List<CardData> availableCards)
    {
        for (int i = 0; i < availableCards.Count; i++)
        {
            if (!IsJokerCard(availableCards[i]))
            {
                for (int j = 0; j < availableCards.Count; j++)
                {
                    if (i != j)
                    {
                        if (!IsJokerCard(availableCards[j]))
                        {
                            if (availableCards[i].cardIcon == availableCards[j].cardIcon)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Each non-joker card scores its numeric value plus two, capped at 10, and jokers score
    /// nothing. For example, a card of value 3 scores 5 and any value of 8 or more scores 10. The
    /// second parameter does not affect the result.
    /// </summary>
    public static int CalculateCardValue(List<CardData> availableCards, bool isSequenceAvailable = true)
    {
        int value = 0;
        for (int i = 0; i < availableCards.Count; i++)
        {
            CardNumber cardNumber = availableCards[i].cardNumber;

            if (!IsJokerCard(availableCards[i]))
            {
                int cardPoint = (int)cardNumber + 2;
                if (cardPoint > 10)
                {
                    cardPoint = 10;
                }
                value += cardPoint;
            }
        }
        return value;
    }

    public static bool IsAllCardsNumberSame(List<CardData> availableCards)
    {
        // JOKER serves as the marker for no number seen yet; because jokers are skipped, it can
        // never become the reference number. A list that is empty or holds only jokers returns
        // true.
        CardNumber cardNumber = CardNumber.JOKER;
        for (int i = 0; i < availableCards.Count; i++)
        {
            CardNumber cardValue = availableCards[i].cardNumber;
            if (!IsJokerCard(availableCards[i]))
            {


                if (cardNumber != CardNumber.JOKER)
                {
                    if (cardValue != cardNumber)
                    {
                        return false;
                    }
                }
                else
                {
                    cardNumber = cardValue;
                }
            }

        }
        return true;
    }

    /// <summary>
    /// Steps to the following number with wrap-around: ACE goes to TWO, and a value of 12 becomes
    /// 13, which exceeds 12 and returns ACE.
    /// </summary>
    public static CardNumber GetNextValidCardNumber(CardNumber cardNumber)
    {
        if (cardNumber == CardNumber.ACE)
        {
            return CardNumber.TWO;
        }
        int cardValue = (int)cardNumber;
        cardValue++;
        if (cardValue > 12)
        {
            return CardNumber.ACE;
        }
        return (CardNumber)cardValue;
    }

    public static bool IsJokerCard(CardData cardData)
    {
        return cardData.cardNumber == CardNumber.JOKER;
    }

    /// <summary>
    /// Counts the numbers strictly between the two cards when stepping upward from firstCard,
    /// wrapping from 12 back to 0. Example: 3 to 5 passes 4, so the result is 1, while 5 to 3
    /// passes ten values and returns 10. Equal cards return 13, the special cases below handle KING
    /// and JOKER, and IsImPureSequence calls with both orders and keeps the smaller.
    /// </summary>
    public static int CountCardsDistance(CardNumber firstCard, CardNumber secondCard)
    {
        if(firstCard == secondCard)
        {
            return 13;
        }

        // When either card is KING, another card of value v gives 10 - v in both directions, and
        // an ace gives 0, which marks the king and ace as adjacent.
        if ((firstCard == CardNumber.KING) || secondCard == CardNumber.KING)
        {
            CardNumber cardValue = firstCard == CardNumber.KING ? secondCard : firstCard;
            if (cardValue != CardNumber.ACE)
            {
                return 11 - (int)cardValue -1;
            }
            return 0;
        }

        // IsImPureSequence strips jokers before measuring, so it never reaches this branch.
        if ((firstCard == CardNumber.JOKER) || (secondCard == CardNumber.JOKER))
        {
            Debug.LogError("Unexpected Card Number found card number= Joker while calculating Card Distance.");
            return 1;
        }

        bool foundDistance = false;
        int iterationDistance = 0;
        int countDistance = 0;
        int valueA = (int)firstCard;
        int valueB = (int)secondCard;
        while (!foundDistance)
        {
            iterationDistance++;
            valueA++;
            if (valueA > 12)
            {
                valueA = 0;
            }
            if (valueA == valueB)
            {
                return countDistance;
            }

            countDistance++;

            if (valueA > 15)
            {
                Debug.LogError("Loop Going in Infinete Hence Forcefully Breaking loop in CardsManager.CountCardsDistance");
                return 15;
            }
        }
        return 10;
    }

}


/// <summary>
/// Serializable so that each entry's card list can be filled in the inspector as one group for
/// CardPointCalculator.
/// </summary>
[System.Serializable]
public class DummyClass
{
    public List<CardData> cardsList = new List<CardData>();
}
