/*
 * Runs the car picker menu. It cycles through the scene's non-copy PlayerMenuCar objects, points
 * the camera at the selected car, and sets the buy, price, next and back controls. Those controls
 * depend on four things: whether the car needs a store item, whether the store service is active,
 * whether that item is in the local inventory, and whether the player's currency covers the price.
 * StateEnter fills the car list and picks a car, so it must run before Left, Right or Next. A
 * purchase locks the buttons until the store data refresh ends, then SetScreenState rebuilds the
 * controls.
 */
using UnityEngine;
using FullInspector;
using Crossing.Levels;
using Crossing.Levels.Traffic;
using cydarel.Tweening;
using SA.Analytics.Google;
using Crossing.Services;
using System.Linq;
using System.Collections.Generic;
using cydarel.Interface;
using Crossing.Cameras;
using Crossing.Levels.Setup;
using UnityEngine.UI;

namespace Crossing.Interface
{
	public class ChooseCarScreen : BaseMenuScreen
	{
		[InspectorCategory("Hierarchy")]
		public Button BackButton;
		[InspectorCategory("Hierarchy")]
		public Button NextButton;
		[InspectorCategory("Hierarchy")]
		public Button LeftButton;
		[InspectorCategory("Hierarchy")]
		public Button RightButton;
		[InspectorCategory("Hierarchy")]
		public Text CarNameText;
		[InspectorCategory("Hierarchy")]
		public Text CarDescriptionText;
		[InspectorCategory("Hierarchy")]
		public Button BuyButton;
		/// <summary>
		/// Found among BuyButton's children in Initialize and left null when BuyButton is unset, so
		/// every use is null-checked.
		/// </summary>
		private Text buyButtonText;
		private Image buyButtonImage;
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

		/// <summary>
		/// Rebuilt on each StateEnter. Its order, as FindObjectsOfType returns it, is the order
		/// Left and Right step through.
		/// </summary>
		private List<PlayerMenuCar> menuCars = new List<PlayerMenuCar> ();
		/// <summary>
		/// Kept between visits to the screen, so returning here shows the last selected car instead
		/// of the default.
		/// </summary>
		private PlayerMenuCar currentMenuCar;
		/// <summary>
		/// Time.time of the last Left or Right change, used to ignore changes closer together than
		/// 0.2 s.
		/// </summary>
		private float lastChange;

		public override void Initialize (Menu menu)
		{
			base.Initialize (menu);

			if (LeftButton) {
				LeftButton.onClick.AddListener (() => {
					Left ();
				});
			}
			if (RightButton) {
				RightButton.onClick.AddListener (() => {
					Right ();
				});
			}
			if (BackButton) {
				BackButton.onClick.AddListener (() => {
					Back ();
				});
			}
			if (NextButton) {
				NextButton.onClick.AddListener (() => {
					Next ();
				});
			}
			if (BuyButton) {
				buyButtonText = BuyButton.GetComponentInChildren<Text> ();
				buyButtonImage = BuyButton.GetComponentInChildren<Image> ();
				// A click does nothing without a selected car or an active store. Otherwise the
				// button shows the Buying setup, and Buy, Next and Back stay locked until
				// SetScreenState runs again.
				BuyButton.onClick.AddListener (() => {
					if (!currentMenuCar) {
						return;
					}
				
					if (ServiceManager.Instance.StoreService != null && ServiceManager.Instance.StoreService.IsActive ()) {
					
						if (buyButtonText) {
							buyButtonText.text = BuyingButtonSetup.Text;
						}
						if (buyButtonImage) {
							buyButtonImage.color = BuyingButtonSetup.Color;
						}
					
						if (BuyButton) {
							BuyButton.interactable = false;
						}
						if (NextButton) {
							NextButton.interactable = false;
						}
						if (BackButton) {
							BackButton.interactable = false;
						}

						// The screen state is rebuilt once the data refresh has ended, whether it
						// succeeded or not, or at once when there is no DataService.
						ServiceManager.Instance.StoreService.PurchaseItem (currentMenuCar.StoreItem).Finally (() => {
							// might fail, always refresh store data
							if (ServiceManager.Instance.DataService != null) {
								ServiceManager.Instance.DataService.RefreshData ().Finally (
									() => {
										SetScreenState ();
									});
							} else {
								SetScreenState ();
							}
						});
					}
				});
			}
		}

		private void SetScreenState ()
		{
			IStoreService storeService = ServiceManager.Instance.StoreService;
			bool active = storeService != null && storeService.IsActive ();

			if (currentMenuCar) {
				// True when the car has a store item id and so has to be bought. An empty id marks
				// a free car.
				bool current = !string.IsNullOrEmpty (currentMenuCar.StoreItemId);
			
				// if this item is the default, disable the buy button and allow the continue
				if (!current) {
				
					if (buyButtonText) {
						buyButtonText.text = OwnedButtonSetup.Text;
					}
					if (buyButtonImage) {
						buyButtonImage.color = OwnedButtonSetup.Color;
					}
				
					if (BuyButton) {
						BuyButton.interactable = false;
					}
					if (PriceText) {
						PriceText.text = "-";
					}
					if (NextButton) {
						NextButton.interactable = true;
					}
					if (BackButton) {
						BackButton.interactable = true;
					}
					
				} else if (current && !active) {
				
					if (buyButtonText) {
						buyButtonText.text = UnavailableButtonSetup.Text;
					}
					if (buyButtonImage) {
						buyButtonImage.color = UnavailableButtonSetup.Color;
					}
				
					if (BuyButton) {
						BuyButton.interactable = false;
					}
					if (PriceText) {
						PriceText.text = "-";
					}
					if (NextButton) {
						NextButton.interactable = true;
					}
					if (BackButton) {
						BackButton.interactable = true;
					}
					
				} else if (current) {
					// Both earlier branches have been ruled out, so this is only reached with the
					// store active.
					if (active) {
						bool purchased = LocalStore.Inventory.Contains (currentMenuCar.StoreItemId);
					
						// if the item isn't default, but is purchased, then allow to continue
						if (purchased) {
						
							if (buyButtonText) {
								buyButtonText.text = OwnedButtonSetup.Text;
							}
							if (buyButtonImage) {
								buyButtonImage.color = OwnedButtonSetup.Color;
							}
						
							if (BuyButton) {
								BuyButton.interactable = false;
							}
							if (PriceText) {
								PriceText.text = "-";
							}
							if (NextButton) {
								NextButton.interactable = true;
							}
							if (BackButton) {
								BackButton.interactable = true;
							}
						
						} else if (!purchased) {
						
							// if the item isn't default and isn't owned, then check to see if the player has enough to purchase it
							int currency = storeService.GetCurrency ();
							// A price of 100 with 80 coins gives the Not Enough Coins setup and a
							// disabled Buy button. With 100 coins or more, Buy is enabled. In both
							// cases the price text reads "100".
							if (currency < currentMenuCar.StoreItem.VirtualCurrencyPrice) {

								if (buyButtonText) {
									buyButtonText.text = NotEnoughCoinsButtonSetup.Text;
								}
								if (buyButtonImage) {
									buyButtonImage.color = NotEnoughCoinsButtonSetup.Color;
								}
							
								if (BuyButton) {
									BuyButton.interactable = false;
								}
								if (PriceText) {
									PriceText.text = currentMenuCar.StoreItem.VirtualCurrencyPrice.ToString ();
								}
								if (NextButton) {
									NextButton.interactable = true;
								}
								if (BackButton) {
									BackButton.interactable = true;
								}
							
							} else if (currency >= currentMenuCar.StoreItem.VirtualCurrencyPrice) {

								if (buyButtonText) {
									buyButtonText.text = AvailableButtonSetup.Text;
								}
								if (buyButtonImage) {
									buyButtonImage.color = AvailableButtonSetup.Color;
								}
							
								if (BuyButton) {
									BuyButton.interactable = true;
								}
								if (PriceText) {
									PriceText.text = currentMenuCar.StoreItem.VirtualCurrencyPrice.ToString ();
								}
								if (NextButton) {
									NextButton.interactable = true;
								}
								if (BackButton) {
									BackButton.interactable = true;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Mirrors the buttons for the input wrapper. The else-if order runs at most one action per
		/// frame, and the interactable checks keep input locked while a purchase is pending.
		/// </summary>
		public override void StateUpdate ()
		{
			base.StateUpdate ();

			if (!InTransition) {
				// gameplay controls
				if (InputWrapper.Instance.Forward && NextButton.interactable) {
					Next ();
				} else if (InputWrapper.Instance.Back && BackButton.interactable) {
					Back ();
				} else if (InputWrapper.Instance.Left && LeftButton.interactable) {
					Left ();
				} else if (InputWrapper.Instance.Right && RightButton.interactable) {
					Right ();
				}
			}
		}

		public override void StateEnter ()
		{
			base.StateEnter ();

			Manager.Client.SendScreenHit ("choose car");

			// Copies are dropped so that each car appears only once in the cycle.
			menuCars = new List<PlayerMenuCar> (FindObjectsOfType<PlayerMenuCar> ());
			menuCars.RemoveAll (mc => mc.Copy);

			PlayerMenuCar pmc = currentMenuCar;
			// On the first visit, the first repository player car becomes the configurator's car.
			// It is matched to a menu car by Name.
			if (!pmc) {
				// see if there is a default player car
				PlayerCar pc = PartRepository.Instance.PlayerCars [0];
				LevelConfigurator.Instance.PlayerCar = pc;
				pmc = menuCars.Find (c => c.Name == pc.Name);
			}

			ChangeCar (pmc);
		}

		private void ChangeCar (PlayerMenuCar menuCar)
		{
			currentMenuCar = menuCar;

			// cause a jerk on the new car
			currentMenuCar.Rigidbody.AddForceAtPosition (Vector3.up * 2, currentMenuCar.transform.position + currentMenuCar.transform.forward, ForceMode.VelocityChange);

			// move the camera to look at the new car
			CrossingCamera.Instance.ChangePosition ("player." + currentMenuCar.Name);

			// update text
			if (CarNameText) {
				CarNameText.text = menuCar.Name;
			}
			if (CarDescriptionText) {
				CarDescriptionText.text = menuCar.Description;
			}

			SetScreenState ();
		}

		private void Left ()
		{
			// Calls within 0.2 s of the last change return early. Held input therefore changes car
			// at most about five times a second.
			if (Time.time - lastChange < 0.2f) {
				return;
			}
			lastChange = Time.time;
			int index = menuCars.IndexOf (currentMenuCar);
			index--;
			// Wraps from the first car to the last.
			if (index < 0) {
				index = menuCars.Count - 1;
			}
			ChangeCar (menuCars [index]);
		}

		private void Right ()
		{
			if (Time.time - lastChange < 0.2f) {
				return;
			}
			lastChange = Time.time;
			int index = menuCars.IndexOf (currentMenuCar);
			// Wraps from the last car to the first. With 3 cars, index 2 becomes (2 + 1) % 3 = 0.
			index = (index + 1) % menuCars.Count;
			ChangeCar (menuCars [index]);
		}

		private void Next ()
		{
			// The analytics event records whichever car is shown, whether it is owned or not.
			Manager.Client.SendEventHit ("game setup", "car", currentMenuCar.Name);

			bool current = !string.IsNullOrEmpty (currentMenuCar.StoreItemId);
			// For a free car the id is empty, and the !current test below lets it through
			// regardless.
			bool purchased = LocalStore.Inventory.Contains (currentMenuCar.StoreItemId);
		
			// if the car is owned purchased or not required for purchase, show it. when play is clicked the player car will be updated
			if (!current || purchased) {
				// Set the current player car.
				LevelConfigurator.Instance.PlayerCar = PartRepository.Instance.PlayerCars.Find (c => c.Name == currentMenuCar.Name);

				// The selected car is only spawned when it is free or owned.
				PlayerMenuSpawn.SpawnCar (currentMenuCar);
			}
		
			// The screen always moves on. For an unowned car, the configurator keeps the player
			// car it already had.
			GameMenu.Instance.ChangeScreen<LevelsScreen> (true);
		}

		private void Back ()
		{
			Menu.ChangeScreen<LevelsScreen> (true);
		}
	}
}
