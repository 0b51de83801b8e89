/*
 * A serializable pair of a user id and that user's card list.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

[System.Serializable]
public class UsersCards
{
    public int userId;
    public List<CardData> cardData;
}
