/*
 * Drives the main-menu room screen. On start it asks the server for room details behind a loading
 * screen. When offline it instead polls every two seconds until a connection appears, then
 * retries. The web request reports progress into OnProgressBarUpdated and its result into
 * OnServerResponseFound, which picks the game mode through OnChangeMode. OnChangeMode is where the
 * selected mode index sets the highlight objects, the background sprite and the global game mode,
 * and it stores currentMode, which GetRoomSprite later reads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class MainMenuRoomHandller : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake and reset to null in OnDestroy, so the last handler to wake is the one
    /// reached through it.
    /// </summary>
    public static MainMenuRoomHandller instance;

    public Sprite[] roomSprites , bgSprites;
    public GameObject[] modesActiveEffect;

    public GameObject loadingScreen;
    public GameObject roomPrefab;
    public Transform container;
    public Scrollbar scrollBar;

    public Image progressBarImage;

    /// <summary>
    /// Starts at the tournament index so GetRoomSprite has a valid mode before any server reply; it
    /// must stay a valid index into roomSprites.
    /// </summary>
    int currentMode = (int)GameMode.TOURNAMENT;

    [SerializeField]
    List<RoomData> downloadedRoomDetails = new List<RoomData>();
    bool isLoadRoomDataAgain;
    const int DEFAULT_CHILD = 1;

    void Awake()
    {
        instance = this;
    }
    void OnDestroy()
    {
        instance = null;
    }
    private void Start()
    {
        ShowRooms();
    }

    void ShowRooms()
    {
        // When offline, no request is sent: the loading screen is hidden and the two-second poll
        // takes over, calling back into this method once a connection returns.
        if(WebServices.instance.IsInternetAvailable())
        {
            ToggleLoadingScreen(true);
            if (progressBarImage != null)
            {
                progressBarImage.fillAmount = 0;
            }
            // The request body is an empty RoomData serialized to JSON.
            string jsonAsString = LitJson.JsonMapper.ToJson(new RoomData());
            WebServices.instance.SendRequest(RequestType.GetRoomDetails, jsonAsString, true,true,OnServerResponseFound, OnProgressBarUpdated);
        }
        else
        {
            ToggleLoadingScreen(false);
            ToggleNetCheckRoutine(true);
        }
    }
    public void OnServerResponseFound(RequestType requestCode, string serverResponse, bool isShowErrorMessage,string errorMessage)
    {
        Debug.Log("Enter in OnServerResponseFound ");

        ToggleLoadingScreen(false);

        // An error that comes with text falls back to the online mode instead of tournament.
        if (isShowErrorMessage && errorMessage.Length>0)
        {
            MainMenuController.instance.ShowMessage(errorMessage, null,"OK");
            OnChangeMode((int)GameMode.ONLINE);
            return;
        }

        downloadedRoomDetails.Clear();

        // A mismatched request code is only logged; the tournament mode is still applied below.
        if (requestCode != RequestType.GetRoomDetails)
        {
            Debug.LogError("Something went wrong request code is different = "+requestCode);
        }
        OnChangeMode((int)GameMode.TOURNAMENT);

        Invoke("ChangeSliderValue",0.2f);
    }

    void ChangeSliderValue()
    {
        scrollBar.value = 0;
    }

    void ToggleLoadingScreen(bool isShow)
    {
        loadingScreen.SetActive(isShow);
        // The loading screen and the room container are always set to opposite states.
        container.gameObject.SetActive(!isShow);
    }

    void ToggleNetCheckRoutine(bool isShow)
    {
        if(isShow)
        {
            // The IsInvoking guard keeps a repeated call from stacking a second repeating poll.
            if(!IsInvoking(nameof(CheckInternetConnectivity)))
            {
                InvokeRepeating(nameof(CheckInternetConnectivity), 2f, 2f);
            }
        }
        else
        {
            if (IsInvoking(nameof(CheckInternetConnectivity)))
            {
                CancelInvoke(nameof(CheckInternetConnectivity));
            }
        }
    }

    void CheckInternetConnectivity()
    {
        if (WebServices.instance.IsInternetAvailable())
        {
            // Polling stops before ShowRooms, so a later loss of connection restarts it through
            // ShowRooms' offline branch.
            ToggleNetCheckRoutine(false);
            ShowRooms();
        }
    }
    void DestroyChildObjects()
    {
        for (int i = 0; i < container.childCount; i++)
        {
            Destroy(container.GetChild(i).gameObject);
        }
    }

    public void OnChangeMode(int modeIndex)
    {
        // Only modesActiveEffect is bounds-checked, but bgSprites is read with the same index, so
        // it must be at least as long.
        if (modeIndex < 0 || modeIndex >= modesActiveEffect.Length)
        {
            Debug.LogError("Array index out of range exception found mode index is not valid in MainMenuRoomHandller = "+ modeIndex);
            return;
        }
        currentMode = modeIndex;
        // Every highlight is turned off first so exactly one ends up active.
        for (int i = 0; i < modesActiveEffect.Length; i++)
        {
            modesActiveEffect[i].SetActive(false);
        }
        modesActiveEffect[modeIndex].SetActive(true);

        MainMenuController.instance.SetBackground(bgSprites[modeIndex]);

        switch ((GameMode)modeIndex)
        {
            case GameMode.ONLINE:
                GlobalGameManager.instance.SetGameMode(GameMode.ONLINE, true);
            break;
            case GameMode.OFFLINE:
                GlobalGameManager.instance.SetGameMode(GameMode.OFFLINE,false);
                MainMenuController.instance.ToggleScreen(ScreenType.ROOM_TYPE_SELECTION, true, true);
                break;
            case GameMode.PLAY_WITH_FRIENDS:
                GlobalGameManager.instance.SetGameMode(GameMode.PLAY_WITH_FRIENDS,false);
                MainMenuController.instance.ToggleScreen(ScreenType.PRIVATE_ROOM, true);
                break;
            case GameMode.TOURNAMENT:
                // Tournament sets the global mode to ONLINE with a false flag, while the ONLINE
                // case passes true; here the two differ only in that flag.
                GlobalGameManager.instance.SetGameMode(GameMode.ONLINE,false);
                break;
            default:
                Debug.LogError("Unhandled mode index is found = "+modeIndex);
            break;
        }
    }

    Sprite GetRoomSprite()
    {
        return roomSprites[currentMode];
    }
    public void OnProgressBarUpdated(float progress, RequestType requestType)
    {
        if (progressBarImage != null)
        {
            // From 0.8 upward the bar tweens to progress plus 0.1 over 0.1 seconds, so progress
            // 0.9 gives a full bar. Below 0.8 the reported progress is ignored and the bar steps
            // 0.1 from its current fill while that fill is at most 0.8: a fill of 0.5 tweens to
            // 0.6, while a fill of 0.85 stays put until progress itself reaches 0.8.
            if (progress >= .8f)
            {
                progressBarImage.DOFillAmount(progress + .1f, .1f);
                return;
            }
            else
            {
                float currentFillAmount = progressBarImage.fillAmount;
                if (currentFillAmount <= .8f)
                {
                    progressBarImage.DOFillAmount(currentFillAmount + .1f, .1f);
                }
            }
        }
    }
}
