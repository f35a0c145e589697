using System.Collections.Generic;
using Crossing.Levels;
using Crossing.Levels.Setup;
using Crossing.Services;
using cydarel.Interface;
using FullInspector;
using SA.Analytics.Google;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Interface
{
	/// <summary>
	/// Level selection hub: cycles through the levels of LevelParent, shows name, description and
	/// collectables found, leads to car and hat choice where the level allows choosing a car, and
	/// starts the chosen level.
	/// </summary>
	public class LevelsScreen : BaseMenuScreen
	{
		[InspectorCategory("Hierarchy")]
		public Button BackButton;
		[InspectorCategory("Hierarchy")]
		public Button PlayButton;
		[InspectorCategory("Hierarchy")]
		public Button LeftButton;
		[InspectorCategory("Hierarchy")]
		public Button RightButton;
		[InspectorCategory("Hierarchy")]
		public Button CarButton;
		[InspectorCategory("Hierarchy")]
		public Button HatButton;
		[InspectorCategory("Hierarchy")]
		public Text LevelNameText;
		[InspectorCategory("Hierarchy")]
		public Text LevelDescriptionText;
		[InspectorCategory("Hierarchy")]
		public Text CollectablesText;
		[InspectorCategory("Hierarchy")]
		public Image LevelImage;
		/// <summary>
		/// Formatted with the collectables found and the level's total.
		/// </summary>
		[InspectorCategory("Setup")]
		public string CollectablesFormat = "{0}/{1}";

		private LevelInfo currentLevel;
		/// <summary>
		/// Time of the last Left/Right change, used to ignore repeats within 0.2 seconds.
		/// </summary>
		private float lastChange;

		public override void Initialize (Menu menu)
		{
			base.Initialize (menu);

			if (LeftButton) {
				LeftButton.onClick.AddListener (() => {
					Left ();
				});
			}
			if (RightButton) {
				RightButton.onClick.AddListener (() => {
					Right ();
				});
			}
			if (BackButton) {
				BackButton.onClick.AddListener (() => {
					Back ();
				});
			}
			if (PlayButton) {
				PlayButton.onClick.AddListener (() => {
					Play ();
				});
			}
			if (CarButton) {
				CarButton.onClick.AddListener (() => {
					Menu.ChangeScreen<ChooseCarScreen> (true);
				});
			}
			if (HatButton) {
				HatButton.onClick.AddListener (() => {
					Menu.ChangeScreen<ChooseAttachmentScreen> (true);
				});
			}
		}

		public override void StateEnter ()
		{
			base.StateEnter ();

			Manager.Client.SendScreenHit ("levels");

			// The configured level is kept across visits, so coming back from car or hat choice
			// shows the same level; otherwise the first level is shown.
			List<LevelInfo> levels = AllLevels ();
			LevelInfo level = levels.Find (l => l == LevelConfigurator.Instance.Level);
			if (level == null && levels.Count > 0) {
				level = levels [0];
			}

			ChangeLevel (level);
		}

		/// <summary>
		/// Keyboard or controller input mirrors the buttons and respects their interactable state.
		/// </summary>
		public override void StateUpdate ()
		{
			base.StateUpdate ();

			if (!InTransition) {
				if (InputWrapper.Instance.Forward && (!PlayButton || PlayButton.interactable)) {
					Play ();
				} else if (InputWrapper.Instance.Back) {
					Back ();
				} else if (InputWrapper.Instance.Left) {
					Left ();
				} else if (InputWrapper.Instance.Right) {
					Right ();
				}
			}
		}

		private List<LevelInfo> AllLevels ()
		{
			return LevelParent.Instance.Levels.ConvertAll (l => l.Instance);
		}

		/// <summary>
		/// Shows the level and makes it the configured one; a null level clears the texts and
		/// locks play.
		/// </summary>
		private void ChangeLevel (LevelInfo level)
		{
			currentLevel = level;
			if (level != null) {
				LevelConfigurator.Instance.Level = level;
			}

			if (LevelNameText) {
				LevelNameText.text = level != null ? level.LevelName : string.Empty;
			}
			if (LevelDescriptionText) {
				LevelDescriptionText.text = level != null ? level.LevelDescription : string.Empty;
			}
			if (LevelImage) {
				LevelImage.sprite = level != null ? level.LevelImage : null;
			}

			if (CollectablesText) {
				// Levels without collectables hide the count.
				bool hasCollectables = level != null && level.Collectables.Length > 0;
				CollectablesText.gameObject.SetActive (hasCollectables);
				if (hasCollectables) {
					List<string> found = LocalStore.GetLevel<List<string>> (level.LevelIdentifier, LocalStore.Keys.Collectables, new List<string> ());
					int count = 0;
					foreach (string collectable in level.Collectables) {
						if (found.Contains (collectable)) {
							count++;
						}
					}
					CollectablesText.text = string.Format (CollectablesFormat, count, level.Collectables.Length);
				}
			}

			if (PlayButton) {
				PlayButton.interactable = level != null && level.Playable;
			}
			// The car, and the hat it wears, can only be chosen where the level allows it.
			bool canChooseCar = level != null && level.CanChooseCar;
			if (CarButton) {
				CarButton.interactable = canChooseCar;
			}
			if (HatButton) {
				HatButton.interactable = canChooseCar;
			}
		}

		private void Left ()
		{
			if (Time.time - lastChange < 0.2f) {
				return;
			}
			lastChange = Time.time;

			List<LevelInfo> levels = AllLevels ();
			if (levels.Count == 0) {
				return;
			}
			// Wraps left from the first level to the last.
			int index = levels.IndexOf (currentLevel) - 1;
			if (index < 0) {
				index = levels.Count - 1;
			}
			ChangeLevel (levels [index]);
		}

		private void Right ()
		{
			if (Time.time - lastChange < 0.2f) {
				return;
			}
			lastChange = Time.time;

			List<LevelInfo> levels = AllLevels ();
			if (levels.Count == 0) {
				return;
			}
			int index = (levels.IndexOf (currentLevel) + 1) % levels.Count;
			ChangeLevel (levels [index]);
		}

		private void Play ()
		{
			if (currentLevel == null || !currentLevel.Playable) {
				return;
			}

			Manager.Client.SendEventHit ("game setup", "level", currentLevel.LevelName);

			LevelConfigurator.Instance.Level = currentLevel;
			GameMenu.Instance.Loading<IntroWaitScreen> (currentLevel.SceneName);
		}

		private void Back ()
		{
			Menu.ChangeScreen<MainScreen> (true);
		}
	}
}
