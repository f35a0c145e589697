// Stand-in for the FastPool asset's IFastPoolItem: components told when their instance is taken
// from the pool or returned to it (with PoolItemNotificationType.Interface).
public interface IFastPoolItem
{
    void OnFastInstantiate();

    void OnFastDestroy();
}
