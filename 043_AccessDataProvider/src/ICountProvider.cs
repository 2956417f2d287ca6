/*
 * Returns a single integer count.
 */
namespace AccessDataProvider {
    internal interface ICountProvider {
        int GetCount();
    }
}
