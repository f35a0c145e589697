/*
 * Fires a rate-limited hitscan shot from the barrel tip along this object's forward axis. It
 * applies hit effects, force, car damage or pedestrian death to the nearest PenetrateCount hits on
 * BlockLayers, then plays the sound, muzzle flash and a tracer. CanHit reuses the same origin and
 * layers for a line-of-sight test.
 */
using System.Collections.Generic;
using Crossing.Effects;
using Crossing.Levels.Traffic;
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Pedestrians
{
	public class Weapon : MonoBehaviour
	{
		public float Damage;
		public float RateOfFire;
		public float MaxDistance;
		public int PenetrateCount;
		public LayerMask BlockLayers;
		public float Force = 50000;
		public Vector3 BarrelTipOffset;

		private float lastShootTime;
		private AudioSource audio;

		private void Start()
		{
			lastShootTime = float.MinValue;
			this.audio = this.GetComponent<AudioSource>();
		}

		public void Shoot(Pedestrian shooter)
		{
			// RateOfFire 4 gives a 0.25 s interval; 0 gives infinity, so no shot passes the check
			// below.
			var interval = 1/this.RateOfFire;
			if (Time.time - this.lastShootTime < interval) return;
			this.lastShootTime = Time.time;

			var origin = this.transform.TransformPoint(this.BarrelTipOffset);
			var ray = new Ray(origin, this.transform.forward);
			// RaycastAll returns hits in no set order, so they are sorted nearest first.
			var all = new List<RaycastHit>(Physics.RaycastAll(ray, this.MaxDistance, this.BlockLayers));
			all.Sort((a, b) => a.distance.CompareTo(b.distance));

			float tracerDistance = 0;

			if (all.Count > 0) 
			{
				// A hit on the shooter still uses up one of these slots.
				for (int i = 0; i < Mathf.Min(this.PenetrateCount, all.Count); i++) 
				{
					var hit = all[i];
					// Ends as the last processed hit's distance, or 0 with no hits, and sets the
					// tracer length.
					tracerDistance = Mathf.Max(hit.distance, tracerDistance);

					EffectsFactory.SpawnHit(hit.point, Quaternion.LookRotation(hit.normal));

					if (hit.rigidbody) 
					{
						hit.rigidbody.AddForceAtPosition(-hit.normal*this.Force, hit.point);
					}

					var car = hit.collider.GetComponentInParent<Car>();
					if (car) 
					{
						car.AddDamage(this.Damage);
					}

					var ped = hit.collider.GetComponentInParent<Pedestrian>();
					if (ped && ped != shooter) 
					{
						ped.Die();
					}
				}
			}

			if (this.audio) 
			{
				this.audio.Play();
			}
			EffectsFactory.SpawnMuzzleFlash(origin, this.transform.rotation);
			EffectsFactory.SpawnBullet(origin, this.transform.rotation, tracerDistance);
		}

		public bool CanHit(Transform target)
		{
			var origin = this.transform.TransformPoint(this.BarrelTipOffset);
			var delta = target.position - origin;
			var distance = (delta).magnitude;
			var dir = (delta).normalized;
			// Line of sight holds only when no BlockLayers collider lies between the barrel tip
			// and the target's position.
			var hit = Physics.Raycast(origin, dir, distance, this.BlockLayers);
			return !hit;
		}

		private void OnDrawGizmos()
		{
			var origin = this.transform.TransformPoint(this.BarrelTipOffset);
			Gizmos.DrawLine(origin, origin+this.transform.forward*this.MaxDistance);
		}
	}
}
