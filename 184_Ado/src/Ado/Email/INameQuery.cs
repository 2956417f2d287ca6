/*
 * Contract returning a string array for a catalog, schema and table triple.
 */
namespace Ado.Email {
    internal interface INameQuery {
        string[] FindNames(string catalog, string schema, string table);
    }
}
