/*
 * Browses table background sprites in a wrap-around carousel, with the previous and next sprites
 * shown on the sides. The chosen ambience index is saved to player prefs and marked with a check
 * mark. Start only restores and marks the saved index: it does not set currentBgIndex or assign
 * any sprites, so the images stay as they are until the first ChangeTable call, which steps from
 * index 0.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class is used to manage the Background selection screen by shwoing the images of the table backgrounds
/// and allowing the user to browse and select one of them.
/// </summary>
public class BackgroundSelection : MonoBehaviour
{
    public Image tableImage;
    public Sprite[] tableSprites;
    public GameObject[] checkMarks;
    public Image rightTableImage, leftTableImage;
    int currentBgIndex;

    // Start is called before the first frame update
    void Start()
    {
        OnSelectBG(PlayerPrefsData.GetInt(PrefsKey.SelectedAmbienceIndex));
    }

    void AssignTableSprite()
    {
        tableImage.sprite = tableSprites[currentBgIndex];
        ChangeSideTables();
    }

    public void ChangeTable(bool isShowNext)
    {
        SoundManager.instance.PlayClickSound();

        if (isShowNext)
        {
            // Browsing wraps at both ends. With 4 sprites, next from 3 goes to 0 and previous from
            // 0 goes to 3.
            currentBgIndex++;
            if (currentBgIndex >= tableSprites.Length)
                currentBgIndex = 0;
        }
        else
        {
            currentBgIndex--;
            if (currentBgIndex < 0)
                currentBgIndex = tableSprites.Length - 1;
        }
        AssignTableSprite();
    }

    void ChangeSideTables()
    {
        // The right neighbour is index + 1 and the left is index - 1, each wrapped. With 3 sprites
        // and index 0, the right shows 1 and the left shows 2.
        int sideIndex = currentBgIndex + 1;

        Debug.LogError("rightIndex = " + sideIndex);

        if (sideIndex >= tableSprites.Length) sideIndex = 0;
        if (sideIndex < 0) sideIndex = tableSprites.Length - 1;

        rightTableImage.sprite = tableSprites[sideIndex];

        sideIndex = currentBgIndex - 1;

        if (sideIndex >= tableSprites.Length) sideIndex = 0;
        if (sideIndex < 0) sideIndex = tableSprites.Length - 1;

        Debug.LogError("leftIndex = " + sideIndex);

        leftTableImage.sprite = tableSprites[sideIndex];
    }

    public void OnClickOnPlay()
    {
        SoundManager.instance.PlayClickSound();
        MainMenuController.instance.LoadInGameScene();
    }

    public void OnClickOnClose()
    {
        MainMenuController.instance.ToggleScreen(ScreenType.SETTINGS, true);
    }

    /// <summary>
    /// This parameterless overload only returns to settings and saves nothing.
    /// </summary>
    public void OnSelectBG()
    {
        OnClickOnClose();
    }

    public void OnSelectBG(int index)
    {
        for (int i = 0; i < checkMarks.Length; i++)
        {
            // At most one check mark is on, and none when the index is out of range. The index is
            // saved either way.
            checkMarks[i].SetActive(i == index);
        }
        PlayerPrefsData.SaveData(PrefsKey.SelectedAmbienceIndex, index);
    }
}
