/*
 * Maps keys to names, lists names, and returns default or keyed names in quoted or unquoted form.
 */
namespace DataProviderSettings {
    internal interface IKeyedNames {
        ColumnMap<string, string> GetMap();
        RowList<string> GetNames();
        string GetDefaultName(bool quoted);
        string GetName(string key, bool quoted);
        void Reset();
    }
}
