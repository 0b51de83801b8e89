/*
 * Leads the player through identity verification: choose Aadhaar or PAN, enter the ID number and
 * then the name, choose camera or gallery, capture one image for PAN or front and back for
 * Aadhaar, preview, and submit. The screens are GameObjects in screens, indexed by KYCScreen
 * value; ShowScreen activates one, stops the camera on leaving capture, and fills in the new
 * screen. Inputs build up in idNumber, idName, the textures and updateKYCData, which
 * OnSubmitDetails sends as a SetKycDetails request. OnServerResponseFound removes the loading
 * screen and shows the server message.
 */
using UnityEngine;
using UnityEngine.UI;

public class KYCVerification : MonoBehaviour
{
    [Header("Field Popup...")]
    public Text fieldHeading;
    public InputField fieldInput;
    /// <summary>
    /// False while the ID number is being asked for and true once it is accepted; the single
    /// FieldPopup screen switches wording and validation on this flag.
    /// </summary>
    public bool isEnteringName;

    [Header("Capture Screen...")]
    public Text captureHeading;
    public Text captureBtText;
    public RawImage capturedImage;
    public GameObject hideCapture;
    public Button continueButton;

    [Header("Preview Screen...")]
    public Text previewIDNumber;
    public Text previewIDName;
    public Text previewIDLabel;
    public Text photoLabelText;
    public RawImage front;
    public RawImage back;
    public Image img;

    /// <summary>
    /// Values come from the int passed to OnSelectID: 0 gives Aadhaar and 1 gives PAN; the name
    /// also appears in headings and messages through ToString.
    /// </summary>
    public enum IDType
    {
        Aadhaar,
        PAN
    }

    /// <summary>
    /// Each value is used as an index into screens, so the inspector order of that array must
    /// follow this declaration order.
    /// </summary>
    private enum KYCScreen
    {
        SelectID,
        FieldPopup,
        CaptureType,
        CaptureScreen,
        Preview
    }

    public GameObject[] screens;
    private string idNumber;
    private string idName;
    private string imageName;

    public bool useCamera;

    /// <summary>
    /// 0 while the Aadhaar front is being captured and 1 for the back; OnClickOnContinue raises it
    /// to 2 after the back, which opens the preview.
    /// </summary>
    [SerializeField]
    private int adharImgIndex;

    [SerializeField]
    private int fieldEnterIndex;

    private Texture2D adharFrontTex;
    private Texture2D adharBackTex;
    private Texture2D panTex;

    private UpdateKYCData updateKYCData;
    private PlayerPersonalDetails playerPersonalDetails;

    /// <summary>
    /// Stored in imageName before a gallery request so that the callback knows which texture to
    /// fill.
    /// </summary>
    private const string ADHAR_FRONT = "aadhaar_front";
    private const string ADHAR_BACK = "aadhaar_back";
    private const string PAN_FRONT = "pan_front";


    public IDType idType;

    public static KYCVerification instance;

    private void Start()
    {
        // Init reads mobileNo from these details, so they must be fetched first.
        playerPersonalDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();
        Init();
        // The profile shows the loading screen before opening this one (PlayerProfileManager.OnIDSelect).
        MainMenuController.instance.ToggleScreen(ScreenType.LOADING, false);
    }

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Clears previous entries and prepares the request with the user id and mobile number. It then
    /// opens the field popup straight away: currentKYCIndex 0 selects Aadhaar and any other value
    /// selects PAN.
    /// </summary>
    private void Init()
    {
        idNumber = "";
        idName = "";
        adharImgIndex = 0;
        isEnteringName = false;
        ShowScreen(KYCScreen.SelectID);

        updateKYCData = new UpdateKYCData();
        updateKYCData.userId = GlobalGameManager.USER_ID + "";
        updateKYCData.mobile = playerPersonalDetails.mobileNo;

        OnSelectID(MainMenuController.instance.currentKYCIndex == 0 ? 0 : 1);
    }

    private void ShowScreen(KYCScreen type)
    {
        for (int i = 0; i < screens.Length; i++)
        {
            screens[i].SetActive(i == (int)type);
        }
        // Leaving the capture screen for any other screen stops the webcam; the null check covers
        // a scene where WebCamera has not set its instance.
        if (type != KYCScreen.CaptureScreen)
        {
            if (WebCamera.instance != null)
            {
                WebCamera.instance.StopCamera();
            }
        }

        switch (type)
        {
            case KYCScreen.FieldPopup:
                InitFieldPopup(idType);
                break;
            case KYCScreen.CaptureType:
                // Relies on a child object named "Heading" under the capture-type screen.
                screens[(int)type].transform.Find("Heading").GetComponent<Text>().text = "Choose how to submit your " + idType + " card";
                break;
            case KYCScreen.CaptureScreen:
                InitCaptureScreen(idType);
                break;
            case KYCScreen.Preview:
                InitPreviewScreen(idType);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Clears the input on every call. The ID step restricts Aadhaar to integer input and PAN to
    /// alphanumeric input, and the name step allows standard text.
    /// </summary>
    private void InitFieldPopup(IDType type)
    {
        fieldInput.text = "";
        if (isEnteringName)
        {
            fieldHeading.text = (type == IDType.Aadhaar ? "Please enter your name as shown on your Aadhaar Card" : "Please enter your name as shown on your PAN Card");
            fieldInput.contentType = InputField.ContentType.Standard;
            fieldInput.placeholder.GetComponent<Text>().text = "Enter Name";
        }
        else
        {
            fieldHeading.text = (type == IDType.Aadhaar ? "Please Enter Your 12 Digit Aadhaar Number" : "Please Enter Your PAN Number");
            fieldInput.contentType = (type == IDType.Aadhaar ? InputField.ContentType.IntegerNumber : InputField.ContentType.Alphanumeric);
            fieldInput.placeholder.GetComponent<Text>().text = "Enter ID Number";
        }
    }

    /// <summary>
    /// Hides any previous image and disables Continue until an image arrives. The camera is started
    /// only for the front image; when Continue returns here for the back, ShowScreen does not stop
    /// the camera because the target is this screen, so it is still playing.
    /// </summary>
    private void InitCaptureScreen(IDType type)
    {
        capturedImage.texture = null;
        capturedImage.transform.localScale = Vector3.zero;
        hideCapture.SetActive(true);
        continueButton.interactable = false;

        if (useCamera)
        {
            captureBtText.text = "Capture New Image";
            if (adharImgIndex == 0)
            {
                WebCamera.instance.StartCamera();

            }
        }
        else
        {
            captureBtText.text = "Upload New Image";
            screens[(int)KYCScreen.CaptureScreen].transform.Find("Camera/Preview").gameObject.SetActive(false);
        }

        switch (type)
        {
            case IDType.Aadhaar:
                captureHeading.text = (useCamera ? "Capture " : "Upload ") + (adharImgIndex == 0 ? "front " : "back ") + "side of your Aadhaar Card";
                break;
            case IDType.PAN:
                captureHeading.text = (useCamera ? "Capture " : "Upload ") + "front side of your PAN Card";
                break;
        }
    }

    /// <summary>
    /// The back photo slot is shown only for Aadhaar, so for PAN only the front texture is
    /// assigned.
    /// </summary>
    private void InitPreviewScreen(IDType type)
    {
        previewIDNumber.text = idNumber;
        previewIDName.text = idName;
        previewIDLabel.text = (type == IDType.Aadhaar ? "Aadhaar No. :-" : "PAN No. :-");

        photoLabelText.text = (type == IDType.Aadhaar ? "Aadhaar Front :-" : "PAN Frontl");
        screens[(int)KYCScreen.Preview].transform.Find("Photos/Back").gameObject.SetActive(type == IDType.Aadhaar);

        if (type == IDType.Aadhaar)
        {
            front.texture = adharFrontTex;
            back.texture = adharBackTex;
        }
        else
        {
            front.texture = panTex;
        }
    }

    public void OnSelectID(int id = 0) /*0 = aadhaar, 1 = PAN*/
    {
        idType = (IDType)id;
        ShowScreen(KYCScreen.FieldPopup);
    }

    /// <summary>
    /// Called twice per ID. The first call validates the number with the Utility check for the
    /// chosen ID, stores it, sets isEnteringName and reopens the popup for the name. The second
    /// requires a non-empty name and moves on to choosing the capture type. Invalid input shows a
    /// message and keeps the popup open.
    /// </summary>
    public void OnFieldSubmit()
    {
        bool isCorrentFormat = false;

        if (isEnteringName)
        {
            isCorrentFormat = fieldInput.text.Length > 0;
        }
        else
        {
            isCorrentFormat = (idType == IDType.Aadhaar ? Utility.IsValidAdharNo(fieldInput.text) : Utility.IsValidPanNo(fieldInput.text));
        }

        if (!isCorrentFormat)
        {
            if (isEnteringName)
            {
                MainMenuController.instance.ShowMessage("Please enter valid name.");
            }
            else
            {
                MainMenuController.instance.ShowMessage("Please enter valid " + idType + " number.");
            }
            return;
        }

        if (isEnteringName)
        {
            idName = fieldInput.text;
            ShowScreen(KYCScreen.CaptureType);
        }
        else
        {
            idNumber = fieldInput.text;
            isEnteringName = true;
            ShowScreen(KYCScreen.FieldPopup);
        }
    }

    public void OnSelectCaptureType(bool isCamera)
    {
        useCamera = isCamera;
        ShowScreen(KYCScreen.CaptureScreen);
    }

    /// <summary>
    /// The camera path copies the current frame into the texture for the current side and shows it
    /// immediately. The gallery path records which image is wanted and returns, leaving display and
    /// enabling Continue to the gallery callback.
    /// </summary>
    public void OnClickOnCapture()
    {
  
        Texture2D tex = null;

        switch (idType)
        {
            case IDType.Aadhaar:
                if (adharImgIndex == 0)
                {
                    if (useCamera)
                    {
                        WebCamera.instance.TakePic(out adharFrontTex);
                        tex = adharFrontTex;
                    }
                    else
                    {
                        LoadImageFromGallery(ADHAR_FRONT);
                        return;
                    }
                }
                else
                {
                    if (useCamera)
                    {
                        WebCamera.instance.TakePic(out adharBackTex);
                        tex = adharBackTex;
                    }
                    else
                    {
                        LoadImageFromGallery(ADHAR_BACK);
                        return;
                    }
                }
                break;
            case IDType.PAN:
                {
                    if (useCamera)
                    {
                        WebCamera.instance.TakePic(out panTex);
                        tex = panTex;
                    }
                    else
                    {
                        LoadImageFromGallery(PAN_FRONT);
                        return;
                    }
                }
                break;
        }
        
        // tex is assigned only in the camera branches, because the gallery branches have already
        // returned.
        if (useCamera)
        {
            capturedImage.texture = tex;
            capturedImage.transform.localScale = Vector3.one;
            continueButton.interactable = true;
            hideCapture.SetActive(false);
        }
    }

    /// <summary>
    /// Encodes the current texture as PNG, then Base64, into the matching request field. For
    /// Aadhaar the index advances: after the front (0 to 1) the capture screen reopens for the
    /// back, and after the back (1 to 2) the preview opens. PAN goes straight to the preview.
    /// </summary>
    public void OnClickOnContinue()
    {
        switch (idType)
        {
            case IDType.Aadhaar:
                // A switch body is one scope, so the PAN case below can assign imgData without
                // declaring it again.
                byte[] imgData = null;
                if (adharImgIndex == 0)
                {
                    imgData = adharFrontTex.EncodeToPNG();
                    updateKYCData.aadharFrontImg = System.Convert.ToBase64String(imgData);
                }
                else
                {
                    imgData = adharBackTex.EncodeToPNG();
                    updateKYCData.aadharBackImg = System.Convert.ToBase64String(imgData);
                }

                adharImgIndex++;

                if (adharImgIndex > 1)
                {
                    ShowScreen(KYCScreen.Preview);
                }
                else
                {
                    ShowScreen(KYCScreen.CaptureScreen);
                }
                break;
            case IDType.PAN:
                imgData = panTex.EncodeToPNG();
                updateKYCData.panImg = System.Convert.ToBase64String(imgData);

                ShowScreen(KYCScreen.Preview);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The name and number go into the Aadhaar or PAN fields according to idType, and the image
    /// fields were filled earlier by OnClickOnContinue. The loading screen is shown before sending,
    /// and the response handler removes it.
    /// </summary>
    public void OnSubmitDetails()
    {
        if (idType == IDType.Aadhaar)
        {
            updateKYCData.aadharUserName = idName;
            updateKYCData.aadharNo = idNumber;
        }
        else
        {
            updateKYCData.panUserName = idName;
            updateKYCData.panNo = idNumber;
        }

        string jasonString = LitJson.JsonMapper.ToJson(updateKYCData);

        MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true);
        WebServices.instance.SendRequest(RequestType.SetKycDetails, jasonString, true, true, OnServerResponseFound);
    }

    public void OnClickOnClose()
    {
        MainMenuController.instance.ToggleScreen(ScreenType.KYC_VERIFICATION);
        // The profile screen was closed when this one opened; opening it again fetches the KYC status.
        MainMenuController.instance.ToggleScreen(ScreenType.PLAYER_PROFILE, true);
    }

    /// <summary>
    /// Errors are checked in order: a non-empty errorMessage, then an empty response, then the
    /// request type. Each handled path removes the loading screen before showing any message.
    /// </summary>
    public void OnServerResponseFound(RequestType requestCode, string serverResponse, bool isShowErrorMessage, string errorMessage)
    {
        if (!string.IsNullOrEmpty(errorMessage))
        {
            if (isShowErrorMessage)
            {
                if (string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = "Server response not found.";
                }
                MainMenuController.instance.ShowMessage(errorMessage);
            }
            MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING, false, false);
            return;
        }
        if (string.IsNullOrEmpty(serverResponse))
        {
            MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING, false, false);
            MainMenuController.instance.ShowMessage("Server response not found.");
            return;
        }
        if (requestCode == RequestType.SetKycDetails)
        {
            MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING, false, false);
            LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(serverResponse);
            // Once accepted, closing the message closes the KYC screen and refreshes the status;
            // a refusal is shown once and leaves the screen open.
            if (jsonData["status"].Equals(true))
            {
                MainMenuController.instance.ShowMessage(jsonData["message"].ToString(), () =>
                {
                    OnClickOnClose();
                });
            }
            else
            {
                MainMenuController.instance.ShowMessage(jsonData["message"].ToString());
            }
        }
        else
        {
            Debug.LogError("Unhandled Server response " + requestCode);
        }
    }

    public void OnImageLoadedFromGallary(string imagePath)
    {
        Sprite imgSprite = null;
        Debug.LogError("imageName = " + imageName);
        capturedImage.texture = imgSprite.texture;
        capturedImage.transform.localScale = Vector3.one;
        switch (imageName)
        {
            case ADHAR_FRONT:
                adharFrontTex = imgSprite.texture;
                break;
            case ADHAR_BACK:
                adharBackTex = imgSprite.texture;
                break;
            case PAN_FRONT:
                panTex = imgSprite.texture;
                break;
            default:
                Debug.LogError("Un hnadled image name   --->  " + imageName);
                break;
        }
        continueButton.interactable = true;
        hideCapture.SetActive(false);
    }

    /// <summary>
    /// The tag must be set before the request, since the callback routes the picked image by
    /// imageName.
    /// </summary>
    private void LoadImageFromGallery(string name)
    {
        imageName = name;
        NativeFunctionalityIntegration.SharedInstance.LoadImageFromGallary(OnImageLoadedFromGallary);
    }

    /// <summary>
    /// Shows the picked image, stores its texture in the slot named by imageName, and then enables
    /// Continue.
    /// </summary>
    private void OnImageLoadedFromGallary(Sprite image)
    {
        Debug.LogError("imageName = " + imageName);
        capturedImage.texture = image.texture;
        capturedImage.transform.localScale = Vector3.one;
        switch (imageName)
        {
            case ADHAR_FRONT:
                adharFrontTex = image.texture;
                break;
            case ADHAR_BACK:
                adharBackTex = image.texture;
                break;
            case PAN_FRONT:
                panTex = image.texture;
                break;
            default:
                Debug.LogError("Un hnadled image name   --->  " + imageName);
                break;
        }
        continueButton.interactable = true;
        hideCapture.SetActive(false);
    }

}
