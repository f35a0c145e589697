/*
 * A step completed by holding the player car inside its trigger, below SpeedLimit, for longer than
 * ParkDuration. Entering the trigger records the car and whether it could be controlled. Each
 * Check counts up the time while the car is slow and resets it when the car is fast, and while
 * parked it switches the camera, can freeze controls, and swaps the title line. When every payload
 * pedestrian is gone it may trigger slow motion and a score line. Exit, Complete and Fail restore
 * control, and Exit and Complete also restore the camera. An optional coroutine rocks the parked
 * car.
 */
using Crossing.Cameras;
using Crossing.Effects;
using Crossing.Interface;
using Crossing.Levels.Dialogs;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Traffic;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using Crossing.Utility;

namespace Crossing.Levels.Goals
{
	public class ParkGoalStep : GoalStep
	{
		[Header("Park")]
		public float ParkDuration;
		public float SpeedLimit;
		public bool DisableControls;
		public CameraPosition CameraPosition;
		public bool FailIfNoPedestrians;

		[Header("Park Effects")]
		public bool Rocking;
		public float RockingForce;
		public float RockingInterval;
		public int RockingScore;

		[Header("Park Dialog")]
		public string ParkingLine;
		public ScriptedDialog DialogOnStartParking;

		[Header("Park Debug")]
		public bool PlayerIsParking;
		public float PlayerParkDuration;

		float lastParkDuration;

		[Header("Park Slomo")]
		public float SlomoChance = 0.5f;
		public float SlomoRange;
		public float MinSlomoTime = 1f;
		public float MaxSlomoTime = 3f;
		public string[] ScoreLines;

		protected PlayerCar player;
		Collider trigger;
		/// <summary>
		/// Saved on entry and written back on exit, Complete and Fail, so freezing controls while
		/// parked doesn't stick.
		/// </summary>
		bool playerWasControllable;

		List<Pedestrian> pedestrians = new List<Pedestrian>();

		protected override void Start()
		{
			base.Start();
			pedestrians.Clear();
			// Read once here, so pedestrians spawned later are not tracked. Destroyed entries
			// count as gone.
			pedestrians.AddRange(Payload.GetComponentsInChildren<Pedestrian>());

			trigger = GetComponent<Collider>();

			if (DialogOnStartParking != null)
			{
				DialogOnStartParking.Initialize(Payload);
			}

			if (Rocking)
			{
				StartCoroutine(DoRocking());
			}
		}

		public override void Check()
		{
			base.Check();

			if (Failed)
			{
				return;
			}

			lastParkDuration = PlayerParkDuration;
			if (PlayerIsParking && player)
			{
				// Compares squared values to avoid a square root. A SpeedLimit of 2 means the
				// squared speed must stay below 4. One fast frame resets the count, so parking has
				// to be continuous.
				if (Mathf.Abs(player.Rigidbody.velocity.sqrMagnitude) < SpeedLimit * SpeedLimit)
				{
					PlayerParkDuration += Time.deltaTime;
				}
				else
				{
					PlayerParkDuration = 0f;
				}

				if (PlayerParkDuration > 0f)
				{
					if (CameraPosition)
					{
						CrossingCamera.Instance.ChangePosition(CameraPosition, true);
					}
				}

				if (PlayerParkDuration > 0f)
				{
					if (DisableControls)
					{
						player.Controllable = false;
						// Lerp factor 10·deltaTime eases the car to a stop. At 60 fps it removes
						// about a sixth of the remaining velocity each frame.
						player.Rigidbody.velocity = Vector3.Lerp(player.Rigidbody.velocity, Vector3.zero, 10f * Time.deltaTime);
					}
				}
			}

			if (goalText)
			{
				if (PlayerParkDuration > 0f)
				{
					goalText.SetLine(ParkingLine);
				}
				else
				{
					goalText.SetLine(TitleLine);
				}
			}

			if (pedestrians.Count > 0)
			{
				// Null or dead both count. The list is cleared afterwards, so the slow-motion roll
				// happens only once.
				if (pedestrians.TrueForAll(p => !p || p.Dead))
				{
					float playerSqrDist = Vector3.SqrMagnitude(transform.position - PlayerCar.Instance.transform.position);

					if (playerSqrDist < SlomoRange * SlomoRange)
					{
						if (Random.value < SlomoChance)
						{
							float time = Random.Range(MinSlomoTime, MaxSlomoTime);
							TimeManager.Instance.Set(0.05f, time);

							if (ScoreLines.Length > 0)
							{
								string scoreString = ScoreLines[Random.Range(0, ScoreLines.Length)];

								ScoreEvent scoreEvent = new ScoreEvent(transform.position, 0, scoreString);
								// The recording is kept one second longer than the slow-motion
								// time that was rolled.
								PhotoAlbum.Instance.SaveRecording(scoreEvent, time + 1f);
								LevelScore.Instance.AddTemp(scoreEvent, false);
							}
						}
					}

					pedestrians.Clear();
				}
			}

			if (FailIfNoPedestrians)
			{
				// After all pedestrians die, the clear above leaves Count at 0, so this fails with
				// a game over in the same Check. A payload with no pedestrians fails on the first
				// Check.
				if (pedestrians.Count == 0 || pedestrians.TrueForAll(p => !p || p.Dead))
				{
					Fail("no pedestrians", true);
					return;
				}
			}

			// Strictly greater: a ParkDuration of 3 needs a little over 3 seconds of slow parking.
			if (PlayerParkDuration > ParkDuration)
			{
				Complete();
			}
		}

		public override void Fail(string reason = "", bool triggerGameOver = false)
		{
			base.Fail(reason, triggerGameOver);

			if (player)
			{
				player.Controllable = playerWasControllable;
			}

			if (trigger)
			{
				trigger.enabled = false;
			}
		}

		public override void Complete()
		{
			base.Complete();

			if (player)
			{
				player.Controllable = playerWasControllable;
			}

			// Turning the trigger off stops any later enter or exit events from changing player
			// state.
			trigger.enabled = false;

			if (CameraPosition)
			{
				CrossingCamera.Instance.ChangePosition(CameraPosition.CameraPositionGroup.CarIngame);
			}
		}

		IEnumerator DoRocking()
		{
			while (true)
			{
				// Waits one physics step at a time until the car is actually parked.
				if (!player || !player.CarController || PlayerParkDuration <= 0f || Completed || Failed)
				{
					yield return new WaitForFixedUpdate();
				}
				else
				{
					if (!player.CarController.RearRightWheelCollider || !player.CarController.RearLeftWheelCollider)
					{
						yield return new WaitForFixedUpdate();
					}
					else
					{
						if (RockingScore > 0)
						{
							ScoreEvent scoreEvent = new ScoreEvent(player.CarController.RearRightWheelCollider.transform.position + UnityEngine.Random.insideUnitSphere * 1f, RockingScore, "Rocking");
							LevelScore.Instance.AddTemp(scoreEvent, false);
						}

						Vector3 rockPosition = player.CarController.RearRightWheelCollider.transform.position;
						// A downward impulse at the rear right wheel every RockingInterval
						// seconds. An interval of 0.5 gives two kicks a second.
						player.Rigidbody.AddForceAtPosition(RockingForce * Vector3.down, rockPosition, ForceMode.Impulse);

						yield return new WaitForSeconds(RockingInterval);
					}
				}
			}
		}

		void OnTriggerEnter(Collider collider)
		{
			PlayerCar playerCar = collider.GetComponentInParent<PlayerCar>();
			// Cars that have exploded or are exploding are ignored, here and in the exit handler.
			if (!playerCar || playerCar.Exploded || playerCar.Exploding)
			{
				return;
			}

			player = playerCar;
			PlayerIsParking = true;
			playerWasControllable = playerCar.Controllable;

			if (DialogOnStartParking != null)
			{
				DialogOnStartParking.Speak();
			}

			// A ParkDuration of zero completes the step as soon as the car enters.
			if (Mathf.Abs(ParkDuration) < float.Epsilon)
			{
				Complete();
			}
		}

		void OnTriggerStay(Collider collider)
		{
			PlayerCar playerCar = collider.GetComponentInParent<PlayerCar>();
			if (!playerCar || playerCar.Exploded || playerCar.Exploding)
			{
				return;
			}
		}

		void OnTriggerExit(Collider collider)
		{
			PlayerCar playerCar = collider.GetComponentInParent<PlayerCar>();
			if (!playerCar || playerCar.Exploded || playerCar.Exploding)
			{
				return;
			}

			player = null;
			PlayerIsParking = false;
			// Resetting here makes a re-entry start the count again from zero.
			PlayerParkDuration = 0f;

			playerCar.Controllable = playerWasControllable;

			if (DialogOnStartParking != null)
			{
				DialogOnStartParking.Stop();
			}

			if (CameraPosition)
			{
				CrossingCamera.Instance.ChangePosition(CameraPosition.CameraPositionGroup.CarIngame);
			}
		}
	}
}
