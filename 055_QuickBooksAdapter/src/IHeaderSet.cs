/*
 * Name-value header set with name listing, lookup and assignment.
 */
namespace QuickBooksAdapter {
    interface IHeaderSet {
        string[] GetNames();
        string Get(string name);
        void Set(string name, string value);
    }
}
