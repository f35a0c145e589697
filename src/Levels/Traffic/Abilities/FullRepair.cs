/*
 * Ability that calls the car's Repair with no amount and, if any lines are set, has the car say a
 * random one.
 */
using UnityEngine;

namespace Crossing.Levels.Traffic.Abilities
{
	public class FullRepair : Ability
	{
		[Header("Full Repair")]
		public string[] Lines;
		public float Charges;

		protected override void Start()
		{
			base.Start();
		}

		public override void Power()
		{
			Car.Repair();

			if (Lines.Length > 0)
			{
				var line = Lines[Random.Range(0, Lines.Length)];
				Car.Speak(line, false);
			}
		}
	}
}
