/*
 * Shows the loaded level's name and description when the intro screen is entered, and moves on to
 * the game screen once the player presses forward or an optional countdown runs out. Entering sets
 * the global state to LevelIntro and leaving sets it to Level. If no level is loaded yet, a load
 * listener fills in the texts later. Forward ignores any request made within two seconds of
 * entering, so an early or held input cannot skip the intro.
 */
using FullInspector;
using cydarel.Interface;
using SA.Analytics.Google;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Crossing.Levels.Interface
{
	public class LevelIntroScreen : MenuScreen
	{

		[InspectorCategory("Setup")]
		public float?	Timer;
		[InspectorCategory("Hierarchy")]
		public Button	ForwardButton;
		[InspectorCategory("Hierarchy")]
		public Text	LevelName;
		[InspectorCategory("Hierarchy")]
		public Text	LevelDescription;

		/// <summary>
		/// Time.time at StateEnter, read by the two-second guard in Forward.
		/// </summary>
		private float	enterTime = 0f;

		//----------

		public override void Initialize(Menu menu)
		{
			base.Initialize(menu);
			if(ForwardButton)
				ForwardButton.onClick.AddListener(Forward);
		}

		public override void StateEnter()
		{
			base.StateEnter();
			Manager.Client.SendScreenHit("intro");

			StateManager.Instance.Change(State.LevelIntro);

			if(LevelName && LevelParent.Instance && LevelParent.Instance.LoadedLevel)
				LevelName.text = LevelParent.Instance.LoadedLevel.Info.Instance.LevelName;
			
			if(LevelDescription && LevelParent.Instance && LevelParent.Instance.LoadedLevel)
				LevelDescription.text = LevelParent.Instance.LoadedLevel.Info.Instance.LevelDescription;

			if(!LevelParent.Instance || !LevelParent.Instance.LoadedLevel)
				LevelParent.Instance.OnLoadLevel.AddListener(OnLoadLevel, true);

			// Keeps the device screen from dimming while the intro waits for input.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			enterTime = Time.time;
		}

		public override void StateUpdate()
		{
			base.StateUpdate();

			if(Timer != null)
			{
				Timer -= Time.deltaTime;

				// Runs out into the same switch as the forward input.
				if(Timer.Value < 0f)
					Forward();
			}

			if(InputWrapper.Instance.Forward)
				Forward();
		}

		public override void StateExit()
		{
			base.StateExit();

			StateManager.Instance.Change(State.Level);
		}

		//----------

		private void OnLoadLevel(Level level)
		{
			if(LevelName && LevelParent.Instance && LevelParent.Instance.LoadedLevel)
				LevelName.text = LevelParent.Instance.LoadedLevel.Info.Instance.LevelName;

			if(LevelDescription && LevelParent.Instance && LevelParent.Instance.LoadedLevel)
				LevelDescription.text = LevelParent.Instance.LoadedLevel.Info.Instance.LevelDescription;
		}

		private void Forward()
		{
			// Example: entering at Time.time 10.0, a forward at 11.5 gives 1.5, which is under 2,
			// so it is dropped. An expired Timer stays below zero and calls Forward every frame,
			// so it goes through once the two seconds have passed.
			if(Time.time - enterTime < 2f)
				return;

			// Switches the game menu to its play screen and sets this level menu to its empty
			// screen.
			Crossing.Interface.GameMenu.Instance.ChangeScreen<Crossing.Interface.GameScreen>();
			LevelMenu.Instance.ChangeScreen<Crossing.Interface.EmptyScreen>();
		}

		private void OnDestroy()
		{
			LevelParent.Instance.OnLoadLevel.RemoveListener(OnLoadLevel);
		}

	}
}
