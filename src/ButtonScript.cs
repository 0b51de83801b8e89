/*
 * Wires a Button's onClick, once in Start, to one of three event handlers chosen by screenType:
 * the main menu controller, the in-game UI manager of a GamePlayManager found among the parents,
 * or the registration manager. Main menu and registration wiring happen only when
 * GlobalGameManager reports the MainMenu scene, and a NULL event value or a missing handler logs
 * errors instead of adding a listener. When autoInvoke is set, the click is fired right after
 * wiring, which runs every listener on the button, including any set in the Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// RequireComponent keeps a Button on the object, which every GetComponent&lt;Button&gt; call in
/// Start relies on.
/// </summary>
[RequireComponent(typeof(Button))]
public class ButtonScript : MonoBehaviour
{
    /// <summary>
    /// Only the event field that matches screenType is read; the other two are ignored.
    /// </summary>
    [Header("Screen Name")]
    public UIHandllerScreen screenType;

    [Header("Event Name")]
    public MainMenuButtonEvent mainMenuButtonEvent;
    [Header("Event Name")]
    public InGameUiEvents inGameUiEvents;
    [Header("Event Name")]
    public RegistrationButtonEvents registrationEvents;
    [Header("Sub Screen Name")]
    public RegistrationScreens registrationScreenName;
    public bool autoInvoke;


    void Start()
    {
        switch (screenType)
        {
            case UIHandllerScreen.MainMenu:
                if (GlobalGameManager.instance.GetSceneName() == GameScenes.MainMenu)
                {
                    if (mainMenuButtonEvent != MainMenuButtonEvent.NULL && MainMenuController.instance != null)
                    {
                        // The delegate reads mainMenuButtonEvent when the click happens, so
                        // changing the field later changes which event is sent.
                        GetComponent<Button>().onClick.AddListener(delegate
                        {
                            MainMenuController.instance.HandleUiEvents(mainMenuButtonEvent);

                        });
                    }
                    else
                    {
                        Debug.LogError("Event or Script not found to assign = MainMenuButtonEvent = "+mainMenuButtonEvent);
                        if (MainMenuController.instance == null)
                        {
                            Debug.LogError("Null Reference Exception MainMenuController is null");
                        }
                        else
                        {
                            Debug.Log("MainMenuController is not null event is not valid = " + mainMenuButtonEvent + "   objectName = " + gameObject.name);
                        }
                    }
                }
                else
                {
                    Debug.LogError("Cannot assign button click event scene is not loaded. screenType= " + screenType + "  mainMenuButtonEvent = " + mainMenuButtonEvent);
                }
                break;
            case UIHandllerScreen.InGame:

                // Looks up the hierarchy for the GamePlayManager; if there is none, Start returns
                // here, so no listener is added and autoInvoke is skipped as well.
                var _GamePlayManager = GetComponentInParent<GamePlayManager>();
                if(_GamePlayManager== null)
                {
                    return;
                }

                if (_GamePlayManager != null)
                {
                    if (inGameUiEvents != InGameUiEvents.NULL && _GamePlayManager.InGameUiManager != null)
                    {
                        GetComponent<Button>().onClick.AddListener(delegate
                        {
                            // InGameUiManager is read at click time through the captured manager,
                            // not when the listener is added.
                            _GamePlayManager.InGameUiManager.HandleUiEvents(inGameUiEvents);
                        });
                    }
                    else
                    {
                        Debug.LogError("Event or Script not found to assign = inGameUiEvents = " + inGameUiEvents);
                        if (_GamePlayManager.InGameUiManager == null)
                        {
                            Debug.LogError("Null Reference Exception InGameUiManager is null");
                        }
                        else
                        {
                            Debug.Log("InGameUiManager is not null event is not valid = " + inGameUiEvents + "   objectName = " + gameObject.name);
                        }
                    }
                }
                else
                {
                    Debug.LogError("Cannot assign button click event scene is not loaded. screenType= " + screenType + "  mainMenuButtonEvent = " + inGameUiEvents);
                }
                break;
            case UIHandllerScreen.Registration:
                // Registration buttons are wired under the same MainMenu scene check as main menu
                // buttons.
                if (GlobalGameManager.instance.GetSceneName() == GameScenes.MainMenu)
                {
                    if (registrationEvents != RegistrationButtonEvents.NULL && RegistrationManager.instance != null)
                    {
                        GetComponent<Button>().onClick.AddListener(delegate
                        {
                            RegistrationManager.instance.HandleEvents(registrationEvents, registrationScreenName);
                        });
                    }
                    else
                    {
                        Debug.LogError("Event or Script not found to assign = registrationEvents = " + registrationEvents);
                        if (RegistrationManager.instance == null)
                        {
                            Debug.LogError("Null Reference Exception RegistrationManager is null");
                        }
                        else
                        {
                            Debug.Log("RegistrationManager is not null event is not valid = " + registrationEvents + "   objectName = " + gameObject.name);
                        }
                    }
                }
                else
                {
                    Debug.LogError("Cannot assign button click event scene is not loaded. screenType= " + screenType + "  mainMenuButtonEvent = " + registrationEvents);
                }
                break;
            default:
                Debug.LogError("Unhandled Screen in ButtonScript.Start");
                break;
        }
        // Runs after the switch, so a wired listener is already in place when the click is
        // invoked; in the logged failure cases the invoke still happens and fires only the other
        // listeners.
        if (autoInvoke)
            GetComponent<Button>().onClick.Invoke();
    }
}
