/*
 * Pressing A starts a coroutine that initialises the card manager, sets the wild joker, gives each
 * card its sprite and joker marker, sorts the cards into groups, then lays the groups out left to
 * right. Sprites load once in Start into a static 52-entry array, which GetCardSprite indexes.
 * End-of-frame waits separate each stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class SortingTest : MonoBehaviour
{
    const float distanceBetweenCards = 2f;
    const float distanceBetweenCardGroups = 3f;
    [SerializeField] GamePlayManager _GamePlayManager; // the table it sorts with; nothing could assign it unserialized
    public List<Card> availableCards = new List<Card>();
    public CardData wildJoker;
    /// <summary>
    /// Highest group id returned by a sort; a sort returning zero or less keeps the value from an
    /// earlier run.
    /// </summary>
    int lastGroupId = 0;
    private static Sprite[] cardSprites;

    void Start()
    {
        // Only the first 52 loaded sprites are kept, so fewer than 52 in the folder throws here;
        // the array is static and shared by every instance.
        var sprites = Resources.LoadAll<Sprite>("Cards/RummyCards");
        cardSprites = new Sprite[52];
        for (int i = 0; i < 52; i++)
        {
            cardSprites[i] = sprites[i];
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            StartCoroutine(WaitAndSortCard());

        }
    }

    IEnumerator WaitAndSortCard()
    {
        _GamePlayManager.CardsManager.Init();
        yield return new WaitForEndOfFrame();
        _GamePlayManager.CardsManager.SetWildJokerCard(wildJoker);

        for (int i = 0; i < availableCards.Count; i++)
        {
            availableCards[i].GetComponent<SpriteRenderer>().sprite = GetCardSprite(availableCards[i].GetCardData());
            // Child 0 shows only for cards the manager treats as jokers, which relies on
            // SetWildJokerCard having run just before.
            availableCards[i].transform.GetChild(0).gameObject.SetActive(_GamePlayManager.CardsManager.IsJokerCard(availableCards[i].GetCardData()));
        }
        yield return new WaitForEndOfFrame();
        var groupId = CardSortingManager.instance.SortCards(availableCards);
        yield return new WaitForEndOfFrame();

        if (groupId > 0)
        {
            lastGroupId = groupId;
        }

        var groups = RearrangeCards();

        ChangeOrder(groups);
    }

    List<List<Card>> RearrangeCards()
    {
        List<List<Card>> cardGroups = new List<List<Card>>();

        // Gathers ids from 1 up to but not including lastGroupId, e.g. 4 gives groups 1, 2 and 3;
        // empty groups are dropped.
        for (int i = 1; i < lastGroupId; i++)
        {
            var cards = GetCardByGroupId(i);

            if (cards.Count > 0)
            {
                cardGroups.Add(cards);
            }
        }
        
        return cardGroups;
    }

    void ChangeOrder(List<List<Card>> cardGroups)
    {
        Vector3 position = Vector3.zero;
        // Sorting order keeps rising across groups, so each later card draws above the ones before
        // it.
        int sortingOrder = 1;
        
        for (int i = 0; i < cardGroups.Count; i++)
        {
            for (int j = 0; j < cardGroups[i].Count; j++)
            {
                cardGroups[i][j].transform.position = position;
                position.x += distanceBetweenCards;
                cardGroups[i][j].GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
                sortingOrder++;
            }
            // Extra gap after each group, e.g. two groups of two cards sit at x 0, 2, then 7, 9.
            position.x += distanceBetweenCardGroups;
        }
    }
    
    List<Card> GetCardByGroupId(int groupId)
    {
        List<Card> cards = new List<Card>();
        for (int i = 0; i < availableCards.Count; i++)
        {
            if (availableCards[i].GetGroupId() == groupId)
            {
                cards.Add(availableCards[i]);
            }
        }

        return cards;
    }

    public static Sprite GetCardSprite(CardData cardData)
    {
        // Jokers skip the table and use the manager's shared joker sprite.
        if (cardData.cardNumber == CardNumber.JOKER || cardData.cardIcon == CardIcon.JOKER)
        {
            return CardsManager._jokerCardSprite;
        }

        var cardNumberIndex = (int)cardData.cardNumber;
        // Rank is reversed inside a 13-slot suit block: spades 0–12, hearts 13–25, clubs 26–38,
        // diamonds 39–51, e.g. a heart of rank value 0 maps to 25.
        var cardIndex = 12 - cardNumberIndex;

        switch (cardData.cardIcon)
        {
            case CardIcon.HEART:
                cardIndex += 13;
                break;
            case CardIcon.CLUB:
                cardIndex += 26;
                break;
            case CardIcon.DIAMOND:
                cardIndex += 39;
                break;
            case CardIcon.SPADES:
                break;
            default:
                // After logging, an unknown suit falls back to the spades block.
                Debug.LogError("Card icon not found = " + cardData.cardIcon);
                break;
        }

        // An index of 52 or more logs the details and yields null instead of a sprite.
        if (cardIndex < cardSprites.Length)
        {
            return cardSprites[cardIndex];
        }
        else
        {
            Debug.LogError("Index out of range exception found cardSprite not found for icon = " + cardData.cardIcon + "  cardNumber = " + cardData.cardNumber + "  index = " + cardIndex + "  calculated cardIndex = " + cardNumberIndex);

            return null;
        }
    }

}
