/*
 * Draws a straight tracer of length Distance along the local forward axis and fades the alpha of
 * its start colour from 1 to 0 over LifeTime seconds.
 */
using UnityEngine;
using cydarel.Tweening;

namespace Crossing.Effects
{
	public class BulletEffect : MonoBehaviour
	{
		public float Distance = 20.0f;
		public float LifeTime;
		public float amount = 1.0f;

		private LineRenderer line;

		private Vector3[] positions;

		void Awake()
		{
			positions = new Vector3[2];
			positions[0] = Vector3.zero;
			positions[1] = Vector3.forward * Distance;

			line = GetComponentInChildren<LineRenderer>();
			line.SetPositions(positions);
		}

		void Update()
		{
			var amountPerSecond = 1.0f / LifeTime;
			// The fade is linear: with LifeTime 0.5, alpha drops by 2 per second and reaches 0
			// after half a second, and the clamp holds it there.
			amount -= amountPerSecond * Time.deltaTime;
			amount = Mathf.Clamp(amount, 0.0f, 1.0f);
			line.startColor = new Color(line.startColor.r, line.startColor.g, line.startColor.b, amount);
			positions[1] = Vector3.forward * Distance;
			line.SetPositions(positions);
		}

		public void OnFastInstantiate()
		{
			// Restores full opacity so the fade starts over.
			amount = 1.0f;
		}
	}

}
