// Stand-in for the rummy card library (cards, runs, sets and combos), written for this project.
using System.Collections.Generic;
using UnityEngine;

namespace rummy.Cards
{
    public class Card1 : MonoBehaviour
    {
        public enum CardRank { ACE, TWO, THREE, FOUR, FIVE, SIX, SEVEN, EIGHT, NINE, TEN, JACK, QUEEN, KING, JOKER }
        public enum CardSuit { CLUBS, DIAMONDS, HEARTS, SPADES }

        public bool issJoker;
        public CardRank Rank { get; private set; }
        public CardSuit Suit { get; private set; }

        public void SetType(CardRank rank, CardSuit suit) { Rank = rank; Suit = suit; }
    }

    public class Run { public List<Card1> runCards = new List<Card1>(); }

    public class Set { public List<Card1> setCards = new List<Card1>(); }

    public class CardCombo
    {
        public List<Run> Runs { get; } = new List<Run>();
        public List<Set> Sets { get; } = new List<Set>();
    }
}
