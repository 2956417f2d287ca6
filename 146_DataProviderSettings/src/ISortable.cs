/*
 * Sets a sort key and tests for one key or a list of keys.
 */
namespace DataProviderSettings {
    internal interface ISortable {
        void SetSortKey(object key);
        bool HasSortKey(object key);
        bool HasSortKey(RowList<object> keys);
    }
}
