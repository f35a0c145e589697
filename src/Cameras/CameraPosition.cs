/*
 * Describes one camera placement and works out where the rig should be, where it should look and
 * which field of view it should use. Each instance registers itself with CrossingCamera.Instance
 * on Start and unregisters when destroyed. The active instance is asked each frame through
 * UpdateDesired, which runs GetDesired. GetDesired first calls UpdateTarget to resolve the focus
 * (what to look at) and the target (what to follow), falling back to the player car, and caches
 * their pose in the last* fields. The position, the look point and the occlusion check all work
 * from those cached values, and the results land in DesiredPosition, DesiredRotation and
 * DesiredFov for the rig to read.
 */
#pragma warning disable 649

using System;
using System.Collections.Generic;
using UnityEngine;
using Crossing.Levels;
using Crossing.Levels.Traffic;
using Crossing.Levels.Pedestrians;

namespace Crossing.Cameras
{

	public class CameraPosition : MonoBehaviour
	{
		[Header("Setup")]
		public string Name;
		public CameraPositionGroup Group;
		public Vector3 AbsoluteOffset;
		public Vector3 RelativeOffset;
		public Vector3 RelativeLookAtOffset;
		/// <summary>
		/// Scales the focus speed into a look-ahead distance, which VelocityMaxLookAtOffset caps;
		/// see GetDesired.
		/// </summary>
		public float VelocityLookAtOffsetStrength;
		public float VelocityMaxLookAtOffset;
		public float DefaultFov = 60.0f;
		public float MinFov = 60.0f;
		public float MaxFov = 70.0f;
		/// <summary>
		/// Fraction of the remaining gap left after one second of smoothing, as used by
		/// CrossingCamera.LateUpdate: 0 snaps at once and 1 never moves.
		/// </summary>
		public float LookInterpolation;
		public float MoveInterpolation;
		public bool FixedPosition;
		public bool FixedRotation;
		public bool UseWorldUp = true;
		public bool Default;
		public bool FixOcclusionPosition = true;
		/// <summary>
		/// Sort key for the shared Positions list, so it sets the order in which ChangePosition()
		/// cycles.
		/// </summary>
		public int Index;
		/// <summary>
		/// Layers whose colliders count as blocking the line from focus to camera in IsOccluded.
		/// </summary>
		public LayerMask OcculdingLayers;

		// Runtime variables

		[Header("Debug")]
		protected Vector3 lastFocusPosition;
		protected Vector3 lastFocusForward;
		protected Vector3 lastFocusRight;
		protected Vector3 lastFocusUp;
		protected Vector3 lastTargetPosition;
		protected Vector3 lastTargetForward;
		protected Vector3 lastTargetRight;
		protected Vector3 lastTargetUp;
		protected Vector3 lastFocusTargetVelocity;
		/// <summary>
		/// Written by UpdateDesired and read by CrossingCamera; the occlusion ray in IsOccluded
		/// also aims at this stored value.
		/// </summary>
		public Vector3 DesiredPosition;
		public Quaternion DesiredRotation;
		public float DesiredFov;

		// Calculated variables

		[Header("Targets")]
		public Transform DesiredFocus;
		/// <summary>
		/// Optional overrides set by subclasses; when a field is empty, UpdateTarget falls back to
		/// the player car.
		/// </summary>
		public Rigidbody DesiredFocusRigidbody;
		public Transform DesiredTarget;
		public LevelZoneRegisty DesiredTargetRegistry;
		/// <summary>
		/// Resolved on each UpdateTarget call, either from the Desired* fields or from the player
		/// car.
		/// </summary>
		public Transform Focus;
		public Rigidbody FocusRigidbody;
		public Transform Target;
		public LevelZoneRegisty TargetRegistry;
 
		public enum CameraPositionGroup
		{
			Default,
			CarIngame,
			CarDead,
			CarPaused,
			CarGoal,
			CarSlomo,
			Sequence,
		}

		void Awake()
		{
			// Removes any Camera on this object, leaving only its transform to define a placement.
			var camera = GetComponent<Camera>();
			if (camera)
			{
				Destroy(camera);
			}
		}

		protected virtual void Start()
		{
			if (Default)
			{
				// Registration needs CrossingCamera.Instance, which that class assigns in its
				// Awake.
				CrossingCamera.Instance.Position = this;
			}

			CrossingCamera.Instance.Positions.Add(this);
			// Re-sorting after every add keeps the list ordered by Index, whatever order the
			// positions start in.
			CrossingCamera.Instance.Positions.Sort(delegate (CameraPosition a, CameraPosition b) {
				return a.Index.CompareTo(b.Index);
			});
		}

		public virtual void OnActivate()
		{
		}

		public virtual void UpdateTarget()
		{
			Focus = DesiredFocus;
			FocusRigidbody = DesiredFocusRigidbody;

			// An unset or destroyed override falls back to the player car, both for the look
			// subject and for its velocity source.
			if (!Focus && PlayerCar.Instance)
			{
				Focus = PlayerCar.Instance.transform;
				FocusRigidbody = PlayerCar.Instance.Rigidbody;
			}

			// If there is neither an override nor a car, the cached pose keeps its previous
			// values.
			if (Focus)
			{
				lastFocusPosition = Focus.position;
				lastFocusRight = Focus.right;
				lastFocusUp = Focus.up;
				lastFocusForward = Focus.forward;
			}

			if (FocusRigidbody)
			{
				lastFocusTargetVelocity = FocusRigidbody.velocity;
			}

			Target = DesiredTarget;
			TargetRegistry = DesiredTargetRegistry;

			if (!Target && PlayerCar.Instance)
			{
				Target = PlayerCar.Instance.transform;
				TargetRegistry = PlayerCar.Instance.Registry;
			}

			if (Target)
			{
				lastTargetPosition = Target.position;
				lastTargetRight = Target.right;
				lastTargetUp = Target.up;
				lastTargetForward = Target.forward;
			}
		}

		public virtual bool IsOccluded(out RaycastHit hit)
		{
			// Refreshes the cached focus pose first, so this also works when called outside
			// GetDesired.
			UpdateTarget();

			// Casts from the focus toward the stored DesiredPosition and stops at the camera's
			// distance, so only colliders between the two count.
			var direction = (DesiredPosition - lastFocusPosition).normalized;
			var distance = Vector3.Distance(DesiredPosition, lastFocusPosition);
			return Physics.Raycast(new Ray(lastFocusPosition, direction), out hit, distance, OcculdingLayers);
		}

		public virtual void GetDesired(out Vector3 desiredPosition, out Quaternion desiredRotation, out float desiredFov)
		{
			// Output starts from the stored values; position and rotation keep them when neither
			// the fixed branch nor the camera-zone branch applies.
			desiredPosition = DesiredPosition;
			desiredRotation = DesiredRotation;
			desiredFov = DesiredFov;

			UpdateTarget();

			desiredFov = DefaultFov;
			if (PlayerCar.Instance && !PlayerCar.Instance.Exploding && !PlayerCar.Instance.Exploded)
			{
				// FOV widens only over the top 20% of the car's speed range. With maxspeed 100 and
				// speed 90, t = (90 - 80) / 20 = 0.5, which gives the midpoint of MinFov and
				// MaxFov; any speed of 80 or below gives MinFov.
				var maxSpeed = PlayerCar.Instance.CarController.maxspeed;
				var t = (PlayerCar.Instance.CarController.speed - (maxSpeed * 0.8f)) / (maxSpeed * 0.2f);
				t = Mathf.Clamp01(t);
				desiredFov = Mathf.Lerp(MinFov, MaxFov, t);
			}

			if (FixedPosition)
			{
				desiredPosition = transform.position;
			}
			else if (Target && TargetRegistry && TargetRegistry.InZone(LevelZone.ZoneType.Camera))
			{
				// Following happens only while the target's registry reports it inside a camera
				// zone; RelativeOffset is applied along the target's own right, up and forward
				// axes.
				desiredPosition = lastTargetPosition + AbsoluteOffset;
				desiredPosition += lastTargetRight * RelativeOffset.x;
				desiredPosition += lastTargetUp * RelativeOffset.y;
				desiredPosition += lastTargetForward * RelativeOffset.z;
			}

			if (FixedRotation)
			{
				desiredRotation = transform.rotation;
			}
			else if (Target && TargetRegistry && TargetRegistry.InZone(LevelZone.ZoneType.Camera))
			{
				RaycastHit hit;
				// Occlusion handling sits inside the rotation branch, so FixedRotation placements
				// skip it. When the view is blocked, the camera is pulled in along the
				// focus-to-camera line to one unit short of the hit point.
				if (FixOcclusionPosition && IsOccluded(out hit))
				{
					desiredPosition = lastFocusPosition + (DesiredPosition - lastFocusPosition).normalized * (hit.distance - 1.0f);
				}

				// The look point leads the focus along its velocity. With speed 20, strength 0.5
				// and max 5, the lead is min(10, 5) = 5 units.
				var focusPosition = lastFocusPosition + lastFocusTargetVelocity.normalized * Mathf.Min(lastFocusTargetVelocity.magnitude * VelocityLookAtOffsetStrength, VelocityMaxLookAtOffset);
				if (TargetRegistry && TargetRegistry.InZone(LevelZone.ZoneType.Camera))
				{
					// RelativeLookAtOffset is measured along the focus's local axes.
					focusPosition += lastFocusRight * RelativeLookAtOffset.x;
					focusPosition += lastFocusUp * RelativeLookAtOffset.y;
					focusPosition += lastFocusForward * RelativeLookAtOffset.z;
				}

				var desiredForward = focusPosition - desiredPosition;
				// LookRotation needs a non-zero direction, so if the camera and the look point
				// coincide, this object's own forward is used.
				if (Mathf.Approximately(desiredForward.sqrMagnitude, 0.0f))
				{
					desiredForward = transform.forward;
				}
				// With UseWorldUp off, the camera rolls with the target.
				var up = UseWorldUp ? Vector3.up : lastTargetUp;
				desiredRotation = Quaternion.LookRotation(desiredForward, up);
			}
		}

		public virtual void UpdateDesired()
		{
			GetDesired(out DesiredPosition, out DesiredRotation, out DesiredFov);
		}

		void OnDestroy()
		{
			if (CrossingCamera.Instance.Position == this)
			{
				CrossingCamera.Instance.Position = null;
			}
			CrossingCamera.Instance.Positions.Remove(this);
		}

	}

}
