using System.Collections.Generic;
using cydarel.Promises;

namespace Crossing.Services
{
    /// <summary>
    /// Store of the service: the catalogue, the player's coins and purchases.
    /// </summary>
    public interface IStoreService
    {
        /// <summary>
        /// True once the player is logged in, so the store can be used.
        /// </summary>
        bool IsActive();

        Promise RefreshStores();

        List<StoreItem> GetStoreItems();
        int GetCurrency();

        Promise AddCoins(int amount);

        /// <summary>
        /// Buys the item with coins; the promise fails when the purchase does.
        /// </summary>
        Promise PurchaseItem(StoreItem item);
    }
}
