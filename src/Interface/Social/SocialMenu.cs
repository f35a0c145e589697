/*
 * Keeps a static handle to the most recently awakened SocialMenu and switches it between the main
 * social screen (Show) and the in-game social screen (Hide).
 */
using UnityEngine;
using UnityEngine.UI;
using cydarel.Interface;

namespace Crossing.Interface.Social
{
	public class SocialMenu : Menu
	{
		public static SocialMenu Instance;

		protected override void Awake()
		{
			base.Awake();

			Instance = this;
		}

		public void Hide()
		{
			ChangeScreen<SocialGameScreen>(true);
		}
		public void Show()
		{
			ChangeScreen<SocialMainScreen>(true);
		}
	}
}
