// Stand-in for Unity's Canvas: the root of a UI tree and its sorting. A root canvas in screen space
// fills the screen: an overlay canvas is laid out in pixels (one unit per pixel at scale 1), a
// camera canvas sits planeDistance in front of its camera and fills that camera's view.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField]
        private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;

        [SerializeField]
        private Camera m_Camera;

        [SerializeField]
        private float m_PlaneDistance = 100f;

        [SerializeField]
        private float m_ScaleFactor = 1f;

        [SerializeField]
        private bool m_OverrideSorting;

        [SerializeField]
        private int m_SortingLayerID;

        [SerializeField]
        private int m_SortingOrder;

        public RenderMode renderMode
        {
            get { return m_RenderMode; }
            set { m_RenderMode = value; }
        }

        /// <summary>The camera a ScreenSpaceCamera canvas is shown by.</summary>
        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

        /// <summary>A nested canvas draws with its own sorting only when this is set.</summary>
        public bool overrideSorting
        {
            get { return m_OverrideSorting; }
            set { m_OverrideSorting = value; }
        }

        public int sortingLayerID
        {
            get { return m_SortingLayerID; }
            set { m_SortingLayerID = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        /// <summary>True when no canvas sits above this one.</summary>
        public bool isRootCanvas
        {
            get
            {
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    if (t.GetComponent<Canvas>() != null)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Places a root screen-space canvas over the screen, as Unity does before drawing. The
        /// stand-in does it when canvas coordinates are asked for (RectTransformUtility).
        /// </summary>
        internal void PlaceOnScreen()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null || m_RenderMode == RenderMode.WorldSpace || !isRootCanvas)
            {
                return;
            }
            Camera cam = m_RenderMode == RenderMode.ScreenSpaceCamera ? m_Camera : null;
            float width = cam != null ? cam.pixelWidth : Screen.width;
            float height = cam != null ? cam.pixelHeight : Screen.height;

            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(width / m_ScaleFactor, height / m_ScaleFactor);

            float worldScale;
            if (cam == null)
            {
                rt.position = new Vector3(width * 0.5f, height * 0.5f, 0f);
                rt.rotation = Quaternion.identity;
                worldScale = m_ScaleFactor;
            }
            else
            {
                Transform camTransform = cam.transform;
                rt.position = camTransform.position + camTransform.forward * m_PlaneDistance;
                rt.rotation = camTransform.rotation;
                // World size of one screen pixel at the canvas plane, times pixels per unit.
                float viewHeight = 2f * m_PlaneDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
                worldScale = viewHeight / height * m_ScaleFactor;
            }
            Vector3 parentScale = rt.parent != null ? rt.parent.lossyScale : Vector3.one;
            rt.localScale = new Vector3(
                parentScale.x != 0f ? worldScale / parentScale.x : worldScale,
                parentScale.y != 0f ? worldScale / parentScale.y : worldScale,
                parentScale.z != 0f ? worldScale / parentScale.z : worldScale);
        }
    }
}
