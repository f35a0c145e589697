// Stand-in for Unity's UI Graphic and MaskableGraphic: the base of drawn UI elements, holding the
// vertex colour and the CanvasRenderer that carries the extra tint; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        /// <summary>The element's own colour (the CanvasRenderer's colour multiplies it).</summary>
        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
