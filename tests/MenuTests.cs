/*
 * Drives the menus end to end through the Game helper and the host's typed commands, checking
 * screens, button labels, the service's currency and inventory, and saved settings. Boot starts
 * the game and waits for the main screen with the starting inventory loaded, and Go waits for a
 * named screen; both then run thirty more frames before the test reads anything. Passing a
 * returned data folder back to Boot restarts over the same folder, which is how persistence across
 * starts is checked. Some tests clear the service manager's data service or move the persistent
 * data path mid-test to reach the failure branches.
 */
using System.Linq;
using Crossing.Interface;
using Crossing.Interface.Social;
using Crossing.Levels;
using Crossing.Levels.Setup;
using Crossing.Levels.Traffic;
using Crossing.Levels.Traffic.Attachments;
using Crossing.Services;
using cydarel.Interface;
using SA.Analytics.Google;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CinematicEffects;
using Xunit;

namespace Crossing.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Casts the service manager's main service, so a main service of any other type throws
        /// InvalidCastException; the tests read and write the display name, title data, currency
        /// and inventory through it.
        /// </summary>
        private static PlayFabService Service
        {
            get { return (PlayFabService)ServiceManager.Instance.MainService; }
        }

        /// <summary>
        /// Application.version is set after Game.Start loads the main scene but before any frame is
        /// stepped. The wait needs both the main screen and the starting inventory item, and fails
        /// the test if they are not there within the default 3000 frames. The folder is returned so
        /// a later Boot(data) can restart over it.
        /// </summary>
        private static string Boot(string data = null, bool mobile = false, string version = "1.0.0")
        {
            data = Game.Start(data, mobile);
            Application.version = version;
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is MainScreen && LocalStore.Inventory.Contains("hat_party")));
            Game.Do("frames 30");
            return data;
        }

        /// <summary>
        /// Searches every screen the menu holds, not just the current one, so it also finds screens
        /// that are hidden; with no match the cast of null yields null.
        /// </summary>
        private static T Screen<T>() where T : MenuScreen
        {
            return (T)GameMenu.Instance.Screens.Find(s => s is T);
        }

        /// <summary>
        /// Reads the first Text found on the button or its children.
        /// </summary>
        private static string Label(Button button)
        {
            return button.GetComponentInChildren<Text>().text;
        }

        /// <summary>
        /// The wait is capped at 120 frames, and the failure message names the screen that was
        /// expected.
        /// </summary>
        private static void Go<T>(params string[] commands) where T : MenuScreen
        {
            Game.Do(commands);
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is T, 120), "reaches " + typeof(T).Name);
            Game.Do("frames 30");
        }

        [Fact]
        public void MainMenuAsksConsentOnceShowsTheAccountAndForwardGoesToLevels()
        {
            string data = Boot();
            MainScreen main = Screen<MainScreen>();
            // The popup is the button's parent, so its x scale shows whether the consent popup is
            // open: 1 is shown and 0 is dismissed.
            Transform popup = main.PopupButton.transform.parent;
            Assert.Equal(1f, popup.localScale.x);
            Assert.True(main.PopupBackground.enabled);
            Game.Do("click PopupButton", "frames 30");
            Assert.Equal(0f, popup.localScale.x);
            Assert.False(main.PopupBackground.enabled);

            Assert.Equal("MORE GAMES", Label(main.LinkButton));
            Game.Do("click LinkButton");
            Assert.Equal("https://example.com/crossing", Application.LastOpenedURL);
            // At the default version "1.0.0" the update button is expected to be visible.
            Assert.True(main.UpdateParent.activeSelf);
            Game.Do("click UpdateButton");
            Assert.Equal("https://example.com/crossing/update", Application.LastOpenedURL);
            SocialMainScreen social = SocialMenu.Instance.GetComponentInChildren<SocialMainScreen>();
            Assert.Equal(Service.DisplayName, social.Username.text);
            Assert.StartsWith("Welcome to Crossing!", social.MessageOfTheDay.text);
            Assert.Equal("500", social.Currency.text);

            // Holds the forward axis for five frames and then releases it.
            Go<LevelsScreen>("axis forward 1", "frames 5", "axis forward 0");
            Assert.IsType<LevelsScreen>(GameMenu.Instance.CurrentScreen);

            // Restarting over the same folder shows the popup dismissed again, so the consent
            // answer is kept across starts.
            Boot(data);
            main = Screen<MainScreen>();
            Assert.Equal(0f, main.PopupButton.transform.parent.localScale.x);
            Assert.False(main.PopupBackground.enabled);
        }

        /// <summary>
        /// Only the local version "1.3.9" shows the button. "1.10.0" hides it, so the versions
        /// cannot be compared as strings, because "1.10.0" sorts before "1.4.0" as text. The short
        /// "1.4" and the suffixed "1.3.9-beta" hide it as well.
        /// </summary>
        [Theory]
        [InlineData("1.3.9", true)]
        [InlineData("1.4.0", false)]
        [InlineData("1.10.0", false)]
        [InlineData("1.4", false)]
        [InlineData("1.3.9-beta", false)]
        public void UpdateButtonShowsOnlyWhenTheServerVersionIsNewer(string version, bool shown)
        {
            Boot(version: version);
            Assert.Equal(shown, Screen<MainScreen>().UpdateParent.activeSelf);
            Assert.Equal("MORE GAMES", Label(Screen<MainScreen>().LinkButton));
        }

        [Fact]
        public void LinkButtonFallsBackToDefaultsAndWaitsForTheDataService()
        {
            Boot();
            MainScreen main = Screen<MainScreen>();
            // Blank title data for the link makes the label and the opened link fall back to
            // defaults; "frames 1" lets the screen pick up the change before the click.
            Service.titleData["linkButtonTitle"] = string.Empty;
            Service.titleData["linkButtonUrl"] = string.Empty;
            Game.Do("frames 1", "click LinkButton");
            Assert.Equal("studio.example", Label(main.LinkButton));
            Assert.Equal("http://studio.example", Application.LastOpenedURL);

            // With no data service, the link button shows the loading label and cannot be clicked.
            ServiceManager.Instance.DataService = null;
            Game.Do("frames 1");
            Assert.Equal("Loading...", Label(main.LinkButton));
            Assert.False(main.LinkButton.interactable);
        }

        [Fact]
        public void ProfileSendsANewDisplayNameToTheServerAndShowsIt()
        {
            Boot();
            Go<ProfileScreen>("click ProfileButton");
            ProfileScreen profile = Screen<ProfileScreen>();
            Assert.Equal(Service.Username, profile.UsernameText.text);
            Assert.Equal(Service.DisplayName, profile.DisplayNameInput.text);

            // Typing fills the input, and leaving with Back is what sends the name, which then
            // shows both in the service and on the social screen.
            Go<MainScreen>("type DisplayNameInput Speedy Gonzo", "click BackButton");
            Assert.Equal("Speedy Gonzo", Service.DisplayName);
            Assert.Equal("Speedy Gonzo", SocialMenu.Instance.GetComponentInChildren<SocialMainScreen>().Username.text);
        }

        [Fact]
        public void EmptyDisplayNameIsRefusedAndTheOldOneStays()
        {
            Boot();
            string name = Service.DisplayName;
            Go<ProfileScreen>("click ProfileButton");
            // Typing with no text leaves the input empty. The server refuses it, the failure is
            // logged, and the old name is kept.
            Go<MainScreen>("type DisplayNameInput", "click BackButton");
            Assert.Contains(Game.Log, l => l.Contains("UpdateUserTitleDisplayName failed"));
            Assert.Equal(name, Service.DisplayName);
            // After the failure the profile screen's Back button is usable again, even though that
            // screen is no longer current.
            Assert.True(Screen<ProfileScreen>().BackButton.interactable);
            Go<ProfileScreen>("click ProfileButton");
            Assert.Equal(name, Screen<ProfileScreen>().DisplayNameInput.text);
        }

        [Fact]
        public void SettingsAreSavedOnBackAndReadAtTheNextStart()
        {
            string data = Boot();
            Go<SettingsScreen>("click SettingsButton");
            // Each setting is clicked once before Back saves them all.
            Go<MainScreen>("click InputTypeButton", "click GifsButton", "click AnalyticsButton", "click QualityButton", "click BackButton");

            // A restart over the same folder must read every changed value. Quality level 0 is the
            // "VERY LOW" label, and with analytics off no line starting "GA hit" may be logged.
            Boot(data);
            Assert.Equal(InputType.Touch, Settings.Values.InputType);
            Assert.True(Settings.Values.Gifs);
            Assert.True(GA_Settings.Instance.IsDisabled);
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            Assert.DoesNotContain(Game.Log, l => l.StartsWith("GA hit"));
            Go<SettingsScreen>("click SettingsButton");
            SettingsScreen settings = Screen<SettingsScreen>();
            Assert.Equal("INPUT: TOUCH", Label(settings.InputTypeButton));
            Assert.Equal("GIFS: ON", Label(settings.GifsButton));
            Assert.Equal("ANALYTICS: OFF", Label(settings.AnalyticsButton));
            Assert.Equal("QUALITY: VERY LOW", Label(settings.QualityButton));
        }

        [Theory]
        [InlineData(false, "KEYBOARD TOUCH GYRO KEYBOARD")]
        [InlineData(true, "TOUCH GYRO TOUCH")]
        public void InputTypeCyclesAndSkipsKeyboardOnMobile(bool mobile, string cycle)
        {
            Boot(mobile: mobile);
            Go<SettingsScreen>("click SettingsButton");
            // The last label repeats the first, so the loop also checks the wrap. On desktop there
            // are three states starting at KEYBOARD; on mobile KEYBOARD is skipped, leaving TOUCH
            // and GYRO.
            string[] labels = cycle.Split(' ');
            for (int i = 0; i < labels.Length; i++)
            {
                Assert.Equal("INPUT: " + labels[i], Label(Screen<SettingsScreen>().InputTypeButton));
                Game.Do("click InputTypeButton");
            }
        }

        [Fact]
        public void QualityWrapsAndAntialiasingFollowsIt()
        {
            Boot();
            AntiAliasing antialiasing = Object.FindObjectOfType<AntiAliasing>();
            Go<SettingsScreen>("click SettingsButton");
            // Quality starts at ULTRA, and one click wraps to VERY LOW. Antialiasing is off only
            // at VERY LOW and comes back at LOW.
            Assert.Equal("QUALITY: ULTRA", Label(Screen<SettingsScreen>().QualityButton));
            Assert.True(antialiasing.enabled);
            Game.Do("click QualityButton");
            Assert.Equal("QUALITY: VERY LOW", Label(Screen<SettingsScreen>().QualityButton));
            Assert.False(antialiasing.enabled);
            Game.Do("click QualityButton");
            Assert.Equal("QUALITY: LOW", Label(Screen<SettingsScreen>().QualityButton));
            Assert.True(antialiasing.enabled);
        }

        [Fact]
        public void ChosenLevelCarAndHatAreBoughtAndPlayed()
        {
            Boot();
            Go<LevelsScreen>("click PlayButton");
            LevelsScreen levels = Screen<LevelsScreen>();
            // The first level shows a collectables count, while the second, "Stunt Zero", hides
            // it.
            Assert.Equal("0/1", levels.CollectablesText.text);
            Game.Do("click RightButton");
            Assert.Equal("Stunt Zero", levels.LevelNameText.text);
            Assert.False(levels.CollectablesText.gameObject.activeSelf);

            Go<ChooseCarScreen>("click CarButton");
            Game.Do("click RightButton", "frames 15");
            ChooseCarScreen cars = Screen<ChooseCarScreen>();
            Assert.Equal("Taxi", cars.CarNameText.text);
            Assert.Equal("250", cars.PriceText.text);
            Assert.Equal("BUY", Label(cars.BuyButton));
            Game.Do("click BuyButton");
            // The purchase finishes over later frames, so the test waits for the OWNED label.
            // Coins go from 500 to 250 after the 250 taxi.
            Assert.True(Game.RunUntil(() => Label(cars.BuyButton) == "OWNED"));
            Assert.Contains("car_taxi", Service.GetInventory());
            Assert.Equal(250, Service.GetCurrency());
            Go<LevelsScreen>("click NextButton");
            Assert.Equal("Taxi", LevelConfigurator.Instance.PlayerCar.Name);
            Assert.All(PlayerMenuSpawn.Instances, s => Assert.Equal("Taxi", s.Car.Name));

            Go<ChooseAttachmentScreen>("click HatButton");
            // From "No hat", two Next clicks pass "Party Hat" and reach "Nitro Helmet", the order
            // shown in the hat test below.
            Game.Do("click NextButton", "frames 30", "click NextButton", "frames 30");
            ChooseAttachmentScreen hats = Screen<ChooseAttachmentScreen>();
            Assert.Equal("Nitro Helmet", hats.AttachmentNameText.text);
            Game.Do("click BuyButton");
            Assert.True(Game.RunUntil(() => hats.PlayButton.interactable));
            // The helmet takes coins from 250 to 150.
            Assert.Equal(150, Service.GetCurrency());
            Assert.All(PlayerMenuSpawn.Instances, s => Assert.Equal("Nitro Helmet", s.Car.Attachments[AttachmentSlot.Hat].Name));
            Go<LevelsScreen>("click PlayButton");

            Game.Do("click PlayButton");
            // Waits until the "Stunt" scene is the loaded level and the player car is spawned
            // wearing a hat.
            Assert.True(Game.RunUntil(() => LevelParent.Instance.LoadedLevel && LevelParent.Instance.LoadedLevel.Info.Instance.SceneName == "Stunt"
                && PlayerCar.Instance && PlayerCar.Instance.Attachments.ContainsKey(AttachmentSlot.Hat)));
            Assert.Equal("Taxi", PlayerCar.Instance.name);
            Assert.Equal("Nitro Helmet", LevelConfigurator.Instance.Attachments[AttachmentSlot.Hat].Name);
            Assert.Equal("Nitro Helmet", PlayerCar.Instance.Attachments[AttachmentSlot.Hat].Name);
        }

        [Fact]
        public void APlayerCarWithNoShowroomCarShowsNoneAndRaisesNothing()
        {
            // Uses Game.Start rather than Boot, so the rename happens before any frame runs and
            // there is no inventory wait.
            Game.Start();
            // Renaming the first player car leaves it with no matching showroom car.
            Crossing.Host.Scenes.PlayerCars[0].Name = "Prototype";
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is MainScreen));
            Assert.All(PlayerMenuSpawn.Instances, s => Assert.False(s.Car));
            Assert.DoesNotContain(Game.Log, l => l.Contains("Exception"));
        }

        [Fact]
        public void CarCostingMoreThanTheCoinsIsNotOfferedNorGranted()
        {
            Boot();
            Go<LevelsScreen>("click PlayButton");
            Go<ChooseCarScreen>("click CarButton");
            Game.Do("click LeftButton", "frames 15");
            ChooseCarScreen cars = Screen<ChooseCarScreen>();
            // One Left click from the default car reaches the 600-coin car, which costs more than
            // the 500 coins held.
            Assert.Equal("Muscle Car", cars.CarNameText.text);
            Assert.Equal("600", cars.PriceText.text);
            Assert.Equal("NOT ENOUGH COINS", Label(cars.BuyButton));
            Assert.False(cars.BuyButton.interactable);

            bool refused = false;
            // Buying it straight through the service must also be refused, and the refusal arrives
            // through the Fail callback within ten frames.
            Service.PurchaseItem(Service.GetStoreItems().Find(i => i.ID == "car_muscle")).Fail(e => refused = true);
            Game.Do("frames 10");
            Assert.True(refused);
            Go<LevelsScreen>("click NextButton");
            // The default car stays chosen, with coins and inventory unchanged.
            Assert.Equal("Hatchback", LevelConfigurator.Instance.PlayerCar.Name);
            Assert.Equal(500, Service.GetCurrency());
            Assert.DoesNotContain("car_muscle", Service.GetInventory());
        }

        [Fact]
        public void ABuyWithoutADataServiceOrWhoseRefreshFailsGivesTheButtonsBack()
        {
            Boot();
            Go<LevelsScreen>("click PlayButton");
            Go<ChooseAttachmentScreen>("click HatButton");
            Game.Do("click NextButton", "frames 30", "click NextButton", "frames 30");
            ChooseAttachmentScreen hats = Screen<ChooseAttachmentScreen>();
            // With no data service the hat purchase cannot go through, yet both buttons must be
            // usable again within 60 frames.
            ServiceManager.Instance.DataService = null;
            Game.Do("click BuyButton");
            Assert.True(Game.RunUntil(() => hats.PlayButton.interactable && hats.BackButton.interactable, 60));
            // The service is restored so the rest of the test has a data service again.
            ServiceManager.Instance.DataService = Service;

            Go<LevelsScreen>("click BackButton");
            Go<ChooseCarScreen>("click CarButton");
            Game.Do("click RightButton", "frames 15");
            ChooseCarScreen cars = Screen<ChooseCarScreen>();
            // The server loses the session, so the purchase and the refresh after it fail.
            Application.persistentDataPath = System.IO.Path.Combine(Application.persistentDataPath, "elsewhere");
            Game.Do("click BuyButton");
            Assert.True(Game.RunUntil(() => cars.NextButton.interactable && cars.BackButton.interactable, 60));
            // After the failed car purchase the label stays "BUY", so nothing was marked as owned.
            Assert.Equal("BUY", Label(cars.BuyButton));
        }

        [Fact]
        public void HatPlayIsAllowedOnlyWithNoHatOrAnOwnedOneAndAnUnpaidHatIsNotWorn()
        {
            Boot();
            Go<LevelsScreen>("click PlayButton");
            Go<ChooseAttachmentScreen>("click HatButton");
            ChooseAttachmentScreen hats = Screen<ChooseAttachmentScreen>();
            // Each entry is the shown name and whether Play is usable: no hat and the owned party
            // hat allow play, and the two unbought hats do not.
            string[] expected = { "No hat:True", "Party Hat:True", "Nitro Helmet:False", "Shockwave Crown:False" };
            for (int i = 0; i < expected.Length; i++)
            {
                // The first pass steps one frame instead of clicking, so that the starting "No
                // hat" entry is checked.
                Game.Do(i > 0 ? "click NextButton" : "frames 1", "frames 30");
                Assert.Equal(expected[i], hats.AttachmentNameText.text + ":" + hats.PlayButton.interactable);
                if (i == 1)
                {
                    // A hat without a body is thrown off and later pushed no more.
                    PlayerMenuSpawn.Instances.Find(s => s.AttachmentSpawn).Car.Attachments[AttachmentSlot.Hat].Rigidbody = null;
                }
            }

            Go<LevelsScreen>("click BackButton");
            Game.Do("click PlayButton");
            // The browse ends on the unbought crown, so the level starts with an empty hat slot
            // and the crown is neither worn nor granted.
            Assert.True(Game.RunUntil(() => PlayerCar.Instance && StateManager.Instance.State == State.LevelIntro));
            Assert.Null(LevelConfigurator.Instance.Attachments[AttachmentSlot.Hat]);
            Assert.DoesNotContain(PlayerCar.Instance.Attachments.Values, a => a.StoreItemId == "hat_shockwave");
            Assert.DoesNotContain("hat_shockwave", Service.GetInventory());
        }
    }
}
