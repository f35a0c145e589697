/*
 * Checks the account flow across three starts of the game. A fresh start registers an account,
 * gets the free hat and loads the Menu level. A restart from the data that start returned logs in
 * with the same username and does not register again. A third start, after the stored password is
 * overwritten, fails to log in but keeps the stored username and still does not register.
 */
using System.Linq;
using Crossing.Interface;
using Crossing.Levels;
using Crossing.Services;
using Xunit;

namespace Crossing.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Starts the game, optionally from saved data, and waits for both the main screen and the
        /// free hat. It then casts the main service to PlayFabService, so the cast throws if a
        /// different service type is active.
        /// </summary>
        private static PlayFabService Boot(string data = null)
        {
            Game.Start(data);
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is MainScreen
                && LocalStore.Inventory.Contains("hat_party")));
            return (PlayFabService)ServiceManager.Instance.MainService;
        }

        [Fact]
        public void FirstStartRegistersAndTheNextLogsInWithTheStoredAccount()
        {
            string data = Game.Start();
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is MainScreen));
            Assert.True(Game.RunUntil(() => LocalStore.Inventory.Contains("hat_party")), "the free hat is granted");
            PlayFabService service = (PlayFabService)ServiceManager.Instance.MainService;
            Assert.True(service.Active);
            Assert.Same(service, ServiceManager.Instance.DataService);
            Assert.NotEmpty(service.MessageOfTheDay);
            Assert.NotEmpty(service.GetStoreItems());
            Assert.Equal("Menu", LevelParent.Instance.LoadedLevel.Info.Instance.SceneName);
            Assert.Contains(Game.Log, l => l.Contains("ea=register"));
            string username = service.Username;

            service = Boot(data);
            Assert.Equal(username, service.Username);
            Assert.DoesNotContain(Game.Log, l => l.Contains("ea=register"));
            Assert.Contains(Game.Log, l => l.Contains("ea=login"));

            // A wrong password is saved before the third start, so logging in with the stored
            // account is expected to fail; the test then checks that the account is kept rather
            // than replaced by a new registration.
            LocalStore.Password = "not-the-password";
            LocalStore.Save();
            Game.Start(data);
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is MainScreen));
            // Two more seconds of play give the login attempt time to finish before Active is
            // read.
            Game.Do("seconds 2");
            service = (PlayFabService)ServiceManager.Instance.MainService;
            Assert.False(service.Active, "a failed login keeps the stored account for the next start");
            Assert.Equal(username, LocalStore.Username);
            Assert.DoesNotContain(Game.Log, l => l.Contains("ea=register"));
        }
    }
}
