using UnityEngine;

namespace Crossing.Levels.Scores
{
	/// <summary>
	/// A counter of the level's own, shown on the game screen beside the score with its name and
	/// image; scorers of the level add to it.
	/// </summary>
	public class LevelSpecificScore : MonoBehaviour
	{
		public static LevelSpecificScore Instance;

		[Header("Setup")]
		public string ScoreName;
		public Sprite ScoreImage;
		[Header("Debug")]
		public int Score;

		private void Awake()
		{
			Instance = this;
		}

		public void Add(int amount)
		{
			Score += amount;
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}
	}
}
