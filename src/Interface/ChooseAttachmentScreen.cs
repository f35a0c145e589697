/*
 * Lets the player pick a hat for the menu cars from the hats in the part repository plus an empty
 * choice, and buy hats through the store service. StateEnter builds the hat list and the list of
 * level menu cars, then starts ChangeAttachment with the saved choice. Left and Right step through
 * the list and start the same coroutine. ChangeAttachment swaps the hat on every menu car, writes
 * the choice to LevelConfigurator and calls SetScreenState, which sets the buy button's look, the
 * price and which of Buy, Play and Back can be pressed. StateUpdate gates input on those same
 * interactable flags.
 */
namespace Crossing.Interface
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Crossing.Levels.Setup;
	using Crossing.Levels.Traffic;
	using Crossing.Levels.Traffic.Attachments;
	using Crossing.Services;
	using FullInspector;
	using UnityEngine;
	using UnityEngine.UI;

	public class ChooseAttachmentScreen : BaseMenuScreen
	{
		[InspectorCategory("Hierarchy")]
		public Button BackButton;
		[InspectorCategory("Hierarchy")]
		public Button NextButton;
		[InspectorCategory("Hierarchy")]
		public Button PreviousButton;
		[InspectorCategory("Hierarchy")]
		public Button PlayButton;
		[InspectorCategory("Hierarchy")]
		public Text AttachmentNameText;
		[InspectorCategory("Hierarchy")]
		public Text AttachmentDescriptionText;
		[InspectorCategory("Hierarchy")]
		public Button BuyButton;
		/// <summary>
		/// Found among the buy button's children in Initialize. Any of the code that uses them
		/// skips them when they are null.
		/// </summary>
		Text buyButtonText;
		Image buyButtonImage;
		[InspectorCategory("Hierarchy")]
		public Text PriceText;

		[InspectorCategory("Setup")]
		public ButtonSetup UnavailableButtonSetup;
		[InspectorCategory("Setup")]
		public ButtonSetup OwnedButtonSetup;
		[InspectorCategory("Setup")]
		public ButtonSetup AvailableButtonSetup;
		[InspectorCategory("Setup")]
		public ButtonSetup BuyingButtonSetup;
		[InspectorCategory("Setup")]
		public ButtonSetup NotEnoughCoinsButtonSetup;

		[InspectorCategory("Setup")]
		public string EmptyAttachmentName;
		[InspectorCategory("Setup")]
		public string EmptyAttachmentDescription;

		// Local state
		List<Attachment> hatAttachments = new List<Attachment>();
		/// <summary>
		/// Cars on the level spawns that copy every hat change made on the attachment car, so the
		/// level previews match the choice.
		/// </summary>
		List<PlayerMenuCar> levelMenuCars = new List<PlayerMenuCar>();
		/// <summary>
		/// Hats knocked off the attachment car stay in the scene to be tossed around.
		/// ChangeAttachment keeps at most 15 of them by destroying the oldest.
		/// </summary>
		List<Attachment> attachmentHistory = new List<Attachment>();
		/// <summary>
		/// True while ChangeAttachment runs, so Left and Right cannot start a second swap on top of
		/// it.
		/// </summary>
		bool changingAttachments = false;
		PlayerMenuCar attachmentMenuCar;

		/// <summary>
		/// Time.time of the last accepted Left or Right. It sets the 0.2 second gap between
		/// changes.
		/// </summary>
		float lastChange;

		public override void Initialize(cydarel.Interface.Menu menu)
		{
			base.Initialize(menu);


			// Setup button click events
			if (BackButton != null)
			{
				BackButton.onClick.AddListener(() => { this.Back(); });
			}

			if (NextButton != null)
			{
				NextButton.onClick.AddListener(() => { this.Right(); });
			}

			if (PreviousButton != null)
			{
				PreviousButton.onClick.AddListener(() => { this.Left(); });
			}

			if (PlayButton != null)
			{
				PlayButton.onClick.AddListener(() => { this.Play(); });
			}

			if (BuyButton != null)
			{
				// GetComponentInChildren checks the button's own GameObject first, so the Image
				// may be the button's own background.
				this.buyButtonText = BuyButton.GetComponentInChildren<Text>();
				this.buyButtonImage = BuyButton.GetComponentInChildren<Image>();

				BuyButton.onClick.AddListener(() =>
				{
					
					// This is the hat instance on the attachment car, not the repository entry. It
					// is later passed to SetScreenState, which reads its name and store item.
					var currentAttachment = attachmentMenuCar.Attachments[AttachmentSlot.Hat];

					if (currentAttachment == null)
					{
						return;
					}

					if (ServiceManager.Instance.StoreService != null && ServiceManager.Instance.StoreService.IsActive())
					{
						if (this.buyButtonText != null)
						{
							this.buyButtonText.text = BuyingButtonSetup.Text;
						}

						if (this.buyButtonImage != null)
						{
							this.buyButtonImage.color = BuyingButtonSetup.Color;
						}

						// Buy, Play and Back stay disabled until the purchase and the data refresh
						// below have ended and SetScreenState runs again, so the player cannot leave
						// or repeat the purchase mid-transaction.
						if (BuyButton != null) { BuyButton.interactable = false; }
						if (PlayButton != null) { PlayButton.interactable = false; }
						if (BackButton != null) { BackButton.interactable = false; }

						// Finally is used so that the data refresh and SetScreenState follow the
						// purchase whatever its outcome. SetScreenState then works out again from
						// the inventory and currency whether the hat is now owned.
						ServiceManager.Instance.StoreService.PurchaseItem(currentAttachment.StoreItem)
							.Finally(() =>
							{
								if (ServiceManager.Instance.DataService != null)
								{
									ServiceManager.Instance.DataService.RefreshData()
										.Finally(() => { this.SetScreenState(currentAttachment); });
								}
								else
								{
									this.SetScreenState(currentAttachment);
								}
							});
					}
				});
			}
		}

		public override void StateEnter()
		{
			base.StateEnter();

			SA.Analytics.Google.Manager.Client.SendScreenHit("choose attachment");

			// Locate the car
			var attachmentSpawn = PlayerMenuSpawn.Instances.Find((ps) => ps.AttachmentSpawn);
			if (attachmentSpawn != null)
			{
				this.attachmentMenuCar = attachmentSpawn.Car;
			}

			// Gather level menu cars
			this.levelMenuCars.Clear();
			this.levelMenuCars.AddRange(
				PlayerMenuSpawn.Instances.FindAll((ps) => ps.LevelSpawn)
				.ConvertAll<PlayerMenuCar>((ps) => ps.Car));

			this.hatAttachments.Clear();

			this.hatAttachments.Add(null);
			this.hatAttachments
				.AddRange(
					PartRepository.Instance.CarAttachments
						.FindAll((a) => a.Slot == AttachmentSlot.Hat));

			this.attachmentHistory.Clear();

			// Make sure an attachment value exists
			if (!LevelConfigurator.Instance.Attachments.ContainsKey(AttachmentSlot.Hat))
			{
				LevelConfigurator.Instance.Attachments.Add(AttachmentSlot.Hat, null);
			}

			// Start attachment coroutine
			this.StartCoroutine(this.ChangeAttachment(AttachmentSlot.Hat, LevelConfigurator.Instance.Attachments[AttachmentSlot.Hat]));
		}

		public override void StateUpdate()
		{
			base.StateUpdate();

			if (!this.InTransition)
			{
				// The checks run in priority order, so at most one action fires per frame. Testing
				// interactable keeps input from doing what a disabled button would not.
				if (InputWrapper.Instance.Forward && PlayButton.interactable)
				{
					Play();
				}
				else if (InputWrapper.Instance.Back && BackButton.interactable)
				{
					Back();
				}
				else if (InputWrapper.Instance.Left && PreviousButton.interactable)
				{
					Left();
				}
				else if (InputWrapper.Instance.Right && NextButton.interactable)
				{
					Right();
				}
			}
		}

		/// <summary>
		/// Coroutine that changes an attachment.
		/// </summary>
		IEnumerator ChangeAttachment(AttachmentSlot slot, Attachment attachment)
		{
			this.changingAttachments = true;

			Attachment previousAttachment = null;

			// Remove the current attachment from the menu car
			previousAttachment = attachmentMenuCar.DetachAttachment(slot);
			// Add to history
			if (previousAttachment)
			{
				attachmentHistory.Add(previousAttachment);
			}

			// Apply force to it
			if (previousAttachment && previousAttachment.Rigidbody)
			{
				// Impulse of 12 along a random mix of the car's forward and up directions. Both
				// weights are in 0 to 1, so the hat always flies forward and/or upward, never
				// backward or down.
				previousAttachment.Rigidbody.AddForce(
					(attachmentMenuCar.transform.forward * UnityEngine.Random.value +
					attachmentMenuCar.transform.up * UnityEngine.Random.value).normalized * 12f, ForceMode.Impulse);

				previousAttachment.Rigidbody.AddRelativeTorque(UnityEngine.Random.insideUnitSphere * 5000f);
			}

			// Older knocked-off hats get a small explosion impulse from the car, so they scatter
			// each time a new one is thrown.
			foreach (var a in attachmentHistory)
			{
				if (a != previousAttachment && a.Rigidbody)
				{
					a.Rigidbody.AddExplosionForce(10f, attachmentMenuCar.transform.position, 5f, 1f, ForceMode.Impulse);
				}
			}

			// Remove the removed attachment from the menu level cars
			foreach (var lvlCar in levelMenuCars)
			{
				// Get the current attachment
				var prAttachment = lvlCar.DetachAttachment(AttachmentSlot.Hat);

				// Remove it
				if (prAttachment)
				{
					UnityEngine.Object.Destroy(prAttachment.gameObject);
				}
			}

			// Gives the thrown hat a moment to clear the car before the new one appears. Left and
			// Right use the same 0.2 second debounce.
			yield return new WaitForSeconds(0.2f);

			// A null attachment leaves the slot empty, which is the "no hat" choice.
			attachmentMenuCar.CreateAttachment(slot, attachment);

			foreach (var lvlCar in levelMenuCars)
			{
				lvlCar.CreateAttachment(slot, attachment);
			}

			// Waits a frame so the created attachments are in place before the car's Attachments
			// entry is read.
			yield return new WaitForEndOfFrame();

			Attachment instance = null;

			if (attachmentMenuCar.Attachments.ContainsKey(slot))
			{
				instance = attachmentMenuCar.Attachments[slot];
			}

			// Stores the list entry, not the car's instance, as the choice the levels will use.
			if (!LevelConfigurator.Instance.Attachments.ContainsKey(slot))
			{
				LevelConfigurator.Instance.Attachments.Add(slot, attachment);
			}
			else
			{
				LevelConfigurator.Instance.Attachments[slot] = attachment;
			}

			SetScreenState(instance);

			// One hat is added at most per call, so removing one oldest entry keeps the history at
			// 15 or fewer. For example, the 16th entry causes entry 0 to be destroyed.
			if (attachmentHistory.Count > 15)
			{
				var hAttachment = attachmentHistory[0];
				attachmentHistory.RemoveAt(0);

				if (hAttachment)
				{
					UnityEngine.Object.Destroy(hAttachment.gameObject);
				}
			}

			this.changingAttachments = false;
		}

		/// <summary>
		/// Sets the buy button's text and colour, the price, and which buttons can be pressed. Null
		/// means no hat: Play allowed, nothing to buy. A hat with no store item, or with the store
		/// inactive, is shown as unavailable and blocks Play. An owned hat allows Play. An unowned
		/// hat blocks Play, and Buy is enabled only if the currency covers the price. Back is
		/// re-enabled in every case, which ends the lock set by the buy handler.
		/// </summary>
		void SetScreenState(Attachment instance)
		{
			var service = ServiceManager.Instance.StoreService;

			if (!instance)
			{

				if (this.AttachmentNameText != null)
				{
					this.AttachmentNameText.text = EmptyAttachmentName;
				}

				if (this.AttachmentDescriptionText != null)
				{
					this.AttachmentDescriptionText.text = EmptyAttachmentDescription;
				}

				if (this.buyButtonText != null)
				{
					this.buyButtonText.text = OwnedButtonSetup.Text;
				}

				if (this.buyButtonImage != null)
				{
					this.buyButtonImage.color = OwnedButtonSetup.Color;
				}

				if (BuyButton != null) { BuyButton.interactable = false; }

				if (this.PriceText != null)
				{
					this.PriceText.text = "-";
				}

				if (PlayButton != null) { PlayButton.interactable = true; }
				if (BackButton != null) { BackButton.interactable = true; }
			}
			else if (instance)
			{
				if (this.AttachmentNameText != null)
				{
					this.AttachmentNameText.text = instance.Name;
				}

				if (this.AttachmentDescriptionText != null)
				{
					this.AttachmentDescriptionText.text = instance.Description;
				}

				// Unavailable for purchase
				var isActive = instance.StoreItem != null && service != null && service.IsActive();
				if (!isActive)
				{
					if (this.buyButtonText != null)
					{
						this.buyButtonText.text = UnavailableButtonSetup.Text;
					}

					if (this.buyButtonImage != null)
					{
						this.buyButtonImage.color = UnavailableButtonSetup.Color;
					}

					if (BuyButton != null) { BuyButton.interactable = false; }

					if (this.PriceText != null)
					{
						this.PriceText.text = "-";
					}

					if (PlayButton != null) { PlayButton.interactable = false; }
					if (BackButton != null) { BackButton.interactable = true; }
				}
				else if (isActive)
				{
					// Get whether item has been bought
					var boughtItem = LocalStore.Inventory.Contains(instance.StoreItemId);

					if (boughtItem)
					{
						// Make buy button set to Owned
						if (this.buyButtonText != null)
						{
							this.buyButtonText.text = OwnedButtonSetup.Text;
						}

						if (this.buyButtonImage != null)
						{
							this.buyButtonImage.color = OwnedButtonSetup.Color;
						}

						if (BuyButton != null) { BuyButton.interactable = false; }

						if (this.PriceText != null)
						{
							this.PriceText.text = "-";
						}

						if (PlayButton != null) { PlayButton.interactable = true; }
						if (BackButton != null) { BackButton.interactable = true; }
					}
					else if (!boughtItem)
					{
						// For example, with a price of 100, a currency of 99 shows the
						// not-enough-coins setup, while 100 or more enables Buy.
						var currency = service.GetCurrency();

						// Not enough coins
						if (currency < instance.StoreItem.VirtualCurrencyPrice)
						{
							if (this.buyButtonText != null)
							{
								this.buyButtonText.text = NotEnoughCoinsButtonSetup.Text;
							}

							if (this.buyButtonImage != null)
							{
								this.buyButtonImage.color = NotEnoughCoinsButtonSetup.Color;
							}

							if (BuyButton != null) { BuyButton.interactable = false; }


							if (this.PriceText != null)
							{
								this.PriceText.text = instance.StoreItem.VirtualCurrencyPrice.ToString();
							}

							if (PlayButton != null) { PlayButton.interactable = false; }
							if (BackButton != null) { BackButton.interactable = true; }
						}
						else if (currency >= instance.StoreItem.VirtualCurrencyPrice)
						{
							if (this.buyButtonText != null)
							{
								this.buyButtonText.text = AvailableButtonSetup.Text;
							}

							if (this.buyButtonImage != null)
							{
								this.buyButtonImage.color = AvailableButtonSetup.Color;
							}

							if (BuyButton != null) { BuyButton.interactable = true; }

							if (this.PriceText != null)
							{
								this.PriceText.text = instance.StoreItem.VirtualCurrencyPrice.ToString();
							}

							if (PlayButton != null) { PlayButton.interactable = false; }
							if (BackButton != null) { BackButton.interactable = true; }
						}
					}
				}
			}
		}

		void Play()
		{
			// Play and Back both go to LevelsScreen. The choice was already saved by
			// ChangeAttachment.
			GameMenu.Instance.ChangeScreen<LevelsScreen>(true);
		}

		void Back()
		{
			// A hat left on show that Play would not allow is not kept for the levels.
			if (PlayButton != null && !PlayButton.interactable)
			{
				LevelConfigurator.Instance.Attachments[AttachmentSlot.Hat] = null;
			}

			GameMenu.Instance.ChangeScreen<LevelsScreen>(true);
		}

		void Right()
		{
			// Ignores a change within 0.2 seconds of the last one, so a held or repeated input
			// cannot queue swaps faster than the coroutine's delay.
			if ((Time.time - this.lastChange) < 0.2f)
			{
				return;
			}

			if (this.changingAttachments)
			{
				return;
			}

			this.lastChange = Time.time;

			// Determine current attachment
			Attachment currentAttachment = null;

			if (attachmentMenuCar.Attachments.ContainsKey(AttachmentSlot.Hat))
			{
				currentAttachment = attachmentMenuCar.Attachments[AttachmentSlot.Hat];
			}

			// Find it in the hat attachment list
			var index = this.hatAttachments.FindIndex((a) => a == currentAttachment || (currentAttachment && a && a.Name == currentAttachment.Name));

			// Find next attachment in the list
			index = ((index + 1) % this.hatAttachments.Count);

			// Run the coroutine
			this.StartCoroutine(this.ChangeAttachment(AttachmentSlot.Hat, this.hatAttachments[index]));
		}

		void Left()
		{
			if ((Time.time - this.lastChange) < 0.2f)
			{
				return;
			}

			if (this.changingAttachments)
			{
				return;
			}

			this.lastChange = Time.time;

			// Determine current attachment
			Attachment currentAttachment = null;

			if (attachmentMenuCar.Attachments.ContainsKey(AttachmentSlot.Hat))
			{
				currentAttachment = attachmentMenuCar.Attachments[AttachmentSlot.Hat];
			}

			// Find it in the hat attachment list
			var index = this.hatAttachments.FindIndex((a) => a == currentAttachment || (currentAttachment && a && a.Name == currentAttachment.Name));

			// Find previous attachment in the list
			index = ((index - 1 + this.hatAttachments.Count) % this.hatAttachments.Count);

			// Run the coroutine
			this.StartCoroutine(this.ChangeAttachment(AttachmentSlot.Hat, this.hatAttachments[index]));
		}
	}
}
