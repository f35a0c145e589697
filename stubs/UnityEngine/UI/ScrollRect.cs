// Stand-in for Unity's UI ScrollRect: a viewport showing part of a larger content rect;
// horizontalNormalizedPosition reads and moves the content from its left end (0) to its right end (1).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's ScrollRect, this stub handles no dragging or scroll wheel, keeps no velocity
    /// or elasticity, and has no vertical position, scrollbars or onValueChanged event; the stub
    /// itself moves the content only through the horizontalNormalizedPosition setter.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField]
        private RectTransform m_Content;

        [SerializeField]
        private RectTransform m_Viewport;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        private RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : transform as RectTransform; }
        }

        public float horizontalNormalizedPosition
        {
            get
            {
                float viewMin, viewSize, contentMin, contentSize;
                if (!GetHorizontalBounds(out viewMin, out viewSize, out contentMin, out contentSize))
                {
                    return 0f;
                }
                if (contentSize <= viewSize)
                {
                    return viewMin > contentMin ? 1f : 0f;
                }
                return (viewMin - contentMin) / (contentSize - viewSize);
            }
            set
            {
                float viewMin, viewSize, contentMin, contentSize;
                if (!GetHorizontalBounds(out viewMin, out viewSize, out contentMin, out contentSize))
                {
                    return;
                }
                float hiddenLength = contentSize - viewSize;
                float wantedContentMin = viewMin - value * hiddenLength;
                Vector2 anchored = m_Content.anchoredPosition;
                float newX = anchored.x + wantedContentMin - contentMin;
                if (Mathf.Abs(anchored.x - newX) > 0.01f)
                {
                    anchored.x = newX;
                    m_Content.anchoredPosition = anchored;
                }
            }
        }

        /// <summary>The view's and the content's horizontal extent, both in the view's local space.</summary>
        private bool GetHorizontalBounds(out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            viewMin = viewSize = contentMin = contentSize = 0f;
            RectTransform view = viewRect;
            if (m_Content == null || view == null)
            {
                return false;
            }
            Rect viewLocal = view.rect;
            viewMin = viewLocal.xMin;
            viewSize = viewLocal.width;

            Rect c = m_Content.rect;
            float min = float.PositiveInfinity;
            float max = float.NegativeInfinity;
            for (int i = 0; i < 4; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? c.xMax : c.xMin, (i & 2) != 0 ? c.yMax : c.yMin, 0f);
                Vector3 inView = view.InverseTransformPoint(m_Content.TransformPoint(corner));
                min = Mathf.Min(min, inView.x);
                max = Mathf.Max(max, inView.x);
            }
            contentMin = min;
            contentSize = max - min;
            return true;
        }
    }
}
