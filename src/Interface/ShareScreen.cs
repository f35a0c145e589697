/*
 * Turns the level's score events into a stack of tilted photo cards that the player can cycle
 * through, then leaves either to replay the same scene or to the main screen. On entering, it
 * copies the LevelScore events and hides the cycle buttons. It then creates one photo for each
 * event that has a RawAnimation and starts that ScorePhoto's Initialize coroutine, so the buttons
 * come back only if at least one photo was made. Every frame it makes child Selectables
 * non-interactable while any photo reports Saving or Loading. It ignores input during a transition
 * or while saving. On exit it destroys the photos and clears the PhotoAlbum.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using FullInspector;
using SA.Analytics.Google;
using Crossing.Levels;
using Crossing.Levels.Traffic;
using Crossing.Levels.Pedestrians;
using Crossing.Utility;

namespace Crossing.Interface
{
	public class ShareScreen : cydarel.Interface.MenuScreen
	{
		[InspectorCategory("Hierarchy")]
		public Button MenuButton;
		[InspectorCategory("Hierarchy")]
		public Button RetryButton;
		[InspectorCategory("Hierarchy")]
		public Transform PhotoParent;
		[InspectorCategory("Hierarchy")]
		public GameObject PhotoPrefab;
		[InspectorCategory("Hierarchy")]
		public GameObject ReplayPhotoPrefab;
		[InspectorCategory("Hierarchy")]
		public Button PhotoLeftButton;
		[InspectorCategory("Hierarchy")]
		public Button PhotoRightButton;

		/// <summary>
		/// Time.time of the last accepted Left or Right, used to ignore cycle requests that come
		/// less than 0.2 seconds apart.
		/// </summary>
		private float lastChange;
		private bool saving;
		private bool loading;
		private List<ScoreEvent> scoreEvents = new List<ScoreEvent>();
		/// <summary>
		/// ScorePhoto components of the photos built in InitializePhotos; polled each frame for
		/// Saving and Loading, and destroyed in StateExit.
		/// </summary>
		private List<ScorePhoto> scorePhotos = new List<ScorePhoto>();

		
		/// <summary>
		/// Listeners are added once here; a button left unset in the inspector is skipped.
		/// </summary>
		public override void Initialize(cydarel.Interface.Menu menu)
		{
			base.Initialize(menu);

			if (MenuButton)
			{
				MenuButton.onClick.AddListener(() =>
				{
					Back();
				});
			}
			if (RetryButton)
			{
				RetryButton.onClick.AddListener(() =>
				{
					Next();
				});
			}

			if (PhotoLeftButton)
			{
				PhotoLeftButton.onClick.AddListener(() =>
				{
					Left();
				});
			}
			if (PhotoRightButton)
			{
				PhotoRightButton.onClick.AddListener(() =>
				{
					Right();
				});
			}
		}

		public override void StateEnter()
		{
			base.StateEnter();

			Manager.Client.SendScreenHit("share");

			scoreEvents.Clear();
			scoreEvents.AddRange(LevelScore.Instance.Events);

			if (ReplayPhotoPrefab)
			{
			}

			if (PhotoLeftButton)
			{
				PhotoLeftButton.gameObject.SetActive(false);
			}
			if (PhotoRightButton)
			{
				PhotoRightButton.gameObject.SetActive(false);
			}

			if (PhotoPrefab)
			{
				InitializePhotos();
			}

			// The album is cleared again in StateExit, so it starts and ends each visit empty.
			PhotoAlbum.Instance.Clear();
		}

		public override void StateUpdate()
		{
			base.StateUpdate();

			saving = scorePhotos.Exists(sp => sp.Saving);
			loading = scorePhotos.Exists(sp => sp.Loading);

			// Without includeInactive, GetComponentsInChildren skips inactive objects, so the
			// hidden cycle buttons are left alone until they are shown.
			Selectable[] selectableChildren = GetComponentsInChildren<Selectable>();
			foreach (Selectable selectableChild in selectableChildren)
			{
				selectableChild.interactable = !saving && !loading;
			}

			// Only one action runs per frame, checked in this order: Forward replays, Back goes to
			// the main screen, and Left and Right cycle the photos.
			if ((!InTransition) && (!saving))
			{
				if (InputWrapper.Instance.Forward)
				{
					Next();
				}
				else if (InputWrapper.Instance.Back)
				{
					Back();
				}
				else if (InputWrapper.Instance.Left)
				{
					Left();
				}
				else if (InputWrapper.Instance.Right)
				{
					Right();
				}
			}
		}

		public override void StateExit()
		{
			base.StateExit();
			if (Application.isEditor)
			{
				PhotoAlbum.Instance.DumpScreenshots();
			}

			// FindAll(sp => sp) uses Unity's object truth test to drop entries whose component is
			// already destroyed or null, so Destroy is only called on live photos.
			scorePhotos = scorePhotos.FindAll(sp => sp);
			foreach (ScorePhoto scorePhoto in scorePhotos)
			{
				Destroy(scorePhoto.gameObject);
			}

			PhotoAlbum.Instance.Clear();
		}

		private void InitializePhotos()
		{
			scorePhotos.Clear();
			foreach (ScoreEvent scoreEvent in LevelScore.Instance.Events)
			{
				// Events with no RawAnimation get no photo.
				if (string.IsNullOrEmpty(scoreEvent.RawAnimation))
				{
					continue;
				}

				GameObject newPhoto = Instantiate(PhotoPrefab);
				newPhoto.transform.SetParent(PhotoParent, false);
				// Each new photo is placed first among its siblings, so it is drawn beneath the
				// earlier ones; with events A then B, A stays on top.
				newPhoto.transform.SetAsFirstSibling();
				// Random tilt between -10 and 10 degrees around the axis facing the viewer.
				newPhoto.transform.localRotation = Quaternion.AngleAxis(Random.Range(-10f, 10f), Vector3.forward);

				if (PhotoLeftButton)
				{
					PhotoLeftButton.gameObject.SetActive(true);
				}
				if (PhotoRightButton)
				{
					PhotoRightButton.gameObject.SetActive(true);
				}

				ScorePhoto newScorePhoto = newPhoto.GetComponent<ScorePhoto>();
				scorePhotos.Add(newScorePhoto);
				StartCoroutine(newScorePhoto.Initialize(scoreEvent));
			}
		}

		private void Next()
		{
			// Replays by loading the scene of the level that is currently loaded, through
			// IntroWaitScreen.
			GameMenu.Instance.Loading<IntroWaitScreen>(LevelParent.Instance.LoadedLevel.Info.Instance.SceneName);
		}
		private void Back()
		{
			GameMenu.Instance.Loading<MainScreen>(string.Empty);
			Interface.Social.SocialMenu.Instance.Show();
		}
		private void Left()
		{
			// A press at t=5.0 blocks any Left or Right until t=5.2; a blocked press does not
			// restart the timer.
			if (Time.time - lastChange < 0.2f)
			{
				return;
			}
			lastChange = Time.time;

			// The last child is drawn on top, so moving it to the front uncovers the next photo.
			// For order A,B,C, Left gives C,A,B and B is now on top; with fewer than two photos
			// nothing moves.
			if (PhotoParent.childCount > 1)
			{
				Transform lastChild = PhotoParent.GetChild(PhotoParent.childCount - 1);
				lastChild.SetAsFirstSibling();
			}
		}
		private void Right()
		{
			if (Time.time - lastChange < 0.2f)
			{
				return;
			}
			lastChange = Time.time;

			// The reverse of Left: A,B,C becomes B,C,A, which brings the bottom photo A to the
			// top.
			if (PhotoParent.childCount > 1)
			{
				Transform firstChild = PhotoParent.GetChild(0);
				firstChild.SetAsLastSibling();
			}
		}
	}
}
