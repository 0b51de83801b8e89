/*
 * Runs a KYC form for one of two ID kinds, chosen from the menu controller's index when the screen
 * starts. Start sets the labels, the input type and the photo slots' button listeners, then hides
 * the loading screen after a one-second wait. Each upload or capture button stores a slot name in
 * imageName before asking the native layer for an image, and the shared callback reads that name
 * to pick which texture and slot get the result. Submitting checks the name, number and photos,
 * sends them as JSON with base64 PNG images, and the reply either returns to the profile or just
 * shows the server's message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;
public class KYCScript : MonoBehaviour
{
    /// <summary>
    /// Underlying values are 0 and 1, matching the integer index cast in Start, so index 0 selects
    /// Aadhaar and 1 selects PAN.
    /// </summary>
    public enum IDType
    {
        Aadhaar, PAN
    }

    public IDType idType;

    public Text headingText;
    public Transform frontPhoto;
    public Transform backPhoto;
    public Text numberLabel;
    public InputField numberField;
    public InputField nameField;

    /// <summary>
    /// These strings are bound into the button listeners and also used as case labels in
    /// OnImageLoadedFromGallary, so changing only one side sends images to the default branch.
    /// </summary>
    const string ADHAR_FRONT = "aadhaar_front";
    const string ADHAR_BACK = "aadhaar_back";
    const string PAN_FRONT = "pan_front";

    private void Start()
    {
        Init((IDType)MainMenuController.instance.currentKYCIndex);
        StartCoroutine(WaitAndHideLoadingScreen());
    }

    IEnumerator WaitAndHideLoadingScreen()
    {
        // WaitForSeconds uses scaled time, so a time scale of zero would keep the loading screen
        // up.
        yield return new WaitForSeconds(1);
        MainMenuController.instance.ToggleScreen(ScreenType.LOADING, false);
    }
    void Init(IDType type)
    {
        idType = type;
        // Only Aadhaar has a back side, so for PAN the back slot is hidden and gets no listeners.
        backPhoto.gameObject.SetActive(idType == IDType.Aadhaar);

        switch (idType)
        {
            case IDType.Aadhaar:
                headingText.text = "KYC-Aadhar";
                numberLabel.text = "Aadhar Number:";
                numberField.contentType = InputField.ContentType.IntegerNumber;
                // Buttons and labels are found by the child names Upload, Capture and Label under
                // each slot transform.
                frontPhoto.Find("Upload").GetComponent<Button>().onClick.AddListener(() => { LoadImageFromGallery(ADHAR_FRONT); });
                backPhoto.Find("Upload").GetComponent<Button>().onClick.AddListener(() => { LoadImageFromGallery(ADHAR_BACK); });

                // Capture buttons call the same method with isCamera true, so camera and gallery
                // images arrive in the same callback.
                frontPhoto.Find("Capture").GetComponent<Button>().onClick.AddListener(() => { LoadImageFromGallery(ADHAR_FRONT, true); });
                backPhoto.Find("Capture").GetComponent<Button>().onClick.AddListener(() => { LoadImageFromGallery(ADHAR_BACK, true); });
                frontPhoto.Find("Label").GetComponent<Text>().text = "Aadhaar Front";
                break;

            case IDType.PAN:
                headingText.text = "KYC-PAN";
                numberLabel.text = "PAN Number:";
                numberField.contentType = InputField.ContentType.Alphanumeric;
                frontPhoto.Find("Upload").GetComponent<Button>().onClick.AddListener(() => { LoadImageFromGallery(PAN_FRONT); });
                frontPhoto.Find("Capture").GetComponent<Button>().onClick.AddListener(() => { LoadImageFromGallery(PAN_FRONT, true); });
                frontPhoto.Find("Label").GetComponent<Text>().text = "PAN Front";
                break;
        }
    }
    /// <summary>
    /// Both stay null until an image arrives for their slot, and OnSubmitDetails treats null as a
    /// missing photo.
    /// </summary>
    Texture2D frontTex;
    Texture2D backTex;

    /// <summary>
    /// Paths are relative to the slot: the RawImage under Mask/Photo is shown with the texture, and
    /// the Mask/Hide object is turned off.
    /// </summary>
    void ShowPhoto(Transform photoSlot, Texture2D tex)
    {
        photoSlot.Find("Mask/Photo").gameObject.SetActive(true);
        photoSlot.Find("Mask/Photo").GetComponent<RawImage>().texture = tex;
        photoSlot.Find("Mask/Hide").gameObject.SetActive(false);
    }
    #region Public Funtions

    /// <summary>
    /// Also passed as the close callback of the success message in OnServerResponseFound.
    /// </summary>
    public void OnClickOnClose()
    {
        MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true);
        MainMenuController.instance.isShowKYCScreenInProfile = true;
        MainMenuController.instance.ToggleScreen(ScreenType.PLAYER_PROFILE, true);
    }

    public void OnSubmitDetails()
    {
        // Checks return at the first failure, in the order name, number, photos, so one message is
        // shown at a time; a name of 0 or 1 characters fails.
        if (nameField.text.Length < 2)
        {
            MainMenuController.instance.ShowMessage("Please enter valid name.");
            return;
        }

        if (idType == IDType.Aadhaar)
        {
            if (!Utility.IsValidAdharNo(numberField.text))
            {
                MainMenuController.instance.ShowMessage("Please enter valid Aadhaar number.");
                return;
            }
            // Aadhaar needs both front and back images; PAN only needs the front.
            if (frontTex == null || backTex == null)
            {
                MainMenuController.instance.ShowMessage("Please pick both of the document's photos from the gallery.");
                return;
            }
        }
        if (idType == IDType.PAN)
        {
            if (!Utility.IsValidPanNo(numberField.text))
            {
                MainMenuController.instance.ShowMessage("Please enter valid PAN number.");
                return;
            }
            if (frontTex == null)
            {
                MainMenuController.instance.ShowMessage("Please pick document's photo from the gallery.");
                return;
            }
        }

        UpdateKYCData data = new UpdateKYCData();
        // Concatenating with an empty string makes the field a string whatever the type of
        // USER_ID.
        data.userId = "" + GlobalGameManager.USER_ID;
        data.mobile = GlobalGameManager.instance.GetPlayerPersonalDetails().mobileNo;
        // Only the fields for the chosen ID type are filled; the others are left unset on the data
        // object.
        if (idType == IDType.Aadhaar)
        {
            data.aadharUserName = nameField.text;
            data.aadharNo = numberField.text;
            // PNG bytes are base64-encoded so each image travels as a plain string inside the JSON
            // body.
            data.aadharFrontImg = Convert.ToBase64String(frontTex.EncodeToPNG());
            data.aadharBackImg = Convert.ToBase64String(backTex.EncodeToPNG());
        }
        else
        {
            data.panUserName = nameField.text;
            data.panNo = numberField.text;
            data.panImg = Convert.ToBase64String(frontTex.EncodeToPNG());
        }

        string jsonString = JsonMapper.ToJson(data);

        // The loading screen raised here is removed in OnServerResponseFound on every path except
        // the unhandled request code.
        MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true);
        Debug.Log(GameConstants.GAME_URLS[(int)RequestType.SetKycDetails]);

        WebServices.instance.SendRequest(RequestType.SetKycDetails, jsonString, true, true, OnServerResponseFound);
    }

    public void OnServerResponseFound(RequestType requestCode, string serverResponse, bool isShowErrorMessage, string errorMessage)
    {
        // A non-empty errorMessage takes priority over any response body.
        if (!string.IsNullOrEmpty(errorMessage))
        {
            // When isShowErrorMessage is false the error is not shown, but the loading screen is
            // still removed below.
            if (isShowErrorMessage)
            {
                if (string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = "Server response not found.";
                }
                MainMenuController.instance.ShowMessage(errorMessage);
            }
            MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING);
            return;
        }

        if (string.IsNullOrEmpty(serverResponse))
        {
            MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING);
            MainMenuController.instance.ShowMessage("Server response not found.");
            return;
        }

        if (requestCode == RequestType.SetKycDetails)
        {
            MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING);

            JsonData jsonData = JsonMapper.ToObject(serverResponse);
            // The reply must be JSON with "message" and "status" keys; once accepted, the close
            // callback returns the player to the profile when the dialog is dismissed.
            if (jsonData["status"].Equals(true))
            {
                MainMenuController.instance.ShowMessage(jsonData["message"].ToString(), () => { OnClickOnClose(); });
            }
            // On a non-true status the message is shown without that callback, and the screen stays.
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

    string imageName = "";

    /// <summary>
    /// The native callback receives only the sprite, so the target slot name is kept in a field for
    /// OnImageLoadedFromGallary to read.
    /// </summary>
    void LoadImageFromGallery(string name, bool isCamera = false)
    {
        imageName = name;
        if (isCamera)
        {
            NativeFunctionalityIntegration.SharedInstance.TakeImageFromCamera(OnImageLoadedFromGallary);
        }
        else
        {
            NativeFunctionalityIntegration.SharedInstance.LoadImageFromGallary(OnImageLoadedFromGallary);
        }
    }

    /// <summary>
    /// Despite the name, this also receives camera images; the Aadhaar front and PAN front cases
    /// both fill frontTex and the front slot.
    /// </summary>
    void OnImageLoadedFromGallary(Sprite image)
    {
        switch (imageName)
        {
            case ADHAR_FRONT:
                frontTex = image.texture;
                ShowPhoto(frontPhoto, image.texture);
                break;

            case ADHAR_BACK:

                ShowPhoto(backPhoto, image.texture);
                backTex = image.texture;
                break;

            case PAN_FRONT:
                ShowPhoto(frontPhoto, image.texture);
                frontTex = image.texture;
                break;
            // Any other name leaves both textures and slots unchanged.
            default:
                Debug.LogError("Un hnadled image name   --->  " + imageName);
                break;
        }
    }
    #endregion
}
