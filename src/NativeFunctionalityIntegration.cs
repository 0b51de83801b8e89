/*
 * Bundles the app's calls into the native plugin and Unity's Android permission API on one lazily
 * found scene component. On the first launch, Awake walks a stack of Android permissions one at a
 * time: each request leaves the app, and OnApplicationFocus resumes the walk when focus returns,
 * until the stack is empty. Web pages open in a prefab-based web view that is recreated for each
 * URL. The share methods build a text, sometimes with a screenshot, for the native share sheet.
 * Picked or captured images are scaled to at most 400 pixels wide and handed to the callback
 * stored by the latest pick request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;

using Random = UnityEngine.Random;

using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;
using Sprite = UnityEngine.Sprite;
using Debug = UnityEngine.Debug;
using Permission = UnityEngine.Android.Permission;
using Texture2D = UnityEngine.Texture2D;

public class NativeFunctionalityIntegration : MonoBehaviour
{
    public GameObject webViewPrefab;
    public GameObject webCamPrefab;

    WebView webViewObject;
    #region Singleton
    public static NativeFunctionalityIntegration _instance;
    public static NativeFunctionalityIntegration SharedInstance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(NativeFunctionalityIntegration)) as NativeFunctionalityIntegration;
            }
            return _instance;
        }
    }
    #endregion

    /// <summary>
    /// These share options are hidden from every share sheet; the array is empty by default, so
    /// nothing is excluded unless it is set in the inspector.
    /// </summary>
    [SerializeField]
    [Header("Share Sheet Properties")]
    private eShareOptions[] m_excludedOptions = new eShareOptions[0];
    /// <summary>
    /// True only while the first-launch permission walk is running; OnApplicationFocus checks it
    /// before asking again.
    /// </summary>
    private bool isItPermissionTime;
    private string nextPermission;
    Stack<string> permissions = new Stack<string>();
    public GameObject mainCanvas;

    void Start()
    {
    }

    /// <summary>
    /// Starts the camera on a temporary copy of the prefab and destroys that copy after 2 seconds.
    /// </summary>
    IEnumerator CameraPermission()
    {
        var webCam = Instantiate(webCamPrefab);
        webCam.GetComponent<WebCamera>().StartCamera();
        yield return new WaitForSeconds(2f);
        Destroy(webCam);

    }

    private void Awake()
    {
        // The key only records that the walk has started once, and its stored value is not read
        // here. Later launches therefore skip the requests even if some permissions were denied.
        if (PlayerPrefs.HasKey("writeexternalpermission") == false)
        {
            OpenAllPermissions();
            PlayerPrefs.SetInt("writeexternalpermission", 2);
        }
    }

    void OpenAllPermissions()
    {
        isItPermissionTime = true;
        CreatePermissionList();
    }

    void CreatePermissionList()
    {

        // A stack reverses the order: SMS read is asked first and external storage write last.
        permissions = new Stack<string>();
        permissions.Push(Permission.ExternalStorageWrite);
        permissions.Push(Permission.Camera);
        permissions.Push("android.permission.RECEIVE_SMS");
        permissions.Push("android.permission.READ_SMS");
        AskForPermissions();
    }
    void AskForPermissions()
    {
        // kill the recursion if there is no more permissions to ask
        if (permissions == null || permissions.Count <= 0)
        {
            isItPermissionTime = false;
            return;
        }

        nextPermission = permissions.Pop();
        if (nextPermission == null)
        {
            isItPermissionTime = false;
            return;
        }

        // After a request this call returns without recursing, and the next permission is taken
        // only when OnApplicationFocus sees focus return after the system dialog. Permissions that
        // are already granted are skipped by recursing at once.
        if (!Permission.HasUserAuthorizedPermission(nextPermission))
        {
            Permission.RequestUserPermission(nextPermission);

        }
        else
        {
            if (isItPermissionTime)
                AskForPermissions();
        }
        Debug.Log("Unity>> permission " + nextPermission + "  status ;" + Permission.HasUserAuthorizedPermission(nextPermission));
    }

    private void OnApplicationFocus(bool focus)
    {
        if (isItPermissionTime && focus)
            AskForPermissions();
    }

    public void ShowToastMessage(string msg)
    {
        NPBinding.UI.ShowToast(msg, eToastMessageLength.LONG);
    }

    public void ShareGameLink()
    {

        string text = "Download the Lordetia Rummy Application From their website https://www.cardtable.example/";

        ShareSheet _shareSheet = new ShareSheet();
        _shareSheet.Text = text;
        _shareSheet.ExcludedShareOptions = m_excludedOptions;
        // The screenshot is attached to the game link and room code shares but not to the referral
        // code share.
        _shareSheet.AttachScreenShot();

        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(_shareSheet, FinishedSharing);
    }

    public void ShareRoomCode(string roomCode)
    {
        string text = "I want to play Lordetia Rummy with you! Please install from https://www.cardtable.example/ and join my table with the room code " + roomCode;

        ShareSheet _shareSheet = new ShareSheet();
        _shareSheet.Text = text;
        _shareSheet.ExcludedShareOptions = m_excludedOptions;
        _shareSheet.AttachScreenShot();

        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(_shareSheet, FinishedSharing);
    }

    private void FinishedSharing(eShareResult _result)
    {

    }

    public void giveRatings()
    {
        if (NPSettings.Utility.RateMyApp.IsEnabled == true)
        {
            NPBinding.Utility.RateMyApp.AskForReviewNow();
        }
    }
    public void CloseWebView()
    {
        UnLoadWebView();
    }

    /// <summary>
    /// Opens the web view.
    /// </summary>
    /// <param name="urlToLoad">URL to load.</param>
    public void OpenWebView(string urlToLoad)
    {
        StartCoroutine(WaitAndLoadUrl(urlToLoad));
    }

    void SetFrame()
    {
    }

    void SetFullScreenFrame()
    {
    }

    /// <summary>
    /// The web view is recreated first, given 0.1 seconds, and then loaded and framed. For example,
    /// at a screen height of 2000 the frame starts 140 pixels down and is 1860 pixels tall across
    /// the full width, leaving the top 7 percent of the screen uncovered.
    /// </summary>
    IEnumerator WaitAndLoadUrl(string urlToLoad)
    {

        LoadWebView();
        yield return new WaitForSeconds(0.1f);
        SetFrame();
        webViewObject.LoadRequest(urlToLoad);

        webViewObject.Frame = new Rect(0, (int)(Screen.height * 0.07f), Screen.width, Screen.height - (int)(Screen.height * 0.07f));
        webViewObject.CanHide = true;

        webViewObject.Show();
    }

    /// <summary>
    /// Waiting for the end of the frame lets ReadPixels capture the fully rendered screen. The
    /// image is then written as PNG to a fixed file under persistent data and its path is reported.
    /// Any exception is caught, and in that case the handler is not called.
    /// </summary>
    IEnumerator saveScreenshotToSDCard(System.Action<string> completionHandler)
    {
        yield return new WaitForEndOfFrame();
        try
        {
            Texture2D myImage = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            myImage.ReadPixels(new UnityEngine.Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
            byte[] pngShot = myImage.EncodeToPNG();
            Destroy(myImage);
            string filePath = Path.Combine(Application.persistentDataPath, "myImage.png");
            File.WriteAllBytes(filePath, pngShot);
            completionHandler(filePath);
        }
        catch (Exception)
        {
        }
    }

    public void TakeScreenShot()
    {
        StartCoroutine(TakeSnapshot(Screen.width, Screen.height));
    }

    /// <summary>
    /// Holds only the newest snapshot; TakeSnapshot destroys the previous texture before replacing
    /// it, so old captures are freed.
    /// </summary>
    Texture2D myImage;
    // takes the snapshot of the game
    public IEnumerator TakeSnapshot(int width, int height)
    {
        yield return new WaitForEndOfFrame();
        Texture2D imageTexture = new Texture2D(width, height, TextureFormat.RGB24, true);
        imageTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        // Apply the changes
        imageTexture.Apply();
        if (myImage != null)
        {
            Destroy(myImage);
        }
        myImage = imageTexture;
    }

    public void PlayVideoFromURL(string m_videoURL)
    {
        NPBinding.MediaLibrary.PlayVideoFromURL(URL.URLWithString(m_videoURL), PlayVideoFinished);
    }

    private void PlayVideoFinished(VoxelBusters.NativePlugins.ePlayVideoFinishReason _reason)
    {
    }

    #region gallary and image loader functionality
    /// <summary>
    /// There is one shared slot, so a new pick request replaces the callback and only the latest
    /// caller receives the image.
    /// </summary>
    Action<Sprite> imagePickCallBackMethod;
    public void ChoosePhotoFromGallary(Action<Sprite> callBackMethod)
    {
        imagePickCallBackMethod = callBackMethod;
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.MediaLibrary.PickImage(eImageSource.ALBUM, 1f, imageLoaded);
    }

    public void LoadImageFromGallary(Action<Sprite> callBackMethod)
    {
        imagePickCallBackMethod = callBackMethod;
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.MediaLibrary.PickImage(eImageSource.ALBUM, 1f, imageLoaded);
    }
    public void TakeImageFromCamera(Action<Sprite> callBackMethod)
    {
        imagePickCallBackMethod = callBackMethod;
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.MediaLibrary.PickImage(eImageSource.CAMERA, 1f, imageLoaded);
    }
   
   
    /// <summary>
    /// A null image returns without calling back, whatever the finish reason was.
    /// </summary>
    public void imageLoaded(ePickImageFinishReason _reason, Texture2D _image)
    {
        if (_image == null)
            return;

        // Images 400 pixels wide or more are scaled to 400 wide with the same aspect ratio, and
        // narrower ones keep their size. For example, 1200 by 900 gives a factor of 3 and a result
        // of 400 by 300.
        float factor = 1;
        if (_image.width >= 400)
        {
            factor = _image.width / 400f;
        }
        _image = Resize(_image, (int)(_image.width / factor), (int)(_image.height / factor));
        
        
        var createdSprite = Sprite.Create(_image, new Rect(0, 0, _image.width, _image.height), new Vector2(0f, 0f));
        if (imagePickCallBackMethod != null)
        {
            imagePickCallBackMethod(createdSprite);
        }
    }

    /// <summary>
    /// Scales on the GPU by blitting into a temporary render texture with point filtering and
    /// reading the result back. It changes the filter mode of the source, and it resets the active
    /// render texture to null rather than to its previous value.
    /// </summary>
    public static Texture2D Resize(Texture2D source, int newWidth, int newHeight)
    {
        source.filterMode = FilterMode.Point;
        RenderTexture rt = RenderTexture.GetTemporary(newWidth, newHeight);
        rt.filterMode = FilterMode.Point;
        RenderTexture.active = rt;
        Graphics.Blit(source, rt);
        Texture2D nTex = new Texture2D(newWidth, newHeight);
        nTex.ReadPixels(new Rect(0, 0, newWidth, newHeight), 0, 0);
        nTex.Apply();
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(rt);

        return nTex;
    }
    #endregion


    /// <summary>
    /// At most one web view exists, because any previous one is destroyed before a new copy of the
    /// prefab is made.
    /// </summary>
    void LoadWebView()
    {
        UnLoadWebView();
        webViewObject = Instantiate(webViewPrefab, Vector3.zero, Quaternion.identity).GetComponent<WebView>();

    }

    public void UnLoadWebView()
    {
        Debug.Log("Enter inUnload");
        if (webViewObject != null)
        {
            Debug.Log("Destroying webView ");
            // The plugin's own Destroy runs before the game object is destroyed, and the reference
            // is then cleared so that a second call does nothing.
            webViewObject.Destroy();
            Destroy(webViewObject.gameObject);
            webViewObject = null;
        }
    }

    public void ShareRefferalCode(string referralCode)
    {
        Debug.Log("Enter in Share refferal code");

        string text = "Download the Lordetia Rummy and use my code " + referralCode + " for signup to win free bonus. https://www.cardtable.example/";

        Debug.LogError(text);
        ShareSheet _shareSheet = new ShareSheet();

        _shareSheet.Text = text;
        _shareSheet.ExcludedShareOptions = m_excludedOptions;

        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(_shareSheet, FinishedSharing);
    }     

    public Texture2D ParseFilePath(string filePath,string fileName)
    {
        return null;
    }
}
