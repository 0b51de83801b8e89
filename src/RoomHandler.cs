/*
 * Shows the room list screen: on start it opens a loading screen, clears old entries and requests
 * room details from the server. The reply callback closes the loading screen and returns to the
 * main menu on a displayed error; otherwise it scrolls the list back to the top after a short
 * delay.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections.Generic;

public class RoomHandler : MonoBehaviour {

    [SerializeField]
    private List<RoomData> downloadedRoomDetails = new List<RoomData>();

    
    private int currentMode = 2;
    public Scrollbar scrollBar;
    public GameObject roomPrefab;
    public Transform container;

    public Text heading;
    private bool isLoadRoomDataAgain = false;
    private const int DEFAULT_CHILD = 1;

    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start () {
        // The heading shows the current game mode value as text.
        heading.text = ""+GlobalGameManager.instance.GetGameMode();
        MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true, true);
        DestroyChildObjects();
        // OnServerResponseFound is the callback; the loading screen opened above stays until it
        // runs.
        WebServices.instance.SendRequest(RequestType.GetRoomDetails, "{}", true, true, OnServerResponseFound);
    }

    /// <summary>
    /// Raises the click close event.
    /// </summary>
    public void OnClickClose()
    {
        // The shared button lock ignores repeated taps while the screen change runs.
        if (MainMenuController.instance.IsButtonLock())
        {
            return;
        }
        MainMenuController.instance.ToggleButtonLock(true);
        MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true, true);
    }

    /// <summary>
    /// Raises the server response found event.
    /// </summary>
    /// <param name="requestCode">Request code.</param>
    /// <param name="serverResponse">Server response.</param>
    /// <param name="isShowErrorMessage">If set to <c>true</c> is show error message.</param>
    /// <param name="errorMessage">Error message.</param>
    public void OnServerResponseFound(RequestType requestCode, string serverResponse, bool isShowErrorMessage, string errorMessage)
    {
        Debug.Log("Enter in OnServerResponseFound ");
        MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING, true, false);
        // Only an error flagged for display and with text returns to the main menu; an empty
        // message falls through.
        if (isShowErrorMessage && errorMessage.Length > 0)
        {
            MainMenuController.instance.ShowMessage(errorMessage);
            MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true, true);
            return;
        }
        downloadedRoomDetails.Clear();
        if (requestCode != RequestType.GetRoomDetails)
        {
            Debug.LogError("Something went wrong request code is different = "+requestCode);
        }
        // Invoke finds the method by its name, so renaming ChangeSliderValue stops the scroll
        // reset without any compile error.
        Invoke("ChangeSliderValue",0.2f);
    }

    private void ChangeSliderValue()
    {
        // Skips the reset when no scrollbar is assigned or it has been destroyed.
        if(scrollBar == null)
        {
            return;
        }
        scrollBar.value = 0f;
    }

    /// <summary>
    /// Destroies the child objects.
    /// </summary>
    private void DestroyChildObjects()
    {
        // Destroy takes effect at the end of the frame, so childCount stays fixed while the loop
        // indexes through the children.
        for (int i = 0; i < container.childCount ; i++)
        {
            Destroy(container.GetChild(i).gameObject);
        }
    }
}
