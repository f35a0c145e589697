/*
 * Each frame, copies the main service's display name, the data service's message of the day and
 * the store's currency into their Text fields, skipping any field whose Text or service is
 * missing.
 */
using UnityEngine;
using UnityEngine.UI;
using FullInspector;
using cydarel.Utilities;
using cydarel.Interface;
using Crossing.Services;
using Crossing.Levels;

namespace Crossing.Interface.Social
{
	public class SocialMainScreen : MenuScreen
	{
		[InspectorCategory("Hierarchy")]
		public Text Username;
		[InspectorCategory("Hierarchy")]
		public Text MessageOfTheDay;
		[InspectorCategory("Hierarchy")]
		public Text Currency;
		[InspectorCategory("Setup")]
		public string DefaultCurrencyText;

		public override void StateReady()
		{
			base.StateReady();
		}

		public override void StateUpdate()
		{
			base.StateUpdate();

			// An empty name or message leaves the earlier text in place instead of blanking it.
			if (Username && ServiceManager.Instance.MainService != null && !string.IsNullOrEmpty(ServiceManager.Instance.MainService.DisplayName))
			{
				Username.text = ServiceManager.Instance.MainService.DisplayName;
			}

			if (MessageOfTheDay && ServiceManager.Instance.DataService != null && !string.IsNullOrEmpty(ServiceManager.Instance.DataService.MessageOfTheDay))
			{
				MessageOfTheDay.text = ServiceManager.Instance.DataService.MessageOfTheDay;
			}

			IStoreService store = ServiceManager.Instance.StoreService;
			if (Currency && store != null)
			{
				int amount = store.GetCurrency();

				// Zero or negative amounts show DefaultCurrencyText: 0 shows the default, while 25
				// shows "25".
				if (amount <= 0)
				{
					Currency.text = DefaultCurrencyText;
				}
				else
				{
					Currency.text = amount.ToString();
				}
			}
		}
	}
}
