/*
 * Empty menu screen that SocialMenu.Hide switches to; all its behaviour comes from MenuScreen.
 */
using UnityEngine;
using UnityEngine.UI;
using cydarel.Interface;

namespace Crossing.Interface.Social
{
	public class SocialGameScreen : MenuScreen
	{

	}
}
