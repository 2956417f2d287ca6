/*
 * Serves metadata lookups through a cache reader that sits in front of a live IDataSource, and
 * writes whatever it fetches from the source back into the cache. Each public lookup first checks
 * its switch in options, which CreateOptions builds once from the connection settings, and goes
 * straight to the source when that switch is off. Otherwise it tries the cache up to three times:
 * an unlocked read when the reader's version has the feature bit, a read under the kind's query
 * lock, and a read under the ROOT lock. If all three miss, it fetches from the source and saves
 * the result under the kind's scalar lock. The cache and schemaSource fields are assigned only by
 * EndTransaction, so EndTransaction must run before any enabled lookup, and Pump does nothing
 * until a cache exists.
 */
using System;
using System.Threading;

namespace QueryRewriting
{
	internal class CacheContextFactory : ForwardingProvider
	{
		/// <summary>
		/// The owning connection, used for the bulk-collection property, boolean flags, the logger
		/// and the service lookup in EndTransaction.
		/// </summary>
		private DataConnection connection;

		/// <summary>
		/// Set by EndTransaction from the connection's registered ISchemaSource service. When it is
		/// null, GetTableKind falls back to comparing the type name with "TABLE".
		/// </summary>
		private ISchemaSource schemaSource;

		/// <summary>
		/// The cache reader that every enabled lookup and every Load* helper reads and fills. It is
		/// assigned only in EndTransaction and stays null until then.
		/// </summary>
		private SchemaReaderBase cache;

		/// <summary>
		/// Built once in the constructor. Each lookup tests its own property here to decide whether
		/// to bypass the cache, so later changes to the connection settings do not affect an
		/// existing instance.
		/// </summary>
		private CacheOptions options;

		/// <summary>
		/// The live metadata source. It answers directly when caching is off, and it supplies the
		/// data written into the cache after a miss.
		/// </summary>
		private IDataSource source;

		/// <summary>
		/// Tells whether str appears in the connection's BulkMetadataCollections property, which is
		/// cast to a string array. A null or empty array means no collection is bulk.
		/// </summary>
		protected internal bool IsBulkCollection(string str)
		{
			string[] array = (string[])connection.ReadRawProperty(ConnectionFlag.BulkMetadataCollections);
			// For example, with the property set to {"Tables","Columns"}, "Columns" is found at
			// index 1 and the method returns true, while "Views" gives -1 and returns false.
			return array != null && array.Length != 0 && StringUtil.IndexOf(array, str) > -1;
		}

		/// <summary>
		/// Classifies a table type name as "T" or "V". With a schema source, any name in its table
		/// type list counts as "T". Without one, only "TABLE" (any letter case) does, and
		/// everything else is "V".
		/// </summary>
		protected internal string GetTableKind(string str)
		{
			string[] availableMetaDataCollections;
			if (schemaSource != null)
			{
				availableMetaDataCollections = schemaSource.GetTableTypeNames();
				if (StringUtil.IndexOf(availableMetaDataCollections, str) <= -1)
				{
					return "V";
				}
				return "T";
			}
			// Fallback rule: "table" becomes "T", while "VIEW" or "SYSTEM TABLE" becomes "V".
			if (!StringUtil.EqualsIgnoreCase("TABLE", str))
			{
				return "V";
			}
			return "T";
		}

		/// <summary>
		/// Resolves whether caching is switched on for one metadata kind. Singular and plural local
		/// property names are checked first, and the connection's boolean flag, which defaults to
		/// true, is used otherwise. Kinds with no case here are never cached.
		/// </summary>
		private static bool IsCacheEnabled(MetadataKind kind, ConfigSource settings)
		{
			string text;
			string s;
			bool s2;
			switch (kind)
			{
			case MetadataKind.Catalog:
			case MetadataKind.Schema:
				text = settings.GetLocalProperty("cachemetadataschema");
				s = settings.GetLocalProperty("cachemetadataschemas");
				// The flag value is both the default for ParseBool and the result when no local
				// property is set or parsing throws. So with no settings at all, catalog and
				// schema caching are on.
				s2 = settings.GetBoolProperty(ConnectionFlag.CacheMetadataSchemas, true);
				try
				{
					// The singular property wins over the plural one:
					// "cachemetadataschema"="false" together with "cachemetadataschemas"="true"
					// gives false.
					if (!StringUtil.IsNullOrEmpty(text))
					{
						return StringUtil.ParseBool(text, s2);
					}
					if (!StringUtil.IsNullOrEmpty(s))
					{
						return StringUtil.ParseBool(s, s2);
					}
					return s2;
				}
				catch (Exception)
				{
					return s2;
				}
			case MetadataKind.Table:
			{
				string s3 = settings.GetLocalProperty("cachemetadatatable");
				string s4 = settings.GetLocalProperty("cachemetadatatables");
				bool flag = settings.GetBoolProperty(ConnectionFlag.CacheMetadataTables, true);
				try
				{
					// The same singular-then-plural-then-flag order as for schemas, written as one
					// nested conditional. Any exception from parsing falls back to the flag.
					return (!StringUtil.IsNullOrEmpty(s3)) ? StringUtil.ParseBool(s3, flag) : ((!StringUtil.IsNullOrEmpty(s4)) ? StringUtil.ParseBool(s4, flag) : flag);
				}
				catch (Exception)
				{
					return flag;
				}
			}
			// These kinds read only one setting name each, through GetBoolSetting, with the
			// matching connection flag (default true) as the fallback.
			case MetadataKind.Column:
				return settings.GetBoolSetting("cachemetadatatablecolumns", settings.GetBoolProperty(ConnectionFlag.CacheMetadataTableColumns, true));
			case MetadataKind.Procedure:
				return settings.GetBoolSetting("cachemetadataprocedures", settings.GetBoolProperty(ConnectionFlag.CacheMetadataProcedures, true));
			case MetadataKind.ProcedureParameter:
				return settings.GetBoolSetting("cachemetadataprocedureparameters", settings.GetBoolProperty(ConnectionFlag.CacheMetadataProcedureParameters, true));
			case MetadataKind.Function:
				return settings.GetBoolSetting("cachemetadatafunctions", settings.GetBoolProperty(ConnectionFlag.CacheMetadataFunctions, true));
			case MetadataKind.FunctionParameter:
				return settings.GetBoolSetting("cachemetadatafunctionparameters", settings.GetBoolProperty(ConnectionFlag.CacheMetadataFunctionParameters, true));
			case MetadataKind.Index:
			{
				string s5 = settings.GetLocalProperty("cachemetadataindex");
				string s6 = settings.GetLocalProperty("cachemetadataindexes");
				bool s7 = settings.GetBoolProperty(ConnectionFlag.CacheMetadataIndexes, true);
				try
				{
					// Index caching follows the same singular, plural, flag precedence, and a
					// parse failure returns the flag value.
					return (!StringUtil.IsNullOrEmpty(s5)) ? StringUtil.ParseBool(s5, s7) : ((!StringUtil.IsNullOrEmpty(s6)) ? StringUtil.ParseBool(s6, s7) : s7);
				}
				catch (Exception)
				{
					return s7;
				}
			}
			// Any kind without a case above, Catalog included only through the shared case, is
			// treated as not cached.
			default:
				return false;
			}
		}

		/// <summary>
		/// The base class receives the same connection and source. The cache is not created here;
		/// that happens in EndTransaction.
		/// </summary>
		public CacheContextFactory(DataConnection connection, IDataSource source)
			: base(connection, source)
		{
			this.connection = connection;
			this.source = source;
			options = CreateOptions(connection);
		}

		/// <summary>
		/// Returns the catalog list. The cache is consulted only when options.AllowNulls is set,
		/// which CreateOptions derives from the Schema kind.
		/// </summary>
		public override NamedValues[] GetTables()
		{
			object syncRoot = null;
			object syncRoot2 = null;
			bool lockTaken;
			if (!options.AllowNulls)
			{
				return source.GetTables();
			}
			SchemaReaderBase reader = cache;
			NamedValues[] array = null;
			// Fast path: an unlocked cache read, taken only when the reader's version has the
			// feature bit. A tagged CodedException sends the request to LoadCatalogs to rebuild
			// the entry, while any other exception propagates.
			if (SupportsFeature(reader, NumericConstants.OneValue))
			{
				try
				{
					array = reader.GetCatalogs();
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
					array = LoadCatalogs();
				}
				// A null result here counts as a miss and falls through to the locked reads below.
				if (array != null)
				{
					LogCount("Retrieved catalog from MetaCache Success: {0} results", array);
					return array;
				}
			}
			// Second attempt, under the lock object returned for the CATALOG query. Re-reading
			// while holding it lets a thread that waited on the lock pick up what another thread
			// just saved. A tagged error is swallowed and treated as a miss.
			object obj = reader.ExecuteQuery("CATALOG", null, null, null);
			lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot = obj, ref lockTaken);
				try
				{
					array = reader.GetCatalogs();
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
			if (array != null)
			{
				LogCount("Retrieved catalog from MetaCache Success: {0} results", array);
				return array;
			}
			// Third attempt, under the ROOT lock. This lock is held for the rest of the method, so
			// the source fetch and the save are serialized with the other lookups that also take
			// ROOT.
			object obj2 = reader.ExecuteQuery("ROOT", null, null, null);
			bool lockTaken2 = false;
			try
			{
				Monitor.Enter(syncRoot = obj2, ref lockTaken2);
				bool flag = false;
				try
				{
					array = reader.GetCatalogs();
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
					// Remembers that the cache read failed with a tagged error, so the save below
					// calls LoadObjects first.
					flag = true;
				}
				if (array != null)
				{
					LogCount("Retrieved catalog from MetaCache Success: {0} results", array);
					return array;
				}
				// Every cache read missed: fetch from the live source while still holding the ROOT
				// lock.
				array = source.GetTables();
				LogCount("Retrieved catalog from LiveServer Success: {0} results", array);
				// The inner scalar lock is always taken inside the ROOT lock. Keep this order in
				// every method, because taking them the other way round in one place could
				// deadlock two threads.
				object obj3 = reader.ExecuteScalar("CATALOG", null, null, null);
				lockTaken = false;
				try
				{
					Monitor.Enter(syncRoot2 = obj3, ref lockTaken);
					// Runs only after a tagged error in the read above. It calls LoadObjects with
					// the parent label "ROOT" and the child label "CATALOG" before the catalogs
					// are saved.
					if (flag)
					{
						reader.LoadObjects(null, null, null, "ROOT", "CATALOG");
					}
					reader.SaveCatalogs(array);
					LogCount("Inserted catalog into MetaCache Success: {0} results", array);
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot2);
					}
				}
			}
			finally
			{
				if (lockTaken2)
				{
					Monitor.Exit(syncRoot);
				}
			}
			return array;
		}

		/// <summary>
		/// Returns the schemas of one catalog through the same three-stage cache lookup as
		/// GetTables. It is gated by options.IsReadOnly, which comes from the same Schema setting
		/// as AllowNulls.
		/// </summary>
		public override SchemaInfo[] GetIndexes(string catalog)
		{
			object syncRoot = null;
			object syncRoot2 = null;
			bool lockTaken;
			if (!options.IsReadOnly)
			{
				return source.GetIndexes(catalog);
			}
			SchemaReaderBase reader = cache;
			SchemaInfo[] array = null;
			if (SupportsFeature(reader, NumericConstants.OneValue))
			{
				try
				{
					array = reader.GetSchemas(catalog);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
					array = LoadSchemas(catalog);
				}
				if (array != null)
				{
					LogResult("Retrieved schema from MetaCache: [{0}] Success: {1} results", catalog, (INameValueSource[])array);
					return array;
				}
			}
			// The query lock is keyed by "SCHEMA" plus the catalog, so lookups for different
			// catalogs use whatever lock objects the reader returns for those arguments.
			object obj = reader.ExecuteQuery("SCHEMA", catalog, null, null);
			lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot = obj, ref lockTaken);
				try
				{
					array = reader.GetSchemas(catalog);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
			if (array != null)
			{
				LogResult("Retrieved schema from MetaCache: [{0}] Success: {1} results", catalog, (INameValueSource[])array);
				return array;
			}
			object obj2 = reader.ExecuteQuery("ROOT", null, null, null);
			bool lockTaken2 = false;
			try
			{
				Monitor.Enter(syncRoot = obj2, ref lockTaken2);
				bool flag = false;
				try
				{
					array = reader.GetSchemas(catalog);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
					flag = true;
				}
				if (array != null)
				{
					LogResult("Retrieved schema from MetaCache: [{0}] Success: {1} results", catalog, (INameValueSource[])array);
					return array;
				}
				// On a full miss, the source's GetIndexes supplies the schema list that is then
				// saved for this catalog.
				array = source.GetIndexes(catalog);
				LogResult("Retrieved schema from LiveServer: [{0}] Success: {1} results", catalog, (INameValueSource[])array);
				object obj3 = reader.ExecuteScalar("SCHEMA", catalog, null, null);
				lockTaken = false;
				try
				{
					Monitor.Enter(syncRoot2 = obj3, ref lockTaken);
					if (flag)
					{
						// Parent label "CATALOG" and child label "SCHEMA", scoped to this catalog,
						// when the earlier read failed with a tagged error.
						reader.LoadObjects(catalog, null, null, "CATALOG", "SCHEMA");
					}
					reader.SaveSchemas(catalog, array);
					LogResult("Inserted schema into MetaCache: [{0}] Success: {1} results", catalog, (INameValueSource[])array);
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot2);
					}
				}
			}
			finally
			{
				if (lockTaken2)
				{
					Monitor.Exit(syncRoot);
				}
			}
			return array;
		}

		/// <summary>
		/// Returns table entries for catalog/schema/table, filtered by table type. It is gated by
		/// options.IsBatch, which comes from the Table kind. Dummy table names get an empty array
		/// without touching cache or source.
		/// </summary>
		public override TableInfo[] GetForeignKeys(string catalog, string schema, string table, string[] tableTypes)
		{
			object syncRoot = null;
			string queryCatalog;
			string querySchema;
			string queryTable;
			object syncRoot2 = null;
			if (DummyTableCursor.IsDummyName(table))
			{
				return new TableInfo[0];
			}
			if (!options.IsBatch)
			{
				return source.GetForeignKeys(catalog, schema, table, tableTypes);
			}
			// Chooses the type filter passed to the cache and the source. The caller's array is
			// passed on only when it is non-null, has exactly one entry, Tables and Views are not
			// both bulk, and IgnoreTableTypeFilter is off; otherwise null is passed. Example:
			// {"TABLE","VIEW"} becomes null, so the query is unfiltered and both types are
			// filtered later.
			string[] array = (tableTypes != null && (!IsBulkCollection("Tables") || !IsBulkCollection("Views")) && !connection.GetBoolProperty(ConnectionFlag.IgnoreTableTypeFilter, false)) ? ((tableTypes.Length != 1) ? null : tableTypes) : null;
			SchemaReaderBase reader = cache;
			TableInfo[] array2 = null;
			if (SupportsFeature(reader, NumericConstants.OneValue))
			{
				try
				{
					array2 = reader.GetTables(catalog, schema, table, array);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
					array2 = LoadTables(catalog, schema, table, array);
				}
				if (array2 != null)
				{
					// The log shows the single type actually used, or <NULL> when no filter was
					// passed down.
					LogTableResult("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", table, (array == null) ? null : array[0], (INameValueSource[])array2);
					// A reference comparison: it is true only when the caller's types were
					// replaced by null above. In that case tableTypes is non-null, so
					// FilterByTableType always receives a real list.
					if (array != tableTypes)
					{
						array2 = FilterByTableType(array2, tableTypes);
					}
					return array2;
				}
			}
			// Second attempt under the TABLE query lock for these names. It re-reads with the same
			// reduced type filter as the fast path.
			object obj = reader.ExecuteQuery("TABLE", catalog, schema, table);
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot = obj, ref lockTaken);
				try
				{
					array2 = reader.GetTables(catalog, schema, table, array);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
			if (array2 != null)
			{
				LogTableResult("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", table, (array == null) ? null : array[0], (INameValueSource[])array2);
				if (array != tableTypes)
				{
					array2 = FilterByTableType(array2, tableTypes);
				}
				return array2;
			}
			object obj2 = reader.ExecuteQuery("ROOT", null, null, null);
			bool lockTaken2 = false;
			try
			{
				Monitor.Enter(syncRoot = obj2, ref lockTaken2);
				bool flag = false;
				try
				{
					array2 = reader.GetTables(catalog, schema, table, array);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
					flag = true;
				}
				if (array2 != null)
				{
					LogTableResult("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", table, (array == null) ? null : array[0], (INameValueSource[])array2);
					if (array != tableTypes)
					{
						array2 = FilterByTableType(array2, tableTypes);
					}
					return array2;
				}
				// By default the source is asked for every table in the catalog/schema rather than
				// just the named table, so one fetch fills the cache for later lookups.
				queryCatalog = catalog;
				querySchema = schema;
				queryTable = null;
				// The table name is passed to the source only when FilterTablesByName is on or a
				// TableNameFilter option value exists.
				if (connection.GetBoolProperty(ConnectionFlag.FilterTablesByName, false) || LdapConnectionFactory.Options.GetValue(ConnectionFlag.TableNameFilter) != null)
				{
					queryTable = table;
				}
				// For a bulk request, all three names are cleared so the source returns and the
				// cache stores everything, whatever this call asked for.
				if (IsBulkTableRequest(tableTypes))
				{
					queryCatalog = null;
					querySchema = null;
					queryTable = null;
				}
				array2 = source.GetForeignKeys(queryCatalog, querySchema, queryTable, array);
				// The scalar lock is keyed by the caller's original names, while LoadObjects and
				// SaveTables below receive the widened query names.
				object obj3 = reader.ExecuteScalar("TABLE", catalog, schema, table);
				bool lockTaken3 = false;
				try
				{
					Monitor.Enter(syncRoot2 = obj3, ref lockTaken3);
					LogTableResult("Retrieved table schema from LiveServer: Table: [{0}] TableType: [{1}] Success: {2} results", table, (array == null) ? null : array[0], (INameValueSource[])array2);
					if (flag)
					{
						reader.LoadObjects(queryCatalog, querySchema, queryTable, "SCHEMA", "TABLE");
					}
					// Saves under the widened names and the reduced type filter, so a later lookup
					// for another table in the same scope can find it in the cache.
					reader.SaveTables(queryCatalog, querySchema, queryTable, array, array2);
					LogTableResult("Inserted table schema into MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", table, (array == null) ? null : array[0], (INameValueSource[])array2);
				}
				finally
				{
					if (lockTaken3)
					{
						Monitor.Exit(syncRoot2);
					}
				}
			}
			finally
			{
				if (lockTaken2)
				{
					Monitor.Exit(syncRoot);
				}
			}
			// The source was queried with the reduced filter too, so the caller's full type list
			// is applied here. Example: a request for {"TABLE","VIEW"} keeps only entries whose
			// GetTableType is one of the two.
			if (array != tableTypes && array2 != null)
			{
				array2 = FilterByTableType(array2, tableTypes);
			}
			return array2;
		}

		/// <summary>
		/// Returns column descriptors for one table, gated by options.IsVerbose (the Column kind).
		/// A non-empty filter keeps only the columns whose native type name equals it, ignoring
		/// letter case.
		/// </summary>
		public override ColumnDescriptor[] GetViews(string catalog, string schema, string table, string filter)
		{
			object syncRoot = null;
			object syncRoot2 = null;
			string queryCatalog;
			string querySchema;
			string queryTable;
			// Dummy table names are answered from the dummy cursor's own columns, without cache or
			// source.
			if (DummyTableCursor.IsDummyName(table))
			{
				return DummyTableCursor.CreateCursor().GetColumns();
			}
			if (!options.IsVerbose)
			{
				return source.GetViews(catalog, schema, table, filter);
			}
			SchemaReaderBase reader = cache;
			ColumnDescriptor[] array = null;
			if (SupportsFeature(reader, NumericConstants.OneValue))
			{
				try
				{
					array = reader.GetIndexes(catalog, schema, table);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
					// LoadColumns may have stored columns for every table when Columns is a bulk
					// collection, so the cache is read again for just this table.
					array = LoadColumns(catalog, schema, table, filter);
					if (IsBulkCollection("Columns"))
					{
						array = reader.GetIndexes(catalog, schema, table);
					}
				}
				if (array != null)
				{
					if (!StringUtil.IsNullOrEmpty(filter))
					{
						array = FilterColumns(array, filter);
					}
					LogResult("Retrieved column schema from MetaCache: [{0}] Success: {1} results", table, (INameValueSource[])array);
					return array;
				}
			}
			// Second attempt under the COLUMNS lock. Whether Columns is bulk is read once here and
			// reused by the source fetch and the final re-read.
			object obj = reader.ExecuteQuery("COLUMNS", catalog, schema, table);
			bool flag = IsBulkCollection("Columns");
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot = obj, ref lockTaken);
				try
				{
					array = reader.GetIndexes(catalog, schema, table);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
			if (array != null)
			{
				if (!StringUtil.IsNullOrEmpty(filter))
				{
					array = FilterColumns(array, filter);
				}
				LogResult("Retrieved column schema from MetaCache: [{0}] Success: {1} results", table, (INameValueSource[])array);
				return array;
			}
			object obj2 = reader.ExecuteQuery("ROOT", null, null, null);
			bool lockTaken2 = false;
			try
			{
				Monitor.Enter(syncRoot = obj2, ref lockTaken2);
				bool flag2 = false;
				try
				{
					array = reader.GetIndexes(catalog, schema, table);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
					flag2 = true;
				}
				if (array != null)
				{
					if (!StringUtil.IsNullOrEmpty(filter))
					{
						array = FilterColumns(array, filter);
					}
					LogResult("Retrieved column schema from MetaCache: [{0}] Success: {1} results", table, (INameValueSource[])array);
					return array;
				}
				queryCatalog = catalog;
				querySchema = schema;
				queryTable = table;
				// In bulk mode the source is asked for all columns of all tables, with no filter,
				// so the complete set can be cached.
				if (flag)
				{
					queryCatalog = null;
					querySchema = null;
					queryTable = null;
				}
				array = source.GetViews(queryCatalog, querySchema, queryTable, flag ? null : filter);
				// Non-bulk with a filter: the source already applied the filter, so the partial
				// result is returned without saving. That keeps a filtered subset from being
				// stored as the table's full column list.
				if (!flag && !StringUtil.IsNullOrEmpty(filter))
				{
					return array;
				}
				LogResult("Retrieved column schema from LiveServer: [{0}] Success: {1} results", table, (INameValueSource[])array);
				object obj3 = reader.ExecuteScalar("COLUMNS", catalog, schema, table);
				bool lockTaken3 = false;
				try
				{
					Monitor.Enter(syncRoot2 = obj3, ref lockTaken3);
					if (flag2)
					{
						reader.LoadObjects(queryCatalog, querySchema, queryTable, "TABLE", "COLUMNS");
					}
					// The unfiltered result is saved under the query names: all nulls in bulk
					// mode, otherwise the requested table.
					reader.SaveIndexes(queryCatalog, querySchema, queryTable, array);
					LogResult("Inserted column schema into MetaCache: [{0}] Success: {1} results", queryCatalog, (INameValueSource[])array);
				}
				finally
				{
					if (lockTaken3)
					{
						Monitor.Exit(syncRoot2);
					}
				}
			}
			finally
			{
				if (lockTaken2)
				{
					Monitor.Exit(syncRoot);
				}
			}
			// After a bulk fetch, the array holds columns of every table, so the cache is read
			// again for this table, and the filter is applied after that read.
			if (flag)
			{
				array = reader.GetIndexes(catalog, schema, table);
				if (!StringUtil.IsNullOrEmpty(filter))
				{
					array = FilterColumns(array, filter);
				}
			}
			return array;
		}

		/// <summary>
		/// Returns index metadata for one table through the three-stage lookup keyed by "INDEXES",
		/// gated by options.IsCompact (the Index kind). The source's GetSequences supplies the data
		/// on a full miss.
		/// </summary>
		public override ConnectionSettings[] GetSequences(string catalog, string schema, string table)
		{
			object syncRoot = null;
			object syncRoot2 = null;
			bool lockTaken;
			if (!options.IsCompact)
			{
				return source.GetSequences(catalog, schema, table);
			}
			SchemaReaderBase reader = cache;
			ConnectionSettings[] array = null;
			if (SupportsFeature(reader, NumericConstants.OneValue))
			{
				try
				{
					array = reader.GetParameters(catalog, schema, table);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
					array = LoadIndexes(catalog, schema, table);
				}
				if (array != null)
				{
					LogResult("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", table, (INameValueSource[])array);
					return array;
				}
			}
			object obj = reader.ExecuteQuery("INDEXES", catalog, schema, table);
			lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot = obj, ref lockTaken);
				try
				{
					array = reader.GetParameters(catalog, schema, table);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
			if (array != null)
			{
				LogResult("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", table, (INameValueSource[])array);
				return array;
			}
			object obj2 = reader.ExecuteQuery("ROOT", null, null, null);
			bool lockTaken2 = false;
			try
			{
				Monitor.Enter(syncRoot = obj2, ref lockTaken2);
				bool flag = false;
				try
				{
					array = reader.GetParameters(catalog, schema, table);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
					flag = true;
				}
				if (array != null)
				{
					LogResult("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", table, (INameValueSource[])array);
					return array;
				}
				array = source.GetSequences(catalog, schema, table);
				LogResult("Retrieved indexes schema from LiveServer: [{0}] Success: {1} results", table, (INameValueSource[])array);
				object obj3 = reader.ExecuteScalar("INDEXES", catalog, schema, table);
				lockTaken = false;
				try
				{
					Monitor.Enter(syncRoot2 = obj3, ref lockTaken);
					if (flag)
					{
						// Parent label "TABLE" and child label "INDEXES", scoped to this table,
						// when the earlier read failed with a tagged error.
						reader.LoadObjects(catalog, schema, table, "TABLE", "INDEXES");
					}
					reader.SaveParameters(catalog, schema, table, array);
					LogResult("Inserted indexes schema into MetaCache: [{0}] Success: {1} results", table, (INameValueSource[])array);
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot2);
					}
				}
			}
			finally
			{
				if (lockTaken2)
				{
					Monitor.Exit(syncRoot);
				}
			}
			return array;
		}

		/// <summary>
		/// Returns procedure entries for catalog/schema/procedure through the three-stage lookup
		/// keyed by "PROCEDURE", gated by options.TraceEnabled (the Procedure kind). On a full miss
		/// the data comes from source.GetSynonyms and is saved through SaveTableColumns.
		/// </summary>
		public override ProcedureInfo[] GetSynonyms(string catalog, string schema, string procedure)
		{
			object syncRoot = null;
			object syncRoot2 = null;
			bool lockTaken;
			if (!options.TraceEnabled)
			{
				return source.GetSynonyms(catalog, schema, procedure);
			}
			SchemaReaderBase reader = cache;
			ProcedureInfo[] array = null;
			if (SupportsFeature(reader, NumericConstants.OneValue))
			{
				try
				{
					array = reader.GetTableColumns(catalog, schema, procedure);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
					array = LoadProcedures(catalog, schema, procedure);
				}
				if (array != null)
				{
					LogResult("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", procedure, (INameValueSource[])array);
					return array;
				}
			}
			object obj = reader.ExecuteQuery("PROCEDURE", catalog, schema, procedure);
			lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot = obj, ref lockTaken);
				try
				{
					array = reader.GetTableColumns(catalog, schema, procedure);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
			if (array != null)
			{
				LogResult("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", procedure, (INameValueSource[])array);
				return array;
			}
			object obj2 = reader.ExecuteQuery("ROOT", null, null, null);
			bool lockTaken2 = false;
			try
			{
				Monitor.Enter(syncRoot = obj2, ref lockTaken2);
				bool flag = false;
				try
				{
					array = reader.GetTableColumns(catalog, schema, procedure);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
					flag = true;
				}
				if (array != null)
				{
					LogResult("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", procedure, (INameValueSource[])array);
					return array;
				}
				array = source.GetSynonyms(catalog, schema, procedure);
				LogResult("Retrieved procedure schema from LiveServer: [{0}] Success: {1} results", procedure, (INameValueSource[])array);
				object obj3 = reader.ExecuteScalar("PROCEDURE", catalog, schema, procedure);
				lockTaken = false;
				try
				{
					Monitor.Enter(syncRoot2 = obj3, ref lockTaken);
					if (flag)
					{
						reader.LoadObjects(catalog, schema, procedure, "SCHEMA", "PROCEDURE");
					}
					reader.SaveTableColumns(catalog, schema, procedure, array);
					LogResult("Inserted procedure schema into MetaCache: [{0}] Success: {1} results", procedure, (INameValueSource[])array);
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot2);
					}
				}
			}
			finally
			{
				if (lockTaken2)
				{
					Monitor.Exit(syncRoot);
				}
			}
			return array;
		}

		/// <summary>
		/// Returns procedure parameters through the three-stage lookup keyed by "PARAMETERS", gated
		/// by options.IsDebug (the ProcedureParameter kind). Cache reads use reader.GetForeignKeys,
		/// and misses are filled from source.GetTriggers.
		/// </summary>
		public override ParameterInfo2[] GetTriggers(string catalog, string schema, string procedure)
		{
			object syncRoot = null;
			object syncRoot2 = null;
			bool lockTaken;
			if (!options.IsDebug)
			{
				return source.GetTriggers(catalog, schema, procedure);
			}
			SchemaReaderBase reader = cache;
			ParameterInfo2[] array = null;
			if (SupportsFeature(reader, NumericConstants.OneValue))
			{
				try
				{
					array = reader.GetForeignKeys(catalog, schema, procedure);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
					array = LoadProcedureParameters(catalog, schema, procedure);
				}
				if (array != null)
				{
					LogResult("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", procedure, (INameValueSource[])array);
					return array;
				}
			}
			object obj = reader.ExecuteQuery("PARAMETERS", catalog, schema, procedure);
			lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot = obj, ref lockTaken);
				try
				{
					array = reader.GetForeignKeys(catalog, schema, procedure);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
			if (array != null)
			{
				LogResult("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", procedure, (INameValueSource[])array);
				return array;
			}
			object obj2 = reader.ExecuteQuery("ROOT", null, null, null);
			bool lockTaken2 = false;
			try
			{
				Monitor.Enter(syncRoot = obj2, ref lockTaken2);
				bool flag = false;
				try
				{
					array = reader.GetForeignKeys(catalog, schema, procedure);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
					flag = true;
				}
				if (array != null)
				{
					LogResult("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", procedure, (INameValueSource[])array);
					return array;
				}
				array = source.GetTriggers(catalog, schema, procedure);
				LogResult("Retrieved procedure parameters schema from LiveServer: [{0}] Success: {1} results", procedure, (INameValueSource[])array);
				object obj3 = reader.ExecuteScalar("PARAMETERS", catalog, schema, procedure);
				lockTaken = false;
				try
				{
					Monitor.Enter(syncRoot2 = obj3, ref lockTaken);
					if (flag)
					{
						reader.LoadObjects(catalog, schema, procedure, "PROCEDURE", "PARAMETERS");
					}
					reader.SaveForeignKeys(catalog, schema, procedure, array);
					LogResult("Inserted procedure parameters schema into MetaCache: [{0}] Success: {1} results", procedure, (INameValueSource[])array);
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot2);
					}
				}
			}
			finally
			{
				if (lockTaken2)
				{
					Monitor.Exit(syncRoot);
				}
			}
			return array;
		}

		/// <summary>
		/// Writes a level-2 MetaSchema log line with the result count in placeholder {0}. The
		/// logger check comes first, so nothing is formatted when logging is off.
		/// </summary>
		private void LogCount(string format, INameValueSource[] results)
		{
			CommandContext logger = connection.GetLogger();
			if (logger != null && logger.IsLogEnabled(2, LogCategory.MetaSchema))
			{
				// A null result array is logged as 0 results rather than failing.
				int num = ((results != null) ? results.Length : 0);
				connection.Log(2, LogCategory.MetaSchema, StringFormatter.Format(format, new object[] { num }), new object[0]);
			}
		}

		/// <summary>
		/// Like LogCount, but {0} is the object name and {1} the count. A null name prints as
		/// "&lt;NULL&gt;", for example when a catalog is not given.
		/// </summary>
		private void LogResult(string format, string name, INameValueSource[] results)
		{
			CommandContext logger = connection.GetLogger();
			if (logger != null && logger.IsLogEnabled(2, LogCategory.MetaSchema))
			{
				string text = ((name == null) ? "<NULL>" : name);
				int num = ((results != null) ? results.Length : 0);
				connection.Log(2, LogCategory.MetaSchema, StringFormatter.Format(format, new object[] { text, num }), new object[0]);
			}
		}

		/// <summary>
		/// Adds the table type as {1} between the name and the count. A null type, meaning no type
		/// filter was passed down, prints as "&lt;NULL&gt;".
		/// </summary>
		private void LogTableResult(string format, string name, string tableType, INameValueSource[] results)
		{
			CommandContext logger = connection.GetLogger();
			if (logger != null && logger.IsLogEnabled(2, LogCategory.MetaSchema))
			{
				string text = ((name == null) ? "<NULL>" : name);
				string text2 = ((tableType == null) ? "<NULL>" : tableType);
				int num = ((results != null) ? results.Length : 0);
				connection.Log(2, LogCategory.MetaSchema, StringFormatter.Format(format, new object[] { text, text2, num }), new object[0]);
			}
		}

		/// <summary>
		/// Returns function parameters through the three-stage lookup keyed by "FUNC_PARAMETERS",
		/// gated by options.IsEnabled (the FunctionParameter kind). Cache reads use
		/// reader.GetPrimaryKeys, and misses are filled from source.GetPartitions.
		/// </summary>
		public override ParameterInfo2[] GetPartitions(string catalog, string schema, string function)
		{
			object syncRoot = null;
			object syncRoot2 = null;
			bool lockTaken;
			if (!options.IsEnabled)
			{
				return source.GetPartitions(catalog, schema, function);
			}
			SchemaReaderBase reader = cache;
			ParameterInfo2[] array = null;
			if (SupportsFeature(reader, NumericConstants.OneValue))
			{
				try
				{
					array = reader.GetPrimaryKeys(catalog, schema, function);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
					// This repair path calls LoadFunctionParameters, which, as its summary says,
					// holds no lock while it fetches and saves.
					array = LoadFunctionParameters(catalog, schema, function);
				}
				if (array != null)
				{
					LogResult("Retrieved function parameters schema from MetaCache: [{0}] Success: {1} results", function, (INameValueSource[])array);
					return array;
				}
			}
			object obj = reader.ExecuteQuery("FUNC_PARAMETERS", catalog, schema, function);
			lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot = obj, ref lockTaken);
				try
				{
					array = reader.GetPrimaryKeys(catalog, schema, function);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
			if (array != null)
			{
				LogResult("Retrieved function parameters schema from MetaCache: [{0}] Success: {1} results", function, (INameValueSource[])array);
				return array;
			}
			object obj2 = reader.ExecuteQuery("ROOT", null, null, null);
			bool lockTaken2 = false;
			try
			{
				Monitor.Enter(syncRoot = obj2, ref lockTaken2);
				bool flag = false;
				try
				{
					array = reader.GetPrimaryKeys(catalog, schema, function);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
					flag = true;
				}
				if (array != null)
				{
					LogResult("Retrieved function parameters schema from MetaCache: [{0}] Success: {1} results", function, (INameValueSource[])array);
					return array;
				}
				array = source.GetPartitions(catalog, schema, function);
				LogResult("Retrieved function parameters schema from LiveServer: [{0}] Success: {1} results", function, (INameValueSource[])array);
				object obj3 = reader.ExecuteScalar("FUNC_PARAMETERS", catalog, schema, function);
				lockTaken = false;
				try
				{
					Monitor.Enter(syncRoot2 = obj3, ref lockTaken);
					if (flag)
					{
						reader.LoadObjects(catalog, schema, function, "FUNCTION", "FUNC_PARAMETERS");
					}
					reader.SavePrimaryKeys(catalog, schema, function, array);
					LogResult("Inserted function parameters schema into MetaCache: [{0}] Success: {1} results", function, (INameValueSource[])array);
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot2);
					}
				}
			}
			finally
			{
				if (lockTaken2)
				{
					Monitor.Exit(syncRoot);
				}
			}
			return array;
		}

		/// <summary>
		/// Returns function entries through the three-stage lookup keyed by "FUNCTION", gated by
		/// options.IsStrict (the Function kind). Cache reads use reader.GetViewColumns, and misses
		/// are filled from source.GetConstraints.
		/// </summary>
		public override ProcedureInfo[] GetConstraints(string catalog, string schema, string function)
		{
			object syncRoot = null;
			object syncRoot2 = null;
			bool lockTaken;
			if (!options.IsStrict)
			{
				return source.GetConstraints(catalog, schema, function);
			}
			SchemaReaderBase reader = cache;
			ProcedureInfo[] array = null;
			if (SupportsFeature(reader, NumericConstants.OneValue))
			{
				try
				{
					array = reader.GetViewColumns(catalog, schema, function);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
					array = LoadFunctions(catalog, schema, function);
				}
				if (array != null)
				{
					LogResult("Retrieved function schema from MetaCache: [{0}] Success: {1} results", function, (INameValueSource[])array);
					return array;
				}
			}
			object obj = reader.ExecuteQuery("FUNCTION", catalog, schema, function);
			lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot = obj, ref lockTaken);
				try
				{
					array = reader.GetViewColumns(catalog, schema, function);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
			if (array != null)
			{
				LogResult("Retrieved function schema from MetaCache: [{0}] Success: {1} results", function, (INameValueSource[])array);
				return array;
			}
			object obj2 = reader.ExecuteQuery("ROOT", null, null, null);
			bool lockTaken2 = false;
			try
			{
				Monitor.Enter(syncRoot = obj2, ref lockTaken2);
				bool flag = false;
				try
				{
					array = reader.GetViewColumns(catalog, schema, function);
				}
				catch (CodedException ex)
				{
					if (!DriverExceptionHelper.IsTaggedError(ex))
					{
						throw;
					}
					flag = true;
				}
				if (array != null)
				{
					LogResult("Retrieved function schema from MetaCache: [{0}] Success: {1} results", function, (INameValueSource[])array);
					return array;
				}
				array = source.GetConstraints(catalog, schema, function);
				LogResult("Retrieved function schema from LiveServer: [{0}] Success: {1} results", function, (INameValueSource[])array);
				object obj3 = reader.ExecuteScalar("FUNCTION", catalog, schema, function);
				lockTaken = false;
				try
				{
					Monitor.Enter(syncRoot2 = obj3, ref lockTaken);
					if (flag)
					{
						reader.LoadObjects(catalog, schema, function, "SCHEMA", "FUNCTION");
					}
					reader.SaveViewColumns(catalog, schema, function, array);
					LogResult("Inserted function schema into MetaCache: [{0}] Success: {1} results", function, (INameValueSource[])array);
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot2);
					}
				}
			}
			finally
			{
				if (lockTaken2)
				{
					Monitor.Exit(syncRoot);
				}
			}
			return array;
		}

		/// <summary>
		/// Creates the cache reader and looks up the schema source. Every enabled lookup depends on
		/// the cache field set here. It throws InvalidOperation when there is no source to fall
		/// back to.
		/// </summary>
		public override void EndTransaction()
		{
			if (source == null)
			{
				throw CacheErrorFactory.Create(ErrorCode.InvalidOperation, "There is no source DataContext!", new object[0]);
			}
			try
			{
				// The registered ISchemaSource may be absent. In that case GetTableKind falls back
				// to its "TABLE" comparison.
				schemaSource = (ISchemaSource)connection.GetRegisteredService(typeof(ISchemaSource));
				cache = new CacheFactory().CreateCache(connection);
				cache.LoadSettings();
			}
			catch (Exception ex)
			{
				// Any failure while setting up the cache is logged at level 1 under the MetaCache
				// category with the full exception message, then rethrown unchanged.
				CommandContext logger = connection.GetLogger();
				if (logger != null)
				{
					logger.WriteLog(1, LogCategory.MetaCache.WithExtra("MetadataCacheContext"), StringUtil.GetFullMessage(ex), new object[0]);
				}
				throw;
			}
		}

		/// <summary>
		/// Initializes the cache reader, but only after EndTransaction has created one. Before
		/// that, the call does nothing.
		/// </summary>
		public override void Pump()
		{
			if (cache != null)
			{
				cache.Initialize();
			}
		}

		/// <summary>
		/// Maps each metadata kind's caching switch onto the option properties the lookups test.
		/// Two pairs share a value: AllowNulls and IsReadOnly both come from Schema, and UseCache
		/// and IsBatch both come from Table.
		/// </summary>
		public static CacheOptions CreateOptions(ConfigSource settings)
		{
			CacheOptions result = new CacheOptions();
			// Catalog and Schema resolve the same way in IsCacheEnabled, so only Schema is
			// evaluated for the catalog and schema lookups.
			result.AllowNulls = result.IsReadOnly = IsCacheEnabled(MetadataKind.Schema, settings);
			result.UseCache = result.IsBatch = IsCacheEnabled(MetadataKind.Table, settings);
			result.IsVerbose = IsCacheEnabled(MetadataKind.Column, settings);
			result.TraceEnabled = IsCacheEnabled(MetadataKind.Procedure, settings);
			result.IsStrict = IsCacheEnabled(MetadataKind.Function, settings);
			result.IsDebug = IsCacheEnabled(MetadataKind.ProcedureParameter, settings);
			result.IsEnabled = IsCacheEnabled(MetadataKind.FunctionParameter, settings);
			result.IsCompact = IsCacheEnabled(MetadataKind.Index, settings);
			return result;
		}

		/// <summary>
		/// Builds a flag set where each property records whether DataTypeConverter reports the
		/// named metadata collection as supported in these settings.
		/// </summary>
		public static OptionFlags CreateOptionFlags(ConfigSource settings)
		{
			return new OptionFlags
			{
				EnableCache = DataTypeConverter.IsCollectionSupported(settings, "Catalogs"),
				SkipValidation = DataTypeConverter.IsCollectionSupported(settings, "Schemas"),
				UseNativeDriver = DataTypeConverter.IsCollectionSupported(settings, "Tables"),
				ForceSync = DataTypeConverter.IsCollectionSupported(settings, "Views"),
				IsReadOnly = DataTypeConverter.IsCollectionSupported(settings, "Columns"),
				TrackChanges = DataTypeConverter.IsCollectionSupported(settings, "Procedures"),
				FlushOnClose = DataTypeConverter.IsCollectionSupported(settings, "SPParameters"),
				LogQueries = DataTypeConverter.IsCollectionSupported(settings, "Indexes")
			};
		}

		/// <summary>
		/// Exposes the cache reader created by EndTransaction. It is null before EndTransaction
		/// runs.
		/// </summary>
		public SchemaReaderBase GetCache()
		{
			return cache;
		}

		/// <summary>
		/// True when the reader's version value and the feature mask share at least one set bit.
		/// </summary>
		private static bool SupportsFeature(SchemaReaderBase reader, long feature)
		{
			return (reader.GetVersion() & feature) != 0;
		}

		/// <summary>
		/// Repairs or re-reads the catalog entry after the fast path hit a tagged error. It first
		/// retries under the CATALOG query lock, and only a new tagged error leads to the rebuild
		/// in the catch block.
		/// </summary>
		private NamedValues[] LoadCatalogs()
		{
			SchemaReaderBase reader = cache;
			bool lockTaken = false;
			object syncRoot = null;
			object syncRoot2 = null;
			try
			{
				object obj = reader.ExecuteQuery("CATALOG", null, null, null);
				try
				{
					Monitor.Enter(syncRoot = obj, ref lockTaken);
					NamedValues[] array = reader.GetCatalogs();
					if (array != null)
					{
						// A non-null cached array ends the method here. A null one falls out of
						// the try and returns null, which the caller then treats as a miss.
						return array;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			catch (CodedException ex)
			{
				// A tagged error, including one raised while obtaining the lock object, triggers a
				// rebuild. Any other exception goes to the caller.
				if (!DriverExceptionHelper.IsTaggedError(ex))
				{
					throw;
				}
				bool lockTaken2 = false;
				object obj2 = reader.ExecuteQuery("ROOT", null, null, null);
				try
				{
					Monitor.Enter(syncRoot = obj2, ref lockTaken2);
					NamedValues[] array2 = source.GetTables();
					object obj3 = reader.ExecuteScalar("CATALOG", null, null, null);
					lockTaken = false;
					try
					{
						Monitor.Enter(syncRoot2 = obj3, ref lockTaken);
						// Always calls LoadObjects with parent "ROOT" and child "CATALOG" before
						// saving the freshly fetched catalogs. All of this happens inside the ROOT
						// then CATALOG lock order used by GetTables.
						reader.LoadObjects(null, null, null, "ROOT", "CATALOG");
						reader.SaveCatalogs(array2);
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(syncRoot2);
						}
					}
					return array2;
				}
				finally
				{
					if (lockTaken2)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same retry-then-rebuild shape as LoadCatalogs, for the schemas of catalog str. The
		/// rebuild fetches from source.GetIndexes and saves under that catalog.
		/// </summary>
		private SchemaInfo[] LoadSchemas(string str)
		{
			SchemaReaderBase reader = cache;
			bool lockTaken = false;
			object syncRoot = null;
			object syncRoot2 = null;
			try
			{
				object obj = reader.ExecuteQuery("SCHEMA", str, null, null);
				try
				{
					Monitor.Enter(syncRoot = obj, ref lockTaken);
					SchemaInfo[] array = reader.GetSchemas(str);
					if (array != null)
					{
						return array;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			catch (CodedException ex)
			{
				if (!DriverExceptionHelper.IsTaggedError(ex))
				{
					throw;
				}
				bool lockTaken2 = false;
				object obj2 = reader.ExecuteQuery("ROOT", null, null, null);
				try
				{
					Monitor.Enter(syncRoot = obj2, ref lockTaken2);
					SchemaInfo[] array2 = source.GetIndexes(str);
					// The scalar lock here is obtained with null names. Only LoadObjects and
					// SaveSchemas below receive the catalog.
					object obj3 = reader.ExecuteScalar("SCHEMA", null, null, null);
					lockTaken = false;
					try
					{
						Monitor.Enter(syncRoot2 = obj3, ref lockTaken);
						reader.LoadObjects(str, null, null, "CATALOG", "SCHEMA");
						reader.SaveSchemas(str, array2);
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(syncRoot2);
						}
					}
					return array2;
				}
				finally
				{
					if (lockTaken2)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Retry-then-rebuild for the columns of one table. On a cache hit it applies the
		/// native-type filter before returning.
		/// </summary>
		private ColumnDescriptor[] LoadColumns(string catalog, string schema, string table, string filter)
		{
			SchemaReaderBase reader = cache;
			bool lockTaken = false;
			object syncRoot = null;
			object syncRoot2 = null;
			try
			{
				object obj = reader.ExecuteQuery("COLUMNS", catalog, schema, table);
				try
				{
					Monitor.Enter(syncRoot = obj, ref lockTaken);
					ColumnDescriptor[] array = reader.GetIndexes(catalog, schema, table);
					if (array != null)
					{
						if (!StringUtil.IsNullOrEmpty(filter))
						{
							array = FilterColumns(array, filter);
						}
						return array;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			catch (CodedException ex)
			{
				if (!DriverExceptionHelper.IsTaggedError(ex))
				{
					throw;
				}
				// When Columns is a bulk collection, the names are cleared so the rebuild fetches
				// and stores the columns of every table. The caller then re-reads this table from
				// the cache.
				bool flag = IsBulkCollection("Columns");
				if (flag)
				{
					catalog = null;
					schema = null;
					table = null;
				}
				bool lockTaken2 = false;
				object obj2 = reader.ExecuteQuery("ROOT", null, null, null);
				try
				{
					Monitor.Enter(syncRoot = obj2, ref lockTaken2);
					ColumnDescriptor[] array2 = source.GetViews(catalog, schema, table, flag ? null : filter);
					// Non-bulk with a filter: the source result is filtered and returned without
					// being saved, matching GetViews.
					if (!flag && !StringUtil.IsNullOrEmpty(filter))
					{
						array2 = FilterColumns(array2, filter);
						return array2;
					}
					// The scalar lock is obtained with the "TABLE" label and null names. Saving
					// happens under the widened names set above.
					object obj3 = reader.ExecuteScalar("TABLE", null, null, null);
					lockTaken = false;
					try
					{
						Monitor.Enter(syncRoot2 = obj3, ref lockTaken);
						reader.LoadObjects(catalog, schema, table, "TABLE", "COLUMNS");
						reader.SaveIndexes(catalog, schema, table, array2);
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(syncRoot2);
						}
					}
					// In bulk mode the source got no filter, so the filter is applied to the whole
					// fetched set. GetViews then re-reads the single table from the cache.
					if (flag && !StringUtil.IsNullOrEmpty(filter))
					{
						array2 = FilterColumns(array2, filter);
					}
					return array2;
				}
				finally
				{
					if (lockTaken2)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Retry-then-rebuild for index metadata of one table. Data comes from source.GetSequences
		/// and is stored through SaveParameters with parent "TABLE" and child "INDEXES".
		/// </summary>
		private ConnectionSettings[] LoadIndexes(string catalog, string schema, string table)
		{
			SchemaReaderBase reader = cache;
			bool lockTaken = false;
			object syncRoot = null;
			object syncRoot2 = null;
			try
			{
				object obj = reader.ExecuteQuery("INDEXES", catalog, schema, table);
				try
				{
					Monitor.Enter(syncRoot = obj, ref lockTaken);
					ConnectionSettings[] array = reader.GetParameters(catalog, schema, table);
					if (array != null)
					{
						return array;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			catch (CodedException ex)
			{
				if (!DriverExceptionHelper.IsTaggedError(ex))
				{
					throw;
				}
				bool lockTaken2 = false;
				object obj2 = reader.ExecuteQuery("ROOT", null, null, null);
				try
				{
					Monitor.Enter(syncRoot = obj2, ref lockTaken2);
					ConnectionSettings[] array = source.GetSequences(catalog, schema, table);
					object obj3 = reader.ExecuteScalar("TABLE", null, null, null);
					lockTaken = false;
					try
					{
						Monitor.Enter(syncRoot2 = obj3, ref lockTaken);
						reader.LoadObjects(catalog, schema, table, "TABLE", "INDEXES");
						reader.SaveParameters(catalog, schema, table, array);
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(syncRoot2);
						}
					}
					return array;
				}
				finally
				{
					if (lockTaken2)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Retry-then-rebuild for table entries. It widens the query names by the same rules as
		/// GetForeignKeys, so the repaired cache has the same scope as a normal fill.
		/// </summary>
		private TableInfo[] LoadTables(string catalog, string schema, string table, string[] tableTypes)
		{
			SchemaReaderBase reader = cache;
			bool lockTaken = false;
			object syncRoot = null;
			object syncRoot2 = null;
			try
			{
				object obj = reader.ExecuteQuery("TABLE", catalog, schema, table);
				try
				{
					Monitor.Enter(syncRoot = obj, ref lockTaken);
					TableInfo[] array = reader.GetTables(catalog, schema, table, tableTypes);
					if (array != null)
					{
						return array;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			catch (CodedException ex)
			{
				if (!DriverExceptionHelper.IsTaggedError(ex))
				{
					throw;
				}
				// As in GetForeignKeys, the source is asked for one table only when
				// FilterTablesByName or a TableNameFilter value is set; otherwise it is asked for
				// the whole schema, or for everything on a bulk request.
				string queryCatalog = catalog;
				string querySchema = schema;
				string queryTable = null;
				if (connection.GetBoolProperty(ConnectionFlag.FilterTablesByName, false) || LdapConnectionFactory.Options.GetValue(ConnectionFlag.TableNameFilter) != null)
				{
					queryTable = table;
				}
				if (IsBulkTableRequest(tableTypes))
				{
					queryCatalog = null;
					querySchema = null;
					queryTable = null;
				}
				bool lockTaken2 = false;
				object obj2 = reader.ExecuteQuery("ROOT", null, null, null);
				try
				{
					Monitor.Enter(syncRoot = obj2, ref lockTaken2);
					object obj3 = reader.ExecuteScalar("TABLE", null, null, null);
					lockTaken = false;
					try
					{
						Monitor.Enter(syncRoot2 = obj3, ref lockTaken);
						// Unlike the other loaders, the source fetch here runs while both the ROOT
						// lock and the scalar lock are held.
						TableInfo[] array2 = source.GetForeignKeys(queryCatalog, querySchema, queryTable, tableTypes);
						reader.LoadObjects(queryCatalog, querySchema, queryTable, "SCHEMA", "TABLE");
						reader.SaveTables(queryCatalog, querySchema, queryTable, tableTypes, array2);
						return array2;
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(syncRoot2);
						}
					}
				}
				finally
				{
					if (lockTaken2)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Retry-then-rebuild for procedure entries, using source.GetSynonyms and SaveTableColumns
		/// with parent "SCHEMA" and child "PROCEDURE".
		/// </summary>
		private ProcedureInfo[] LoadProcedures(string catalog, string schema, string procedure)
		{
			SchemaReaderBase reader = cache;
			bool lockTaken = false;
			object syncRoot = null;
			object syncRoot2 = null;
			try
			{
				object obj = reader.ExecuteQuery("PROCEDURE", catalog, schema, procedure);
				try
				{
					Monitor.Enter(syncRoot = obj, ref lockTaken);
					ProcedureInfo[] array = reader.GetTableColumns(catalog, schema, procedure);
					if (array != null)
					{
						return array;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			catch (CodedException ex)
			{
				if (!DriverExceptionHelper.IsTaggedError(ex))
				{
					throw;
				}
				bool lockTaken2 = false;
				object obj2 = reader.ExecuteQuery("ROOT", null, null, null);
				try
				{
					Monitor.Enter(syncRoot = obj2, ref lockTaken2);
					ProcedureInfo[] array2 = source.GetSynonyms(catalog, schema, procedure);
					object obj3 = reader.ExecuteScalar("PROCEDURE", null, null, null);
					lockTaken = false;
					try
					{
						Monitor.Enter(syncRoot2 = obj3, ref lockTaken);
						reader.LoadObjects(catalog, schema, procedure, "SCHEMA", "PROCEDURE");
						reader.SaveTableColumns(catalog, schema, procedure, array2);
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(syncRoot2);
						}
					}
					return array2;
				}
				finally
				{
					if (lockTaken2)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Rebuild for procedure parameters, under the same locks as the other loaders.
		/// </summary>
		private ParameterInfo2[] LoadProcedureParameters(string catalog, string schema, string procedure)
		{
			SchemaReaderBase reader = cache;
			try
			{
				// The lock statement takes and releases the same monitor as the explicit
				// Monitor.Enter blocks in the other loaders, including when an exception leaves
				// the block.
				lock (reader.ExecuteQuery("PARAMETERS", catalog, schema, procedure))
				{
					ParameterInfo2[] array = reader.GetForeignKeys(catalog, schema, procedure);
					if (array != null)
					{
						return array;
					}
				}
			}
			catch (CodedException ex)
			{
				if (!DriverExceptionHelper.IsTaggedError(ex))
				{
					throw;
				}
				// The rebuild keeps the ROOT lock as the outer lock and the PARAMETERS scalar lock
				// as the inner one, the same order GetTriggers uses.
				lock (reader.ExecuteQuery("ROOT", null, null, null))
				{
					ParameterInfo2[] array2 = source.GetTriggers(catalog, schema, procedure);
					lock (reader.ExecuteScalar("PARAMETERS", catalog, schema, procedure))
					{
						reader.LoadObjects(catalog, schema, procedure, "PROCEDURE", "PARAMETERS");
						reader.SaveForeignKeys(catalog, schema, procedure, array2);
					}
					return array2;
				}
			}
			return null;
		}

		/// <summary>
		/// Retry-then-rebuild for function entries, using source.GetConstraints and SaveViewColumns
		/// with parent "SCHEMA" and child "FUNCTION".
		/// </summary>
		private ProcedureInfo[] LoadFunctions(string catalog, string schema, string function)
		{
			SchemaReaderBase reader = cache;
			bool lockTaken = false;
			object syncRoot = null;
			object syncRoot2 = null;
			try
			{
				object obj = reader.ExecuteQuery("FUNCTION", catalog, schema, function);
				try
				{
					Monitor.Enter(syncRoot = obj, ref lockTaken);
					ProcedureInfo[] array = reader.GetViewColumns(catalog, schema, function);
					if (array != null)
					{
						return array;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			catch (CodedException ex)
			{
				if (!DriverExceptionHelper.IsTaggedError(ex))
				{
					throw;
				}
				bool lockTaken2 = false;
				object obj2 = reader.ExecuteQuery("ROOT", null, null, null);
				try
				{
					Monitor.Enter(syncRoot = obj2, ref lockTaken2);
					ProcedureInfo[] array2 = source.GetConstraints(catalog, schema, function);
					object obj3 = reader.ExecuteScalar("FUNCTION", null, null, null);
					lockTaken = false;
					try
					{
						Monitor.Enter(syncRoot2 = obj3, ref lockTaken);
						reader.LoadObjects(catalog, schema, function, "SCHEMA", "FUNCTION");
						reader.SaveViewColumns(catalog, schema, function, array2);
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(syncRoot2);
						}
					}
					return array2;
				}
				finally
				{
					if (lockTaken2)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Rebuild for function parameters. Unlike the other loaders, it takes no locks here.
		/// </summary>
		private ParameterInfo2[] LoadFunctionParameters(string catalog, string schema, string function)
		{
			SchemaReaderBase reader = cache;
			try
			{
				// A plain read. A null result returns null, and GetPartitions then goes on to its
				// locked reads.
				ParameterInfo2[] array = reader.GetPrimaryKeys(catalog, schema, function);
				if (array != null)
				{
					return array;
				}
			}
			catch (CodedException ex)
			{
				if (!DriverExceptionHelper.IsTaggedError(ex))
				{
					throw;
				}
				// A tagged error fetches the parameters from the source, then calls LoadObjects
				// and SavePrimaryKeys for this function and returns the fetched array.
				ParameterInfo2[] array2 = source.GetPartitions(catalog, schema, function);
				reader.LoadObjects(catalog, schema, function, "FUNCTION", "FUNC_PARAMETERS");
				reader.SavePrimaryKeys(catalog, schema, function, array2);
				return array2;
			}
			return null;
		}

		/// <summary>
		/// Keeps, in their original order, the tables whose GetTableType is contained in
		/// tableTypes. Callers pass it only a non-null tableTypes, and an empty input gives an
		/// empty array.
		/// </summary>
		private TableInfo[] FilterByTableType(TableInfo[] tables, string[] tableTypes)
		{
			TableCollection collection = new TableCollection();
			int num = tables.Length - 1;
			for (int index = 0; index <= num; index++)
			{
				TableInfo table = tables[index];
				if (StringUtil.Contains(tableTypes, table.GetTableType()))
				{
					collection.Add(table);
				}
			}
			return collection.ToArray();
		}

		/// <summary>
		/// Keeps the columns whose native type name equals filter, ignoring letter case. For
		/// example, filter "int" keeps INT columns and drops VARCHAR ones.
		/// </summary>
		private ColumnDescriptor[] FilterColumns(ColumnDescriptor[] columns, string filter)
		{
			ColumnMapping mapping = new ColumnMapping();
			int num = columns.Length - 1;
			for (int index = 0; index <= num; index++)
			{
				ColumnDescriptor column = columns[index];
				if (StringUtil.EqualsIgnoreCase(filter, column.GetNativeTypeName()))
				{
					mapping.Add(column);
				}
			}
			return mapping.ToArray();
		}

		/// <summary>
		/// Decides whether a table request should fetch everything. It is true when both Tables and
		/// Views are bulk, or when only one of them is bulk and every requested type classifies as
		/// that kind.
		/// </summary>
		private bool IsBulkTableRequest(string[] tableTypes)
		{
			bool flag = IsBulkCollection("Tables");
			bool flag2 = IsBulkCollection("Views");
			bool result;
			if (flag && flag2)
			{
				result = true;
			}
			else if (flag)
			{
				// A null type list counts as a bulk request whenever Tables is bulk.
				if (tableTypes == null)
				{
					result = true;
				}
				else
				{
					int num = tableTypes.Length - 1;
					int num2 = 0;
					while (true)
					{
						if (num2 <= num)
						{
							// Every type must classify as "T". Without a schema source, {"TABLE"}
							// passes and {"TABLE","VIEW"} stops at "VIEW" with false. An empty
							// array finishes the loop and returns true.
							if (!StringUtil.EqualsIgnoreCase("T", GetTableKind(tableTypes[num2])))
							{
								result = false;
								break;
							}
							num2++;
							continue;
						}
						result = true;
						break;
					}
				}
			}
			else if (flag2)
			{
				// With only Views bulk, the rule is the same but each type must classify as "V".
				if (tableTypes == null)
				{
					result = true;
				}
				else
				{
					int num = tableTypes.Length - 1;
					int num2 = 0;
					while (true)
					{
						if (num2 <= num)
						{
							if (!StringUtil.EqualsIgnoreCase("V", GetTableKind(tableTypes[num2])))
							{
								result = false;
								break;
							}
							num2++;
							continue;
						}
						result = true;
						break;
					}
				}
			}
			else
			{
				// With neither collection bulk, the request keeps its own catalog, schema and
				// table scope.
				result = false;
			}
			return result;
		}
	}
}
