/*
 * Ability that launches the car with an impulse and may have it say a random line. After
 * DownforceDelay it applies a downward impulse, but only if the car is still in the air. The
 * delayed part runs in a coroutine, so Power returns at once.
 */
using System.Collections;

using UnityEngine;

namespace Crossing.Levels.Traffic.Abilities
{
	public class Bouncy : Ability
	{
		[Header("Bouncy")]
		public Vector3 Force;
		public string[] Lines;
		public float DownforceDelay;
		public Vector3 Downforce;

		protected override void Start()
		{
			base.Start();
		}

		public override void Power()
		{
			StartCoroutine(DoPower());
		}

		private IEnumerator DoPower()
		{
			Car.Rigidbody.AddForce(Force, ForceMode.Impulse);

			if (Lines.Length > 0)
			{
				var line = Lines[Random.Range(0, Lines.Length)];
				Car.Speak(line, false);
			}

			yield return new WaitForSeconds(DownforceDelay);

			if (Car.InAir)
			{
				Car.Rigidbody.AddForce(Downforce, ForceMode.Impulse);
			}
		}
	}
}
