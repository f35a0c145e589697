/*
 * Level marks a loaded level scene and carries its shared LevelInfo; Restart reloads that same
 * scene through LevelParent. LevelInfo holds the data read by the menus, the loader and the score
 * code.
 */
using FullInspector;
using cydarel.Utilities;
using SA.Analytics.Google;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Crossing.Levels
{
	public class Level : BaseBehavior
	{

		public SharedInstance<LevelInfo>	Info;

		//----------

		public void Restart()
		{
			LevelParent.Instance.Load(Info.Instance.SceneName);
		}

	}

	public class LevelInfo
	{

		public string	SceneName;
		public string	LevelName;
		public string	LevelIdentifier;
		public Sprite	LevelImage;
		[Multiline(40)]
		public string	LevelDescription;
		public Services.LeaderboardName	ScoreLeaderboard;
		public bool	CanChooseCar = true;
		public bool	Playable = true;
		/// <summary>
		/// Starts as an empty array rather than null.
		/// </summary>
		public string[]	Collectables = new string[0];

	}
}
