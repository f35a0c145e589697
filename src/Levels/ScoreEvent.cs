/*
 * Serializable record of one score popup: main score and text, optional assist score and text,
 * world position and an optional velocity.
 */
using System;
using Crossing.Levels.Generators;
using Crossing.Levels.Generators.Placeholders;
using FullInspector;
using UnityEngine;
using Crossing.Levels.Traffic;

namespace Crossing.Levels
{
	[Serializable]
	public class ScoreEvent 
	{
		public int Score;
		public string Text;

		public int AssistScore;
		public string AssistText;

		public Vector3 Position;
		/// <summary>
		/// Null when the constructor gets no velocity.
		/// </summary>
		public Vector3? Velocity;

		/// <summary>
		/// Not set by the constructor.
		/// </summary>
		public string RawAnimation;

		public ScoreEvent(Vector3 position, int score, string text, int assistScore = 0, string assistText = "", Vector3? velocity = null) 
		{
			this.Position = position;
			this.Velocity = velocity;
			this.Score = score;
			this.Text = text;
			this.AssistScore = assistScore;
			this.AssistText = assistText;
		}
	}
}
