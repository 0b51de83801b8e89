using System.Collections;
using UnityEngine;

/// <summary>
/// uiScreen decides which of the three type fields is meaningful and how hiding behaves.
/// </summary>
public class ScreenScript : MonoBehaviour
{
    GamePlayManager _GamePlayManager;

    [Header("Screen Name")]
    public UIHandllerScreen uiScreen;
    [Header("Event Name")]
    public ScreenType screenType;
    [Header("Event Name")]
    public InGameScreens inGameScreenType;
    [Header("Sub Screen Name")]
    public RegistrationScreens registrationScreenName;
    private bool isHidingScreen = false;
    private bool isAnimatingScreen = false;
    private bool isWaitingForMethodToCallAgain = false;
    private bool isShowCurrentScreen;
    private bool isAvoidDestroyCurrentScreen;
    /// <summary>
    /// Method for the call the method again after 0 sec.
    /// </summary>
    private void WaitAndCallMethodAgain()
    {
        ToggleScreen(isShowCurrentScreen, isAvoidDestroyCurrentScreen);
    }

    /// <summary>
    /// Method for the show or hide the screen.
    /// </summary>
    /// <param name="isShow">isShow is boolean type parameter</param>
    /// <param name="isAvoidDestroy">isAvoidDestroy is boolean paramter.</param>
    public void ToggleScreen(bool isShow, bool isAvoidDestroy = false)
    {
        // The latest arguments are stored so a deferred retry carries out the newest request.
        isShowCurrentScreen = isShow;
        isAvoidDestroyCurrentScreen = isAvoidDestroy;

        // While busy, at most one retry is queued with Invoke. Calls in the meantime only update
        // the stored arguments.
        if (isAnimatingScreen)
        {
            if (!IsInvoking("WaitAndCallMethodAgain"))
            {
                Invoke("WaitAndCallMethodAgain", 0);                
            }
            return;
        }

        isHidingScreen = false;


        switch (uiScreen)
        {
            case UIHandllerScreen.MainMenu:

                // StartCoroutine runs the body up to its first yield at once, so the hide or
                // destroy happens inside this call.
                StartCoroutine(AnimateMainMenuScreen(isShow, isAvoidDestroy));

                break;

            case UIHandllerScreen.InGame:

                StartCoroutine(AnimateInGameScreen(isShow, isAvoidDestroy));

                break;

            case UIHandllerScreen.Registration:

                StartCoroutine(AnimateRegisrationScreen(isShow, isAvoidDestroy));

                break;

            default:
                Debug.LogError("Unhandled Screen in ScreenScript.ToggleScreen");
                break;
        }
    }

    /// <summary>
    /// Method for the show the animation of the index screen based on the type.
    /// </summary>
    /// <param name="isShowStartAnimation">isShowStartAnimation is boolean type parameters.</param>
    /// <param name="isAvoidDestroy">isAvoidDestroy is boolean type parameter.</param>
    private IEnumerator AnimateMainMenuScreen(bool isShowStartAnimation, bool isAvoidDestroy)
    {
        // Showing only resets the flags.
        if (!isShowStartAnimation)
        {
            isHidingScreen = true;

            UIScreenLayers screenLayer = UIScreenLayers.LAYER_3;

            if (MainMenuController.instance != null)
            {
                screenLayer = MainMenuController.instance.GetScreenLayer(screenType);
            }

            // isAvoidDestroy leaves the screen fully in place. Otherwise LAYER_3 screens are only
            // deactivated, and all others are destroyed.
            if (!isAvoidDestroy)
            {
                if (screenLayer != UIScreenLayers.LAYER_3)
                {
                    DestroyScreen();
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }

        isHidingScreen = false;
        isAnimatingScreen = false;
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Method for the show the animation of the in screen based on the type.
    /// </summary>
    /// <param name="isShowStartAnimation">isShowStartAnimation is boolean type parameter.</param>
    /// <param name="isAvoidDestroy">isAvoidDestroy is boolean type parameter.</param>
    private IEnumerator AnimateInGameScreen(bool isShowStartAnimation, bool isAvoidDestroy)
    {
        if (!isShowStartAnimation)
        {
            isHidingScreen = true;

            UIScreenLayers screenLayer = UIScreenLayers.LAYER_3;

            // _GamePlayManager comes from SetGamePlayManager. Until it is set, the layer stays at
            // LAYER_3.
            if (_GamePlayManager != null && _GamePlayManager.InGameUiManager != null)
            {
                screenLayer = _GamePlayManager.InGameUiManager.GetScreenLayer(inGameScreenType);
            }
            else
            {
                Debug.LogError("1 Null reference exception found InGameUiManager instanc is null in AnimateInGameScreens.ScreenScript ");
            }

            if (!isAvoidDestroy)
            {
                // Compares with the enum's default value, not LAYER_3 as in the main menu path.
                // Only screens on the default layer are deactivated instead of destroyed.
                if (screenLayer != default(UIScreenLayers))
                {
                    DestroyScreen();
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
        isHidingScreen = false;
        isAnimatingScreen = false;

        // Use this to check with cards
        if (_GamePlayManager != null && _GamePlayManager.InGameUiManager != null)
        {
            _GamePlayManager.InGameUiManager.CheckCardsOnUI();
        }
        else
        {
            Debug.LogError("2 Null reference exception found InGameUiManager instanc is null in AnimateInGameScreens.ScreenScript ");
        }

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Method for the show or hide the render screenshow animation.
    /// </summary>
    /// <param name="isShowStartAnimation">IsShowStartAnimation is boolean type parameter.</param>
    /// <param name="isAvoidDestroy">isAvoidDestroy is boolean type.</param>
    private IEnumerator AnimateRegisrationScreen(bool isShowStartAnimation, bool isAvoidDestroy)
    {
        if (!isShowStartAnimation)
        {
            isHidingScreen = true;

            // There is no layer check here, so a hidden Registration screen is always destroyed
            // unless isAvoidDestroy is set.
            if (!isAvoidDestroy)
            {
                DestroyScreen();
            }
        }
        isHidingScreen = false;
        isAnimatingScreen = false;
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Method for the check that screen is hiding or not.
    /// </summary>
    /// <returns></returns>
    public bool IsHiding()
    {
        return isHidingScreen;
    }

    /// <summary>
    /// Method for the destroyece.
    /// </summary>
    public void DestroyScreen()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Method for the get the screen type.
    /// </summary>
    /// <returns></returns>
    public object GetScreenType()
    {
        // Returns the boxed enum matching uiScreen, and callers must cast to that type. An
        // unhandled value logs an error and returns screenType.
        switch (uiScreen)
        {
            case UIHandllerScreen.MainMenu:
                return screenType;

            case UIHandllerScreen.InGame:
                return inGameScreenType;

            case UIHandllerScreen.Registration:
                return registrationScreenName;

            default:
                Debug.LogError("Unhandled Screen in ScreenScript.ToggleScreen");
                return screenType;
        }
    }

    /// <summary>
    /// Method for the is active game object or not.
    /// </summary>
    /// <returns></returns>
    public bool IsActive()
    {
        // False whenever a parent is inactive, even if this object itself is active.
        return gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Method for the get the game play manager.
    /// </summary>
    /// <returns></returns>
    public GamePlayManager GetGamePlayManager()
    {
        return _GamePlayManager;
    }

    /// <summary>
    /// Method for the set the game play manager.
    /// </summary>
    /// <param name="gamePlayManager">gamePlayManager is GamePlayManager type paramter.</param>
    public void SetGamePlayManager(GamePlayManager gamePlayManager)
    {
        _GamePlayManager = gamePlayManager;
    }
}
