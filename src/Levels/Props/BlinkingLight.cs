/*
 * Blinks its own material between transparent and Color, using level time.
 */
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Props
{
	public class BlinkingLight : MonoBehaviour
	{
		public float Interval;
		public Color Color;

		private MeshRenderer meshRenderer;
		private Material material;

		private void Start()
		{
			this.meshRenderer = this.GetComponent<MeshRenderer>();
			if (this.meshRenderer) 
			{
				this.material = this.meshRenderer.material;
			}
		}

		private void Update()
		{
			if (this.material) 
			{
				// The period is twice Interval: with Interval 0.5, time 0.3 is clear and time 0.7
				// shows Color.
				var cycleTime = Time.timeSinceLevelLoad % (Interval*2);
				this.material.color = cycleTime < Interval ? Color.clear : this.Color;
			}
		}
	}
}
