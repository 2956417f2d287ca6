/*
 * Memoizes metadata lookups made through a BigQueryConnection. Column records, rowsets and
 * filtered rowsets each live in their own NameMap, keyed by the string CacheKeys.r builds from
 * catalog, schema and table. The database and server names are held in two string fields. Each
 * getter asks the connection only when nothing is stored, and ClearCaches empties every map and
 * name so the next calls fetch again.
 */
using System;

namespace BigQueryConnector {
    internal sealed class CachedMetadataProvider : SchemaReader {
	    private readonly BigQueryConnection connection = null;
	    private NameMap<System.String, TableSchema> metadata = new NameMap<System.String, TableSchema>(); // CacheKeys.r(cat, sch, tbl) -> TableSchema
	    private NameMap<System.String, RowsetCacheEntry> keys = new NameMap<System.String, RowsetCacheEntry>(); // CacheKeys.r(cat, sch, tbl) -> RowsetCacheEntry
	    private NameMap<System.String, RowsetCacheEntry> filteredKeys = new NameMap<System.String, RowsetCacheEntry>(); // CacheKeys.r(cat, sch, tbl) -> RowsetCacheEntry
	    private String databaseName = null;
	    private String serverName = null;

	    public CachedMetadataProvider(BigQueryConnection connection) {
	        this.connection = connection;
	    }


	    public ColumnRecord[] LookupFunctions(String catalog, String schema, String table) {
	        String key = CacheKeys.r(catalog, schema, table);
	        // Whatever Ru returns is wrapped and stored, empty or not, so repeated calls with the
	        // same key reach the connection only once until ClearCaches runs.
	        if(!(metadata.ContainsKey(key))) {
	            metadata.X(key, new TableSchema(connection.Ru(catalog, schema, table)));
	        }
	        return metadata.X(key).r();
	    }

	    /// If nothing is available,
	    /// the result is an empty array of size zero.
	    public TableIdentity[] GetSchemaRowsets(String catalog, String schema, String table) {
	        String key = CacheKeys.r(catalog, schema, table);
	        if(!(keys.ContainsKey(key))) {
	            TableIdentity[] k = new TableIdentity[0];
	            // A ConnectionCore supplies its rowsets through W(...).A(); any other connection
	            // goes through Rn.
	            if(connection is ConnectionCore) {
	                k = ((ConnectionCore)connection).W(catalog, schema, table).A();
	            } else {
	                k = connection.Rn(catalog, schema, table);
	            }
	            // Null and empty results are returned without being stored, so a later call with
	            // the same key asks the connection again; a null result becomes a fresh empty
	            // array.
	            if (k == null) {
	                return new TableIdentity[0];
	            }
	            if (k.Length == 0) {
	                return k;
	            }
	            keys.X(key, new RowsetCacheEntry(k));
	        }
	        return keys.X(key).A();
	    }

	    /// If nothing is available,
		/// the result is an empty array of size zero.
	    public TableIdentity[] GetSchemaRowsetsByFilter(String catalog, String schema, String table) {
	        String key = CacheKeys.r(catalog, schema, table);
	        if(!(filteredKeys.ContainsKey(key))) {
	            TableIdentity[] k = new TableIdentity[0];
	            // Same flow as GetSchemaRowsets, but through b(...) or Ri and the separate
	            // filteredKeys map, so filtered and unfiltered results for one key never mix.
	            if(connection is ConnectionCore) {
	                k = ((ConnectionCore)connection).b(catalog, schema, table).A();
	            } else {
	                k = connection.Ri(catalog, schema, table);
	            }
	            if (k == null) {
	                return new TableIdentity[0];
	            }
	            if (k.Length == 0) {
	                return k;
	            }
	            filteredKeys.X(key, new RowsetCacheEntry(k));
	        }
	        return filteredKeys.X(key).A();
	    }

	    /// Not currently supported; always empty.
	    public ProcedureColumnRecord[] GetEmptyIndexes(String catalog, String schema, String table) {
			return new ProcedureColumnRecord[0];
		}

	    public String GetDatabaseName() {
	        // Null marks the name as not yet fetched, so if Sj returns null the connection is
	        // asked again on every call.
	        if (databaseName == null) {
	            databaseName = connection.Sj();
	        }
	        return databaseName;
	    }

	    public String GetServerName() {
	        if (serverName == null) {
	            serverName = connection.SR();
	        }
	        return serverName;
	    }

        public void ClearCaches() {
            keys.Clear();
            filteredKeys.Clear();
            metadata.Clear();
            databaseName = null;
            serverName = null;
        }
    }
}
