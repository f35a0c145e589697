/*
 * One-time collectable powerup that records its identifier in LevelStats on pickup. It will not
 * spawn, and any live instance removes itself, once that identifier is among the found
 * collectables.
 */
using Crossing.Effects;
using Crossing.Levels.Traffic;
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Powerups
{
	public class Collectable : Powerup
	{
		[Header("Collectable")]
		public string CollectableIdentifier;

		public override void Pickup(PlayerCar car)
		{
			base.Pickup(car);
			EffectsFactory.SpawnPickupCoin(this.transform.position + this.EffectOffset, new Quaternion());
			LevelStats.Instance.AddCollectable(this.CollectableIdentifier);
		}

		public override bool CanSpawn()
		{
			return LevelStats.Instance && !LevelStats.Instance.CollectablesFound.Contains(this.CollectableIdentifier);
		}

		private void Update()
		{
			// Removes every live copy sharing this identifier once it is found.
			if (LevelStats.Instance && LevelStats.Instance.CollectablesFound.Contains(CollectableIdentifier)) 
			{
				Destroy(this.gameObject);
			}
		}
	}
}
