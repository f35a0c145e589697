/*
 * Pause menu screen. Entering it freezes game time through TimeManager, moves the camera to the
 * paused car view and hands screen sleep back to the system. Leaving it resumes time and puts the
 * camera back to the in-game view. Resume, by button or by Quit/Forward input, returns to
 * GameScreen. Menu, by button or by Back input, loads MainScreen and shows the social menu. Retry
 * reloads the scene of the currently loaded level through IntroWaitScreen.
 */
using FullInspector;
using cydarel.Interface;
using Crossing.Cameras;
using static Crossing.Cameras.CameraPosition;
using Crossing.Levels;
using Crossing.Interface.Social;
using SA.Analytics.Google;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Interface
{
    public class PauseScreen : MenuScreen
    {
        [InspectorCategory("Hierarchy")] public Button ResumeButton;
        [InspectorCategory("Hierarchy")] public Button MenuButton;
        [InspectorCategory("Hierarchy")] public Button RetryButton;

        public override void Initialize(Menu menu)
        {
            base.Initialize(menu);

            // Each button is optional; a missing reference just leaves that action unwired.
            if (ResumeButton)
            {
                ResumeButton.onClick.AddListener(() =>
                {
                    Menu.ChangeScreen<GameScreen>(true);
                });
            }

            if (MenuButton)
            {
                MenuButton.onClick.AddListener(() =>
                {
                    GameMenu.Instance.Loading<MainScreen>(string.Empty);
                    SocialMenu.Instance.Show();
                });
            }

            if (RetryButton)
            {
                // The scene name is read at click time, so Retry always reloads whichever level is
                // loaded at that moment.
                RetryButton.onClick.AddListener(() => GameMenu.Instance.Loading<IntroWaitScreen>(LevelParent.Instance.LoadedLevel.Info.Instance.SceneName));
            }
        }

        public override void StateEnter()
        {
            base.StateEnter();

            Manager.Client.SendScreenHit("pause");

            CrossingCamera.Instance.ChangePosition(CameraPositionGroup.CarPaused, true, -1);
            // This screen is the key passed to Pause, and StateExit calls Resume with the same
            // object, so the two calls must stay paired.
            TimeManager.Instance.Pause(this);

            // While paused, the device may dim or sleep as its own settings dictate.
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }

        public override void StateUpdate()
        {
            base.StateUpdate();

            // Input is ignored while the screen is transitioning, so a held key cannot start a
            // second screen change mid-transition.
            if (!InTransition)
            {
                // Quit and Forward both resume play, and Back does the same as the Menu button.
                if (InputWrapper.Instance.Quit || InputWrapper.Instance.Forward)
                {
                    Menu.ChangeScreen<GameScreen>(true);
                }
                else if (InputWrapper.Instance.Back)
                {
                    GameMenu.Instance.Loading<MainScreen>(string.Empty);
                    SocialMenu.Instance.Show();
                }
            }
        }

        public override void StateExit()
        {
            base.StateExit();

            TimeManager.Instance.Resume(this);

            CrossingCamera.Instance.ChangePosition(CameraPositionGroup.CarIngame, false, 0);
        }
    }
}
