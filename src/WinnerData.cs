using System.Collections.Generic;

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
