/*
 * Supplies a SQL type map, column aliases, default checks, and value conversion per column and
 * mode.
 */
namespace DataProviderSettings {
    internal interface IMetaProvider {
        SqlTypeInfo[] GetTypeMap();
        string GetColumnAlias(ColumnInfo column);
        bool HasColumnDefault(ColumnInfo dt, int mode);
        object ConvertValue(object o, ColumnInfo dt, int mode);
    }
}
