/*
 * Ability with no effect on activation. Every frame while a car is bound, it repairs a flat
 * RepairOverTime per second plus RepairPercentOverTime times the car's Damage per second.
 */
using UnityEngine;

namespace Crossing.Levels.Traffic.Abilities
{
	public class PassiveRepair : Ability
	{
		[Header("Passive Repair")]
		public float RepairOverTime;
		public float RepairPercentOverTime;

		protected override void Start()
		{
			base.Start();
		}

		public override void Update()
		{
			base.Update();

			if (Car)
			{
				Car.Repair(RepairOverTime * Time.deltaTime);
				Car.Repair(RepairPercentOverTime * Car.Damage * Time.deltaTime);
			}
		}

		public override void Power()
		{

		}
	}
}
