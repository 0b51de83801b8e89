/*
 * Drives the account screens opened from the main menu through a running game and a shared test
 * server, then checks both what the screens show and what the server stored. Each test logs in
 * through Session, opens a screen from its menu button and waits with Game.Until for the screen's
 * data before touching it. It then calls the screens' own click handlers, as the buttons would.
 * Refusals are checked by handing Session.Answer a piece of the message the step should raise, so
 * steps must follow the order in which a form checks its fields. Server state is read back with
 * Session.Record and Session.Post, and most tests end with Game.NoExceptions.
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
    /// <summary>The account screens reached from the main menu: profile, KYC, wallet, history, support, settings, help.</summary>
    [Collection("server")]
    public class AccountScreenTests
    {
        /// <summary>
        /// Every class in the "server" collection shares this fixture. xUnit runs the tests of one
        /// collection one after another, which matters because they share the game's static
        /// instances and the environment variable set below.
        /// </summary>
        readonly ServerFixture server;
        public AccountScreenTests(ServerFixture server) => this.server = server;

        /// <summary>Runs the action with a photo in the device's gallery (the picker returns it).</summary>
        static void WithGalleryPhoto(Action action)
        {
            // A fresh data folder on each call keeps the 64 by 48 PNG apart from other tests'
            // files. Those sizes come back in the checks on the uploaded photo.
            string file = Path.Combine(Game.NewDataDir(), "photo.png");
            File.WriteAllBytes(file, new Texture2D(64, 48).EncodeToPNG());
            Environment.SetEnvironmentVariable("RUMMY_GALLERY_IMAGE", file);
            // The variable is cleared in finally even when the action throws. A later picker call
            // then finds no photo, which the KYC test's first, empty capture relies on.
            try { action(); }
            finally { Environment.SetEnvironmentVariable("RUMMY_GALLERY_IMAGE", null); }
        }

        [Fact]
        public void ProfileShowsTheAccountAndUpdatesItWithAGalleryPhoto()
        {
            // The extra values seed the new account with 250 in the main wallet and 120 in the win
            // wallet, which the coins text adds up below.
            var (mobile, userId) = Session.LogIn(server, new { mainWallet = 250, winWallet = 120, name = "Asha Devi Rao" });
            Session.Menu(MainMenuButtonEvent.PLAYER_PROFILE);
            // The wait is on kycStatus rather than on the instance alone, so the checks below run
            // after the profile's data has come in.
            Game.Until(() => PlayerProfileManager.instance?.kycStatus != null, "the profile with its KYC state");
            Session.Settle();
            PlayerProfileManager profile = PlayerProfileManager.instance;
            Assert.Equal(("Asha", "Devi Rao"), (profile.firstNameField.text, profile.lastNameField.text)); // every word after the first is the last name
            Assert.Equal(mobile, profile.mobileNumber.text);
            Assert.Contains("RUM" + userId, profile.refferalCodeText.text);
            // Main plus win wallet: 250 + 120 gives 370, shown with two decimals.
            Assert.Equal("370.00", profile.coinsText.text);
            Text bankStatus = profile.screens[1].transform.Find("BankDetails/Status").GetComponent<Text>();
            Assert.Equal(("Pending", 1f), (bankStatus.text, bankStatus.color.a)); // drawn in the pending colour

            // the num pad checks each field before it fills it
            profile.ShowVirtualNumpad("dob");
            // The pad takes the date as DDMMYYYY. Day 32 is refused, while 15081990 is written
            // back as 15-08-1990, as checked below.
            Session.Pad(profile.virtualNumpad, "32011990");
            Session.Answer("valid date");
            profile.ShowVirtualNumpad("dob");
            Session.Pad(profile.virtualNumpad, "15081990");
            profile.ShowVirtualNumpad("mobile");
            // Five digits are refused as a mobile number. The pincode below is likewise refused at
            // five digits and taken at six (560001).
            Session.Pad(profile.virtualNumpad, "98765");
            Session.Answer("valid mobile number");
            profile.ShowVirtualNumpad("pincode");
            Session.Pad(profile.virtualNumpad, "56001");
            Session.Answer("valid pincode");
            profile.ShowVirtualNumpad("pincode");
            Session.Pad(profile.virtualNumpad, "560001");
            Assert.Equal("15-08-1990", profile.dobField.text);
            Assert.Equal("560001", profile.pincodeField.text);

            // The last name becomes one word, so the name stored on the server is two words, as
            // the record check below expects.
            profile.firstNameField.text = "Asha";
            profile.lastNameField.text = "Rao";
            // City, state and gender are still unset here, and this update is refused. The next
            // lines fill them in before the same call succeeds.
            profile.OnClickOnUpdateProfile2();
            Session.Answer("fill all the fields");

            profile.cityField.text = "Mysuru";
            profile.stateDropDown.value = 19; // Maharashtra
            // Gender index 1 is stored as Female. The test never sets the country, yet the record
            // holds India.
            profile.genderDropDown.value = 1;
            // The photo is picked inside the helper, so the wait for it must finish before the
            // helper clears the variable again.
            WithGalleryPhoto(() =>
            {
                profile.OnClickOnProfile();
                // 64 is the width of the PNG the helper wrote, so this waits until that exact file
                // has been loaded as the profile image.
                Game.Until(() => GlobalGameManager.playerProfileImage?.width == 64, "the photo from the gallery");
            });
            profile.OnClickOnUpdateProfile2();
            Session.Answer("Profile updated");

            // Session.Record gives the account as the server stores it, so these checks prove that
            // the update reached the server and not only the screen.
            JsonData record = Session.Record(mobile);
            Assert.Equal("Asha Rao", (string)record["name"]);
            Assert.Equal("15-08-1990", (string)record["dob"]);
            Assert.Equal("Maharashtra", (string)record["state"]);
            Assert.Equal(("India", "Female"), ((string)record["countryName"], (string)record["gender"]));
            Assert.Equal("560001", (string)record["pincode"]);
            Assert.Equal((64, 48), Session.UploadedPhoto(mobile));
            // The city is checked on the player's local details rather than on the server record.
            Assert.Equal("Mysuru", GlobalGameManager.instance.GetPlayerPersonalDetails().city);
            Game.NoExceptions();
        }

        [Fact]
        public void ProfileBasicFormUploadsAPresetAvatar()
        {
            var (mobile, _) = Session.LogIn(server);
            Session.Menu(MainMenuButtonEvent.PLAYER_PROFILE);
            Game.Until(() => PlayerProfileManager.instance?.kycStatus != null, "the profile");
            Session.Settle();
            PlayerProfileManager profile = PlayerProfileManager.instance;
            // An empty user name makes the basic form refuse before any upload is tried.
            profile.userNameInputField.text = "";
            profile.OnClickOnUpdateProfile();
            Session.Answer("fill all the field");

            // A 32 by 32 preset avatar. Its size is what the server should receive, as checked at
            // the end.
            var avatar = new GameObject("Avatar").AddComponent<Image>();
            avatar.sprite = Sprite.Create(new Texture2D(32, 32), new Rect(0, 0, 32, 32), Vector2.zero);
            profile.OnClickOnProfileImages(avatar);
            profile.userNameInputField.text = "AshaR";
            // Entry 9 of the URL list is the one this update calls, which the network failure
            // below shows. Its old value is kept so it can be put back.
            string url = GameConstants.GAME_URLS[9];
            GameConstants.GAME_URLS[9] = "http://127.0.0.1:9/updateProfile"; // the upload fails on the network: nothing answers there
            // The finally restores the real URL even if the answer check fails, so the retry below
            // and later tests reach the server again.
            try
            {
                profile.OnClickOnUpdateProfile();
                Session.Answer("not responding");
            }
            finally { GameConstants.GAME_URLS[9] = url; }
            // After the network failure, the loading screen must not be left open.
            Assert.False(Ui.IsOpen(ScreenType.LOADING));
            // The same call again, now with the real URL, succeeds without picking the avatar a
            // second time.
            profile.OnClickOnUpdateProfile();
            Session.Answer("Profile updated");

            Assert.Equal("AshaR", (string)Session.Record(mobile)["userName"]);
            Assert.Equal((32, 32), Session.UploadedPhoto(mobile));
            Game.NoExceptions();
        }

        [Fact]
        public void KycTakesBankDetailsAndDocumentsFromGalleryAndCamera()
        {
            var (_, userId) = Session.LogIn(server);
            Session.Menu(MainMenuButtonEvent.KYC);
            Game.Until(() => PlayerProfileManager.instance?.kycStatus != null, "the KYC status");
            Session.Settle();
            PlayerProfileManager profile = PlayerProfileManager.instance;
            // Opening from the KYC button shows screen 1, the status page, at once. screens[2]
            // holds the bank form.
            Assert.True(profile.screens[1].activeSelf);

            Transform bank = profile.screens[2].transform;
            // Writes a bank form field found by its child name. Setting text goes through the
            // InputField's own filtering.
            void Bank(string field, string text) => bank.Find(field).GetComponent<InputField>().text = text;
            // Each submit stops at the first bad field, in this order: account number,
            // confirmation, holder name, IFSC, branch city. Five digits are too few for the
            // account number, and nine are taken.
            Bank("Number", "12345");
            profile.OnBankDetailsSubmit();
            Session.Answer("valid account number");
            Bank("Number", "123456789");
            Bank("ConfirmAccountNumber", "123456780");
            profile.OnBankDetailsSubmit();
            Session.Answer("does not matched");
            Bank("ConfirmAccountNumber", "123456789");
            profile.OnBankDetailsSubmit();
            Session.Answer("valid account holder name");
            Bank("Name", "Asha Rao");
            // A five-character IFSC is refused and an eleven-character one passes. After that, a
            // two-letter city is refused as the branch name.
            Bank("IFSC", "SBIN0");
            profile.OnBankDetailsSubmit();
            Session.Answer("valid IFSC");
            Bank("IFSC", "SBIN0001234");
            Bank("BankName", "State Bank");
            Bank("City", "Mu");
            profile.OnBankDetailsSubmit();
            Session.Answer("valid branch name");
            Bank("City", "Mumbai");
            profile.OnBankDetailsSubmit();
            Session.Answer("Bank details submitted successfully");
            // The bank row on the status page turns Pending once the details are stored.
            Game.Until(() => profile.screens[1].transform.Find("BankDetails/Status").GetComponent<Text>().text == "Pending", "the bank state");

            // Aadhaar from the gallery, both sides
            profile.OnIDSelect(0);
            // OnIDSelect(0) picks the Aadhaar document. The verification screen opens on later
            // frames, hence the wait.
            Game.Until(() => KYCVerification.instance != null && Ui.IsOpen(ScreenType.KYC_VERIFICATION), "the KYC_VERIFICATION screen");
            Session.Settle();
            KYCVerification kyc = KYCVerification.instance;
            // Eleven digits are refused and twelve are accepted.
            kyc.fieldInput.text = "12341234123";
            kyc.OnFieldSubmit();
            Session.Answer("valid Aadhaar number");
            kyc.fieldInput.text = "123412341234";
            kyc.OnFieldSubmit();
            // This second submit is already on the name step with no accepted name, so it is
            // refused.
            kyc.OnFieldSubmit();
            Session.Answer("valid name");
            kyc.fieldInput.text = "Asha Rao";
            kyc.OnFieldSubmit();
            // false picks the gallery; true, further down, picks the camera.
            kyc.OnSelectCaptureType(false);
            // The helper has not yet set the gallery variable, so there is no photo to pick. Half
            // a second lets that empty pick finish, and Continue stays disabled, as the first loop
            // round checks.
            kyc.OnClickOnCapture(); // the player leaves the gallery without a photo
            Game.Run(0.5f);
            WithGalleryPhoto(() =>
            {
                // Two rounds, front side then back. Continue must start disabled each time and
                // turn on only after the picked image has loaded.
                for (int side = 0; side < 2; side++)
                {
                    Assert.False(kyc.continueButton.interactable);
                    kyc.OnClickOnCapture();
                    Game.Until(() => kyc.continueButton.interactable, "the picked image");
                    kyc.OnClickOnContinue();
                }
            });
            // The preview page shows the number entered in the first step.
            Assert.Equal("123412341234", kyc.previewIDNumber.text);
            kyc.OnSubmitDetails();
            Session.Answer("kyc added");
            // Submitting closes the verification screen and returns to the profile, whose Aadhaar
            // state now reads Pending.
            Game.Until(() => PlayerProfileManager.instance?.kycStatus?.adharStatus == "Pending" && !Ui.IsOpen(ScreenType.KYC_VERIFICATION), "the profile again");
            Session.Settle();

            // PAN from the camera
            PlayerProfileManager.instance.OnIDSelect(1);
            Game.Until(() => KYCVerification.instance != null && Ui.IsOpen(ScreenType.KYC_VERIFICATION), "the KYC_VERIFICATION screen");
            Session.Settle();
            kyc = KYCVerification.instance;
            kyc.fieldInput.text = "ABCDE1234F";
            kyc.OnFieldSubmit();
            kyc.fieldInput.text = "Asha Rao";
            kyc.OnFieldSubmit();
            kyc.OnSelectCaptureType(true);
            // The back camera's texture is kept so that the switch can be checked: toggling must
            // stop it and put a new, playing texture in the raw image.
            var backCamera = (WebCamTexture)WebCamera.instance.rawimage.texture;
            WebCamera.instance.ToggleCamera(); // the front camera
            Assert.False(backCamera.isPlaying);
            Assert.True(((WebCamTexture)WebCamera.instance.rawimage.texture).isPlaying);
            // A camera capture enables Continue at once, with no wait, unlike the gallery pick
            // above.
            kyc.OnClickOnCapture();
            Assert.True(kyc.continueButton.interactable);
            kyc.OnClickOnContinue();
            kyc.OnSubmitDetails();
            Session.Answer("kyc added");
            Game.Until(() => PlayerProfileManager.instance?.kycStatus?.panStatus == "Pending", "the PAN state");

            // Read straight from the server: Aadhaar, PAN and account numbers are all stored for
            // this user.
            JsonData data = Session.Post("/cardgame/new/phpApi/index.php/Kyc/getKyc", new { userId })["data"];
            Assert.Equal("123412341234", (string)data["adharCard_no"]);
            Assert.Equal("ABCDE1234F", (string)data["panCard_no"]);
            Assert.Equal("123456789", (string)data["accno"]);
            Game.NoExceptions();
        }

        [Fact]
        public void KycThatTheServerRefusesIsShownOnceAndStaysOpen()
        {
            Session.LogIn(server);
            Session.Menu(MainMenuButtonEvent.KYC);
            Game.Until(() => PlayerProfileManager.instance?.kycStatus != null, "the KYC status");
            Session.Settle();
            PlayerProfileManager.instance.OnIDSelect(1);
            Game.Until(() => KYCVerification.instance != null && Ui.IsOpen(ScreenType.KYC_VERIFICATION), "the KYC_VERIFICATION screen");
            Session.Settle();
            KYCVerification kyc = KYCVerification.instance;
            kyc.fieldInput.text = "1234567890"; // ten characters pass the form, the server wants a PAN's letters
            kyc.OnFieldSubmit();
            kyc.fieldInput.text = "Asha Rao";
            kyc.OnFieldSubmit();
            kyc.OnSelectCaptureType(true);
            kyc.OnClickOnCapture();
            kyc.OnClickOnContinue();
            kyc.OnSubmitDetails();
            // The refusal comes from the server after the form had accepted every step.
            Session.Answer("valid PAN number");
            Game.Run(0.5f);
            Assert.Null(Ui.Message()); // shown once
            // The verification screen stays open for another try, and the profile is not reopened.
            Assert.True(Ui.IsOpen(ScreenType.KYC_VERIFICATION));
            Assert.False(Ui.IsOpen(ScreenType.PLAYER_PROFILE));
            Game.NoExceptions();
        }

        /// <summary>The one-page KYC form (no screen of the scene carries it): the server refuses the PAN.</summary>
        [Fact]
        public void KycFormThatTheServerRefusesStaysOpen()
        {
            Session.LogIn(server);
            // The ID type is chosen on the menu controller before the component is added. The
            // 1.5-second run lets the form set itself up before its fields are used.
            MainMenuController.instance.currentKYCIndex = (int)KYCScript.IDType.PAN;
            var form = new GameObject("KYC").AddComponent<KYCScript>();
            Game.Run(1.5f);
            form.numberField.text = "1234567890";
            form.nameField.text = "Asha Rao";
            WithGalleryPhoto(() =>
            {
                // The Upload button is pressed through its onClick event. The wait ends once the
                // photo has been put into the Mask/Photo raw image.
                form.frontPhoto.Find("Upload").GetComponent<Button>().onClick.Invoke();
                Game.Until(() => form.frontPhoto.Find("Mask/Photo").GetComponent<RawImage>().texture != null, "the photo");
            });
            form.OnSubmitDetails();
            Session.Answer("valid PAN number");
            Game.Run(0.5f);
            Assert.Null(Ui.Message()); // shown once
            Assert.False(Ui.IsOpen(ScreenType.PLAYER_PROFILE));
            Game.NoExceptions();
        }

        /// <summary>The profile's birth-date picker (day, month and year columns; pre on the year column is the later year).</summary>
        [Fact]
        public void BirthDatePickerMovesAcrossYearsAndMonthsWithoutPassingToday()
        {
            // Every expected value is derived from today, so the test holds whatever day it runs
            // on.
            DateTime today = DateTime.Now;
            var months = new System.Collections.Generic.List<string> { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
            var calendar = new GameObject("Calendar").AddComponent<CalendarScript>();
            // The month names and day counts are given by hand. February is listed with 28 days,
            // yet the check below expects a leap-year February to give the 29th.
            calendar.months = months;
            calendar.totalDaysMonth = new System.Collections.Generic.List<int> { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
            // Parses the picked date in the calendar's own d-MMM-yyyy form, with the invariant
            // culture so that the month names match.
            DateTime Picked() => DateTime.ParseExact(calendar.resultText.text, "d-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture);

            // Moving the year on turns 31 December of last year into 31 December of this year.
            // That is after today on every day but the last of the year, so the picked date must
            // be pulled back to today or earlier.
            calendar.Init("31-Dec-" + (today.Year - 1));
            calendar.OnClickOnPre(2); // on to this year
            Assert.Equal(today.Year + "", calendar.yearText.text);
            Assert.True(Picked() <= today.Date, calendar.resultText.text + " is after today");
            // nextYear shows the year that a further Next would reach, which on the year column is
            // the earlier year.
            Assert.Equal(today.Year - 1 + "", calendar.nextYear.text);
            calendar.OnClickOnNext(2); // and back from this year
            Assert.Equal((today.Year - 1 + "", today.Year - 2 + ""), (calendar.yearText.text, calendar.nextYear.text));
            // Even when the calendar starts in this year, nextYear still names last year.
            calendar.Init("1-Jan-" + today.Year);
            Assert.Equal(today.Year - 1 + "", calendar.nextYear.text);

            calendar.Init("31-Jan-" + (today.Year - 1));
            // From 31 January, one month on gives the last day of February: the 28th, or the 29th
            // if last year was a leap year.
            calendar.OnClickOnNext(1); // February has no 31st
            Assert.Equal(new DateTime(today.Year - 1, 2, DateTime.DaysInMonth(today.Year - 1, 2)), Picked());
            // Pre on the day column goes one day back, the opposite of pre on the year column, so
            // 28 becomes 27.
            calendar.OnClickOnPre(0);
            Assert.Equal(DateTime.DaysInMonth(today.Year - 1, 2) - 1 + "", calendar.dayText.text);
        }

        /// <summary>
        /// Win wallet 500 with all three KYC checks verified and bank details stored, which is what
        /// a withdrawal needs.
        /// </summary>
        static readonly object Verified = new { winWallet = 500, kyc = new { is_aadharVerified = "Verified", is_panVerified = "Verified",
            is_bankVerified = "Verified", accno = "123456789", ifsc = "SBIN0001234" } };

        [Fact]
        public void WithdrawSendsTheRequestAndRefreshesTheBalance()
        {
            var (mobile, userId) = Session.LogIn(server, Verified);
            var redeem = Session.Open(MainMenuButtonEvent.WITHDRAW, ScreenType.REDEEM).GetComponent<RedeemManager>();
            // The stored account number is shown, and the most that can be withdrawn equals the
            // win wallet, 500.
            Assert.Equal("123456789", redeem.accountNumberText.text);
            Assert.Equal("500", redeem.maximumWithdrawAmuntText.text);

            redeem.amountToWithdraw.text = "200";
            redeem.OnClickOnSubmit();
            Session.Answer("successfully submitted");
            // The 200 is taken off at once even though the request stays pending: 500 minus 200
            // leaves 300.00, both on screen and on the server.
            Game.Until(() => !Ui.IsOpen(ScreenType.REDEEM) && GlobalGameManager.instance.GetPlayerPersonalDetails().winWallet == "300.00", "the refreshed balance");
            Assert.True(Ui.IsOpen(ScreenType.MAIN_MENU));
            Assert.Equal(300, (int)Session.Record(mobile)["winWallet"]);
            // The user's withdrawal list holds the new request as its first row.
            JsonData rows = Session.Post("/getTransactions", new { userId, type = "Withdraw" })["response"];
            Assert.Equal("Pending", (string)rows[0]["status"]);
            Assert.Equal("bank", (string)rows[0]["paymentType"]);
            Game.NoExceptions();
        }

        [Fact]
        public void WithdrawRefusesWithoutKycOrBankAndOutsideItsLimits()
        {
            var (_, userId) = Session.LogIn(server, new { winWallet = 500 });
            var redeem = Session.Open(MainMenuButtonEvent.WITHDRAW, ScreenType.REDEEM).GetComponent<RedeemManager>();
            redeem.amountToWithdraw.text = "200";
            redeem.OnClickOnSubmit();
            // Without KYC the request is refused first. The screen is closed so that it can be
            // reopened with fresh data after the server change below.
            Session.Answer("complete your KYC");
            redeem.CloseScreen();

            // Aadhaar and PAN are verified but there are no bank details, so the next refusal is
            // about the bank.
            Session.Set(userId, new { kyc = new { is_aadharVerified = "Verified", is_panVerified = "Verified" } });
            redeem = Session.Open(MainMenuButtonEvent.WITHDRAW, ScreenType.REDEEM).GetComponent<RedeemManager>();
            redeem.amountToWithdraw.text = "200";
            redeem.OnClickOnSubmit();
            Session.Answer("submit your bank details");

            redeem.dropDown.value = 1; // the wallet payout
            redeem.OnDropDownValueChange();
            // Choosing the wallet payout shows its form. There the amount is checked in turn:
            // empty, below 100, then above the 500 balance.
            Assert.True(redeem.paytmWithdrawScreen.activeSelf);
            redeem.amountToWithdraw.text = "";
            redeem.OnClickOnSubmit();
            Session.Answer("enter amount");
            redeem.amountToWithdraw.text = "99";
            redeem.OnClickOnSubmit();
            Session.Answer("Minimum withdraw limit is 100");
            // Typing 150.5 keeps the digits and drops the '.', so the field holds 1505.
            redeem.amountToWithdraw.text = "150.5";
            Assert.Equal("1505", redeem.amountToWithdraw.text); // whole numbers only
            redeem.amountToWithdraw.text = "501";
            redeem.OnClickOnSubmit();
            Session.Answer("Insufficient balance");
            redeem.amountToWithdraw.text = "100";
            // An amount within the limits is still refused when the mobile number has only five
            // digits.
            redeem.mobileNumber.text = "98765";
            redeem.OnClickOnSubmit();
            Session.Answer("valid mobile number");
            // None of the refused attempts left a transaction of any type on the server.
            Assert.Equal(0, Session.Post("/getTransactions", new { userId, type = "" })["response"].Count);
            Game.NoExceptions();
        }

        [Fact]
        public void AddCashOpensThePaymentPageAndNeverCreditsTheBalance()
        {
            var (mobile, userId) = Session.LogIn(server, new { mainWallet = 75 });
            var payment = Session.Open(MainMenuButtonEvent.ADD_CASH, ScreenType.PAYMENT).GetComponent<PaymentManager>();
            Assert.False(payment.virtualNumpad.activeSelf); // until the amount field is tapped
            payment.amountField.text = "150.5";
            Assert.Equal("1505", payment.amountField.text); // whole numbers only
            // The 500 entered on the pad replaces the 1505 typed before.
            payment.ShowNumpad();
            Session.Pad(payment.virtualNumpad, "500");
            Assert.Equal("500", payment.amountField.text);

            string loaded = null;
            // The handler keeps the URL of each page the web view finishes loading. It is removed
            // in finally so that it cannot outlive this test.
            VoxelBusters.NativePlugins.WebViewDidFinishLoad finished = w => loaded = w.URL;
            VoxelBusters.NativePlugins.WebView.DidFinishLoadEvent += finished;
            try
            {
                payment.OnClickOnPurchase();
                Game.Until(() => loaded != null, "the add-cash page");
            }
            finally { VoxelBusters.NativePlugins.WebView.DidFinishLoadEvent -= finished; }
            // The page URL carries the user id, the amount 500 and the mobile number. The segment
            // after action is matched as any single path part.
            Assert.Matches($"/cardgame/new/phpApi/index.php/AddCash/action/[^/]+/{userId}/500/{mobile}$", loaded);
            Assert.True(payment.paymentScreen.activeSelf);

            // The back button closes the page, and the wait lets the web view object be destroyed.
            UnityEngine.Object.FindObjectOfType<DeviceButtonHandller>().OnClickOnBackButton(); // closes the page
            Game.Until(() => UnityEngine.Object.FindObjectOfType<VoxelBusters.NativePlugins.WebView>() == null, "the page closed");
            Session.Settle();
            Assert.False(payment.paymentScreen.activeSelf);
            // Opening and closing the page alone leaves the main wallet at 75, both on screen and
            // on the server.
            Assert.Equal("75.00", GlobalGameManager.instance.GetPlayerPersonalDetails().mainWallet);
            Assert.Equal(75, (int)Session.Record(mobile)["mainWallet"]);
            Game.NoExceptions();
        }

        [Theory]
        [InlineData("", "valid amount")]
        [InlineData("49", "Minimum deposit amount is 50")]
        [InlineData("50001", "Maximum deposit amount is 50,000")]
        public void AddCashTakesFiftyToFiftyThousand(string amount, string message)
        {
            Session.LogIn(server);
            Session.Open(MainMenuButtonEvent.ADD_CASH, ScreenType.PAYMENT);
            PaymentManager.instance.amountField.text = amount;
            // Empty, 49 and 50001 are each refused with their own message before the payment
            // screen or a web view opens.
            PaymentManager.instance.OnClickOnPurchase();
            Session.Answer(message);
            Assert.False(PaymentManager.instance.paymentScreen.activeSelf);
            Assert.Null(UnityEngine.Object.FindObjectOfType<VoxelBusters.NativePlugins.WebView>());
        }

        [Fact]
        public void MyAccountAndTransactionsCancelAPendingWithdrawal()
        {
            var (mobile, userId) = Session.LogIn(server, Verified);
            // 40 goes to the deposit wallet, which the account summary shows below as 40.00.
            Session.Post("/test/credit", new { userId, amount = 40 });
            string orderId = "T" + userId;
            // A withdrawal of 150 is made straight on the server with a known order id, so its row
            // can be found later. The test goes on only if the server accepts it.
            Assert.True((bool)Session.Post("/cardgame/new/phpApi/index.php/Withdraw/addWithdrawAmount",
                new { withdrawAmount = "150", orderId, userId = userId + "", userMobileNo = mobile, paymentType = "bank" })["status"]);
            // The client refetches the user records, since the changes above were made on the
            // server alone.
            MainMenuController.instance.FetchUserRecords();
            Session.Settle();

            var account = Session.Open(MainMenuButtonEvent.MY_ACCOUNT, ScreenType.MY_ACCOUNT).GetComponent<AccountSummaryScreen>();
            // Win 500 minus the 150 withdrawal is 350; with the 40 deposit, the total is 390.
            Assert.Equal("350.00", account.winAmount.text);
            Assert.Equal("40.00", account.depositAmount.text);
            Assert.Equal("390.00", account.totalAmount.text);

            var transactions = Session.Open(MainMenuButtonEvent.TRANSACTIONS, ScreenType.TRANSACTIONS).GetComponent<MyTransactionScript>();
            // Only withdrawals are listed, so the single request gives exactly one row.
            transactions.GetTransactions("Withdraw");
            Transform list = transactions.transactionDataContainer;
            Game.Until(() => list.childCount == 1, "the withdrawals");
            Session.Settle();
            Transform row = list.GetChild(0);
            Assert.Equal(orderId, row.Find("TransactionId").GetComponent<Text>().text);
            Assert.Equal("Pending", row.Find("Status/Text").GetComponent<Text>().text);
            // The row's Status button cancels, but a confirmation must be answered Yes before the
            // request is sent.
            row.Find("Status/Button").GetComponent<Button>().onClick.Invoke();
            Game.Until(() => Ui.Message()?.Contains("Cancel withraw request") == true, "the confirmation");
            MessageScript.instance.OnClickOnYes();
            Session.Answer("canceled successfully");
            // The list reloads with the row now Cancelled, and the 150 goes back: 350 plus 150 is
            // 500 again.
            Game.Until(() => list.childCount == 1 && list.GetChild(0).Find("Status/Text").GetComponent<Text>().text == "Cancelled", "the reloaded withdrawals");
            Session.Settle();
            Assert.False(list.GetChild(0).Find("Status/Button").gameObject.activeSelf); // Cancel only on a pending withdrawal
            Assert.Equal("500.00", GlobalGameManager.instance.GetPlayerPersonalDetails().winWallet);
            Assert.Equal(500, (int)Session.Record(mobile)["winWallet"]);
            Game.NoExceptions();
        }

        [Fact]
        public void GameHistoryListsFinishedGames()
        {
            var (_, userId) = Session.LogIn(server);
            // Two finished games are posted straight to the server: a two-deal loss of 50 and a
            // points win of 64.
            Session.Post("/test/history", new { userId, tableId = "T77", gameType = "Bestof 2", betValue = 50, isWin = "Loss", winOrLossAmount = 50 });
            Session.Post("/test/history", new { userId, tableId = "T78", gameType = "Point 0", betValue = 80, isWin = "Win", winOrLossAmount = 64 });
            Transform list = Session.Open(MainMenuButtonEvent.GAME_HISTORY, ScreenType.GAME_HISTORY).GetComponent<GameHistoryScript>().gameHistoryContainer;
            Game.Until(() => list.childCount == 2, "the games");
            string Cell(int i, string name) => list.GetChild(i).Find(name).GetComponent<Text>().text;
            // The game posted last is row 0. The game type is shown as a name (Point 0 as Point
            // Rummy, Bestof 2 as 2 Deal), and the amount carries a sign from the result.
            Assert.Equal(("T78", "Point Rummy", "+64"), (Cell(0, "tableid"), Cell(0, "gametype"), Cell(0, "amount")));
            Assert.Equal(("T77", "2 Deal", "-50"), (Cell(1, "tableid"), Cell(1, "gametype"), Cell(1, "amount")));
            Game.NoExceptions();
        }

        [Fact]
        public void SupportListsAndSendsMessages()
        {
            Session.LogIn(server);
            var support = Session.Open(MainMenuButtonEvent.SUPPPORT, ScreenType.SUPPORT).GetComponent<SupportMessageUiManager>();
            // With the input empty, sending is refused.
            support.OnClickOnSendSupportMessage();
            Session.Answer("valid message");
            support.inputField.text = "Where is my bonus?";
            support.OnClickOnSendSupportMessage();
            // Two rows appear: the sent text with a You prefix and a line break, then a reply
            // whose text starts with Admin.
            Game.Until(() => support.container.childCount == 2, "the two messages");
            Assert.Equal("You: \nWhere is my bonus?", support.container.GetChild(0).Find("Text").GetComponent<Text>().text);
            Assert.StartsWith("Admin", support.container.GetChild(1).Find("Text").GetComponent<Text>().text);
            support.OnClickOnClose();
            Game.Until(() => !Ui.IsOpen(ScreenType.SUPPORT), "the main menu");
            Game.NoExceptions();
        }

        [Fact]
        public void ReferAndEarnCopiesAndSharesTheCode()
        {
            var (_, userId) = Session.LogIn(server);
            // The referral code is RUM followed by the user id. Copy puts it on the clipboard, and
            // the share menu puts it into the shared text.
            Session.Open(MainMenuButtonEvent.REFER_EARN, ScreenType.REFER_EARN).GetComponent<ReferAndEarnUiManager>().OnClickOnCopy();
            Assert.Equal("RUM" + userId, GUIUtility.systemCopyBuffer);
            Session.Menu(MainMenuButtonEvent.SHARE_CODE);
            Assert.Contains("RUM" + userId, VoxelBusters.NativePlugins.Sharing.LastShared);
            Game.NoExceptions();
        }

        [Fact]
        public void SettingsAreSavedAppliedAndSurviveARestart()
        {
            // The data folder is kept for the restart at the end, so the saved settings are read
            // back from the same place.
            string data = Game.NewDataDir();
            Session.LogIn(server, dataDir: data);
            // Staying logged in lets the restart below land on the main menu without a new login.
            GlobalGameManager.instance.SetStayLoggedIn(true);
            Transform settings = Session.Open(MainMenuButtonEvent.SETTINGS, ScreenType.SETTINGS).transform;
            SoundManager sound = SoundManager.instance;
            Assert.True(sound.bgSound.isPlaying);
            // Every setting is switched once with its toggle button. Each press must change the
            // button's sprite, and all of them end up off, as the check after the restart shows.
            foreach (string name in Enum.GetNames(typeof(SettingsType)))
            {
                Sprite on = settings.Find(name + "/ToggleButton").GetComponent<Image>().sprite;
                settings.Find(name + "/ToggleButton").GetComponent<Button>().onClick.Invoke();
                Assert.NotSame(on, settings.Find(name + "/ToggleButton").GetComponent<Image>().sprite); // off looks different
            }
            // With the settings off, the background music stops, vibrating leaves the counter
            // unchanged, and the card sound makes no clone object.
            Assert.False(sound.bgSound.isPlaying);
            int vibrations = Handheld.Vibrations;
            sound.Vibrate();
            sound.PlayCardMoveSound();
            Assert.Equal(vibrations, Handheld.Vibrations);
            Assert.Null(GameObject.Find("CardMoveSound(Clone)"));

            var script = settings.GetComponent<SettingsScript>();
            script.SelectAmbience();
            Game.Until(() => Ui.IsOpen(ScreenType.THEME), "the THEME screen");
            // Background 2 is picked and kept in prefs as the ambience index that is checked after
            // the restart.
            Ui.Screen(ScreenType.THEME).GetComponent<BackgroundSelection>().OnSelectBG(2);
            Ui.Screen(ScreenType.THEME).GetComponent<BackgroundSelection>().OnClickOnClose();
            Game.Until(() => Ui.IsOpen(ScreenType.SETTINGS), "the SETTINGS screen");
            Session.Settle();
            // SETTINGS opened again once the theme screen closed, so its script is fetched afresh
            // rather than reusing the earlier one.
            script = Ui.Screen(ScreenType.SETTINGS).GetComponent<SettingsScript>();
            int opened = Application.OpenedUrls.Count;
            script.OpenTerms();
            script.OpenPrivacyPolicy();
            // Terms and privacy policy each open one URL.
            Assert.Equal(opened + 2, Application.OpenedUrls.Count);
            script.OnClickOnTable();
            Game.Until(() => Ui.IsOpen(ScreenType.TABLE_SELECTION) && !Ui.IsOpen(ScreenType.SETTINGS), "the TABLE_SELECTION screen");
            Session.Settle();
            var tables = Ui.Screen(ScreenType.TABLE_SELECTION).GetComponent<TableSelection>();
            // Table sprite 1 is chosen by its button in the list. It shows at once and is saved as
            // the table index.
            tables.container.Find("1").GetComponent<Button>().onClick.Invoke();
            Assert.Same(GlobalGameManager.instance.tableSprites[1], tables.currentTableSprite.sprite);

            // The game starts again on the same data folder, so only what was saved survives.
            Game.Start(data);
            Game.Until(() => Ui.IsOpen(ScreenType.MAIN_MENU), "the main menu after the restart");
            Session.Settle();
            // Every setting toggled above is still off after the restart.
            Assert.All(GlobalGameManager.instance.GetSettingsData().settings, Assert.False);
            Assert.False(SoundManager.instance.bgSound.isPlaying);
            Assert.Equal(2, PlayerPrefsData.GetInt(PrefsKey.SelectedAmbienceIndex));
            Assert.Equal(1, PlayerPrefsData.GetInt(PrefsKey.TableSpriteIndex));
            Game.NoExceptions();
        }

        [Fact]
        public void ActiveOffersShowTheirImagesAndACardOpensAddCash()
        {
            Session.LogIn(server);
            Transform cards = Session.Open(MainMenuButtonEvent.ACTIVE_OFFERS, ScreenType.ACTIVE_OFFERS_SCREEN).GetComponent<ActiveOffersManager>().container;
            RawImage Image(int i) => cards.GetChild(i).Find("OnlineImage").GetComponent<RawImage>();
            // Three offers, each with an image downloaded into its OnlineImage. The wait ends only
            // when all three textures are set.
            Game.Until(() => cards.childCount == 3 && Enumerable.Range(0, 3).All(i => Image(i).texture != null), "the offer images");
            Assert.Equal("Welcome Offer", cards.GetChild(0).Find("Title").GetComponent<Text>().text);
            Assert.Equal((64, 32), (Image(0).texture.width, Image(0).texture.height));
            // An offer card's button leads to the payment screen and closes the offers.
            cards.GetChild(1).Find("Button").GetComponent<Button>().onClick.Invoke();
            Game.Until(() => Ui.IsOpen(ScreenType.PAYMENT) && !Ui.IsOpen(ScreenType.ACTIVE_OFFERS_SCREEN), "the PAYMENT screen");
            Game.NoExceptions();
        }

        [Fact]
        public void HelpShowsTheGuideTheContactLinksAndInsurance()
        {
            Session.LogIn(server);
            var guide = Session.Open(MainMenuButtonEvent.HELP, ScreenType.TUTORIAL).GetComponent<GuideManager>();
            // The page markers follow the scrollbar: at 0 the first marker is on, and at 0.5 the
            // second.
            Assert.Equal(new[] { true, false, false }, guide.indications.Select(g => g.activeSelf));
            guide.scrollbar.value = 0.5f;
            Assert.Equal(new[] { false, true, false }, guide.indications.Select(g => g.activeSelf));
            guide.OnClickOnClose();
            Game.Until(() => !Ui.IsOpen(ScreenType.TUTORIAL), "the guide closed");

            var menu = Ui.Screen(ScreenType.MAIN_MENU).GetComponent<MainMenuScreen>();
            // The contact buttons open a chat link and a mail link with a subject.
            menu.OnClickOnButton("whatsapp");
            Assert.Equal("http://wa.me/919000000000", Application.OpenedUrls.Last());
            menu.OnClickOnButton("email");
            Assert.StartsWith("mailto:support@cardgames.example?subject=", Application.OpenedUrls.Last());

            // The same menu button opens the insurance info and then closes it again.
            Session.Menu(MainMenuButtonEvent.INSURANCE);
            Game.Until(() => Ui.IsOpen(ScreenType.INSURANCE), "the insurance info");
            Session.Menu(MainMenuButtonEvent.INSURANCE);
            Game.Until(() => !Ui.IsOpen(ScreenType.INSURANCE), "the insurance info closed");
            MainMenuController.instance.ShowInsurance();
            Session.Answer("insurance will be activated");

            // The rating prompt carries the game's own message, which is set through the native
            // plugin's settings.
            NativeFunctionalityIntegration.SharedInstance.giveRatings();
            Assert.Equal("My own localised message", VoxelBusters.NativePlugins.NPSettings.Utility.RateMyApp.Message);
            Game.NoExceptions();
        }

        [Fact]
        public void BackKeyClosesTheOpenScreenAndAsksToQuitOnTheMainMenu()
        {
            Session.LogIn(server);
            // Waits for the menu buttons to unlock before each press, then presses Escape and runs
            // 0.1 seconds so the key is handled.
            void Back()
            {
                Game.Until(() => !MainMenuController.instance.IsButtonLock(), "the menu buttons");
                Input.PressKey(KeyCode.Escape);
                Game.Run(0.1f);
            }
            // Each screen is opened from its menu button and must close with one Back, returning
            // to the main menu.
            foreach (var (button, screen) in new[] { (MainMenuButtonEvent.SETTINGS, ScreenType.SETTINGS),
                (MainMenuButtonEvent.PLAYER_PROFILE, ScreenType.PLAYER_PROFILE), (MainMenuButtonEvent.TRANSACTIONS, ScreenType.TRANSACTIONS),
                (MainMenuButtonEvent.WITHDRAW, ScreenType.REDEEM), (MainMenuButtonEvent.HELP, ScreenType.TUTORIAL) })
            {
                Session.Open(button, screen);
                Back();
                Game.Until(() => !Ui.IsOpen(screen) && Ui.IsOpen(ScreenType.MAIN_MENU), screen + " closed by the back key");
            }
            // On the main menu, Back asks whether to quit. Answering through Session.Answer leaves
            // the game running, as the next check shows.
            Back();
            Session.Answer("want to exit");
            Assert.False(PlayerLoopStandIn.QuitRequested);
            // When the question comes again, Yes requests the quit.
            Back();
            Game.Until(() => Ui.Message()?.Contains("want to exit") == true, "the quit question");
            MessageScript.instance.OnClickOnYes();
            Assert.True(PlayerLoopStandIn.QuitRequested);
        }

        [Fact]
        public void WithdrawIsRefusedWhileATableRuns()
        {
            Session.LogIn(server, new { mainWallet = 1000, winWallet = 500 });
            // The online button leads to the room picker, whose rooms come from the server on
            // later frames.
            Ui.Screen(ScreenType.MAIN_MENU).GetComponent<MainMenuScreen>().OnClickOnButton("online");
            Game.Until(() => Ui.IsOpen(ScreenType.ROOM_TYPE_SELECTION), "the room picker");
            var rooms = Ui.Screen(ScreenType.ROOM_TYPE_SELECTION).GetComponent<RoomsManager>();
            // Private fields are read by reflection: downloadedRoomDetails to wait for the room
            // list, and playButton to press Play.
            const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            Game.Until(() => ((System.Collections.Generic.List<RoomData>)typeof(RoomsManager).GetField("downloadedRoomDetails", Private).GetValue(rooms)).Count > 0, "the rooms");
            rooms.InitSubRoomSelection((int)GameType.POINT);
            Game.Run(0.5f);
            ((Button)typeof(RoomsManager).GetField("playButton", Private).GetValue(rooms)).onClick.Invoke();
            GamePlayManager table = null;
            // Waits for the table to appear and for its socket to reach WaitingForOpponent or a
            // later state, which relies on the order of SocketState's values.
            Game.Until(() => (table = UnityEngine.Object.FindObjectOfType<GamePlayManager>()) != null
                && table.SocketController.GetSocketState() >= SocketState.WaitingForOpponent, "a seat at the table");
            // Going to the lobby leaves the table running, and the menu controller reports it as
            // running.
            table.InGameUiManager.HandleUiEvents(InGameUiEvents.GoToLobby);
            Game.Until(() => MainMenuController.instance.IsRunningGameAvailable(), "the running table in the lobby");

            Session.Menu(MainMenuButtonEvent.WITHDRAW);
            // Withdraw is refused with a message while a table runs. No dismisses the message, and
            // the redeem screen never opens.
            Game.Until(() => Ui.Message()?.Contains("You have running tables") == true, "the refusal");
            MessageScript.instance.OnClickOnNo();
            Game.Run(0.5f);
            Assert.False(Ui.IsOpen(ScreenType.REDEEM));
        }
    }
}
