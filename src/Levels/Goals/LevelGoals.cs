/*
 * Singleton registry of the level's goals, set in Awake and cleared in OnDestroy. Each frame it
 * rebuilds ActiveGoals from the goals flagged Active and drops destroyed steps from
 * SpawnedGoalSteps. In an infinite level it listens for module spawns and hands each new module to
 * every goal in a reshuffled order. GoalStep raises OnGoalStepComplete and OnGoalStepFail through
 * Instance.
 */
using Crossing.Levels.Generators;
using FullInspector;
using cydarel.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Crossing.Levels.Goals
{
	public class LevelGoals : BaseBehavior
	{
		public static LevelGoals Instance;

		public List<Goal> Goals = new List<Goal>();

		public Dictionary<GoalCategory, int> MaxGoalsSpawnedPerModule = new Dictionary<GoalCategory, int>();
		public Dictionary<GoalCategory, int> MaxActiveGoals = new Dictionary<GoalCategory, int>();

		public List<GoalStep> SpawnedGoalSteps = new List<GoalStep>();
		public List<Goal> ActiveGoals = new List<Goal>();

		public SafeEvent<GoalStep> OnGoalStepComplete = new SafeEvent<GoalStep>();
		public SafeEvent<GoalStep> OnGoalStepFail = new SafeEvent<GoalStep>();
		public SafeEvent<Goal> OnGoalComplete = new SafeEvent<Goal>();
		public SafeEvent<Goal> OnGoalFail = new SafeEvent<Goal>();

		/// <summary>
		/// Contains keys of completed goals.
		/// </summary>
		public List<string> Completed = new List<string>();

		protected override void Awake()
		{
			base.Awake();
			Instance = this;
		}

		void Start()
		{
			if (InfiniteLevelGenerator.InfiniteInstance)
			{
				InfiniteLevelGenerator.InfiniteInstance.OnSpawn.AddListener(OnModuleSpawn);
			}
		}

		void Update()
		{
			ActiveGoals.Clear();
			ActiveGoals.AddRange(Goals.FindAll(g => g.Active));

			// The lambda uses Unity's overloaded null test, so steps that were destroyed but are
			// still referenced get removed too.
			SpawnedGoalSteps.RemoveAll(gs => !gs);
		}

		void OnModuleSpawn(InfiniteLevelModule module)
		{
			// Shuffles so no goal always gets first pick of a new module. The ids mixed with one
			// random number per spawn keep the comparer consistent and give a rough shuffle.
			int mix = Random.Range(0, int.MaxValue);
			// XOR with the same mix maps distinct instance ids to distinct keys, so the comparison
			// stays a strict total order within one sort.
			Goals.Sort((a, b) => (a.GetInstanceID() ^ mix).CompareTo(b.GetInstanceID() ^ mix));
			Goals.ForEach(g =>
			{
				g.OnModuleSpawn(module);
			});
		}

		void OnDestroy()
		{
			Instance = null;
			if (InfiniteLevelGenerator.InfiniteInstance)
			{
				InfiniteLevelGenerator.InfiniteInstance.OnSpawn.RemoveListener(OnModuleSpawn);
			}
		}
	}
}
