using UnityEngine;

namespace Crossing.Levels
{
	public class SlowmoZone : MonoBehaviour
	{
		public LayerMask TriggerLayers;
		public float Timescale;
		public float? Duration;

		private void OnTriggerEnter(Collider collider)
		{
			// Layer mask test: bit number "layer" must be set in TriggerLayers.
			if ((TriggerLayers.value & (1 << collider.gameObject.layer)) != 0)
			{
				// One-shot zone: destroyed after the first qualifying entry.
				TimeManager.Instance.Set(Timescale, Duration);
				Destroy(gameObject);
			}
		}
	}
}
