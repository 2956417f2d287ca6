namespace QueryRewriting { 
    /**
     * Resolves the meta-data of query columns and caches it per column.
     */
    internal class TableMetaDataResolver {
        private ConnectionBase connection;
        private IQueryTracer tracer;
        private PropertyDictionary<string, ColumnInfo2> cache = new PropertyDictionary<string, ColumnInfo2>();
        public TableMetaDataResolver(ConnectionBase connection, IQueryTracer tracer) {
            this.connection = connection;
            this.tracer = tracer;
        }
        private string BuildKey(ColumnExpression2 fd) {
            var source = fd.GetNodeOwner();
            var key = new TextBuilder(source.GetName()).Append(".").Append(fd.GetNodeText());
            var schema = source.GetSchema();
            // Schema and catalog are appended only when present, and a catalog is never added
            // without a schema; keys are lowercased so lookups ignore case.
            if (StringUtil.IsNullOrEmpty(schema)) return key.ToString().ToLower();
            key.Append("@").Append(schema);
            var catalog = source.GetCatalog();
            return StringUtil.IsNullOrEmpty(catalog) ? key.ToString().ToLower() : key.Append("@").Append(catalog).ToString().ToLower();
        }
        private string BuildKey(ColumnInfo2 fd, string catalog, string schema) {
            var key = new TextBuilder(fd.GetTableName()).Append(".").Append(fd.GetColumnName());
            // The condition uses the schema from the query, but the appended text comes from the
            // column info, so both key forms must match for a hit.
            if (StringUtil.IsNullOrEmpty(schema)) return key.ToString().ToLower();
            key.Append("@").Append(fd.GetSchema());
            return StringUtil.IsNullOrEmpty(catalog) ? key.ToString().ToLower() : key.Append("@").Append(fd.GetCatalog()).ToString().ToLower();
        }
        public virtual ColumnInfo2 FindMetaData(ColumnExpression2 fd) {
            // obtain the table the column belongs to
            var source = fd.GetNodeOwner();
            // if there is no table, the column cannot be resolved, therefore
            //  return null
            if (source == null) return null;

            // compute the column key
            var tn = BuildKey(fd);
            ColumnInfo2 result = null;

            // if the column has already been found, return it
            if (cache.ContainsKey(tn)) {
                result = cache.Get(tn);
            } else {
                // obtain the meta-data of the table
                tracer.Log("Querying meta-data of table '" + source.GetName() + "'", LogLevel.Debug);
                // One catalog query fills the cache for every column of the table, so later
                // lookups on that table do not query again.
                var ts = connection.GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName());

                // see if we had the column we were looking for in the table
                var ff = false;
                var ambiguous = false;
                foreach (var tc in ts) {
                    var cn = BuildKey(tc, source.GetCatalog(), source.GetSchema());
                    // All columns are cached; an ambiguous key is cached as null after the loop.
                    cache.Set(cn, tc);
                    var match = StringUtil.NamesEqual(cn, tn);

                    // if the column is ambiguous then no column is returned
                    if (match) {
                        // A second match means the key names more than one column, and null is
                        // returned instead of choosing one.
                        if (ff) 
                            ambiguous = true;

                        result = tc;
                        ff = true;
                    }
                }
                if (ambiguous) {
                    result = null;
                    cache.Set(tn, result);
                }
            }

            // Null is returned when the table has no column matching the key.
            return result;
        }
    }
}
