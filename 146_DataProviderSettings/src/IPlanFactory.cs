/*
 * Creates a config node from a connection, a column and a value tree.
 */
namespace DataProviderSettings {
    internal interface IPlanFactory {
        ConfigNode Create(SageConnection connection, ColumnInfo column, IValueTree buf);
    }
}
