/*
 * Lists names, and maps a key to a name.
 */
namespace QuickBooksAdapter {
    interface INameProvider {
        JsonFragmentList<string> GetNames();
        string GetName(string key);
    }
}
