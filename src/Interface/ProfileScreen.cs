/*
 * Profile screen that shows the account username and an editable display name, refilled from the
 * main service on each entry. Pressing Back saves the typed name and then refreshes the service.
 * Only after both calls settle does it return to MainScreen.
 */
using FullInspector;
using cydarel.Interface;
using Crossing.Services;
using SA.Analytics.Google;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Interface
{
    public class ProfileScreen : BaseMenuScreen
    {
        [InspectorCategory("Hierarchy")] public Button BackButton;
        [InspectorCategory("Hierarchy")] public Text UsernameText;
        [InspectorCategory("Hierarchy")] public InputField DisplayNameInput;

        [InspectorCategory("Hierarchy")] public Text SavingText;

        public override void Initialize(Menu menu)
        {
            base.Initialize(menu);

            this.BackButton.onClick.AddListener(() =>
            {
                // The button stays disabled and the saving label stays visible until both calls
                // settle. Finally runs whether a call succeeds or fails, so the screen is left
                // even if the rename fails.
                this.BackButton.interactable = false;
                this.SavingText.enabled = true;
                ServiceManager.Instance.MainService.ChangeDisplayName(this.DisplayNameInput.text).Finally(() =>
                {
                    ServiceManager.Instance.MainService.RefreshService().Finally(() =>
                    {
                        this.SavingText.enabled = false;
                        this.BackButton.interactable = true;
                        this.Menu.ChangeScreen<MainScreen>(true);
                    });
                });
            });
        }

        public override void StateEnter()
        {
            base.StateEnter();

            Manager.Client.SendScreenHit("profile");

            // Reset on every entry so the label starts hidden.
            this.SavingText.enabled = false;

            this.UsernameText.text = ServiceManager.Instance.MainService.Username;
            // Both fields are refilled from the service on each entry, which discards any unsaved
            // edit from an earlier visit.
            this.DisplayNameInput.text = ServiceManager.Instance.MainService.DisplayName;
        }
    }
}
