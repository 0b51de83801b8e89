// Stand-in for the rummy card library's combo search, written for this project.
using System.Collections.Generic;
using System.Linq;
using rummy.Cards;
using Rank = rummy.Cards.Card1.CardRank;

namespace rummy.Utility
{
    public static class CardUtil
    {
        // Every combination of disjoint runs and sets in hand (cards in laidDown are not used), best value
        // first, keeping only the combos that share no card with a combo already kept.
        public static List<CardCombo> GetAllUniqueCombos(List<Card1> hand, List<Card1> laidDown)
        {
            var cards = hand.Where(c => !laidDown.Contains(c)).ToList();
            var all = new List<List<(bool run, List<Card1> cards)>>();
            Search(cards.Where(c => !IsJoker(c)).ToList(), cards.Where(IsJoker).ToList(), new List<(bool, List<Card1>)>(), all);
            var result = new List<CardCombo>();
            var used = new HashSet<Card1>();
            foreach (var combo in all.OrderByDescending(m => m.Sum(x => x.cards.Sum(Points))).ThenByDescending(m => m.Sum(x => x.cards.Count)))
            {
                if (combo.Any(m => m.cards.Any(used.Contains))) continue;
                var kept = new CardCombo();
                foreach (var (run, meld) in combo)
                {
                    used.UnionWith(meld);
                    if (run) kept.Runs.Add(new Run { runCards = meld });
                    else kept.Sets.Add(new Set { setCards = meld });
                }
                result.Add(kept);
            }
            return result;
        }

        static bool IsJoker(Card1 c) => c.issJoker || c.Rank == Rank.JOKER;

        static int Points(Card1 c) => IsJoker(c) ? 0 : c.Rank == Rank.ACE || c.Rank >= Rank.TEN ? 10 : (int)c.Rank + 1;

        // The first real card is either left out or melded with later cards; each combo is reached once.
        static void Search(List<Card1> real, List<Card1> jokers, List<(bool, List<Card1>)> chosen, List<List<(bool run, List<Card1> cards)>> all)
        {
            if (real.Count == 0)
            {
                if (chosen.Count > 0) all.Add(new List<(bool, List<Card1>)>(chosen));
                return;
            }
            var c = real[0];
            var rest = real.Skip(1).ToList();
            Search(rest, jokers, chosen, all);
            foreach (var meld in MeldsWith(c, rest, jokers))
            {
                chosen.Add(meld);
                Search(rest.Except(meld.cards).ToList(), jokers.Except(meld.cards).ToList(), chosen, all);
                chosen.RemoveAt(chosen.Count - 1);
            }
        }

        // The distinct runs and sets that contain c, drawn from rest, with jokers standing in for missing cards.
        static List<(bool run, List<Card1> cards)> MeldsWith(Card1 c, List<Card1> rest, List<Card1> jokers)
        {
            var melds = new List<(bool run, List<Card1> cards)>();
            void Add(bool run, List<Card1> cards)
            {
                if (!melds.Any(m => m.cards.Count == cards.Count && !m.cards.Except(cards).Any())) melds.Add((run, cards));
            }
            // Runs: positions 1..14 (ace is 1 or 14), windows of 3..13 around c, a joker only where no real card is left.
            void Fill(int p, int q, int hi, List<Card1> acc, int j)
            {
                if (q > hi) { Add(true, new List<Card1>(acc)); return; }
                var r = q == 14 ? Rank.ACE : (Rank)(q - 1);
                var card = q == p ? c : rest.FirstOrDefault(x => x.Suit == c.Suit && x.Rank == r);
                if (card != null) { acc.Add(card); Fill(p, q + 1, hi, acc, j); acc.RemoveAt(acc.Count - 1); }
                else if (j < jokers.Count) { acc.Add(jokers[j]); Fill(p, q + 1, hi, acc, j + 1); acc.RemoveAt(acc.Count - 1); }
            }
            foreach (var p in c.Rank == Rank.ACE ? new[] { 1, 14 } : new[] { (int)c.Rank + 1 })
                for (int lo = System.Math.Max(1, p - 12); lo <= p; lo++)
                    for (int hi = System.Math.Max(p, lo + 2); hi <= System.Math.Min(14, lo + 12); hi++)
                        Fill(p, lo, hi, new List<Card1>(), 0);
            // Sets: c with other suits of its rank (one card each) and jokers, 3 or 4 cards.
            var others = rest.Where(x => x.Rank == c.Rank && x.Suit != c.Suit).GroupBy(x => x.Suit).Select(g => g.First()).ToList();
            for (int mask = 0; mask < 1 << others.Count; mask++)
            {
                var set = new List<Card1> { c };
                set.AddRange(others.Where((x, i) => (mask >> i & 1) == 1));
                for (int k = System.Math.Max(0, 3 - set.Count); k <= System.Math.Min(4 - set.Count, jokers.Count); k++)
                    Add(false, set.Concat(jokers.Take(k)).ToList());
            }
            return melds;
        }
    }
}
