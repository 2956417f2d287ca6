/*
 * Answers foreign-key and index requests with the inherited K and X arrays, ignoring every
 * argument.
 */
using QueryEngine;

namespace QueryEngine
{
    internal class SchemaProvider : MetadataProviderBase
    {
        public override MetadataRecord[] GetForeignKeys(string catalog, string schema, string table)
        {
            var records = this.K;

            return records;
        }

        public override CatalogItem[] GetIndexes(string table)
        {
            var items = this.X;

            return items;
        }
    }
}
