/*
 * Loose litter whose rigidbody is pushed away from any collider on TriggerLayers that triggers it.
 */
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Props
{
	public class Litter : MonoBehaviour
	{
		[InspectorCategory("Setup")]
		public LayerMask TriggerLayers;
		[InspectorCategory("Setup")]
		public float Force;
		
		private Rigidbody rigidbody;

		protected void Awake()
		{
			this.rigidbody = this.GetComponentInChildren<Rigidbody>();
		}

		void OnTriggerEnter(Collider collider)
		{
			// OR-ing the layer bit leaves the mask unchanged only if that layer is already in it.
			if (this.TriggerLayers == (this.TriggerLayers | (1 << collider.gameObject.layer))) 
			{
				this.rigidbody.AddExplosionForce(this.Force, collider.transform.position, 10, -5);
			}
		}
	}
}
