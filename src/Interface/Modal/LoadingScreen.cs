/*
 * Shows a modal loading message whose title and spinner are plain fields. Entering resets them to
 * the defaults, and each frame copies them to the Text and Image, so changes made while the screen
 * is shown appear on the next update.
 */
using FullInspector;
using cydarel.Interface;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Interface.Modal
{
    public class LoadingScreen : MenuScreen
    {
        [InspectorCategory("Debug")]
        public string Title;
        [InspectorCategory("Debug")]
        public bool Spinner;
        
        [InspectorCategory("Hierarchy")]
        public Text TitleText;
        [InspectorCategory("Hierarchy")]
        public Image SpinnerImage;
        
        [InspectorCategory("Setup")]
        public string DefaultTitle = "Loading...";
        [InspectorCategory("Setup")]
        public bool DefaultSpinner = true;
        
        public override void StateEnter()
        {
            base.StateEnter();

            // Resetting here stops a title or spinner set during an earlier showing from carrying
            // over.
            Title = DefaultTitle;
            Spinner = DefaultSpinner;
        }

        public override void StateUpdate()
        {
            base.StateUpdate();

            if (TitleText)
            {
                TitleText.text = Title;
            }

            if (SpinnerImage)
            {
                SpinnerImage.enabled = Spinner;
            }
        }
    }
}
