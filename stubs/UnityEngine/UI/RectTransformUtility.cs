// Stand-in for Unity's RectTransformUtility: maps between world points, screen pixels and points
// in a RectTransform's plane. A null camera means a screen-space-overlay canvas, whose units are pixels.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>The screen pixel of a world point; without a camera the point is already in pixels.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
            {
                return new Vector2(worldPoint.x, worldPoint.y);
            }
            Vector3 screen = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(screen.x, screen.y);
        }

        /// <summary>
        /// The point of the rect's plane under a screen pixel, in the rect's local space. False when
        /// the view ray through the pixel does not meet that plane in front of it.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (rect == null)
            {
                return false;
            }
            PlaceRootCanvas(rect);

            Vector3 origin;
            Vector3 direction;
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, 0f));
                origin = ray.origin;
                direction = ray.direction;
            }
            else
            {
                origin = new Vector3(screenPoint.x, screenPoint.y, -100f);
                direction = Vector3.forward;
            }

            // Plane through the rect's position, facing along its back (-z) axis.
            Vector3 normal = rect.rotation * Vector3.back;
            float facing = Vector3.Dot(direction, normal);
            if (Mathf.Abs(facing) < 1e-6f)
            {
                return false;
            }
            float distance = Vector3.Dot(rect.position - origin, normal) / facing;
            if (distance < 0f)
            {
                return false;
            }
            Vector3 worldPoint = origin + direction * distance;
            Vector3 local = rect.InverseTransformPoint(worldPoint);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        /// <summary>Lays out the root screen-space canvas above the rect, as Unity keeps it laid out.</summary>
        private static void PlaceRootCanvas(RectTransform rect)
        {
            Canvas canvas = null;
            for (Transform t = rect; t != null; t = t.parent)
            {
                Canvas c = t.GetComponent<Canvas>();
                if (c != null)
                {
                    canvas = c;
                }
            }
            if (canvas != null)
            {
                canvas.PlaceOnScreen();
            }
        }
    }
}
