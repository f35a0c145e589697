namespace Crossing.Services
{
    /// <summary>
    /// A purchasable item exposed in the store.
    /// </summary>
    [System.Serializable]
    public class StoreItem
    {
        public string ID;
        public StoreItemClass Class;
        public string Name;
        public string Description;
        public int VirtualCurrencyPrice;
        /// <summary>
        /// For example, 199 means 1.99 in the real currency.
        /// </summary>
        public int RealCurrencyPrice; // Denominated in cents.
    }
}
