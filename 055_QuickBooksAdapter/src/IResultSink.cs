/*
 * Writes a list of IStringStore rows under an integer index.
 */
namespace QuickBooksAdapter {
    interface IResultSink {
        void Write(int index, JsonFragmentList<IStringStore> rows);
    }
}
