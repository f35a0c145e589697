/*
 * Ability that blasts everything within ForceRadius of this object. Pedestrians among the hits are
 * killed, other rigidbodies get an explosion force scaled by their own mass, and then an optional
 * effect spawns and the car may say a random line.
 */
using FullInspector;
using UnityEngine;

using Crossing.Effects;
using Crossing.Levels.Pedestrians;

namespace Crossing.Levels.Traffic.Abilities
{
	public class Shockwave : Ability
	{
		[InspectorCategory("Setup")]
		public float ForceMultiplier;
		[InspectorCategory("Setup")]
		public float ForceRadius;
		[InspectorCategory("Setup")]
		public LayerMask ForceLayers;
		[InspectorCategory("Setup")]
		public string[] Lines;
		[InspectorCategory("Setup")]
		public GameObject EffectPrefab;
		[InspectorCategory("Setup")]
		public Vector3 EffectOffset;

		protected override void Start()
		{
			base.Start();
		}

		public override void Power()
		{
			var objects = Physics.OverlapSphere(transform.position, ForceRadius);
			foreach (var collider in objects)
			{
				var pedestrian = collider.GetComponentInParent<Pedestrian>();
				if (pedestrian)
				{
					pedestrian.Die(0, string.Empty);
				}

				var body = collider.GetComponentInParent<Rigidbody>();
				// Excludes the player's own car. A body with several colliders in range is pushed
				// once per collider.
				if (body && body != Car.Rigidbody)
				{
					// Scaling by mass keeps the push similar across bodies; for example, a
					// multiplier of 10 gives a mass-2 body a force of 20 and a mass-500 body a
					// force of 5000. The upward modifier is 1.
					body.AddExplosionForce(body.mass * ForceMultiplier, transform.position, ForceRadius, 1f);
				}
			}

			if (EffectPrefab)
			{
				var effectPosition = transform.position + EffectOffset;
				var effect = EffectsFactory.Spawn(EffectPrefab, effectPosition, Quaternion.LookRotation(transform.forward, Vector3.up), 5f);
				effect.transform.SetParent(transform, true);
			}

			if (Lines.Length > 0)
			{
				var line = Lines[Random.Range(0, Lines.Length)];
				Car.Speak(line, false);
			}
		}
	}
}
