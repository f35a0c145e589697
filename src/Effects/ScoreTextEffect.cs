/*
 * Formats a ScoreEvent into a label, adding an assist part only when there is an assist score.
 */
using System;
using Crossing.Levels;
using FullInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Effects
{
    public class ScoreTextEffect : MonoBehaviour
    {
        [InspectorCategory("Setup")]
        public string Format;
        [InspectorCategory("Setup")]
        public string AssistFormat;

        private Text text;

        protected void Awake()
        {
            text = GetComponentInChildren<Text>();
        }

        public void Initialize(ScoreEvent scoreEvent)
        {
            // Format takes the score as {0} and the text as {1}; AssistFormat uses the same slots
            // for the assist values and is appended after a space.
            text.text = String.Format(Format, scoreEvent.Score, scoreEvent.Text);

            if (scoreEvent.AssistScore > 0 )
            {
                text.text += " " + String.Format(AssistFormat, scoreEvent.AssistScore, scoreEvent.AssistText);
            }
        }
    }
}
