/*
 * Copies the referral text shown on screen to the system clipboard.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReferAndEarnUiManager : MonoBehaviour
{
    #region Public Section

    public Text referralText;

    #endregion

    #region Public Method

    public void OnClickOnCopy()
    {
        TextEditor textEditor = new TextEditor
        {
            text = referralText.text
        };

        // Copy works on the current selection, so everything is selected first.
        textEditor.SelectAll();
        textEditor.Copy();
    }

    #endregion
}
