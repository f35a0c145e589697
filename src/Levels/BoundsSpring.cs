/*
 * Pulls an object back toward the place it last held inside a Bounds zone. Each physics step it
 * asks its LevelZoneRegisty whether it is in bounds and records the position while it is. When it
 * leaves, it adds a SpringJoint anchored at that position, and it destroys the joint again when
 * the object comes back in.
 */
using FullInspector;
using UnityEngine;

namespace Crossing.Levels
{
	public class BoundsSpring : BaseBehavior
	{
		public float SpringForce;
		public float DamperForce;
		public float MaxDistance;
		public float MinDistance;

		private LevelZoneRegisty zones;
		private SpringJoint spring;
		private bool lastInBounds;
		private bool inBounds;
		private float lastInBoundsTime;
		private Vector3 lastInBoundsPosition;

		protected override void Awake()
		{
			base.Awake();

			zones = GetComponentInChildren<LevelZoneRegisty>();
			if (!zones)
			{
				// If no zone registry is found in the children, the component removes itself.
				Destroy(this);
			}
		}
		private void FixedUpdate()
		{
			lastInBounds = inBounds;
			inBounds = zones.InZone((LevelZone.ZoneType.Bounds));
			if (inBounds)
			{
				lastInBoundsPosition = transform.position;
			}

			// Only changes of state act. Going from in to out adds the joint once; staying out
			// adds nothing more.
			if (lastInBounds && (!inBounds))
			{
				OnBoundsLeave();
			}
			
			if ((!lastInBounds) && inBounds)
			{
				OnBoundsEnter();
			}
		}

		private void OnBoundsEnter()
		{
			if (spring)
			{
				Destroy(spring);
			}
		}
		private void OnBoundsLeave()
		{
			if (!spring)
			{
				spring = gameObject.AddComponent<SpringJoint>();
				// Set by hand, or the joint would anchor where the object is now, out of bounds.
				spring.autoConfigureConnectedAnchor = false;
				// With no connected body, the connected anchor is a world-space point.
				spring.connectedAnchor = lastInBoundsPosition;
				spring.spring = SpringForce;
				spring.damper = DamperForce;
				spring.maxDistance = MaxDistance;
				spring.minDistance = MinDistance;
			}
		}
	}
}
