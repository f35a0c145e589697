/*
 * Tracks the running score for one level. Points from AddTemp collect in TempScore and move into
 * Score once no new points have come for IdleTime seconds. AddChaos fills a 0..1 chaos meter. Once
 * the meter is full it switches to an active mode: it drains at a fixed rate and ignores new chaos
 * until empty. LevelParent calls Reset after each level load, and each change is announced through
 * a SafeEvent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using cydarel.Utilities;
using Crossing.Services;

namespace Crossing.Levels
{
	public class LevelScore : MonoBehaviour
	{

		public static LevelScore	Instance;

		[Header("Setup")]
		public float	IdleTime;
		public float	ChaosInterpolation = 5f;
		public float	ChaosCooldownRate = 0.1f;
		public float	ChaosCooldownDelay = 2f;
		public float	ChaosActiveRate = 0.1f;
		public List<ScoreEvent>	Events = new List<ScoreEvent>();
		[Header("Debug")]
		public float	InterpolatedChaos = 0f;
		public float	Chaos = 0f;
		public bool	ChaosActive = false;
		public int	Score = 0;
		public int	TempScore = 0;
		public int	Coins = 0;

		[HideInInspector]
		public SafeEvent<ScoreEvent>	OnTempScoreAdd = new SafeEvent<ScoreEvent>();
		[HideInInspector]
		public SafeEvent<int>	OnScoreAdd = new SafeEvent<int>();
		[HideInInspector]
		public SafeEvent<int>	OnCoinAdd = new SafeEvent<int>();
		[HideInInspector]
		public SafeEvent<float>	OnChaosAdd = new SafeEvent<float>();

		private float	lastChaosTime = 0f;
		private float	lastScoreTime = 0f;

		//----------

		private void Awake()
		{
			Instance = this;
		}

		private void Update()
		{
			if(Time.time - lastScoreTime > IdleTime && TempScore > 0)
				CloseTemp();

			if(!ChaosActive)
			{
				if(Time.time - lastChaosTime > ChaosCooldownDelay && Chaos < 1f)
					Chaos -= ChaosCooldownRate * Chaos * Time.deltaTime;
			}
			else
			{
				// Active mode drains linearly: from 1 at rate 0.1 it takes ten seconds to reach
				// zero and end.
				Chaos -= ChaosActiveRate * Time.deltaTime;
				if(Chaos <= 0)
					ChaosActive = false;
			}

			Chaos = Mathf.Clamp(Chaos, 0, 1);
			// Eases the display value toward Chaos; with rate 5 at 60 fps each frame closes about
			// a twelfth of the gap.
			InterpolatedChaos = Mathf.Lerp(InterpolatedChaos, Chaos, ChaosInterpolation * Time.deltaTime);
		}

		//----------

		public void AddTemp(ScoreEvent scoreEvent, bool forceAfterGameOver = false)
		{
			//	Check for negative or zero number, and if player isn't in scene
			if(scoreEvent == null || scoreEvent.Score < 0 || !Traffic.PlayerCar.Instance || (StateManager.Instance.State != State.Level && !forceAfterGameOver))
				return;

			// The event's points and assist points both go in, and the event stays in Events until
			// Reset.
			TempScore += scoreEvent.Score + scoreEvent.AssistScore;
			Events.Add(scoreEvent);

			OnTempScoreAdd.Invoke(scoreEvent);

			lastScoreTime = Time.time;
		}

		public void AddCoin(int coins)
		{
			if(coins == 0)
				return;

			Coins += coins;
			// A negative amount subtracts and the total floors at zero, while OnCoinAdd still
			// reports the requested amount.
			Coins = Mathf.Max(0, Coins);

			OnCoinAdd.Invoke(coins);
		}

		public void AddChaos(float chaos)
		{
			if(ChaosActive)
				return;

			lastChaosTime = Time.time;

			Chaos += chaos;
			Chaos = Mathf.Clamp(Chaos, 0, 1);

			OnChaosAdd.Invoke(chaos);

			if(Chaos >= 1f)
			{
				ChaosActive = true;
			}
		}

		public void CloseTemp()
		{
			Score += TempScore;
			TempScore = 0;

			// Passes the new total rather than the amount just added.
			OnScoreAdd.Invoke(Score);
		}

		public void Reset()
		{
			Score = 0;
			TempScore = 0;
			Coins = 0;
			Chaos = 0;
			InterpolatedChaos = 0;
			ChaosActive = false;
			// Setting both timestamps to now restarts the idle and cooldown timers from the moment
			// of the reset.
			lastChaosTime = Time.time;
			lastScoreTime = Time.time;
			Events.Clear();
		}

		private void OnDestroy()
		{
			if(Instance == this)
				Instance = null;
		}

	}
}
