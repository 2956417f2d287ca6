/*
 * Exposes a statement, a connection, a value list, values grouped by FzG key, and an
 * object-to-object map.
 */
namespace QuickBooksAdapter {
    interface IProvider {
        EUS GetStatement();
        EUn GetConnection();
        JsonFragmentList<object> GetValues();
        KeyValueMap<FzG,JsonFragmentList<object>> GetGroups();
        KeyValueMap<object,object> GetMap();
    }
}
