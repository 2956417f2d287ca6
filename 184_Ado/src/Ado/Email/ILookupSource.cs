/*
 * Extends ILookupBase with a single lookup and an array lookup, both keyed by catalog, schema and
 * table.
 */
namespace Ado.Email {
    internal interface ILookupSource : ILookupBase {
        TableMetadata Lookup(string catalog, string schema, string table);
        ColumnInfo[] LookupAll(string catalog, string schema, string table);
    }
}
