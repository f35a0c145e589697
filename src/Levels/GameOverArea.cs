/*
 * Trigger volume that ends the game with its Reason when a collider under the player car enters
 * it, but only while GameScreen is showing.
 */
using UnityEngine;
using Crossing.Levels.Traffic;
using Crossing.Interface;

namespace Crossing.Levels
{
	public class GameOverArea : MonoBehaviour
	{
		public string Reason;

		private void OnTriggerEnter(Collider collider)
		{
			PlayerCar car = collider.GetComponentInParent<PlayerCar>();

			if (car && GameMenu.Instance.CurrentScreen is GameScreen)
			{
				GameMenu.Instance.GameOver(Reason);
			}
		}
	}
}
