/*
 * Runs the account screens: it spawns one screen prefab at a time under the Background child,
 * checks the typed fields, posts JSON requests through WebServices and routes every reply back
 * through OnServerResponseFound. SpawnScreen refills the shared uiObjects list for the screen it
 * creates, so HandleEvents reads fields by index relative to whichever screen was spawned last. A
 * typical path is REGISTER submit, Registration reply, ENTER_OTP, OTP_Verification reply, then an
 * automatic Login request whose success closes the registration UI and opens the main menu. Player
 * details are edited in place on one cached object and pushed back to GlobalGameManager after each
 * change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using LitJson;

public class RegistrationManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the most recently woken instance wins; other scripts reach the manager
	/// through this.
	/// </summary>
	public static RegistrationManager instance;
	[SerializeField]
	private List<UIObjects> uiObjects = new List<UIObjects>();

	/// <summary>
	/// Holds the new password from the submit until the ChangePassword reply confirms it, because
	/// the reply does not echo it back.
	/// </summary>
	private string changedPassword = "";
	private string enteredBirthDate = "01/01/2000";
	private string enteredReferalCode = "";

	/// <summary>
	/// Position of the Tab focus in uiObjects; -1 means nothing picked yet, so the first Tab lands
	/// on index 0.
	/// </summary>
	private int selectedUIIndex = -1;

	/// <summary>
	/// Prefabs indexed by the integer value of RegistrationScreens, so the array order must match
	/// the enum order.
	/// </summary>
	public GameObject[] registrationScreens;
	public Sprite eyeOpenSprite;
	public Sprite eyeCloseSprite;

	/// <summary>
	/// Parent of all spawned screen instances; found lazily by LoadData and used by every screen
	/// search.
	/// </summary>
	private Transform background;
	/// <summary>
	/// One shared details object fetched once; handlers mutate it and then hand it back with
	/// SetPlayerPersonalDetails.
	/// </summary>
	private PlayerPersonalDetails playerPersonalDetails;

	/// <summary>
	/// Button that OnClickOnEnter presses; each screen setup in SpawnScreen points it at that
	/// screen's main action.
	/// </summary>
	private Button defaultButton;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		LoadData();
	}

	/// <summary>
	/// Takes the screen as a numeric string, for callers that pass strings such as UI events; "3"
	/// becomes RegistrationScreens value 3, and non-numeric text throws from int.Parse.
	/// </summary>
	public void ShowScreen(string screenIndex)
	{
		LoadData();
		ToggleScreen((RegistrationScreens)int.Parse(screenIndex), true);
	}

	/// <summary>
	/// GetComponentInChildren searches only active objects by default and returns the first
	/// ScreenScript it meets, so with several screens present this reports the first active one;
	/// with none it falls back to REGISTER.
	/// </summary>
	public RegistrationScreens GetCurrentScreen()
	{
		if (background.GetComponentInChildren<ScreenScript>() != null)
		{
			return background.GetComponentInChildren<ScreenScript>().registrationScreenName;
		}
		return RegistrationScreens.REGISTER;
	}

	/// <summary>
	/// The null check makes this run once; later calls from Start, ShowScreen or ToggleScreen do
	/// nothing once Background has been found.
	/// </summary>
	void LoadData()
	{
		if (background == null)
		{
			background = transform.Find("Background");
			playerPersonalDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();

			Debug.Log("Initialized ... ");
		}
	}

	/// <summary>
	/// Central button handler: the same event means different things per screen, e.g. REGISTER on
	/// LOGIN only switches screens, while REGISTER on the register form validates and submits.
	/// Every request path shows the loading screen before sending, and OnServerResponseFound takes
	/// it down.
	/// </summary>
	public void HandleEvents(RegistrationButtonEvents eventName, RegistrationScreens screenName)
	{
		Debug.Log("Enter in RegistrationManager.HandleEvents eventName= " + eventName + "  screenName = " + screenName);
		SoundManager.instance.PlayClickSound();
		switch (eventName)
		{
			case RegistrationButtonEvents.ClOSE_POPUP:
				// Closing the OTP, register or login popup always falls back to the register
				// screen.
				if (screenName == RegistrationScreens.ENTER_OTP || screenName == RegistrationScreens.REGISTER || screenName == RegistrationScreens.LOGIN)
				{
					ToggleScreen(RegistrationScreens.REGISTER, true);
				}
				else if (screenName == RegistrationScreens.FORGOT_PASSWORD)
				{
					ToggleScreen(RegistrationScreens.LOGIN, true);
				}
				else if (screenName == RegistrationScreens.CHANGE_PASSWORD)
				{
					MainMenuController.instance.ToggleScreen(ScreenType.REGISTRATION, false,true);
				}
				else if (screenName == RegistrationScreens.CHANGE_EMAIL)
				{
					// A player whose OTP is not verified yet is sent back to ENTER_OTP instead of
					// leaving the registration flow.
					if(!playerPersonalDetails.IsOtpVerified)
					{
						ToggleScreen(RegistrationScreens.ENTER_OTP, true);
					}
					else
						MainMenuController.instance.DestroyOldScreens(ScreenType.REGISTRATION, true);

				}
				else if (screenName == RegistrationScreens.LOGIN_WITH_OTP)
				{
					ToggleScreen(RegistrationScreens.LOGIN, true);
				}
				else if (screenName == RegistrationScreens.ENTER_MOBILE)
				{
					ToggleScreen(RegistrationScreens.LOGIN, true);
				}
				break;

			case RegistrationButtonEvents.REGISTER:
				if (screenName == RegistrationScreens.LOGIN)
				{
					ToggleScreen(RegistrationScreens.REGISTER, true);
				}
				else
				{
					GlobalGameManager.instance.SetLoginType(LoginType.Normal);
					// Indices follow the REGISTER layout built in SpawnScreen: 0 name, 1 password,
					// 2 re-entered password, 3 email, 4 mobile, 5 referral code, 6 country
					// dropdown. Checks run in order and only the first failing one is shown.
					if (uiObjects[0].inputField.text.Length < 5)
					{
						MainMenuController.instance.ShowMessage("User name must contains at least 5 characters.", null);
					}
					else if (!Utility.IsValidPassword(uiObjects[1].inputField.text))
					{
						MainMenuController.instance.ShowMessage("Password must contains at least 6 characters.", null);
					}
					else if (uiObjects[1].inputField.text != uiObjects[2].inputField.text)
					{
						MainMenuController.instance.ShowMessage("Password does not match.", null);
					}
					else if (!Utility.IsValidEmailId(uiObjects[3].inputField.text))
					{
						MainMenuController.instance.ShowMessage("Please enter valid mail id", null);
					}
					else if (uiObjects[4].inputField.text.Length != 10)
					{
						MainMenuController.instance.ShowMessage("Mobile number not valid.", null);
					}
					else
					{
						RegistrationData registrationData = new RegistrationData();
						registrationData.userName = uiObjects[0].inputField.text;
						registrationData.password = uiObjects[1].inputField.text;
						registrationData.registrationType = "custom";
						registrationData.deviceId = GlobalGameManager.instance.GetDeviceId();
						// The country is taken from the dropdown's caption text, not from its
						// selected index.
						registrationData.countryName = uiObjects[6].dropDown.captionText.text;
						registrationData.email = uiObjects[3].inputField.text;
						registrationData.socialId = "";
						registrationData.mobile = uiObjects[4].inputField.text;
						registrationData.referalCode = "";

						// An empty device name is replaced by "Undefined" so the field is never
						// blank in the request.
						if (SystemInfo.deviceName == "")
							registrationData.deviceName = "Undefined";
						else
							registrationData.deviceName = SystemInfo.deviceName;

						registrationData.deviceOs = SystemInfo.operatingSystem;
						registrationData.deviceRam = SystemInfo.systemMemorySize.ToString();
						registrationData.deviceModel = SystemInfo.deviceModel;
						registrationData.deviceProcessor = SystemInfo.processorType;

						// The referral code stays an empty string unless the player typed one.
						if (uiObjects[5].inputField.text.Length > 0)
						{
							registrationData.referalCode = uiObjects[5].inputField.text;
						}

						// Details are stored before the server replies so that the OTP steps that
						// follow can read mobileNo.
						playerPersonalDetails.userName = registrationData.userName;
						playerPersonalDetails.emailId = registrationData.email;
						playerPersonalDetails.mobileNo = registrationData.mobile;
						playerPersonalDetails.countryName = registrationData.countryName;
						playerPersonalDetails.password = registrationData.password;
						playerPersonalDetails.referralCode = "";
						enteredReferalCode = registrationData.referalCode;
						GlobalGameManager.instance.SetPlayerPersonalDetails(playerPersonalDetails);

						string postData = JsonMapper.ToJson(registrationData);
						MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true,true);
						WebServices.instance.SendRequest(RequestType.Registration, postData, true, true, OnServerResponseFound);
					}
				}
				break;
			case RegistrationButtonEvents.LOGIN:
				// From REGISTER or ENTER_OTP the LOGIN event only opens the login screen; from any
				// other screen it submits the login form.
				if (screenName == RegistrationScreens.REGISTER || screenName == RegistrationScreens.ENTER_OTP)
				{
					ToggleScreen(RegistrationScreens.LOGIN, true);
				}
				else
				{
					GlobalGameManager.instance.SetLoginType(LoginType.Normal);
					// On LOGIN uiObjects[0] is the field named EmailId, but it is checked as a
					// 10-digit mobile number and sent as the mobile.
					if (uiObjects[0].inputField.text.Length != 10)
					{
						MainMenuController.instance.ShowMessage("Please enter valid mobile number",null);
					}
					else if (uiObjects[1].inputField.text == "")
					{
						MainMenuController.instance.ShowMessage("Please Enter Password", null);
					}
					else
					{
						LoginData loginData = new LoginData(uiObjects[0].inputField.text, uiObjects[1].inputField.text);
						playerPersonalDetails.mobileNo = loginData.mobile;
						playerPersonalDetails.password = loginData.password;
						GlobalGameManager.instance.SetPlayerPersonalDetails(playerPersonalDetails);
						string postData = JsonMapper.ToJson(loginData);
						MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true,true);
						WebServices.instance.SendRequest(RequestType.Login, postData, true, true, OnServerResponseFound);
					}
				}
				break;

			case RegistrationButtonEvents.LOGIN_WITH_OTP:
				if (screenName == RegistrationScreens.LOGIN)
				{
					ToggleScreen(RegistrationScreens.LOGIN_WITH_OTP, true);
				}
				else if (screenName == RegistrationScreens.LOGIN_WITH_OTP)
				{
					// LOGIN_WITH_OTP layout: index 0 is the Mobile field and index 1 the OTP
					// field.
					string MobileNumber = uiObjects[0].inputField.text;
					string otp = uiObjects[1].inputField.text;

					if (MobileNumber.Length != 10)
					{
						MainMenuController.instance.ShowMessage("Mobile number not valid.", null);
					}
					else if (string.IsNullOrEmpty(otp))
					{
						MainMenuController.instance.ShowMessage("Please enter OTP.", null);
					}
					else
					{
						// The third constructor argument marks this login as OTP based; the OTP is
						// also kept on the player details.
						LoginData loginData = new LoginData(MobileNumber, otp, true);
						string postData = JsonMapper.ToJson(loginData);
						playerPersonalDetails.mobileNo = MobileNumber;
						playerPersonalDetails.otp = otp;
						MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true,true);
						WebServices.instance.SendRequest(RequestType.Login, postData, true, true, OnServerResponseFound);
					}
				}
				break;

			case RegistrationButtonEvents.RE_SEND_OTP:
				// On ENTER_OTP the resend goes to the stored mobile number; with no stored number
				// nothing is sent and no message is shown.
				if (screenName == RegistrationScreens.ENTER_OTP)
				{
					if (!string.IsNullOrEmpty(playerPersonalDetails.mobileNo))
					{
						ReSendOtp(playerPersonalDetails.mobileNo);
					}
				}
				else if (screenName == RegistrationScreens.LOGIN_WITH_OTP)
				{
					string MobileNumber = uiObjects[0].inputField.text;
					if (MobileNumber.Length != 10)
					{
						MainMenuController.instance.ShowMessage("Mobile number not valid.", null);
					}
					else
					{
						playerPersonalDetails.mobileNo = MobileNumber;
						// Anonymous object serialized by JsonMapper into a body holding the mobile
						// and device id.
						var getOtpData = new
						{
							mobile = MobileNumber,
							deviceId = GlobalGameManager.instance.GetDeviceId()
						};
						string postData = JsonMapper.ToJson(getOtpData);
						MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true,true);
						WebServices.instance.SendRequest(RequestType.GetOTPForLogin, postData, true, true, OnServerResponseFound);
					}
				}
				break;

			case RegistrationButtonEvents.VERIFY_OTP:
				// GetScreen also matches screens that are closing, so this only asks that an
				// ENTER_OTP instance exists under Background.
				if (GetScreen(RegistrationScreens.ENTER_OTP) != null)
				{
					if (uiObjects[0].inputField.text.Length > 0)
					{
						OTPVerification otpVerification = new OTPVerification();

						// The mobile comes from the stored details set during registration or
						// login, not from a field on this screen.
						otpVerification.mobile = playerPersonalDetails.mobileNo;
						otpVerification.otp = uiObjects[0].inputField.text;

						string postData = JsonMapper.ToJson(otpVerification);

						MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true,true);
						WebServices.instance.SendRequest(RequestType.OTP_Verification, postData, true, true, OnServerResponseFound);
					}
					else
					{
						MainMenuController.instance.ShowMessage("Please enter OTP", null);
					}
				}
				else
				{
					Debug.LogError("Null Reference Exception found gm is null. while getting screen");
				}
				break;

			case RegistrationButtonEvents.FORGOT_PASSWORD:
				ToggleScreen(RegistrationScreens.FORGOT_PASSWORD, true);
				break;

			case RegistrationButtonEvents.SUBMIT:

				if (screenName == RegistrationScreens.FORGOT_PASSWORD)
				{
					// Only a minimum of 10 characters is required here, so longer input passes,
					// unlike the exact length checks elsewhere.
					if (uiObjects[0].inputField.text.Length < 10)
					{
						MainMenuController.instance.ShowMessage("Please enter valid mobile number", null);
					}
					else
					{
						MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true,true);
						string forgotPassData = "{\"emailId\":" + "\"" + uiObjects[0].inputField.text + "\"" + "}";
						WebServices.instance.SendRequest(RequestType.ForgotPassword, forgotPassData, true, true, OnServerResponseFound);
					}
				}
				else if (screenName == RegistrationScreens.CHANGE_PASSWORD)
				{
					// CHANGE_PASSWORD layout: 0 old, 1 new, 2 confirm. The old password only needs
					// to be non-empty; the server judges it.
					if (uiObjects[0].inputField.text.Length < 1)
					{
						MainMenuController.instance.ShowMessage("Please enter valid old password", null);
					}
					else if (!Utility.IsValidPassword(uiObjects[1].inputField.text))
					{
						MainMenuController.instance.ShowMessage("Password must contains atleast 6 characters", null);
					}
					else if (uiObjects[1].inputField.text != uiObjects[2].inputField.text)
					{
						MainMenuController.instance.ShowMessage("password does not matched", null);
					}
					else
					{
						ChangePasswordData changePasswordData = new ChangePasswordData();
						// USER_ID is appended to an empty string to send it as text.
						changePasswordData.userId = GlobalGameManager.USER_ID + "";
						changePasswordData.oldPassword = uiObjects[0].inputField.text;
						changePasswordData.newPassword = uiObjects[1].inputField.text;
						changePasswordData.confirmPassword = uiObjects[2].inputField.text;
						changedPassword = uiObjects[1].inputField.text;
						string postData = JsonMapper.ToJson(changePasswordData);
						MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true,true);
						WebServices.instance.SendRequest(RequestType.ChangePassword, postData, true, true, OnServerResponseFound);
					}
				}
				else if (screenName == RegistrationScreens.CHANGE_EMAIL)
				{
					if (!Utility.IsValidEmailId(uiObjects[0].inputField.text))
					{
						MainMenuController.instance.ShowMessage("Please enter valid mail id", null);
					}
					else if (uiObjects[0].inputField.text == playerPersonalDetails.emailId)
					{
						MainMenuController.instance.ShowMessage("Please enter different email id.", null);
					}
					else
					{
						ChangeEmailData changeEmailData = new ChangeEmailData();
						// The stored password goes along with the request; the screen has no
						// password field of its own.
						changeEmailData.old_emailId = playerPersonalDetails.emailId;
						changeEmailData.updated_emailId = uiObjects[0].inputField.text;
						changeEmailData.password = playerPersonalDetails.password;
						string postData = JsonMapper.ToJson(changeEmailData);

						MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true,true);
						WebServices.instance.SendRequest(RequestType.ChangeEmail, postData, true, true, OnServerResponseFound);
					}
				}
				break;
			case RegistrationButtonEvents.CHANGE_EMAIL:
				ToggleScreen(RegistrationScreens.CHANGE_EMAIL, true);
				break;

			case RegistrationButtonEvents.SUBMIT_MOBILE:

				if (screenName == RegistrationScreens.ENTER_MOBILE)
				{
					// The mobile field is read straight from the ENTER_MOBILE screen by its path
					// because SpawnScreen registers no uiObjects for that screen.
					GameObject enterScreen = GetScreen(RegistrationScreens.ENTER_MOBILE);
					if (enterScreen == null)
						return;

					string mobileNumber = enterScreen.transform.Find("BG/Mobile").GetComponent<InputField>().text;

					if (mobileNumber.Length != 10)
					{
						MainMenuController.instance.ShowMessage("Please enter valid mobile number.", null);
						return;
					}

					// Reached after a social login fails and ENTER_MOBILE is shown; the mobile
					// completes the social registration.
					RegisterWithFacebook(mobileNumber);
				}
				break;

			default:
				Debug.LogError("Unhandled Event found in RegistraionManager.HandleEvents event = " + eventName);
				break;
		}
	}

	/// <summary>
	/// Linear search over Background children, visible or closing, returning the first whose screen
	/// type matches, or null when none does.
	/// </summary>
	GameObject GetScreen(RegistrationScreens screenName)
	{
		for (int a = 0; a < background.childCount; a++)
		{
			if ((RegistrationScreens)background.GetChild(a).gameObject.GetComponent<ScreenScript>().GetScreenType() == screenName)
			{
				return background.GetChild(a).gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// A zero-second wait yields until the next frame, giving the screens closed this frame time to
	/// start hiding before ToggleScreen runs again.
	/// </summary>
	IEnumerator WaitAndToggleScreen(RegistrationScreens screenName,bool isLockButton)
	{
		yield return new WaitForSeconds(0.0f);
		ToggleScreen(screenName,isLockButton);
	}

	/// <summary>
	/// Shows a screen by first closing every other visible one. DestroyOldScreen's result picks the
	/// path: 0 retries next frame through WaitAndToggleScreen, 1 leaves the already visible screen
	/// alone, 2 spawns at once because nothing had to close.
	/// </summary>
	public void ToggleScreen(RegistrationScreens screenName, bool isShow, bool isLockButton = true)
	{
		// Callers can reach this before Start has run, so Background is looked up here as well.
		if (background == null)
		{
			LoadData();
		}
		int screenFindFlag = DestroyOldScreen(screenName, isShow);

		if (isShow)
		{
			if (screenFindFlag == 0)
			{
				StartCoroutine(WaitAndToggleScreen(screenName,isLockButton));
			}
			else if (screenFindFlag == 1)
			{
				return;
			}
			else if (screenFindFlag == 2)
			{
				SpawnScreen(screenName);
			}
		}
	}

	/// <summary>
	/// Instantiates the prefab for the screen under Background and wires uiObjects and
	/// defaultButton for it. Screens with no branch below keep the previous screen's uiObjects and
	/// defaultButton.
	/// </summary>
	void SpawnScreen(RegistrationScreens screenName)
	{
		GameObject screen = Instantiate(registrationScreens[(int)screenName], background);
		screen.GetComponent<ScreenScript>().ToggleScreen(true, false);
		// Reset so the first Tab on the new screen selects index 0.
		selectedUIIndex = -1;
		if (screenName == RegistrationScreens.REGISTER)
		{
			uiObjects.Clear();
			// Seven slots match the seven REGISTER controls; slot 6 holds only a dropdown, which
			// the Tab and submit code handle by checking which member is set.
			for (int a = 0; a < 7; a++)
			{
				uiObjects.Add(new UIObjects());
			}
			uiObjects[0].inputField = screen.transform.Find("UserName").gameObject.GetComponent<InputField>();
			uiObjects[1].inputField = screen.transform.Find("Password").gameObject.GetComponent<InputField>();
			uiObjects[2].inputField = screen.transform.Find("Re_Enter_Password").gameObject.GetComponent<InputField>();
			uiObjects[3].inputField = screen.transform.Find("Email_ID").gameObject.GetComponent<InputField>();
			uiObjects[4].inputField = screen.transform.Find("Mobile_No").gameObject.GetComponent<InputField>();
			uiObjects[5].inputField = screen.transform.Find("Referral_Code").gameObject.GetComponent<InputField>();
			uiObjects[6].dropDown = screen.transform.Find("Country").gameObject.GetComponent<Dropdown>();
			defaultButton = screen.transform.Find("Registration").gameObject.GetComponent<Button>();

			Button helpButton = screen.transform.Find("Help").GetComponent<Button>();
			// The lambda captures helpButton so the click opens the HelpScript on that same
			// button.
			helpButton.onClick.AddListener(()=>
			{
				helpButton.GetComponent<HelpScript>().ToggleHelpScreen(true);
			});

			uiObjects[6].dropDown.value = 0;


			// Details are prefilled only for a non-empty name not containing "Guest", e.g.
			// "Guest123" leaves the form empty while "PlayerOne" fills every field.
			if (playerPersonalDetails.userName.Length > 0 && (!playerPersonalDetails.userName.Contains("Guest")))
			{
				// FillAllDetails
				uiObjects[0].inputField.text = playerPersonalDetails.userName;
				uiObjects[1].inputField.text = playerPersonalDetails.password;
				uiObjects[2].inputField.text = playerPersonalDetails.password;
				uiObjects[3].inputField.text = playerPersonalDetails.emailId;
				uiObjects[4].inputField.text = playerPersonalDetails.mobileNo;
				uiObjects[5].inputField.text = playerPersonalDetails.referralCode;
				// Only the caption text is set, so the dropdown's selected value stays 0 from the
				// line above.
				uiObjects[6].dropDown.captionText.text = playerPersonalDetails.countryName;
			}
		}
		else
		{
			if (screenName == RegistrationScreens.CHANGE_PASSWORD)
			{
				uiObjects.Clear();
				for (int a = 0; a < 3; a++)
				{
					uiObjects.Add(new UIObjects());
				}
				uiObjects[0].inputField = screen.transform.Find("OldPassword").gameObject.GetComponent<InputField>();
				uiObjects[1].inputField = screen.transform.Find("NewPassword").gameObject.GetComponent<InputField>();
				uiObjects[2].inputField = screen.transform.Find("ConfirmPassword").gameObject.GetComponent<InputField>();
				defaultButton = screen.transform.Find("Submit").gameObject.GetComponent<Button>();
			}
			else if (screenName == RegistrationScreens.LOGIN)
			{
				uiObjects.Clear();
				for (int a = 0; a < 2; a++)
				{
					uiObjects.Add(new UIObjects());
				}

				// The toggle shows the saved stay-logged-in choice, and the listener saves each
				// change at once through StayLoginValueChanged.
				screen.transform.Find("ToggleStayLogin").GetComponent<Toggle>().isOn = GlobalGameManager.instance.GetStayLoggedIn();
				screen.transform.Find("ToggleStayLogin").GetComponent<Toggle>().onValueChanged.AddListener(StayLoginValueChanged);

				Button helpButton = screen.transform.Find("Help").GetComponent<Button>();
				helpButton.onClick.AddListener(()=>
				{
					helpButton.GetComponent<HelpScript>().ToggleHelpScreen(true);
				});

				uiObjects[0].inputField = screen.transform.Find("EmailId").gameObject.GetComponent<InputField>();
				uiObjects[1].inputField = screen.transform.Find("Password").gameObject.GetComponent<InputField>();

				// With stay logged in on, the login form is prefilled with the stored mobile and
				// password.
				if (GlobalGameManager.instance.GetStayLoggedIn())
				{
					uiObjects[0].inputField.text = playerPersonalDetails.mobileNo;
					uiObjects[1].inputField.text = playerPersonalDetails.password;
				}

				defaultButton = screen.transform.Find("Login").gameObject.GetComponent<Button>();
			}
			else if (screenName == RegistrationScreens.ENTER_OTP)
			{
				uiObjects.Clear();
				uiObjects.Add(new UIObjects());
				uiObjects[0].inputField = screen.transform.Find("OTP").gameObject.GetComponent<InputField>();
				defaultButton = screen.transform.Find("Verify").gameObject.GetComponent<Button>();
			}
			else if (screenName == RegistrationScreens.CHANGE_EMAIL)
			{
				uiObjects.Clear();
				uiObjects.Add(new UIObjects());
				uiObjects[0].inputField = screen.transform.Find("EmailId").gameObject.GetComponent<InputField>();
				defaultButton = screen.transform.Find("Submit").gameObject.GetComponent<Button>();
			}
			else if (screenName == RegistrationScreens.FORGOT_PASSWORD)
			{
				uiObjects.Clear();
				uiObjects.Add(new UIObjects());
				uiObjects[0].inputField = screen.transform.Find("EmailId").gameObject.GetComponent<InputField>();
				defaultButton = screen.transform.Find("Submit").gameObject.GetComponent<Button>();
			}
			else if (screenName == RegistrationScreens.LOGIN_WITH_OTP)
			{
				uiObjects.Clear();
				for (int a = 0; a < 2; a++)
				{
					uiObjects.Add(new UIObjects());
				}
				uiObjects[0].inputField = screen.transform.Find("Mobile").gameObject.GetComponent<InputField>();
				uiObjects[1].inputField = screen.transform.Find("OTP").gameObject.GetComponent<InputField>();
				// The default button here is GetOtp, so Enter asks for an OTP rather than logging
				// in.
				defaultButton = screen.transform.Find("GetOtp").gameObject.GetComponent<Button>();
			}

		}
	}

	// return 0 if new screen is opened after some delay
	// return 1 if current screen is same
	// return 2 if new screen is opened immediately
	int DestroyOldScreen(RegistrationScreens screenName, bool isShow)
	{
		// Walks the screens under Background, skipping those already hiding, and closes every
		// visible screen other than the requested one. The requested screen is closed too only
		// when isShow is false. Example: LOGIN visible and REGISTER asked for gives needsClosing
		// true and isCurrentScreen false, so 0; REGISTER already visible gives 1; an empty
		// Background gives 2.
		bool needsClosing = false;
		bool isCurrentScreen = false;
		for (int a = 0; a < background.childCount; a++)
		{
			ScreenScript screenScript = background.GetChild(a).gameObject.GetComponent<ScreenScript>();
			if (!screenScript.IsHiding())
			{
				if ((RegistrationScreens)screenScript.GetScreenType() == screenName)
				{
					// If the same screen is currently show return the same
					isCurrentScreen = true;
					if (!isShow)
					{
						screenScript.ToggleScreen(false, false);
						needsClosing = true;
					}
				}
				else
				{
					screenScript.ToggleScreen(false, false);
					needsClosing = true;
				}
			}
		}

		if (needsClosing)
		{
			// When the requested screen is visible, 1 is returned whether or not other screens
			// were closed, so ToggleScreen spawns nothing new.
			if (isCurrentScreen)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}
		else
		{
			if (isCurrentScreen)
			{
				return 1;
			}
			else
			{
				return 2;
			}
		}
	}

	/// <summary>
	/// Sets the login type to Facebook first, so a failed reply leads OnServerResponseFound to
	/// ENTER_MOBILE. Unlike the form submissions, no loading screen is shown here.
	/// </summary>
	public void TrySocialLogin(string socialId,int type)
	{
		GlobalGameManager.instance.SetLoginType(LoginType.Facebook);
		LoginData loginData = new LoginData(socialId);

		playerPersonalDetails.socialId = socialId;

		WebServices.instance.SendRequest(RequestType.Login, JsonMapper.ToJson(loginData), true, true, OnServerResponseFound);
	}

	/// <summary>
	/// Builds a registration from the id and name held by FacebookIntegration plus the mobile
	/// entered on ENTER_MOBILE; country and email are sent empty.
	/// </summary>
	void RegisterWithFacebook(string mobileNumber)
	{
		RegistrationData registrationData = new RegistrationData();
		GlobalGameManager.instance.GetLoginType();
		string userSocialId = FacebookIntegration.instance.fbId;
		string userName = FacebookIntegration.instance.fbName;

		registrationData.userName = userName;
		// The account gets a random password of its own: the Facebook id is public, and Facebook logins go by that id.
		registrationData.password = Guid.NewGuid().ToString("N");
		registrationData.registrationType = "Facebook";
		registrationData.deviceId = GlobalGameManager.instance.GetDeviceId();
		registrationData.countryName = "";
		registrationData.email = "";
		registrationData.socialId = userSocialId;
		registrationData.mobile = mobileNumber;
		registrationData.referalCode = "";

		if (SystemInfo.deviceName == "")
			registrationData.deviceName = "Undefined";
		else
			registrationData.deviceName = SystemInfo.deviceName;

		registrationData.deviceOs = SystemInfo.operatingSystem;
		registrationData.deviceRam = SystemInfo.systemMemorySize.ToString();
		registrationData.deviceModel = SystemInfo.deviceModel;
		registrationData.deviceProcessor = SystemInfo.processorType;

		playerPersonalDetails.userName = registrationData.userName;
		playerPersonalDetails.mobileNo = registrationData.mobile;
		playerPersonalDetails.countryName = registrationData.countryName;
		// The generated password is stored in the details too, so the OTP_Verification follow-up
		// login can be built from them.
		playerPersonalDetails.password = registrationData.password;
		playerPersonalDetails.socialId = registrationData.socialId;
		playerPersonalDetails.referralCode = "";
		GlobalGameManager.instance.SetPlayerPersonalDetails(playerPersonalDetails);

		string postData = JsonMapper.ToJson(registrationData);
		MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true,true);
		WebServices.instance.SendRequest(RequestType.Registration, postData, true, true, OnServerResponseFound);
	}

	void StayLoginValueChanged(bool value)
	{
		Debug.Log("StayLoginValueChanged : " + value);
		GlobalGameManager.instance.SetStayLoggedIn(value);
	}


	/// <summary>
	/// Calls DestroyOldScreens for the loading screen before sending. The request body is
	/// EmailIdData with only the mobile filled in.
	/// </summary>
	public void ReSendOtp(string mobileNo)
	{
		MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING, true);
		EmailIdData reSendData = new EmailIdData();
		reSendData.mobile = mobileNo;

		string postData = JsonMapper.ToJson(reSendData);
		WebServices.instance.SendRequest(RequestType.ResendOTP, postData, true, true, OnServerResponseFound);
	}

	/// <summary>
	/// Callback for every request sent here. A non-empty errorMessage or an empty response ends the
	/// call after taking down the loading screen; otherwise the reply is parsed per request type
	/// and success is judged by text matches on the JSON fields.
	/// </summary>
	public void OnServerResponseFound(RequestType requestCode, string serverResponse, bool isShowErrorMessage, string errorMessage)
	{
		if (!string.IsNullOrEmpty(errorMessage))
		{
			if (isShowErrorMessage)
			{
				if (string.IsNullOrEmpty(errorMessage))
					errorMessage = "Server response not found.";
				MainMenuController.instance.ShowMessage( errorMessage, null);
			}
			MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING, false);
			return;
		}

		if (string.IsNullOrEmpty(serverResponse))
		{
			MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING, false);
			MainMenuController.instance.ShowMessage("Server response not found.",null);
			return;
		}

		switch (requestCode)
		{
			case RequestType.GetOTPForLogin:
				MainMenuController.instance.ToggleScreen(ScreenType.LOADING, false);
				JsonData otpResponse = JsonMapper.ToObject(serverResponse);
				// Success is read as any success value whose text contains "1".
				if (otpResponse["success"].ToString().Contains("1"))
				{
					MainMenuController.instance.ShowMessage(string.Format("OTP is sent to +91-{0}.", playerPersonalDetails.mobileNo), null);
					// uiObjects[1] is the OTP field of LOGIN_WITH_OTP; it becomes usable only once
					// an OTP has been sent.
					uiObjects[1].inputField.interactable = true;
				}
				else
				{
					MainMenuController.instance.ShowMessage(otpResponse["message"].ToString(),null);
				}
				break;

			case RequestType.Registration:
				{
					MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING, false);
					JsonData jsonObject = JsonMapper.ToObject(serverResponse);
					// Success is detected by the message text; the new user's id comes from lastId
					// and is saved to PlayerPrefs before the OTP screen opens.
					if (jsonObject["message"].ToString().Contains("OTP is sent"))
					{
						playerPersonalDetails.IsOtpVerified = false;
						GlobalGameManager.USER_ID = int.Parse(jsonObject["lastId"].ToString());
						PlayerPrefsData.SaveData(PrefsKey.UserId, GlobalGameManager.USER_ID);
						ToggleScreen(RegistrationScreens.ENTER_OTP, true);
						FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Registration,0);
					}
					else if(isShowErrorMessage)
					{
						MainMenuController.instance.ShowMessage(jsonObject["message"].ToString(), null);
					}
				}
				break;

			case RequestType.Login:
				{
					MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING,false);
					Debug.Log(serverResponse);
					JsonData jsonObject = JsonMapper.ToObject(serverResponse);
					// Only a JSON boolean true in status counts as success.
					if (jsonObject["status"].Equals(true))
					{
						playerPersonalDetails.IsOtpVerified = true;
						MainMenuController.instance.ToggleScreen(ScreenType.REGISTRATION, false,true);
						// The user id is parsed from result.userId and saved before UpdateData
						// fills the details from the same reply.
						GlobalGameManager.USER_ID = int.Parse(jsonObject["result"]["userId"].ToString());
						PlayerPrefsData.SaveData(PrefsKey.UserId, GlobalGameManager.USER_ID);
						playerPersonalDetails.UpdateData(jsonObject);
						if(playerPersonalDetails.userProfileImageUrl != "")
						{
							MainMenuController.instance.DownloadUserProfileImage();
						}

						MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true,true);
						GlobalGameManager.instance.SetPlayerPersonalDetails(playerPersonalDetails);
						MainMenuController.instance.UpdateAllText();
						MainMenuController.instance.CheckAppVersion();
					}
					else
					{
						ToggleScreen(RegistrationScreens.LOGIN, true);
						playerPersonalDetails.IsOtpVerified = false;
						string message = "";
						// The key is chosen by searching the raw reply text for "response", so the
						// word anywhere in the body picks jsonObject["response"].
						if(serverResponse.Contains("response"))
							message = jsonObject["response"].ToString();
						else
							message = jsonObject["message"].ToString();
						// An unverified account gets its mobile and user id from the reply, opens
						// ENTER_OTP and has a new OTP sent in one step.
						if (message.Contains("User Not Verified"))
						{
							playerPersonalDetails.mobileNo = jsonObject["result"]["mobile"].ToString();
							playerPersonalDetails.IsOtpVerified = false;
							GlobalGameManager.USER_ID = int.Parse(jsonObject["result"]["userId"].ToString());
							ToggleScreen(RegistrationScreens.ENTER_OTP, true);
							ReSendOtp(playerPersonalDetails.mobileNo);
						}
						else if (message.Contains("User is blocked by admin"))
						{
							GlobalGameManager.instance.GetPlayerPersonalDetails().isBlocked = true;
							MainMenuController.instance.ShowBlockedMessage();
						}
						else if (message.Contains("Device Id not matched"))
						{
							MainMenuController.instance.ShowMessage( message,null);
						}
						else if (GlobalGameManager.instance.GetLoginType() != LoginType.Normal)
						{
							ToggleScreen(RegistrationScreens.ENTER_MOBILE, true);
						}
						else if(isShowErrorMessage && message.Length>0)
						{
							MainMenuController.instance.ShowMessage(message, null);
						}
					}
				}
				break;
			case RequestType.ResendOTP:
				{
					MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING, false);
				
					if (isShowErrorMessage)
					{
						// Messages are shown only when isShowErrorMessage is set; with a stored
						// mobile number the confirmation names it instead of echoing the server
						// text.
						string errorResponse = JsonMapper.ToObject(serverResponse)["message"].ToString();
						if (errorResponse.Contains("Invalid User"))
						{
							MainMenuController.instance.ShowMessage("Invalid user.", null);
						}
						else if (!string.IsNullOrEmpty(playerPersonalDetails.mobileNo))
						{
							MainMenuController.instance.ShowMessage("OTP is sent on " + playerPersonalDetails.mobileNo + " please verify your mobile no.", null);
						}
						else
						{
							MainMenuController.instance.ShowMessage(errorResponse,null);
						}
					}
				}
				break;

			case RequestType.OTP_Verification:
				string responseMessage = JsonMapper.ToObject(serverResponse)["message"].ToString();
				// On success the loading screen stays up, because a Login request built from the
				// stored details follows at once and its reply takes the loading screen down.
				if (responseMessage.Contains("Otp verified successfully"))
				{
					playerPersonalDetails.IsOtpVerified = true;
					var loginData = LoginData.GetLoginData(GlobalGameManager.instance.GetLoginType(), playerPersonalDetails);
					string postData = JsonMapper.ToJson(loginData);
					WebServices.instance.SendRequest(RequestType.Login, postData, true, true, OnServerResponseFound);
					GlobalGameManager.instance.SetPlayerPersonalDetails(playerPersonalDetails);

				}
				else
				{
					MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING, false);
					MainMenuController.instance.ShowMessage(responseMessage,null);
				}
				break;

			case RequestType.ChangePassword:
				{
					MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING, false);
					JsonData jsonObject = JsonMapper.ToObject(serverResponse);
					// The server message is shown in every case; success is matched on the
					// substring "successfull".
					MainMenuController.instance.ShowMessage(jsonObject["message"].ToString(), null);
					if (jsonObject["message"].ToString().Contains("successfull"))
					{
						// DestroyAllScreen schedules this manager's object for destruction, but
						// Unity destroys objects only after the current frame's update, so the
						// password update below still runs.
						if (DestroyAllScreen())
						{
							Debug.Log("closing screens ... ");
						}
						PlayerPersonalDetails gmPersonal = GlobalGameManager.instance.GetPlayerPersonalDetails();
						// Writes the password captured at submit time into the global details.
						gmPersonal.password = changedPassword;
						GlobalGameManager.instance.SetPlayerPersonalDetails(gmPersonal);
					}
				}
				break;

			case RequestType.ForgotPassword:
				{
					MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING, false);
					JsonData jsonObject = JsonMapper.ToObject(serverResponse);

					if (jsonObject["success"].ToString().Contains("1"))
					{
						ToggleScreen(RegistrationScreens.LOGIN, true);
						MainMenuController.instance.ShowMessage(jsonObject["message"].ToString(), null);
					}
					else 
					{
						MainMenuController.instance.ShowMessage(jsonObject["message"].ToString(),null);
					}
					
				}
				break;

			case RequestType.ChangeEmail:
				{
					MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING, false);
					JsonData jsonObject = JsonMapper.ToObject(serverResponse);
					if (jsonObject["success"].ToString().Contains("1"))
					{
						// After an email change, an unverified player goes back to ENTER_OTP,
						// while a verified one leaves the registration flow.
						if(!playerPersonalDetails.IsOtpVerified)
						{
							ToggleScreen(RegistrationScreens.ENTER_OTP, true);
						}
						else
							MainMenuController.instance.DestroyOldScreens(ScreenType.REGISTRATION, true);
						MainMenuController.instance.ShowMessage("Otp is sent on your mail id.",null);
					}
					else
					{
						MainMenuController.instance.ShowMessage(jsonObject["message"].ToString(), null);
					}
				}
				break;

			default:
				Debug.LogError("Unhandled requestCode in RegistrationManager.OnServerResponseFound  = " + requestCode);
				break;
		}
	}

	/// <summary>
	/// Closes every screen under Background and destroys this manager's whole object; returns true
	/// when at least one screen was there.
	/// </summary>
	public bool DestroyAllScreen()
	{
		bool needsClosing = false;
		for (int a = 0; a < background.childCount; a++)
		{
			background.GetChild(a).gameObject.GetComponent<ScreenScript>().ToggleScreen(false);
			needsClosing = true;
		}
		Destroy(gameObject, 0f);
		return needsClosing;
	}

	int CalculateLeaderBoardScore(int[] gamePoints)
	{
		return 0;
	}

	/// <summary>
	/// Moves focus to the next uiObjects entry, wrapping around: on REGISTER, after index 6
	/// (Country) the next Tab selects index 0 (UserName). All entries are deselected first so only
	/// one looks focused.
	/// </summary>
	public void OnClickOnTab()
	{
		for (int a = 0; a < uiObjects.Count; a++)
		{
			if (uiObjects[a].inputField != null)
			{
				uiObjects[a].inputField.OnDeselect(null);
			}
			else if (uiObjects[a].dropDown != null)
			{
				uiObjects[a].dropDown.OnDeselect(null);
			}
		}

		selectedUIIndex++;
		if (selectedUIIndex >= uiObjects.Count)
		{
			selectedUIIndex = 0;
		}

		if (uiObjects[selectedUIIndex].inputField != null)
		{
			uiObjects[selectedUIIndex].inputField.OnSelect(null);
		}
		else if (uiObjects[selectedUIIndex].dropDown != null)
		{
			uiObjects[selectedUIIndex].dropDown.OnSelect(null);
		}
	}

	/// <summary>
	/// Button.OnSubmit presses the button as if by keyboard, so Enter runs the same onClick handler
	/// as a click on the screen's main button.
	/// </summary>
	public void OnClickOnEnter()
	{
		Debug.Log("submiting 1 ");
		if (defaultButton != null)
		{
			defaultButton.OnSubmit(null);	
			Debug.Log("submiting 2 ");
		}
	}
}
