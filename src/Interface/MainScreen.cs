/*
 * Runs the main menu: buttons open the levels or profile screens and external pages, a popup plays
 * tween flows until its button is pressed once, and each frame the screen copies data-service
 * values into the link and update buttons. Initialize wires the listeners and caches the button
 * labels, so it has to run before StateUpdate, which writes to those labels. Per frame, the
 * profile button follows whether the main service is active, and the update panel appears once the
 * app version is found older than the service's CurrentVersion. Forward input also starts play
 * when no transition is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crossing.Services;
using FullInspector;
using cydarel.Interface;
using cydarel.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Interface
{
    public class MainScreen : BaseMenuScreen
    {
        [InspectorCategory("Tweens")]
        public List<GoTweenSetup> PopupEnterTweens = new List<GoTweenSetup>();
        [InspectorCategory("Tweens")]
        public List<GoTweenSetup> PopupExitTweens = new List<GoTweenSetup>();

        [InspectorCategory("Hierarchy")]
        public Text DebugText;
        [InspectorCategory("Hierarchy")]
        public Button PlayButton;
        [InspectorCategory("Hierarchy")]
        public Button ProfileButton;
        [InspectorCategory("Hierarchy")]
        public Button LinkButton;
        [InspectorCategory("Hierarchy")]
        public GameObject UpdateParent;
        [InspectorCategory("Hierarchy")]
        public Button UpdateButton;
        [InspectorCategory("Hierarchy")]
        public Button PopupButton;
        [InspectorCategory("Hierarchy")]
        public Image PopupBackground;

        [InspectorCategory("Setup")]
        public string LinkButtonLoadingTitle = "Loading...";
        [InspectorCategory("Setup")]
        public string LinkButtonDefaultTitle = "studio.example";
        [InspectorCategory("Setup")]
        public string LinkButtonDefaultUrl = "http://studio.example";

        /// <summary>
        /// Current link target. It holds the defaults until the data service supplies values, and
        /// the link button listener reads it at click time.
        /// </summary>
        private Text linkButtonText;
        private string linkButtonTitle;
        private string linkButtonUrl;

        private Text updateButtonText;
        private string updateButtonTitle;
        private string updateButtonUrl;

        /// <summary>
        /// StateUpdate only compares versions while this is null, so the result is computed once
        /// and then reused.
        /// </summary>
        private bool? needsUpdate;
        
        public override void Initialize(cydarel.Interface.Menu menu)
        {
            base.Initialize(menu);
            
            if (PlayButton)
            {
                PlayButton.onClick.AddListener(() =>
                {
                    Play();
                });
            }

            if (ProfileButton)
            {
                ProfileButton.onClick.AddListener(() =>
                {
                    Menu.ChangeScreen<ProfileScreen>(true);
                });
            }

            // Defaults are set before any data arrives, so a click before the first StateUpdate
            // still has a URL to open.
            linkButtonTitle = LinkButtonDefaultTitle;
            linkButtonUrl = LinkButtonDefaultUrl;

            if (LinkButton)
            {
                linkButtonText = LinkButton.GetComponentInChildren<Text>();
                LinkButton.onClick.AddListener(() =>
                {
                    Application.OpenURL(linkButtonUrl);
                });
            }

            if (UpdateButton)
            {
                updateButtonText = UpdateButton.GetComponentInChildren<Text>();
                UpdateButton.onClick.AddListener(() =>
                {
                    Application.OpenURL(updateButtonUrl);
                });
            }

            // The popup background starts hidden and is shown only when the stored flag read below
            // is false.
            if (PopupBackground)
            {
                PopupBackground.enabled = false;
            }
            
            // The flag is read once here, so the popup appears at most once per Initialize, and it
            // no longer appears after the popup button has stored true.
            var gdpr = LocalStore.Get<bool>("gdpr", false);
            
            if (!gdpr)
            {
                if (PopupBackground)
                {
                    PopupBackground.enabled = true;
                }
                
                var enterFlowConfig = new GoTweenCollectionConfig();
                enterFlowConfig.setUpdateType(UpdateType);
                var startingFlow = new GoTweenFlow(enterFlowConfig);

                // Each setup's tweens are inserted at their own delay, so the flow plays them all
                // on one timeline.
                foreach (var setup in PopupEnterTweens)
                {
                    var tweens = setup.CreateTweens();
                    tweens.ForEach(t => startingFlow.insert(t.delay, t));
                };

                Go.addTween(startingFlow);
                startingFlow.play();

                // The exit flow is built now, but it is only added to Go and played when the popup
                // button is clicked.
                var exitFlowConfig = new GoTweenCollectionConfig();
                exitFlowConfig.setUpdateType(UpdateType);
                var endingFlow = new GoTweenFlow(exitFlowConfig);

                foreach (var setup in PopupExitTweens)
                {
                    var tweens = setup.CreateTweens();
                    tweens.ForEach(t => endingFlow.insert(t.delay, t));
                };

                if (PopupButton)
                {
                    PopupButton.onClick.AddListener(() =>
                    {
                        LocalStore.Set("gdpr", true);
                        Go.addTween(endingFlow);
                        endingFlow.play();
                        // Disabling the button stops a second click from replaying the exit flow
                        // and storing the flag again.
                        PopupButton.interactable = false;

                        if (PopupBackground)
                        {
                            PopupBackground.enabled = false;
                        }
                    });
                }
            }
        }

        public override void StateReady()
        {
            base.StateReady();
        }

        public override void StateEnter()
        {
            base.StateEnter();
            
            // Analytics
            SA.Analytics.Google.Manager.Client.SendScreenHit("main");

            // Restores the device's own sleep timeout while this menu is shown.
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }

        public override void StateUpdate()
        {
            base.StateUpdate();

            if (ProfileButton)
            {
                // Profile is reachable only while a main service exists and reports itself active.
                ProfileButton.interactable = ServiceManager.Instance.MainService != null && ServiceManager.Instance.MainService.IsActive();
            }

            if (UpdateParent)
            {
                if (needsUpdate == null && ServiceManager.Instance.DataService != null)
                {
                    // Only three-part "major.minor.patch" strings of whole numbers are compared;
                    // any other shape leaves needsUpdate null, so it is retried every frame and the
                    // update panel stays hidden.
                    var arrayVersion = Application.version.Split('.');
                    var arrayDataVersion = ServiceManager.Instance.DataService.CurrentVersion.Split('.');

                    if (arrayVersion.Length == 3 && arrayDataVersion.Length == 3 && arrayVersion.Concat(arrayDataVersion).All(part => int.TryParse(part, out _)))
                    {
                        var major = arrayVersion.Length > 0 ? int.Parse(arrayVersion[0]) : 0;
                        var minor = arrayVersion.Length > 1 ? int.Parse(arrayVersion[1]) : 0;
                        var patch = arrayVersion.Length > 2 ? int.Parse(arrayVersion[2]) : 0;

                        // Each part gets a 1024-wide slot so the three parts compare as one
                        // number, e.g. 1.2.3 gives 1*1048576 + 2*1024 + 3 = 1050627.
                        var version = major * 1024L * 1024L + minor * 1024L + patch;

                        var dataMajor = arrayDataVersion.Length > 0 ? int.Parse(arrayDataVersion[0]) : 0;
                        var dataMinor = arrayDataVersion.Length > 1 ? int.Parse(arrayDataVersion[1]) : 0;
                        var dataPatch = arrayDataVersion.Length > 2 ? int.Parse(arrayDataVersion[2]) : 0;

                        var dataVersion = dataMajor * 1024L * 1024L + dataMinor * 1024L + dataPatch;

                        // True when the installed version is lower, e.g. 1.2.3 (1050627) against
                        // 1.3.0 (1051648).
                        needsUpdate = version < dataVersion;
                    }
                }

                // The panel also needs a non-empty title and URL, and both are only filled in once
                // DataService exists.
                UpdateParent.SetActive(needsUpdate != null && needsUpdate.Value && !string.IsNullOrEmpty(updateButtonTitle) && !string.IsNullOrEmpty(updateButtonUrl));
            }

            if (ServiceManager.Instance.DataService != null)
            {
                linkButtonTitle = ServiceManager.Instance.DataService.LinkButtonTitle;
                linkButtonUrl = ServiceManager.Instance.DataService.LinkButtonUrl;
                
                // Empty service strings fall back to the inspector defaults, one field at a time.
                if (linkButtonTitle.Length <= 0)
                {
                    linkButtonTitle = LinkButtonDefaultTitle;
                }

                if (linkButtonUrl.Length <= 0)
                {
                    linkButtonUrl = LinkButtonDefaultUrl;
                }

                updateButtonTitle = ServiceManager.Instance.DataService.UpdateButtonTitle;
                updateButtonUrl = ServiceManager.Instance.DataService.UpdateUrl;
            } 
            else
            {
                // Without the data service the label shows the loading text, the URL keeps its
                // last value, and the button is disabled below.
                linkButtonTitle = LinkButtonLoadingTitle;
            }

            if (LinkButton)
            {
                LinkButton.interactable = ServiceManager.Instance.DataService != null;
                // linkButtonText is cached in Initialize, and the label is rewritten every frame.
                linkButtonText.text = linkButtonTitle;
            }

            if (UpdateButton)
            {
                updateButtonText.text = updateButtonTitle;
            }

            // Forward input acts like the play button, but only while no transition is running.
            if (!InTransition && InputWrapper.Instance.Forward) 
            {
                Play();    
            }
        }

        public override void StateExit()
        {
            base.StateExit();
        }

        private void Play()
        {
            Menu.ChangeScreen<LevelsScreen>(true);
        }
    }
}
