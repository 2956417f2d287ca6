/*
 * Returns the columns of a part.
 */
namespace DataProviderSettings {
    internal interface IPartArray {
        ColumnInfo[] GetColumns();
    }
}
