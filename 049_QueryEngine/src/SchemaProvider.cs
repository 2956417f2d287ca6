/*
 * Serves schema and table metadata from the cachedSchemas and cachedTables arrays and ignores
 * every lookup argument; the static constructor only sets initialized to false.
 */
#pragma warning disable 109


namespace QueryEngine {
    internal partial class SchemaProvider : MetadataProviderBase {
        
        public override CacheKey[] GetSchemas(string catalog, string pkColName, string tableName, string[] relatedTables) {
            CacheKey[] result = this.cachedSchemas;
            return result;
        }
        
        public override NamedDescriptor[] GetTables(string schemaName) {
            NamedDescriptor[] result = this.cachedTables;
            return result;
        }
        
        static SchemaProvider() {
            initialized = false;
        }
    }
}
