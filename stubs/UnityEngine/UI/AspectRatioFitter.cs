// Stand-in for Unity's UI AspectRatioFitter: resizes its RectTransform to keep a width/height ratio,
// in the way its aspect mode says (None leaves the rect alone).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Keeps a RectTransform at a width-to-height ratio by its aspect mode; this stub refits only
    /// when enabled and when aspectRatio is set, whereas Unity also refits whenever the rect's own
    /// size changes.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode
        {
            None,
            WidthControlsHeight,
            HeightControlsWidth,
            FitInParent,
            EnvelopeParent
        }

        [SerializeField]
        private AspectMode m_AspectMode = AspectMode.None;

        [SerializeField]
        private float m_AspectRatio = 1f;

        /// <summary>Width divided by height.</summary>
        public float aspectRatio
        {
            get { return m_AspectRatio; }
            set
            {
                m_AspectRatio = value;
                UpdateRect();
            }
        }

        protected virtual void OnEnable()
        {
            UpdateRect();
        }

        private void UpdateRect()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null || m_AspectMode == AspectMode.None || m_AspectRatio <= 0f)
            {
                return;
            }
            switch (m_AspectMode)
            {
                case AspectMode.WidthControlsHeight:
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rt.rect.width / m_AspectRatio);
                    break;
                case AspectMode.HeightControlsWidth:
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rt.rect.height * m_AspectRatio);
                    break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                    RectTransform parent = rt.parent as RectTransform;
                    Vector2 parentSize = parent != null ? parent.rect.size : Vector2.zero;
                    bool heightLimits = parentSize.y * m_AspectRatio < parentSize.x;
                    if (m_AspectMode == AspectMode.EnvelopeParent)
                    {
                        heightLimits = !heightLimits;
                    }
                    Vector2 size = heightLimits
                        ? new Vector2(parentSize.y * m_AspectRatio, parentSize.y)
                        : new Vector2(parentSize.x, parentSize.x / m_AspectRatio);
                    rt.anchorMin = Vector2.zero;
                    rt.anchorMax = Vector2.one;
                    rt.anchoredPosition = Vector2.zero;
                    rt.sizeDelta = size - parentSize;
                    break;
            }
        }
    }
}
