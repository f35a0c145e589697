/*
 * Checks whether the object's position lies inside the main camera's viewport, widened by the
 * margins. Once the object has been seen and then stays out of view for longer than Delay, it
 * fires OnDespawn and removes this component. The GameObject itself is not destroyed here.
 */
using UnityEngine;
using FullInspector;
using cydarel.Utilities;
using Crossing.Utility;

namespace Crossing.Levels
{
	public class DespawningObject : MonoBehaviour
	{
		[InspectorCategory("Setup")]
		public float Delay = 10.0f;
		[InspectorCategory("Setup")]
		public float VerticalMargin = 0.01f;
		[InspectorCategory("Setup")]
		public float HorizontalMargin = 0.02f;
		[InspectorCategory("Debug")]
		public bool Visible;
		public SafeEvent OnDespawn = new SafeEvent();

		private float lastVisibleTime;
		private MeshRenderer[] meshRenderers;
		private SkinnedMeshRenderer[] skinnedMeshRenderers;

		protected void Awake()
		{
			meshRenderers = GetComponentsInChildren<MeshRenderer>();
			skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();

			// -1 means "never seen", so an object that starts off screen does not despawn until it
			// has first appeared.
			lastVisibleTime = -1.0f;
			Visible = false;
		}
		private void Update()
		{
			Vector3 viewportPosition = Camera.main.WorldToViewportPoint(transform.position);
			// Viewport coordinates run from 0 to 1; with HorizontalMargin 0.02, any x between
			// -0.02 and 1.02 counts as visible. Only the pivot position is tested.
			Visible = (viewportPosition.x > -HorizontalMargin && viewportPosition.x < (1 + HorizontalMargin) &&
					   viewportPosition.y > -VerticalMargin   && viewportPosition.y < (1 + VerticalMargin));

			if (Visible)
			{
				lastVisibleTime = Time.time;
			}

			// Last seen at 12 s with Delay 10 means the despawn fires on the first frame after 22
			// s.
			if ((lastVisibleTime > 0.0f) && ((Time.time - lastVisibleTime) > Delay))
			{
				OnDespawn.Invoke();
				Destroy(this);
			}
		}
	}
}
