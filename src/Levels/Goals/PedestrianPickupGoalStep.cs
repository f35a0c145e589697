/*
 * A parking step that puts the payload's pedestrian into the player's car and records it in
 * Goal.PedestriansToKickOut.
 */
using Crossing.Levels.Generators;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Traffic;
using UnityEngine;

namespace Crossing.Levels.Goals
{
	public class PedestrianPickupGoalStep : ParkGoalStep
	{
		Pedestrian pedestrian;

		protected override void MovePayload(InfiniteLevelModule module)
		{
			base.MovePayload(module);
			// The override runs inside base Start, so the pedestrian is found before Check first
			// runs.
			pedestrian = Payload.GetComponentInChildren<Pedestrian>();
		}

		public override void Check()
		{
			base.Check();

			if (Failed)
			{
				return;
			}

			// Base Check has already completed the step under this same condition. This block
			// still runs because it tests only Failed, and its Complete call then returns at the
			// guard.
			if (PlayerParkDuration > ParkDuration)
			{
				if (player)
				{
					pedestrian.EnterCar(player);
					Goal.PedestriansToKickOut.Add(pedestrian);
					Complete();
				}
			}
		}
	}
}
