/*
 * Describes itself and executes against an entry tree; passed to IEntryTree traversals.
 */
namespace DataProviderSettings {
    internal interface IPathProvider {
        string GetDescription();
        void Execute(IEntryTree exec);
    }
}
