/*
 * Game menu whose last instance to run Awake is kept in Instance. It adds helpers that open the
 * loading screen with the next level and screen name, and that switch to the game over screen.
 */
using UnityEngine;
using cydarel.Interface;

namespace Crossing.Interface
{
	public class GameMenu : Menu
	{
		public static GameMenu Instance;

		protected override void Awake ()
		{
			base.Awake ();
			Instance = this;
		}

		public override void Start ()
		{
			base.Start ();
		}

		public void Loading (string level = "", string screen = "")
		{
			LoadingScreen ls = (LoadingScreen)ChangeScreen<LoadingScreen> (true);
			ls.NextLevel = level;
			ls.NextScreen = screen;
		}

		public void Loading<S> (string level = "") where S : MenuScreen
		{
			// Uses the object name of the first screen of type S, or an empty string when none is
			// found.
			MenuScreen s = Screens.Find (sc => sc is S);
			string sn = string.Empty;
			if (s) {
				sn = s.name;
			}
			Loading (level, sn);
		}

		/// <summary>
		/// Only acts while in the Level or LevelOutro state, so repeated calls after game over return
		/// null.
		/// </summary>
		public GameOverScreen GameOver (string reason)
		{
			if (StateManager.Instance.State != State.Level && StateManager.Instance.State != State.LevelOutro) {
				return null;
			}

			Debug.Log ("Game Over triggered");

			// The state changes before the screen opens, so any call after this point fails the
			// state check.
			StateManager.Instance.Change (State.LevelOver);
			GameOverScreen screen = ChangeScreen<GameOverScreen> (true) as GameOverScreen;
			if (screen) {
				screen.Reason = reason;
			}

			return screen;
		}
	}
}
