/*
 * Traffic car that keeps the inherited control but always holds full gas.
 */
using UnityEngine;

namespace Crossing.Levels.Traffic
{
	public class RushCar : TrafficCar
	{
		protected override void Control()
		{
		    base.Control();

		    GasInput = 1f;
		}
	}
}
