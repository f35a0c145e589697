/*
 * While the game is in LevelIntro, makes the car in its children speak a random entry from Lines
 * at random intervals between MinSpeakTime and MaxSpeakTime. When that state is left, the car says
 * one random ExitLines entry.
 */
using UnityEngine;
using Crossing.Levels.Traffic;

namespace Crossing.Levels.Dialogs
{
	public class IntroDialog : MonoBehaviour
    {
		public float MinSpeakTime;
		public float MaxSpeakTime;
		public string[] Lines = new string[0];
		public string[] ExitLines = new string[0];
		
		private Car car;
		private float nextSpeakTime;
		
		private void Start()
		{
			car = GetComponentInChildren<Car>();

			// The first line comes no earlier than MinSpeakTime after Start.
			nextSpeakTime = Time.time + Random.Range(MinSpeakTime, MaxSpeakTime);
			StateManager.Instance.OnExit.AddListener(OnStateExit, true);
		}
		private void Update()
		{
			if (Lines.Length > 0 && StateManager.Instance.State == State.LevelIntro && Time.time > nextSpeakTime)
			{
				car.Speak(Lines[Random.Range(0, Lines.Length)]);
				nextSpeakTime = Time.time + Random.Range(MinSpeakTime, MaxSpeakTime);
			}
		}
		private void OnStateExit(State state)
		{
			// Exits from any other state, or an empty ExitLines, say nothing.
			if (state != State.LevelIntro || ExitLines.Length == 0)
			{
				return;
			}

			car.Speak(ExitLines[Random.Range(0, ExitLines.Length)], true, 0.0f);
		}

		private void OnDestroy()
		{
			// Removes the listener added in Start.
			StateManager.Instance.OnExit.RemoveListener(OnStateExit);
		}
    }
}
