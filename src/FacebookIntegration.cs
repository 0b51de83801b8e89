/*
 * Wraps the Facebook SDK in a MonoBehaviour that registers itself as the static instance on Awake
 * and initialises the SDK, sending an app activation event once it is ready. Login either queries
 * the Graph API for the current profile at once or shows a loading screen, asks for the email read
 * permission and queries after a successful login. The profile callback stores the name and id and
 * passes the id to RegistrationManager for a social login.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FacebookIntegration : MonoBehaviour
{
    #region Facebook Integration

    public static FacebookIntegration instance;

    private void Awake()
    {
        // A later copy overwrites this reference, so only the last awakened one is reachable
        // through it.
        instance = this;

        Init();
    }

    private void Init()
    {
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(OnInitialisationComplete);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    void OnInitialisationComplete()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
        }
    }

    public string fbName = "";
    public string fbId = "";

    /// <summary>
    ///  Login To Facebook And Get Data
    /// </summary>
    public void Login()
    {
        GlobalGameManager.instance.SetLoginType(LoginType.Facebook);   
        Debug.Log("Login");
        if (FB.IsLoggedIn)
        {
            FB.API("me?" + ",name", HttpMethod.GET, OnQueryResponseFound);
        }
        else
        {
            if (!FB.IsInitialized)
            {
                // This only starts initialisation and makes no login attempt, so Login has to be
                // called again once the SDK is ready.
                Init();
            }
            else
            {
                if (MainMenuController.instance != null)
                    MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true, true);
                var perms = new List<string>() { "email" };
                FB.LogInWithReadPermissions(perms, OnLoginResponseFound);
            }
        }
    }

    /// <summary>
    /// Logout from Facebook
    /// </summary>
    public void LogOut()
    {
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
            // Only the mobile number is cleared; fbName, fbId and fbImage keep their last values
            // after logout.
            instance.facebookMobileNumber = "";
        }
    }

    #region Callback Function

    private void OnLoginResponseFound(IResult result)
    { 
        // The loading screen shown by Login is hidden on every response, including a cancelled or
        // failed login.
        if (MainMenuController.instance != null)
            MainMenuController.instance.ToggleScreen(ScreenType.LOADING, false, true);

        Debug.Log("loggedIn : " + FB.IsLoggedIn);
        if (FB.IsLoggedIn)
        {
            Debug.Log("login success = " + result.RawResult);
            FB.API("me?" + ",name", HttpMethod.GET, OnQueryResponseFound);
            // The SDK is already initialised by now, so Init only sends another app activation
            // event.
            Init();
        }
    }

    public string facebookMobileNumber;
    public Sprite fbImage;

    private void OnQueryResponseFound(IGraphResult result)
    {
        Debug.Log("facebook query response = " + result.RawResult);
        // A failed request (no network, an expired token) carries an error and no profile.
        if (!string.IsNullOrEmpty(result.Error) || result.ResultDictionary == null)
        {
            if (MainMenuController.instance != null)
                MainMenuController.instance.ShowMessage(string.IsNullOrEmpty(result.Error) ? "Facebook login failed." : result.Error);
            return;
        }
        // An error or a missing dictionary has already returned above; the name and id keys are
        // read here without a check.
        fbName = result.ResultDictionary["name"].ToString();
        fbId = result.ResultDictionary["id"].ToString();
        RegistrationManager.instance.TrySocialLogin(result.ResultDictionary["id"].ToString(), 0);
        Debug.Log("Facebook ID    " + result.ResultDictionary["id"]);
        Debug.Log("Facebook Name    " + result.ResultDictionary["name"]);
    }

    #endregion

    #endregion
}
