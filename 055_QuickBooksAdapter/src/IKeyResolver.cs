/*
 * Returns key names for a table addressed by catalog, schema and table.
 */
namespace QuickBooksAdapter {
    interface IKeyResolver {
        string[] GetKeys(string catalog, string schema, string table);
    }
}
