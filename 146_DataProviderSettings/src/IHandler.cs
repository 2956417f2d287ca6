/*
 * Receives value tree items one at a time, as the handler passed to IEntryTree traversals.
 */
namespace DataProviderSettings {
    internal interface IHandler {
        void AddItem(IValueTree item);
    }
}
