/*
 * Adds nothing to the base pickup; its effect comes from the inherited Repair, Coins and Score
 * fields.
 */
using Crossing.Levels.Traffic;

namespace Crossing.Levels.Powerups
{
	public class Repair : Powerup
	{
		public override void Pickup(PlayerCar car)
		{
			base.Pickup(car);
		}
	}
}
