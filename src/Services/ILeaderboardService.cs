using System.Collections.Generic;
using cydarel.Promises;

namespace Crossing.Services
{
    /// <summary>
    /// Leaderboards kept by the service; the lists hold what the last refresh fetched.
    /// </summary>
    public interface ILeaderboardService
    {
        bool IsActive();

        Promise SubmitScore(LeaderboardName name, int score);
        Promise RefreshLeaderboards();

        List<LeaderboardEntry> GetTopLeaderboard(LeaderboardName name);
        List<LeaderboardEntry> GetLeaderboardAroundPlayer(LeaderboardName name);

        /// <summary>
        /// Null when the player is not on the leaderboard.
        /// </summary>
        LeaderboardEntry GetPlayerPosition(LeaderboardName name);
    }
}
