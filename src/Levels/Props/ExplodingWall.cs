/*
 * Wall that starts intact. Each time the game enters the Level state, it waits Delay seconds,
 * triggers an explosion at ExplosionOffset and swaps its Undamaged object for Damaged.
 */
using System.Collections;
using System.Collections.Generic;
using Crossing.Effects;
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Props
{
	using Crossing.Levels.Generators;
	using Crossing.Levels.Generators.Placeholders;

	public class ExplodingWall : MonoBehaviour
	{
		public GameObject Damaged;
		public GameObject Undamaged;

		public float Delay;
		public Vector3 ExplosionOffset;
		public float ExplosionRadius;
		public float ExplosionForce;
		public float ExplosionDamage;
		public LayerMask ExplosionLayers;

		private void Start()
		{
			this.Damaged.SetActive(false);
			this.Undamaged.SetActive(true);
			StateManager.Instance.OnEnter.AddListener(this.OnStateEnter, true);
		}

		private void Update()
		{
		}

		IEnumerator Sequence()
		{
			yield return new WaitForSeconds(Delay);
			// ExplosionOffset is in this object's local space.
			EffectsFactory.Explosion
			(
					this.transform.TransformPoint(this.ExplosionOffset), 
					this.ExplosionRadius, this.ExplosionForce, this.ExplosionDamage, 
					this.ExplosionLayers
				);
			this.Damaged.SetActive(true);
			this.Undamaged.SetActive(false);
		}

		void OnStateEnter(State state)
		{
			if (state == State.Level) 
			{
				// Each entry into Level starts another sequence; earlier ones are not stopped.
				this.StartCoroutine(this.Sequence());
			}
		}

		void OnDestroy()
		{
			// Unsubscribes so the state event no longer calls into this destroyed object.
			StateManager.Instance.OnEnter.RemoveListener(this.OnStateEnter);
		}
	}
}
