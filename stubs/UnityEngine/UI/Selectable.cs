// Stand-in for Unity's UI Selectable: the base of controls the user can operate; a control takes
// input only while it is interactable and no enclosing CanvasGroup blocks interaction.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>
        /// Interactable, and every enabled CanvasGroup above it (up to one that ignores its
        /// parents) allows interaction.
        /// </summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            Transform t = transform;
            while (t != null)
            {
                bool stop = false;
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        stop = true;
                    }
                }
                if (stop)
                {
                    break;
                }
                t = t.parent;
            }
            return true;
        }
    }
}
