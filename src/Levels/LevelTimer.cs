/*
 * Optional countdown for a level, which removes itself when StartingTime is not positive.
 * Otherwise it counts CurrentTime down only while enabled and while the game screen is showing.
 * When the time drops below zero it fires OnExpired, which ends the game with an out-of-time
 * reason. AddTime and SetTime change the remaining seconds.
 */
using FullInspector;
using cydarel.Utilities;
using UnityEngine;

namespace Crossing.Levels
{
	public class LevelTimer : BaseBehavior
	{

		public static LevelTimer	Instance;

		public float	StartingTime = 0f;
		public float	CurrentTime = 0f;
		public bool	Enabled = false;

		public SafeEvent	OnExpired = new SafeEvent();

		//----------

		protected override void Awake()
		{
			base.Awake();

			if(StartingTime <= 0f)
				Destroy(this);

			Instance = this;

			OnExpired.AddListener(() =>
			{
				if(Crossing.Interface.GameMenu.Instance.CurrentScreen is Crossing.Interface.GameScreen)
					Crossing.Interface.GameMenu.Instance.GameOver("Out of time");
			});
		}

		private void Start()
		{
		}

		private void Update()
		{
			// The CurrentTime >= 0 check halts the countdown once it goes negative, so OnExpired
			// fires once unless time is added back. At 0.01 with a 0.02 frame it becomes -0.01,
			// fires, then stops.
			if(Enabled && CurrentTime >= 0f && Crossing.Interface.GameMenu.Instance.CurrentScreen is Crossing.Interface.GameScreen)
			{
				CurrentTime -= Time.deltaTime;
				if(CurrentTime < 0f)
					OnExpired.Invoke();
			}
		}

		private void OnDestroy()
		{
			Instance = null;
		}

		//----------

		public void AddTime(float time)
		{
			CurrentTime += time;
		}

		public void SetTime(float time)
		{
			CurrentTime = time;
		}

	}
}
