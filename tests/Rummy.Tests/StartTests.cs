/*
 * Drives the app through startup from a fresh data directory and from a reused one, then checks
 * the player profile, the settings and the first screen shown. Game.Start boots the app against a
 * directory. The second test calls it twice on the same directory, so the second start reads back
 * whatever the first start saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Rummy.Tests
{
    /// <summary>The app start: a new player, and a restart with or without "stay logged in".</summary>
    public class StartTests
    {
        [Fact]
        public void NewPlayerStartsAsGuestOnTheLoginScreen()
        {
            Game.Start(Game.NewDataDir());
            // Waits on the engine loop until the LOGIN registration screen is open, so the
            // assertions below run only after startup has settled.
            Game.Until(() => Ui.IsOpen(RegistrationScreens.LOGIN), "the LOGIN screen");

            PlayerPersonalDetails details = GlobalGameManager.instance.GetPlayerPersonalDetails();
            Assert.Equal("Guest", details.userName);
            // A fresh install has every settings flag switched on, and the next line checks they
            // are already written under the "Settings" key.
            Assert.All(GlobalGameManager.instance.GetSettingsData().settings, Assert.True);
            Assert.True(PlayerPrefs.HasKey("Settings"));
            Assert.NotNull(MainMenuController.instance);
            Assert.Equal("MainMenu", GlobalGameManager.instance.GetSceneName().ToString());
            Assert.True(Ui.IsOpen(ScreenType.REGISTRATION));
            // Two more engine seconds give any late startup error time to be recorded before
            // NoExceptions checks for it.
            Game.Run(2);
            Game.NoExceptions();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RestartRestoresTheProfileOnlyWhenStayingLoggedIn(bool stayLoggedIn)
        {
            string data = Game.NewDataDir();
            Game.Start(data);
            // The flag is set before the profile and settings change, so the saves below happen
            // with it already in effect.
            GlobalGameManager.instance.SetStayLoggedIn(stayLoggedIn);
            PlayerPersonalDetails details = GlobalGameManager.instance.GetPlayerPersonalDetails();
            details.userName = "Asha";
            GlobalGameManager.instance.SetPlayerPersonalDetails(details);
            SettingsData settings = GlobalGameManager.instance.GetSettingsData();
            settings.settings[(int)SettingsType.MUSIC] = false;
            GlobalGameManager.instance.SetSettingsData(settings);

            // A second start on the same data directory plays the part of relaunching the app.
            Game.Start(data);

            // With the flag on, the changed name and the music switched off both survive the
            // restart. With it off, both fall back to the defaults: "Guest", and MUSIC true again.
            Assert.Equal(stayLoggedIn ? "Asha" : "Guest", GlobalGameManager.instance.GetPlayerPersonalDetails().userName);
            Assert.Equal(!stayLoggedIn, GlobalGameManager.instance.GetSettingsData().settings[(int)SettingsType.MUSIC]);
            Game.NoExceptions();
        }

    }
}
