/*
 * Returns rows as a list of entity collections. IRecordSet hands one out through GetRowSource.
 */
namespace QuickBooksAdapter {
    interface IRowSource {
        JsonFragmentList<IEntityCollection> GetRows();
    }
}
