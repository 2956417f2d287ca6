/*
 * Supplies a single integer count.
 */
namespace DataProviderSettings {
    internal interface ICounter {
        int GetCount();
    }
}
