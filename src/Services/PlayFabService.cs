/*
 * Connects the game to PlayFab for accounts, title data, leaderboards and the store. Each request
 * returns a promise and caches its results in fields, which the synchronous getters read. Login
 * sets Active, which ChangeDisplayName, SubmitScore, AddCoins and PurchaseItem check before
 * calling the server. Login also records the player ID that leaderboard refreshes use to flag the
 * local player. Until a refresh completes, the getters return empty or previous data. Credentials
 * live in LocalStore: Login reads them, registration writes them, and RefreshData updates the
 * username and display name.
 */
using cydarel.Promises;
using System.Collections.Generic;
using Crossing.Levels.Setup;
using FullInspector;
using cydarel;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Crossing.Services
{
	public class PlayFabService : BaseBehavior, IService, IDataService, ILeaderboardService, IStoreService
	{
		#region Leaderboard Properties

		/// <summary>
		/// Maps game leaderboard names to PlayFab statistic names. SubmitScore rejects names
		/// missing from it, and RefreshLeaderboards fetches every entry.
		/// </summary>
		[InspectorCategory("Leaderboards")]
		[ShowInInspector]
		public Dictionary<LeaderboardName, string> LeaderboardMapping { get; private set; }

		#endregion

		#region Store Properties

		/// <summary>
		/// Currency code used for the balance, catalog prices, grants and purchases. A balance or
		/// price lacking this code reads as 0.
		/// </summary>
		[InspectorCategory("Stores")]
		[ShowInInspector]
		public string DefaultCurrencyName;

		/// <summary>
		/// Translates PlayFab catalog item class strings into StoreItemClass. Unmapped classes
		/// become StoreItemClass.None.
		/// </summary>
		[InspectorCategory("Stores")]
		public Dictionary<string, StoreItemClass> ItemClassMapping { get; private set; }

		#endregion

		#region Debug Properties

		[InspectorCategory("Debug")]
		[ShowInInspector]
		public string ID { get; private set; }

		[InspectorCategory("Debug")]
		[ShowInInspector]
		public string Username { get; private set; }

		[InspectorCategory("Debug")]
		[ShowInInspector]
		public string DisplayName { get; private set; }

		[InspectorCategory("Debug")]
		[ShowInInspector]
		public string Session { get; private set; }

		/// <summary>
		/// This getter and the title-data getters below return an empty string until RefreshData
		/// fills titleData, or when their key is absent.
		/// </summary>
		[InspectorCategory("Debug")]
		[ShowInInspector]
		public string MessageOfTheDay
		{
			get { return titleData != null && titleData.ContainsKey("motd") ? titleData["motd"] : string.Empty; }
		}

		[InspectorCategory("Debug")]
		[ShowInInspector]
		public string LinkButtonTitle
		{
			get { return titleData != null && titleData.ContainsKey("linkButtonTitle") ? titleData["linkButtonTitle"] : string.Empty; }
		}

		[InspectorCategory("Debug")]
		[ShowInInspector]
		public string LinkButtonUrl
		{
			get { return titleData != null && titleData.ContainsKey("linkButtonUrl") ? titleData["linkButtonUrl"] : string.Empty; }
		}

		[InspectorCategory("Debug")]
		[ShowInInspector]
		public string CurrentVersion
		{
			get { return titleData != null && titleData.ContainsKey("currentVersion") ? titleData["currentVersion"] : string.Empty; }
		}

		[InspectorCategory("Debug")]
		[ShowInInspector]
		public string UpdateUrl
		{
			get { return titleData != null && titleData.ContainsKey("updateUrl") ? titleData["updateUrl"] : string.Empty; }
		}

		[InspectorCategory("Debug")]
		[ShowInInspector]
		public string UpdateButtonTitle
		{
			get { return titleData != null && titleData.ContainsKey("updateButtonTitle") ? titleData["updateButtonTitle"] : string.Empty; }
		}

		#endregion

		/// <summary>
		/// Title data from the last successful RefreshData, which clears and refills it.
		/// </summary>
		[InspectorCategory("Debug")]
		public Dictionary<string, string> titleData = new Dictionary<string, string>();

		[InspectorCategory("Service")]
		public bool Initialized;

		/// <summary>
		/// Set true by a successful Login and false by a failed login or registration.
		/// </summary>
		[InspectorCategory("Service")]
		public bool Active;

		/// <summary>
		/// For each leaderboard, the rows fetched from position 0 with a count of 10.
		/// </summary>
		[InspectorCategory("Leaderboards")]
		public Dictionary<LeaderboardName, List<LeaderboardEntry>> topLeaderboards = new Dictionary<LeaderboardName, List<LeaderboardEntry>>();

		/// <summary>
		/// For each leaderboard, rows fetched around the local player with a count of 10.
		/// GetPlayerPosition searches here.
		/// </summary>
		[InspectorCategory("Leaderboards")]
		public Dictionary<LeaderboardName, List<LeaderboardEntry>> centeredLeaderboards = new Dictionary<LeaderboardName, List<LeaderboardEntry>>();

		[InspectorCategory("Stores")]
		public int currency;

		[InspectorCategory("Stores")]
		public List<StoreItem> storeItems = new List<StoreItem>();

		/// <summary>
		/// Item IDs owned on the server plus attachments available from the start. GetInventory
		/// returns this same list.
		/// </summary>
		[InspectorCategory("Stores")]
		public List<string> inventory = new List<string>();


		protected override void Awake()
		{
			base.Awake();
		}


		#region Service

		public bool IsActive()
		{
			return Active;
		}


		/// <summary>
		/// Sets Initialized immediately and returns a promise that settles after half a second with
		/// no further work.
		/// </summary>
		public Promise Initialize()
		{
			Deferred defer = new Deferred();
			Initialized = true;

			return PromiseFactory.StartNewDelayed(0.5f, () =>
			{
			});
		}


		public Promise Login()
		{
			Deferred defer = new Deferred();
			Promise p = defer.Promise;

			// With a stored username and password it logs in directly. Otherwise it registers a
			// new account with generated credentials, using the name as the display name too.
			if (LocalStore.Username.Length > 0 && LocalStore.Password.Length > 0)
			{ // We have stored credentials.
				PlayFabWrapper.LoginWithPlayFab(LocalStore.Username, LocalStore.Password).Then((r) =>
				{
					Active = true;
					Username = LocalStore.Username;
					DisplayName = LocalStore.DisplayName;
					ID = r.PlayFabId;
					Session = r.SessionTicket;

					SA.Analytics.Google.Manager.Client.SendEventHit("service", "login", "playfab");
					defer.Resolve(r);
				}).Fail((loginError) =>
				{
					// Only an account that the server does not have is replaced; any other failure
					// keeps the stored credentials for the next login.
					var requestError = loginError as PlayFabWrapper.PlayFabRequestException;
					// A failure that isn't a PlayFabRequestException also takes this path and
					// rejects with the login error.
					if (requestError == null || requestError.Error.Error != PlayFabErrorCode.AccountNotFound)
					{
						Active = false;
						defer.Reject(loginError);
						return;
					}

					// On success the new account's credentials overwrite those in LocalStore. On
					// failure the old ones remain and the promise rejects.
					string username = NameGenerator.Name();
					string password = NameGenerator.Password();
					PlayFabWrapper.RegisterPlayFabUser(username, password, username).Then((r) =>
					{
						Active = true;
						Username = r.Username;
						DisplayName = r.Username;
						ID = r.PlayFabId;
						Session = r.SessionTicket;

						// Credentials are stored only after registration succeeds, so a failed
						// attempt leaves no unregistered credentials saved.
						LocalStore.Username = username;
						LocalStore.Password = password;
						LocalStore.DisplayName = username;
						LocalStore.Save();

						SA.Analytics.Google.Manager.Client.SendEventHit("service", "register", "playfab");
						SA.Analytics.Google.Manager.Client.SendEventHit("service", "login", "playfab");
						defer.Resolve(r);
					}).Fail((registerError) =>
					{
						Active = false;
						SA.Analytics.Google.Manager.Client.SendEventHit("service", "register fail", "playfab");
						defer.Reject(registerError);
					});
				});
			}
			else
			{ // No stored credentials.
				string username = NameGenerator.Name();
				string password = NameGenerator.Password();
				PlayFabWrapper.RegisterPlayFabUser(username, password, username).Then((r) =>
				{
					Active = true;
					Username = r.Username;
					DisplayName = r.Username;
					ID = r.PlayFabId;
					Session = r.SessionTicket;

					LocalStore.Username = username;
					LocalStore.Password = password;
					LocalStore.DisplayName = username;
					LocalStore.Save();

					SA.Analytics.Google.Manager.Client.SendEventHit("service", "register", "playfab");
					SA.Analytics.Google.Manager.Client.SendEventHit("service", "login", "playfab");
					defer.Resolve(r);
				}).Fail((registerError) =>
				{
					SA.Analytics.Google.Manager.Client.SendEventHit("service", "register fail", "playfab");
					Active = false;
					defer.Reject(registerError);
				});
			}

			return p;
		}


		/// <summary>
		/// Changes only the server-side name. The cached DisplayName and LocalStore keep the old
		/// value until the next RefreshData.
		/// </summary>
		public Promise ChangeDisplayName(string name)
		{
			if (!Active)
			{
				return Promise.Reject("Service inactive.");
			}

			return PlayFabWrapper.UpdateUserTitleDisplayName(name).Then(() =>
			{
				SA.Analytics.Google.Manager.Client.SendEventHit("service", "change display name", "playfab");
			});
		}
		#endregion

		#region Data Service

		public Promise RefreshService()
		{
			return RefreshData();
		}


		/// <summary>
		/// Requests title data and account info in one call. On success it replaces titleData
		/// entirely, then copies the username and display name into the fields and LocalStore and
		/// saves.
		/// </summary>
		public Promise RefreshData()
		{
			GetPlayerCombinedInfoRequestParams request = new GetPlayerCombinedInfoRequestParams
			{
				GetTitleData = true,
				GetUserAccountInfo = true
			};

			return PlayFabWrapper.GetPlayerCombinedInfo(request).Then((info) =>
			{
				titleData.Clear();
				foreach (var pair in info.InfoResultPayload.TitleData)
				{
					titleData.Add(pair.Key, pair.Value);
				}

				Username = info.InfoResultPayload.AccountInfo.Username;
				DisplayName = info.InfoResultPayload.AccountInfo.TitleInfo.DisplayName;

				LocalStore.Username = Username;
				LocalStore.DisplayName = DisplayName;
				LocalStore.Save();
			});
		}

		#endregion

		#region Leaderboard Service

		public LeaderboardEntry GetPlayerPosition(LeaderboardName name)
		{
			// Returns null when the leaderboard hasn't been refreshed or the local player isn't
			// among the centered rows.
			if (!centeredLeaderboards.ContainsKey(name)) return null;
			return centeredLeaderboards[name].Find((l) => l.IsLocalPlayer);
		}


		public List<LeaderboardEntry> GetTopLeaderboard(LeaderboardName name)
		{
			// Before a refresh this returns a new empty list. Afterwards it returns the cached
			// list itself, which the next refresh clears and refills in place.
			if (!topLeaderboards.ContainsKey(name)) return new List<LeaderboardEntry>();
			return topLeaderboards[name];
		}


		public List<LeaderboardEntry> GetLeaderboardAroundPlayer(LeaderboardName name)
		{
			if (!centeredLeaderboards.ContainsKey(name)) return new List<LeaderboardEntry>();
			return centeredLeaderboards[name];
		}


		public Promise SubmitScore(LeaderboardName name, int score)
		{
			if (!Active)
			{
				return Promise.Reject("Service inactive.");
			}

			if (LeaderboardMapping == null || !LeaderboardMapping.ContainsKey(name))
			{
				// We don't know about that leaderboard.
				return Promise.Reject(string.Empty);
			}

			string statisticName = LeaderboardMapping[name];

			List<StatisticUpdate> request = new List<StatisticUpdate>();
			StatisticUpdate statistic = new StatisticUpdate()
			{
				StatisticName = statisticName,
				Value = score,
			};
			request.Add(statistic);

			return PlayFabWrapper.UpdatePlayerStatistics(request).Then(() =>
			{
				// The analytics label is the PlayFab statistic name, not the game's leaderboard
				// name.
				SA.Analytics.Google.Manager.Client.SendEventHit("service", "submit score", statisticName);
			});
		}


		public Promise RefreshLeaderboards()
		{
			List<Promise> promises = new List<Promise>();
			// Sends two parallel requests per mapped leaderboard, so three mappings give a
			// combined promise over six requests.
			foreach (var item in LeaderboardMapping)
			{
				// Copied into a local so each callback captures its own leaderboard name.
				LeaderboardName lbName = item.Key;
				Promise requestTopLeaderboard = PlayFabWrapper.GetLeaderboard(item.Value, 0, 10).Then((r) =>
				{
					if (!topLeaderboards.ContainsKey(lbName)) topLeaderboards.Add(lbName, new List<LeaderboardEntry>());
					// Cleared rather than replaced, so lists already returned by GetTopLeaderboard
					// show the new rows.
					topLeaderboards[lbName].Clear();
					foreach (PlayerLeaderboardEntry entry in r.Leaderboard)
					{
						// The local-player flag compares against the ID stored at login, so before
						// login no row is flagged.
						LeaderboardEntry le = new LeaderboardEntry(entry.Position, entry.DisplayName, entry.StatValue, entry.PlayFabId == ID);
						topLeaderboards[lbName].Add(le);
					}
				});
				promises.Add(requestTopLeaderboard);

				Promise requestCenteredLeaderboard = PlayFabWrapper.GetLeaderboardAroundPlayer(item.Value, 10).Then((r) =>
				{
					if (!centeredLeaderboards.ContainsKey(lbName)) centeredLeaderboards.Add(lbName, new List<LeaderboardEntry>());
					centeredLeaderboards[lbName].Clear();
					foreach (PlayerLeaderboardEntry entry in r.Leaderboard)
					{
						LeaderboardEntry le = new LeaderboardEntry(entry.Position, entry.DisplayName, entry.StatValue, entry.PlayFabId == ID);
						centeredLeaderboards[lbName].Add(le);
					}
				});
				promises.Add(requestCenteredLeaderboard);
			}

			return Promise.All(promises.ToArray());
		}

		#endregion

		#region Store Service

		public Promise RefreshStores()
		{
			List<Promise> notifications = new List<Promise>();

			GetPlayerCombinedInfoRequestParams request = new GetPlayerCombinedInfoRequestParams()
			{
				GetUserVirtualCurrency = true,
				GetUserInventory = true
			};

			Promise refreshInfo = PlayFabWrapper.GetPlayerCombinedInfo(request).Then((info) =>
				{
					// Update our local currency figures.
					currency = 0;
					// Missing the default currency leaves the balance at 0.
					if (info.InfoResultPayload.UserVirtualCurrency.ContainsKey(DefaultCurrencyName))
					{
						currency = info.InfoResultPayload.UserVirtualCurrency[DefaultCurrencyName];
					}

					// Update our local inventory.
					inventory.Clear();
					foreach (ItemInstance item in info.InfoResultPayload.UserInventory)
					{
						inventory.Add(item.ItemId);
					}

					// Adds attachments marked available from start without a server grant. Without
					// a PartRepository, only server items remain.
					if (PartRepository.Instance)
					{
						foreach (Crossing.Levels.Traffic.Attachments.Attachment item in PartRepository.Instance.CarAttachments)
						{
							if (item.AvailableFromStart)
							{
								inventory.Add(item.StoreItemId);
							}
						}
					}

					// Writes the list through LocalStore so it persists across sessions.
					LocalStore.Inventory = inventory;
					LocalStore.Save();
				});
			notifications.Add(refreshInfo);

			Promise refreshCatalog = PlayFabWrapper.GetCatalogItems().Then((catalog) =>
				{
					storeItems.Clear();
					foreach (CatalogItem item in catalog.Catalog)
					{
						StoreItem converted = new StoreItem();
						converted.ID = item.ItemId;

						converted.Class = global::Crossing.Services.StoreItemClass.None;
						if (ItemClassMapping.ContainsKey(item.ItemClass))
						{
							converted.Class = ItemClassMapping[item.ItemClass];
						}

						converted.Name = item.DisplayName;
						converted.Description = item.Description;

						// Prices default to 0 when absent. The real-money price comes from the
						// same virtual-currency price table under the code "RM".
						converted.VirtualCurrencyPrice = 0;
						if (item.VirtualCurrencyPrices.ContainsKey(DefaultCurrencyName))
						{
							converted.VirtualCurrencyPrice = (int)item.VirtualCurrencyPrices[DefaultCurrencyName];
						}

						converted.RealCurrencyPrice = 0;
						if (item.VirtualCurrencyPrices.ContainsKey("RM"))
						{
							converted.RealCurrencyPrice = (int)item.VirtualCurrencyPrices["RM"];
						}

						storeItems.Add(converted);
					}
				});
			notifications.Add(refreshCatalog);

			return Promise.All(notifications.ToArray());
		}


		public int GetCurrency()
		{
			return currency;
		}


		public List<StoreItem> GetStoreItems()
		{
			return storeItems;
		}


		public List<string> GetInventory()
		{
			return inventory;
		}


		/// <summary>
		/// Grants currency on the server only. The cached currency changes after the next
		/// RefreshStores.
		/// </summary>
		public Promise AddCoins(int amount)
		{
			if (!Active)
			{
				return Promise.Reject("Service inactive.");
			}

			return PlayFabWrapper.AddUserVirtualCurrency(DefaultCurrencyName, amount);
		}


		public Promise PurchaseItem(StoreItem item)
		{
			if (!Active)
			{
				return Promise.Reject("Service inactive");
			}

			// After a successful purchase, the callback starts RefreshStores so the cached
			// currency, inventory and catalog reflect the purchase.
			return PlayFabWrapper.PurchaseItem(item.ID, DefaultCurrencyName, item.VirtualCurrencyPrice).Then((r) =>
			{
				// Pull through our latest info.
				return RefreshStores();
			});
		}

		#endregion
	}
}
