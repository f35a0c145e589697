/*
 * Brings up every platform service found on this object and its children, then exposes them
 * through the static Instance. Start runs a promise chain in fixed stages: initialize all
 * services, log all of them in, refresh data, leaderboards and stores, then buy store items that
 * cost nothing. As each service finishes initializing it may claim the MainService slot and any
 * role slot it implements. Each slot therefore holds the first service to finish initializing for
 * that role, not the first one in the list.
 */
using cydarel.Promises;
using System.Collections.Generic;
using Crossing.Levels.Setup;

namespace Crossing.Services
{
    /// <summary>
    /// Manages the platform services for the build platform using a game.
    /// </summary>
    public class ServiceManager : global::FullInspector.BaseBehavior
    {
        public static ServiceManager Instance;
        public IService MainService;
        public IDataService DataService;
        public IStoreService StoreService;
        public ILeaderboardService LeaderboardService;
        public Dictionary<LeaderboardName, LeaderboardDefinition> LeaderboardDefinitions =
            new Dictionary<LeaderboardName, LeaderboardDefinition>();
        public List<IService> Services = new List<IService>();

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        // Use this for initialization
        private void Start()
        {
            // GetComponentsInChildren also searches this GameObject itself, and AddRange appends,
            // so services already placed in the list stay ahead of the ones found here.
            Services.AddRange(GetComponentsInChildren<IService>());
            var promises = new List<Promise>();
            foreach (var s in Services)
            {
                var copy = s;
                Promise p = s.Initialize().Then(() =>
                {
                    if (MainService == null)
                    {
                        MainService = copy;
                    }
                    if (DataService == null && copy is IDataService)
                    {
                        DataService = copy as IDataService;
                    }
                    if (LeaderboardService == null && copy is ILeaderboardService)
                    {
                        LeaderboardService = copy as ILeaderboardService;
                    }
                    if (StoreService == null && copy is IStoreService)
                    {
                        StoreService = copy as IStoreService;
                    }
                });
                promises.Add(p);
            }
            // Promise.All receives an array copy, so clearing and refilling promises in later
            // stages does not change what an earlier stage waits on.
            Promise totalPromise = Promise.All(promises.ToArray())
                .Then(p =>
            {
                promises.Clear();
                foreach (IService service in Services)
                {
                    var newP = service.Login().Then(() =>
                    {

                    });
                    promises.Add(newP);
                }
                // Returning the combined promise makes the refresh stage wait until every login
                // has finished.
                return Promise.All(promises.ToArray());
            })
                .Then(p =>
            {
                promises.Clear();
                // A role slot stays null when no initialized service implements it, so its refresh
                // is skipped and the combined promise covers only the roles that were filled.
                if (DataService != null)
                {
                    var newP = DataService.RefreshData();
                    promises.Add(newP);
                }
                if (LeaderboardService != null)
                {
                    var newP = LeaderboardService.RefreshLeaderboards();
                    promises.Add(newP);
                }
                if (StoreService != null)
                {
                    var newP = StoreService.RefreshStores().Then(() =>
                    {
                        
                    });
                    promises.Add(newP);
                }
                return Promise.All(promises.ToArray());
            })
                .Then(p =>
                {
                    // Attachments priced at zero or less that are not yet owned are bought
                    // automatically when there is a store service, so free items reach the
                    // inventory after the store has refreshed.
                    PartRepository.Instance.CarAttachments.FindAll(ca => StoreService != null && ca.StoreItem != null && ca.StoreItem.VirtualCurrencyPrice <= 0 && 
                        !LocalStore.Inventory.Contains(ca.StoreItemId)).ForEach(ca => 
                    {
                        UnityEngine.Debug.Log("Buy " + ca.StoreItemId);
                        StoreService.PurchaseItem(ca.StoreItem);
                    });
                });
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
