namespace Crossing.Services
{
    /// <summary>
    /// Kind of a store item, mapped from the catalog's item class (car, hat); None when the class
    /// is unknown.
    /// </summary>
    public enum StoreItemClass
    {
        None,
        Car,
        Hat
    }
}
