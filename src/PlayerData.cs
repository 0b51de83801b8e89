/*
 * Holds a player's id, socket id, name, chip count and profile image, with a copying constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerData {
    public int userId;
    public string socketId;
    public string userName;
    public int availableChips;
    public Texture2D profileTexture;

    /// <summary>
    /// The texture is assigned by reference, so the copy shares the same Texture2D.
    /// </summary>
    public PlayerData(PlayerData cloneObject)
    {
        userId = cloneObject.userId;
        socketId = cloneObject.socketId;
        userName = cloneObject.userName;
        availableChips = cloneObject.availableChips;
        if (cloneObject.profileTexture != null)
        {
            profileTexture = cloneObject.profileTexture;
        }
    }

    public PlayerData()
    {
    }
}
