/*
 * Memoizes metadata lookups made through one connection, so repeated schema queries reach it once
 * per key. Tables, columns and procedures each have their own map keyed by CacheKeys.Make(catalog,
 * schema, name). The current schema and catalog are held in fields that stay null until first
 * read. Column and procedure lookups go through SchemaReader when the connection implements it,
 * and otherwise through the connection's own getters. ClearCache empties every map and both
 * fields, so the next call to any getter asks the connection again.
 */
namespace QueryRewriting
{
	/// <summary>
	/// Caches schema lookups made against a connection.
	/// </summary>
	internal sealed class CachingMetadataProvider : VisitContext
	{
		private readonly ConnectionParams connection;
		private string currentSchema;
		private string currentCatalog;
		/// <summary>
		/// Whatever connection.GetTables returns is stored, even an empty result, so a repeated
		/// table lookup never asks the connection twice.
		/// </summary>
		private KeyedMap<string, FieldSource> tableCache = new KeyedMap<string, FieldSource>();
		private KeyedMap<string, CachedArray> columnCache = new KeyedMap<string, CachedArray>();
		private KeyedMap<string, CachedArray> procedureCache = new KeyedMap<string, CachedArray>();

		public CachingMetadataProvider(ConnectionParams connection)
		{
			this.connection = connection;
		}

		public Column[] GetTables(string catalog, string schema, string table)
		{
			string key = CacheKeys.Make(catalog, schema, table);
			if (!tableCache.ContainsKey(key))
			{
				tableCache.Put(key, new FieldSource(connection.GetTables(catalog, schema, table)));
			}
			return tableCache.Get(key).GetValue();
		}

		public SearchResult[] GetColumns(string catalog, string schema, string table)
		{
			string key = CacheKeys.Make(catalog, schema, table);
			if (!columnCache.ContainsKey(key))
			{
				SearchResult[] results = new SearchResult[0];
				if (connection is SchemaReader)
				{
					results = ((SchemaReader)connection).ReadColumnInfo(catalog, schema, table).ToArray();
				}
				else
				{
					results = connection.GetColumns(catalog, schema, table);
				}
				// A null or empty result is returned without being stored, so the same key queries
				// the connection again on the next call; only non-empty arrays are cached.
				if (results == null)
				{
					return new SearchResult[0];
				}
				if (results.Length == 0)
				{
					return results;
				}
				columnCache.Put(key, new CachedArray(results));
			}
			return columnCache.Get(key).GetItems();
		}

		public SearchResult[] GetProcedures(string catalog, string schema, string procedure)
		{
			string key = CacheKeys.Make(catalog, schema, procedure);
			// Procedures use the same key format as columns but are kept in their own cache,
			// so a procedure and a table with the same catalog, schema and name stay apart.
			if (!procedureCache.ContainsKey(key))
			{
				SearchResult[] results = new SearchResult[0];
				if (connection is SchemaReader)
				{
					results = ((SchemaReader)connection).ReadProcedureInfo(catalog, schema, procedure).ToArray();
				}
				else
				{
					results = connection.GetProcedures(catalog, schema, procedure);
				}
				if (results == null)
				{
					return new SearchResult[0];
				}
				if (results.Length == 0)
				{
					return results;
				}
				procedureCache.Put(key, new CachedArray(results));
			}
			return procedureCache.Get(key).GetItems();
		}

		public ParameterDefinition[] GetTriggers(string catalog, string schema, string table)
		{
			return new ParameterDefinition[0];
		}

		public string CurrentSchema()
		{
			// Null marks a value not yet fetched; if the connection itself returns null, every
			// call asks again.
			if (currentSchema == null)
			{
				currentSchema = connection.GetCurrentSchema();
			}
			return currentSchema;
		}

		public string CurrentCatalog()
		{
			if (currentCatalog == null)
			{
				currentCatalog = connection.GetCurrentCatalog();
			}
			return currentCatalog;
		}

		public void ClearCache()
		{
			columnCache.Clear();
			procedureCache.Clear();
			tableCache.Clear();
			currentSchema = null;
			currentCatalog = null;
		}
	}
}
