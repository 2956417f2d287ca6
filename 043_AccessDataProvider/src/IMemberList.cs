/*
 * Returns an array of column descriptors for its members.
 */
namespace AccessDataProvider {
    internal interface IMemberList {
        ColumnInfo[] GetColumns();
    }
}
