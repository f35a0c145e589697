/*
 * Completes when the player car touches its trigger and fails once the player's module index goes
 * past its own. Start and Check replace the base versions without calling them, so the title,
 * payload handling, damage listener and the base one-module allowance are not used.
 */
using Crossing.Levels.Generators;
using Crossing.Levels.Traffic;
using System;
using UnityEngine;

namespace Crossing.Levels.Goals
{
	public class PassGoalStep : GoalStep
	{
		InfiniteLevelModule module;

		protected override void Start()
		{
			module = GetComponentInParent<InfiniteLevelModule>();
		}

		public override void Check()
		{
			// Check for missed
			if (module.Index < InfiniteLevelGenerator.InfiniteInstance.PlayerModuleIndex)
			{
				Fail();
			}
		}

		void OnTriggerEnter(Collider collider)
		{
			PlayerCar playerCar = collider.GetComponentInParent<PlayerCar>();
			if (playerCar)
			{
				Complete();
			}
		}
	}
}
