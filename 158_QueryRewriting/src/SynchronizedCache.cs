/*
 * Wraps a metadata source with a connection-scoped cache stored in the connection's data cache
 * under ConnectionScopedMetadataCache. Table and index lookups read that scoped cache first and
 * fall back to the source on a miss. Loads, commits and table or index saves go to the scoped
 * cache and then to the source, all under this instance's lock. Every other lookup and save is
 * forwarded to the source without locking. Members only a SchemaReaderBase offers are skipped or
 * given a default when the source is not one.
 */
using System.Threading;

namespace QueryRewriting
{
	internal sealed class SynchronizedCache : SchemaReaderBase
	{
		/// <summary>
		/// Guards every access this instance makes to scopedCache.
		/// </summary>
		private readonly object syncRoot = new object();
		private readonly IMetadataSource source;
		private ScopedCacheBase scopedCache;

		public SynchronizedCache(IMetadataSource metadataSource, DataConnection connection)
			: base(connection)
		{
			source = metadataSource;
			IResultWriter dataCache = connection.GetDataCache();
			// fD is asked for the scoped cache under the connection's data cache. When it returns
			// null, a new ConnectionScopedCache is created and passed to Kb under the same key.
			scopedCache = (ScopedCacheBase)DataTypeConverter.fD(dataCache, "ConnectionScopedMetadataCache");
			if (scopedCache == null)
			{
				scopedCache = new ConnectionScopedCache(connection);
				DataTypeConverter.Kb(dataCache, "ConnectionScopedMetadataCache", scopedCache);
			}
		}

		public override void LoadSettings()
		{
			// Settings and initialization reach the source only when it is a SchemaReaderBase;
			// other sources get no call.
			if (source is SchemaReaderBase)
			{
				((SchemaReaderBase)source).LoadSettings();
			}
		}

		public override void Initialize()
		{
			if (source is SchemaReaderBase)
			{
				((SchemaReaderBase)source).Initialize();
			}
		}

		public override void LoadObjects(string catalog, string schema, string table, string objectType, string filter)
		{
			bool lockTaken = false;
			object lockObject = null;
			try
			{
				// Passing lockTaken lets the outer finally release the monitor only if it was
				// acquired, matching what a lock statement does.
				Monitor.Enter(lockObject = syncRoot, ref lockTaken);
				try
				{
					scopedCache.LoadObjects(catalog, schema, table, objectType, filter);
				}
				finally
				{
					// The inner finally makes the source load run even when the scoped cache
					// throws.
					if (source is SchemaReaderBase)
					{
						((SchemaReaderBase)source).LoadObjects(catalog, schema, table, objectType, filter);
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
		}

		public override void Commit()
		{
			bool lockTaken = false;
			object lockObject = null;
			try
			{
				Monitor.Enter(lockObject = syncRoot, ref lockTaken);
				try
				{
					// Same order as LoadObjects: scoped cache first, then the source in a finally.
					scopedCache.Commit();
				}
				finally
				{
					if (source is SchemaReaderBase)
					{
						((SchemaReaderBase)source).Commit();
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
		}

		public override NamedValues[] GetCatalogs()
		{
			// Catalog and schema lookups bypass both the scoped cache and the lock.
			NamedValues[] catalogs = source.GetCatalogs();
			return catalogs;
		}

		public override SchemaInfo[] GetSchemas(string catalog)
		{
			SchemaInfo[] schemas = source.GetSchemas(catalog);
			return schemas;
		}

		public override TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
		{
			bool lockTaken = false;
			object lockObject = null;
			try
			{
				Monitor.Enter(lockObject = syncRoot, ref lockTaken);
				// Read-through: a non-null scoped result is returned as is. On null, the source is
				// asked and a non-null answer is stored before returning, all under the lock so
				// two callers on this instance do not both fill the entry.
				TableInfo[] tables = scopedCache.GetTables(catalog, schema, table, tableTypes);
				if (tables == null)
				{
					tables = source.GetTables(catalog, schema, table, tableTypes);
					if (tables != null)
					{
						scopedCache.SaveTables(catalog, schema, table, tableTypes, tables);
					}
				}
				return tables;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(
						lockObject);
				}
			}
		}

		public override ProcedureInfo[] GetTableColumns(string catalog, string schema, string table)
		{
			// Column, key, parameter, function and data type lookups go straight to the source.
			ProcedureInfo[] columns = source.GetTableColumns(catalog, schema, table);
			return columns;
		}

		public override ProcedureInfo[] GetViewColumns(string catalog, string schema, string table)
		{
			ProcedureInfo[] columns = source.GetViewColumns(catalog, schema, table);
			return columns;
		}

		public override ColumnDescriptor[] GetIndexes(string catalog, string schema, string table)
		{
			bool lockTaken = false;
			object lockObject = null;
			try
			{
				Monitor.Enter(lockObject = syncRoot, ref lockTaken);
				ColumnDescriptor[] indexes = scopedCache.GetIndexes(catalog, schema, table);
				// Unlike GetTables, an empty array also counts as a miss. A scoped result of
				// length 0 sends the call to the source, whose answer is stored whenever it is
				// non-null, even if empty.
				if (indexes == null || indexes.Length == 0)
				{
					indexes = source.GetIndexes(catalog, schema, table);
					if (indexes != null)
					{
						scopedCache.SaveIndexes(catalog, schema, table, indexes);
					}
				}
				return indexes;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(
						lockObject);
				}
			}
		}

		public override ParameterInfo2[] GetForeignKeys(string catalog, string schema, string table)
		{
			ParameterInfo2[] keys = source.GetForeignKeys(catalog, schema, table);
			return keys;
		}

		public override ParameterInfo2[] GetPrimaryKeys(string catalog, string schema, string table)
		{
			ParameterInfo2[] keys = source.GetPrimaryKeys(catalog, schema, table);
			return keys;
		}

		public override ConnectionSettings[] GetParameters(string catalog, string schema, string procedure)
		{
			ConnectionSettings[] parameters = source.GetParameters(catalog, schema, procedure);
			return parameters;
		}

		public override FieldDescriptor[] GetFunctions(string catalog, string schema, string function)
		{
			FieldDescriptor[] functions = source.GetFunctions(catalog, schema, function);
			return functions;
		}

		public override ServerDetails[] GetDataTypes(string catalog, string schema, string table, int dataType)
		{
			ServerDetails[] types = source.GetDataTypes(catalog, schema, table, dataType);
			return types;
		}

		public override void SaveCatalogs(NamedValues[] catalogs)
		{
			// Saves of catalogs, schemas, columns, keys, parameters, functions and data types go
			// only to the source, without the lock.
			source.SaveCatalogs(catalogs);
		}

		public override void SaveSchemas(string catalog, SchemaInfo[] schemas)
		{
			source.SaveSchemas(catalog, schemas);
		}

		public override void SaveTables(string catalog, string schema, string table, string[] tableTypes, TableInfo[] tables)
		{
			bool lockTaken = false;
			object lockObject = null;
			try
			{
				Monitor.Enter(lockObject = syncRoot, ref lockTaken);
				try
				{
					// A null table array is not stored in the scoped cache but is still passed to
					// the source.
					if (tables != null)
					{
						scopedCache.SaveTables(catalog, schema, table, tableTypes, tables);
					}
				}
				finally
				{
					source.SaveTables(catalog, schema, table, tableTypes, tables);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
		}

		public override void SaveTableColumns(string catalog, string schema, string table, ProcedureInfo[] columns)
		{
			source.SaveTableColumns(catalog, schema, table, columns);
		}

		public override void SaveViewColumns(string catalog, string schema, string table, ProcedureInfo[] columns)
		{
			source.SaveViewColumns(catalog, schema, table, columns);
		}

		public override void SaveIndexes(string catalog, string schema, string table, ColumnDescriptor[] indexes)
		{
			bool lockTaken = false;
			object lockObject = null;
			try
			{
				Monitor.Enter(lockObject = syncRoot, ref lockTaken);
				try
				{
					if (indexes != null)
					{
						// As in SaveTables, null indexes skip only the scoped cache.
						scopedCache.SaveIndexes(catalog, schema, table, indexes);
					}
				}
				finally
				{
					source.SaveIndexes(catalog, schema, table, indexes);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
		}

		public override void SaveForeignKeys(string catalog, string schema, string table, ParameterInfo2[] keys)
		{
			source.SaveForeignKeys(catalog, schema, table, keys);
		}

		public override void SavePrimaryKeys(string catalog, string schema, string table, ParameterInfo2[] keys)
		{
			source.SavePrimaryKeys(catalog, schema, table, keys);
		}

		public override void SaveParameters(string catalog, string schema, string procedure, ConnectionSettings[] parameters)
		{
			source.SaveParameters(catalog, schema, procedure, parameters);
		}

		public override void SaveFunctions(string catalog, string schema, string function, FieldDescriptor[] functions)
		{
			source.SaveFunctions(catalog, schema, function, functions);
		}

		public override void SaveDataTypes(string catalog, string schema, string table, int dataType, ServerDetails[] types)
		{
			source.SaveDataTypes(catalog, schema, table, dataType, types);
		}

		public override void SaveTable(TableInfo table)
		{
			bool lockTaken = false;
			object lockObject = null;
			try
			{
				Monitor.Enter(lockObject = syncRoot, ref lockTaken);
				try
				{
					// The scoped cache receives the table unconditionally; the source receives it
					// only when it is a SchemaReaderBase.
					scopedCache.SaveTable(table);
				}
				finally
				{
					if (source is SchemaReaderBase)
					{
						((SchemaReaderBase)source).SaveTable(table);
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
		}

		public override void SaveTableIndexes(MappingSpec table, ColumnDescriptor[] indexes)
		{
			bool lockTaken = false;
			object lockObject = null;
			try
			{
				Monitor.Enter(lockObject = syncRoot, ref lockTaken);
				try
				{
					scopedCache.SaveTableIndexes(table, indexes);
				}
				finally
				{
					if (source is SchemaReaderBase)
					{
						((SchemaReaderBase)source).SaveTableIndexes(table, indexes);
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
		}

		public override object ExecuteQuery(string catalog, string schema, string table, string query)
		{
			if (source is SchemaReaderBase)
			{
				// Query execution is forwarded only to a SchemaReaderBase source.
				return ((SchemaReaderBase)source).ExecuteQuery(catalog, schema, table, query);
			}
			return syncRoot;
		}

		public override object ExecuteScalar(string catalog, string schema, string table, string query)
		{
			if (source is SchemaReaderBase)
			{
				return ((SchemaReaderBase)source).ExecuteScalar(catalog, schema, table, query);
			}
			return syncRoot;
		}

		public override long GetVersion()
		{
			if (source is SchemaReaderBase)
			{
				// A source that is not a SchemaReaderBase reports NumericConstants.ZeroValue.
				return ((SchemaReaderBase)source).GetVersion();
			}
			return NumericConstants.ZeroValue;
		}
	}
}
