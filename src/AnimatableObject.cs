/*
 * Plays a short DOTween show or hide animation on a UI object, chosen by animationDirection.
 * Animate routes to ShowComeAnimation or ShowOutAnimation. The slide directions offset the local
 * position by ANIMATION_DISTANCE, SCALE tweens between zero and the scale stored in Awake, FADE
 * tweens the alpha of an Image or Text on the same object, and HIDE only toggles the GameObject.
 * Each tween lasts 0.4 seconds, with OutBack easing coming in and InBack going out.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class AnimatableObject : MonoBehaviour
{
    [SerializeField]
    public AnimationDirection animationDirection;

    /// <summary>
    /// Offset in local units for the slide directions; for example, LEFT with x at 50 starts the
    /// come animation at -950 and slides back to 50.
    /// </summary>
    private const float ANIMATION_DISTANCE = 1000;

    /// <summary>
    /// Picks Text over Image as the target of FADE.
    /// </summary>
    public bool isText;

    // The rest scale, kept from Awake, because a SCALE hide leaves the object at zero scale.
    private Vector3 orignalScale;

    private void Awake()
    {
        orignalScale = transform.localScale;
    }

    public void Animate(bool isShowStartAnimation)
    {
        if (isShowStartAnimation)
            ShowComeAnimation();
        else
            ShowOutAnimation();
    }

    public void ShowComeAnimation()
    {
        if (animationDirection == AnimationDirection.HIDE)
        {
            gameObject.SetActive(true);
            return;
        }

        // The position at call time is taken as the rest position, so the object is snapped out by
        // the offset and then tweened back to where it stood.
        Vector3 localPosition = transform.localPosition;
        Vector3 orignalPos = localPosition;
        switch (animationDirection)
        {
            case AnimationDirection.LEFT:
                localPosition.x += -ANIMATION_DISTANCE;
                break;
            case AnimationDirection.RIGHT:
                localPosition.x += ANIMATION_DISTANCE;
                break;
            case AnimationDirection.TOP:
                localPosition.y += ANIMATION_DISTANCE;
                break;
            case AnimationDirection.BOTTOM:
                localPosition.y += -ANIMATION_DISTANCE;
                break;
            case AnimationDirection.SCALE:
                // For SCALE the localPosition variable carries the target scale, not a position;
                // the object starts from zero scale and grows back to the scale stored in Awake.
                localPosition = orignalScale;
                transform.localScale = Vector3.zero;
                break;
            case AnimationDirection.FADE:
                // Alpha is forced to 0 first so the fade-in starts from transparent, then the
                // method returns because no move or scale tween applies.
                if (isText)
                {
                    Color color = GetText().color;
                    color.a = 0;
                    GetText().color = color;
                    GetText().DOFade(1, 0.4f);
                }
                else
                {
                    Color color = GetImage().color;
                    color.a = 0;
                    GetImage().color = color;
                    GetImage().DOFade(1, 0.4f);
                }
                return;
        }

        if (animationDirection == AnimationDirection.SCALE)
        {
            transform.DOScale(localPosition, 0.4f).SetEase(Ease.OutBack);
        }
        else
        {
            transform.localPosition = localPosition;
            transform.DOLocalMove(orignalPos, 0.4f).SetEase(Ease.OutBack, 0.8f);

        }
    }

    public void ShowOutAnimation()
    {
        if (animationDirection == AnimationDirection.HIDE)
        {
            gameObject.SetActive(false);
            return;
        }

        // Slide directions target the current position plus the same offset the come animation
        // uses, so the object leaves toward the side it enters from.
        Vector3 localPosition = transform.localPosition;
        switch (animationDirection)
        {
            case AnimationDirection.LEFT:
                localPosition.x += -ANIMATION_DISTANCE;
                break;
            case AnimationDirection.RIGHT:
                localPosition.x += ANIMATION_DISTANCE;
                break;
            case AnimationDirection.TOP:
                localPosition.y += ANIMATION_DISTANCE;
                break;
            case AnimationDirection.BOTTOM:
                localPosition.y += -ANIMATION_DISTANCE;
                break;
            case AnimationDirection.SCALE:
                localPosition = Vector3.zero;
                break;
            case AnimationDirection.FADE:
                if (isText)
                {
                    // Fading out leaves the object active; only the alpha reaches 0.
                    GetText().DOFade(0, 0.4f);
                }
                else
                {
                    GetImage().DOFade(0, 0.4f);
                }
                return;

        }
        if (animationDirection == AnimationDirection.SCALE)
        {
            transform.DOScale(Vector3.zero, 0.4f).SetEase(Ease.InBack);
        }
        else
            transform.DOLocalMove(localPosition, 0.4f).SetEase(Ease.InBack, 0.8f);
    }

    /// <summary>
    /// Cached on first use by GetImage and GetText; while no such component exists, the lookup is
    /// repeated on each call.
    /// </summary>
    private Image image;
    private Text text;
    Image GetImage()
    {
        if (image == null)
        {
            image = GetComponent<Image>();
        }
        return image;
    }
    Text GetText()
    {
        if (text == null)
        {
            text = GetComponent<Text>();
        }

        return text;
    }

}
