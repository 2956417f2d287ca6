/*
 * Notified when an EUj entity is added or removed.
 */
namespace QuickBooksAdapter {
    interface IEntityObserver {
        void OnAdded(EUj entity);
        void OnRemoved(EUj entity);
    }
}
