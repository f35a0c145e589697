/*
 * Behaviour holding the dispatcher image and an inspector list of intro texts, each with its own
 * duration.
 */
using System.Collections.Generic;
using Crossing.Effects;
using Crossing.Levels.Traffic;
using FullInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Levels.Goals
{
    public class Dispatcher : BaseBehavior
    {
        [InspectorCategory("Setup")] public Image DispatcherImage;
        [InspectorCategory("Intro")] public List<DispatcherText> IntroTexts = new List<DispatcherText>();
    }
}
