/*
 * Directional input state at a level time; Equals ignores Time, so equal snapshots mean the keys
 * did not change.
 */
using UnityEngine;

namespace Crossing.Levels.Replays
{
	public struct InputSnapshot 
	{
		public bool Up;
		public bool Down;
		public bool Left;
		public bool Right;
		public float Time;

		public bool Equals(InputSnapshot other)
		{
			return this.Up == other.Up
			&& this.Down == other.Down
			&& this.Left == other.Left
			&& this.Right == other.Right;
		}
	}
}
