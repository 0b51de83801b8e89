/*
 * Handles main-menu button presses, routing each event name from the UI to a play mode, a support
 * channel or a popup. Before a play screen opens, OnClickOnButton and OnlineClickOnPlay run a
 * chain of checks, any of which can stop the press: cash version, blocked player, OTP login,
 * running tables and internet, though not every case uses all of them. Online and offline play go
 * through OnlineClickOnPlay, which sets the game mode and opens room-type selection. The support
 * popup offers a chat link and an email built by SendEmail.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuScreen : MonoBehaviour {

    /// <summary>
    /// Opened by openSupport only for OTP-verified players; hidden by closeSupport.
    /// </summary>
    public GameObject supportPopup;

    [Header("For Playstore version")]
    [SerializeField]
    private Transform practiceGameTransform;

    private void Start () {
        NoCashVersionAppearance();
    }

    private void NoCashVersionAppearance()
    {
    }

    /// <summary>
    /// Handles the click on button event.
    /// </summary>
    /// <param name="eventName">Event name.</param>
    public void OnClickOnButton (string eventName) {
        // Every press first hides the current-game popup; the running-table prompt can reopen it.
        ActiveTablesManager.Instance.ToggleCurrentGamePopUp(false);
        switch (eventName) {
            case "share":
                // Shares the referral code from the player's stored personal details.
                NativeFunctionalityIntegration.SharedInstance.ShareRefferalCode(GlobalGameManager.instance.GetPlayerPersonalDetails().referralCode);
                break;

            case "online":
               
					// Stops here when the cash-version check returns true.
					if (MainMenuController.instance.CheckAndShowMessageForCashVersion())
						return;
					if (GlobalGameManager.instance.GetPlayerPersonalDetails().isBlocked) {
						MainMenuController.instance.ShowBlockedMessage ();
						return;
					}

				// With tables still running, the player is asked to rejoin: the first action
				// reopens the active-tables popup, and Cancel does nothing.
				if (MainMenuController.instance.IsRunningGameAvailable())
                {
                    MainMenuController.instance.ShowMessage("You have running tables, please join back", () =>
                    {
                        ActiveTablesManager.Instance.ToggleCurrentGamePopUp(true);
                    }, () =>
                    {
                    }, "Show Active Tables", "Cancel");
                    return;
                }
                OnlineClickOnPlay (false);
                break;

            // Offline skips the cash-version and blocked checks and enters the same flow as online
            // with isFree set to true.
            case "offline":
                if (MainMenuController.instance.IsRunningGameAvailable())
                {
                    MainMenuController.instance.ShowMessage("You have running tables, please join back", () =>
                    {
                        ActiveTablesManager.Instance.ToggleCurrentGamePopUp(true);
                    }, () =>
                    {
                    }, "Show Active Tables", "Cancel");
                    return;
                }
                OnlineClickOnPlay (true);
                break;

            case "tournament":
					if (MainMenuController.instance.CheckAndShowMessageForCashVersion())
						return;

					if (GlobalGameManager.instance.GetPlayerPersonalDetails().isBlocked) {
						MainMenuController.instance.ShowBlockedMessage ();
						return;
					}
				if (MainMenuController.instance.IsRunningGameAvailable())
                {
                    MainMenuController.instance.ShowMessage("You have running tables, please join back", () =>
                    {
                        ActiveTablesManager.Instance.ToggleCurrentGamePopUp(true);
                    }, () =>
                    {
                    }, "Show Active Tables", "Cancel");
                    return;
                }
                // Tournaments pass the same checks only to reach a placeholder message.
                MainMenuController.instance.ShowMessage("Coming soon!", null, "OK");
                break;

            case "private":
					if (MainMenuController.instance.CheckAndShowMessageForCashVersion())
						return;
					if (GlobalGameManager.instance.GetPlayerPersonalDetails().isBlocked) {
						MainMenuController.instance.ShowBlockedMessage ();
						return;
					}
					// Private rooms need an OTP-verified player. Login and Register open those
					// registration screens, their indexes passed as strings.
					if (!GlobalGameManager.instance.GetPlayerPersonalDetails ().IsOtpVerified) {
						MainMenuController.instance.ShowMessage ("Please login to continue", () => {
							MainMenuController.instance.ToggleScreen (ScreenType.REGISTRATION, true, false, (int)LoginType.LOGIN + "", false, true);
						}, () => {
							MainMenuController.instance.ToggleScreen (ScreenType.REGISTRATION, true, false, (int)LoginType.REGISTER + "", false, true);
						}, "Login", "Register");
						return;
					}
                if (MainMenuController.instance.IsRunningGameAvailable())
                {
                    MainMenuController.instance.ShowMessage("You have running tables, please join back", () =>
                    {
                        ActiveTablesManager.Instance.ToggleCurrentGamePopUp(true);
                    }, () =>
                    {
                    }, "Show Active Tables", "Cancel");
                    return;
                }
                // Private rooms do not go through OnlineClickOnPlay, so the internet check is made
                // here, and the mode is set before the screen opens.
                if (WebServices.instance.IsInternetAvailable())
                {
                    GlobalGameManager.instance.SetGameMode(GameMode.PLAY_WITH_FRIENDS, false);
                    MainMenuController.instance.ToggleScreen (ScreenType.PRIVATE_ROOM, true, true);
                }
                else
				MainMenuController.instance.ShowMessage ("Please check your internet connection", null, "OK");
                break;

            case "whatsapp":
                // Opens a chat URL built from a fixed prefix and the configured number.
                Application.OpenURL("http://wa.me/91" + GlobalGameManager.instance.WhatsAppNumber);
                break;

            case "email":
                SendEmail();
                break;

            case "closeSupport":
                supportPopup.SetActive(false);
                break;

            case "openSupport":
					// Support needs an OTP-verified player, with the same Login and Register
					// choice as the play modes.
					if (!GlobalGameManager.instance.GetPlayerPersonalDetails ().IsOtpVerified) {
						MainMenuController.instance.ShowMessage ("Please login to continue", () => {
							MainMenuController.instance.ToggleScreen (ScreenType.REGISTRATION, true, false, (int)LoginType.LOGIN + "", false, true);
						}, () => {
							MainMenuController.instance.ToggleScreen (ScreenType.REGISTRATION, true, false, (int)LoginType.REGISTER + "", false, true);
						}, "Login", "Register");
						return;
					}
                supportPopup.SetActive(true);
                break;

            // Known events with no action here; listing them keeps them out of the unhandled-event
            // log.
            case "profile":
            case "tutorial":
            case "message":
            case "setting":
            case "help":
                break;
            default:
                Debug.LogError("Unhandled event : " + eventName);
                break;
        }
    }

    /// <summary>
    /// Onlines the click on play.
    /// </summary>
	private void OnlineClickOnPlay (bool isFree = false) {
        // isFree passes through to SetGameMode; the internet check comes before the login check,
        // so a player without a connection hears about that first.
        if (!WebServices.instance.IsInternetAvailable ()) {
            MainMenuController.instance.ShowMessage ("Please check your internet connection", null, "OK");
            return;
        }
		if (!GlobalGameManager.instance.GetPlayerPersonalDetails ().IsOtpVerified) {
			MainMenuController.instance.ShowMessage ("Please login to continue", () => {
				MainMenuController.instance.ToggleScreen (ScreenType.REGISTRATION, true, false, (int)LoginType.LOGIN + "", false, true);
			}, () => {
				MainMenuController.instance.ToggleScreen (ScreenType.REGISTRATION, true, false, (int)LoginType.REGISTER + "", false, true);
			}, "Login", "Register");
			return;
		}
        if (WebServices.instance.IsInternetAvailable ()) {
            GlobalGameManager.instance.SetGameMode (GameMode.ONLINE, isFree);
            MainMenuController.instance.ToggleScreen (ScreenType.ROOM_TYPE_SELECTION, true, true);
        } else {
            MainMenuController.instance.ShowMessage ("Please check your internet connection", null, "OK");
        }
    }

    /// <summary>
    /// Sends the email.
    /// </summary>
    private void SendEmail () {
        // Builds a mailto URI from the configured address and the escaped subject and body, then
        // hands it to the platform to open a mail client.
        string email = GlobalGameManager.instance.SupportEmailID;
        string subject = MyEscapeURL ("Rupay Rummy Support");
        string body = MyEscapeURL ("...");
        Application.OpenURL ("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    /// <summary>
    /// My escape URL.
    /// </summary>
    /// <returns>The escape URL.</returns>
    /// <param name="url">URL.</param>
    private string MyEscapeURL (string url) {
        return WWW.EscapeURL (url).Replace ("+", "%20");
    }
}
