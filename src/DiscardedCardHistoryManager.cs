/*
 * Records the cards each player discards during a match, for the deck history screen. Init must be
 * called before any update: it creates one empty list per player from the match data and clears
 * the last discarder. A discard appends a copy of the card to that player's list and to a flat
 * list of all discards, then remembers the player. Taking the discard pile card flags the last
 * entry of that remembered player.
 */
using System.Collections.Generic;
using UnityEngine;

public class DiscardedCardHistoryManager : MonoBehaviour
{
    [SerializeField]
    DiscardedCardHistoryData discardedCardHistoryData;

    public List<CardData> discardedCards;

    private void Awake()
    {
        discardedCards = new List<CardData>();
    }

    public void Init(MatchData matchData)
    {
        discardedCardHistoryData = new DiscardedCardHistoryData();
        discardedCardHistoryData.playerDiscardedCardHistory = new List<PlayerDiscardedCardHistory>();

        for (int i = 0; i < matchData.numberOfPlayers; i++)
        {
            PlayerDiscardedCardHistory playerDiscardedCardHistory = new PlayerDiscardedCardHistory();
            playerDiscardedCardHistory.userId = matchData.players[i].GetPlayerData().userId;
            playerDiscardedCardHistory.cards = new List<CardData>();
            discardedCardHistoryData.playerDiscardedCardHistory.Add(playerDiscardedCardHistory);
        }

        // -1 means nobody has discarded yet, so a pickup before the first discard changes nothing.
        discardedCardHistoryData.lastPlayerId = -1;
    }

    // This function is called to update the history for all the discarded cards
    public void UpdateDiscardedCardHistory(bool isTakeCard, CardType cardType, CardData card, int playerId)
    {
        if (isTakeCard == true)
        {
            // We need to set the previous player data last card as discarded
            // If discarded card is taken
            if (cardType == CardType.DiscardedCard && discardedCardHistoryData.lastPlayerId >= 0)
            {
                int index = GetPlayerIndex(discardedCardHistoryData.lastPlayerId);

                if (index >= 0)
                {
                    // This guards a player who has no recorded discards yet.
                    if (discardedCardHistoryData.playerDiscardedCardHistory[index].cards.Count > 0)
                    {
                        discardedCardHistoryData.playerDiscardedCardHistory[index].cards[discardedCardHistoryData.playerDiscardedCardHistory[index].cards.Count - 1].isDiscarded = true;
                    }
                }
                else
                {
                    Debug.LogError("1 Index out of range exception found.. last player id not found = " + discardedCardHistoryData.lastPlayerId);
                }
            }
        }
        else
        {
            // A new CardData holds the number, icon and sprite, so the history entry is a separate
            // object from the card passed in.
            CardData currentCard = new CardData();
            currentCard.cardNumber = card.cardNumber;
            currentCard.cardIcon = card.cardIcon;
            currentCard.cardsSprite = card.cardsSprite;

            int index = GetPlayerIndex(playerId);
            if (index >= 0)
            {
                discardedCardHistoryData.playerDiscardedCardHistory[index].cards.Add(currentCard);
                discardedCards.Add(currentCard);
            }
            else
            {
                Debug.LogError("2 Index out of range exception found.. last player id not found = " + discardedCardHistoryData.lastPlayerId);
            }

            // This is updated even when the player is not found, so a later pickup looks up this
            // id.
            discardedCardHistoryData.lastPlayerId = playerId;

        }
    }

    /// <summary>
    /// A linear search over the per-player lists, returning -1 when the id is unknown.
    /// </summary>
    private int GetPlayerIndex(int playerId)
    {
        for (int i = 0; i < discardedCardHistoryData.playerDiscardedCardHistory.Count; i++)
        {
            if (discardedCardHistoryData.playerDiscardedCardHistory[i].userId == playerId)
            {
                return i;
            }
        }
        Debug.LogError("1 Index out of range exception found.. last player id not found = " + discardedCardHistoryData.lastPlayerId);
        return -1;
    }

    public DiscardedCardHistoryData GetDiscardedCardHistoryData()
    {
        return discardedCardHistoryData;
    }
}

[System.Serializable]
public class DiscardedCardHistoryData
{
    public List<PlayerDiscardedCardHistory> playerDiscardedCardHistory;
    public int lastPlayerId;
}

[System.Serializable]
public class PlayerDiscardedCardHistory
{
    public int userId;
    public List<CardData> cards;
}
