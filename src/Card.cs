/*
 * Drives one card's on-screen object. Init copies the given CardData into the card's own instance,
 * picks a back sprite if one is given, and decides whether the joker marker shows; the other
 * methods then change sprite, tint, draw order, position and scale. Tints and the joker test come
 * from the game-play manager passed to Init, so those methods need Init to have run first. Draw
 * order also sets depth, because every Move takes z from the negated sorting order. Selection
 * raises and tints a card, and each Move records a resting position shortly afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Card : MonoBehaviour
{
    private const float HIGHLIGHT_POS = 1f;
    /// <summary>
    /// Uniform scale of a card in play. Init applies it to every card except those tagged
    /// DiscardCard, and the reset and intro scale methods return to it.
    /// </summary>
    public const float CARD_SCALE = 2.1f;

    /// <summary>
    /// Set only by Init. ToggleJokerIcon, selection and the joker checks read its CardsManager and
    /// InGameManager, so Init must receive a manager before those calls.
    /// </summary>
    GamePlayManager _GamePlayManager;
    public SpriteRenderer jokerImage;
    [SerializeField]
    private CardData cardData;
    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// Resting position, written by WaitAndStoreCardPos and by a face-up ShowCardPicture.
    /// UnSelectCard compares the current height with it to tell whether the card is raised.
    /// </summary>
    Vector3 cardInitialPos;
    int cardInitialLayer;
    [SerializeField]
    private int groupId;
    [SerializeField]
    private bool isSelectedCard;
    [SerializeField]
    private bool isDiscardedCard;
    [SerializeField]
    private bool isCardSubmited;
    private int zPos;
    /// <summary>
    /// When set, ToggleJokerIcon forces the marker off whatever it is asked. UnlockJokerCards
    /// clears it.
    /// </summary>
    bool isHideJokerCardIcon;
    [SerializeField]
    private bool isMakeSpaceForDummyCard;
    Ease animationType = Ease.OutCirc;   //EaseOutQuint,EaseOutCirc,EaseInOutQuint, EaseLinear

    /// <summary>
    /// Order matters here: the manager is stored first because the joker branch reads it, and
    /// AssignCardSprite must run before a back sprite is set. Outside offline mode the server
    /// object is copied, so the given card must carry one; in offline mode it stays null.
    /// </summary>
    public void Init(CardData card, Sprite backSideSprite = null, bool isIgnoreJokerCard = false, GamePlayManager gamePlayManager = null) {

        _GamePlayManager = gamePlayManager;

        isHideJokerCardIcon = isIgnoreJokerCard;
        // Discard-pile cards keep their current scale; all other cards are set to CARD_SCALE.
        if(gameObject.tag == "DiscardCard") {
            isDiscardedCard = true;

        } else {
            transform.localScale = Vector3.one * CARD_SCALE;
        }
        AssignCardSprite();
        cardData = new CardData();
        cardData.cardId = card.cardId;
        cardData.cardIndex = card.cardIndex;
        cardData.cardIcon = card.cardIcon;
        cardData.cardNumber = card.cardNumber;
        cardData.cardsSprite = card.cardsSprite;
        if(GlobalGameManager.instance.GetGameMode() != GameMode.OFFLINE) {
            cardData.serverCardObject = new ServerCardObject(card.serverCardObject);
        }

        if(backSideSprite != null) {
            spriteRenderer.sprite = backSideSprite;
        }

        // Needs a child object named JokerIcon that carries a SpriteRenderer.
        jokerImage = transform.Find("JokerIcon").gameObject.GetComponent<SpriteRenderer>();
        if(jokerImage != null) {

            // The real joker card only hides the marker and gets no tint change. Otherwise the
            // hide flag wins over the manager's joker test. For example, a card the manager counts
            // as joker but with the hide flag set gets the marker off and the normal tint.
            if(cardData.cardIcon == CardIcon.JOKER && cardData.cardNumber == CardNumber.JOKER) {
                jokerImage.gameObject.SetActive(false);

            } else if(isHideJokerCardIcon) {
                ToggleJokerIcon(false);

            } else if(cardData != null && _GamePlayManager.CardsManager.IsJokerCard(cardData)) {
                ToggleJokerIcon(true);

            } else {
                ToggleJokerIcon(false);

            }
        }
    }

    void AssignCardSprite() {

        if(gameObject == null) {

            return;
        }
        if(GetComponent<SpriteRenderer>() != null) {
            spriteRenderer = GetComponent<SpriteRenderer>();

        } else {
            Debug.LogError("Null reference exception found card doesn't have SpriteRenderer Component.");
        }

    }

    /// <summary>
    /// Shows or hides the marker and tints the whole card to match: the joker color when shown, the
    /// normal color otherwise. The real joker card still gets the tint chosen by isShow, but its
    /// marker is switched off again at the end.
    /// </summary>
    public void ToggleJokerIcon(bool isShow) {

        if(isHideJokerCardIcon) {
            isShow = false;
        }
        if(spriteRenderer == null) {
            AssignCardSprite();
        }
        if(jokerImage == null) {
            jokerImage = transform.Find("JokerIcon").gameObject.GetComponent<SpriteRenderer>();
        }

        if(jokerImage != null) {
            jokerImage.gameObject.SetActive(isShow);
            if(isShow) {
                spriteRenderer.color = _GamePlayManager.CardsManager.jokerCardColor;
            } else {
                spriteRenderer.color = _GamePlayManager.CardsManager.normalCardColor;
            }

            if(cardData.cardIcon == CardIcon.JOKER && cardData.cardNumber == CardNumber.JOKER) {
                jokerImage.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Turns the card face down with the shared back sprite from CardsManager, after clearing the
    /// marker and resetting to the normal tint.
    /// </summary>
    public void HideCardPicture() {
        ToggleJokerIcon(false);
        spriteRenderer.sprite = CardsManager.currentCardBackSideSprite;
    }
    /// <summary>
    /// With a face sprite present, the joker test always runs after the face is drawn.
    /// isInitialiseJokerCard adds an earlier run of the test that also covers a missing sprite.
    /// </summary>
    public void ShowCardPicture(bool isInitialiseJokerCard = false) {
        if(isInitialiseJokerCard) {
            if(cardData != null && _GamePlayManager.CardsManager.IsJokerCard(cardData)) {
                ToggleJokerIcon(true);

            } else {
                ToggleJokerIcon(false);

            }
        }
        if(spriteRenderer == null) {
            AssignCardSprite();
        }
        if(cardData.cardsSprite != null) {
            spriteRenderer.sprite = cardData.cardsSprite;

            // Turning face-up also resets the resting position to wherever the card is now.
            cardInitialPos = transform.position;
            if(cardData != null && _GamePlayManager.CardsManager.IsJokerCard(cardData)) {
                ToggleJokerIcon(true);

            } else {
                ToggleJokerIcon(false);

            }
        } else {
            Debug.LogError("Null reference exception found cardData.cardSprite is nul in card.showcardpicture");
        }
    }
    /// <summary>
    /// Draws the given sprite without touching cardData, the joker marker or the tint.
    /// </summary>
    public void ShowCardPicture(Sprite spriteToShow) {
        if(spriteRenderer == null) {
            AssignCardSprite();
        }
        if(spriteToShow != null) {
            spriteRenderer.sprite = spriteToShow;
        } else {
            Debug.LogError("Null Reference Exception SprieToShow is null in cards.ShowCardPicture .. ");
        }
    }
    public CardData GetCardData() {
        return cardData;
    }

    /// <summary>
    /// Set layer to cards to adjust z positions.
    /// </summary>
    /// <param name="orderNumber"></param>
    public void SetLayer(int orderNumber) {

        if(spriteRenderer == null) {
            AssignCardSprite();
        }

        if(spriteRenderer != null) {
            // Sorting order also drives depth: GetZPos negates it, so a card with order 5 gets z =
            // -5 on its next Move.
            spriteRenderer.sortingOrder = orderNumber;

            //this is for joker icon  
            if(jokerImage != null) {
                jokerImage.sortingOrder = orderNumber + 1;// set joker icon 1 layer above from card
            }

        }
    }

    /// <summary>
    /// Returns 0 when no SpriteRenderer is found, which GetZPos turns into z = 0.
    /// </summary>
    public int GetLayer() {

        if(spriteRenderer == null) {
            AssignCardSprite();
        }

        if(spriteRenderer != null) {
            return spriteRenderer.sortingOrder;
        } else {
            Debug.LogError("Null Reference exception found card sprite is null.");
        }
        return 0;

    }

    /// <summary>
    /// Highlight cards by bringing up cards.
    /// </summary>
    public void HighLightCard() {
        // Raises the card by one world unit per call, so two calls raise it by two.
        Vector3 cardPos = transform.position;
        cardPos.y++;
        transform.position = cardPos;
    }

    /// <summary>
    /// Stores a non-null sprite as the face in the card's own data and redraws the card face-up. A
    /// null sprite is ignored.
    /// </summary>
    public void ChangeCardSprite(Sprite sprite) {
        if(spriteRenderer == null) {
            AssignCardSprite();

        }
        if(sprite != null) {
            cardData.cardsSprite = sprite;
            ShowCardPicture();
        }
    }

    public int GetSortingOrder() {

        if(spriteRenderer == null) {
            AssignCardSprite();

        }
        return spriteRenderer.sortingOrder;
    }

    /// <summary>
    /// The card first snaps 180 degrees back, then turns by rotationValue over movingSpeed seconds.
    /// The face replaces the back a quarter of the way through, after 0.075 s at the default 0.3 s.
    /// </summary>
    public void ShowInititalCardTurnAnimation(Vector3 rotationValue, float movingSpeed = 0.3f) {
        StartCoroutine(WaitAndShowInitialCardTurnAnimation(rotationValue, movingSpeed));
    }

    IEnumerator WaitAndShowInitialCardTurnAnimation(Vector3 rotationValue, float movingSpeed) {

        transform.Rotate(0, -180, 0);
        transform.DORotate(rotationValue, movingSpeed, RotateMode.LocalAxisAdd).SetEase(Ease.Flash);

        yield return new WaitForSeconds(movingSpeed * 0.25f);
        ShowCardPicture();
    }

    /// <summary>
    /// Clears the hide flag and redraws the face so the joker test can now show the marker.
    /// </summary>
    public void UnlockJokerCards() {
        isHideJokerCardIcon = false;
        ShowCardPicture(true);
    }

    /// <summary>
    /// Depth always comes from the sorting order, whatever z the caller passes. Animated moves use
    /// DOTween with OutCirc easing. The resting position is sampled 0.4 s later (0.3 + 0.1), and
    /// this delay does not change with movingSpeed.
    /// </summary>
    public void Move(Vector3 pos, float movingSpeed = 0.3f, bool isAnimate = true) {
        pos.z = GetZPos();
        // The position is stored even when no move happens, so cardInitialPos tracks the latest
        // target either way, unless the card is selected.
        if(transform.position != pos) {
            if(isAnimate) {
                transform.DOMove(pos, movingSpeed, false).SetEase(animationType);
            } else {
                transform.position = pos;
            }

        }
        StoreCardPos(0.3f);
    }

    public void ResetScaleSmooth() {
        transform.DOScale(CARD_SCALE, 0.3f).SetEase(Ease.OutExpo);
    }
    public void ResetScale() {
        transform.localScale = Vector3.one * CARD_SCALE;
    }
    /// <summary>
    /// OutBack overshoots the target scale slightly before it settles.
    /// </summary>
    public void Scale(float scale, float animationSpeed = 0.3f) {
        transform.DOScale(scale, animationSpeed).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Snaps to the given scale, then tweens back to CARD_SCALE over animationSpeed seconds.
    /// </summary>
    public void InitialScaleForAnimation(float scale, float animationSpeed = 0.3f) {
        transform.localScale = Vector3.one * scale;
        transform.DOScale(Vector3.one * Card.CARD_SCALE, animationSpeed);
    }

    IEnumerator mInitAnimScale(float scale, float animationSpeed = 0.3f) {
        Scale(scale, animationSpeed);

        yield return new WaitForSeconds(animationSpeed);
        ResetScale();
    }

    /// <summary>
    /// Selecting moves the card to the manager's selected-card height plus SELECTED_CARD_UPWARD_POS
    /// and applies the select tint. Deselecting returns it to that base height with the normal
    /// tint. Move then replaces z with the layer depth.
    /// </summary>
    public void ToggleCardSelection() {

        if(isDiscardedCard) {
            Debug.Log("Cannot select this card its discarded card");
            return;
        }
        isSelectedCard = !isSelectedCard;
        Vector3 pos = transform.position;
        if(isSelectedCard) {

            spriteRenderer.color = _GamePlayManager.CardsManager.cardSelectColor;
            pos.y = _GamePlayManager.InGameManager.GetSelectedCardPosY() + GameConstants.SELECTED_CARD_UPWARD_POS;

        } else {
            spriteRenderer.color = _GamePlayManager.CardsManager.normalCardColor;
            pos.z = zPos;
            pos.y = _GamePlayManager.InGameManager.GetSelectedCardPosY();
        }
        Move(pos);
    }

    /// <summary>
    /// When animated, the card drops to the player's card-row height only if it sits above its
    /// resting height. When not animated, it moves instantly only if isResetPos is set, with z also
    /// taken from the layer. Otherwise only the flag and the tint change.
    /// </summary>
    public void UnSelectCard(bool isAnimate = true, bool isResetPos=false) {
        if(isDiscardedCard) {
            Debug.Log("Cannot unselect this card its discarded card");
            return;
        }
        isSelectedCard = false;
        spriteRenderer.color = _GamePlayManager.CardsManager.normalCardColor;
        if(isAnimate) {
            if(transform.position.y > cardInitialPos.y) {
                Vector3 pos = transform.position;
                pos.y = _GamePlayManager.InGameManager.GetMyPlayerObject().GetCardPos().y;
                Move(pos);

            }


        } else {
            if(isResetPos) {
                Vector3 pos = transform.position;
                pos.y = _GamePlayManager.InGameManager.GetMyPlayerObject().GetCardPos().y;
                pos.z = GetZPos();
                transform.position = pos;
            }
        }
    }

    public bool IsSelected() {
        return isSelectedCard;
    }

    public void SetGroupId(int id) {
        groupId = id;
    }
    public int GetGroupId() {
        return groupId;
    }
    public bool ISSubmited() {
        return isCardSubmited;
    }
    public void ToggleCardSubmission(bool isSubmitted) {
        isCardSubmited = isSubmitted;
    }

    /// <summary>
    /// Invoke looks the method up by name, so WaitAndStoreCardPos must keep that name. Each call
    /// schedules one more store.
    /// </summary>
    void StoreCardPos(float delay) {
        Invoke("WaitAndStoreCardPos", delay + 0.1f);
    }
    public void WaitAndStoreCardPos() {
        // A selected card sits raised, so its place is not kept as the rest position.
        if(!isSelectedCard) {
            cardInitialPos = transform.position;
        }
    }

    public Vector3 GetCardInitialPos() {
        return cardInitialPos;
    }
    /// <summary>
    /// A higher sorting order gives a smaller z; for example, order 3 gives z = -3.
    /// </summary>
    public float GetZPos() {
        return GetLayer() * -1;
    }
    public float GetXPos() {
        return transform.position.x;
    }

    public void ToggleCardSpace(bool isMakeSpace) {
        isMakeSpaceForDummyCard = isMakeSpace;
    }

    public bool IsMakeForSpaceForDummyCard() {
        return isMakeSpaceForDummyCard;
    }

    public int GetCardInitialLayer() {
        return cardInitialLayer;
    }

    public void SetCardInitialLayer(int layer) {
        Debug.LogError("Setting Initial Layer = " + layer + "   " + cardData.cardId, gameObject);
        cardInitialLayer = layer;
    }

    /// <summary>
    /// Turns off the renderer and the 2D collider together without deactivating the object, so its
    /// invokes and coroutines keep running. The this == null test uses Unity's overloaded equality,
    /// which is true once the object is destroyed, so a call on a destroyed card returns quietly.
    /// </summary>
    public void EnableCard(bool enable) {

        if(this == null) {
            return;
        }
        if(gameObject == null) {
            return;
        }
        if(GetComponent<SpriteRenderer>() != null) {
            GetComponent<SpriteRenderer>().enabled = enable;

        } else {
            Debug.LogError("Null reference exception found card doesn't have SpriteRenderer Component.");
        }
        if(GetComponent<BoxCollider2D>() != null) {
            GetComponent<BoxCollider2D>().enabled = enable;

        } else {
            Debug.LogError("Null reference exception found card doesn't have BoxCollider2D Component.");
        }
    }
}
