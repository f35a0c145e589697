/*
 * Food powerup: runs the base pickup rewards, then spawns the food pickup effect at EffectOffset
 * from this object.
 */
using Crossing.Effects;
using Crossing.Levels.Traffic;
using UnityEngine;

namespace Crossing.Levels.Powerups
{
	public class Food : Powerup
	{
		public override void Pickup(PlayerCar car)
		{
			base.Pickup(car);
			EffectsFactory.SpawnPickupFood(this.transform.position + this.EffectOffset, new Quaternion());
		}
	}
}
