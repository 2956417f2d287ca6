/*
 * Returns name parts for a catalog, schema and object name.
 */
namespace DataProviderSettings {
    internal interface IPartSplitter {
        string[] GetNames(string catalog, string schema, string name);
    }
}
