namespace Crossing.Services
{
	/// <summary>
	/// Identifies a leaderboard; PlayFabService maps each name to a statistic.
	/// </summary>
	public enum LeaderboardName
	{
		Infinite,
		StuntZero
	}
}
