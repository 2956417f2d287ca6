/*
 * Get and set pairs for a location, a ConnectionParser catalog type, a single column and a list of
 * type names to ignore.
 */
namespace DataProviderSettings {
    internal interface IDeclaration {
        string GetLocation();
        ConnectionParser.CatalogType GetCatalogType();
        ColumnInfo GetColumns();
        RowList<string> GetIgnoredTypes();
        void SetLocation(string location);
        void SetCatalogType(ConnectionParser.CatalogType catalogType);
        void SetColumns(ColumnInfo columns);
        void SetIgnoredTypes(RowList<string> ordList);
    }
}
