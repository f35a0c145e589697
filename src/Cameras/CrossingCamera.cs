/*
 * Moves the scene's gameplay camera toward whichever CameraPosition is active. Positions register
 * themselves into Positions. The ChangePosition overloads choose the active one and keep a history
 * stack that Back pops. Each LateUpdate asks the active position for its desired pose and FOV and
 * eases toward them with frame-rate independent smoothing, while TeleportToGame snaps there
 * instead. Child rigidbodies are dragged to the camera on every physics step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.CinematicEffects;
using Crossing.Levels.Traffic;

namespace Crossing.Cameras
{

	public class CrossingCamera : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake; CameraPosition.Start relies on it already being assigned.
		/// </summary>
		public static CrossingCamera Instance;

		// Setup variables

		[Header("Setup")]
		public CameraPosition Position;
		public Camera UICamera;
		public float DefaultLookInterpolation;
		public float DefaultMoveInterpolation;
		public float DefaultFovInterpolation;
		public LayerMask GroundMask;

		// Runtime variables

		[HideInInspector]
		public Camera Camera;
		public List<CameraPosition> Positions = new List<CameraPosition>();
		public Vector3 DesiredPosition;
		public Quaternion DesiredRotation;
		public float DesiredFov;

		private List<Rigidbody> zoneRigidbodies = new List<Rigidbody>();
		/// <summary>
		/// Positions left through ChangePosition, most recent last; Back takes entries from the
		/// end.
		/// </summary>
		private List<CameraPosition> history = new List<CameraPosition>();

		AntiAliasing antialiasing;

		private void Awake()
		{
			Instance = this;

			Camera = GetComponent<Camera>();
			// Collects every Rigidbody on this object and its children for FixedUpdate.
			GetComponentsInChildren(zoneRigidbodies);

			antialiasing = GetComponent<AntiAliasing>();

			if (Application.isMobilePlatform || Application.platform == RuntimePlatform.WebGLPlayer)
			{
				Camera.hdr = false;
			}
		}

		void Start()
		{
			ReinitializeResolution();
			ReinitializeImageEffects();
		}

		public void ReinitializeResolution()
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				Screen.SetResolution(1280, 720, Screen.fullScreen);
			}
		}

		public void ReinitializeImageEffects()
		{
			if (antialiasing)
			{
				// Anti-aliasing runs only above the lowest quality level, index 0.
				antialiasing.enabled = QualitySettings.GetQualityLevel() > 0;
			}
		}

		void Update()
		{
			if (UICamera && Input.GetKeyDown(KeyCode.Q) && Application.isEditor)
			{
				UICamera.enabled = !UICamera.enabled;
			}

			if (Position)
			{
				// This eases the FOV with scaled time toward the active position's value, and
				// LateUpdate then eases it again toward DesiredFov with unscaled time.
				Camera.fieldOfView = Mathf.Lerp(Camera.fieldOfView, Position.DesiredFov, 2.0f * Time.deltaTime);
			}
		}

		void FixedUpdate()
		{
			foreach (var rigidbody in zoneRigidbodies)
			{
				// MovePosition moves the bodies through the physics system so they track the
				// camera's position.
				rigidbody.MovePosition(transform.position);
			}
		}

		void LateUpdate()
		{
			var moveInterpolation = Position ? Position.MoveInterpolation : DefaultMoveInterpolation;
			var lookInterpolation = Position ? Position.LookInterpolation : DefaultLookInterpolation;
			var fovInterpolation = DefaultFovInterpolation;

			UpdateGameDesired();

			// The blend 1 - interp^dt is frame-rate independent, with interp being the fraction of
			// the gap left after one second. With interp 0.01, a 0.5 s frame covers 90% of the
			// gap, and two such frames leave 0.1 x 0.1 = 1%, the same as one 1 s frame. Unscaled
			// time keeps the smoothing speed constant during slow motion.
			transform.position = Vector3.Lerp(transform.position, DesiredPosition, (1.0f - Mathf.Pow(moveInterpolation, Time.unscaledDeltaTime)));
			transform.rotation = Quaternion.Slerp(transform.rotation, DesiredRotation, (1.0f - Mathf.Pow(lookInterpolation, Time.unscaledDeltaTime)));
			Camera.fieldOfView = Mathf.Lerp(Camera.fieldOfView, DesiredFov, (1.0f - Mathf.Pow(fovInterpolation, Time.unscaledDeltaTime)));
		}

		void UpdateGameDesired()
		{
			if (Position)
			{
				Position.UpdateDesired();
				DesiredPosition = Position.DesiredPosition;
				DesiredRotation = Position.DesiredRotation;
				DesiredFov = Position.DesiredFov;
			}
		}

		IEnumerator TeleportToDesired()
		{
			// Waits until LateUpdate has run its blend, so the snap is the final pose of the
			// frame.
			yield return new WaitForEndOfFrame();
			transform.position = DesiredPosition;
			transform.rotation = DesiredRotation;
		}

		public void TeleportToGame()
		{
			UpdateGameDesired();
			StartCoroutine(TeleportToDesired());
		}

		public void ChangePosition()
		{
			// A current position missing from the list gives -1, so cycling restarts at the first
			// entry; the list must hold at least one position.
			var index = Positions.IndexOf(Position);
			index = (index + 1) % Positions.Count;
			ChangePosition(Positions[index]);

			if (Position.FixedPosition)
			{
				TeleportToGame();
			}
		}

		public void ChangePosition(string name)
		{
			var position = Positions.Find(p => p.Name.Equals(name, System.StringComparison.InvariantCultureIgnoreCase));
			if (!position)
			{
				return;
			}
			ChangePosition(position);
		}

		public void ChangePosition(CameraPosition.CameraPositionGroup group, bool random = false, int index = -1)
		{
			var positionsInGroup = Positions.FindAll(p => p.Group == group);
			if (positionsInGroup.Count <= 0)
			{
				return;
			}

			var newIndex = index;
			if (index < 0)
			{
				// IndexOf gives -1 when the active position is outside the group, so the next
				// index is 0; otherwise it wraps, so entry 2 of 3 moves to 0. An explicit
				// non-negative index is used as given, and random overrides both.
				var currentIndex = Mathf.Max(positionsInGroup.IndexOf(Position), -1);
				newIndex = (currentIndex + 1) % positionsInGroup.Count;
			}

			var newPosition = positionsInGroup[random ? Random.Range(0, positionsInGroup.Count) : newIndex];
			ChangePosition(newPosition);
		}

		public void ChangePosition(CameraPosition position, bool addToHistory = true)
		{
			Debug.Log("Change position " + position.Name);

			// Reselecting the current position adds nothing to the history, but OnActivate still
			// runs.
			if (Position && (Position != position))
			{
				if (addToHistory)
				{
					history.Add(Position);
				}
			}

			Position = position;
			Position.OnActivate();
		}

		public void Back()
		{
			if (history.Count > 0)
			{
				var position = history[history.Count - 1];
				history.RemoveAt(history.Count - 1);
				// Passing false keeps the return trip out of the history, so repeated Back calls
				// walk further back.
				ChangePosition(position, false);
			}
		}

	}

}
