using System.Collections.Generic;
using Crossing.Interface.Social;
using Crossing.Levels;
using Crossing.Services;
using cydarel.Interface;
using FullInspector;
using SA.Analytics.Google;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Interface
{
	/// <summary>
	/// Shown after the game over screen: submits the run's score to the level's leaderboard, adds
	/// the run's coins to the player's wallet, then shows the top entries and the entries around
	/// the player once the leaderboards have been refreshed.
	/// </summary>
	public class LeaderboardScreen : MenuScreen
	{
		[InspectorCategory("Hierarchy")]
		public Button ShareButton;
		[InspectorCategory("Hierarchy")]
		public Button RetryButton;
		[InspectorCategory("Hierarchy")]
		public Button MenuButton;
		[InspectorCategory("Hierarchy")]
		public Text TitleText;
		[InspectorCategory("Hierarchy")]
		public Text ScoreText;
		[InspectorCategory("Hierarchy")]
		public Text CoinsText;
		[InspectorCategory("Hierarchy")]
		public Text PositionText;
		[InspectorCategory("Hierarchy")]
		public Text TopText;
		[InspectorCategory("Hierarchy")]
		public Text AroundText;

		[InspectorCategory("Setup")]
		public string ScoreFormat = "{0}";
		[InspectorCategory("Setup")]
		public string CoinsFormat = "+{0}";
		/// <summary>
		/// Formatted with the player's rank.
		/// </summary>
		[InspectorCategory("Setup")]
		public string PositionFormat = "#{0}";
		/// <summary>
		/// Formatted with rank, name and score; the player's own line uses PlayerEntryFormat.
		/// </summary>
		[InspectorCategory("Setup")]
		public string EntryFormat = "{0}. {1} {2}";
		[InspectorCategory("Setup")]
		public string PlayerEntryFormat = "> {0}. {1} {2}";
		[InspectorCategory("Setup")]
		public string LoadingText = "Loading...";
		[InspectorCategory("Setup")]
		public string UnavailableText = "Leaderboard unavailable";

		private LeaderboardName leaderboard;
		private bool lastForward;
		private bool forward;

		public override void Initialize (Menu menu)
		{
			base.Initialize (menu);

			if (ShareButton) {
				ShareButton.onClick.AddListener (() => {
					Share ();
				});
			}
			if (RetryButton) {
				RetryButton.onClick.AddListener (() => {
					Retry ();
				});
			}
			if (MenuButton) {
				MenuButton.onClick.AddListener (() => {
					Back ();
				});
			}
		}

		public override void StateEnter ()
		{
			base.StateEnter ();

			Manager.Client.SendScreenHit ("leaderboard");

			// Seeded with the current input, so the press that left the game over screen does not
			// also leave this one.
			lastForward = forward = InputWrapper.Instance.Forward;

			// A chain still open when the run ended counts towards the submitted score.
			if (LevelScore.Instance.TempScore > 0) {
				LevelScore.Instance.CloseTemp ();
			}
			int score = LevelScore.Instance.Score;
			int coins = LevelScore.Instance.Coins;

			LevelInfo level = LevelParent.Instance.LoadedLevel.Info.Instance;
			leaderboard = level.ScoreLeaderboard;

			if (TitleText) {
				LeaderboardDefinition definition;
				TitleText.text = ServiceManager.Instance.LeaderboardDefinitions.TryGetValue (leaderboard, out definition) ? definition.Title : level.LevelName;
			}
			if (ScoreText) {
				ScoreText.text = string.Format (ScoreFormat, score);
			}
			if (CoinsText) {
				CoinsText.text = string.Format (CoinsFormat, coins);
			}

			ILeaderboardService leaderboardService = ServiceManager.Instance.LeaderboardService;
			if (leaderboardService != null && leaderboardService.IsActive ()) {
				SetTexts (LoadingText);
				// A failed submission still refreshes, so the leaderboards shown are the latest the
				// service has.
				leaderboardService.SubmitScore (leaderboard, score).Finally (() => {
					leaderboardService.RefreshLeaderboards ().Finally (() => {
						ShowEntries (leaderboardService);
					});
				});
			} else {
				SetTexts (UnavailableText);
			}

			// The coins of the run go into the wallet once; the store is refreshed after so the
			// balance shown elsewhere includes them.
			IStoreService storeService = ServiceManager.Instance.StoreService;
			if (coins > 0 && storeService != null && storeService.IsActive ()) {
				storeService.AddCoins (coins).Finally (() => {
					storeService.RefreshStores ();
				});
			}
		}

		public override void StateUpdate ()
		{
			base.StateUpdate ();

			lastForward = forward;
			forward = InputWrapper.Instance.Forward;

			if (!InTransition) {
				if (!lastForward && forward) {
					Share ();
				} else if (InputWrapper.Instance.Back) {
					Back ();
				}
			}
		}

		private void SetTexts (string text)
		{
			if (PositionText) {
				PositionText.text = string.Empty;
			}
			if (TopText) {
				TopText.text = text;
			}
			if (AroundText) {
				AroundText.text = text;
			}
		}

		private void ShowEntries (ILeaderboardService leaderboardService)
		{
			// The screen may have been destroyed while the service answered.
			if (this == null) {
				return;
			}

			if (PositionText) {
				LeaderboardEntry player = leaderboardService.GetPlayerPosition (leaderboard);
				PositionText.text = player != null ? string.Format (PositionFormat, player.Position + 1) : string.Empty;
			}
			if (TopText) {
				TopText.text = FormatEntries (leaderboardService.GetTopLeaderboard (leaderboard));
			}
			if (AroundText) {
				AroundText.text = FormatEntries (leaderboardService.GetLeaderboardAroundPlayer (leaderboard));
			}
		}

		/// <summary>
		/// One line per entry; positions count from 0, so they are shown plus one.
		/// </summary>
		private string FormatEntries (List<LeaderboardEntry> entries)
		{
			List<string> lines = entries.ConvertAll (e => string.Format (e.IsLocalPlayer ? PlayerEntryFormat : EntryFormat, e.Position + 1, e.Name, e.Score));
			return string.Join ("\n", lines.ToArray ());
		}

		private void Share ()
		{
			Menu.ChangeScreen<ShareScreen> (true);
		}

		private void Retry ()
		{
			// Retry reloads the scene of the level that was just played.
			GameMenu.Instance.Loading<IntroWaitScreen> (LevelParent.Instance.LoadedLevel.Info.Instance.SceneName);
		}

		private void Back ()
		{
			GameMenu.Instance.Loading<MainScreen> (string.Empty);
			SocialMenu.Instance.Show ();
		}
	}
}
