/*
 * A Load call, plus a getter for results as IStringStore records.
 */
namespace QuickBooksAdapter {
    interface IResultProvider {
        void Load();
        JsonFragmentList<IStringStore> GetResults();
    }
}
