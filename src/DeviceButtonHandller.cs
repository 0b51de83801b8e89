/*
 * Turns hardware key presses into UI actions. Each frame, Update checks Escape, Tab and Return in
 * that order and calls the matching public handler, which other code can also call directly. The
 * back handler reads the current scene from GlobalGameManager. In the main menu it acts on the
 * closable screen that MainMenuController reports on top; otherwise it acts on the maximized
 * table's InGameUiManager. Either path does nothing while that controller reports its buttons
 * locked, and locks them again after acting. Tab and Enter go only to RegistrationManager, and
 * only when one exists.
 */
using UnityEngine;

public class DeviceButtonHandller : MonoBehaviour
{
    ///<summary>
    ///Update is called every frame, if the MonoBehaviour is enabled.
    ///</summary>
    private void Update()
    {
        // Only one key is handled per frame, so if Escape and Tab go down in the same frame, Tab
        // is ignored. Unity reports the Android back button as KeyCode.Escape.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickOnBackButton();
        }else if (Input.GetKeyDown(KeyCode.Tab))
        {
            OnClickOnTabButton();
        }else if (Input.GetKeyDown(KeyCode.Return))
        {
            OnClickOnEnter();
        }
    }

    public void OnClickOnBackButton()
    {
        if (GlobalGameManager.instance.GetSceneName() == GameScenes.MainMenu)
        {
            // A locked controller drops the press entirely, and this early return also skips the
            // re-lock at the end of the branch.
            if (MainMenuController.instance.IsButtonLock())
            {
                Debug.Log("button is lock");
                return;
            }
            // The switch acts on whichever screen the controller reports as the closable one
            // currently on top.
            ScreenType destroyableScreen = MainMenuController.instance.GetDestroyableActiveScreen();
            switch (destroyableScreen)
            {
                case ScreenType.PRIVATE_ROOM:
                    // The private room is closed by sending PRIVATE_TABLE through HandleUiEvents
                    // rather than through DestroyOldScreens.
                    MainMenuController.instance.HandleUiEvents(MainMenuButtonEvent.PRIVATE_TABLE);
                    break;
                case ScreenType.REDEEM:                
                case ScreenType.SETTINGS:
                case ScreenType.PLAYER_PROFILE:
                case ScreenType.TABLE_SELECTION:
                case ScreenType.TUTORIAL:
                    // Showing the main menu closes only its own layer's screens, so the open one is closed first.
                    MainMenuController.instance.DestroyOldScreens(destroyableScreen);
                    MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true);
                    break;                
                case ScreenType.PAYMENT:
                    // When no PaymentManager instance exists, the fallback only shows the main
                    // menu.
                    if (PaymentManager.instance != null)
                    {
                        PaymentManager.instance.OnClickOnBackKey();
                    }
                    else
                    {
                        MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true);
                    }
                    break;
                case ScreenType.TRANSACTIONS:
                    if (MyTransactionScript.instance != null)
                    {
                        MyTransactionScript.instance.OnClickOnBack();
                    }
                    else
                    {
                        // The fallback toggles the transactions screen itself, using
                        // ToggleScreen's default for the second argument.
                        MainMenuController.instance.ToggleScreen(ScreenType.TRANSACTIONS);
                    }
                    break;
                case ScreenType.REGISTRATION:

                    RegistrationScreens activeScreen = RegistrationManager.instance.GetCurrentScreen();
                    // Back steps from CAPTCHA to LOGIN and from LOGIN to REGISTER; any other
                    // registration screen ignores the key.
                    if (activeScreen == RegistrationScreens.CAPTCHA)
                    {
                        RegistrationManager.instance.ToggleScreen(RegistrationScreens.LOGIN, true);
                    }
                    else if (activeScreen == RegistrationScreens.LOGIN)
                    {
                        RegistrationManager.instance.ToggleScreen(RegistrationScreens.REGISTER, true);
                    }
                    break;
                case ScreenType.MESSAGE:
                    if (MessageScript.instance != null)
                    {
                        MessageScript.instance.OnClickOnClosePopUp();
                    }
                    break;
                case ScreenType.MAIN_MENU:
                    // Back on the main menu asks before quitting, and the No callback does
                    // nothing.
                    MainMenuController.instance.ShowMessage("Are you really want to exit?", () => { Application.Quit(); }, () => { }, "Yes", "No");
                    break;
                // These screens, and any unlisted ones, take no action but still reach the lock
                // below.
                case ScreenType.TOP_MENU:
                case ScreenType.BOTTOM_MENU:
                case ScreenType.LOADING:
                case ScreenType.SPLASH:
                case ScreenType.FETCHING_DATA:
                    break;
                default:
                    break;
            }
            // Locks the menu buttons after every press that got past the lock check, even when the
            // switch did nothing, so later presses are ignored until something else releases the
            // lock.
            MainMenuController.instance.ToggleButtonLock(true);
        }
        else
        {
            // Null when no table is maximized; the key is then ignored and nothing is locked.
            GamePlayManager gamePlayManager = GlobalGameManager.instance.GetMaximizedTable();
            if (gamePlayManager == null)
            {
                return;
            }
            if (gamePlayManager.InGameUiManager.IsButtonLock())
            {
                Debug.Log("button is lock");
                return;
            }
            InGameScreens destroyableScreen = gamePlayManager.InGameUiManager.GetDestroyableActiveScreen();
            switch (destroyableScreen)
            {
                case InGameScreens.Settings:
                    gamePlayManager.InGameUiManager.HandleUiEvents(InGameUiEvents.Settings);
                    break;
                // All of these, and LeavePopUp below, send Leave_Room, so back during discard,
                // group, send, meld or results goes through the leave flow.
                case InGameScreens.DiscardPopUp:
                case InGameScreens.GroupPopUp:                
                case InGameScreens.SendCard:
                case InGameScreens.MeldCard:                
                case InGameScreens.ResultScreen:
                    gamePlayManager.InGameUiManager.HandleUiEvents(InGameUiEvents.Leave_Room);
                    break;
                case InGameScreens.OpenCardHistory:
                    // Closed only if the history panel manager currently exists.
                    if (OpenCardHistoryUIManager.instance != null)
                        OpenCardHistoryUIManager.instance.ClosePanel();
                    break;
                case InGameScreens.Chat:
                    gamePlayManager.InGameUiManager.HandleUiEvents(InGameUiEvents.Chat);
                    break;
                case InGameScreens.PLAY_WITH_FRIENDS:
                    gamePlayManager.InGameUiManager.GoToMainMenu(true);
                    break;
                case InGameScreens.LeavePopUp:
                    gamePlayManager.InGameUiManager.HandleUiEvents(InGameUiEvents.Leave_Room);
                    break;
                case InGameScreens.MessageScreen:
                    if(MessageScript.instance!=null)
                    {
                        MessageScript.instance.OnClickOnClosePopUp();
                    }
                    break;
                default:
                    break;
            }
            // This is the same re-lock as in the menu branch, applied to the table's own UI
            // manager.
            gamePlayManager.InGameUiManager.ToggleButtonLock(true);
        }
    }
    public void OnClickOnTabButton()
    {
        // Forwarded whenever a RegistrationManager exists, whatever the current scene.
        if (RegistrationManager.instance != null)
        {
            RegistrationManager.instance.OnClickOnTab();
        }
    }
    public void OnClickOnEnter()
    {
        if (RegistrationManager.instance != null)
        {
            RegistrationManager.instance.OnClickOnEnter();
        }
    }
}
