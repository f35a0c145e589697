/*
 * Ability that boosts the car forward. Power spawns an optional effect parented to this object,
 * gives an instant velocity kick if the car is grounded, and starts a timer. Update then adds
 * forward acceleration on each grounded frame until Duration seconds have passed.
 */
using FullInspector;
using UnityEngine;
using Crossing.Effects;

namespace Crossing.Levels.Traffic.Abilities
{
	public class Nitro : Ability
	{
		[Header("Nitro")]
		public GameObject EffectPrefab;
		public Vector3 EffectOffset;

		public bool Activated;
		public float Force;
		public float Impulse;
		public float Duration;
		private float timeLeft;

		public override void Power()
		{
			if (EffectPrefab)
			{
				var position = transform.TransformPoint(EffectOffset);
				var effect = EffectsFactory.Spawn(EffectPrefab, position, transform.rotation, 5f);
				effect.transform.SetParent(transform);
			}

			Activated = true;
			timeLeft = Duration;

			if (!Car.InAir)
			{
				Car.Rigidbody.AddRelativeForce(Vector3.forward * Impulse, ForceMode.VelocityChange);
			}
		}

		public override void Update()
		{
			base.Update();

			if (Activated)
			{
				if (!Car.InAir)
				{
					Car.Rigidbody.AddRelativeForce(Vector3.forward * Force, ForceMode.Acceleration);
				}

				// The timer keeps running while the car is airborne, so a jump uses up boost time
				// without pushing the car.
				timeLeft -= Time.deltaTime;

				if (timeLeft <= 0f)
				{
					Activated = false;
				}
			}
		}
	}
}
