/*
 * Plain serializable data holders for one player's table state (cards, flags, points, score) and
 * for a hand's group types with their total points. Only the drop-point lookup has logic.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class AllPlayersCard
{
    public PlayerData playerData;
    public List<Card> cardObjectList; // All cards, whose object are created in the scene
    public Vector3 cardTargetPos;
    public bool isLost, isBlock, isDealer, isLeft, isOut, isMiddleDrop, isFirstDrop;

    public int points;
    public int Score;

    public Sprite cardSpriteForTossAnimation; // Card sprite used for animation

    public string profileUrl;

    public List<CardData> cardData;

    //for bot
    public bool isBotHavingWinningCard;

    public int GetDropPoints(RoomData roomData)
    {
        // If both drop flags are set, the first-drop flag wins. With neither flag set the result
        // is -1, which callers must tell apart from a real point value.
        if (isFirstDrop) return roomData.firstDropPoint;
        else if (isMiddleDrop) return roomData.middleDropPoint;
        return -1;
    }


}

[System.Serializable]
public class CardGroupData
{
    public List<CardsGroupType> cardGroupType;
    public int totalCardGroupPoint;

}
