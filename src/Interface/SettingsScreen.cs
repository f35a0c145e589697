/*
 * Settings screen where each button toggles or cycles one option when clicked. StateUpdate
 * rewrites the labels on every update from the current values, so a click never has to touch a
 * label. Input type and GIFs live in Settings.Values, quality in QualitySettings, and the
 * analytics flag in the analytics settings. The image-effect buttons only ask the camera to
 * rebuild its effects. Back saves Settings before returning to the previous screen. Each button is
 * optional, and its label Text is found among its children at Initialize.
 */
using System;
using FullInspector;
using cydarel.Interface;
using Crossing.Cameras;
using SA.Analytics.Google;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Interface
{
    public class SettingsScreen : BaseMenuScreen
    {
        [InspectorCategory("Hierarchy")] public Button BackButton;

        /// <summary>
        /// Format strings whose {0} slot is filled with the option's state; for example "GIFS: {0}"
        /// becomes "GIFS: ON".
        /// </summary>
        [InspectorCategory("Setup")] public string InputTypeButtonFormat;
        [InspectorCategory("Setup")] public string EveryplayButtonFormat;
        [InspectorCategory("Setup")] public string GifsButtonFormat;
        [InspectorCategory("Setup")] public string AnalyticsButtonFormat;
        [InspectorCategory("Setup")] public string AntialiasingButtonFormat;
        [InspectorCategory("Setup")] public string AmbientOcclusionButtonFormat;
        [InspectorCategory("Setup")] public string DepthOfFieldButtonFormat;
        [InspectorCategory("Setup")] public string TonemappingButtonFormat;
        [InspectorCategory("Setup")] public string MotionBlurButtonFormat;

        [InspectorCategory("Setup")] public string QualityFormat;

        [InspectorCategory("Hierarchy")] public Button InputTypeButton;
        /// <summary>
        /// Each label is found in its button's children at Initialize and stays null when the
        /// button is missing, which skips its update in StateUpdate.
        /// </summary>
        private Text inputTypeButtonText;

        [InspectorCategory("Hierarchy")] public Button EveryplayButton;
        private Text everyplayButtonText;

        [InspectorCategory("Hierarchy")] public Button GifsButton;
        private Text gifsButtonText;

        [InspectorCategory("Hierarchy")] public Button ShadowQualityButton;
        private Text shadowQualityText;

        [InspectorCategory("Hierarchy")] public Button QualityButton;
        private Text qualityText;

        /// <summary>
        /// Quality level stepped by this screen. It is seeded from the current level at Initialize
        /// and wraps to 0 after the last name.
        /// </summary>
        private int qualityIndex;

        [InspectorCategory("Hierarchy")] public Button AnalyticsButton;
        private Text analyticsText;

        [InspectorCategory("Hierarchy")] public Button AntialiasingButton;
        private Text antialiasingButtonText;

        [InspectorCategory("Hierarchy")] public Button AmbientOcclusionButton;
        private Text ambientOcclusionButtonText;

        [InspectorCategory("Hierarchy")] public Button DepthOfFieldButton;
        private Text depthOfFieldButtonText;

        [InspectorCategory("Hierarchy")] public Button TonemappingButton;
        private Text tonemappingButtonText;

        [InspectorCategory("Hierarchy")] public Button MotionBlurButton;
        private Text motionBlurButtonText;

        public override void Initialize(Menu menu)
        {
            base.Initialize(menu);

            if (this.BackButton)
            {
                // Save is called only from this exit; the toggles change values in memory.
                this.BackButton.onClick.AddListener(() =>
                {
                    Settings.Save();
                    this.Menu.Back();
                });
            }

            if (this.InputTypeButton)
            {
                inputTypeButtonText = InputTypeButton.GetComponentInChildren<Text>();
                InputTypeButton.onClick.AddListener(() =>
                {
                    // Treats InputType as the numbers 0 to count-1 and steps to the next one. With
                    // three names, 2 wraps to 0, and on mobile 0 is then skipped, giving 1.
                    int input = (int) Settings.Values.InputType;
                    int inputTypes = Enum.GetNames(typeof(InputType)).Length;

                    input = (input + 1) % inputTypes;

                    if (Application.isMobilePlatform && input == 0)
                    {
                        input = (input + 1) % inputTypes;
                    }

                    Settings.Values.InputType = (InputType) input;
                });
            }

            if (this.EveryplayButton)
            {
                everyplayButtonText = EveryplayButton.GetComponentInChildren<Text>();
                this.EveryplayButton.onClick.AddListener(() =>
                {
                });
            }

            if (this.GifsButton)
            {
                this.gifsButtonText = this.GifsButton.GetComponentInChildren<Text>();
                this.GifsButton.onClick.AddListener(() => Settings.Values.Gifs = !Settings.Values.Gifs);
            }

            if (this.QualityButton)
            {
                // Read only once here, so a later click steps from this stored value even if the
                // level was changed elsewhere.
                this.qualityIndex = QualitySettings.GetQualityLevel();
                this.qualityText = this.QualityButton.GetComponentInChildren<Text>();

                this.QualityButton.onClick.AddListener(() =>
                {
                    this.qualityIndex++;

                    // With four quality names, index 3 steps to 4 and wraps to 0.
                    if (this.qualityIndex >= QualitySettings.names.Length)
                    {
                        this.qualityIndex = 0;
                    }

                    // Passing true also applies expensive changes, such as antialiasing, at once.
                    QualitySettings.SetQualityLevel(this.qualityIndex, true);

                    // The image effects are rebuilt after every quality change so that they match
                    // the new level.
                    CrossingCamera.Instance.ReinitializeImageEffects();
                });
            }

            if (this.AnalyticsButton)
            {
                this.analyticsText = this.AnalyticsButton.GetComponentInChildren<Text>();
                // Inverts the disabled flag, so the label shows ON while analytics is enabled.
                this.AnalyticsButton.onClick.AddListener(() => GA_Settings.Instance.IsDisabled = !GA_Settings.Instance.IsDisabled);
            }

            if (this.AntialiasingButton)
            {
                this.antialiasingButtonText = this.AntialiasingButton.GetComponentInChildren<Text>();

                // A click only asks the camera to rebuild its image effects.
                this.AntialiasingButton.onClick.AddListener(() => CrossingCamera.Instance.ReinitializeImageEffects());
            }

            if (this.AmbientOcclusionButton)
            {
                this.ambientOcclusionButtonText = this.AmbientOcclusionButton.GetComponentInChildren<Text>();

                this.AmbientOcclusionButton.onClick.AddListener(() => CrossingCamera.Instance.ReinitializeImageEffects());
            }

            if (this.DepthOfFieldButton)
            {
                this.depthOfFieldButtonText = this.DepthOfFieldButton.GetComponentInChildren<Text>();

                this.DepthOfFieldButton.onClick.AddListener(() => CrossingCamera.Instance.ReinitializeImageEffects());
            }

            if (this.TonemappingButton)
            {
                this.tonemappingButtonText = this.TonemappingButton.GetComponentInChildren<Text>();

                this.TonemappingButton.onClick.AddListener(() => CrossingCamera.Instance.ReinitializeImageEffects());
            }

            if (this.MotionBlurButton)
            {
                this.motionBlurButtonText = this.MotionBlurButton.GetComponentInChildren<Text>();

                this.MotionBlurButton.onClick.AddListener(() => CrossingCamera.Instance.ReinitializeImageEffects());
            }
        }

        public override void StateEnter()
        {
            base.StateEnter();

            Manager.Client.SendScreenHit("settings");
       }

        /// <summary>
        /// Runs on every update, so the labels follow changes made anywhere, not only clicks here.
        /// </summary>
        public override void StateUpdate()
        {
            base.StateUpdate();

            if (this.inputTypeButtonText)
            {
                // The enum name is upper-cased into the format slot.
                this.inputTypeButtonText.text = string.Format(this.InputTypeButtonFormat, Settings.Values.InputType.ToString().ToUpperInvariant());
            }

            if (this.everyplayButtonText)
            {
            }

            if (this.gifsButtonText)
            {
                this.gifsButtonText.text = string.Format(this.GifsButtonFormat, Settings.Values.Gifs ? "ON" : "OFF");
            }

            if (this.analyticsText)
            {
                this.analyticsText.text = string.Format(this.AnalyticsButtonFormat, GA_Settings.Instance.IsDisabled ? "OFF" : "ON");
            }

            if (this.qualityText)
            {
                // Reads the live quality level rather than qualityIndex, so the label shows
                // whichever level is actually active.
                string quality = QualitySettings.names[QualitySettings.GetQualityLevel()].ToUpperInvariant();
                this.qualityText.text = string.Format(this.QualityFormat, quality);
            }

            if (this.antialiasingButtonText)
            {
            }

            if (this.ambientOcclusionButtonText)
            {
            }

            if (this.depthOfFieldButtonText)
            {
            }

            if (this.tonemappingButtonText)
            {
            }

            if (this.motionBlurButtonText)
            {
            }
        }
    }
}
