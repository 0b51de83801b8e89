using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using LitJson;
using UnityEngine;
using Xunit;

namespace Rummy.Tests
{
    /// <summary>A player registered over the server's REST routes and logged in through the game's LOGIN screen.</summary>
    public static class Session
    {
        static readonly HttpClient http = new HttpClient();

        /// <summary>Posts JSON to the stand-in server (a route of the REST API, or a PHP path).</summary>
        public static JsonData Post(string route, object body)
        {
            string url = (route.StartsWith("/cardgame") ? "http://127.0.0.1" : "http://127.0.0.1:3001") + route;
            var content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
            return JsonMapper.ToObject(http.PostAsync(url, content).Result.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Signs a player up over REST and, unless told not to, verifies it with the texted OTP; answers both replies.</summary>
        public static (JsonData signUp, JsonData otp) SignUp(ServerFixture server, string mobile, string userName, string email, string password = "secret1", bool verify = true)
        {
            JsonData signUp = Post("/signUp", new { userName, email, mobile, password, countryName = "India", registrationType = "custom" });
            string otp = server.TextedOtp(mobile);
            return (signUp, verify ? Post("/OtpVerify", new { mobile, otp }) : null);
        }

        /// <summary>Starts the game (on a new data folder unless given), logs in on its LOGIN screen (staying logged in, if told) and waits for the main menu.</summary>
        public static void LogInAs(string mobile, string dataDir = null, Func<bool> menu = null, bool stayLoggedIn = false)
        {
            Game.Start(dataDir ?? Game.NewDataDir());
            Game.Until(() => Ui.IsOpen(RegistrationScreens.LOGIN), "the LOGIN screen");
            GameObject login = Ui.Screen(RegistrationScreens.LOGIN);
            if (stayLoggedIn) login.transform.Find("ToggleStayLogin").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
            Ui.Type(login, "EmailId", mobile);
            Ui.Type(login, "Password", "secret1");
            RegistrationManager.instance.HandleEvents(RegistrationButtonEvents.LOGIN, RegistrationScreens.LOGIN);
            Game.Until(menu ?? InMainMenu, "the main menu");
        }

        public static bool InMainMenu() => Ui.IsOpen(ScreenType.MAIN_MENU) && !Ui.IsOpen(ScreenType.REGISTRATION) && !Ui.IsOpen(ScreenType.LOADING);

        /// <summary>Registers and verifies a new player, sets its server fields, starts the game and logs in.</summary>
        public static (string mobile, int userId) LogIn(ServerFixture server, object fields = null, string dataDir = null)
        {
            string mobile = "6" + System.Random.Shared.Next(100000000, 999999999);
            var (signUp, otp) = SignUp(server, mobile, "Player" + mobile[^4..], $"p{mobile}@mail.co");
            int userId = (int)signUp["lastId"];
            Assert.True((bool)otp["status"]);
            if (fields != null) Set(userId, fields);
            LogInAs(mobile, dataDir);
            Assert.Equal(userId, GlobalGameManager.USER_ID);
            return (mobile, userId);
        }

        /// <summary>Sets fields of the user on the server (its test-only route), e.g. wallets or KYC states.</summary>
        public static void Set(int userId, object fields)
        {
            var body = JsonSerializer.Deserialize<System.Collections.Generic.Dictionary<string, object>>(JsonSerializer.Serialize(fields));
            body["userId"] = userId;
            Assert.True((bool)Post("/test/user", body)["status"]);
        }

        /// <summary>The user's record as the server's login returns it.</summary>
        public static JsonData Record(string mobile) =>
            Post("/login1", new { mobile, password = "secret1", loginType = "custom", isOtpLogin = "false" })["result"];

        /// <summary>Width and height of the profile photo the server keeps for the user (its PNG header).</summary>
        public static (int, int) UploadedPhoto(string mobile)
        {
            byte[] png = http.GetByteArrayAsync((string)Record(mobile)["profile_img"]).Result;
            return (System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)));
        }

        /// <summary>Presses a main-menu button once the menu takes presses again (its lock lasts a frame after each change).</summary>
        public static void Menu(MainMenuButtonEvent e)
        {
            Game.Until(() => !MainMenuController.instance.IsButtonLock(), "the menu buttons");
            MainMenuController.instance.HandleUiEvents(e);
        }

        /// <summary>Presses the button, waits for its screen and its replies, and answers the screen.</summary>
        public static GameObject Open(MainMenuButtonEvent e, ScreenType screen)
        {
            Menu(e);
            Game.Until(() => Ui.IsOpen(screen), "the " + screen + " screen");
            Settle();
            return Ui.Screen(screen);
        }

        /// <summary>Runs frames until no loading screen has shown for a moment of real time (the replies have come in).</summary>
        public static void Settle()
        {
            var quiet = System.Diagnostics.Stopwatch.StartNew();
            Game.Until(() =>
            {
                // a records reply closes the loading screens while another fetch is still out, and its late reply refills the open form
                if (Ui.IsOpen(ScreenType.LOADING) || Ui.IsOpen(ScreenType.FETCHING_DATA) || Ui.Field<int>(WebServices.instance, "loadingRequests") > 0) quiet.Restart();
                return quiet.ElapsedMilliseconds > 300;
            }, "the screens to settle");
        }

        /// <summary>Waits for the message pop-up whose text contains the given words, and closes it with its OK button.</summary>
        public static void Answer(string contains)
        {
            // short frames: some replies are awaited against the engine clock (the profile upload gives up after 12 s of it)
            Assert.True(PlayerLoopStandIn.RunUntil(() => Ui.Message()?.Contains(contains) == true, 30, 0.005f), "timed out waiting for the message \"" + contains + "\"");
            MessageScript.instance.OnClickOnOk();
            Game.Run(0.2f);
        }

        /// <summary>Types digits on the virtual num pad and presses OK.</summary>
        public static void Pad(GameObject numpad, string digits)
        {
            var pad = numpad.GetComponent<VirtualNumPad>();
            foreach (char c in digits) pad.OnClickOnNumber(c - '0');
            pad.OK();
        }
    }
}
