/*
 * Refuels the car by Amount without calling the base Pickup, so there is no OnPickup, coins or
 * repair.
 */
using Crossing.Levels.Traffic;
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Powerups
{
	public class Fuel : Powerup
	{
		[Header("Fuel")]
		public float Amount;

		public override void Pickup(PlayerCar car)
		{
			car.Refuel(this.Amount);
		}
	}
}
