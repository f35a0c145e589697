/*
 * Adds one point to the level-specific score each time a goal in the Stunt category completes, and
 * ignores every other category. If either singleton is missing at Start, the GameObject destroys
 * itself instead of subscribing.
 */
using UnityEngine;
using Crossing.Levels.Goals;

namespace Crossing.Levels.Scores
{
	public class StuntZeroScore : MonoBehaviour
	{
		private void Start()
		{
			if (!LevelSpecificScore.Instance || !LevelGoals.Instance)
			{
				Destroy(gameObject);
				return;
			}

			LevelGoals.Instance.OnGoalComplete.AddListener(OnGoalComplete, true);
		}

		private void OnGoalComplete(Goal goal)
		{
			if (goal.Category == GoalCategory.Stunt)
			{
				LevelSpecificScore.Instance.Add(1);
			}
		}

		private void OnDestroy()
		{
			if (LevelGoals.Instance)
			{
				LevelGoals.Instance.OnGoalComplete.RemoveListener(OnGoalComplete);
			}
		}
	}
}
