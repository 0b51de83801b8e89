/*
 * Drives the whole app through its registration and main-menu handlers and checks each account
 * flow against both the screen and the server's own record. Every test boots a new app with
 * StartApp, or signs a user up directly with NewUser and then logs in through the UI with
 * LoggedInUser. It then presses buttons through the managers' handlers, waits with Game.Until for
 * a screen or message, and reads the server's state through test-only routes. Tests end with
 * Game.NoExceptions. The static mobile counter and the data folder are the shared state:
 * Game.Start(data) restarts the same install so that tests can check what persisted.
 */
using System;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Rummy.Tests
{
    /// <summary>Accounts over REST: sign-up, the logins, passwords, e-mail, logout and the lobby refresh, each from the
    /// start of the app against the stand-in server.</summary>
    [Collection("server")]
    public class AccountTests
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so the counter is static to keep each
        /// mobile number distinct across the whole run. Tests in one collection run one at a time,
        /// so the increment is never contended.
        /// </summary>
        static int users;
        /// <summary>
        /// This fixture is shared by every class in the "server" collection. It exposes the
        /// server's texted OTPs and its SMS inbox folder.
        /// </summary>
        readonly ServerFixture server;
        /// <summary>
        /// StartApp sets this to a new folder, so each StartApp is a fresh install, while
        /// Game.Start(data) reopens the same install.
        /// </summary>
        string data; // the app's data folder: a restart starts on it again

        public AccountTests(ServerFixture server) => this.server = server;

        /// <summary>
        /// Each number is ten digits. For example, the third call gives "97" + "00000003" =
        /// "9700000003", and Substring(6) of that gives "0003" for the default user name
        /// "Player0003".
        /// </summary>
        static string NewMobile() => "97" + (++users).ToString("D8");

        /// <summary>
        /// Presses a button by calling the manager's handler. The screen matters: REGISTER on LOGIN
        /// opens the REGISTER screen, while REGISTER on REGISTER submits the form.
        /// </summary>
        static void Press(RegistrationButtonEvents button, RegistrationScreens screen) => RegistrationManager.instance.HandleEvents(button, screen);

        /// <summary>
        /// Opens nothing itself; it only waits until the app shows the screen, and the wait is
        /// labelled with the screen's name.
        /// </summary>
        static void Open(RegistrationScreens screen) => Game.Until(() => Ui.IsOpen(screen), screen + " screen");

        static void Type(RegistrationScreens screen, string field, string text) => Ui.Type(Ui.Screen(screen), field, text);

        /// <summary>
        /// Read fresh on every use, so asserts made after a restart see the new app's details
        /// rather than an earlier object.
        /// </summary>
        static PlayerPersonalDetails Player => GlobalGameManager.instance.GetPlayerPersonalDetails();

        /// <summary>
        /// Ui.Message() can be null while nothing is shown; comparing with true turns that into
        /// false so the wait goes on. The match is by substring, so a fragment such as "Internet"
        /// is enough.
        /// </summary>
        static void ShowsMessage(string text) => Game.Until(() => Ui.Message()?.Contains(text) == true, "the message \"" + text + "\"");

        /// <summary>The server's record of a user (test-only route).</summary>
        static JsonData ServerUser(string mobile) => Session.Post("/test/user", new { mobile })["result"];

        /// <summary>The text of the newest message the server texted.</summary>
        string LastSms() => JsonMapper.ToObject(File.ReadAllText(Directory.GetFiles(server.SmsInbox, "*.json").OrderBy(f => f, StringComparer.Ordinal).Last()))["M"].ToString();

        /// <summary>A user signed up on another device (and verified with the texted OTP unless told not to).</summary>
        string NewUser(string password = "secret1", bool verified = true)
        {
            // NewUser builds the same name and e-mail that Register types by default, so users
            // made either way have matching records.
            string mobile = NewMobile();
            Session.SignUp(server, mobile, "Player" + mobile.Substring(6), "p" + mobile + "@mail.co", password, verified);
            return mobile;
        }

        /// <summary>A new app on the LOGIN screen.</summary>
        void StartApp()
        {
            // The assignment inside the call stores the new folder, so a later Game.Start(data)
            // restarts this exact install.
            Game.Start(data = Game.NewDataDir());
            Open(RegistrationScreens.LOGIN);
        }

        /// <summary>A user logged in through the LOGIN screen, with "stay logged in" set as told.</summary>
        string LoggedInUser(bool stay = false)
        {
            string mobile = NewUser();
            StartApp();
            // The toggle must be set before LOGIN is pressed, because it decides whether the
            // session survives a restart.
            Ui.Screen(RegistrationScreens.LOGIN).transform.Find("ToggleStayLogin").GetComponent<Toggle>().isOn = stay;
            LogIn(mobile);
            Game.Until(Session.InMainMenu, "the main menu");
            Game.Run(0.5f); // the button lock of the screen change lifts
            return mobile;
        }

        /// <summary>Fills the LOGIN screen and presses LOGIN.</summary>
        static void LogIn(string mobile, string password = "secret1")
        {
            Type(RegistrationScreens.LOGIN, "EmailId", mobile);
            Type(RegistrationScreens.LOGIN, "Password", password);
            Press(RegistrationButtonEvents.LOGIN, RegistrationScreens.LOGIN);
        }

        /// <summary>Fills the REGISTER screen (reached from LOGIN) and presses REGISTER.</summary>
        static void Register(string mobile, string password = "secret1", string confirm = null, string email = null, string name = null)
        {
            // The first press navigates from LOGIN to REGISTER; the fields can be typed into only
            // once that screen is open.
            Press(RegistrationButtonEvents.REGISTER, RegistrationScreens.LOGIN);
            Open(RegistrationScreens.REGISTER);
            // Each null argument falls back to the NewUser value, so a theory case can break
            // exactly one field and leave the rest valid.
            Type(RegistrationScreens.REGISTER, "UserName", name ?? "Player" + mobile.Substring(6));
            Type(RegistrationScreens.REGISTER, "Password", password);
            // The confirmation copies the password unless given, so only an explicit different
            // value triggers the mismatch message.
            Type(RegistrationScreens.REGISTER, "Re_Enter_Password", confirm ?? password);
            Type(RegistrationScreens.REGISTER, "Email_ID", email ?? "p" + mobile + "@mail.co");
            Type(RegistrationScreens.REGISTER, "Mobile_No", mobile);
            Press(RegistrationButtonEvents.REGISTER, RegistrationScreens.REGISTER);
        }

        /// <summary>
        /// Types the OTP, presses VERIFY and expects success, so it waits for the main menu rather
        /// than for a message.
        /// </summary>
        static void VerifyOtp(string otp)
        {
            Type(RegistrationScreens.ENTER_OTP, "OTP", otp);
            Press(RegistrationButtonEvents.VERIFY_OTP, RegistrationScreens.ENTER_OTP);
            Game.Until(Session.InMainMenu, "the main menu");
        }

        /// <summary>Waits for the OTP screen to open and fill in the texted OTP by itself.</summary>
        void TextedOtpFilledIn(string mobile)
        {
            Open(RegistrationScreens.ENTER_OTP);
            // The field is looked up once and its text is read on every poll of the wait below.
            InputField otp = Ui.Screen(RegistrationScreens.ENTER_OTP).transform.Find("OTP").GetComponent<InputField>();
            // The server's OTP is read once and the test never types it, so the field matching it
            // proves the app filled the OTP in from the text message.
            string texted = server.TextedOtp(mobile);
            Game.Until(() => otp.text == texted, "the texted OTP in the field");
        }

        /// <summary>
        /// Checks that four places agree on the logged-in account: the local player details, the
        /// global user id, the server's record and the main-menu name label. Each ServerUser call
        /// is a separate request.
        /// </summary>
        static void LoggedInAs(string mobile)
        {
            Assert.True(Player.IsOtpVerified);
            Assert.Equal(mobile, Player.mobileNo);
            Assert.Equal((int)ServerUser(mobile)["userId"], GlobalGameManager.USER_ID);
            Assert.Equal(ServerUser(mobile)["userName"].ToString(), MainMenuController.instance.userName.text);
        }

        /// <summary>
        /// A full sign-up through the REGISTER and ENTER_OTP screens, checking what a brand-new
        /// account shows and stores.
        /// </summary>
        [Fact]
        public void SignUpVerifiesTheTextedOtpAndLogsIn()
        {
            StartApp();
            string mobile = NewMobile();
            Register(mobile);
            TextedOtpFilledIn(mobile); // the text comes after the reply, once the OTP screen listens
            // Checked before VERIFY is pressed, so the later LoggedInAs shows that pressing VERIFY
            // is what marks the account verified on the server.
            Assert.False((bool)ServerUser(mobile)["isOtpVerified"]);
            Press(RegistrationButtonEvents.VERIFY_OTP, RegistrationScreens.ENTER_OTP);
            Game.Until(Session.InMainMenu, "the main menu");

            LoggedInAs(mobile);
            Assert.Equal("Player" + mobile.Substring(6), Player.userName);
            Assert.Equal("India", ServerUser(mobile)["countryName"].ToString()); // the REGISTER screen's country
            // A new account's balance is shown with two decimals.
            Assert.Equal("0.00", MainMenuController.instance.coinText.text);
            // The user id is kept in PlayerPrefs as well, which is what a restart can read back.
            Assert.Equal(GlobalGameManager.USER_ID, PlayerPrefs.GetInt("UserId"));
            Game.NoExceptions();
        }

        [Fact]
        public void ResentOtpIsFilledInFromTheTextMessage()
        {
            StartApp();
            string mobile = NewMobile();
            Register(mobile);
            TextedOtpFilledIn(mobile);
            // Remembered so the wait below can tell a freshly sent OTP from the first one.
            string first = server.LastOtp();

            Press(RegistrationButtonEvents.RE_SEND_OTP, RegistrationScreens.ENTER_OTP);
            InputField otp = Ui.Screen(RegistrationScreens.ENTER_OTP).transform.Find("OTP").GetComponent<InputField>();
            // Both conditions are needed: the server must have issued a different OTP, and the
            // field must then show it. If only the second were checked, the old OTP still in the
            // field would satisfy it.
            Game.Until(() => server.LastOtp() != first && otp.text == server.LastOtp(), "the new OTP in the field");
            Press(RegistrationButtonEvents.VERIFY_OTP, RegistrationScreens.ENTER_OTP);

            Game.Until(Session.InMainMenu, "the main menu");
            LoggedInAs(mobile);
            Game.NoExceptions();
        }

        /// <summary>
        /// Each case breaks one input and leaves the others at their defaults. The last case cuts
        /// the ten-digit mobile to nine digits.
        /// </summary>
        [Theory]
        [InlineData("Play", "secret1", "secret1", null, 10, "User name must contains at least 5 characters.")]
        [InlineData(null, "short", "short", null, 10, "Password must contains at least 6 characters.")]
        [InlineData(null, "secret1", "secret2", null, 10, "Password does not match.")]
        [InlineData(null, "secret1", "secret1", "player@mail", 10, "Please enter valid mail id")]
        [InlineData(null, "secret1", "secret1", null, 9, "Mobile number not valid.")]
        public void RegisterMistakesShowTheirMessageAndSendNothing(string name, string password, string confirm, string email, int digits, string message)
        {
            StartApp();
            // With ten digits the Substring keeps the whole number; the counter is used up either
            // way.
            string mobile = NewMobile().Substring(0, digits);
            Register(mobile, password, confirm, email, name);

            ShowsMessage(message);
            // Gives the app a second to send any request it wrongly made, so the server check
            // below would catch it.
            Game.Run(1);
            Assert.True(Ui.IsOpen(RegistrationScreens.REGISTER));
            Assert.False((bool)Session.Post("/test/user", new { mobile })["status"]); // the server has no such user
            Game.NoExceptions();
        }

        /// <summary>
        /// With stay false the restart must come back as a guest; with stay true it must land in
        /// the main menu as the same user.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PasswordLoginSurvivesARestartOnlyWhenStayingLoggedIn(bool stay)
        {
            string mobile = LoggedInUser(stay);
            LoggedInAs(mobile);

            // Restarts on the same data folder, with no new install.
            Game.Start(data);
            if (stay)
            {
                Game.Until(Session.InMainMenu, "the main menu after the restart");
                LoggedInAs(mobile);
            }
            else
            {
                Open(RegistrationScreens.LOGIN);
                Assert.Equal("Guest", Player.userName);
                Assert.False(Player.IsOtpVerified);
                Assert.Equal(0, GlobalGameManager.USER_ID); // the guest's requests name no account
            }
            Game.NoExceptions();
        }

        [Fact]
        public void OtpLoginSendsTheTextedOtp()
        {
            string mobile = NewUser();
            StartApp();
            Press(RegistrationButtonEvents.LOGIN_WITH_OTP, RegistrationScreens.LOGIN);
            Open(RegistrationScreens.LOGIN_WITH_OTP);
            Type(RegistrationScreens.LOGIN_WITH_OTP, "Mobile", mobile);
            // Holds whatever OTP the server last texted this mobile during sign-up, so NotEqual
            // proves that GET OTP produced a new one.
            string before = server.TextedOtp(mobile);
            Press(RegistrationButtonEvents.RE_SEND_OTP, RegistrationScreens.LOGIN_WITH_OTP); // GET OTP
            ShowsMessage("OTP is sent to +91-" + mobile);
            string otp = server.TextedOtp(mobile);
            Assert.NotEqual(before, otp);

            Type(RegistrationScreens.LOGIN_WITH_OTP, "OTP", otp);
            // Pressed on its own screen, LOGIN_WITH_OTP submits; pressed on LOGIN, it only
            // navigates there.
            Press(RegistrationButtonEvents.LOGIN_WITH_OTP, RegistrationScreens.LOGIN_WITH_OTP);
            Game.Until(Session.InMainMenu, "the main menu");
            LoggedInAs(mobile);
            Game.NoExceptions();
        }

        [Fact]
        public void OtpRequestedOnAnotherDeviceIsRefused()
        {
            string mobile = NewUser();
            // The OTP is requested directly under a different deviceId. Going by the expected
            // message, the server refuses it when the app logs in from its own device.
            Session.Post("/getOtpForLogin", new { mobile, deviceId = "another-phone" });
            string otp = server.TextedOtp(mobile);
            StartApp();
            Press(RegistrationButtonEvents.LOGIN_WITH_OTP, RegistrationScreens.LOGIN);
            Open(RegistrationScreens.LOGIN_WITH_OTP);
            Type(RegistrationScreens.LOGIN_WITH_OTP, "Mobile", mobile);
            Type(RegistrationScreens.LOGIN_WITH_OTP, "OTP", otp);
            Press(RegistrationButtonEvents.LOGIN_WITH_OTP, RegistrationScreens.LOGIN_WITH_OTP);

            ShowsMessage("Device Id not matched");
            Open(RegistrationScreens.LOGIN);
            Assert.False(Player.IsOtpVerified);
            Game.NoExceptions();
        }

        [Fact]
        public void NewFacebookUserGivesAMobileAndIsRegistered()
        {
            // Using the ticks makes the social id new on every run, so the first Facebook login
            // always reaches the new-user path that asks for a mobile.
            string fbId = "10" + DateTime.Now.Ticks;
            // The value is the id and a display name joined by a colon; the finally block clears
            // it so later tests do not inherit it.
            Environment.SetEnvironmentVariable("RUMMY_FB_USER", fbId + ":Asha Rao");
            try
            {
                StartApp();
                MainMenuController.instance.HandleUiEvents(MainMenuButtonEvent.FACEBOOK);
                Open(RegistrationScreens.ENTER_MOBILE);
                string mobile = NewMobile();
                // The input sits under a child named BG, so the lookup uses the path.
                Type(RegistrationScreens.ENTER_MOBILE, "BG/Mobile", mobile);
                Press(RegistrationButtonEvents.SUBMIT_MOBILE, RegistrationScreens.ENTER_MOBILE);
                TextedOtpFilledIn(mobile);
                Press(RegistrationButtonEvents.VERIFY_OTP, RegistrationScreens.ENTER_OTP);
                Game.Until(Session.InMainMenu, "the main menu");

                LoggedInAs(mobile);
                Assert.Equal("Asha Rao", Player.userName);
                Assert.Equal(fbId, ServerUser(mobile)["socialId"].ToString());
                Assert.NotEqual(fbId, ServerUser(mobile)["password"].ToString()); // the public Facebook id is not the account's password

                StartApp(); // the same Facebook account on a new install logs straight in
                MainMenuController.instance.HandleUiEvents(MainMenuButtonEvent.FACEBOOK);
                Game.Until(Session.InMainMenu, "the main menu");
                LoggedInAs(mobile);
                Game.NoExceptions();
            }
            finally
            {
                // Runs even when an assertion fails, so the next test does not start with the
                // variable set or with Facebook still logged in.
                Environment.SetEnvironmentVariable("RUMMY_FB_USER", null);
                Facebook.Unity.FB.LogOut();
            }
        }

        /// <summary>A Facebook profile request that failed: an error and no profile.</summary>
        sealed class FailedGraphResult : Facebook.Unity.IGraphResult
        {
            public string RawResult => "";
            /// <summary>
            /// The test expects this text to reach the player word for word.
            /// </summary>
            public string Error => "Network is unreachable";
            public bool Cancelled => false;
            /// <summary>
            /// No profile data comes with the failure, so the app must handle the error without
            /// reading a dictionary.
            /// </summary>
            public System.Collections.Generic.IDictionary<string, object> ResultDictionary => null;
        }

        [Fact]
        public void FailedFacebookProfileRequestIsShown()
        {
            StartApp();
            // The response handler is private, so reflection calls it directly with a failed
            // result and no request is made. If the method were renamed, GetMethod would return
            // null and Invoke would throw.
            typeof(FacebookIntegration).GetMethod("OnQueryResponseFound", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(FacebookIntegration.instance, new object[] { new FailedGraphResult() }); // the SDK's answer to the profile request
            ShowsMessage("Network is unreachable");
            Assert.True(Ui.IsOpen(RegistrationScreens.LOGIN));
            Game.NoExceptions();
        }

        [Fact]
        public void WrongPasswordShowsTheServersMessage()
        {
            string mobile = NewUser();
            StartApp();
            LogIn(mobile, "wrong-password");

            // This text comes from the server's reply to the login request, not from a check in
            // the app.
            ShowsMessage("Invalid mobile number or password");
            Assert.True(Ui.IsOpen(RegistrationScreens.LOGIN));
            Assert.False(Player.IsOtpVerified);
            Game.NoExceptions();
        }

        [Fact]
        public void BlockedUserIsToldAndMarked()
        {
            string mobile = NewUser();
            // The test route sets the flag on the server before the app ever logs in.
            Session.Post("/test/user", new { mobile, isBlocked = true });
            StartApp();
            LogIn(mobile);

            ShowsMessage("You cannot play cash games");
            // The blocked reply still marks the local player as blocked, without verifying them.
            Assert.True(Player.isBlocked);
            Assert.False(Player.IsOtpVerified);
            Game.NoExceptions();
        }

        [Fact]
        public void UnverifiedUserIsSentToTheOtpScreenWithANewOtp()
        {
            string mobile = NewUser(verified: false);
            // The OTP from sign-up. The login of an unverified user must make the server issue a
            // new one, which the wait below detects.
            string first = server.LastOtp();
            StartApp();
            LogIn(mobile);

            Open(RegistrationScreens.ENTER_OTP);
            Game.Until(() => server.LastOtp() != first, "a new OTP");
            // Verifies with the server's newest OTP, read directly instead of from the field.
            VerifyOtp(server.LastOtp());
            LoggedInAs(mobile);
            Game.NoExceptions();
        }

        [Fact]
        public void ForgotPasswordTextsANewPasswordThatLogsIn()
        {
            string mobile = NewUser();
            StartApp();
            Press(RegistrationButtonEvents.FORGOT_PASSWORD, RegistrationScreens.LOGIN);
            Open(RegistrationScreens.FORGOT_PASSWORD);
            Type(RegistrationScreens.FORGOT_PASSWORD, "EmailId", mobile);
            Press(RegistrationButtonEvents.SUBMIT, RegistrationScreens.FORGOT_PASSWORD);

            ShowsMessage("A new password is sent");
            Open(RegistrationScreens.LOGIN);
            // The new password is read from the server record. LastSms then takes the inbox file
            // whose name sorts last in ordinal order, and its text must carry this password
            // exactly.
            string password = ServerUser(mobile)["password"].ToString();
            Game.Until(() => LastSms() == "Your new password is " + password + ". Please change it after you log in.", "the texted password");
            LogIn(mobile, password);
            Game.Until(Session.InMainMenu, "the main menu");
            LoggedInAs(mobile);
            Game.NoExceptions();
        }

        [Fact]
        public void ChangePasswordOnTheRegistrationScreen()
        {
            string mobile = LoggedInUser();
            // The registration screen receives its sub-screen as the string form of that
            // sub-screen's enum number.
            MainMenuController.instance.ToggleScreen(ScreenType.REGISTRATION, true, false, (int)RegistrationScreens.CHANGE_PASSWORD + "");
            Open(RegistrationScreens.CHANGE_PASSWORD);
            Type(RegistrationScreens.CHANGE_PASSWORD, "OldPassword", "secret1");
            Type(RegistrationScreens.CHANGE_PASSWORD, "NewPassword", "secret2");
            Type(RegistrationScreens.CHANGE_PASSWORD, "ConfirmPassword", "secret2");
            Press(RegistrationButtonEvents.SUBMIT, RegistrationScreens.CHANGE_PASSWORD);

            ShowsMessage("Password changed successfully");
            // After a successful change the whole registration screen closes, back to the main
            // menu.
            Game.Until(() => !Ui.IsOpen(ScreenType.REGISTRATION), "the registration screens to close");
            // Both the server and the local player details must hold the new password.
            Assert.Equal("secret2", ServerUser(mobile)["password"].ToString());
            Assert.Equal("secret2", Player.password);
            Game.NoExceptions();
        }

        [Fact]
        public void ChangePasswordFromTheProfile()
        {
            string mobile = LoggedInUser();
            MainMenuController.instance.HandleUiEvents(MainMenuButtonEvent.PLAYER_PROFILE);
            Game.Until(() => PlayerProfileManager.instance != null, "the profile");
            // Measures a quiet period: the profile opens with its own login request, and the popup
            // must not be used until that has settled.
            var quiet = System.Diagnostics.Stopwatch.StartNew(); // the profile's own refresh (a login) is answered first
            Game.Until(() =>
            {
                // Any loading or fetching screen restarts the clock, so the wait ends only after
                // 300 ms with neither screen showing. If a loader appears at 250 ms, the count
                // starts again from zero.
                if (Ui.IsOpen(ScreenType.LOADING) || Ui.IsOpen(ScreenType.FETCHING_DATA)) quiet.Restart();
                return quiet.ElapsedMilliseconds > 300;
            }, "the profile to load");
            PlayerProfileManager profile = PlayerProfileManager.instance;
            profile.OnClickOnChangePassword();
            GameObject popup = profile.changePasswordPopUp;
            // Proves the click opened the popup before its fields are typed into.
            Assert.True(popup.activeSelf);
            Ui.Type(popup, "OldPassword", "secret1");
            Ui.Type(popup, "NewPassword", "secret3");
            Ui.Type(popup, "ConfirmPassword", "secret3");
            profile.OnChangePasswordSubmitButtonHit();

            ShowsMessage("Password changed successfully");
            Assert.Equal("secret3", ServerUser(mobile)["password"].ToString());
            Assert.Equal("secret3", Player.password);
            Game.NoExceptions();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ChangeEmailReturnsToTheOtpScreenUntilVerified(bool verified)
        {
            // The flag picks the way to CHANGE_EMAIL: from the main menu for a verified, logged-in
            // user, or from the OTP screen during a sign-up with a mistyped e-mail.
            string mobile;
            if (verified)
            {
                mobile = LoggedInUser();
                MainMenuController.instance.ToggleScreen(ScreenType.REGISTRATION, true, false, (int)RegistrationScreens.CHANGE_EMAIL + "");
            }
            else
            {
                StartApp();
                mobile = NewMobile();
                Register(mobile, email: "typo" + mobile + "@mail.co");
                Open(RegistrationScreens.ENTER_OTP);
                Press(RegistrationButtonEvents.CHANGE_EMAIL, RegistrationScreens.ENTER_OTP);
            }
            Open(RegistrationScreens.CHANGE_EMAIL);
            Type(RegistrationScreens.CHANGE_EMAIL, "EmailId", "right" + mobile + "@mail.co");
            Press(RegistrationButtonEvents.SUBMIT, RegistrationScreens.CHANGE_EMAIL);

            ShowsMessage("Otp is sent on your mail id.");
            // Afterwards a verified user is returned to the menu, while an unverified one goes
            // back to the OTP screen.
            if (verified) Game.Until(() => !Ui.IsOpen(ScreenType.REGISTRATION), "the registration screens to close");
            else Open(RegistrationScreens.ENTER_OTP);
            // In both cases the server record holds the corrected e-mail.
            Assert.Equal("right" + mobile + "@mail.co", ServerUser(mobile)["emailId"].ToString());
            Game.NoExceptions();
        }

        [Fact]
        public void LoginWithoutInternetSaysSo()
        {
            string mobile = NewUser();
            StartApp();
            // The app now sees no network. The finally block restores LAN reachability even if an
            // assertion fails, so later tests run online.
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                LogIn(mobile);
                // Only the word is matched, so any no-internet message containing it passes.
                ShowsMessage("Internet");
                Assert.False(Player.IsOtpVerified);
                Assert.True(Ui.IsOpen(RegistrationScreens.LOGIN));
            }
            finally
            {
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
            Game.NoExceptions();
        }

        [Fact]
        public void LogoutTellsTheServerAndLeavesAGuest()
        {
            string mobile = LoggedInUser();
            // Checked first so that the later wait proves logout is what cleared the server's
            // flag.
            Assert.True((bool)ServerUser(mobile)["loggedIn"]);
            MainMenuController.instance.HandleUiEvents(MainMenuButtonEvent.LOGOUT);
            ShowsMessage("Are you sure you want to logout?");
            // Logout only proceeds after its confirmation dialog is answered Yes.
            MessageScript.instance.OnClickOnYes();

            Open(RegistrationScreens.LOGIN);
            // Polled, because the logout request may finish after the LOGIN screen has already
            // appeared.
            Game.Until(() => !(bool)ServerUser(mobile)["loggedIn"], "the server to log the user out");
            Assert.Equal("Guest", Player.userName);
            Assert.Equal(0, GlobalGameManager.USER_ID);
            Assert.False(Player.IsOtpVerified);
            Game.NoExceptions();
        }

        [Fact]
        public void LogoutFromTheProfileOpensTheLoginScreen()
        {
            LoggedInUser();
            // Opens the profile screen and calls its logout handler directly.
            Session.Open(MainMenuButtonEvent.PLAYER_PROFILE, ScreenType.PLAYER_PROFILE).GetComponent<PlayerProfileManager>().OnClickOnLogOut();
            ShowsMessage("Are you sure you want to logout?");
            MessageScript.instance.OnClickOnYes();

            Open(RegistrationScreens.LOGIN);
            Assert.False(Ui.IsOpen(RegistrationScreens.CHANGE_EMAIL));
            Assert.Equal("Guest", Player.userName);
            Game.NoExceptions();
        }

        [Fact]
        public void LobbyRefreshShowsTheBalanceTheServerHolds()
        {
            LoggedInUser(stay: true);
            // The server's balance changes while the app still shows the old one, so only a
            // refresh can bring the new value.
            Session.Post("/test/credit", new { userId = GlobalGameManager.USER_ID, amount = 500 });

            // The user stayed logged in, so the restart goes straight to the lobby.
            Game.Start(data); // the lobby opens and fetches the user's records
            // Credit 500 is shown as "500.00" on both labels and is also stored in the player's
            // game points as that string.
            Game.Until(() => MainMenuController.instance.totalBalanceText.text == "500.00", "the balance");
            Assert.Equal("500.00", MainMenuController.instance.coinText.text);
            Assert.Equal("500.00", Player.gamePoints[(int)GamePoints.AVAILABLE_BALANCE]);
            Game.NoExceptions();
        }

        [Fact]
        public void LobbyRefreshWithoutInternetCanBePressedAgain()
        {
            LoggedInUser();
            // Ui.Field reads the controller's refreshButton field by name.
            Button refresh = Ui.Field<Button>(MainMenuController.instance, "refreshButton");
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                // The refresh runs offline. Three seconds later the button must be usable again,
                // so a failed refresh never leaves it disabled.
                refresh.onClick.Invoke();
                Game.Run(3);
                Assert.True(refresh.interactable);
            }
            finally
            {
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
            Session.Post("/test/credit", new { userId = GlobalGameManager.USER_ID, amount = 500 });
            refresh.onClick.Invoke(); // online again: the refresh fetches the balance
            Game.Until(() => MainMenuController.instance.totalBalanceText.text == "500.00", "the balance");
            Game.NoExceptions();
        }

        /// <summary>The lobby's login on a restart fails: the branches of its reply.</summary>
        [Theory]
        [InlineData("blocked")]
        [InlineData("unverified")]
        [InlineData("password")]
        public void LobbyRefreshFailures(string change)
        {
            // Staying logged in makes the restart log in again with the stored credentials, so
            // each change made on the server below meets that login.
            string mobile = LoggedInUser(stay: true);
            if (change == "blocked") Session.Post("/test/user", new { mobile, isBlocked = true });
            if (change == "unverified") Session.Post("/test/user", new { mobile, isOtpVerified = false });
            // After this the stored password is stale, so the login on restart is refused.
            if (change == "password") Session.Post("/forgotPassword", new { emailId = mobile }); // a new password, asked for on another phone

            Game.Start(data);
            if (change == "blocked")
            {
                ShowsMessage("You cannot play cash games");
                Assert.True(Player.isBlocked);
                // A blocked user is told, but stays in the main menu.
                Assert.True(Session.InMainMenu());
            }
            // A user who is no longer verified is sent to the OTP screen.
            if (change == "unverified") Open(RegistrationScreens.ENTER_OTP);
            if (change == "password")
            {
                // The message starts with a prefix before the server's own text.
                ShowsMessage("Authorization failed Invalid mobile number or password");
                Open(RegistrationScreens.LOGIN);
                Assert.Equal("Guest", Player.userName);
            }
            Game.NoExceptions();
        }

        [Theory]
        [InlineData("2.0", "No", "New app version found")]
        [InlineData("1.0", "Yes", "Back in an hour")]
        public void SettingsAfterLoginForceAnUpdateOrMaintenance(string version, string maintenance, string message)
        {
            // The first case sets a newer version with no maintenance, which should prompt an
            // update. The second keeps version 1.0 with maintenance on, which should show the
            // maintenance text. The key names are the ones the server uses.
            Session.Post("/test/settings", new { version, maintainance = maintenance, maintainanceMsg = "Back in an hour" });
            try
            {
                LoggedInUser();
                ShowsMessage(message);
                // The update prompt is answered with Yes and the maintenance notice with OK, and
                // either answer should end in the app asking to quit.
                if (maintenance == "Yes") MessageScript.instance.OnClickOnOk(); else MessageScript.instance.OnClickOnYes(); // Download
                // Waits until PlayerLoopStandIn records that the app asked to quit.
                Game.Until(() => PlayerLoopStandIn.QuitRequested, "the app to quit");
                Game.NoExceptions();
            }
            finally
            {
                // Restores version 1.0 with maintenance off, even after a failure, so later logins
                // see no prompt.
                Session.Post("/test/settings", new { version = "1.0", maintainance = "No", maintainanceMsg = "" });
            }
        }
    }
}
