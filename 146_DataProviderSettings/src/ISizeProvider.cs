/*
 * Supplies a single integer size.
 */
namespace DataProviderSettings {
    internal interface ISizeProvider {
        int GetSize();
    }
}
