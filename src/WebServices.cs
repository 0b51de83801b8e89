/*
 * Sends the game's JSON POST requests and image downloads from coroutines on this component, and
 * keeps the main menu's LOADING screen up while any request that asked for it is running.
 * SendRequest checks reachability, packs the call into an APIRequests record, raises the loading
 * count and starts PostRequest. PostRequest repeats the POST until one attempt succeeds or
 * retryCount reaches API_RETRY_LIMIT, then lowers the count and invokes the callback once.
 * DownloadImage answers from a name-keyed texture cache or starts Download, which stores only
 * successful textures. Awake must run before any code reads instance, and the coroutines end if
 * this GameObject is deactivated or destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Talks to the game's REST server. Every request is a JSON POST to GameConstants.GAME_URLS[(int)requestType],
/// sent from a coroutine, timed out after API_TIME_OUT_LIMIT and retried API_RETRY_LIMIT times. The callback gets
/// the server's text and an empty error on success, or an empty text and the error.
/// </summary>
public class WebServices : MonoBehaviour
{
    /// <summary>
    /// Set by Awake; when several instances wake, the last one wins.
    /// </summary>
    public static WebServices instance;

    /// <summary>
    /// Number of running requests that asked for the loading screen; ToggleLoading raises and
    /// lowers it.
    /// </summary>
    private int loadingRequests;
    /// <summary>
    /// Maps a cache name to the url its texture came from and the texture, so a different url under
    /// the same name downloads again and replaces the entry.
    /// </summary>
    private readonly Dictionary<string, KeyValuePair<string, Texture2D>> imageCache = new Dictionary<string, KeyValuePair<string, Texture2D>>();

    void Awake()
    {
        instance = this;
    }

    public bool IsInternetAvailable()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public void SendRequest(RequestType requestType, string requestData, bool isShowLoading, bool isShowErrorMessage = true, Action<RequestType, string, bool, string> callBack = null, Action<float, RequestType> progressCallBack = null)
    {
        // Offline: the callback runs at once, inside this call, with an empty response, and no
        // loading screen is shown.
        if (!IsInternetAvailable())
        {
            callBack?.Invoke(requestType, "", isShowErrorMessage, "No Internet connection found.");
            return;
        }

        APIRequests request = new APIRequests();
        request.url = GameConstants.GAME_URLS[(int)requestType];
        request.pdata = Encoding.UTF8.GetBytes(requestData);
        request.isShowErrorMessage = isShowErrorMessage;
        request.requestCode = requestType;
        request.callbackMethod = callBack;
        request.progressCallBackMethod = progressCallBack;
        request.requestMethod = PostRequest(request, isShowLoading);
        // The count is raised before StartCoroutine because the coroutine's first step runs inside
        // that call, so the coroutine's decrement can only come after this increment.
        ToggleLoading(isShowLoading, true);
        StartCoroutine(request.requestMethod);
    }

    private IEnumerator PostRequest(APIRequests request, bool isShowLoading)
    {
        string serverResponse = "", errorMessage = "";
        // Makes at most API_RETRY_LIMIT + 1 attempts, back to back with no delay: with a limit of
        // 2, attempts run at retryCount 0, 1 and 2.
        while (true)
        {
            using (UnityWebRequest www = new UnityWebRequest(request.url, "POST"))
            {
                www.uploadHandler = new UploadHandlerRaw(request.pdata);
                www.downloadHandler = new DownloadHandlerBuffer();
                www.SetRequestHeader("Content-Type", "application/json");
                www.timeout = (int)GameConstants.API_TIME_OUT_LIMIT;
                UnityWebRequestAsyncOperation operation = www.SendWebRequest();
                while (!operation.isDone)
                {
                    // Averages both halves: upload 1 and download 0.4 report 0.7; each retry
                    // starts over from its own low value.
                    request.progressCallBackMethod?.Invoke((www.uploadProgress + www.downloadProgress) / 2, request.requestCode);
                    yield return new WaitForSeconds(GameConstants.PROGRESS_BAR_UPDATE_DELAY);
                }
                request.progressCallBackMethod?.Invoke(1, request.requestCode);

                if (www.result == UnityWebRequest.Result.Success)
                {
                    serverResponse = www.downloadHandler.text;
                    // Clears any error left by an earlier failed attempt.
                    errorMessage = "";
                    break;
                }
                Debug.LogError(request.requestCode + " failed: " + www.error);
                // Any result other than Success, including an HTTP error status, fails the attempt
                // and is retried; only the message differs for connection errors.
                errorMessage = www.result == UnityWebRequest.Result.ConnectionError
                    ? "Unable to reach the server. Please check your Internet connection."
                    : "Server error: " + www.error;
            }
            if (request.retryCount >= GameConstants.API_RETRY_LIMIT)
            {
                break;
            }
            request.retryCount++;
        }
        // After the last failure serverResponse is still empty, so the callback receives an empty
        // text and the final error.
        ToggleLoading(isShowLoading, false);
        request.callbackMethod?.Invoke(request.requestCode, serverResponse, request.isShowErrorMessage, errorMessage);
    }

    /// <summary>
    /// The main menu's LOADING screen stays up while any request that asked for it runs.
    /// </summary>
    private void ToggleLoading(bool isShowLoading, bool isShow)
    {
        if (!isShowLoading)
        {
            return;
        }
        loadingRequests += isShow ? 1 : -1;
        // Shows on the step from 0 to 1 and hides on the step from 1 to 0: two overlapping
        // requests show it when the first starts and hide it when the second ends. The count
        // changes even while MainMenuController.instance is null.
        if (MainMenuController.instance != null && (isShow ? loadingRequests == 1 : loadingRequests == 0))
        {
            MainMenuController.instance.ToggleScreen(ScreenType.LOADING, isShow, false);
        }
    }

    /// <summary>
    /// Downloads an image once per cache name and url; the callback gets null when it fails.
    /// </summary>
    public void DownloadImage(string url, string cacheName, Action<Texture2D> callBack)
    {
        // A hit needs the same url and a live texture; the callback then runs synchronously inside
        // this call.
        if (imageCache.TryGetValue(cacheName, out KeyValuePair<string, Texture2D> cached) && cached.Key == url && cached.Value != null)
        {
            callBack?.Invoke(cached.Value);
            return;
        }
        // Two calls for the same name before the first finishes both download, and the later
        // result overwrites the cache.
        StartCoroutine(Download(url, cacheName, callBack));
    }

    private IEnumerator Download(string url, string cacheName, Action<Texture2D> callBack)
    {
        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(url))
        {
            www.timeout = (int)GameConstants.API_TIME_OUT_LIMIT;
            yield return www.SendWebRequest();
            Texture2D texture = null;
            if (www.result == UnityWebRequest.Result.Success)
            {
                texture = DownloadHandlerTexture.GetContent(www);
                // Only successes are cached; a failure keeps any older entry, and the callback
                // gets null.
                imageCache[cacheName] = new KeyValuePair<string, Texture2D>(url, texture);
            }
            else
            {
                Debug.LogError("Image download failed: " + url + " " + www.error);
            }
            callBack?.Invoke(texture);
        }
    }

    /// <summary>
    /// Asks the server behind url to end this user's sessions on the given tables.
    /// </summary>
    public void ClosePreviousTableSessions(string[] tableIds, string url)
    {
        if (tableIds == null)
        {
            return;
        }
        PreviousTableSessionData data = new PreviousTableSessionData();
        data.tableIds = tableIds;
        data.userId = GlobalGameManager.USER_ID + "";
        // Sends with no callback, no loading screen and no error display. The url comes from the
        // caller, not GAME_URLS, and requestCode only labels the log lines. The same retry rules
        // apply.
        StartCoroutine(PostRequest(new APIRequests { url = url, pdata = Encoding.UTF8.GetBytes(JsonMapper.ToJson(data)), requestCode = RequestType.UpdateSessionTables }, false));
    }
}
