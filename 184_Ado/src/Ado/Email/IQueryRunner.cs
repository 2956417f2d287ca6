/*
 * Execute and ExecuteAlternate take identical catalog, schema, table and query arguments, and each
 * returns an object.
 */
namespace Ado.Email {
    internal interface IQueryRunner {
        object Execute(string catalog, string schema, string table, string query);
        object ExecuteAlternate(string catalog, string schema, string table, string query);
    }
}
