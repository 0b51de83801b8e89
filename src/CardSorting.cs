/*
 * Builds a fixed fourteen-card test hand when the component starts and logs the runs and sets that
 * CardUtil.GetAllUniqueCombos finds in it. The first search sees the thirteen non-joker cards, and
 * each card of a reported run or set is matched by rank and suit and removed from HandCards. The
 * joker is then added to whatever is left, and a second search logs its combos without removing
 * anything. Nothing outside the debug log is changed.
 */
using System.Collections.Generic;
using UnityEngine;
using rummy;
using rummy.Cards;
using rummy.Utility;

public class CardSorting : MonoBehaviour {

    /// <summary>
    /// Must hold at least fourteen assigned Card1 components, since Start writes indexes 0 to 13;
    /// index 13 is the joker.
    /// </summary>
    public Card1[] userCards;
 
    /// <summary>
    /// Cards offered to the combo search; it shrinks during the first pass and gains the joker
    /// before the second.
    /// </summary>
    private List<Card1> HandCards;
    /// <summary>
    /// Always empty here; it is passed as the laid-down argument to both searches.
    /// </summary>
    private List<Card1> LaidDownCards;
    // Use this for initialization
    void Start()
    {
        HandCards = new List<Card1>();
        LaidDownCards = new List<Card1>();

        // The hand has a clubs 9-10-J and fives, sevens and eights in two suits each, so there is
        // material for both runs and sets.
        userCards[0].SetType(Card1.CardRank.NINE, Card1.CardSuit.CLUBS);
        userCards[1].SetType(Card1.CardRank.TEN, Card1.CardSuit.CLUBS);
        userCards[2].SetType(Card1.CardRank.JACK, Card1.CardSuit.CLUBS);
        userCards[3].SetType(Card1.CardRank.FIVE, Card1.CardSuit.CLUBS);
        userCards[4].SetType(Card1.CardRank.FIVE, Card1.CardSuit.DIAMONDS);
        userCards[5].SetType(Card1.CardRank.SEVEN, Card1.CardSuit.DIAMONDS);
        userCards[6].SetType(Card1.CardRank.EIGHT, Card1.CardSuit.DIAMONDS);
        userCards[7].SetType(Card1.CardRank.TWO, Card1.CardSuit.HEARTS);
        userCards[8].SetType(Card1.CardRank.EIGHT, Card1.CardSuit.HEARTS);
        userCards[9].SetType(Card1.CardRank.QUEEN, Card1.CardSuit.HEARTS);
        userCards[10].SetType(Card1.CardRank.ACE, Card1.CardSuit.HEARTS);
        userCards[11].SetType(Card1.CardRank.SEVEN, Card1.CardSuit.HEARTS);
        userCards[12].SetType(Card1.CardRank.SIX, Card1.CardSuit.SPADES);
        userCards[13].SetType(Card1.CardRank.JOKER, Card1.CardSuit.SPADES);
        userCards[13].issJoker = true;
        // Index 13 is held back so the first search runs without the joker.
        for (int i = 0; i < userCards.Length; i++)
        {
            if (i != 13)
            {
                 HandCards.Add(userCards[i]);
            }
           
        }
        List<CardCombo> combos = CardUtil.GetAllUniqueCombos(HandCards, LaidDownCards);
        for (int comboIndex = 0; comboIndex < combos.Count; comboIndex++)
        {
            for (int seqIndex = 0; seqIndex < combos[comboIndex].Runs.Count; seqIndex++)
            {
                // Each card is logged as Suit_Rank followed by ##, e.g.
                // CLUBS_NINE##CLUBS_TEN##CLUBS_JACK## for a three-card clubs run.
                string seq = "";
                for (int cardIndex = 0; cardIndex < combos[comboIndex].Runs[seqIndex].runCards.Count; cardIndex++)
                {
                    seq = seq + combos[comboIndex].Runs[seqIndex].runCards[cardIndex].Suit+"_"+
                        combos[comboIndex].Runs[seqIndex].runCards[cardIndex].Rank+"##";
                    // Drops the hand card that matches this combo card by rank and suit, so the
                    // second search is not offered it.
                    for (int j = 0; j < HandCards.Count; j++)
                    {
                        if(combos[comboIndex].Runs[seqIndex].runCards[cardIndex].Rank == HandCards[j].Rank
                            && combos[comboIndex].Runs[seqIndex].runCards[cardIndex].Suit == HandCards[j].Suit)
                        {
                            HandCards.Remove(HandCards[j]);
                        }
                    }
                }
                
                Debug.Log("Sequence = " + seq);
            }
            // Sets are handled like runs: each card is logged, then its match is taken out of
            // HandCards.
            for (int setIndex = 0; setIndex < combos[comboIndex].Sets.Count; setIndex++)
            {
                string set = "";
                for (int cardIndex = 0; cardIndex < combos[comboIndex].Sets[setIndex].setCards.Count; cardIndex++)
                {
                    set = set + combos[comboIndex].Sets[setIndex].setCards[cardIndex].Suit +"_"+
                        combos[comboIndex].Sets[setIndex].setCards[cardIndex].Rank + "##";
                    for (int j = 0; j < HandCards.Count; j++)
                    {
                        if (combos[comboIndex].Sets[setIndex].setCards[cardIndex].Rank == HandCards[j].Rank
                            && combos[comboIndex].Sets[setIndex].setCards[cardIndex].Suit == HandCards[j].Suit)
                        {
                            HandCards.Remove(HandCards[j]);
                        }
                    }
                }
                   
                Debug.Log("Set = " + set);
            }
        }
        // The joker joins the leftover cards only now, so the second search works on what the
        // first pass did not match.
        HandCards.Add(userCards[13]);
        // This pass only logs; HandCards is not reduced further.
        List<CardCombo> combos2 = CardUtil.GetAllUniqueCombos(HandCards, LaidDownCards);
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
                Debug.Log("sequence 2 = " + seq);
            }
            for (int setIndex = 0; setIndex < combos2[comboIndex].Sets.Count; setIndex++)
            {
                string set = "";
                for (int cardIndex = 0; cardIndex < combos2[comboIndex].Sets[setIndex].setCards.Count; cardIndex++)
                {
                    set = set + combos2[comboIndex].Sets[setIndex].setCards[cardIndex].Suit +"_"+
                        combos2[comboIndex].Sets[setIndex].setCards[cardIndex].Rank + "##";
                }
                Debug.Log("set 2 = " + set);
            }
        }
    }
}
