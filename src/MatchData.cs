/*
 * Serializable record of player count, players and current round number.
 */
using System.Collections.Generic;

[System.Serializable]
public class MatchData
{
    public int numberOfPlayers;
    public List<Player> players;
    public int currentRoundNo;
}
