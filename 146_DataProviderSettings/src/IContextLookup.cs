/*
 * Gets a row set by name, through either Find or Open.
 */
namespace DataProviderSettings {
    internal interface IContextLookup {
        IRowSet Find(string name);
        IRowSet Open(string name);
    }
}
