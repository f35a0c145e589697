using UnityEngine;

namespace Crossing.Levels
{
	public class SlowmoZone : MonoBehaviour
	{
		public LayerMask TriggerLayers;
		public float Timescale;
		/// <summary>
		/// Seconds of slow motion; 0 keeps it until something else sets the time scale.
		/// </summary>
		public float Duration;

		private void OnTriggerEnter(Collider collider)
		{
			// Layer mask test: bit number "layer" must be set in TriggerLayers.
			if ((TriggerLayers.value & (1 << collider.gameObject.layer)) != 0)
			{
				// One-shot zone: destroyed after the first qualifying entry.
				TimeManager.Instance.Set(Timescale, Duration > 0f ? Duration : (float?)null);
				Destroy(gameObject);
			}
		}
	}
}
