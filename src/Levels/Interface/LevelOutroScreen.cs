/*
 * On entering, sets the global state to LevelOutro and keeps the screen awake. Each update then
 * watches for a fresh forward press. That press ends the game through the game menu, passing the
 * Reason text, and sets the level menu to its empty screen.
 */
using FullInspector;
using cydarel.Interface;
using SA.Analytics.Google;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Crossing.Levels.Interface
{
	public class LevelOutroScreen : MenuScreen
	{

		[InspectorCategory("Setup")]
		public string	Reason;

		private bool	lastForward = false;
		private bool	forward = false;

		//----------

		public override void Initialize(Menu menu)
		{
			base.Initialize(menu);
		}

		public override void StateEnter()
		{
			base.StateEnter();
			Manager.Client.SendScreenHit("outro");

			StateManager.Instance.Change(State.LevelOutro);

			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			// Seeding both flags with the current input means a forward already held on entry is
			// not a new press; it must be released and pressed again.
			lastForward = forward = InputWrapper.Instance.Forward;
		}

		public override void StateUpdate()
		{
			base.StateUpdate();

			lastForward = forward;
			forward = InputWrapper.Instance.Forward;

			// Acts only on the rising edge: false last frame and true now.
			if(!lastForward && forward)
			{
				Crossing.Interface.GameMenu.Instance.GameOver(Reason);
				LevelMenu.Instance.ChangeScreen<Crossing.Interface.EmptyScreen>();
			}
		}

		public override void StateExit()
		{
			base.StateExit();
		}

		//----------

		private void OnDestroy()
		{
		}

	}
}
