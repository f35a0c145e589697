/*
 * Gives a photo-style button a random tilt when it starts. The whole object turns within plus or
 * minus PhotoMaxRotation degrees around the view axis, and its caption turns separately within
 * plus or minus TextMaxRotation.
 */
using System;
using FullInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Interface
{
    public class PhotoButton : BaseBehavior
    {
        [InspectorCategory("Hierarchy")] public Image Image;
        [InspectorCategory("Hierarchy")] public Text Text;

        [InspectorCategory("Setup")] public float PhotoMaxRotation;
        [InspectorCategory("Setup")] public float TextMaxRotation;

        protected Button button;

        protected override void Awake()
        {
            base.Awake();
            // Cached through the protected field for subclasses.
            this.button = GetComponentInChildren<Button>();
        }

        private void Start()
        {
            // With PhotoMaxRotation 10 the tilt falls between -10 and 10 degrees; a setting of 0
            // leaves the object unrotated.
            this.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(-PhotoMaxRotation, PhotoMaxRotation), Vector3.forward);
            this.Text.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(-TextMaxRotation, TextMaxRotation), Vector3.forward);
        }
    }
}
