/*
 * Returns item strings and reports whether more are available.
 */
namespace AccessDataProvider {
    internal interface IListReader {
        string[] GetItems();
        bool HasMore();
    }
}
