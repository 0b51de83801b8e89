/*
 * Classifies groups of cards as pure sequences, impure sequences, sets or loose groups, and totals
 * a hand's points from that classification. It also offers two random picks, one for choosing
 * between two cards and one for discarding a card. CalculateCardPoints runs IsPureSequence,
 * IsImPureSequence and IsSet on each group in that order and records one type per group in a list
 * parallel to the input. From the sequence counts it then decides which groups are scored through
 * the CardsManager of the serialized GamePlayManager. The three checks work on copies of their
 * input, so sorting or removing jokers leaves the caller's lists in their original order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AIBrainScript : MonoBehaviour
{
    [SerializeField]
    private GamePlayManager _GamePlayManager;
    public List<string> allCardsGroupDummy = new List<string>();

    /// <summary>
    /// Joins the numbers with dashes, e.g. [3, 4, 5] gives "3-4-5"; an empty list gives an empty
    /// string.
    /// </summary>
    string GetSequence(List<int> listOfNum)
    {
        string s = "";

        for (int i = 0; i < listOfNum.Count; i++)
        {
            s += listOfNum[i];
            if (i < listOfNum.Count - 1)
            {
                s += "-";
            }
        }

        return s;
    }

    /// <summary>
    /// Picks uniformly among all cards because the integer Random.Range excludes its upper bound;
    /// the list needs at least one card.
    /// </summary>
    public static Card GetDiscardableCard(List<Card> availableCards)
    {

        int index = UnityEngine.Random.Range(0, availableCards.Count);
        return availableCards[index];
    }

    /// <summary>
    /// Returns either card with even odds, since Range(0, 2) yields only 0 or 1.
    /// </summary>
    public static Card ChooseRightCard(Card firstCard, Card secondCard, List<Card> availableCards)
    {
        int index = UnityEngine.Random.Range(0, 2);
        if (index == 0)
        {
            return firstCard;
        }
        else
        {
            return secondCard;
        }
    }

    public CardGroupData CalculateCardPoints(List<List<Card>> availableCards)
    {
        CardGroupData cardGroupData = new CardGroupData();
        cardGroupData.cardGroupType = new List<CardsGroupType>();
        cardGroupData.totalCardGroupPoint = 0;



        int pures = 0;
        int impures = 0;
        int sets = 0;

        // The order of checks decides the type when several could match: a group that
        // IsImPureSequence accepts, such as all jokers, is never tested as a set.
        for (int i = 0; i < availableCards.Count; i++)
        {
            if (IsPureSequence(availableCards[i]))
            {
                // A pure run of six or more cards counts as two pure sequences, so on its own it
                // meets the two-sequence rule below.
                if (availableCards[i].Count >= 6)
                {
                    pures += 2;
                }
                else
                {
                    pures++;
                }
                cardGroupData.cardGroupType.Add(CardsGroupType.PURE_SEQUENCE);
            }else if (IsImPureSequence(availableCards[i]))
            {
                impures++;
                cardGroupData.cardGroupType.Add(CardsGroupType.IMPURE_SEQUENCE);
            }
            else if (IsSet(availableCards[i]))
            {
                sets++;
                cardGroupData.cardGroupType.Add(CardsGroupType.SET);
            }
            else
            {
                cardGroupData.cardGroupType.Add(CardsGroupType.NORMAL);
            }



        }

        bool isPureExists = false;
        bool isSecondSequenceExists = false;

        // A second sequence only counts once a pure one exists; e.g. two impure sequences and no
        // pure one leave both flags false.
        if (pures >= 1)
        {
            isPureExists = true;

            if (pures + impures >= 2)
            {
                isSecondSequenceExists = true;

            }

        }

        // With a pure sequence and a second sequence, only loose groups are scored; with a pure
        // sequence alone, loose groups and sets are scored; with no pure sequence, every group is
        // scored. E.g. [pure of 3, set, loose] scores the set and the loose group, while [pure of
        // 6, set, loose] scores only the loose group.
        for (int i = 0; i < availableCards.Count; i++)
        {
            if (isPureExists && isSecondSequenceExists)
            {
                if (cardGroupData.cardGroupType[i] == CardsGroupType.NORMAL)
                {
                    cardGroupData.totalCardGroupPoint += _GamePlayManager.CardsManager.CalculateCardPoints(availableCards[i], isPureExists);
                }
            }
            else if (isPureExists)
            {
                // With only one sequence, sets are scored like normal groups.
                if (cardGroupData.cardGroupType[i] == CardsGroupType.NORMAL || cardGroupData.cardGroupType[i] == CardsGroupType.SET)
                {
                    cardGroupData.totalCardGroupPoint += _GamePlayManager.CardsManager.CalculateCardPoints(availableCards[i], isPureExists);
                }
            }
            else
            {
                cardGroupData.totalCardGroupPoint += _GamePlayManager.CardsManager.CalculateCardPoints(availableCards[i], isPureExists);
            }
        }


        if (cardGroupData.totalCardGroupPoint > GameConstants.MAX_CARDS_POINT)
        {
            cardGroupData.totalCardGroupPoint = GameConstants.MAX_CARDS_POINT;
        }

        return cardGroupData;
    }

    /// <summary>
    /// True only for three or more cards with no original joker, all of one icon, whose sorted
    /// numbers each follow the previous one as GetNextValidCardNumber defines it.
    /// </summary>
    public bool IsPureSequence(List<Card> cardData)
    {
        if (cardData.Count() < 3)
            return false;
        List<Card> cards = new List<Card>(cardData);

        if (cards.Count >= 3)
        {
            if (CardsManager.IsOriginalJokerExistInList(cards))
            {
                return false;
            }
            else
            {

                cards = CardsManager.SortCard(cards, true);

                CardIcon mIcon = cards[0].GetCardData().cardIcon;
                for (int i = 1; i < cards.Count; i++)
                {

                    if (cards[i].GetCardData().cardIcon == mIcon)
                    {
                        CardNumber validCard = CardsManager.GetNextValidCardNumber(cards[i - 1].GetCardData().cardNumber);
                        if (cards[i].GetCardData().cardNumber != validCard)
                            return false;

                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Needs three or more cards and at least one joker. Groups that are all jokers, or all jokers
    /// but one, pass at once. Otherwise the jokers are removed, the remaining cards must share one
    /// icon, and the gaps between them must add up to no more than the joker count.
    /// </summary>
    public bool IsImPureSequence(List<Card> cardData)
    {
        List<Card> cards = new List<Card>(cardData);


        if (cardData.Count() < 3)
            return false;

        if (cards.Count >= 3)
        {
            int mJokerCountInList = _GamePlayManager.CardsManager.CountJokerCardInList(cards);


            if (mJokerCountInList == 0)
            {
                return false;
            }

            if (mJokerCountInList >= cards.Count)
            {
                return true;
            }

            if (mJokerCountInList == cards.Count - 1)
            {
                return true;
            }

            CardIcon mIcon = cards[0].GetCardData().cardIcon;

            int firstCardValue = -1;

            // Stepping i back after RemoveAt keeps the card that shifted into slot i from being
            // skipped.
            for (int i = 0; i < cards.Count; i++)
            {
                if (_GamePlayManager.CardsManager.IsJokerCard(cards[i].GetCardData()))
                {
                    cards.RemoveAt(i);
                    i--;
                }
            }

            cards = CardsManager.SortCard(cards, true);

            // firstCardValue only marks whether the first remaining card has been seen; that
            // card's icon is the one the rest must match.
            int totalDistance = 0;
            for (int i = 0; i < cards.Count; i++)
            {
                if (firstCardValue == -1)
                {
                    mIcon = cards[i].GetCardData().cardIcon;
                    firstCardValue = (int)cards[i].GetCardData().cardNumber;
                }
                else
                {

                    if (cards[i].GetCardData().cardIcon != mIcon)
                    {
                        return false;
                    }
                }
                if (i < cards.Count - 1)
                {
                    // Each adjacent gap is the smaller of the distances counted in either
                    // direction, so the shorter way between two numbers is used.
                    int afterDistance = CardsManager.CountCardsDistance(cards[i].GetCardData().cardNumber, cards[i + 1].GetCardData().cardNumber);
                    int beforeDistance = CardsManager.CountCardsDistance(cards[i + 1].GetCardData().cardNumber, cards[i].GetCardData().cardNumber);
                    if (afterDistance < beforeDistance)
                    {
                        totalDistance += afterDistance;
                    }
                    else
                    {
                        totalDistance += beforeDistance;
                    }
                }
            }

            // E.g. with two jokers, a total gap of 0, 1 or 2 passes and 3 fails.
            if (totalDistance == 0 || totalDistance <= mJokerCountInList)
            {
                return true;
            }
        }

        return false;
    }



    /// <summary>
    /// Needs three or more cards. With no duplicate icon and all numbers equal the group is a set;
    /// otherwise a group of only jokers fails, one with exactly one non-joker passes, and any
    /// duplicate icon or differing number fails.
    /// </summary>
    public bool IsSet(List<Card> cardData)
    {
        if (cardData.Count() < 3)
            return false;
        List<Card> cards = new List<Card>(cardData);


        int jokerCount = _GamePlayManager.CardsManager.CountJokerCardInList(cards);

        bool isDuplicateIcon = _GamePlayManager.CardsManager.IsDuplicateIconExist(cards);

        bool isSameNumbers = _GamePlayManager.CardsManager.IsAllCardsNumberSame(cards);

        if (isDuplicateIcon == false && isSameNumbers == true)
        {
            return true;
        }
        else
        {
            if (jokerCount == cards.Count)
            {
                return false;
            }
            else if (jokerCount == cards.Count - 1)
            {
                return true;
            }
            else
            {
                if (isDuplicateIcon)
                {
                    return false;
                }
                else
                {
                    if (isSameNumbers == false)
                    {
                        return false;
                    }
                }
            }
        }


        return true;
    }
}
