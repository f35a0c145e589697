/*
 * Points the navigation arrow from the player car toward the nearest open step among active goals
 * of one category. FindTarget collects the currently spawned steps that are neither completed nor
 * failed. When none remain, it aims at the end marker of the last module spawned by the infinite
 * level generator. It returns null when no goal of the category is active or nothing can be
 * targeted.
 */
using System.Collections.Generic;
using System.Linq;
using Crossing.Levels.Generators;
using Crossing.Levels.Goals;
using Crossing.Levels.Traffic;
using FullInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Interface.Navigation
{
    public class GoalArrow : NavigationArrow
    {
        [Header("Goal Arrow")]
        public GoalCategory Category;
        
        /// <summary>
        /// Reused every frame and cleared before being refilled.
        /// </summary>
        private List<GoalStep> goalSteps = new List<GoalStep>();
        
        public override void Initialize()
        {
            base.Initialize();

            // The origin is set here, so Initialize must run after PlayerCar.Instance exists.
            Origin = PlayerCar.Instance.transform;
        }

        protected override Vector3? FindTarget()
        {
            if (LevelGoals.Instance && Origin)
            {
                var goals = LevelGoals.Instance.Goals.FindAll(g => g.Category == Category && g.Active);

                if (goals.Count <= 0)
                {
                    return null;
                }
                
                goalSteps.Clear();
                goals.ForEach(g => goalSteps.AddRange(g.CurrentSpawnedSteps.FindAll(gs => gs && !gs.Completed && !gs.Failed)));
                
                // If there are no more goals take the last module in the last generator
                if (goalSteps.Count <= 0 && InfiniteLevelGenerator.InfiniteInstance && InfiniteLevelGenerator.InfiniteInstance.SpawnedModules.Count > 0)
                {
                    var module = InfiniteLevelGenerator.InfiniteInstance.SpawnedModules[InfiniteLevelGenerator.InfiniteInstance.SpawnedModules.Count-1];
                    return module.EndMarker.transform.position;
                }

                if (goalSteps.Count <= 0)
                {
                    return null;
                }
                
                // Target the closest possible goal
                GoalStep closestStep = goalSteps[0];
                // Squared distances keep the same order as real ones, so the nearest step wins
                // without square roots; steps destroyed since collection are skipped.
                float minDistance = float.MaxValue;
                
                foreach (var goalStep in goalSteps)
                {
                    if (!goalStep)
                    {
                        continue;
                    }

                    float distance = (goalStep.transform.position - Origin.position).sqrMagnitude;

                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        closestStep = goalStep;
                    }
                }

                return closestStep.transform.position;
            }

            return null;
        }
    }
}
