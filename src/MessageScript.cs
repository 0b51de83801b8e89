using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// One pop-up with two layouts: a single OK button, or Yes and No. The last Show call picks the
/// layout and the callbacks.
/// </summary>
public class MessageScript : MonoBehaviour
{
    /// <summary>
    /// Set only while this object is enabled, and null after it is disabled.
    /// </summary>
    public static MessageScript instance;
    
    public Text descText;
    public Text yesButtonText;
    public Text noButtonText;
    public Text okButtonText;

    public GameObject singleButtonPopUp;
    public GameObject dualbuttonPopUp;

    private Action okButtonCallBackMethod;
    private Action yesButtonCallbackMethod;
    private Action noButtonCallBackMethod;

    private void OnEnable()
    {
        instance = this;
    }

    private void OnDisable()
    {
        instance = null;
    }

    /// <summary>
    /// ShowSingleButtonPopUp method which enable the single ok button and disable the two buttons
    /// </summary>
    /// <param name="message"></param>
    /// <param name="callBackMethod"></param>
    /// <param name="okButtonMessageText"></param>
    public void ShowSingleButtonPopUp(string message, Action callBackMethod, string okButtonMessageText)
    {
        singleButtonPopUp.SetActive(true);
        dualbuttonPopUp.SetActive(false);
        descText.text = message;
        okButtonText.text = okButtonMessageText;
        // Yes and No callbacks from an earlier two-button pop-up are not cleared here.
        okButtonCallBackMethod = callBackMethod;
    }

    /// <summary>
    /// ShowDualButtonPopUp which enable the two button and disable the single button.
    /// </summary>
    /// <param name="message"></param>
    /// <param name="clickYes"></param>
    /// <param name="clickNo"></param>
    /// <param name="yesText"></param>
    /// <param name="noText"></param>
    public void ShowDualButtonPopUp(string message, Action clickYes, Action clickNo, string yesText, string noText) 
    {
        singleButtonPopUp.SetActive(false);
        dualbuttonPopUp.SetActive(true);
        descText.text = message;
        yesButtonCallbackMethod = clickYes;
        noButtonCallBackMethod = clickNo;

        // An empty text keeps the label the button already shows. Neither argument may be null,
        // since Length is read.
        if (yesText.Length > 0)
        {
            yesButtonText.text = yesText;
        }
        if (noText.Length > 0)
        {
            noButtonText.text = noText;
        }
    }

    /// <summary>
    /// Method For Close button clicked event
    /// </summary>
    public void OnClickOnClosePopUp()
    {
        SoundManager.instance.PlayClickSound();

        DestroyScreen();

        // Close runs the No callback if one is set, otherwise the OK callback.
        if (noButtonCallBackMethod != null)
        {
            noButtonCallBackMethod();
            // Each callback is cleared after it runs, so a second click cannot fire it again.
            noButtonCallBackMethod = null;
        }
        else if (okButtonCallBackMethod != null)
        {
            okButtonCallBackMethod();
            okButtonCallBackMethod = null;
        }
    }

    /// <summary>
    /// Method For Ok button clicked event
    /// </summary>
    public void OnClickOnOk()
    {
        SoundManager.instance.PlayClickSound();

        DestroyScreen();

        if (okButtonCallBackMethod != null)
        {
            okButtonCallBackMethod();
            okButtonCallBackMethod = null;
        }
    }

    /// <summary>
    /// Method For Yes button clicked event
    /// </summary>
    public void OnClickOnYes()
    {
        SoundManager.instance.PlayClickSound();

        DestroyScreen();
        if (yesButtonCallbackMethod != null)
        {
            yesButtonCallbackMethod();
            yesButtonCallbackMethod = null;
        }
    }

    /// <summary>
    /// Method For No button clicked event
    /// </summary>
    public void OnClickOnNo()
    {
        SoundManager.instance.PlayClickSound();

        DestroyScreen();

        if (noButtonCallBackMethod != null)
        {
            noButtonCallBackMethod();
            noButtonCallBackMethod = null;
        }
    }

    /// <summary>
    /// DestroyScreen method which destroy the current screen.
    /// </summary>
    private void DestroyScreen()
    {
        // This object must also carry a ScreenScript. Removal goes through the owning manager,
        // either the main menu or the table UI. A Registration screen falls through, and nothing
        // is removed.
        if (GetComponent<ScreenScript>().uiScreen == UIHandllerScreen.MainMenu)
        {
            if (MainMenuController.instance != null)
            {
                MainMenuController.instance.DestroyOldScreens(ScreenType.MESSAGE, true, false);
            }
            else
            {
                Debug.LogError("Null reference exception found mainmenu controller instance is null.. ");
            }
        }
        else if (GetComponent<ScreenScript>().uiScreen == UIHandllerScreen.InGame)
        {
            GamePlayManager gamePlayManager = GetComponent<ScreenScript>().GetGamePlayManager();

            if (gamePlayManager.InGameUiManager != null)
            {
                gamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.MessageScreen, false);
            }
            else
            {
                Debug.LogError("Null reference exception found InGameUiManager instance is null.. ");                
            }
        }
    }
}
