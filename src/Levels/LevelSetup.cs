/*
 * Declares a class with no members.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using cydarel.Utilities;

namespace Crossing.Levels
{
	public class LevelSetup
	{

	}
}
