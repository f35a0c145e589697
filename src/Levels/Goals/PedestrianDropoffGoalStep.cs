/*
 * A parking step that fails with a game over while the player car has one passenger or fewer. On
 * completion it makes the last passenger leave the car toward Payload. The passenger goes to the
 * step's position when DropOffAtGoalPosition is set, and otherwise a null position is passed.
 */
using Crossing.Levels.Dialogs;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Traffic;
using System;
using UnityEngine;

namespace Crossing.Levels.Goals
{
	public class PedestrianDropoffGoalStep : ParkGoalStep
	{
		[Header("Pedestrian Dropoff")]
		public bool DropOffAtGoalPosition;

		public override void Check()
		{
			base.Check();

			if (Failed || !PlayerCar.Instance)
			{
				return;
			}

			// Runs after the parking checks, so a step that base Check has just completed can
			// still be failed here in the same frame.
			if (PlayerCar.Instance.Passangers.Count <= 1)
			{
				Fail("no passangers", true);
				return;
			}
		}

		public override void Fail(string reason = "", bool triggerGameOver = false)
		{
			base.Fail(reason, triggerGameOver);
		}

		public override void Complete()
		{
			base.Complete();

			Vector3? position = null;
			if (DropOffAtGoalPosition)
			{
				position = transform.position;
			}
			// The last entry of Passangers is the one that leaves.
			Pedestrian pedestrian = PlayerCar.Instance.Passangers[PlayerCar.Instance.Passangers.Count - 1];
			if (pedestrian)
			{
				pedestrian.LeaveCar(0f, position, Payload);
			}
		}
	}
}
