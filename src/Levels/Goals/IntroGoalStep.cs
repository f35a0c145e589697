/*
 * A step completed by keeping the player car inside its trigger for ParkTime seconds. Entering the
 * trigger resets the timer and plays a dialog found under the payload. Leaving pauses the count
 * without clearing it.
 */
using Crossing.Levels.Dialogs;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Traffic;
using UnityEngine;

namespace Crossing.Levels.Goals
{
	public class IntroGoalStep : GoalStep
	{
		[Header("Intro Goal")]
		public float ParkTime;

		bool playerIsParking;
		float currentPlayerParkTime;
		Pedestrian pedestrian;
		ScriptedDialog dialog;

		protected override void Start()
		{
			base.Start();

			pedestrian = Payload.GetComponentInChildren<Pedestrian>();
			// OnTriggerEnter calls Speak on this, so the payload needs a ScriptedDialog.
			dialog = Payload.GetComponentInChildren<ScriptedDialog>();
		}

		public override void Check()
		{
			base.Check();

			if (playerIsParking)
			{
				currentPlayerParkTime += Time.deltaTime;
			}
			// This runs whether or not the player is inside, so time counted before an exit still
			// counts. A ParkTime of 0 completes on the first Check.
			if (currentPlayerParkTime >= ParkTime)
			{
				Complete();
			}
		}

		void OnTriggerEnter(Collider collider)
		{
			PlayerCar playerCar = collider.GetComponentInParent<PlayerCar>();
			if (!playerCar)
			{
				return;
			}

			playerIsParking = true;
			// Each entry restarts the count from zero.
			currentPlayerParkTime = 0f;

			dialog.Speak();
		}

		void OnTriggerStay(Collider collider)
		{
			PlayerCar playerCar = collider.GetComponentInParent<PlayerCar>();
			if (!playerCar)
			{
				return;
			}
		}

		void OnTriggerExit(Collider collider)
		{
			PlayerCar playerCar = collider.GetComponentInParent<PlayerCar>();
			if (!playerCar)
			{
				return;
			}

			playerIsParking = false;
		}
	}
}
