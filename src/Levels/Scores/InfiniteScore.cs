/*
 * Adds one point to the level-specific score for each goal step the level reports complete. If
 * either singleton is missing at Start, the GameObject destroys itself instead of subscribing.
 */
using UnityEngine;
using Crossing.Levels.Goals;

namespace Crossing.Levels.Scores
{
	public class InfiniteScore : MonoBehaviour
	{
		private void Start()
		{
			if (!LevelSpecificScore.Instance || !LevelGoals.Instance)
			{
				Destroy(gameObject);
				return;
			}

			LevelGoals.Instance.OnGoalStepComplete.AddListener(OnGoalStepComplete, true);
		}

		private void OnGoalStepComplete(GoalStep step)
		{
			LevelSpecificScore.Instance.Add(1);
		}

		private void OnDestroy()
		{
			if (LevelGoals.Instance)
			{
				LevelGoals.Instance.OnGoalStepComplete.RemoveListener(OnGoalStepComplete);
			}
		}
	}
}
