/*
 * Game over screen. On entry it sends a screen hit, moves the camera to the car-dead position,
 * adds a zero-point temporary score event with the reason, and asks PhotoAlbum to save a recording
 * with it. Each frame it shows the reason. The leaderboard, opened by button or forward input, is
 * reachable only when no transition or recording is running. The button also stops an Everyplay
 * recording after attaching the level name and score.
 */
using UnityEngine;
using cydarel.Interface;
using FullInspector;
using UnityEngine.UI;
using Crossing.Levels;
using Crossing.Utility;
using Crossing.Cameras;
using SA.Analytics.Google;
using System.Collections.Generic;

namespace Crossing.Interface
{
	public class GameOverScreen : MenuScreen
	{
		[InspectorCategory("Debug")]
		public string Reason;
		[InspectorCategory("Hierarchy")]
		public Text ReasonText;
		[InspectorCategory("Hierarchy")]
		public Button ScoreButton;

		private bool canTransition;
		private ScoreEvent scoreEvent;

		public override void Initialize (Menu menu)
		{
			base.Initialize (menu);
			if (ScoreButton) {
				ScoreButton.onClick.AddListener (() => {
					if (Everyplay.IsRecording ()) {
						Dictionary<string, object> metadata = new Dictionary<string,object> ();
						metadata.Add ("level", LevelParent.Instance.LoadedLevel.Info.Instance.LevelName);
						metadata.Add ("score", LevelScore.Instance.Score);
						Everyplay.SetMetadata (metadata);
						
						Everyplay.StopRecording ();
					}
					
					Menu.ChangeScreen<LeaderboardScreen> (true);
				});
			}
		}

		public override void StateEnter ()
		{
			base.StateEnter ();

			Manager.Client.SendScreenHit ("game over");

			CrossingCamera.Instance.ChangePosition (CameraPosition.CameraPositionGroup.CarDead, true);
			scoreEvent = new ScoreEvent (Vector3.zero, 0, Reason, 0, string.Empty);
			LevelScore.Instance.AddTemp (scoreEvent, true);

			PhotoAlbum.Instance.SaveRecording (scoreEvent, 5f);
		}

		public override void StateUpdate ()
		{
			base.StateUpdate ();

			if (ReasonText) {
				ReasonText.text = Reason;
			}

			// Blocks leaving while PhotoAlbum is still recording, so the saved clip can finish
			// first.
			canTransition = !InTransition && !PhotoAlbum.Instance.Recording;
			if (ScoreButton) {
				ScoreButton.interactable = canTransition;
			}
		
			if (canTransition && InputWrapper.Instance.Forward) {
				Menu.ChangeScreen<LeaderboardScreen> (true);
			}
		}

		public override void StateExit ()
		{
			base.StateExit ();

			if (scoreEvent != null) {
				// Copies the reason at exit, so a reason set after the screen was entered still
				// reaches the score event.
				scoreEvent.Text = Reason;
			}
		}
	}
}
