/*
 * Loads the schema for a query node from an ISchemaSource.
 */
namespace QuickBooksAdapter {
    interface ISchemaLoader {
        void Load(QueryNode node, ISchemaSource source);
    }
}
