using UnityEngine;
using UnityEngine.EventSystems;

namespace Crossing.Interface
{
	/// <summary>
	/// On-screen steering strip: while a pointer is held on it, Left or Right is set by which side
	/// of its centre the pointer is on.
	/// </summary>
	public class HorizontalJoystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
	{
		public static HorizontalJoystick Instance;

		/// <summary>
		/// Part of the half width around the centre that steers neither way.
		/// </summary>
		public float DeadZone = 0.1f;

		[Header ("Debug")]
		public bool Left;
		public bool Right;

		private RectTransform rectTransform;
		private Canvas canvas;

		private void Awake ()
		{
			Instance = this;
			rectTransform = GetComponent<RectTransform> ();
			canvas = GetComponentInParent<Canvas> ();
		}

		public void OnPointerDown (PointerEventData eventData)
		{
			Steer (eventData.position);
		}

		public void OnDrag (PointerEventData eventData)
		{
			Steer (eventData.position);
		}

		public void OnPointerUp (PointerEventData eventData)
		{
			Left = false;
			Right = false;
		}

		/// <summary>
		/// Reads the pointer's place across the strip, from -1 at the left edge to 1 at the right
		/// edge.
		/// </summary>
		private void Steer (Vector2 screenPosition)
		{
			if (!rectTransform) {
				return;
			}

			// Overlay canvases have no camera, and a null camera is what the conversion expects
			// for them.
			Camera cam = canvas ? canvas.worldCamera : null;
			Vector2 local;
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle (rectTransform, screenPosition, cam, out local)) {
				return;
			}

			Rect rect = rectTransform.rect;
			float halfWidth = rect.width * 0.5f;
			float x = halfWidth > 0f ? (local.x - rect.center.x) / halfWidth : 0f;

			Right = x > DeadZone;
			Left = x < -DeadZone;
		}

		/// <summary>
		/// A hidden joystick steers neither way, even if it was held when it was hidden.
		/// </summary>
		private void OnDisable ()
		{
			Left = false;
			Right = false;
		}

		private void OnDestroy ()
		{
			if (Instance == this) {
				Instance = null;
			}
		}
	}
}
