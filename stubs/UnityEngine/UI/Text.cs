// Stand-in for Unity's UI Text: a label holding a string in its colour. Nothing is drawn; the host
// reads the text to show what is on screen.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string m_Text = string.Empty;

        /// <summary>The shown string; null is stored as empty, as in Unity.</summary>
        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }
}
