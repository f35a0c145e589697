/*
 * Completes once every payload pedestrian is dead while the player car is intact. If the car is
 * missing, exploded or exploding at that moment, the step fails instead. A kill within 10 units
 * may also trigger slow motion.
 */
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Traffic;
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Crossing.Levels.Goals
{
	public class PedestrianGoalStep : GoalStep
	{
		public float SlomoChance = 0.5f;
		public float SlomoSlowdown = 0.2f;
		public float MinSlomoTime = 2f;
		public float MaxSlomoTime = 4f;

		List<Pedestrian> pedestrians;

		protected override void Start()
		{
			base.Start();

			pedestrians = new List<Pedestrian>();
			pedestrians.AddRange(Payload.GetComponentsInChildren<Pedestrian>());
		}

		public override void Check()
		{
			base.Check();

			// TrueForAll returns true on an empty list, so a payload with no pedestrians finishes
			// on the first Check.
			bool complete = pedestrians.TrueForAll(p => p.Dead);

			if (complete)
			{
				if (PlayerCar.Instance && !PlayerCar.Instance.Exploded && !PlayerCar.Instance.Exploding)
				{
					float playerSqrDist = Vector3.SqrMagnitude(PlayerCar.Instance.transform.position - transform.position);

					// Squared distance compared with 10 squared, which means within 10 units.
					if (playerSqrDist < 10f * 10f)
					{
						if (Random.value < SlomoChance)
						{
							float time = Random.Range(MinSlomoTime, MaxSlomoTime);
							TimeManager.Instance.Set(SlomoSlowdown, time);
						}
					}

					Complete();
				}
				else
				{	
					Fail("pedestrians dead");
				}
			}
		}
	}
}
