/*
 * Fits the tutorial content to the screen. On start the container's x and y scale become the
 * screen's width-to-height ratio divided by 2.1666667, z stays at 1, and the view scrolls to the
 * top. Closing destroys the tutorial screen.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    public Transform container;
    public ScrollRect scrollRect;

    // Start is called before the first frame update
    void Start()
    {
        float scale = 2.1666667f;
        var size = (1 / scale);

        var value =  Vector3.one * (size * ((float)Screen.width / Screen.height));
        value.z = 1;
        container.transform.localScale = value;

        scrollRect.verticalNormalizedPosition = 1f;
    }

    public void OnClickOnClose()
    {
        SoundManager.instance.PlayClickSound();
        MainMenuController.instance.DestroyOldScreens(ScreenType.TUTORIAL);
    }
}
