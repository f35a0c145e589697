/*
 * Runs one goal made of ordered steps. Whenever a module spawns, RespawnPlaceholders spawns that
 * module's GoalPlaceholders named like the current step, within per-category caps kept by
 * LevelGoals, and subscribes to each GoalStep it spawns. A completed step at the current index
 * advances StepIndex; after the last one, Complete pays the rewards. A failed current step, a
 * wanted-star count outside the allowed range, or an expired timer calls Fail. Both Complete and
 * Fail reset StepIndex to 0 and Active to ActiveOnStart, so the goal can run again. The goal
 * registers itself in LevelGoals.Goals on Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crossing.Effects;
using Crossing.Levels.Generators;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Traffic;
using Crossing.Utility.Pools;
using cydarel.Utilities;
using UnityEngine;

namespace Crossing.Levels.Goals
{
    public class Goal : MonoBehaviour
    {
        [Header("Setup")]
        public string Name;
        public GoalCategory Category;
        /// <summary>
        /// Compared against Completions; once reached, no more step placeholders are spawned for
        /// this goal.
        /// </summary>
        public float MaxNumberOfCompletions;
        public bool ActiveOnStart;
        public bool ShowInList;
        
        [Header("Conditions")]
        public int MinWantedStars;
        /// <summary>
        /// Stars are counted up to the last active star, so no active star gives 0.
        /// </summary>
        public int MaxWantedStars;
        
        /// <summary>
        /// While true, TimeLeft counts down each frame, and dropping below zero fails the goal.
        /// </summary>
        public bool Timer;
        public float TimeLeft;
        
        [Header("Reward")]
        public int Score;
        public string ScoreText;
        public int Coins;
        public float Repair;
        public int Completions;
        public int Fails;

        public List<GoalStep> Steps = new List<GoalStep>();

        [Header("Debug")]
        public List<GoalStep> CurrentSpawnedSteps = new List<GoalStep>();
        public int StepIndex;
        public bool Active;

		public GoalStep CurrentStepPrefab
        {
            // An index out of range yields null, which stops RespawnPlaceholders from spawning
            // anything.
            get { return StepIndex < 0 || StepIndex >= Steps.Count ? null : Steps[StepIndex]; }
        }
        
		public GoalStep CurrentStepInstance
        {
            // Needs at least one spawned step; the newest spawned step is the last entry.
            get { return CurrentSpawnedSteps[CurrentSpawnedSteps.Count - 1]; }
        }
        
        /// <summary>
        /// On Fail, each pedestrian still alive in this list leaves the car. Complete clears the
        /// list without that.
        /// </summary>
        public List<Pedestrian> PedestriansToKickOut = new List<Pedestrian>();

        protected ScoreEvent scoreEvent;

        void Start()
        {
            // LevelGoals.Instance must exist by the time this runs.
            LevelGoals.Instance.Goals.Add(this);
            
            // Built once at the start position; Complete moves it to the current position before
            // using it.
            scoreEvent = new ScoreEvent(transform.position, Score, ScoreText);
            
            Active = ActiveOnStart;
        }

        void Update()
        {
            // clean
            CurrentSpawnedSteps.RemoveAll(gs => !gs);

            // stars condition
            if (PoliceController.Instance)
            {
                // The star rule applies only while some spawned step is neither completed nor
                // failed.
                if (CurrentSpawnedSteps.Exists(gs => gs && !gs.Completed && !gs.Failed))
                {
                    // For stars active, inactive, active, the last active index is 2, giving 3
                    // stars.
                    int wantedStars = PoliceController.Instance.WantedStars.FindLastIndex(s => s.Active) + 1;
                    // For example, MinWantedStars 1 and MaxWantedStars 2 with 3 stars fails the
                    // goal.
                    if (wantedStars < MinWantedStars || wantedStars > MaxWantedStars)
                    {
                        Fail("wanted stars requirements");
                        // Returning here skips the timer for this frame.
                        return;
                    }
                }
            }

            if (Timer)
            {
                TimeLeft -= Time.deltaTime;
                if (TimeLeft < 0)
                {
                    // The timer is cleared before Fail, so expiry fails the goal only once.
                    Timer = false;
                    Fail("timer");
                }
            }
        }

        /// <summary>
        /// Called from module on spawn.
        /// </summary>
        public void OnModuleSpawn(InfiniteLevelModule module)
        {
            // Drops destroyed steps, which compare equal to null, before spawning new ones.
            CurrentSpawnedSteps.RemoveAll(step => step == null);
            RespawnPlaceholders(module);
        }

        private void RespawnPlaceholders(InfiniteLevelModule module)
        {
            // Missing or inactive modules get no placeholders.
            if (!module || !module.isActiveAndEnabled)
            {
                return;
            }

            Debug.Log("goal respawn placeholders " + gameObject.name);

            // Both caps are looked up by this goal's Category.
            int maxGoalsSpawnedPerModule = LevelGoals.Instance.MaxGoalsSpawnedPerModule[Category];
            // Counts this category's open steps already placed in this module, matched through
            // module.Index.
            int amountOfGoalsSpawnedInThisModule = LevelGoals.Instance.SpawnedGoalSteps.FindAll(gs => 
                gs.ModuleIndex == module.Index && !gs.Completed && !gs.Failed && gs.Goal.Category == Category).Count;

            // check if we have to spawn another of this category for the current module using max module settings
            if (!CurrentStepPrefab || Completions >= MaxNumberOfCompletions || amountOfGoalsSpawnedInThisModule >= maxGoalsSpawnedPerModule)
            {
                // Nothing spawns when no step is current, when the completion cap is reached, or
                // when the module already holds its quota for this category.
                return;
            }

            // check active goals
            int maxNumberOfActiveGoals = LevelGoals.Instance.MaxActiveGoals[Category];
            // Counts active goals of this category across all registered goals, this one included.
            int amountOfActiveGoalsOfThisCategory = LevelGoals.Instance.Goals.FindAll(g => g.Active && g.Category == Category).Count;

            if (amountOfActiveGoalsOfThisCategory >= maxNumberOfActiveGoals)
            {
                // find spawned quests of this category which are not active
                // fail these, because we have enoug quests of this category and they're not active
                List<GoalStep> allWithSameCategory = LevelGoals.Instance.SpawnedGoalSteps.FindAll(gs => 
                    gs.Goal.Category == Category && !gs.Goal.Active && !gs.Failed);

                // The filter does not exclude this goal, so if it is inactive, its own unfailed
                // steps of this category are failed as well.
                foreach (GoalStep step in allWithSameCategory)
                {
                    step.Fail("too many active quests", false);
                }
            }

            // Matches placeholders that are active in the hierarchy and named like the current
            // step prefab.
            List<GoalPlaceholder> placeholders = module.GoalPlaceholders.FindAll(placeholder => placeholder.isActiveAndEnabled && placeholder.Name == CurrentStepPrefab.Name);
            if (placeholders.Count <= 0)
            {
                return;
            }

            placeholders.ForEach(delegate(GoalPlaceholder placeholder)
            {
                placeholder.Enabled = true;
                placeholder.Spawn();

                GameObject spawned = placeholder.Instance;
                // Spawned objects without a GoalStep stay in the scene but are not tracked or
                // listened to.
                GoalStep step = spawned.GetComponent<GoalStep>();
                if (step)
                {
                    // initialize
                    step.Initialize();

                    // register in goal
                    step.Goal = this;

                    // register step
                    if (LevelGoals.Instance)
                    {
                        LevelGoals.Instance.SpawnedGoalSteps.Add(step);
                    }

                    // Each step is tracked twice: in the level-wide list used for the caps, and in
                    // this goal's list used by Update and Fail.
                    CurrentSpawnedSteps.Add(step);

                    // register step events
                    step.OnCompleted.AddListener(OnStepComplete);
                    // Listeners are added for each spawned step and matched by name only; Fail
                    // removes the fail listener from the steps it fails.
                    step.OnFail.AddListener(OnStepFailed);
                }
            });
        }

        private void OnStepComplete(GoalStep step)
        {
            // Steps are found by name, so with duplicate names the first match wins.
            int index = Steps.FindIndex(gs => gs.Name == step.Name);
            
            // event for previous step comes in, guess on repeats
            if (index != StepIndex)
            {
                return;
            }

            // Active becomes true once any step is completed, and from then on the goal counts
            // toward MaxActiveGoals.
            StepIndex = index + 1;
            
            Active = true;

            // Completing the last step finishes the goal instead of spawning further placeholders.
            if (StepIndex >= Steps.Count)
            {
                Complete();
                return;
            }

            if (step.RespawnStepsAfterCompleted && InfiniteLevelGenerator.InfiniteInstance)
            {
                // Re-runs placeholder spawning for every module already present, so the next step
                // can appear without waiting for a new module.
                InfiniteLevelGenerator.InfiniteInstance.SpawnedModules.ForEach(module => { RespawnPlaceholders(module); });
            }
        }

        private void OnStepFailed(GoalStep step)
        {
            int index = Steps.FindIndex(gs => gs.Name == step.Name);

            // event for previous step comes in, guess on repeats
            if (index != StepIndex)
            {
                return;
            }

            Fail("step failed");
        }

        private void Complete()
        {
            // Sends an analytics event labelled with the goal's Name.
            SA.Analytics.Google.Manager.Client.SendEventHit("goal", "complete", Name, 1);

            Completions++;
            
            // Progress resets so the goal can repeat until MaxNumberOfCompletions is reached.
            StepIndex = 0;
            Active = ActiveOnStart;
            
            // Pedestrians are dropped from the list here without leaving the car.
            PedestriansToKickOut.Clear();
            
            LevelGoals.Instance.OnGoalComplete.Invoke(this);

            if (scoreEvent != null)
            {
                scoreEvent.Position = transform.position;
            }
            LevelScore.Instance.AddTemp(scoreEvent);
            
            // coins
            if (Coins != 0 && Coins > 0)
            {
                // Only a positive Coins pays out; one pickup effect spawns 5 units above the
                // player, whatever the amount.
                EffectsFactory.SpawnPickupCoin(PlayerCar.Instance.transform.position + Vector3.up * 5, default(Quaternion));
                LevelScore.Instance.AddCoin(Coins);
            }
            
            // reapair
            if (Repair > 0)
            {
                PlayerCar.Instance.Repair(Repair);
            }
        }

        private void Fail(string reason = "")
        {
            // Fail resets progress the same way Complete does, but counts a failure instead of a
            // completion.
            Fails++;


            StepIndex = 0;
            Active = ActiveOnStart;

            Debug.Log("Goal failed " + gameObject.name + " because: " + reason);
            CurrentSpawnedSteps.ForEach(gs =>
            {
                if (gs && !gs.Failed && !gs.Completed)
                {
                    // The listener is removed first, so failing an open first step does not
                    // recurse into OnStepFailed and fail the goal again.
                    gs.OnFail.RemoveListener(OnStepFailed);
                    gs.Fail("goal failed", false);
                }
            });

            // Destroyed pedestrians are skipped; each remaining one gets LeaveCar(0.5f).
            PedestriansToKickOut.ForEach(p =>
            {
                if (!p)
                {
                    return;
                }

                p.LeaveCar(0.5f);
            });
            PedestriansToKickOut.Clear();

            if (LevelGoals.Instance)
            {
                LevelGoals.Instance.OnGoalFail.Invoke(this);
            }
        }

        void OnDestroy()
        {
            // Without a PlayerCar.Instance, the goal neither fails nor removes itself from
            // LevelGoals.Goals.
            if (!PlayerCar.Instance)
            {
                return;
            }

            // Destroying the goal counts a failure, fails its open steps and fires OnGoalFail.
            Fail("goal destroyed");

            if (LevelGoals.Instance)
            {
                LevelGoals.Instance.Goals.Remove(this);
            }
        }
    }
}
