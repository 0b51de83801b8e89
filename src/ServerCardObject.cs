/*
 * Holds a card in the numeric form it takes in JSON: an index, a type value and a number. It can
 * be copied, built from the three values, or parsed from JSON. Each JSON field is read as text and
 * then parsed, so a non-numeric value throws.
 */
using LitJson;
using UnityEngine;
using System;

[Serializable]
public class ServerCardObject {

    public long cardIndex;
    public int cardTypeValue;
    public int cardNumber;



    public ServerCardObject(ServerCardObject cloneObject) {
        this.cardIndex = cloneObject.cardIndex;
        this.cardTypeValue = cloneObject.cardTypeValue;
        this.cardNumber = cloneObject.cardNumber;
    }

    public ServerCardObject(long mCardIndex, int mCardTypeValue, int mCardNumber) {

        cardIndex = mCardIndex;
        cardTypeValue = mCardTypeValue;
        cardNumber = mCardNumber;
    }

    public ServerCardObject(JsonData cardJson) {
        cardIndex = long.Parse(cardJson["cardIndex"].ToString());
        cardTypeValue = int.Parse(cardJson["cardTypeValue"].ToString());
        cardNumber = int.Parse(cardJson["cardNumber"].ToString());
    }


}
