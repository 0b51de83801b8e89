/*
 * Backs the player profile screen. It loads the player's details and fills the profile,
 * bank-detail and KYC sub-screens, checks and uploads profile edits, bank details and password
 * changes, and swaps the profile picture. Start subscribes to the records-updated event and then
 * asks MainMenuController to fetch records; the event handler fills the fields and chains a KYC
 * details request. Server replies for GetKycDetails, SetKycDetails and ChangePassword all come
 * back through OnServerResponseFound. Profile uploads are multipart forms polled by a coroutine
 * that drives the progress bar. The loading overlay is turned on before each request and off when
 * its reply is handled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;
using System.IO;
using DG.Tweening;

public class PlayerProfileManager : MonoBehaviour
{
    /// <summary>
    /// Points at the enabled manager: it is set in OnEnable and cleared in OnDisable, so it is null
    /// while the screen is inactive.
    /// </summary>
    public static PlayerProfileManager instance;

    /// <summary>
    /// Replaced on each successful GetKycDetails reply. OnIDSelect reads its Aadhaar and PAN
    /// statuses, so it must hold a value before an ID button is pressed.
    /// </summary>
    public KYCStatus kycStatus;
    public GameObject[] subScreens;

    public Image profileImage;
    public Text[] gamePointsText;
    public Text coinsText;
    public Text refferalCodeText;
    public Text headerText;
    public GameObject changePasswordPopUp;

    public InputField userNameInputField;
    public InputField emailIdInputField;
    public InputField mobileNoInputField;
    public Dropdown countrySelectionDropDown;
    public Image progressBarImage;


    /// <summary>
    /// 512000 bytes is 500 × 1024, which matches the "500 KB" limit shown to the user.
    /// </summary>
    private const float MAX_FILE_SIZE = 512000f;
    public Text username;
    public Text mobileNumber;
    public Text emailId;

    public GameObject[] screens;
    public Color pendingColor;
    public Color approvedColor;
    public Color rejectColor;

    [Header("Update Profile...")]
    public InputField firstNameField;
    public InputField lastNameField;
    public InputField dobField;
    public InputField cityField;
    public InputField pincodeField;
    public Dropdown genderDropDown;
    public Dropdown stateDropDown;
    public GameObject virtualNumpad;

    /// <summary>
    /// Local copy of the global player details. It is refreshed on every records update and written
    /// back to GlobalGameManager after a successful profile upload.
    /// </summary>
    private PlayerPersonalDetails playerPersonalDetails;
    /// <summary>
    /// Dropdown option texts in order, placeholder included, so IndexOf on this list gives the
    /// dropdown index directly.
    /// </summary>
    List<string> states = new List<string>();

    /// <summary>
    /// Shared by both arrow handlers; ShowScreen itself never changes it.
    /// </summary>
    public int currentScreenIndex;

    /// <summary>
    /// Slash-separated list of state names that InitStateDropDown splits into dropdown options.
    /// </summary>
    private const string AllStates = "Andaman and Nicobar Islands/Arunachal Pradesh/Bihar/Chandigarh/Chhattisgarh" +
        "/Dadar and Nagar Haveli/Daman and Diu/Delhi/Lakshadweep/Puducherry/Goa/Gujarat/Haryana/Himachal" +
        " Pradesh/Jammu and Kashmir/Jharkhand/Kerala/Madhya Pradesh/Maharashtra/Manipur/Meghalaya/Mizoram/Punjab" +
        "/Rajasthan/Tamil Nadu/Tripura/Uttar Pradesh/Uttarakhand/West Bengal";
    /// <summary>
    /// Registers this component as the reachable instance only while it is enabled.
    /// </summary>
    private void OnEnable()
    {
        instance = this;
    }

    private void OnDisable()
    {
        instance = null;
    }

    /// <summary>
    /// Unsubscribes here rather than in OnDisable, matching the subscription in Start, so the
    /// handler stays attached while the screen is hidden.
    /// </summary>
    private void OnDestroy()
    {
        GlobalGameManager.UserRecordsUpdated_Event -= OnPlayerDataUpdated;
    }

    // Use this for initialization
    void Start()
    {
        // Subscribes before UpdateData starts the fetch, so the update event cannot fire before
        // the handler is attached.
        GlobalGameManager.UserRecordsUpdated_Event += OnPlayerDataUpdated;
        ToggleChangePasswordPopUp(false);
        InitStateDropDown();
        playerPersonalDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();
        UpdateData();
        // The main menu flag picks the first screen: index 1 is the KYC verification view and 0 is
        // the plain profile.
        if (MainMenuController.instance.isShowKYC)
        {
            ShowScreen(1);
        }
        else
        {
            ShowScreen(0);
        }
        // A picture downloaded earlier is shown at once, since it is already in the global field.
        if (GlobalGameManager.playerProfileImage != null)
        {
            OnProfileDownloaded();
        }
        // The flag is cleared before use so the jump happens once; OnClickOnArrow(true) moves from
        // the current index to the next screen.
        if (MainMenuController.instance.isShowKYCScreenInProfile)
        {
            MainMenuController.instance.isShowKYCScreenInProfile = false;
            OnClickOnArrow(true);
        }

    }

    /// <summary>
    /// Option 0 is always the "Select State" placeholder, so real states start at index 1 and
    /// OnClickOnUpdateProfile2 treats value 0 as no state chosen.
    /// </summary>
    private void InitStateDropDown()
    {
        stateDropDown.ClearOptions();
        List<string> list = new List<string>();
        list.Add("Select State");
        string[] states = AllStates.Split('/');
        for (int i = 0; i < states.Length; i++)
        {
            list.Add(states[i]);
        }
        this.states = list;
        stateDropDown.AddOptions(list);
    }

    /// <summary>
    /// Opens the shared numpad and sets its mode, hint, result callback and limit for the requested
    /// field. Any other type string shows the numpad without setting it up.
    /// </summary>
    public void ShowVirtualNumpad(string type)
    {
        virtualNumpad.SetActive(true);
        switch (type)
        {
            case "mobile":
                // 9999999999 is the largest ten-digit number, which matches the ten-character
                // check in SetMobileText.
                virtualNumpad.GetComponent<VirtualNumPad>().Init(VirtualKeyboardType.Amount, "Enter mobile number", SetMobileText, 9999999999);
                break;
            case "dob":
                virtualNumpad.GetComponent<VirtualNumPad>().Init(VirtualKeyboardType.Birthdate, "DD-MM-YYYY", SetBirthdateText, -1);
                break;
            case "pincode":
                virtualNumpad.GetComponent<VirtualNumPad>().Init(VirtualKeyboardType.Amount, "Enter pincode", SetPincodeText, 999999);
                break;
        }
    }

    /// <summary>
    /// Numpad callback for birth dates in DD-MM-YYYY form. The date is checked and written to
    /// dobField only when all checks pass; otherwise a message is shown and the field is left
    /// unchanged.
    /// </summary>
    public void SetBirthdateText(string value)
    {
        if (value.Length != 10)
        {
            MainMenuController.instance.ShowMessage("Please enter valid date of birth");
            return;
        }
        // "15-08-1990" has length 10 and splits into "15", "08" and "1990". Day 15 is within 1–31
        // and month 8 is within 1–12, so it is accepted if the year is not in the future.
        string[] dobArray = value.Split('-');
        if (int.Parse(dobArray[0]) <= 0 || int.Parse(dobArray[0]) > 31)
        {
            MainMenuController.instance.ShowMessage("Please enter valid date");
            return;
        }
        if (int.Parse(dobArray[1]) <= 0 || int.Parse(dobArray[1]) > 12)
        {
            MainMenuController.instance.ShowMessage("Please enter valid Month");
            return;
        }

        // Only an upper bound on the year is checked, against the current year on the device
        // clock.
        if (int.Parse(dobArray[2]) > int.Parse(System.DateTime.Now.ToString("yyyy")))
        {
            MainMenuController.instance.ShowMessage("Please enter valid Year");
            return;
        }
        dobField.text = value;
    }

    /// <summary>
    /// Numpad callback that accepts only a six-character pincode; shorter or longer input leaves
    /// pincodeField as it was.
    /// </summary>
    public void SetPincodeText(string value)
    {
        if (value.Length != 6)
        {
            MainMenuController.instance.ShowMessage("Please enter valid pincode");
            return;
        }
        pincodeField.text = value;
    }

    /// <summary>
    /// Numpad callback that accepts only a ten-character mobile number into mobileNoInputField.
    /// </summary>
    public void SetMobileText(string value)
    {
        if (value.Length != 10)
        {
            MainMenuController.instance.ShowMessage("Please enter valid mobile number");
            return;
        }
        mobileNoInputField.text = value;
    }

    /// <summary>
    /// Cycles through all screens with wraparound. With three screens, going right from 2 gives 3,
    /// which is past the end, so the index becomes 0; going left from 0 gives 2.
    /// </summary>
    public void OnClickOnArrow(bool isRight)
    {
        if (isRight)
        {
            currentScreenIndex++;
            if (currentScreenIndex > this.screens.Length - 1)
            {
                currentScreenIndex = 0;
            }
        }
        else
        {
            currentScreenIndex--;
            if (currentScreenIndex < 0)
            {
                currentScreenIndex = this.screens.Length - 1;
            }
        }
        ShowScreen(currentScreenIndex);
    }
    /// <summary>
    /// Cycles only through screens 1 to Length-1, so screen 0 is skipped. With three screens, going
    /// right from 2 goes to 1, and going left from 1 goes to 2.
    /// </summary>
    public void OnClickRealArrows(bool isRight)
    {
        if (isRight)
        {
            currentScreenIndex++;
            if (currentScreenIndex > this.screens.Length - 1)
            {
                currentScreenIndex = 1;
            }
        }
        else
        {
            currentScreenIndex--;
            if (currentScreenIndex < 1)
            {
                currentScreenIndex = this.screens.Length - 1;
            }
        }
        ShowScreen(currentScreenIndex);
    }

    /// <summary>
    /// Activates exactly one screen and deactivates the rest. An index outside the array hides them
    /// all.
    /// </summary>
    public void ShowScreen(int index)
    {
        for (int i = 0; i < this.screens.Length; i++)
        {
            this.screens[i].SetActive(i == index);
        }
    }

    /// <summary>
    /// Opens the KYC verification screen for the chosen document ID, which is passed on through
    /// MainMenuController.currentKYCIndex.
    /// </summary>
    public void OnIDSelect(int id)
    {

        // ID 2 is ignored here.
        if (id == 2)
        {
            return;
        }
        // When both statuses contain "Ver" (for example "Verified"), the user must confirm before
        // resubmitting. "No" runs an empty callback, so nothing changes.
        if (this.kycStatus.adharStatus.Contains("Ver") && this.kycStatus.panStatus.Contains("Ver"))
        {
            MainMenuController.instance.ShowMessage("Your documents are already verified do you want to Re-submit", delegate{
                     ToggleLoadingScreen(true);
                    MainMenuController.instance.currentKYCIndex = id;
                    MainMenuController.instance.ToggleScreen(ScreenType.KYC_VERIFICATION, true);
            }, () =>
            {

            }
            , "Yes", "No");
        }
        else
        {
            ToggleLoadingScreen(true);
            MainMenuController.instance.currentKYCIndex = id;
            MainMenuController.instance.ToggleScreen(ScreenType.KYC_VERIFICATION, true);
        }
    }

    /// <summary>
    /// Turns on the loading overlay. OnPlayerDataUpdated turns it off when the records-updated
    /// event fires.
    /// </summary>
    private void UpdateData()
    {
        ToggleLoadingScreen(true);
        MainMenuController.instance.FetchUserRecords(false, false);
    }

    /// <summary>
    /// Handler for GlobalGameManager.UserRecordsUpdated_Event. It re-reads the player details,
    /// fills every profile field, refreshes menu texts and then requests KYC details, which fill
    /// the KYC screens once they arrive.
    /// </summary>
    private void OnPlayerDataUpdated()
    {
        ToggleLoadingScreen(false);
        this.playerPersonalDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();
        // Only two entries are written: index 0 goes to coinsText and index 3 goes to
        // gamePointsText[3]. A null amount is passed as an empty string.
        for (int i = 0; i < this.gamePointsText.Length; i++)
        {
            if (i == 0)
            {
                coinsText.text = Utility.ConvertAmountText(playerPersonalDetails.gamePoints[i] == null ? "" : playerPersonalDetails.gamePoints[i]);
            }
            if (i == 3)
            {
                gamePointsText[i].text = Utility.ConvertAmountText(playerPersonalDetails.gamePoints[i] == null ? "" : playerPersonalDetails.gamePoints[i]);
            }
        }
        refferalCodeText.text = "Referal Code : " + playerPersonalDetails.referralCode;
        userNameInputField.text = username.text = playerPersonalDetails.userName;
        emailIdInputField.text = emailId.text = playerPersonalDetails.emailId;
        mobileNoInputField.text = mobileNumber.text = playerPersonalDetails.mobileNo;
        countrySelectionDropDown.captionText.text = playerPersonalDetails.countryName;
        // An empty full name leaves both name fields as they were.
        string name = playerPersonalDetails.fullName;
        if (name.Length > 0)
        {
            string[] nameParts = name.Split(' ');
            firstNameField.text = nameParts[0];
            // The first word becomes the first name and the rest, joined back with spaces, becomes
            // the last name. "first middle last" gives "first" and "middle last"; a single word
            // gives an empty last name.
            lastNameField.text = nameParts.Length > 1 ? string.Join(" ", nameParts, 1, nameParts.Length - 1) : "";
        }
        dobField.text = playerPersonalDetails.dob;
        cityField.text = playerPersonalDetails.city;
        pincodeField.text = playerPersonalDetails.pincode;
        // A stored gender only replaces the caption text; the dropdown's selected value is not
        // changed.
        if (playerPersonalDetails.gender == "")
        {
            genderDropDown.value = 0;
        }
        else
        {
            genderDropDown.captionText.text = playerPersonalDetails.gender;
        }
        // A known state selects its matching option. An unknown one is shown only as caption text,
        // and stateDropDown.value keeps whatever it held before.
        if (playerPersonalDetails.state == "")
        {
            stateDropDown.value = 0;
        }
        else
        {
            if (this.states.Contains(playerPersonalDetails.state))
            {
                stateDropDown.value = states.IndexOf(playerPersonalDetails.state);            
            }
            else
            {
                stateDropDown.captionText.text = playerPersonalDetails.state;
            }
        }

        // Menu texts are refreshed before the KYC request starts.
        MainMenuController.instance.UpdateAllText();
        GetKYCStatus();
    }

    /// <summary>
    /// Posts the user ID as a small JSON object. The reply reaches OnServerResponseFound under
    /// GetKycDetails.
    /// </summary>
    public void GetKYCStatus()
    {
        string data = "{\"userId\":\"" + GlobalGameManager.USER_ID + "\"}";
        WebServices.instance.SendRequest(RequestType.GetKycDetails, data, true, true, OnServerResponseFound);
    }

    /// <summary>
    /// Copies kycStatus into the verification screen (screens[1]) and the bank form (screens[2]).
    /// Child objects are found by name path, so renaming them in the scene breaks these lookups.
    /// </summary>
    private void UpdateKYCUI()
    {
        Transform verification = screens[1].transform;
        verification.Find("Adhar/Text").GetComponent<Text>().text = this.kycStatus.adharNumber;
        verification.Find("Pan/Text").GetComponent<Text>().text = this.kycStatus.panNumber;
        verification.Find("Adhar/Status").GetComponent<Text>().text = this.kycStatus.adharStatus;
        verification.Find("Pan/Status").GetComponent<Text>().text = this.kycStatus.panStatus;
        verification.Find("Adhar/Status").GetComponent<Text>().color = GetKycStatusColor(this.kycStatus.adharStatus);
        verification.Find("Pan/Status").GetComponent<Text>().color = GetKycStatusColor(this.kycStatus.panStatus);

        verification.Find("BankDetails/Text").GetComponent<Text>().text = this.kycStatus.bankAcNumber;
        // An empty bank status is shown as "Pending", and GetKycStatusColor also maps the empty
        // string to the pending color.
        verification.Find("BankDetails/Status").GetComponent<Text>().text = this.kycStatus.isBankVerified == "" ? "Pending" : this.kycStatus.isBankVerified;
        verification.Find("BankDetails/Status").GetComponent<Text>().color = GetKycStatusColor(this.kycStatus.isBankVerified);

        Transform kycUpdate = screens[2].transform;
        kycUpdate.Find("Number").GetComponent<InputField>().text = this.kycStatus.bankAcNumber;
        kycUpdate.Find("Name").GetComponent<InputField>().text = this.kycStatus.bankAcName;
        kycUpdate.Find("IFSC").GetComponent<InputField>().text = this.kycStatus.bankIfsc;
        kycUpdate.Find("BankName").GetComponent<InputField>().text = this.kycStatus.bankName;
        kycUpdate.Find("City").GetComponent<InputField>().text = this.kycStatus.bankCity;
        // The button reads "Update" only when the bank status is exactly "Verified", and "Submit"
        // otherwise.
        kycUpdate.Find("Submit/Text").GetComponent<Text>().text = this.kycStatus.isBankVerified == "Verified" ? "Update" : "Submit";
    }

    /// <summary>
    /// Exact, case-sensitive match on the status text; anything unrecognised, including empty, gets
    /// the pending color.
    /// </summary>
    private Color GetKycStatusColor(string status)
    {
        switch (status)
        {
            case "Pending":
                return pendingColor;
            case "Verified":
                return approvedColor;
            case "Rejected":
                return rejectColor;
            default:
                return pendingColor;
        }
    }

    /// <summary>
    /// Reads the bank form, checks the fields in a fixed order and stops at the first failure with
    /// its message. Only when every check passes is the data sent as JSON under SetKycDetails.
    /// </summary>
    public void OnBankDetailsSubmit()
    {
        UpdateKYCData param = new UpdateKYCData();
        param.userId = "" + GlobalGameManager.USER_ID;
        // The mobile number comes from the stored player details, not from the input field.
        param.mobile = GlobalGameManager.instance.GetPlayerPersonalDetails().mobileNo;
        Transform t = screens[2].transform;
        string confirmAccountNumber = t.Find("ConfirmAccountNumber").GetComponent<InputField>().text;
        param.accno = t.Find("Number").GetComponent<InputField>().text;
        param.accHolderName = t.Find("Name").GetComponent<InputField>().text;
        param.ifsc = t.Find("IFSC").GetComponent<InputField>().text;
        param.bankName = t.Find("BankName").GetComponent<InputField>().text;
        param.bankCity = t.Find("City").GetComponent<InputField>().text;

        // The account number's format is checked before its confirmation match, so a malformed
        // number reports the format error even when both entries agree.
        if (!Utility.IsValidAccountNo(param.accno))
        {
            MainMenuController.instance.ShowMessage("Please enter valid account number.");
            return;
        }
        if (param.accno != confirmAccountNumber)
        {
            MainMenuController.instance.ShowMessage("Account number does not matched");
            return;
        }
        if (!Utility.IsValidAccountHolderName(param.accHolderName))
        {
            MainMenuController.instance.ShowMessage("Please enter valid account holder name.");
            return;
        }
        if (!Utility.IsValidIFSC(param.ifsc))
        {
            MainMenuController.instance.ShowMessage("Please enter valid IFSC code.");
            return;
        }
        if (!Utility.IsValidBannkName(param.bankName))
        {
            MainMenuController.instance.ShowMessage("Please enter valid bank name.");
            return;
        }
        if (!Utility.IsValidBranchName(param.bankCity))
        {
            MainMenuController.instance.ShowMessage("Please enter valid branch name.");
            return;
        }
        string data = JsonMapper.ToJson(param);
        ToggleLoadingScreen(true);
        Debug.Log(GameConstants.GAME_URLS[(int)RequestType.SetKycDetails]);
        WebServices.instance.SendRequest(RequestType.SetKycDetails, data, true, true, OnServerResponseFound);
    }

    /// <summary>
    /// Shared reply handler for the KYC and password requests. A shown error or an empty body sends
    /// the user back to the main menu before any parsing; otherwise the reply is handled by request
    /// type.
    /// </summary>
    public void OnServerResponseFound(RequestType requestType, string serverResponse, bool isShowErrorMessage, string errorMessage)
    {
        ToggleLoadingScreen(false);
        // An error is reported only when the flag is set and the message is non-empty; otherwise
        // the code falls through to the empty-body check.
        if (isShowErrorMessage && errorMessage.Length > 0)
        {
            MainMenuController.instance.ShowMessage(errorMessage);
            MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true);
            return;
        }
        if (serverResponse.Length <= 0)
        {
            MainMenuController.instance.ShowMessage("Server is not responding please try again later.");
            MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true);
            return;
        }
        switch (requestType)
        {
            case RequestType.GetKycDetails:
                JsonData kycDetails = LitJson.JsonMapper.ToObject(serverResponse);
                ToggleLoadingScreen(false);
                // The success field is tested by text containment, so any value whose string form
                // contains "1" counts as success.
                if (kycDetails["success"].ToString().Contains("1"))
                {
                    this.kycStatus = new KYCStatus(kycDetails["data"]);
                    UpdateKYCUI();
                }
                break;
            case RequestType.SetKycDetails:
                ToggleLoadingScreen(false);
                string message = LitJson.JsonMapper.ToObject(serverResponse)["message"].ToString();
                // The server's success text is replaced with a friendlier message. Dismissing the
                // message requests KYC details again, so the screens show the new bank data.
                if (message.Contains("kyc added succesfully"))
                {
                    message = "Bank details submitted successfully";
                }
                MainMenuController.instance.ShowMessage(message, delegate
                {
                    GetKYCStatus();
                });
                break;
            case RequestType.ChangePassword:
                JsonData changePassword = JsonMapper.ToObject(serverResponse);
                MainMenuController.instance.ShowMessage(changePassword["message"].ToString());
                // On success the new password is copied into the stored details, because
                // OnChangePasswordSubmitButtonHit checks the old password against that stored
                // value on the next change.
                if (changePassword["message"].ToString().Contains("successfull"))
                {
                    PlayerPersonalDetails playerDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();
                    playerDetails.password = changePasswordPopUp.transform.Find("NewPassword").GetComponent<InputField>().text;
                    GlobalGameManager.instance.SetPlayerPersonalDetails(playerDetails);
                }
                break;
        }
        Debug.Log("Enter in PlayerProfileManager requestType = " + requestType);
    }

    void ToggleLoadingScreen(bool isShow)
    {
        MainMenuController.instance.ToggleScreen(ScreenType.LOADING, isShow);
    }

    /// <summary>
    /// Password change is offered for every login type except Facebook.
    /// </summary>
    public void OnClickOnChangePassword()
    {
        if(GlobalGameManager.instance.GetLoginType() != LoginType.Facebook)
        {
            SoundManager.instance.PlayClickSound();
            ToggleChangePasswordPopUp(true);
            FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Change_Password);
        }
        else
        {
            MainMenuController.instance.ShowMessage("You have logined through facebook you cannot change your password");
        }
    }
    public void OnClickOnLogOut()
    {
        SoundManager.instance.PlayClickSound();
        MainMenuController.instance.ShowMessage("Are you sure you want to logout?", OnLogoutConfirmed, null, "Yes", "No");
    }

    /// <summary>
    /// Clears the session through GlobalGameManager, then opens the registration screen, passing
    /// the LOGIN login type's numeric value as a string.
    /// </summary>
    public void OnLogoutConfirmed()
    {
        GlobalGameManager.instance.LogOut();
        MainMenuController.instance.ToggleScreen(ScreenType.REGISTRATION, true, false, "" + (int)LoginType.LOGIN);
    }

    public void OnClickOnAddMoney()
    {
        MainMenuController.instance.ToggleScreen(ScreenType.PAYMENT, true);
    }

    /// <summary>
    /// Uses a preset picture's sprite as if it had been picked from the gallery.
    /// </summary>
    public void OnClickOnProfileImages(Image img)
    {
        OnImageLoadedFromGallary(img.sprite);
    }
    public void OnClickOnProfile()
    {
        NativeFunctionalityIntegration.SharedInstance.LoadImageFromGallary(OnImageLoadedFromGallary);
    }

    /// <summary>
    /// Shows the sprite's texture and stores it globally, so the next profile upload includes it.
    /// </summary>
    private void OnImageLoadedFromGallary(Sprite image)
    {
        Texture2D profileTexture = image.texture;
        profileImage.transform.Find("Mask/Photo").GetComponent<RawImage>().texture = profileTexture;
        GlobalGameManager.playerProfileImage = profileTexture;
        Debug.Log(GlobalGameManager.playerProfileImage.name);
    }

    /// <summary>
    /// Path-based picker callback. Files over MAX_FILE_SIZE are rejected with a message; a path
    /// with no existing file skips the size check and still goes to ParseFilePath.
    /// </summary>
    public void OnImageLoadedFromGallary(string imagePath)
    {
        if (File.Exists(imagePath))
        {
            FileInfo fileInfo = new FileInfo(imagePath);
            if (fileInfo.Length > MAX_FILE_SIZE)
            {
                MainMenuController.instance.ShowMessage("Image Size should be less than " + 500f + " KB");
                return;
            }
        }
        // The parsed texture is shown and stored globally for the next upload, as in the sprite
        // overload.
        Texture2D profileTexture = NativeFunctionalityIntegration.SharedInstance.ParseFilePath(imagePath, "profileImage");
        profileImage.transform.Find("Mask/Photo").GetComponent<RawImage>().texture = profileTexture;
        GlobalGameManager.playerProfileImage = profileTexture;
    }

    /// <summary>
    /// Sends the basic profile form. It requires a connection, a user ID of zero or more, and
    /// non-empty name, email and mobile fields. With a negative user ID it does nothing and shows
    /// no message.
    /// </summary>
    public void OnClickOnUpdateProfile()
    {
        if (WebServices.instance.IsInternetAvailable() == false)
        {
            MainMenuController.instance.ShowMessage("Please make sure your internet connection is working fine");
            return;
        }
        if (GlobalGameManager.USER_ID >= 0)
        {
            if (userNameInputField.text.Length <= 0 || emailIdInputField.text.Length <= 0 || mobileNoInputField.text.Length <= 0)
            {
                MainMenuController.instance.ShowMessage("Please fill all the field");
                return;
            }
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("userId", GlobalGameManager.USER_ID.ToString());
            wwwForm.AddField("userName", userNameInputField.text);
            wwwForm.AddField("emailId", emailIdInputField.text);
            wwwForm.AddField("mobile", mobileNoInputField.text);
            // Country and date of birth are sent as fixed values here, not taken from the form.
            wwwForm.AddField("countryName", "India");
            wwwForm.AddField("date_of_birth", "01/01/2000");
            if (GlobalGameManager.playerProfileImage != null)
            {
                // A duplicate of the global texture is encoded as PNG and attached as the
                // profileImage file.
                byte[] bytes = Utility.DuplicateTexture(GlobalGameManager.playerProfileImage).EncodeToPNG();
                wwwForm.AddBinaryData("profileImage", bytes);
            }
            // Posts to the same UpdateUserProfile address as OnClickOnUpdateProfile2. The shared
            // coroutine handles the reply.
            WWW www = new WWW(GameConstants.GAME_URLS[(int)RequestType.UpdateUserProfile], wwwForm);
            ToggleLoadingScreen(true);
            StartCoroutine(WaitForFormData(www));
            FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Update_Profile);
        }
    }

    /// <summary>
    /// Sends the full personal-details form. It adds name, birth date, gender, city, state and
    /// pincode, and uses different field keys from OnClickOnUpdateProfile (for example user_name
    /// and email).
    /// </summary>
    public void OnClickOnUpdateProfile2()
    {
        if (WebServices.instance.IsInternetAvailable() == false)
        {
            MainMenuController.instance.ShowMessage("Please make sure your internet connection is working fine");
            return;
        }
        if (GlobalGameManager.USER_ID >= 0)
        {
            // stateDropDown.value 0 is the "Select State" placeholder, so it counts as an empty
            // field.
            if (firstNameField.text.Length <= 0 || lastNameField.text.Length <= 0 || dobField.text.Length <= 0
                            || cityField.text.Length <= 0 || stateDropDown.value == 0 || pincodeField.text.Length <= 0)
            {
                MainMenuController.instance.ShowMessage("Please fill all the fields");
                return;
            }
            if (!Utility.IsValidEmailId(emailIdInputField.text))
            {
                MainMenuController.instance.ShowMessage("Please enter valid email id");
                return;
            }
            if (mobileNoInputField.text.Length != 10)
            {
                MainMenuController.instance.ShowMessage("Please enter valid mobile number");
                return;
            }
            if (pincodeField.text.Length != 6)
            {
                MainMenuController.instance.ShowMessage("Please enter valid picode");
                return;
            }
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("userId", GlobalGameManager.USER_ID.ToString());
            wwwForm.AddField("user_name", userNameInputField.text);
            wwwForm.AddField("email", emailIdInputField.text);
            wwwForm.AddField("mobile", mobileNoInputField.text);
            wwwForm.AddField("country_name", countrySelectionDropDown.captionText.text);

            // The two name fields are joined with one space, the same way the stored fullName is
            // rebuilt after a successful upload.
            wwwForm.AddField("name", firstNameField.text + " " + lastNameField.text);
            wwwForm.AddField("dob", dobField.text);
            wwwForm.AddField("gender", genderDropDown.captionText.text);
            wwwForm.AddField("city", cityField.text);
            wwwForm.AddField("state", stateDropDown.captionText.text);
            wwwForm.AddField("pincode", pincodeField.text);

            if (GlobalGameManager.playerProfileImage != null)
            {
                byte[] bytes = Utility.DuplicateTexture(GlobalGameManager.playerProfileImage).EncodeToPNG();
                wwwForm.AddBinaryData("profileImage", bytes);
            }
            Debug.LogError("form data " + wwwForm.data);
            WWW www = new WWW(GameConstants.GAME_URLS[(int)RequestType.UpdateUserProfile], wwwForm);
            ToggleLoadingScreen(true);
            StartCoroutine(WaitForFormData(www));
        }
    }

    /// <summary>
    /// Polls the upload and feeds its progress to the progress bar. It then parses the JSON reply;
    /// on success it copies every form field into the player details and pushes them to
    /// GlobalGameManager and the menu. This runs after both update-profile methods.
    /// </summary>
    private IEnumerator WaitForFormData(WWW www)
    {
        int counter = 0;
        // At most 120 polls of 0.1 seconds each, so about 12 seconds before the loop stops
        // waiting.
        int maxCount = 120;
        if (progressBarImage != null)
        {
            progressBarImage.fillAmount = 0;
        }
        while (www.progress < 1 && counter < maxCount)
        {
            OnProgressBarUpdated(www.progress, RequestType.UpdateUserProfile);
            counter++;
            yield return new WaitForSeconds(0.1f);
        }
        // One final progress update after the loop, so a finished upload moves the bar toward
        // full.
        OnProgressBarUpdated(www.progress, RequestType.UpdateUserProfile);
        Debug.Log("update profile response found = " + www.text);
        // An upload that has not finished in time, has failed or got no JSON object back is reported, not parsed.
        if (!www.isDone || !string.IsNullOrEmpty(www.error) || !www.text.TrimStart().StartsWith("{"))
        {
            ToggleLoadingScreen(false);
            MainMenuController.instance.ShowMessage("Server is not responding please try again later.");
            www.Dispose();
            yield break;
        }
        JsonData updateProfile = JsonMapper.ToObject(www.text);
        ToggleLoadingScreen(false);
        MainMenuController.instance.ShowMessage(updateProfile["message"].ToString());
        // Only a JSON true status counts as success; the server message is shown either way.
        if (updateProfile["status"].Equals(true))
        {
            // The stored details take the current field values, including the name, DOB, gender,
            // city, state and pincode fields, whichever method sent the form.
            playerPersonalDetails.userName = userNameInputField.text;
            playerPersonalDetails.emailId = emailIdInputField.text;
            playerPersonalDetails.mobileNo = mobileNoInputField.text;
            playerPersonalDetails.countryName = countrySelectionDropDown.captionText.text;
            playerPersonalDetails.fullName = firstNameField.text + " " + lastNameField.text;
            playerPersonalDetails.dob = dobField.text;
            playerPersonalDetails.gender = genderDropDown.captionText.text;
            playerPersonalDetails.city = cityField.text;
            playerPersonalDetails.state = stateDropDown.captionText.text;
            playerPersonalDetails.pincode = pincodeField.text;
            GlobalGameManager.instance.SetPlayerPersonalDetails(playerPersonalDetails);
            MainMenuController.instance.UpdateUserProfile();
            MainMenuController.instance.UpdateAllText();
        }
        else
        {
            Debug.LogError("Cannot update profile");
        }
        www.Dispose();
    }

    public void OnClickOnShareReferralCode()
    {
        NativeFunctionalityIntegration.SharedInstance.ShareRefferalCode(playerPersonalDetails.referralCode);
        FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Share_Referral_Code);
    }

    public void OnClickOnVisitSite()
    {
        Application.OpenURL("https://www.cardgame.example/");
        FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Check_Kyc_Status);
    }

    /// <summary>
    /// Shows the global profile texture and hides the "Loading" child. Start calls it when a
    /// picture is already present.
    /// </summary>
    public void OnProfileDownloaded()
    {
        profileImage.transform.Find("Mask/Photo").GetComponent<RawImage>().texture = GlobalGameManager.playerProfileImage;
        profileImage.transform.Find("Loading").gameObject.SetActive(false);
    }

    /// <summary>
    /// Tweens the fill in 0.1-second steps. Progress of 0.8 or more jumps to progress + 0.1; below
    /// that the fill creeps up by 0.1 per call until it passes 0.8. For example, a fill of 0.8 goes
    /// to 0.9 and then holds.
    /// </summary>
    public void OnProgressBarUpdated(float progress, RequestType requestType)
    {
        if (progressBarImage != null)
        {
            // At progress 0.9 the target is 1.0; at 1.0 the target is 1.1.
            if (progress >= 0.8f)
            {
                progressBarImage.DOFillAmount(progress + 0.1f, 0.1f);
            }
            else
            {
                // The current fill is read each time, so while the real progress stays low the bar
                // advances on its own, once per poll.
                float value = progressBarImage.fillAmount;
                if (value <= 0.8f)
                {
                    progressBarImage.DOFillAmount(value + 0.1f, 0.1f);
                }
            }
        }
    }
    public void ToggleChangePasswordPopUp(bool isShow)
    {
        changePasswordPopUp.SetActive(isShow);
    }
    /// <summary>
    /// Reads the three password fields from the popup. It checks, in order, the old password
    /// against the stored one, the new password's validity and the confirmation match. Only then is
    /// the change sent under ChangePassword.
    /// </summary>
    public void OnChangePasswordSubmitButtonHit()
    {
        ChangePasswordData param = new ChangePasswordData();
        param.userId = "" + GlobalGameManager.USER_ID;
        param.oldPassword = changePasswordPopUp.transform.Find("OldPassword").GetComponent<InputField>().text;
        param.newPassword = changePasswordPopUp.transform.Find("NewPassword").GetComponent<InputField>().text;
        param.confirmPassword = changePasswordPopUp.transform.Find("ConfirmPassword").GetComponent<InputField>().text;
        // The old password is compared on the device with the stored value that
        // OnServerResponseFound updates after each successful change.
        if (param.oldPassword != GlobalGameManager.instance.GetPlayerPersonalDetails().password)
        {
            MainMenuController.instance.ShowMessage("Old password is wrong");
            return;
        }
        if (Utility.IsValidPassword(param.newPassword) == false)
        {
            MainMenuController.instance.ShowMessage("Password must contains at least 6 characters.");
            return;
        }
        if (param.confirmPassword != param.newPassword)
        {
            MainMenuController.instance.ShowMessage("Password does not match.");
            return;
        }
        string data = JsonMapper.ToJson(param);
        ToggleLoadingScreen(true);
        WebServices.instance.SendRequest(RequestType.ChangePassword, data, true, true, OnServerResponseFound);
    }
}
/// <summary>
/// Holds a player's KYC and bank details as display strings built from a GetKycDetails data object.
/// </summary>
[System.Serializable]
public class KYCStatus
{
    public string adharNumber;
    public string adharStatus;
    public string panNumber;
    public string panStatus;
    public string bankAcNumber;
    public string bankAcName;
    public string bankIfsc;
    public string bankName;
    public string bankCity;
    public string isBankVerified;
    public string isKycVerified;
    /// <summary>
    /// Reads each known key from the data object. An entry that is null becomes an empty string, so
    /// the UI code can compare against "" without null checks.
    /// </summary>
    public KYCStatus(JsonData data)
    {
        JsonData _adharCard_no = data["adharCard_no"];
        JsonData _is_aadharVerified = data["is_aadharVerified"];
        JsonData _panCard_no = data["panCard_no"];
        JsonData _is_panVerified = data["is_panVerified"];
        JsonData _accno = data["accno"];
        JsonData _acc_holderName = data["acc_holderName"];
        JsonData _ifsc = data["ifsc"];
        JsonData _bank_name = data["bank_name"];
        JsonData _bank_city = data["bank_city"];
        JsonData _is_bankVerified = data["is_bankVerified"];
        JsonData _kyc_status = data["kyc_status"];

        // A non-null value is kept as its string form, so numeric or boolean JSON values become
        // their text.
        adharNumber = _adharCard_no != null ? _adharCard_no.ToString(): "";
        adharStatus = _is_aadharVerified != null ? _is_aadharVerified.ToString() : "";
        panNumber = _panCard_no != null ? _panCard_no.ToString() : "";
        panStatus = _is_panVerified != null ? _is_panVerified.ToString() : "" ;
        bankAcNumber = _accno != null ? _accno.ToString() : ""  ;
        bankAcName = _acc_holderName != null ? _acc_holderName.ToString() : "";
        bankIfsc = _ifsc != null ? _ifsc.ToString() : ""  ;
        bankName = _bank_name != null ? _bank_name.ToString() : "" ;
        bankCity = _bank_city != null ? _bank_city.ToString() : "" ;
        isBankVerified = _is_bankVerified != null ? _is_bankVerified.ToString() : "" ;
        isKycVerified = _kyc_status != null ? _kyc_status.ToString() : "" ;
    }
}
