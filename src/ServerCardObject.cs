using LitJson;
using UnityEngine;
using System;

[Serializable]
public class ServerCardObject {

    public long cardIndex;
    public int cardTypeValue;
    public int cardNumber;



    /// <summary>
    /// This copies only the three values, so the new object is independent of its source. A null
    /// source throws.
    /// </summary>
    public ServerCardObject(ServerCardObject mObj) {
        this.cardIndex = mObj.cardIndex;
        this.cardTypeValue = mObj.cardTypeValue;
        this.cardNumber = mObj.cardNumber;
    }

    public ServerCardObject(long mCardIndex, int mCardTypeValue, int mCardNumber) {

        cardIndex = mCardIndex;
        cardTypeValue = mCardTypeValue;
        cardNumber = mCardNumber;
    }

    public ServerCardObject(JsonData mCardData) {
        // Each field is parsed from its string form, so a key that is absent or not a number
        // throws and no object is built.
        cardIndex = long.Parse(mCardData["cardIndex"].ToString());
        cardTypeValue = int.Parse(mCardData["cardTypeValue"].ToString());
        cardNumber = int.Parse(mCardData["cardNumber"].ToString());
    }


}
