/*
 * Runs the main menu scene. It picks the first screen from the player's login state, sends each
 * menu button to a screen or a guarded action, and keeps the balance, name, clock and level
 * widgets in step with server data. Screens live as children of layer transforms; ToggleScreen
 * asks DestroyOldScreens to close the other screens on the target layer, then either retries after
 * 0.2 s or spawns a prefab copy. A Login reply reaches OnServerResponseFound, which updates the
 * shared player details and then has UpdateBalanceByRunningGames subtract the entry fees of
 * unfinished tables. An online join runs StartGame, FetchUserRecords, that reply, the fee callback
 * and finally ProcedToJoinRoom, linked by the isLoadInGame flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;


public class MainMenuController : MonoBehaviour
{
	/// <summary>
	/// Static handle set in Awake. Other objects reach the menu through it, and ToggleScreen uses
	/// it for the blocked-account message. If two controllers wake, the later one replaces the
	/// earlier.
	/// </summary>
	public static MainMenuController instance;

	/// <summary>
	/// Awake points its world camera at Camera.main; a missing canvas only logs an error.
	/// </summary>
	public Canvas canvas;

	// Make sure you are change this from editor based on What you want to show
	public ScreenType showScreen;

	// We are Keeping a reference to Level bar in Scene and assign value from update method.
	public GameObject levelBar;
	/// <summary>
	/// Shown in Start and hidden at the end of Init, so the screens that Init destroys are covered
	/// while that happens.
	/// </summary>
	public GameObject gameHideImage;

	public Image backgroundImage;

	/// <summary>
	/// Expected to hold the children "Mask/Photo" (a RawImage) and "Loading". These are looked up
	/// by path on every profile update, so renaming them breaks the avatar and the spinner.
	/// </summary>
	public Image userProfileImage;

	//Stores references to all screen and their inner layer, outer layer & topmost layer.
	public Transform[] screenLayer;

	//stores links to all screens referenced in the unity inspector window
	public GameObject[] screens;

	/// <summary>
	/// This contains the text values to be updated on the Hand layout. Updated by the {@link #UpdateAllText) method.
	/// </summary>
	public Text coinText;
	public Text userName;
	public Text currentTimeText;
	public Text onlinePlayersText;
	public Text winbalanceText;

	/// <summary>
	/// Disables all buttons when value is set to true. Enable when false.
	/// </summary>
	private bool isButtonLock;

	/// <summary>
	/// Set by StartGame for online joins. The Login reply, once running-table fees are subtracted,
	/// uses it to continue into ProcedToJoinRoom. It is cleared there and on a failed or empty
	/// Login reply, so a later balance update does not launch a game. While it is set,
	/// FetchUserRecords skips the app version check.
	/// </summary>
	private bool isLoadInGame;


	/// <summary>
	/// Prefab copied under this object's parent by CheckPreviousGameAvailable: once in Start and
	/// again each time connectivity returns. Each call adds a new copy.
	/// </summary>
	public GameObject previousGameStatus;

	/// <summary>
	/// Shown and hidden by ShowSlidingMenu; the logout confirmation also hides it.
	/// </summary>
	public GameObject slidingMenu;

	// We assign bytest to this image to show progress of fetching data.
	private Image progressBarImage;

	// Show amount sections.
	[Header("Balance Popup")]
	public GameObject balancePopup;
	/// <summary>
	/// Filled with the main wallet string exactly as stored in player details, with no formatting.
	/// </summary>
	public Text totalBalanceText;
	/// <summary>
	/// Shows the win wallet truncated to a whole number, the same figure winbalanceText shows with
	/// a " RPs" suffix.
	/// </summary>
	public Text withdrawCoinsText;


	// This is set to true when any running game with amount is availble.
	bool isRunningGameAvailable;

	/// <summary>
	/// Wired to RefreshBalance in Start. Its interactable flag also drives the refresh spin:
	/// ShowRefreshTurnAnimation keeps turning while it is false.
	/// </summary>
	[SerializeField]
	private Button refreshButton;

	/// <summary>
	/// When set, FetchUserRecords does not open its own loading screen. Every abandoned or finished
	/// join calls HideLoadingScreen on it, guarded with ?. so a null value is allowed.
	/// </summary>
	public SubRoomSelection currentRoomSelection;

	public int currentKYCIndex = 0;

	/// <summary>
	/// This room type is used to set room type either CNF or PR. This will be used to create room from Player
	/// or Fetching related rooms.
	/// </summary>
	[SerializeField]
	private GameType roomType;

	/// <summary>
	/// Guards WaitAndShowNoTicketAnimation so taps made while the popup is animating start nothing.
	/// </summary>
	private bool isShowingNoTicketAnimation;
	/// <summary>
	/// Set true by the KYC button and false by the profile button. Both open the same
	/// PLAYER_PROFILE screen, and this flag is the only difference between the two requests shown
	/// here.
	/// </summary>
	public bool isShowKYC;
	public bool isShowKYCScreenInProfile;




	//dynamically assigns the game object for game manager
	private void Awake()
	{
		// Assigned in Awake, before any Start of the objects loaded with the scene runs, so their
		// Start methods can already use instance.
		instance = this;
		if (canvas != null)
		{
			canvas.worldCamera = Camera.main;
		}
		else
		{
			Debug.LogError("Null Reference Exception found canvas is null in MAinMenuController.Awake");
		}
	}

	/// <summary>
	/// Initialized the main menu hall manager;
	/// Used for displaying the various lists of the current room.
	/// </summary>
	private void Start()
	{
		// The current-game popup is closed first. Init then runs 0.2 s later while gameHideImage
		// hides the screen clean-up.
		ActiveTablesManager.Instance.ToggleCurrentGamePopUp(false);
		gameHideImage.SetActive(true);
		// We introduce this delay to make sure all gameobject should be activeated in Awake method.
		Invoke("Init", 0.2f);
		// Runs at once, not after Init, so the previous-game status object is created on the first
		// frame.
		CheckPreviousGameAvailable();
		// The clock and online-player count update after 0.1 s and then every 60 s.
		InvokeRepeating("UpdateCurrentTime", 0.1f, 60f);
		// Both branches apply a cached profile texture in the same way. When none is cached, the
		// Login reply downloads one.
		if (GlobalGameManager.isFirstTimeLoading)
		{
			if (GlobalGameManager.playerProfileImage != null)
			{
				//Change profile Image
				userProfileImage.transform.Find("Mask/Photo").GetComponent<RawImage>().texture = GlobalGameManager.playerProfileImage;
			}
		}
		else
		{
			if (GlobalGameManager.playerProfileImage != null)
			{
				//Change profile Image
				userProfileImage.transform.Find("Mask/Photo").GetComponent<RawImage>().texture = GlobalGameManager.playerProfileImage;
			}
		}

		UpdateLevel();
		// The listener is added once per Start, so each click starts one RefreshBalance.
		refreshButton.onClick.AddListener(RefreshBalance);
	}

	/// <summary>
	/// display balance popup.
	/// This will called when user click on Balance button or Add cash popup.
	/// </summary>
	public void ShowBalancePopup(bool isShow)
	{
        // Hiding skips the login check, so the popup can always be closed.
        if (!isShow)
        {
            balancePopup.SetActive(false);
            return;
        }
        // Guests get a Login/Register choice. Each button opens REGISTRATION with a LoginType
        // number passed as text in the message slot, which SpawnScreen hands to
        // RegistrationManager.ShowScreen.
        if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
		{
			ShowMessage("Please login to continue", () =>
			{
				ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.LOGIN + "");
			}, () =>
			{
				ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.REGISTER + "");
			}, "Login", "Register");
		}
		else
		{
			balancePopup.SetActive(true);
		}
	}

	/// <summary>
	/// display sliding menu panel
	/// </summary>
	public void ShowSlidingMenu(bool isShow)
	{
		// Any open current-game popup is closed before the menu panel changes.
		ActiveTablesManager.Instance.ToggleCurrentGamePopUp(false);
		slidingMenu.SetActive(isShow);
	}

	public void ShowInsurance()
	{
		ShowMessage("To avoid loss in Rummy Game.\nYour insurance will be activated once you become VIP Member.\nTo get more information mail us on support@cardgames.example", null);
	}


	/// <summary>
	/// Sets the room type from the current join event.
	/// </summary>
	/// <param name="roomType">Main parameter is the room type which has to be set.</param>
	public void SetRoomType(GameType roomType)
	{
		this.roomType = roomType;
	}

	/// <summary>
	/// Gets the room type.
	/// </summary>
	/// <returns>returns the current room type.</returns>
	public GameType GetRoomType()
	{
		return roomType;
	}


	private void UpdateCurrentTime()
	{
		// Padding goes by string length: hour 9 and minute 5 become "09" and "05", and the text
		// reads "|09:05".
		string minute = DateTime.Now.Minute + "";
		string hour = DateTime.Now.Hour + "";

		if (minute.Length <= 1)
		{
			minute = "0" + minute;
		}
		if (hour.Length <= 1)
		{
			hour = "0" + hour;
		}

		currentTimeText.text = "|" + hour + ":" + minute;
		// Random.Range with int bounds excludes the upper bound, so the shown count runs from 2 to
		// 2999 and changes on each minute tick.
		onlinePlayersText.text = UnityEngine.Random.Range(2, 3000)+ "";
	}

	/// <summary>
	/// Used to initialize the various core functions associated with the current object.
	/// Called from Start.
	/// </summary>
	private void Init()
	{
		// Texts are filled from the player details already cached, before any server reply
		// arrives.
		UpdateAllText();

		// Children of layers 1, 2 and 4 are destroyed. The count is read once, and Destroy only
		// takes effect at the end of the frame, so GetChild(i) stays valid through each loop.
		for (int i = 0, count = screenLayer[(int)UIScreenLayers.LAYER_1].childCount; i < count; i++)
		{
			Destroy(screenLayer[(int)UIScreenLayers.LAYER_1].GetChild(i).gameObject);
		}
		for (int i = 0, count = screenLayer[(int)UIScreenLayers.LAYER_2].childCount; i < count; i++)
		{
			Destroy(screenLayer[(int)UIScreenLayers.LAYER_2].GetChild(i).gameObject);
		}
		for (int i = 0, count = screenLayer[(int)UIScreenLayers.LAYER_4].childCount; i < count; i++)
		{
			Destroy(screenLayer[(int)UIScreenLayers.LAYER_4].GetChild(i).gameObject);
		}
		// The cover is removed only after the three layers have been cleared.
		gameHideImage.SetActive(false);

		// Verified users get a menu screen and a records fetch; unverified users get the login
		// form.
		if (GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
		{
			// The reason behind taking these this else condition followed by if condition is, before when user try to login when user
			// had data into PlayerPersonalDetails variable.
			if (GlobalGameManager.instance.isShowGameModeScreen)
			{
				// The flag is cleared before any screen is toggled, so this game-mode path runs
				// once per request.
				GlobalGameManager.instance.isShowGameModeScreen = false;
				ToggleScreen(ScreenType.ROOM_TYPE_SELECTION, true);
				// In friends mode a joiner gets MAIN_MENU instead. It shares layer 1 with
				// ROOM_TYPE_SELECTION, so that call closes the room type screen.
				if (GlobalGameManager.instance.GetGameMode() == GameMode.PLAY_WITH_FRIENDS)
				{
					if (!GlobalGameManager.instance.GetRoomDetails().isRoomJoiner)
					{
						ToggleScreen(ScreenType.ROOM_TYPE_SELECTION, true);
					}
					else
					{
						ToggleScreen(ScreenType.MAIN_MENU, true);
					}
				}
				else
				{
					ToggleScreen(ScreenType.ROOM_TYPE_SELECTION, true);
				}
			}
			else
			{
				ToggleScreen(ScreenType.MAIN_MENU);
			}
			// Offline at startup starts the 2 s connectivity poll, which fetches the records once
			// the connection returns.
			if (WebServices.instance.IsInternetAvailable())
			{
				FetchUserRecords();
			}
			else
			{
				ToggleNetCheckRoutine(true);
			}
		}
		else
		{
			// The LOGIN number travels as text through the message parameter to the registration
			// screen.
			ToggleScreen(ScreenType.REGISTRATION, true,false,(int)LoginType.LOGIN + "");
		}

	}

	public void GetKycStatus()
	{
		// Sends the user id and email. The reply goes to the GetKycDetails branch of
		// OnServerResponseFound, whose only effect on player data is setting isKycApproved.
		KYCStatusData kycStatusData = new KYCStatusData();
		PlayerPersonalDetails playerPersonalDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();
		kycStatusData.userId = GlobalGameManager.USER_ID + "";
		kycStatusData.emailId = playerPersonalDetails.emailId;
		WebServices.instance.SendRequest(RequestType.GetKycDetails, JsonMapper.ToJson(kycStatusData), true, true, OnServerResponseFound);
	}

	/// <summary>
	/// Update texts which we are used in Main Menu
	/// Basicaly it should be called when get data from server and post any update from database
	/// </summary>
	public void UpdateAllText()
	{
		PlayerPersonalDetails playerPersonalDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();
		// A null first game-point entry becomes an empty string before Utility.ConvertAmountText
		// formats it.
		coinText.text = Utility.ConvertAmountText(playerPersonalDetails.gamePoints[0] ?? "");
		totalBalanceText.text = playerPersonalDetails.mainWallet;
		userName.text = playerPersonalDetails.userName;
		// An empty win wallet is written back as "0" into the shared details, so this parse and
		// later ones see a number.
		playerPersonalDetails.winWallet = playerPersonalDetails.winWallet.Length == 0 ? "0" : playerPersonalDetails.winWallet;
		try
		{
			// The float is parsed and then cast, which truncates: "12.75" shows as "12 RPs" and
			// "12".
			winbalanceText.text = (int)float.Parse(playerPersonalDetails.winWallet) + " RPs";
			withdrawCoinsText.text = (int)float.Parse(playerPersonalDetails.winWallet) + "";
		}
		catch
		{
			winbalanceText.text = float.Parse(playerPersonalDetails.winWallet) + " RPs";
			withdrawCoinsText.text = float.Parse(playerPersonalDetails.winWallet) + "";
		}
	}

	IEnumerator WaitAndHideSplashScreen()
	{
		// After two seconds the splash is closed and the same login-state branch as Init chooses
		// the next screen.
		yield return new WaitForSeconds(2);
		DestroyOldScreens(ScreenType.SPLASH);
		if (GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
		{
			ToggleScreen(ScreenType.MAIN_MENU, true);
			if (WebServices.instance.IsInternetAvailable())
			{
				FetchUserRecords();
			}
			else
			{
				ToggleNetCheckRoutine(true);
			}
		}
		else
		{
			ToggleScreen(ScreenType.REGISTRATION, true,false, (int)LoginType.LOGIN + "");
		}
	}

	/// <summary>
	/// Change the ambience icon.
	/// </summary>
	public void SetAmbienceIcon(int index)
	{
		// Only saves the index under SelectedAmbienceIndex in player prefs; no icon is touched
		// here.
		PlayerPrefsData.SaveData(PrefsKey.SelectedAmbienceIndex, index);

	}

	public bool IsRunningGameAvailable()
	{
		// Delegates to ActiveTablesManager; the WITHDRAW case uses it to refuse a withdrawal while
		// tables are running.
		return ActiveTablesManager.Instance.IsRunningGameAvailable();
	}

	public void OnClickOnCurrentGame()
	{
		// The previous-match status flag is set before parsing. If the saved data is empty or does
		// not parse, only an error is logged.
		GlobalGameManager.instance.TogglePreviousMatchStatus(true);
		RoomData roomData = new RoomData();
		string previousMatchData = PlayerPrefsData.GetString(PrefsKey.PreviousMatchDetails,"");
		if (previousMatchData.Length > 0)
		{
			// JsonUtility, not LitJson, rebuilds the saved RoomData. Its isRoomJoiner value also
			// sets the global joiner flag before the game scene loads.
			roomData = JsonUtility.FromJson<RoomData>(previousMatchData);
			if (roomData != null)
			{
				GlobalGameManager.instance.SetRoomData(roomData);
				GlobalGameManager.IsRoomJoiner = roomData.isRoomJoiner;
				LoadInGameScene();
			}
			else
			{
				Debug.LogError("Null Reference exception got null object while parsing previous match data.");
			}
		}
		else
		{
			Debug.LogError("Null Reference excption found previous match details not found...");
		}
	}

	public void OnClickOnMyTicket(GameObject gm)
	{
		if (!isShowingNoTicketAnimation)
		{
			StartCoroutine(WaitAndShowNoTicketAnimation(gm));
		}
	}

	IEnumerator WaitAndShowNoTicketAnimation(GameObject gm)
	{
		isShowingNoTicketAnimation = true;
		gm.SetActive(true);
		// The original scale is saved so the popup can grow from zero up to it and be restored
		// after shrinking.
		Vector3 initiialScale = gm.transform.localScale;
		gm.transform.localScale = Vector3.zero;
		// Over 0.5 s, with an overshoot ease, the popup grows to full size. It holds for 2 s and
		// then shrinks with the matching ease.
		gm.transform.DOScale(initiialScale, 0.5f).SetEase(Ease.OutBack);
		yield return new WaitForSeconds(2f);
		gm.transform.DOScale(0f, 0.5f).SetEase(Ease.InBack);
		// The 0.6 s wait outlasts the 0.5 s shrink tween before the scale is reset and the object
		// hidden, so the next show starts from the full scale.
		yield return new WaitForSeconds(0.6f);
		gm.transform.localScale = initiialScale;
		gm.SetActive(false);
		isShowingNoTicketAnimation = false;
	}


	public void OnClickOnButtons(string eventName)
	{
		// The click sound plays even when buttons are locked.
		SoundManager.instance.PlayClickSound();

		if (!isButtonLock)
		{
			switch (eventName)
			{
				case "activeOffers":
					ShowMessage("There are no active offers", null);
					break;
				case "upgradeApp":
					ShowMessage("Your app is Up to Date", null);
					break;
			}
		}

		// The lock is taken after the switch, whatever the event. ToggleButtonLock releases it on
		// a later frame, so only a second call in the same frame is ignored.
		ToggleButtonLock(true);
	}


	public void HandleUiEvents(MainMenuButtonEvent eventType)
	{
		// The click sound and closing the current-game popup happen for every event, locked or
		// not. Most cases then check isButtonLock and log an error instead of acting.
		SoundManager.instance.PlayClickSound();

        ActiveTablesManager.Instance.ToggleCurrentGamePopUp(false);

		switch (eventType)
		{
			case MainMenuButtonEvent.HOME:
				if (!isButtonLock)
				{
					ToggleScreen(ScreenType.MAIN_MENU, true);
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;

			case MainMenuButtonEvent.SCRATCH_CARD_POINTS:
				// Only logs an analytics event; no screen opens.
				FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Scrath_Card_Points,0);
				break;

			case MainMenuButtonEvent.GAME:
				if (!isButtonLock)
				{
					ShowMessage("Comming Soon", null);
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;

			case MainMenuButtonEvent.TURNAMENT:
				if (!isButtonLock)
				{
					ShowMessage("Comming Soon", null);
					FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Tournaments,0);
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;

			case MainMenuButtonEvent.SETTINGS:
				if (!isButtonLock)
				{
					// Closes settings when they are open. Otherwise opens them and logs the
					// analytics event, which happens only on opening.
					if (IsScreenActive(ScreenType.SETTINGS))
					{
						ToggleScreen(ScreenType.SETTINGS, false);
					}
					else
					{
						ToggleScreen(ScreenType.SETTINGS, true);
						FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Settings_Main_Menu,0);
					}
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;

			case MainMenuButtonEvent.PLAY_NOW:
				{
					// Does not check the button lock and does not go through StartGame. It sets
					// online mode and loads the game scene with the room data GlobalGameManager
					// already holds.
					GlobalGameManager.instance.SetGameMode(GameMode.ONLINE);
					StartCoroutine(WaitAndLoadScene());
				}
				break;

			case MainMenuButtonEvent.PLAYER_PROFILE:
				// Guests get the Login/Register prompt. Verified users toggle PLAYER_PROFILE with
				// the lock on, and isShowKYC is cleared for the plain profile view.
				if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
				{
					ShowMessage("Please login to continue", () =>
					{
						ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.LOGIN + "");
					}, () =>
					{
						ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.REGISTER + "");
					}, "Login", "Register");
				}
				else
				{
					if (!isButtonLock)
					{
						isShowKYC = false;
						ToggleScreen(ScreenType.PLAYER_PROFILE, !IsScreenActive(ScreenType.PLAYER_PROFILE), true);
						FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Profile,0);
					}
				}
				break;

			case MainMenuButtonEvent.UPDATE_APP:
				Application.OpenURL("https://www.cardgames.example/");
				break;

			case MainMenuButtonEvent.QUIT_GAME:
				// The No action is empty, so that button only closes the dialog.
				ShowMessage("Do you really want to exit?", () =>
					{
						Debug.LogError("Quit Game Called...");
						Application.Quit();
					}, () =>
					{

					}, "Yes", "No");
				break;

			case MainMenuButtonEvent.HELP:
				if (!isButtonLock)
				{
					ToggleScreen(ScreenType.TUTORIAL, true);
					FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Help,0);
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;


			case MainMenuButtonEvent.PRIVATE_TABLE:
				if (!isButtonLock)
				{
					// When the private room screen is open, the button closes it and tells the
					// room handler, if there is one, to switch back to random play.
					if (IsScreenActive(ScreenType.PRIVATE_ROOM))
					{
						DestroyOldScreens(ScreenType.PRIVATE_ROOM);
						MainMenuRoomHandller.instance?.OnChangeMode((int)PlayWithType.RANDOM);
					}
					else
					{
						// Returning here ends the method before any screen changes; the lock taken
						// earlier in ToggleScreen is never requested.
						if (!WebServices.instance.IsInternetAvailable())
						{
							ShowMessage("Internet connection not found, please check your internet connection.", null);
							return;
						}
						ToggleScreen(ScreenType.PRIVATE_ROOM, true);
					}
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;

			case MainMenuButtonEvent.CREATE_ROOM:
				if (!isButtonLock)
				{
					if (!WebServices.instance.IsInternetAvailable())
					{
						ShowMessage("Internet connection not found, please check your internet connection.", null);
						return;
					}
					// Creator path: the private room is closed, the joiner flag cleared and
					// friends mode set before room type selection, so StartGame later copies
					// isRoomJoiner = false into the room.
					DestroyOldScreens(ScreenType.PRIVATE_ROOM);
					GlobalGameManager.IsRoomJoiner = false;
					GlobalGameManager.instance.SetGameMode(GameMode.PLAY_WITH_FRIENDS);
					ToggleScreen(ScreenType.ROOM_TYPE_SELECTION, true);
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;

			case MainMenuButtonEvent.JOIN_ROOM:
				if (!isButtonLock)
				{
					if (!WebServices.instance.IsInternetAvailable())
					{
						ShowMessage("Internet connection not found, please check your internet connection.", null);
						return;
					}
					DestroyOldScreens(ScreenType.PRIVATE_ROOM);
					// Joiner path: the joiner flag is set and the game scene is loaded straight
					// away, with no room type selection.
					GlobalGameManager.IsRoomJoiner = true;
					GlobalGameManager.instance.SetGameMode(GameMode.PLAY_WITH_FRIENDS);
					LoadInGameScene();
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;

			case MainMenuButtonEvent.ADD_CASH:
				if (!isButtonLock)
				{
					if (!WebServices.instance.IsInternetAvailable())
					{
						ShowMessage("Internet connection not found, please check your internet connection.", null);
						return;
					}
					// PAYMENT still passes through ToggleScreen's blocked-account check before it
					// opens.
					ToggleScreen(ScreenType.PAYMENT, true);
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;

			case MainMenuButtonEvent.WITHDRAW:
				if (!isButtonLock)
				{
					// Checks run in order: login, then internet, then running tables. Only then
					// does REDEEM open, and ToggleScreen also refuses it for blocked accounts.
					if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
					{
						ShowMessage("Please login to continue", () =>
						{
							ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.LOGIN + "");
						}, () =>
						{
							ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.REGISTER + "");
						}, "Login", "Register");
						return;
					}
					if (!WebServices.instance.IsInternetAvailable())
					{
						ShowMessage("Internet connection not found, please check your internet connection.", null);
						return;
					}
					if (IsRunningGameAvailable())
					{
						// Okay reopens the current-game popup that was closed at the top of this
						// method; Cancel does nothing.
						ShowMessage("You have running tables, please finish and come back.", () =>
						{
							ActiveTablesManager.Instance.ToggleCurrentGamePopUp(true);
						}, () =>
						{

						}, "Okay", "Cancel");
						return;
					}
					ToggleScreen(ScreenType.REDEEM, true);
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;


			case MainMenuButtonEvent.SUPPPORT:
				if (!isButtonLock)
				{

					// While table selection is showing, this button returns to the main menu
					// instead of opening support.
					if (IsScreenActive(ScreenType.TABLE_SELECTION))
					{
						ToggleScreen(ScreenType.MAIN_MENU, true);
					}
					else
					{
						if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
						{
							ShowMessage("Please login to continue", () =>
							{
								ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.LOGIN + "");
							}, () =>
							{
								ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.REGISTER + "");
							}, "Login", "Register");
							return;
						}
						if (!WebServices.instance.IsInternetAvailable())
						{
							ShowMessage("Internet connection not found, please check your internet connection.", null);
							return;
						}
						ToggleScreen(ScreenType.SUPPORT, true);
					}
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;

			case MainMenuButtonEvent.TABLE_SELECTION:
				if (!isButtonLock)
				{

					// Table selection and the main menu share layer 1, so opening either one
					// closes the other.
					if (IsScreenActive(ScreenType.TABLE_SELECTION))
					{
						ToggleScreen(ScreenType.MAIN_MENU, true);
					}
					else
					{
						ToggleScreen(ScreenType.TABLE_SELECTION, true);
					}
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;

			case MainMenuButtonEvent.NOTIFICATION:
				if (!isButtonLock)
				{

					// Notification and the main menu share layer 1, so this switches between them.
					if (IsScreenActive(ScreenType.NOTIFICATION))
					{
						ToggleScreen(ScreenType.MAIN_MENU, true);
					}
					else
					{
						ToggleScreen(ScreenType.NOTIFICATION, true);
					}
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;

			case MainMenuButtonEvent.REFER_EARN:
				if (!isButtonLock)
				{

                    // An open refer screen is closed with the lock on, and break leaves the switch
                    // before the login and internet checks.
                    if (IsScreenActive(ScreenType.REFER_EARN))
                    {
                        ToggleScreen(ScreenType.REFER_EARN, false,true);
                        break;
					}

					if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
					{
						ShowMessage("Please login to continue", () =>
						{
							ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.LOGIN + "");
						}, () =>
						{
							ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.REGISTER + "");
						}, "Login", "Register");
						return;
					}
					if (!WebServices.instance.IsInternetAvailable())
					{
						ShowMessage("Internet connection not found, please check your internet connection.", null);
						return;
					}
					// SpawnScreen writes the referral code into the new REFER_EARN copy.
					ToggleScreen(ScreenType.REFER_EARN, true);
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;

			case MainMenuButtonEvent.SHARE_CODE:
				if (!isButtonLock)
				{
					// Shares whatever referral code the cached details hold; no login check is
					// made here.
					NativeFunctionalityIntegration.SharedInstance.ShareRefferalCode(GlobalGameManager.instance.GetPlayerPersonalDetails().referralCode);
				}
				break;

			case MainMenuButtonEvent.LOGOUT:
				if (!isButtonLock)
				{
					SoundManager.instance.PlayClickSound();
					ShowMessage("Are you sure you want to logout?", () =>
					{
						// The logout request body is built by hand from the user id and sent with
						// no callback. The local logout and the login screen follow at once,
						// without waiting for the reply.
						string sendData = "{\"userId\":\"" + GlobalGameManager.USER_ID + "\"}";
						WebServices.instance.SendRequest(RequestType.Logout, sendData, true);
						ShowSlidingMenu(false);
						GlobalGameManager.instance.LogOut();
						ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.LOGIN + "");
					}, null, "Yes", "No");
				}
				break;

			case MainMenuButtonEvent.INSURANCE:
				if (!isButtonLock)
				{
					ToggleScreen(ScreenType.INSURANCE, !IsScreenActive(ScreenType.INSURANCE), true);
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;

			case MainMenuButtonEvent.FACEBOOK:
				if (RegistrationManager.instance != null)
				{
					FacebookIntegration.instance.Login();
				}
				break;

			case MainMenuButtonEvent.MY_ACCOUNT:

				// For this case the login check comes before the lock check, so a locked guest
				// still sees the login prompt.
				if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
				{
					ShowMessage("Please login to continue", () =>
					{
						ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.LOGIN + "");
					}, () =>
					{
						ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.REGISTER + "");
					}, "Login", "Register");

					return;
				}
				if (!isButtonLock)
				{
					if (IsScreenActive(ScreenType.MY_ACCOUNT))
					{
						ToggleScreen(ScreenType.MY_ACCOUNT, false,true);
					}
					else
					{
						ToggleScreen(ScreenType.MY_ACCOUNT, true);
					}
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;

			case MainMenuButtonEvent.KYC:
				// PLAYER_PROFILE opens only when no PlayerProfileManager instance exists.
				// Otherwise the else branch logs, the same as for a lock.
				if (!isButtonLock && PlayerProfileManager.instance == null)
				{
					isShowKYC = true;
					ToggleScreen(ScreenType.PLAYER_PROFILE, true,true);
					FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Profile,0);
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;

			case MainMenuButtonEvent.TRANSACTIONS:
				if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
				{
					ShowMessage("Please login to continue", () =>
					{
						ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.LOGIN + "");
					}, () =>
					{
						ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.REGISTER + "");
					}, "Login", "Register");

					return;
				}
				if (!isButtonLock)
				{
					// Toggles transactions by whether a TRANSACTIONS screen is currently on its
					// layer.
					ToggleScreen(ScreenType.TRANSACTIONS, !IsScreenActive(ScreenType.TRANSACTIONS),true);
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;

			case MainMenuButtonEvent.TUTORIAL:
				if (!isButtonLock)
				{
					ToggleScreen(ScreenType.TUTORIAL, !IsScreenActive(ScreenType.TUTORIAL),true);
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;

			case MainMenuButtonEvent.GAME_HISTORY:
				
				if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
				{
					ShowMessage("Please login to continue", () =>
					{
						ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.LOGIN + "");
					}, () =>
					{
						ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.REGISTER + "");
					}, "Login", "Register");

					return;
				}
				if (!isButtonLock)
				{
					// Game history toggles the same way, after the login check.
					ToggleScreen(ScreenType.GAME_HISTORY, !IsScreenActive(ScreenType.GAME_HISTORY),true);
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;


			case MainMenuButtonEvent.ACTIVE_OFFERS:
				if (!isButtonLock)
				{
					ToggleScreen(ScreenType.ACTIVE_OFFERS_SCREEN, !IsScreenActive(ScreenType.ACTIVE_OFFERS_SCREEN),true);
				}
				else
				{
					Debug.LogError("Button is lock returning from method ..");
				}
				break;

			default:
				// Any event without a case only logs; the click sound and popup closing above
				// still happen.
				Debug.LogError("Unhandled Main Menu Event Found = " + eventType);
				break;
		}
	}

	public void StartGame(RoomData room, GamePlayManager gamePlayManager = null)
	{
		// In friends mode the room takes the global joiner flag and mode, so the join and the
		// scene load see them.
		if (GlobalGameManager.instance.GetGameMode() == GameMode.PLAY_WITH_FRIENDS)
		{
			room.isRoomJoiner = GlobalGameManager.IsRoomJoiner;
			room.gameMode = GameMode.PLAY_WITH_FRIENDS;
			GlobalGameManager.instance.SetGameMode(GameMode.PLAY_WITH_FRIENDS);
		}
		if (room.gameMode == GameMode.ONLINE)
		{
			// An online room takes its free flag from the global free mode; other modes keep the
			// flag they came with.
			room.isFree = GlobalGameManager.instance.IsFreeMode();
		}

		if (room.gameMode != GameMode.OFFLINE)
		{
			if (!GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified)
			{
				ShowMessage("Please login to continue", () =>
				{
					ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.LOGIN + "");
				}, () =>
				{
					ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.REGISTER + "");
				}, "Login", "Register");

				// Each refusal below hides the room selection loading screen before returning.
				currentRoomSelection?.HideLoadingScreen(true);
				return;
			}
		}

		if (!room.isFree)
		{
			Debug.LogError("First");
			if (room.gameMode != GameMode.OFFLINE)
			{
				// The entry fee is compared, as floats, with the first game-point entry. A fee of
				// 50 against "40.00" refuses; 40 against "40.00" passes, since only a strictly
				// greater fee refuses.
				if (float.Parse(room.requireAmountForEntry.ToString()) > float.Parse(GlobalGameManager.instance.GetPlayerPersonalDetails().gamePoints[0]))
				{
					// A caller that passes a GamePlayManager gets a toast. Other callers get a
					// dialog whose Yes opens PAYMENT.
					if (gamePlayManager != null)
					{
						NativeFunctionalityIntegration.SharedInstance.ShowToastMessage("You don't have sufficient funds to play on this table.");
					}
					else
					{
						ShowMessage("You don't have sufficient funds to play on this table. Do you want to add cash?", () =>
						{
							ToggleScreen(ScreenType.PAYMENT, true);
						}, () =>
						{

						}, "Yes", "No");
					}
					currentRoomSelection?.HideLoadingScreen(true);
					return;
				}
			}
		}

		if (room.gameMode != GameMode.OFFLINE)
		{
			if (!WebServices.instance.IsInternetAvailable())
			{
				Debug.LogError("Internet connection not available");
				ShowMessage("Internet connection not available, please check your internet connection and try again.", null);
				currentRoomSelection?.HideLoadingScreen(true);
				return;
			}
		}

		// The room is stored before layer 1 is cleared, because ProcedToJoinRoom reads it back
		// from GlobalGameManager.
		GlobalGameManager.instance.SetRoomData(room);
		DestroyOldScreens(UIScreenLayers.LAYER_1);
		// Offline and fun modes go ahead now. Other modes first refresh the records so the balance
		// is current, and the Login reply continues through UpdateBalanceByRunningGames to
		// ProcedToJoinRoom.
		if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE || GlobalGameManager.instance.GetGameMode() == GameMode.FUN_MODE)
		{
			ProcedToJoinRoom();
		}
		else
		{
			isLoadInGame = true;
			FetchUserRecords();
		}
	}

	void ProcedToJoinRoom()
	{
		// Repeats StartGame's balance and internet checks against the refreshed balance, which
		// already has the running-table fees subtracted.
		RoomData room = GlobalGameManager.instance.GetRoomDetails();
		if (!room.isFree)
		{
			Debug.LogError("Second");
			if (room.gameMode != GameMode.OFFLINE)
			{
				if (float.Parse(room.requireAmountForEntry.ToString()) > float.Parse(GlobalGameManager.instance.GetPlayerPersonalDetails().gamePoints[0]))
				{
					ShowMessage("You don't have sufficient balance to enter in room, please purchase some balance to continue. would you like to purchase balance?", () =>
					{
						// Yes routes through HandleUiEvents, so adding cash gets the lock,
						// internet and blocked-account checks.
						HandleUiEvents(MainMenuButtonEvent.ADD_CASH);
					}, () =>
					{
					}, "Yes", "No");
					currentRoomSelection?.HideLoadingScreen(true);

					return;
				}
			}
		}

		if (room.gameMode != GameMode.OFFLINE)
		{
			if (!WebServices.instance.IsInternetAvailable())
			{
				Debug.LogError("Internet connection not available");
				ShowMessage("Internet connection not available, please check your internet connection and try again.", null);
				currentRoomSelection?.HideLoadingScreen(true);
				return;
			}
		}


		// Success also hides the room selection loading screen before the scene load begins.
		currentRoomSelection?.HideLoadingScreen(true);
		LoadInGameScene();
	}


	public void LoadInGameScene()
	{
		// Runs as a coroutine so the screen changes are shown before the scene load is called.
		StartCoroutine(WaitAndLoadScene());
	}


	IEnumerator WaitAndLoadScene()
	{
		// Layer 1 is emptied before the loading cover goes up.
		DestroyOldScreens(UIScreenLayers.LAYER_1);
		yield return new WaitForSeconds(0);

		// LOADING_EMPTY, on layer 7, covers the menu for about 0.4 s before the load call.
		ToggleScreen(ScreenType.LOADING_EMPTY, true);
		yield return new WaitForSeconds(0);
		yield return new WaitForSeconds(.4f);
		// The scene is loaded under the name "Table" plus the room id, with the stored room data
		// passed along.
		GlobalGameManager.instance.LoadScene(GameScenes.GamePlay, "Table" + GlobalGameManager.instance.GetRoomDetails().roomId, GlobalGameManager.instance.GetRoomDetails());
	}

	public void SyncActiveTables()
	{
		// When a room selection screen exists, only logs; nothing is synced here.
		if (GetScreen(ScreenType.ROOM_SELECTION) != null)
		{
			Debug.LogError("TO DO! ===== SyncActiveTables");
		}
	}


	IEnumerator WaitForAnimationToEnd(ScreenType screenType, bool isShow, bool isLockScreen = true, string messageToShow = "", bool isAvoidDestroy = false, bool isShowSingleButtonPopUp = true, Action onClickOnMessageOkButton = null, Action onClickOnMessageYesButton = null, Action onClickOnMessageNoButton = null, string messagePopUpYesButtonText = "", string messagePopUpNoButtonText = "")
	{
		// Gives the closing screens 0.2 s before ToggleScreen runs again with exactly the same
		// arguments.
		yield return new WaitForSeconds(.2f);
		ToggleScreen(screenType, isShow, isLockScreen, messageToShow, isAvoidDestroy, isShowSingleButtonPopUp, onClickOnMessageOkButton, onClickOnMessageYesButton, onClickOnMessageNoButton, messagePopUpYesButtonText, messagePopUpNoButtonText);
	}

	public void ShowMessage(string messageToShow, Action callBackMethod = null, string okButtonText = "OK")
	{
		// Single-button message. The button text travels in the yes-text slot, which SpawnScreen
		// passes to ShowSingleButtonPopUp. Messages never lock buttons.
		ToggleScreen(ScreenType.MESSAGE, true, false, messageToShow, false, true, callBackMethod, null, null, okButtonText);
	}

	public void ShowMessage(string messageToShow, Action onClickOnYes, Action onClickOnNo, string yesButtonText = "Yes", string noButtontext = "No")
	{
		// Two-button message: the ok callback is null, and the yes and no callbacks and texts go
		// through to ShowDualButtonPopUp.
		ToggleScreen(ScreenType.MESSAGE, true, false, messageToShow, false, false, null, onClickOnYes, onClickOnNo, yesButtonText, noButtontext);
	}

	/// <summary>
	/// Shows the screen when it is not open and hides it when it is.
	/// </summary>
	public void ToggleScreen(ScreenType screenType)
	{
		// Open or closed is decided by IsScreenActive, which only checks whether the screen is a
		// child of its layer.
		ToggleScreen(screenType, !IsScreenActive(screenType));
	}

	/// <summary>
	/// Toggle particular screen
	/// </summary>
	/// <param name="screenType">Screen type.</param>
	/// <param name="isShow">If set to <c>true</c> is show.</param>
	/// <param name="isLockScreen">If set to <c>true</c> is lock screen.</param>
	/// <param name="messageToShow">Message to show.</param>
	/// <param name="isAvoidDestroy">If set to <c>true</c> is avoid destroy.</param>
	/// <param name="isShowSingleButtonPopUp">If set to <c>true</c> is show single button pop up.</param>
	/// <param name="onClickOnMessageOkButton">On click on message ok button.</param>
	/// <param name="onClickOnMessageYesButton">On click on message yes button.</param>
	/// <param name="onClickOnMessageNoButton">On click on message no button.</param>
	/// <param name="messagePopUpYesButtonText">Message pop up yes button text.</param>
	/// <param name="messagePopUpNoButtonText">Message pop up no button text.</param>
	public void ToggleScreen(ScreenType screenType, bool isShow, bool isLockScreen = true, string messageToShow = "", bool isAvoidDestroy = false, bool isShowSingleButtonPopUp = true, Action onClickOnMessageOkButton = null, Action onClickOnMessageYesButton = null, Action onClickOnMessageNoButton = null, string messagePopUpYesButtonText = "", string messagePopUpNoButtonText = "")
	{
		if (isShow)
		{
			// Payment and redeem are checked only when opening. CheckAndShowMessageForCashVersion
			// returns false, so only a blocked account stops them here.
			if (screenType == ScreenType.PAYMENT || screenType == ScreenType.REDEEM)
			{
				if (CheckAndShowMessageForCashVersion())
				{
					return;
				}

				if (GlobalGameManager.instance.GetPlayerPersonalDetails().isBlocked)
				{
					instance.ShowBlockedMessage();
					return;
				}
			}
		}
		UIScreenLayers screenLayer = GetScreenLayer(screenType);
		if (isLockScreen)
		{
			// The lock clears on a later frame, so it only swallows button input for the rest of
			// this frame.
			ToggleButtonLock(true);
		}

		// When hiding registration, if RegistrationManager reports that DestroyAllScreen acted,
		// the whole call is repeated after 0.2 s.
		if (screenType == ScreenType.REGISTRATION && !isShow)
		{
			if (RegistrationManager.instance != null)
			{
				if (RegistrationManager.instance.DestroyAllScreen())
				{
					StartCoroutine(WaitForAnimationToEnd(screenType, isShow, isLockScreen, messageToShow, isAvoidDestroy, isShowSingleButtonPopUp, onClickOnMessageOkButton, onClickOnMessageYesButton, onClickOnMessageNoButton, messagePopUpYesButtonText, messagePopUpNoButtonText));
					return;
				}
			}
		}
		// DestroyOldScreens returns 0 when the target is already on its layer (on a hide it has
		// just been closed), 1 when other screens were closed, and 2 when nothing was there. On 1
		// the request is retried after 0.2 s. For example, opening SETTINGS while PLAYER_PROFILE
		// sits on layer 2 closes the profile, gets 1, and spawns SETTINGS on the retry once the
		// profile has left the layer.
		int check = DestroyOldScreens(screenLayer, screenType, isShow, messageToShow, isAvoidDestroy);
		if (check == 0)
		{
			return;
		}

		if (check == 1)
		{
			StartCoroutine(WaitForAnimationToEnd(screenType, isShow, isLockScreen, messageToShow, isAvoidDestroy, isShowSingleButtonPopUp, onClickOnMessageOkButton, onClickOnMessageYesButton, onClickOnMessageNoButton, messagePopUpYesButtonText, messagePopUpNoButtonText));
			return;
		}

		if (isShow)
		{
			// A layer 3 screen is the existing object in screens, activated and shown. Every other
			// layer gets a fresh copy from SpawnScreen.
			if (screenLayer == UIScreenLayers.LAYER_3)
			{
				screens[(int)screenType].SetActive(true);
				screens[(int)screenType].GetComponent<ScreenScript>().ToggleScreen(true);
			}
			else
			{
				// Fetches the screen to be shown.
				SpawnScreen(screenType, screenLayer, messageToShow, isShowSingleButtonPopUp, onClickOnMessageOkButton, onClickOnMessageYesButton, onClickOnMessageNoButton, messagePopUpYesButtonText, messagePopUpNoButtonText);
			}

		}
		else
		{
			if (screenLayer == UIScreenLayers.LAYER_3)
			{
				screens[(int)screenType].GetComponent<ScreenScript>().ToggleScreen(false);
			}
		}
	}

	public void DestroyOldScreens(ScreenType screenType, bool isLockButton = true, bool isAvoidDestroy = false)
	{
		// Closes only the screens of the given type on its layer, then sets the lock as asked; by
		// default it locks for one frame.
		UIScreenLayers screenLayer = GetScreenLayer(screenType);
		for (int i = 0, count = this.screenLayer[(int)screenLayer].childCount; i < count; i++)
		{
			Transform currentSScreen = this.screenLayer[(int)screenLayer].GetChild(i);
			ScreenScript screenScript = currentSScreen.gameObject.GetComponent<ScreenScript>();
			if ((ScreenType)screenScript.GetScreenType() == screenType)
			{
				screenScript.ToggleScreen(false, isAvoidDestroy);
			}
		}
		ToggleButtonLock(isLockButton);
	}

	public void DestroyOldScreens(UIScreenLayers uiLayer)
	{
		// Closes every screen on the layer with a plain ToggleScreen(false), whatever its type.
		for (int i = 0, count = screenLayer[(int)uiLayer].childCount; i < count; i++)
		{
			ScreenScript screenScript = screenLayer[(int)uiLayer].GetChild(i).gameObject.GetComponent<ScreenScript>();
			screenScript.ToggleScreen(false);
		}
	}

	/// <summary>
	/// Destroy the screens which is already inside the screen layer
	/// </summary>
	/// <returns>0 : when not found the selecte screen, 1: user can create the selcted screen, 2: destroyed ALL</returns>
	/// <param name="uiLayer">Ui layer.</param>
	/// <param name="screenType">Screen type.</param>
	/// <param name="isShow">If set to <c>true</c> is show.</param>
	/// <param name="messageToShow">Message to show.</param>
	/// <param name="isAvoidDestroy">If set to <c>true</c> is avoid destroy.</param>
	private int DestroyOldScreens(UIScreenLayers uiLayer, ScreenType screenType, bool isShow, string messageToShow, bool isAvoidDestroy)
	{
		int screenLayer = (int)uiLayer;
		bool isDestroyed = false;
		ScreenScript currentScreen = null;
		// Every screen of another type on the layer is closed. A screen of the requested type is
		// remembered, not closed.
		for (int i = 0, count = this.screenLayer[screenLayer].childCount; i < count; i++)
		{
			Transform child = this.screenLayer[screenLayer].GetChild(i);
			ScreenScript screenScript = child.gameObject.GetComponent<ScreenScript>();
			if ((ScreenType)screenScript.GetScreenType() != screenType)
			{
				this.screenLayer[screenLayer].GetChild(i).gameObject.GetComponent<ScreenScript>().ToggleScreen(false, isAvoidDestroy);
				isDestroyed = true;
			}
			else
			{
				currentScreen = screenScript;
			}
		}
		// On a hide request the remembered screen is closed too.
		if (isShow == false)
		{
			if (currentScreen != null)
			{
				currentScreen.ToggleScreen(false, isAvoidDestroy);
			}
		}
		// Traces for a layer 1 request: a layer holding MAIN_MENU asked for MAIN_MENU closes
		// nothing and finds it, giving 0. Asked for PAYMENT, it closes MAIN_MENU and finds no
		// match, giving 1. An empty layer gives 2.
		if (isDestroyed)
		{
			if (currentScreen != null)
			{
				return 0;
			}
			return 1;
		}
		else
		{
			if (currentScreen != null)
			{
				return 0;
			}
			return 2;
		}
	}

	/// <summary>
	/// Spawns the screen by the given screen type
	/// </summary>
	/// <param name="screenType">Screen type.</param>
	/// <param name="uiLayer">Ui layer.</param>
	/// <param name="messageToShow">Message to show on create message screen.</param>
	/// <param name="isShowSingleButtonPopUp">Is we need to show single button on message only used when screenType = SCREEN_MESSAGE</param>
	/// <param name="onClickOnMessageOkButton">On click on message ok button.</param>
	/// <param name="onClickOnMessageYesButton">On click button message yes button.</param>
	/// <param name="onClickOnMessageNoButton">On click on message no button.</param>
	/// <param name="messagePopUpYesButtonText">Message pop up yes button text.</param>
	/// <param name="messagePopUpNoButtonText">Message pop up no button text.</param>
	private void SpawnScreen(ScreenType screenType, UIScreenLayers uiLayer, string messageToShow, bool isShowSingleButtonPopUp = true, Action onClickOnMessageOkButton = null, Action onClickOnMessageYesButton = null, Action onClickOnMessageNoButton = null, string messagePopUpYesButtonText = "", string messagePopUpNoButtonText = "")
	{
		// The entry of screens indexed by the screen type is copied under its layer transform and
		// shown at once.
		GameObject spawnedScreen = Instantiate(screens[(int)screenType], screenLayer[(int)uiLayer]);
		spawnedScreen.GetComponent<ScreenScript>().ToggleScreen(true);

		// Registration and splash stop the background music. Other screens, except loading,
		// message and fetching data, start or stop it by the MUSIC setting.
		if (screenType == ScreenType.REGISTRATION || screenType == ScreenType.SPLASH)
		{
			SoundManager.instance.ToggleBgMusic(false);
		}
		else if (screenType != ScreenType.SPLASH && screenType != ScreenType.LOADING && screenType != ScreenType.MESSAGE && screenType != ScreenType.FETCHING_DATA)
		{
			if (GlobalGameManager.instance.GetSettingsData().settings[(int)SettingsType.MUSIC])
			{
				SoundManager.instance.ToggleBgMusic(true);
			}
			else// fo no bg music
			{
				SoundManager.instance.ToggleBgMusic(false);
			}
		}

		// Message copies get their text, button labels and callbacks. Registration copies get the
		// message string, which here carries a LoginType number.
		if (screenType == ScreenType.MESSAGE)
		{
			if (isShowSingleButtonPopUp)
			{
				spawnedScreen.GetComponent<MessageScript>().ShowSingleButtonPopUp(messageToShow, onClickOnMessageOkButton, messagePopUpYesButtonText);
			}
			else
			{
				spawnedScreen.GetComponent<MessageScript>().ShowDualButtonPopUp(messageToShow, onClickOnMessageYesButton, onClickOnMessageNoButton, messagePopUpYesButtonText, messagePopUpNoButtonText);
			}
		}
		else if (screenType == ScreenType.REGISTRATION)
		{
			spawnedScreen.GetComponent<RegistrationManager>().ShowScreen(messageToShow);
		}
		if (screenType == ScreenType.FETCHING_DATA)
		{
			// The bar image is taken from the newest FETCHING_DATA copy, so OnProgressBarUpdated
			// and FetchUserRecords drive that copy.
			progressBarImage = spawnedScreen.transform.Find("BarBg/Bar").GetComponent<Image>();
		}
		else if (screenType == ScreenType.REFER_EARN)
		{
			// The referral code is written in as soon as the refer screen is created.
			spawnedScreen.transform.Find("Popup/Code/Text").GetComponent<Text>().text = GlobalGameManager.instance.GetPlayerPersonalDetails().referralCode;
		}
	}

	public void ToggleButtonLock(bool isLockButtons)
	{
		// Any pending unlock is canceled first, so at most one unlock is ever scheduled.
		if (IsInvoking("UnlockButtonEvents"))
		{
			CancelInvoke("UnlockButtonEvents");
		}
		isButtonLock = isLockButtons;
		if (isLockButtons)
		{
			// A zero-delay Invoke runs on a later frame, not at once, so the lock covers the rest
			// of the current frame.
			Invoke("UnlockButtonEvents", 0);
		}
	}


	private void UnlockButtonEvents()
	{
		isButtonLock = false;
	}

	public bool IsButtonLock()
	{
		return isButtonLock;
	}


	public GameObject GetScreen(ScreenType screenName)
	{
		// Returns the first screen of this type found on its layer, or null.
		UIScreenLayers scrrenLayer = GetScreenLayer(screenName);
		for (int i = 0, count = this.screenLayer[(int)scrrenLayer].childCount; i < count; i++)
		{
			ScreenScript screenScript = this.screenLayer[(int)scrrenLayer].GetChild(i).gameObject.GetComponent<ScreenScript>();
			if ((ScreenType)screenScript.GetScreenType() == screenName)
			{
				return screenScript.gameObject;
			}
		}
		return null;


	}

	/// <summary>
	/// Returns layer number by given screen type
	/// </summary>
	/// <returns>The screen layer.</returns>
	/// <param name="screenType">Screen type.</param>
	public UIScreenLayers GetScreenLayer(ScreenType screenType)
	{
		// Maps each screen type to the layer it is spawned on. Unlisted types log an error and
		// fall back to layer 7.
		switch (screenType)
		{
			case ScreenType.MAIN_MENU:
			case ScreenType.REGISTRATION:
			case ScreenType.PAYMENT:
			case ScreenType.TABLE_SELECTION:
			case ScreenType.SUPPORT:
			case ScreenType.ROOM_TYPE_SELECTION:
			case ScreenType.NOTIFICATION:
				return UIScreenLayers.LAYER_1;

			case ScreenType.PRIVATE_ROOM:
			case ScreenType.SETTINGS:
			case ScreenType.PLAYER_PROFILE:
			case ScreenType.KYC_VERIFICATION:
			case ScreenType.REFER_EARN:
			case ScreenType.THEME:
			case ScreenType.MY_ACCOUNT:
			case ScreenType.TRANSACTIONS:
			case ScreenType.GAME_HISTORY:
			case ScreenType.ACTIVE_OFFERS_SCREEN:
				return UIScreenLayers.LAYER_2;

			case ScreenType.REDEEM:
			case ScreenType.TUTORIAL:
			case ScreenType.ROOM_SELECTION:
            case ScreenType.HOW_TO_PLAY:
				return UIScreenLayers.LAYER_4;

			case ScreenType.MESSAGE:
			case ScreenType.INSURANCE:
			case ScreenType.DOWNLOAD_APK_SCREEN:
				return UIScreenLayers.LAYER_6;

			case ScreenType.LOADING:
			case ScreenType.SPLASH:
            case ScreenType.LOADING_EMPTY:
				return UIScreenLayers.LAYER_7;

			case ScreenType.FETCHING_DATA:
				return UIScreenLayers.LAYER_8;

			default:
				Debug.LogError("screen Type not found in GetScreenLayer screenType = " + screenType);
				return UIScreenLayers.LAYER_7;
		}
	}


	private bool IsScreenActive(ScreenType screenName)
	{
		UIScreenLayers scrrenLayer = GetScreenLayer(screenName);
		// A screen counts as active for as long as it stays a child of its layer, even while it is
		// closing.
		for (int i = 0; i < screenLayer[(int)scrrenLayer].childCount; i++)
		{
			if ((ScreenType)screenLayer[(int)scrrenLayer].GetChild(i).gameObject.GetComponent<ScreenScript>().GetScreenType() == screenName)
			{
				return true;
			}
		}
		return false;
	}

	public ScreenType GetDestroyableActiveScreen()
	{
		// Returns the type of the first child of the highest filled layer among 6, 5, 4, 2 and 1,
		// or NULL when all are empty. Each loop returns on its first pass; layers 3, 7 and 8 are
		// not looked at.
		for (int i = 0; i < screenLayer[(int)UIScreenLayers.LAYER_6].childCount; i++)
		{
			return (ScreenType)screenLayer[(int)UIScreenLayers.LAYER_6].GetChild(i).gameObject.GetComponent<ScreenScript>().GetScreenType();

		}
		for (int i = 0; i < screenLayer[(int)UIScreenLayers.LAYER_5].childCount; i++)
		{
			return (ScreenType)screenLayer[(int)UIScreenLayers.LAYER_5].GetChild(i).gameObject.GetComponent<ScreenScript>().GetScreenType();
		}
		for (int i = 0; i < screenLayer[(int)UIScreenLayers.LAYER_4].childCount; i++)
		{
			return (ScreenType)screenLayer[(int)UIScreenLayers.LAYER_4].GetChild(i).gameObject.GetComponent<ScreenScript>().GetScreenType();
		}
		for (int i = 0; i < screenLayer[(int)UIScreenLayers.LAYER_4].childCount; i++)
		{
			return (ScreenType)screenLayer[(int)UIScreenLayers.LAYER_4].GetChild(i).gameObject.GetComponent<ScreenScript>().GetScreenType();
		}
		for (int i = 0; i < screenLayer[(int)UIScreenLayers.LAYER_2].childCount; i++)
		{
			return (ScreenType)screenLayer[(int)UIScreenLayers.LAYER_2].GetChild(i).gameObject.GetComponent<ScreenScript>().GetScreenType();
		}
		for (int i = 0; i < screenLayer[(int)UIScreenLayers.LAYER_1].childCount; i++)
		{
			return (ScreenType)screenLayer[(int)UIScreenLayers.LAYER_1].GetChild(i).gameObject.GetComponent<ScreenScript>().GetScreenType();
		}
		return ScreenType.NULL; // this should never happens
	}


	public void FetchUserBalance()
	{
		// The same fetch as FetchUserRecords with both flags false, so it also shows FETCHING_DATA
		// and may check the app version.
		FetchUserRecords();
	}

	/// <summary>
	/// This method must be called only from main menu. It should not caled from any
	/// other methods/ classes
	///
	/// </summary>
	public void FetchUserRecords(bool isUpdateDeviceId = false, bool isCheckLoginSessions = false)
	{
		Debug.Log("Fetching user records isUpdateDeviceId = " + isUpdateDeviceId + "  isCheckLoginSessions = " + isCheckLoginSessions);

		// A loading screen is opened only when no room selection is active. A session check uses
		// LOADING; a normal fetch uses FETCHING_DATA with its progress bar.
		if (currentRoomSelection == null)
		{
			if (isCheckLoginSessions)
			{
				ToggleScreen(ScreenType.LOADING, true);
			}
			else
			{
				ToggleScreen(ScreenType.FETCHING_DATA, true);
			}
		}

		PlayerPersonalDetails currentPlayerDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();
		// The Login payload is built from the stored login type and details; isUpdateDeviceId only
		// adds a log line here.
		LoginData loginData = LoginData.GetLoginData(GlobalGameManager.instance.GetLoginType(), currentPlayerDetails);
		if (isUpdateDeviceId)
		{
			Debug.Log("Updating device id");
		}

		string sendData = JsonMapper.ToJson(loginData);
		if (progressBarImage != null)
		{
			// The bar is reset to empty before the request, so each fetch starts its fill from
			// zero.
			progressBarImage.fillAmount = 0;
		}
		// The reply goes to the Login branch of OnServerResponseFound, and progress updates go to
		// OnProgressBarUpdated.
		WebServices.instance.SendRequest(RequestType.Login, sendData, true, true, OnServerResponseFound, OnProgressBarUpdated);
		// We have to call this during loading process only.
		if (!isLoadInGame && !isUpdateDeviceId)
		{
			// The version check is skipped while a join is pending and during device id updates.
			CheckAppVersion();
		}
	}

	public void ShowBlockedMessage()
	{
		// The OK callback is empty, so the message only informs.
		ShowMessage("You cannot play cash games or do cash transactions on this account. For further information contact us.", () =>
		{
		}, "OK");
	}

	private void OnLoginFailed()
	{
	}

	public void OnServerResponseFound(RequestType requestType, string serverResponse, bool isShowErrorMessage, string errorMessage)
	{
		// Handles Login, GetSettings and GetKycDetails replies by request type; any other type
		// only logs.
		if (requestType == RequestType.Login)
		{
			// FETCHING_DATA is closed first on every Login reply, whether it succeeded or failed.
			DestroyOldScreens(ScreenType.FETCHING_DATA);

			// On an error the message is shown, the net poll restarts if offline, LOADING closes
			// and any pending join is abandoned.
			if (isShowErrorMessage && errorMessage.Length > 0)
			{
				ShowMessage(errorMessage, OnLoginFailed, "OK");
				if (!WebServices.instance.IsInternetAvailable())
				{
					ToggleNetCheckRoutine(true);
				}
				DestroyOldScreens(ScreenType.LOADING);
				// A join waiting for this reply is given up.
				isLoadInGame = false;
				currentRoomSelection?.HideLoadingScreen(true);
			}
			else
			{
				if (serverResponse.Length > 0)
				{
					DestroyOldScreens(ScreenType.LOADING);
					JsonData jsonResponse = JsonMapper.ToObject(serverResponse);
					// A "success" value of "6" goes straight to the update. Any other value checks
					// "status": false leads to the message matching below, true to the same
					// update.
					if (jsonResponse["success"].ToString() != "6")
					{
						if (jsonResponse["status"].Equals(false))
						{
							string initialMessage = "";
							// The text comes from "response" if the raw reply contains that word
							// anywhere, and otherwise from "message".
							if (serverResponse.Contains("response"))
							{
								initialMessage = jsonResponse["response"].ToString();
							}
							else
							{
								initialMessage = jsonResponse["message"].ToString();
							}

							if (initialMessage.Contains("User is blocked by admin"))
							{
								// Marking the details as blocked makes ToggleScreen refuse PAYMENT
								// and REDEEM from now on.
								GlobalGameManager.instance.GetPlayerPersonalDetails().isBlocked = true;
								ShowBlockedMessage();
							}
							else if (initialMessage.Contains("User Not Verified"))
							{
								// An unverified user is sent to the registration screen in
								// LOGIN_CONFIRMATION mode.
								ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.LOGIN_CONFIRMATION + "");
							}
							else if (initialMessage.Contains("Device Id not matched"))
							{
								GlobalGameManager.instance.GetPlayerPersonalDetails();
								ShowMessage(jsonResponse["message"].ToString(), null, "OK");
							}
							else
							{
								// Any other failure logs out. The login form on layer 1 and the
								// message on layer 6 are then shown together.
								GlobalGameManager.instance.LogOut();
								ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.LOGIN + "");

								ShowMessage("Authorization failed " + jsonResponse["message"] + " please login again to continue", null, "OK");
							}

						}
						else
						{
							PlayerPersonalDetails details = GlobalGameManager.instance.GetPlayerPersonalDetails();
							// The global user id is taken from result.userId; int.Parse throws if
							// that value is not an integer.
							GlobalGameManager.USER_ID = int.Parse(jsonResponse["result"]["userId"].ToString());
							details.UpdateData(jsonResponse);
							GlobalGameManager.instance.SetPlayerPersonalDetails(details);
	
							UpdateAllText();
							// The balance is first shown from the raw server value and shown again
							// after the running-table fees are subtracted in the async callback.
							UpdateBalanceByRunningGames();

							// A download starts only when no texture is cached and a URL exists.
							// The spinner stays on until OnUserProfileDownloaded turns it off.
							if (GlobalGameManager.playerProfileImage == null)
							{
								if (details.userProfileImageUrl.Length > 0)
								{
									userProfileImage.transform.Find("Loading").gameObject.SetActive(true);
									WebServices.instance.DownloadImage(details.userProfileImageUrl, "userProfile", OnUserProfileDownloaded);
								}
							}

							// Active tables are fetched after the records have been stored.
							ActiveTablesManager.Instance?.FetchActiveTables();
						}
					}
					else
					{
						PlayerPersonalDetails details = GlobalGameManager.instance.GetPlayerPersonalDetails();
						GlobalGameManager.USER_ID = int.Parse(jsonResponse["result"]["userId"].ToString());
						details.UpdateData(jsonResponse);
						GlobalGameManager.instance.SetPlayerPersonalDetails(details);
						UpdateAllText();
						UpdateBalanceByRunningGames();
						if (GlobalGameManager.playerProfileImage == null)
						{
							if (details.userProfileImageUrl.Length > 0)
							{
								userProfileImage.transform.Find("Loading").gameObject.SetActive(true);
								WebServices.instance.DownloadImage(details.userProfileImageUrl, "userProfile", OnUserProfileDownloaded);
							}
						}
						//And send login request to ongoing tables.
						ActiveTablesManager.Instance?.FetchActiveTables();
					}
				}
				else
				{
					// An empty reply abandons the pending join just as an error does.
					ShowMessage("Server is not responding please try again later.", null, "OK");
					DestroyOldScreens(ScreenType.LOADING);
					isLoadInGame = false;
					currentRoomSelection?.HideLoadingScreen(true);
				}
			}
		}
		else if (requestType == RequestType.GetSettings)
		{
			if (errorMessage.Length <= 0)
			{
				if (serverResponse.Length > 0)
				{
					JsonData data = JsonMapper.ToObject(serverResponse);
					// The versions are compared as strings, so any difference from
					// Application.version, older or newer, brings up the prompt.
					GameConstants.AppVersion = data[0]["version"].ToString();
					// The download URL is empty when the "apk" key is missing or null.
					GameConstants.AppURL = data[0].Keys.Contains("apk") ? (data[0]["apk"]!=null ? data[0]["apk"].ToString() : "") : "";
					if (GameConstants.AppVersion != Application.version)
					{
						ShowMessage("New app version found, please download latest version to continue.", () =>
						{
							// Download opens the site and quits 0.2 s later; Cancel quits at once.
							// Either way a mismatched version does not stay running.
							StartCoroutine(WaitAndCloseApplication());
						}, () =>
						{
							Application.Quit();
						}, "Download", "Cancel");
					}

					if (data[0]["maintainance"] != null)
					{
						// Any maintenance value containing "Yes" shows the server's text, or a
						// default line, and quits when OK is pressed.
						if (data[0]["maintainance"].ToString().Contains("Yes"))
						{
							string messageToShow = "Server is under maintenance";
							if (data[0]["maintainanceMsg"] != null)
							{
								messageToShow = data[0]["maintainanceMsg"].ToString();
							}
							ShowMessage(messageToShow, () =>
							   {
									   Application.Quit();
								   }, "OK");
						}
					}
				}
			}
		}
		else if (requestType == RequestType.GetKycDetails)
		{

			// Errors and empty replies are handled only when isShowErrorMessage is set. An
			// internet error also triggers an IsInternetAvailable call.
			if(isShowErrorMessage)
			{
				if(errorMessage.Length>0)
				{
					ShowMessage(errorMessage, null, "OK");
					if(errorMessage.Contains("Internet"))
					{
						WebServices.instance.IsInternetAvailable();
					}
					return;
				}
				if(serverResponse.Length <= 0)
				{
					ShowMessage("Something went wrong.", null, "OK");
					return;
				}

			}
			JsonData jsonData = JsonMapper.ToObject(serverResponse);
			// A kycStatus containing "Verified" approves KYC and any other value clears it. A
			// missing status leaves the flag as it was.
			if(jsonData["status"].Equals(true))
			{
				PlayerPersonalDetails playerPersonalDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();
				if(jsonData["result"]["kycStatus"] != null)
				{
					if(jsonData["result"]["kycStatus"].ToString().Contains("Verified"))
					{
						playerPersonalDetails.isKycApproved = true;
					}
					else
					{
						playerPersonalDetails.isKycApproved = false;
					}
				}
				GlobalGameManager.instance.SetPlayerPersonalDetails(playerPersonalDetails);
			}

		}
		else
		{
			Debug.LogError("Unexpected Request type found = " + requestType);
		}
	}

	IEnumerator WaitAndCloseApplication()
	{
		Application.OpenURL("https://www.cardgames.example/");
		yield return new WaitForSeconds(.2f);
		Application.Quit();
	}



	public void DownloadUserProfileImage()
	{
		Debug.LogError("DownloadUserProfileImage");
		PlayerPersonalDetails playerPersonalDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();
		// The download starts only when the stored URL is longer than 58 characters.
		if (playerPersonalDetails.userProfileImageUrl.Length > 58)
		{
			WebServices.instance.DownloadImage(playerPersonalDetails.userProfileImageUrl, "userProfile", OnUserProfileDownloaded);
		}
	}

	public void OnUserProfileDownloaded(Texture2D userProfileSprite)
	{
		// A failed download falls back to the default sprite's texture, so the cached avatar is
		// never left null.
		if (userProfileSprite == null)
		{
			GlobalGameManager.playerProfileImage = GlobalGameManager.instance.defaultUserProfileSprite.texture;
		}
		else
		{
			GlobalGameManager.playerProfileImage = userProfileSprite;
		}

		if (PlayerProfileManager.instance != null)
		{
			PlayerProfileManager.instance.OnProfileDownloaded();
		}
		// Unity's overloaded equality makes this false once the controller has been destroyed, so
		// a late download does not touch a destroyed UI.
		if (this != null)
		{
			userProfileImage.transform.Find("Loading").gameObject.SetActive(false);
			//Change profile Image
			userProfileImage.transform.Find("Mask/Photo").GetComponent<RawImage>().texture = GlobalGameManager.playerProfileImage;
		}
	}

	public void UpdateUserProfile()
	{
		// Hides the spinner and shows whatever texture is cached; nothing is downloaded here.
		userProfileImage.transform.Find("Loading").gameObject.SetActive(false);
		//Change profile Image
		userProfileImage.transform.Find("Mask/Photo").GetComponent<RawImage>().texture = GlobalGameManager.playerProfileImage;
	}

	/// <summary>
	/// Checks the app version
	/// after receiving the response from server, the response will be treated in  OnServerResponseFound
	/// </summary>
	public void CheckAppVersion()
	{
		// The reply goes to the GetSettings branch, which compares the app version and checks the
		// maintenance flag.
		WebServices.instance.SendRequest(RequestType.GetSettings, "{}", true, true, OnServerResponseFound);
	}

	/// <summary>
	/// Toggles the net check routine. If set yo be true then start checking Internet connection.
	/// Else stop checking it.
	/// </summary>
	/// <param name="isShow">If set to <c>true</c> is show.</param>
	private void ToggleNetCheckRoutine(bool isShow)
	{
		if (isShow)
		{
			// The guard stops repeated calls from stacking polls. Polling starts after 2 s and
			// repeats every 2 s.
			if (!IsInvoking("CheckInternetConnectivity"))
			{
				InvokeRepeating("CheckInternetConnectivity", 2, 2);
			}
		}
		else
		{
			if (IsInvoking("CheckInternetConnectivity"))
			{
				CancelInvoke("CheckInternetConnectivity");
			}
		}
	}

	/// <summary>
	/// Repeatedly called in until Internet connection is available.
	/// </summary>
	private void CheckInternetConnectivity()
	{
		// Once the connection returns, polling stops, the records are fetched again and a fresh
		// previous-game status object is created.
		if (WebServices.instance.IsInternetAvailable())
		{
			ToggleNetCheckRoutine(false);
			FetchUserRecords();
			CheckPreviousGameAvailable();
		}
	}

	public void CheckPreviousGameAvailable()
	{
		// Each call adds another copy of the prefab next to this object.
		Instantiate(previousGameStatus, transform.parent);
	}

	/// <summary>
	/// Sets the background of the table.
	/// </summary>
	/// <param name="spriteToAssign">Table background sprite.</param>
	public void SetBackground(Sprite spriteToAssign)
	{
		backgroundImage.sprite = spriteToAssign;
	}

	public void ChangeCanvasScallerProperty(float valueToAssign)
	{
	}

	/// <summary>
	/// Assign value to progress bar to show progress.
	/// </summary>
	/// <param name="progress">Progress.</param>
	/// <param name="requestType">Request type.</param>
	public void OnProgressBarUpdated(float progress, RequestType requestType)
	{
		if (progressBarImage != null)
		{
			// At 0.8 or more the bar tweens to progress plus 0.1, so 0.9 fills to 1.0. Below that
			// it steps 0.1 past its current fill while the fill is at most 0.8: a fill of 0.3
			// tweens to 0.4.
			if (progress >= .8f)
			{
				progressBarImage.DOFillAmount(progress + .1f, .1f);
			}
			else
			{
				float currentValue = progressBarImage.fillAmount;
				if (currentValue <= .8f)
				{
					progressBarImage.DOFillAmount(currentValue + .1f, .1f);
				}
			}
		}
	}

	/// <summary>
	/// Updates the level image fill amount and text.
	/// </summary>
	public void UpdateLevel()
	{
		if (levelBar != null)
		{
			// The three values are level, progress and span. The float cast avoids integer
			// division: 30 of 120 fills a quarter instead of zero.
			int[] lev = Utility.GetUserLevel(GlobalGameManager.instance.GetPlayerPrgressData());
			levelBar.transform.Find("Text").GetComponent<Text>().text = "Level : " + lev[0];
			levelBar.transform.Find("Bar").GetComponent<Image>().fillAmount = (float)lev[1] / lev[2];
		}
		else
		{
			Debug.LogError("Null Reference Exception found Level bar is null");
		}
	}

	/// <summary>
	/// Closes the current sessions.
	/// This will close Other Port number and current port number session.
	/// Then new port number table will be created
	/// </summary>
	/// <param name="oldPortNumber">Old port number.</param>
	/// <param name="otherTables">Comma separated table ids.</param>
	public void CloseOtherSessions(string oldPortNumber, string otherTables)
	{
		// The records are fetched again with isUpdateDeviceId true, which also skips the version
		// check.
		FetchUserRecords(true);
		if (otherTables.Length > 0)
		{
			string[] tableIds = null;
			// "12,15" splits into two ids. A single id is wrapped only in online mode; otherwise
			// tableIds stays null when passed on.
			if (otherTables.Contains(","))
			{
				tableIds = otherTables.Split(',');
			}
			else
			{
				if (GlobalGameManager.instance.GetGameMode() == GameMode.ONLINE) tableIds = new string[] { otherTables };
			}
			string mainUrl = GameConstants.RUMMY_BASE_URL;
			// The last five characters of the base URL are removed, then the old port and
			// "/forceLeftPlayer" are appended.
			string url = mainUrl.Substring(0, mainUrl.Length - 5); // Excludes port number with main url
			url += oldPortNumber + "/forceLeftPlayer";
			WebServices.instance.ClosePreviousTableSessions(tableIds, url);
		}
	}

	public bool CheckAndShowMessageForCashVersion()
	{
		return false;
	}

	public void RefreshBalance()
	{
		// Uses the same Login request as FetchUserRecords with its own handler. Here only a
		// "success" of "1" counts as success, and failures are matched on the same texts as the
		// main handler.
		Action<RequestType, string, bool, string> OnBalanceFetched = (requestType, serverResponse, isShowErrorMessage, errorMessage) =>
		{
			// Re-enabled on every reply, an empty one too, after a 2 second delay.
			SetRefreshInteractable(true);
			if (serverResponse.Length > 0)
			{
				JsonData jsonResponse = JsonMapper.ToObject(serverResponse);
				if (jsonResponse["success"].ToString() != "1")
				{
					string initialMessage = "";
					if (serverResponse.Contains("response"))
					{
						initialMessage = jsonResponse["response"].ToString();
					}
					else
					{
						initialMessage = jsonResponse["message"].ToString();
					}

					if (initialMessage.Contains("User is blocked by admin"))
					{
						GlobalGameManager.instance.GetPlayerPersonalDetails().isBlocked = true;
						ShowBlockedMessage();
					}
					else if (initialMessage.Contains("User Not Verified"))
					{
						ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.LOGIN_CONFIRMATION + "");
					}
					else if (initialMessage.Contains("Device Id not matched"))
					{
						GlobalGameManager.instance.GetPlayerPersonalDetails();
						ShowMessage(jsonResponse["message"].ToString(), null, "OK");
					}
					else
					{
						GlobalGameManager.instance.LogOut();
						ToggleScreen(ScreenType.REGISTRATION, true, false, (int)LoginType.LOGIN + "");

						ShowMessage("Authorization failed " + jsonResponse["message"] + " please login again to continue", null, "OK");
					}

				}
				else
				{
					PlayerPersonalDetails details = GlobalGameManager.instance.GetPlayerPersonalDetails();
					GlobalGameManager.USER_ID = int.Parse(jsonResponse["result"]["userId"].ToString());
					details.UpdateData(jsonResponse);
					GlobalGameManager.instance.SetPlayerPersonalDetails(details);
					// The fee deduction is requested before UpdateAllText, so the raw balance
					// shows until the callback updates it. A pending join also continues from
					// here, through isLoadInGame.
					UpdateBalanceByRunningGames();
					UpdateAllText();
					if (GlobalGameManager.playerProfileImage == null)
					{
						if (details.userProfileImageUrl.Length > 0)
						{
							userProfileImage.transform.Find("Loading").gameObject.SetActive(true);
							WebServices.instance.DownloadImage(details.userProfileImageUrl, "userProfile", OnUserProfileDownloaded);
						}
					}
				}
			}
		};
		PlayerPersonalDetails currentPlayerDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();
		string sendData = JsonMapper.ToJson(LoginData.GetLoginData(GlobalGameManager.instance.GetLoginType(), currentPlayerDetails));
		// The button is disabled before sending, so no further taps start requests while one is
		// pending.
		SetRefreshInteractable(false);
		WebServices.instance.SendRequest(RequestType.Login, sendData, true, true, OnBalanceFetched);
	}

	private void UpdateBalanceByRunningGames()
	{
		Action<List<GamePlayManager.SerializableData>> callBack = (List<GamePlayManager.SerializableData> tables) =>
		{
			// Adds up the entry fees of unfinished tables and subtracts them from the first
			// game-point entry. For example, "100" with tables of 10 and 25.5 becomes "64.50",
			// stored with two decimals.
			float deductedPoints = 0;
			PlayerPersonalDetails playerDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();
			for (int i = 0; i < tables.Count; i++)
			{
				if (!tables[i].IsGameOver())
				{
					// A table is counted only when its entry fee has non-empty text.
					if (!string.IsNullOrEmpty(tables[i].roomData.requireAmountForEntry.ToString()))
					{
						deductedPoints += float.Parse(tables[i].roomData.requireAmountForEntry.ToString());
					}
				}
			}
			float playerPoints = float.Parse(playerDetails.gamePoints[0]) - deductedPoints;

			playerDetails.gamePoints[0] = playerPoints.ToString("0.00");
			GlobalGameManager.instance.SetPlayerPersonalDetails(playerDetails);
			UpdateAllText();
			// The flag is cleared before continuing, so a pending join runs only once.
			if (isLoadInGame)
			{
				isLoadInGame = false;
				ProcedToJoinRoom();
			}
		};
		// GlobalGameManager calls the callback with the list of stored games, and the deduction
		// happens then.
		GlobalGameManager.instance.GetPreviousGamesStatus(callBack);
	}

	private void SetRefreshInteractable(bool isShow)
	{
		// Does nothing when the button already has the asked state. A repeat re-enable while the
		// button is still disabled cancels and restarts the 2 s timer.
		if (refreshButton.interactable == isShow)
		{
			return;
		}
		if (IsInvoking("TurnOnRefreshInteractable"))
		{
			CancelInvoke("TurnOnRefreshInteractable");
		}
		if (isShow)
		{
			// Re-enabling waits 2 s; disabling takes effect at once and starts the spin after 0.4
			// s.
			Invoke("TurnOnRefreshInteractable", 2.0f);
		}
		else
		{
			refreshButton.interactable = false;
			if (IsInvoking("ShowRefreshTurnAnimation"))
			{
				CancelInvoke("ShowRefreshTurnAnimation");
			}
			Invoke("ShowRefreshTurnAnimation", .4f);
		}
	}

	private void TurnOnRefreshInteractable()
	{
		// Turning the button back on cancels any scheduled spin step.
		refreshButton.interactable = true;
		if (IsInvoking("ShowRefreshTurnAnimation"))
		{
			CancelInvoke("ShowRefreshTurnAnimation");
		}
	}

	private void ShowRefreshTurnAnimation()
	{
		if (!refreshButton.interactable)
		{
			float previousAngle = refreshButton.transform.eulerAngles.z;
			// Each step turns the button a further 180 degrees over 0.4 s and schedules the next
			// step. The spin continues until the button is interactable again.
			refreshButton.transform.DORotate(new Vector3(0, 0, 180f + previousAngle), .4f, RotateMode.Fast);
			Invoke("ShowRefreshTurnAnimation", .4f);
		}
	}


	private string runningGameName = "";
}
