/*
 * Declares a MenuScreen subclass for level menus that adds nothing to the base behaviour.
 */
using FullInspector;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using cydarel.Interface;
using Crossing.Levels;
using Crossing.Levels.Traffic;
using Crossing.Levels.Pedestrians;

namespace Crossing.Levels.Interface
{
	public class LevelMenuScreen : MenuScreen
	{

	}
}
