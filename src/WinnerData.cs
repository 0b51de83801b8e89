using System.Collections.Generic;

/// <summary>
/// Result of a round for one player.
/// </summary>
public enum ResultStatus
{
    NONE,
    DECLARED,
    WINNER,
    SPLIT
}

[System.Serializable]
public class WinnersRecord
{
    public PlayerData playerData;
    public UnityEngine.Sprite[] cardSprites;

    public int cardPoints;
    public int TotalScore;
    public bool isWinner;
    public bool isWrongShow;
    public bool isOut;
    public bool isRejoininnig;
    public bool isSplit;
    public bool isFirstDrop;
    public bool isMiddleDrop;
    public List<List<CardData>> cardGroups;
    public UnityEngine.Transform firstCardPos;
    public UnityEngine.Transform lastCardPos;

    // below parameters are used in summary screen
    public string currentCardPoint;
    public string totalCardPoint;
    public string winningOrLosingAmount;
    public string splitAmount;
    public string splitMessage;
    public ResultStatus resultStatus = ResultStatus.NONE;
    /// <summary>
    /// Numeric key used to order players in the summary screen.
    /// </summary>
    public float pointsForSorting;
}
//holds the individual Round information.
[System.Serializable]
public class ScoreCard
{
    public string name;
    public int cardPoints;
    public string currentCardPoint;
    public string totalCardPoint;
    public int RoundNumber;
}
