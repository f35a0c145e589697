/*
 * Points the canvas at the shared UI camera when both exist.
 */
using Crossing.Cameras;
using UnityEngine;

namespace Crossing.Levels.Interface
{
	public class LevelInterface : MonoBehaviour
	{
		Canvas canvas;

		void Awake()
		{
			canvas = GetComponent<Canvas>();
			if (canvas && CrossingCamera.Instance)
			{
				canvas.worldCamera = CrossingCamera.Instance.UICamera;
			}
		}
	}
}
