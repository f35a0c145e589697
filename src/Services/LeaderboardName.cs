/*
 * Plain data holders: a serializable leaderboard title, and one ranked row with its position,
 * name, score and a local-player flag.
 */
using System;

namespace Crossing.Services
{
	[Serializable]
	public class LeaderboardDefinition
	{
		public string Title;
	}

	public class LeaderboardEntry
	{
		public int Position;
		public string Name;
		public int Score;
		public bool IsLocalPlayer;

		public LeaderboardEntry(int position, string name, int score, bool localPlayer = false)
		{
			Position = position;
			Name = name;
			Score = score;
			IsLocalPlayer = localPlayer;
		}
	}
}
