/*
 * Aims a camera position at a randomly chosen dead pedestrian near the player car, or near the rig
 * when there is no car. If none is found, or the view of the chosen one is blocked, it hands over
 * to the next position in its own group. Its UpdateTarget also keeps the look point within
 * MaxDistanceFromTarget of the position target.
 */
#pragma warning disable 649

using System;
using System.Collections.Generic;
using UnityEngine;
using Crossing.Levels.Pedestrians;

namespace Crossing.Cameras
{

	public class PedestrianCameraPosition : CameraPosition
	{
		[Header("Pedestrian Camera")]
		public bool UseAsPositionTarget;
		public float MaxRadius;
		public LayerMask PedestrianMask;

		public float MaxDistanceFromTarget = float.MaxValue;

		public override void OnActivate()
		{
			base.OnActivate();

			var center = CrossingCamera.Instance.transform;
			if (Levels.Traffic.PlayerCar.Instance)
			{
				center = Levels.Traffic.PlayerCar.Instance.transform;
			}

			var colliders = Physics.OverlapSphere(center.position, MaxRadius, PedestrianMask);
			var pedestrians = new List<Pedestrian>();

			foreach (var collider in colliders)
			{
				var pedestrian = collider.GetComponentInParent<Pedestrian>();
				// Only dead pedestrians qualify. Each collider adds its parent Pedestrian, so a
				// body with several colliders gets several entries in the random pick.
				if (pedestrian && pedestrian.Dead)
				{
					pedestrians.Add(pedestrian);
				}
			}

			if (pedestrians.Count <= 0)
			{
				CrossingCamera.Instance.ChangePosition(Group);
				return;
			}

			var dead = pedestrians[UnityEngine.Random.Range(0, pedestrians.Count)];
			DesiredFocus = dead.Head;
			if (UseAsPositionTarget)
			{
				DesiredTarget = dead.Head;
				DesiredTargetRegistry = dead.Registry;
			}
			if (dead.Rigidbodies.Length > 0)
			{
				DesiredFocusRigidbody = dead.Rigidbodies[0];
			}
			// Computes the pose first because IsOccluded casts toward the stored DesiredPosition.
			UpdateDesired();

			RaycastHit hit;
			if (IsOccluded(out hit))
			{
				CrossingCamera.Instance.ChangePosition(Group);
				return;
			}
		}

		public override void UpdateTarget()
		{
			base.UpdateTarget();

			var offset = Focus.position - Target.position;
			var distance = offset.magnitude;

			var direction = (Focus.position - Target.position).normalized;
			// Pulls the look point toward the target. With the focus 8 units away and a limit of
			// 5, it sits 5 units from the target on the same line.
			lastFocusPosition = Target.position + direction * Mathf.Min(distance, MaxDistanceFromTarget);
		}

	}

}
