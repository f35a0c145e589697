/*
 * Level-side menu that keeps a static Instance for its screens to reach. It switches to the screen
 * named by GameOverScreen whenever the global state changes to LevelOver. Skip jumps to the last
 * screen in its Screens list.
 */
using FullInspector;
using cydarel.Interface;
using SA.Analytics.Google;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Crossing.Levels.Interface
{
	public class LevelMenu : Menu
	{

		public static LevelMenu	Instance;

		[InspectorCategory("Screens")]
		public string	GameOverScreen = "Empty";

		//----------

		protected override void Awake()
		{
			base.Awake();
			Instance = this;

			StateManager.Instance.OnChange.AddListener(OnStateChange);
		}

		private void OnStateChange(State last, State next)
		{
			if(next == State.LevelOver)
				ChangeScreen(GameOverScreen);
		}
			
		public void Skip()
		{
			// Uses the last entry's name; an empty list gives index -1 here.
			string name = Screens[Screens.Count - 1].name;
			ChangeScreen(name);
		}

		private void OnDestroy()
		{
			StateManager.Instance.OnChange.RemoveListener(OnStateChange);
			// Clears the static reference only if it still points here, so a newer menu that took
			// over Instance is left alone.
			if(Instance == this)
				Instance = null;
		}

	}
}
