/*
 * Holds one card's identity, suit, rank, face sprite and server form. Besides an empty constructor
 * and a field-by-field copy, it can be built from JSON, where CardsManager turns the numeric type
 * and number into enums and a sprite.
 */
using LitJson;
using UnityEngine;

[System.Serializable]
public class CardData
{
    public int cardId;
    public long cardIndex;
    public CardIcon cardIcon;
    public CardNumber cardNumber;
    public Sprite cardsSprite;
    public ServerCardObject serverCardObject;
    public bool isDiscarded;

    public CardData() {
    }

    /// <summary>
    /// The copy shares the same ServerCardObject instance, whereas Card.Init makes its own copy.
    /// </summary>
    public CardData(CardData cloneObject) {
        this.cardId = cloneObject.cardId;
        this.cardIndex = cloneObject.cardIndex;
        this.cardIcon = cloneObject.cardIcon;
        this.cardNumber = cloneObject.cardNumber;
        this.cardsSprite = cloneObject.cardsSprite;
        this.isDiscarded = cloneObject.isDiscarded;
        this.serverCardObject = cloneObject.serverCardObject;
    }

    public CardData(JsonData cardJson)
    {
        if (cardJson.Equals(false))
            return;

        long cardIndexVal = long.Parse(cardJson["cardIndex"].ToString());
        int cardTypeVal = int.Parse(cardJson["cardTypeValue"].ToString());
        int cardVal = int.Parse(cardJson["cardNumber"].ToString());

        serverCardObject = new ServerCardObject(cardIndexVal, cardTypeVal, cardVal);

        cardIndex = cardIndexVal;
        cardIcon = CardsManager.GetCardIcon(cardTypeVal);
        cardNumber = CardsManager.GetCardNumber(cardVal);
        // GetCardSprite receives this object, so cardIcon and cardNumber must be set before this
        // call.
        cardsSprite = CardsManager.GetCardSprite(this);
    }
}
