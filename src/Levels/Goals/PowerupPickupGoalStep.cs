/*
 * Completes when the payload's powerup is picked up. The pickup listener is added in MovePayload
 * during Start and removed on Fail and on destroy.
 */
using Crossing.Levels.Powerups;
using UnityEngine;

namespace Crossing.Levels.Goals
{
	public class PowerupPickupGoalStep : GoalStep
	{
		Powerup powerup;

		protected override void MovePayload(Generators.InfiniteLevelModule module)
		{
			base.MovePayload(module);

			powerup = Payload.GetComponentInChildren<Powerup>();
			powerup.OnPickup.AddListener(OnPowerupPickup);
		}

		void OnPowerupPickup(Powerup powerup)
		{
			// A pickup after the step has failed is ignored.
			if (Failed)
			{
				return;
			}
			Complete();
		}

		public override void Fail(string reason = "", bool triggerGameOver = false)
		{
			base.Fail(reason, triggerGameOver);

			powerup.OnPickup.RemoveListener(OnPowerupPickup);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			powerup.OnPickup.RemoveListener(OnPowerupPickup);
		}
	}
}
