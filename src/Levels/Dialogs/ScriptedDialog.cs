/*
 * Plays a list of lines tagged with actors, one after another, as a coroutine hosted on
 * GlobalMonoBehaviour. Initialize collects the pedestrians under a root and on the player car.
 * Speak flags those pedestrians InScriptedDialog and restarts the sequence. A line whose actor is
 * "player" goes to PlayerPedestrian; any other line goes to the pedestrian whose Name matches the
 * actor, ignoring case. Without Initialize, only "player" lines are spoken.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using cydarel.Promises;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Traffic;

namespace Crossing.Levels.Dialogs
{
	[System.Serializable]
	public class ScriptedDialog
	{
		[System.Serializable]
		public class ScriptedDialogLine
		{
			public string Actor;
			public string Line;
			public float Duration;
			public float Delay;
		}

		public List<ScriptedDialogLine> Lines = new List<ScriptedDialogLine>();
		public float StartingDelay;
		public bool Loops;

		private int currentLineIndex;
		private Transform root;
		private List<Pedestrian> pedestrians = new List<Pedestrian>();
		private Coroutine speaking;

		public void Initialize(Transform root)
		{
			this.root = root;

			// AddRange appends, so each call adds these pedestrians to the list again.
			pedestrians.AddRange(root.GetComponentsInChildren<Pedestrian>());
			if (PlayerCar.Instance)
			{
				pedestrians.AddRange(PlayerCar.Instance.GetComponentsInChildren<Pedestrian>());
			}
			// Dropping null entries keeps every Lines item non-null when DoSpeak reads its Actor.
			Lines.RemoveAll(l => l == null);
		}
		public void Speak()
		{
			// Speak restarts from the first line after waiting StartingDelay again; the flags stay
			// set because they are set again just below.
			if (speaking != null)
			{
				GlobalMonoBehaviour.Instance.StopCoroutine(speaking);
			}
			if (Lines.Count > 0)
			{
				pedestrians.ForEach(p => p.InScriptedDialog = true);	
				speaking = GlobalMonoBehaviour.Instance.StartCoroutine(DoSpeak());
			}
		}
		/// <summary>
		/// Stopping clears InScriptedDialog, as the end of a non-looping dialog does.
		/// </summary>
		public void Stop()
		{
			if (speaking != null)
			{
				GlobalMonoBehaviour.Instance.StopCoroutine(speaking);
				pedestrians.ForEach(p => p.InScriptedDialog = false);
			}
		}

		private IEnumerator DoSpeak()
		{
			// Realtime waits ignore Time.timeScale, so the dialog keeps going while the game is
			// paused.
			yield return new WaitForSecondsRealtime(StartingDelay);
			currentLineIndex = 0;

			while (true)
			{
				ScriptedDialogLine scriptedDialogLine = Lines[currentLineIndex];
				if (scriptedDialogLine.Actor.ToLowerInvariant() == "player")
				{
					PlayerPedestrian.Instance.Speak(scriptedDialogLine.Line, 0.0f, false, scriptedDialogLine.Duration);
				}
				else
				{
					// A line whose actor has no match is skipped, but its Delay is still waited.
					Pedestrian pedestrian = pedestrians.Find(p => p.Name.ToLowerInvariant() == scriptedDialogLine.Actor.ToLowerInvariant());
					if (pedestrian)
					{
						pedestrian.Speak(scriptedDialogLine.Line, 0.0f, false, scriptedDialogLine.Duration);
					}
				}

				// Delay, not Duration, decides when the next line starts.
				yield return new WaitForSecondsRealtime(scriptedDialogLine.Delay);
				currentLineIndex++;

				// With three lines and Loops set, the order runs 0,1,2,0,1,...; StartingDelay is
				// not waited again on later loops.
				if (currentLineIndex >= Lines.Count)
				{
					if (Loops)
					{
						currentLineIndex = 0;
					}
					else
					{
						// The flags are cleared when a non-looping dialog ends; a looping one
						// keeps them until it is stopped.
						pedestrians.ForEach(p => p.InScriptedDialog = false);
						break;
					}
				}
			}
		}

		private void OnDestroy()
		{
		}
	}
}
