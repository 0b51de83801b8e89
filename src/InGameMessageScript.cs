/*
 * Drives an in-game popup that shows either one OK button or a Yes/No pair, and fills in the
 * heading, the message and the button labels. Each show method stores the callbacks for its own
 * buttons and nulls the others, so only buttons of the visible layout can fire. Each click handler
 * plays the click sound and asks the gameplay UI manager to destroy the message screen. It then
 * copies the stored callback, clears the field and invokes the copy. Start must run before any
 * click, since DestroyScreen reads the manager fetched there.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InGameMessageScript : MonoBehaviour {

    GamePlayManager _GamePlayManager;

    public Text descText;           // Popup message
    public Text yesButtonText;      // dual button yes buttontext
    public Text noButtonText;       // dual button no buttontext
    public Text okButtonText;       // ok buttontext
    public Text headingText;        // popup heading
    public GameObject singleButtonPopUp;
    public GameObject dualbuttonPopUp;

    private Action okButtonCallBackMethod;
    private Action yesButtonCallbackMethod;
    private Action noButtonCallBackMethod;

    // Use this for initialization
    void Start() {
        // The manager comes from the ScreenScript on the same GameObject, so this throws if that
        // component is absent.
        _GamePlayManager = GetComponent<ScreenScript>().GetGamePlayManager();
    }

    public void ShowSingleButtonPopUp(string message, Action callBackMethod, string okButtonMessageText, string head) {
        singleButtonPopUp.SetActive(true);
        dualbuttonPopUp.SetActive(false);
        headingText.text = head;
        descText.text = message;
        okButtonText.text = okButtonMessageText;
        okButtonCallBackMethod = callBackMethod;
        yesButtonCallbackMethod = null;
        noButtonCallBackMethod = null;
    }
    public void ShowDualButtonPopUp(string message, Action clickYes, Action clickNo, string yesText, string noText, string head) {
        singleButtonPopUp.SetActive(false);
        dualbuttonPopUp.SetActive(true);
        headingText.text = head;
        descText.text = message;
        yesButtonCallbackMethod = clickYes;
        noButtonCallBackMethod = clickNo;
        okButtonCallBackMethod = null;

        // An empty yesText or noText keeps whatever label the button already shows, while a null
        // one throws here.
        if (yesText.Length > 0) {
            yesButtonText.text = yesText;
        }
        if (noText.Length > 0) {
            noButtonText.text = noText;
        }
    }

    // Call functions for GameObject in popup
    // X close popup call
    public void OnClickOnClosePopUp() {

        SoundManager.instance.PlayClickSound();
        DestroyScreen();
        // On the dual popup the close button acts as No; on the single popup it falls through to
        // the OK callback.
        if (noButtonCallBackMethod != null) {
            Action noCallBack = noButtonCallBackMethod;
            // Cleared before the call, so a second click does not run the same callback again
            // and a popup that the callback shows keeps its own callback.
            noButtonCallBackMethod = null;
            noCallBack();
            return;
        }
        if (okButtonCallBackMethod != null) {
            Action okCallBack = okButtonCallBackMethod;
            okButtonCallBackMethod = null;
            okCallBack();
        }
    }
    public void OnClickOnOk() {
        SoundManager.instance.PlayClickSound();
        DestroyScreen();

        if (okButtonCallBackMethod != null) {
            Action okCallBack = okButtonCallBackMethod;
            okButtonCallBackMethod = null;
            okCallBack();
        }
    }
    public void OnClickOnYes() {
        SoundManager.instance.PlayClickSound();
        DestroyScreen();
        if (yesButtonCallbackMethod != null) {
            Action yesCallBack = yesButtonCallbackMethod;
            yesButtonCallbackMethod = null;
            yesCallBack();
        }
    }
    public void OnClickOnNo() {
        SoundManager.instance.PlayClickSound();
        DestroyScreen();
        if (noButtonCallBackMethod != null) {
            Action noCallBack = noButtonCallBackMethod;
            noButtonCallBackMethod = null;
            noCallBack();
        }
    }
    /*  Screen Instance is destroying on this method.
     *  */
    void DestroyScreen() {
        if (_GamePlayManager.InGameUiManager != null) {
            _GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.InGameMessage);
        } else {
            // This is logged instead of thrown, so the caller's callback still runs when the UI
            // manager is missing.
            Debug.LogError("Null reference exception found InGameUiManager instance is null.. ");
        }
    }
}
