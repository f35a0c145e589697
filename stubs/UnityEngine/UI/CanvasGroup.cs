// Stand-in for Unity's CanvasGroup: interactability for a whole UI subtree; Selectables below a
// non-interactable group do not take input.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        [SerializeField]
        private bool m_IgnoreParentGroups;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>When true, the groups above this one do not affect its subtree.</summary>
        public bool ignoreParentGroups
        {
            get { return m_IgnoreParentGroups; }
            set { m_IgnoreParentGroups = value; }
        }
    }
}
