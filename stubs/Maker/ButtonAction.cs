// Stand-in for the maker's cydarel.Interface.Buttons.ButtonAction: a behaviour that finds the
// Button on its GameObject (adding one when missing, as RequireComponent would) and routes the
// button's clicks to OnClick.
using UnityEngine;
using UnityEngine.UI;

namespace cydarel.Interface.Buttons
{
    public abstract class ButtonAction : MonoBehaviour
    {
        /// <summary>
        /// The button whose clicks call OnClick; found on this GameObject in Awake when not set.
        /// </summary>
        public Button Button;

        protected virtual void Awake()
        {
            if (Button == null)
            {
                Button = GetComponent<Button>();
            }
            if (Button == null)
            {
                Button = gameObject.AddComponent<Button>();
            }
            Button.onClick.AddListener(OnClick);
        }

        /// <summary>
        /// Called when the button is clicked.
        /// </summary>
        protected abstract void OnClick();
    }
}
