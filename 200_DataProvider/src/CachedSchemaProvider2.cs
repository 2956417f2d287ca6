/*
 * Answers metadata lookups, from catalogs to function parameters, from a cache store. It calls the
 * wrapped statement builder only when the store has no entry or reports it expired, then saves the
 * fetched result back. Per-kind switches, read from connection options at construction, send a
 * lookup straight to the builder when its kind is not cached. Otherwise a lookup reads the store:
 * first unlocked when the store's version has a given bit, then under its key's lock, then again
 * under the ROOT lock. Only after that does it fetch, and it saves while holding a second lock.
 */
using System;
using System.Data.Common;
using System.Threading;

namespace DataProvider
{
	/// <summary>
	/// Initialize must run before any lookup whose kind is cached. It creates the store, and the
	/// cached paths call methods on the store without checking it for null.
	/// </summary>
	internal class CachedSchemaProvider2 : DelegatingConnection
	{
		/// <summary>
		/// Supplies options, settings and logging, and is handed to the store factory in
		/// Initialize.
		/// </summary>
		private IDatabaseEx connection;

		/// <summary>
		/// Null until Initialize assigns it. Refreshed by Disconnect. Every cached lookup and
		/// refresh helper reads and writes through it.
		/// </summary>
		private SchemaLoaderBase cacheStore;

		/// <summary>
		/// Live metadata source. It is asked on a miss or an expiry, and directly for any kind
		/// whose switch is off.
		/// </summary>
		private IStatementBuilder source;

		/// <summary>
		/// Optional list of table types used by GetTableType. When it is null, GetTableType uses a
		/// fixed comparison against TABLE instead.
		/// </summary>
		private IStringSource stringSource;

		/// <summary>
		/// Per-kind cache switches built once by CreateOptions. Nothing in this class recomputes
		/// them after construction.
		/// </summary>
		private FeatureFlags options;

		/// <summary>
		/// Only stores its arguments and computes the switches. The store stays null until
		/// Initialize runs.
		/// </summary>
		public CachedSchemaProvider2(IDatabaseEx connection, IStatementBuilder providerSchemaQueryPart) : base(connection, providerSchemaQueryPart)
		{
			this.connection = connection;
			this.source = providerSchemaQueryPart;
			this.options = CachedSchemaProvider2.CreateOptions(connection);
		}

		/// <summary>
		/// Returns catalogs under switch u, which CreateOptions fills from the same schema-caching
		/// setting as b. A null from the store means no entry, while a CacheExpiredException means
		/// an old entry has expired. Each later stage runs only when the previous one produced
		/// null. The rereads under the CATALOG and ROOT locks mean that callers who all missed wait
		/// at ROOT, and a later one finds the catalog already stored instead of fetching it again.
		/// </summary>
		public override ProviderEntry[] GetDatabases()
		{
			// With catalog caching off, the source answers and nothing is logged or stored.
			bool flag = !this.options.u;
			ProviderEntry[] array;
			if (flag)
			{
				array = this.source.GetDatabases();
			}
			else
			{
				SchemaLoaderBase store = this.cacheStore;
				ProviderEntry[] array2 = null;
				// Fast path, taken only when HasCacheFlag finds the CacheOption.l bit in the
				// store's version. The read holds no lock.
				bool flag2 = HasCacheFlag(store, CacheOption.l);
				if (flag2)
				{
					try
					{
						array2 = store.GetDatabases();
					}
					catch (CacheExpiredException)
					{
						// On expiry the helper rereads and, if needed, fetches and stores. A null
						// from it means the reread found no entry without expiring, and the call
						// falls through to the locked stages.
						array2 = this.LoadDatabasesFromSource();
					}
					flag2 = (array2 != null);
					if (flag2)
					{
						this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved catalog from MetaCache Success: {0} results", new object[]
						{
							array2.Length
						}), new object[0]);
						array = array2;
						return array;
					}
				}
				// The value from ReadTableRow serves only as the monitor guarding reads of the
				// catalog entry.
				object sync = store.ReadTableRow("CATALOG", null, null, null);
				// The ref flag records whether Enter actually took the lock, so the finally block
				// exits only a monitor this thread holds.
				bool flag4 = false;
				try
				{
					Monitor.Enter(sync, ref flag4);
					// An expiry is swallowed here and leaves array2 null, which sends the call on
					// to the ROOT stage.
					try
					{
						array2 = store.GetDatabases();
					}
					catch (CacheExpiredException)
					{
					}
				}
				finally
				{
					bool flag5 = flag4;
					if (flag5)
					{
						Monitor.Exit(sync);
					}
				}
				flag2 = (array2 != null);
				if (flag2)
				{
					this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved catalog from MetaCache Success: {0} results", new object[]
					{
						array2.Length
					}), new object[0]);
					array = array2;
				}
				else
				{
					// Every Get method in this class takes the ROOT lock for its refresh, so
					// refreshes of different kinds wait for one another. The read is repeated
					// because an earlier holder may already have stored the entry.
					object sync2 = store.ReadTableRow("ROOT", null, null, null);
					bool flag7 = false;
					try
					{
						Monitor.Enter(sync2, ref flag7);
						// Set only when the store reports the entry expired rather than absent.
						// LoadSchema runs before the save only in that case.
						bool flag8 = false;
						try
						{
							array2 = store.GetDatabases();
						}
						catch (CacheExpiredException)
						{
							flag8 = true;
						}
						flag2 = (array2 != null);
						if (flag2)
						{
							this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved catalog from MetaCache Success: {0} results", new object[]
							{
								array2.Length
							}), new object[0]);
							array = array2;
							return array;
						}
						// Live fetch. Its result, even null, is saved and returned as is, and a
						// null is logged as 0 results.
						array2 = this.source.GetDatabases();
						this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved catalog from LiveServer Success: {0} results", new object[]
						{
							(array2 != null) ? array2.Length : 0
						}), new object[0]);
						// The write is guarded by the object from ReadViewRow for the same key,
						// taken while ROOT is still held. Each Get method nests its locks in this
						// ROOT-then-view order.
						object sync3 = store.ReadViewRow("CATALOG", null, null, null);
						bool flag9 = false;
						try
						{
							Monitor.Enter(sync3, ref flag9);
							flag2 = flag8;
							if (flag2)
							{
								// The last two arguments name the parent level and the child
								// level. Here they are ROOT and CATALOG.
								store.LoadSchema(null, null, null, "ROOT", "CATALOG");
							}
							store.SetDatabases(array2);
							this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Inserted catalog into MetaCache Success: {0} results", new object[]
							{
								(array2 != null) ? array2.Length : 0
							}), new object[0]);
						}
						finally
						{
							bool flag10 = flag9;
							if (flag10)
							{
								Monitor.Exit(sync3);
							}
						}
					}
					finally
					{
						bool flag11 = flag7;
						if (flag11)
						{
							Monitor.Exit(sync2);
						}
					}
					array = array2;
				}
			}
			return array;
		}

		/// <summary>
		/// Returns the schemas of one catalog under switch b, in the same stages as GetDatabases.
		/// The store reads this entry with GetTableList and writes it with SetTables. catalogName
		/// may be null and is logged as &lt;NULL&gt;.
		/// </summary>
		public override FieldGroup[] GetSchemas(string catalogName)
		{
			bool flag = !this.options.b;
			FieldGroup[] array;
			if (flag)
			{
				array = this.source.GetSchemas(catalogName);
			}
			else
			{
				SchemaLoaderBase store = this.cacheStore;
				FieldGroup[] array2 = null;
				bool flag2 = HasCacheFlag(store, CacheOption.l);
				if (flag2)
				{
					try
					{
						array2 = store.GetTableList(catalogName);
					}
					catch (CacheExpiredException)
					{
						// On expiry the helper refreshes from the source. A null it returns sends
						// the call to the locked stages below.
						array2 = this.LoadSchemasFromSource(catalogName);
					}
					flag2 = (array2 != null);
					if (flag2)
					{
						this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[]
						{
							(catalogName == null) ? "<NULL>" : catalogName,
							array2.Length
						}), new object[0]);
						array = array2;
						return array;
					}
				}
				// Guards reads of this catalog's schema entry. The key passes catalogName with the
				// SCHEMA level.
				object sync = store.ReadTableRow("SCHEMA", catalogName, null, null);
				bool flag4 = false;
				try
				{
					Monitor.Enter(sync, ref flag4);
					try
					{
						array2 = store.GetTableList(catalogName);
					}
					catch (CacheExpiredException)
					{
					}
				}
				finally
				{
					bool flag5 = flag4;
					if (flag5)
					{
						Monitor.Exit(sync);
					}
				}
				flag2 = (array2 != null);
				if (flag2)
				{
					this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[]
					{
						(catalogName == null) ? "<NULL>" : catalogName,
						array2.Length
					}), new object[0]);
					array = array2;
				}
				else
				{
					// Same ROOT stage as in GetDatabases: reread, then fetch only if the entry is
					// still missing or expired.
					object sync2 = store.ReadTableRow("ROOT", null, null, null);
					bool flag6 = false;
					try
					{
						Monitor.Enter(sync2, ref flag6);
						bool flag7 = false;
						try
						{
							array2 = store.GetTableList(catalogName);
						}
						catch (CacheExpiredException)
						{
							// Records expiry so that LoadSchema runs before SetTables.
							flag7 = true;
						}
						flag2 = (array2 != null);
						if (flag2)
						{
							this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved schema from MetaCache: [{0}] Success: {1} results", new object[]
							{
								(catalogName == null) ? "<NULL>" : catalogName,
								array2.Length
							}), new object[0]);
							array = array2;
							return array;
						}
						array2 = this.source.GetSchemas(catalogName);
						this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved schema from LiveServer: [{0}] Success: {1} results", new object[]
						{
							(catalogName == null) ? "<NULL>" : catalogName,
							(array2 != null) ? array2.Length : 0
						}), new object[0]);
						object sync3 = store.ReadViewRow("SCHEMA", catalogName, null, null);
						bool flag8 = false;
						try
						{
							Monitor.Enter(sync3, ref flag8);
							flag2 = flag7;
							if (flag2)
							{
								// Parent CATALOG, child SCHEMA, scoped by catalogName.
								store.LoadSchema(catalogName, null, null, "CATALOG", "SCHEMA");
							}
							store.SetTables(catalogName, array2);
							this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Inserted schema into MetaCache: [{0}] Success: {1} results", new object[]
							{
								(catalogName == null) ? "<NULL>" : catalogName,
								(array2 != null) ? array2.Length : 0
							}), new object[0]);
						}
						finally
						{
							bool flag9 = flag8;
							if (flag9)
							{
								Monitor.Exit(sync3);
							}
						}
					}
					finally
					{
						bool flag10 = flag6;
						if (flag10)
						{
							Monitor.Exit(sync2);
						}
					}
					array = array2;
				}
			}
			return array;
		}

		/// <summary>
		/// Returns tables under switch e, optionally narrowed by name and by table types. The store
		/// and source receive a type filter of at most one entry. Lists of two or more types are
		/// queried unfiltered and narrowed afterwards by FilterByType. When CanFetchAll allows it,
		/// the live query drops catalog, schema and name, and the caller's slice is read back from
		/// the store.
		/// </summary>
		public override ColumnKey[] GetTables(string catalogName, string schemaName, string tableName, string[] columnTypes)
		{
			bool flag = !this.options.e;
			ColumnKey[] array;
			if (flag)
			{
				array = this.source.GetTables(catalogName, schemaName, tableName, columnTypes);
			}
			else
			{
				// array2 becomes the type filter passed down. It equals columnTypes only when
				// columnTypes has exactly one entry and FetchAllMetadata does not list both Tables
				// and Views; otherwise it is null. Example: with only Tables listed, {"TABLE"}
				// passes through unchanged. {"TABLE","VIEW"} gives null, so the query is
				// unfiltered and FilterByType narrows the result.
				flag = (columnTypes != null && (!this.HasSetting("Tables") || !this.HasSetting("Views")));
				string[] array2;
				if (!flag)
				{
					array2 = null;
				}
				else
				{
					flag = (columnTypes.Length == 1);
					if (flag)
					{
						array2 = columnTypes;
					}
					else
					{
						array2 = null;
					}
				}
				SchemaLoaderBase store = this.cacheStore;
				ColumnKey[] array3 = null;
				flag = HasCacheFlag(store, CacheOption.l);
				if (flag)
				{
					try
					{
						array3 = store.GetColumnList(catalogName, schemaName, tableName, array2);
					}
					catch (CacheExpiredException)
					{
						// On expiry the helper queries the source with the single-type filter
						// array2 and stores the result. A null it returns falls through to the
						// locked stages.
						array3 = this.LoadTablesFromSource(catalogName, schemaName, tableName, array2);
					}
					flag = (array3 != null);
					if (flag)
					{
						// array2[0] is safe here because array2 is either null or a one-entry
						// array.
						this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[]
						{
							(tableName == null) ? "<NULL>" : tableName,
							(array2 == null) ? "<NULL>" : array2[0],
							array3.Length
						}), new object[0]);
						// Reference comparison. Filtering runs only when the filter was dropped to
						// null while the caller gave types. A passed-through array already
						// narrowed the read, and when columnTypes is null both are null and
						// nothing is filtered.
						flag = (array2 != columnTypes);
						if (flag)
						{
							array3 = this.FilterByType(array3, columnTypes);
						}
						array = array3;
						return array;
					}
				}
				// Guards reads of the entry keyed by catalog, schema and table name.
				object sync = store.ReadTableRow("TABLE", catalogName, schemaName, tableName);
				bool flag3 = false;
				try
				{
					Monitor.Enter(sync, ref flag3);
					try
					{
						array3 = store.GetColumnList(catalogName, schemaName, tableName, array2);
					}
					catch (CacheExpiredException)
					{
					}
				}
				finally
				{
					bool flag4 = flag3;
					if (flag4)
					{
						Monitor.Exit(sync);
					}
				}
				flag = (array3 != null);
				if (flag)
				{
					this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[]
					{
						(tableName == null) ? "<NULL>" : tableName,
						(array2 == null) ? "<NULL>" : array2[0],
						array3.Length
					}), new object[0]);
					flag = (array2 != columnTypes);
					if (flag)
					{
						array3 = this.FilterByType(array3, columnTypes);
					}
					array = array3;
				}
				else
				{
					// The ROOT stage rereads first, because a caller that held ROOT earlier may
					// have stored this entry already.
					object sync2 = store.ReadTableRow("ROOT", null, null, null);
					bool flag5 = false;
					try
					{
						Monitor.Enter(sync2, ref flag5);
						bool flag6 = false;
						try
						{
							array3 = store.GetColumnList(catalogName, schemaName, tableName, array2);
						}
						catch (CacheExpiredException)
						{
							// Records expiry so that LoadSchema runs before SetColumns.
							flag6 = true;
						}
						flag = (array3 != null);
						if (flag)
						{
							this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved table schema from MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[]
							{
								(tableName == null) ? "<NULL>" : tableName,
								(array2 == null) ? "<NULL>" : array2[0],
								array3.Length
							}), new object[0]);
							flag = (array2 != columnTypes);
							if (flag)
							{
								array3 = this.FilterByType(array3, columnTypes);
							}
							array = array3;
							return array;
						}
						// The live query keeps catalog and schema. It passes the table name only
						// when FormatOptions.g returns true for QueryTablesByName (false being its
						// default argument) or FormatOptions.o returns non-null for
						// TableNamePattern; otherwise the name goes as null.
						string text = catalogName;
						string text2 = schemaName;
						string text3 = null;
						bool byName = OperationRegistry.FormatOptions.g(ConnectionOption.QueryTablesByName, false);
						bool hasPattern = OperationRegistry.FormatOptions.o(ConnectionOption.TableNamePattern) != null;
						flag = (byName || hasPattern);
						if (flag)
						{
							text3 = tableName;
						}
						// When CanFetchAll allows a full fetch, catalog, schema and name are all
						// sent as null.
						flag = this.CanFetchAll(columnTypes);
						if (flag)
						{
							text = null;
							text2 = null;
							text3 = null;
						}
						// The type filter array2 is still passed with the broadened arguments.
						array3 = this.source.GetTables(text, text2, text3, array2);
						object sync3 = store.ReadViewRow("TABLE", catalogName, schemaName, tableName);
						bool flag8 = false;
						try
						{
							Monitor.Enter(sync3, ref flag8);
							this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved table schema from LiveServer: Table: [{0}] TableType: [{1}] Success: {2} results", new object[]
							{
								(tableName == null) ? "<NULL>" : tableName,
								(array2 == null) ? "<NULL>" : array2[0],
								(array3 == null) ? 0 : array3.Length
							}), new object[0]);
							flag = flag6;
							if (flag)
							{
								// LoadSchema and SetColumns receive the arguments actually sent to
								// the source, so the entry is keyed by what was queried, not by
								// what the caller asked for.
								store.LoadSchema(text, text2, text3, "SCHEMA", "TABLE");
							}
							store.SetColumns(text, text2, text3, array2, array3);
							this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Inserted table schema into MetaCache: Table: [{0}] TableType: [{1}] Success: {2} results", new object[]
							{
								(tableName == null) ? "<NULL>" : tableName,
								(array2 == null) ? "<NULL>" : array2[0],
								(array3 == null) ? 0 : array3.Length
							}), new object[0]);
						}
						finally
						{
							bool flag9 = flag8;
							if (flag9)
							{
								Monitor.Exit(sync3);
							}
						}
					}
					finally
					{
						bool flag10 = flag5;
						if (flag10)
						{
							Monitor.Exit(sync2);
						}
					}
					// After a fetch-all, the stored data covers every object. The ones this caller
					// wants are read back from the cache.
					flag = this.CanFetchAll(columnTypes);
					if (flag)
					{
						array3 = store.GetColumnList(catalogName, schemaName, tableName, array2);
					}
					// array3 may be null here, from the source or from the re-read. FilterByType
					// reads columns.Length, so the null check must stay.
					flag = (array2 != columnTypes && array3 != null);
					if (flag)
					{
						array3 = this.FilterByType(array3, columnTypes);
					}
					array = array3;
				}
			}
			return array;
		}

		/// <summary>
		/// Returns the columns of a table under switch w. The store keys columns by catalog, schema
		/// and table only, so a requested column name is applied afterwards with FilterByColumn.
		/// When FetchAllMetadata lists Columns, a live fetch becomes one unscoped query whose
		/// result is stored and then read back for the requested table.
		/// </summary>
		public override ConnectionSettings5[] GetColumns(string catalogName, string schemaName, string tableName, string columnName)
		{
			bool flag = !this.options.w;
			ConnectionSettings5[] array;
			if (flag)
			{
				array = this.source.GetColumns(catalogName, schemaName, tableName, columnName);
			}
			else
			{
				SchemaLoaderBase store = this.cacheStore;
				ConnectionSettings5[] array2 = null;
				bool flag2 = HasCacheFlag(store, CacheOption.l);
				if (flag2)
				{
					try
					{
						array2 = store.GetIndexList(catalogName, schemaName, tableName);
					}
					catch (CacheExpiredException)
					{
						// On expiry the helper refreshes the entry and already narrows its result
						// to columnName.
						array2 = this.LoadColumnsFromSource(catalogName, schemaName, tableName, columnName);
						// With Columns fetch-all on, the entry is read again from the store for
						// the requested table before the column filter below.
						flag2 = this.HasSetting("Columns");
						if (flag2)
						{
							array2 = store.GetIndexList(catalogName, schemaName, tableName);
						}
					}
					flag2 = (array2 != null);
					if (flag2)
					{
						// The store read takes no column argument, so the filter applies unless
						// StringUtil.vO holds for columnName.
						flag2 = !StringUtil.vO(columnName);
						if (flag2)
						{
							array2 = this.FilterByColumn(array2, columnName);
						}
						Logger logger = this.connection.GetEventLog();
						flag2 = (logger != null);
						if (flag2)
						{
							this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results", new object[]
							{
								(tableName == null) ? "<NULL>" : tableName,
								array2.Length
							}), new object[0]);
						}
						array = array2;
						return array;
					}
				}
				object sync = store.ReadTableRow("COLUMNS", catalogName, schemaName, tableName);
				// True when FetchAllMetadata lists Columns. It is read once before any lock is
				// taken and used for the rest of the call.
				bool isColumnsUnsupported = this.HasSetting("Columns");
				bool flag4 = false;
				try
				{
					Monitor.Enter(sync, ref flag4);
					try
					{
						array2 = store.GetIndexList(catalogName, schemaName, tableName);
					}
					catch (CacheExpiredException)
					{
					}
				}
				finally
				{
					bool flag5 = flag4;
					if (flag5)
					{
						Monitor.Exit(sync);
					}
				}
				flag = (array2 != null);
				if (flag)
				{
					flag = !StringUtil.vO(columnName);
					if (flag)
					{
						array2 = this.FilterByColumn(array2, columnName);
					}
					this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results", new object[]
					{
						(tableName == null) ? "<NULL>" : tableName,
						array2.Length
					}), new object[0]);
					array = array2;
				}
				else
				{
					// ROOT stage: reread, then fetch only if the entry is still missing or
					// expired.
					object sync2 = store.ReadTableRow("ROOT", null, null, null);
					bool flag7 = false;
					try
					{
						Monitor.Enter(sync2, ref flag7);
						bool flag8 = false;
						try
						{
							array2 = store.GetIndexList(catalogName, schemaName, tableName);
						}
						catch (CacheExpiredException)
						{
							flag8 = true;
						}
						flag = (array2 != null);
						if (flag)
						{
							flag = !StringUtil.vO(columnName);
							if (flag)
							{
								array2 = this.FilterByColumn(array2, columnName);
							}
							this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved column schema from MetaCache: [{0}] Success: {1} results", new object[]
							{
								(tableName == null) ? "<NULL>" : tableName,
								array2.Length
							}), new object[0]);
							array = array2;
							return array;
						}
						// With Columns fetch-all, the source gets no catalog, schema, table or
						// column. Otherwise it gets the caller's scope and columnName.
						string text = catalogName;
						string text2 = schemaName;
						string text3 = tableName;
						flag = isColumnsUnsupported;
						if (flag)
						{
							text = null;
							text2 = null;
							text3 = null;
						}
						array2 = this.source.GetColumns(text, text2, text3, isColumnsUnsupported ? null : columnName);
						// The result is stored only when it covers whole tables: either fetch-all
						// is on, or StringUtil.vO holds for columnName. A result already narrowed
						// by a column name is returned unstored, since the store's entry is per
						// table and later reads of it would see only that column.
						flag = (isColumnsUnsupported || StringUtil.vO(columnName));
						if (flag)
						{
							this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved column schema from LiveServer: [{0}] Success: {1} results", new object[]
							{
								(tableName == null) ? "<NULL>" : tableName,
								(array2 == null) ? 0 : array2.Length
							}), new object[0]);
							object sync3 = store.ReadViewRow("COLUMNS", catalogName, schemaName, tableName);
							bool flag9 = false;
							try
							{
								Monitor.Enter(sync3, ref flag9);
								flag = flag8;
								if (flag)
								{
									// Parent TABLE, child COLUMNS, keyed by the arguments actually
									// sent to the source.
									store.LoadSchema(text, text2, text3, "TABLE", "COLUMNS");
								}
								store.SetIndexes(text, text2, text3, array2);
								this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Inserted column schema into MetaCache: [{0}] Success: {1} results", new object[]
								{
									(text == null) ? "<NULL>" : text,
									(array2 == null) ? 0 : array2.Length
								}), new object[0]);
							}
							finally
							{
								bool flag10 = flag9;
								if (flag10)
								{
									Monitor.Exit(sync3);
								}
							}
						}
					}
					finally
					{
						bool flag11 = flag7;
						if (flag11)
						{
							Monitor.Exit(sync2);
						}
					}
					// After a fetch-all, the requested table is read back from the store and
					// narrowed to the column. Without fetch-all, the source already received
					// columnName and array2 is returned as fetched.
					flag = isColumnsUnsupported;
					if (flag)
					{
						array2 = store.GetIndexList(catalogName, schemaName, tableName);
						flag = !StringUtil.vO(columnName);
						if (flag)
						{
							array2 = this.FilterByColumn(array2, columnName);
						}
					}
					array = array2;
				}
			}
			return array;
		}

		/// <summary>
		/// Returns index entries for a table under switch Q, in the same stages as GetDatabases.
		/// The store reads this entry with GetViewList and writes it with SetViews under the
		/// INDEXES key.
		/// </summary>
		public override ParameterDescriptor[] GetKeys(string catalogName, string schemaName, string tableName)
		{
			bool flag = !this.options.Q;
			ParameterDescriptor[] array;
			if (flag)
			{
				array = this.source.GetKeys(catalogName, schemaName, tableName);
			}
			else
			{
				SchemaLoaderBase store = this.cacheStore;
				ParameterDescriptor[] array2 = null;
				bool flag2 = HasCacheFlag(store, CacheOption.l);
				if (flag2)
				{
					try
					{
						array2 = store.GetViewList(catalogName, schemaName, tableName);
					}
					catch (CacheExpiredException)
					{
						// On expiry the helper refreshes the entry. A null from it sends the call
						// to the locked stages.
						array2 = this.LoadKeysFromSource(catalogName, schemaName, tableName);
					}
					flag2 = (array2 != null);
					if (flag2)
					{
						this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", new object[]
						{
							(tableName == null) ? "<NULL>" : tableName,
							array2.Length
						}), new object[0]);
						array = array2;
						return array;
					}
				}
				// Guards reads of the INDEXES entry for this catalog, schema and table.
				object sync = store.ReadTableRow("INDEXES", catalogName, schemaName, tableName);
				bool flag4 = false;
				try
				{
					Monitor.Enter(sync, ref flag4);
					try
					{
						array2 = store.GetViewList(catalogName, schemaName, tableName);
					}
					catch (CacheExpiredException)
					{
					}
				}
				finally
				{
					bool flag5 = flag4;
					if (flag5)
					{
						Monitor.Exit(sync);
					}
				}
				flag2 = (array2 != null);
				if (flag2)
				{
					this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", new object[]
					{
						(tableName == null) ? "<NULL>" : tableName,
						array2.Length
					}), new object[0]);
					array = array2;
				}
				else
				{
					object sync2 = store.ReadTableRow("ROOT", null, null, null);
					bool flag6 = false;
					try
					{
						Monitor.Enter(sync2, ref flag6);
						bool flag7 = false;
						try
						{
							array2 = store.GetViewList(catalogName, schemaName, tableName);
						}
						catch (CacheExpiredException)
						{
							// Records expiry so that LoadSchema runs before SetViews.
							flag7 = true;
						}
						flag2 = (array2 != null);
						if (flag2)
						{
							this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved indexes schema from MetaCache: [{0}] Success: {1} results", new object[]
							{
								(tableName == null) ? "<NULL>" : tableName,
								array2.Length
							}), new object[0]);
							array = array2;
							return array;
						}
						array2 = this.source.GetKeys(catalogName, schemaName, tableName);
						this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved indexes schema from LiveServer: [{0}] Success: {1} results", new object[]
						{
							(tableName == null) ? "<NULL>" : tableName,
							(array2 == null) ? 0 : array2.Length
						}), new object[0]);
						object sync3 = store.ReadViewRow("INDEXES", catalogName, schemaName, tableName);
						bool flag8 = false;
						try
						{
							Monitor.Enter(sync3, ref flag8);
							flag2 = flag7;
							if (flag2)
							{
								// Parent TABLE, child INDEXES.
								store.LoadSchema(catalogName, schemaName, tableName, "TABLE", "INDEXES");
							}
							store.SetViews(catalogName, schemaName, tableName, array2);
							this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Inserted indexes schema into MetaCache: [{0}] Success: {1} results", new object[]
							{
								(tableName == null) ? "<NULL>" : tableName,
								(array2 == null) ? 0 : array2.Length
							}), new object[0]);
						}
						finally
						{
							bool flag9 = flag8;
							if (flag9)
							{
								Monitor.Exit(sync3);
							}
						}
					}
					finally
					{
						bool flag10 = flag6;
						if (flag10)
						{
							Monitor.Exit(sync2);
						}
					}
					array = array2;
				}
			}
			return array;
		}

		/// <summary>
		/// Returns procedure entries under switch R, in the same stages as GetDatabases. The store
		/// reads this entry with GetPrimaryKeyList and writes it with SetPrimaryKeys under the
		/// PROCEDURE key, while the source is asked through GetSequences.
		/// </summary>
		public override SchemaEntry[] GetSequences(string catalogName, string schemaName, string procedureName)
		{
			bool flag = !this.options.R;
			SchemaEntry[] array;
			if (flag)
			{
				array = this.source.GetSequences(catalogName, schemaName, procedureName);
			}
			else
			{
				SchemaLoaderBase store = this.cacheStore;
				SchemaEntry[] array2 = null;
				bool flag2 = HasCacheFlag(store, CacheOption.l);
				if (flag2)
				{
					try
					{
						array2 = store.GetPrimaryKeyList(catalogName, schemaName, procedureName);
					}
					catch (CacheExpiredException)
					{
						// On expiry the helper refreshes the entry. A null from it sends the call
						// to the locked stages.
						array2 = this.LoadSequencesFromSource(catalogName, schemaName, procedureName);
					}
					flag2 = (array2 != null);
					if (flag2)
					{
						this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", new object[]
						{
							(procedureName == null) ? "<NULL>" : procedureName,
							array2.Length
						}), new object[0]);
						array = array2;
						return array;
					}
				}
				object sync = store.ReadTableRow("PROCEDURE", catalogName, schemaName, procedureName);
				bool flag4 = false;
				try
				{
					Monitor.Enter(sync, ref flag4);
					try
					{
						array2 = store.GetPrimaryKeyList(catalogName, schemaName, procedureName);
					}
					catch (CacheExpiredException)
					{
					}
				}
				finally
				{
					bool flag5 = flag4;
					if (flag5)
					{
						Monitor.Exit(sync);
					}
				}
				flag2 = (array2 != null);
				if (flag2)
				{
					this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", new object[]
					{
						(procedureName == null) ? "<NULL>" : procedureName,
						array2.Length
					}), new object[0]);
					array = array2;
				}
				else
				{
					object sync2 = store.ReadTableRow("ROOT", null, null, null);
					bool flag6 = false;
					try
					{
						Monitor.Enter(sync2, ref flag6);
						bool flag7 = false;
						try
						{
							array2 = store.GetPrimaryKeyList(catalogName, schemaName, procedureName);
						}
						catch (CacheExpiredException)
						{
							// Records expiry so that LoadSchema runs before SetPrimaryKeys.
							flag7 = true;
						}
						flag2 = (array2 != null);
						if (flag2)
						{
							this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved procedure schema from MetaCache: [{0}] Success: {1} results", new object[]
							{
								(procedureName == null) ? "<NULL>" : procedureName,
								array2.Length
							}), new object[0]);
							array = array2;
							return array;
						}
						array2 = this.source.GetSequences(catalogName, schemaName, procedureName);
						this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved procedure schema from LiveServer: [{0}] Success: {1} results", new object[]
						{
							(procedureName == null) ? "<NULL>" : procedureName,
							(array2 == null) ? 0 : array2.Length
						}), new object[0]);
						object sync3 = store.ReadViewRow("PROCEDURE", catalogName, schemaName, procedureName);
						bool flag8 = false;
						try
						{
							Monitor.Enter(sync3, ref flag8);
							flag2 = flag7;
							if (flag2)
							{
								// Parent SCHEMA, child PROCEDURE.
								store.LoadSchema(catalogName, schemaName, procedureName, "SCHEMA", "PROCEDURE");
							}
							store.SetPrimaryKeys(catalogName, schemaName, procedureName, array2);
							this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Inserted procedure schema into MetaCache: [{0}] Success: {1} results", new object[]
							{
								(procedureName == null) ? "<NULL>" : procedureName,
								(array2 == null) ? 0 : array2.Length
							}), new object[0]);
						}
						finally
						{
							bool flag9 = flag8;
							if (flag9)
							{
								Monitor.Exit(sync3);
							}
						}
					}
					finally
					{
						bool flag10 = flag6;
						if (flag10)
						{
							Monitor.Exit(sync2);
						}
					}
					array = array2;
				}
			}
			return array;
		}

		/// <summary>
		/// Returns procedure parameter entries under switch h, in the same stages as GetDatabases.
		/// The store reads this entry with GetProcedureList and writes it with SetProcedures under
		/// the PARAMETERS key, while the source is asked through GetConstraints.
		/// </summary>
		public override ColumnInfo2[] GetConstraints(string catalogName, string schemaName, string procedureName)
		{
			bool flag = !this.options.h;
			ColumnInfo2[] array;
			if (flag)
			{
				array = this.source.GetConstraints(catalogName, schemaName, procedureName);
			}
			else
			{
				SchemaLoaderBase store = this.cacheStore;
				ColumnInfo2[] array2 = null;
				bool flag2 = HasCacheFlag(store, CacheOption.l);
				if (flag2)
				{
					try
					{
						array2 = store.GetProcedureList(catalogName, schemaName, procedureName);
					}
					catch (CacheExpiredException)
					{
						// On expiry the helper refreshes the entry. A null from it sends the call
						// to the locked stages.
						array2 = this.LoadConstraintsFromSource(catalogName, schemaName, procedureName);
					}
					flag2 = (array2 != null);
					if (flag2)
					{
						this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
						{
							(procedureName == null) ? "<NULL>" : procedureName,
							array2.Length
						}), new object[0]);
						array = array2;
						return array;
					}
				}
				object sync = store.ReadTableRow("PARAMETERS", catalogName, schemaName, procedureName);
				bool flag4 = false;
				try
				{
					Monitor.Enter(sync, ref flag4);
					try
					{
						array2 = store.GetProcedureList(catalogName, schemaName, procedureName);
					}
					catch (CacheExpiredException)
					{
					}
				}
				finally
				{
					bool flag5 = flag4;
					if (flag5)
					{
						Monitor.Exit(sync);
					}
				}
				flag2 = (array2 != null);
				if (flag2)
				{
					this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
					{
						(procedureName == null) ? "<NULL>" : procedureName,
						array2.Length
					}), new object[0]);
					array = array2;
				}
				else
				{
					object sync2 = store.ReadTableRow("ROOT", null, null, null);
					bool flag6 = false;
					try
					{
						Monitor.Enter(sync2, ref flag6);
						bool flag7 = false;
						try
						{
							array2 = store.GetProcedureList(catalogName, schemaName, procedureName);
						}
						catch (CacheExpiredException)
						{
							// Records expiry so that LoadSchema runs before SetProcedures.
							flag7 = true;
						}
						flag2 = (array2 != null);
						if (flag2)
						{
							this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved procedure parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
							{
								(procedureName == null) ? "<NULL>" : procedureName,
								array2.Length
							}), new object[0]);
							array = array2;
							return array;
						}
						array2 = this.source.GetConstraints(catalogName, schemaName, procedureName);
						this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved procedure parameters schema from LiveServer: [{0}] Success: {1} results", new object[]
						{
							(procedureName == null) ? "<NULL>" : procedureName,
							(array2 == null) ? 0 : array2.Length
						}), new object[0]);
						object sync3 = store.ReadViewRow("PARAMETERS", catalogName, schemaName, procedureName);
						bool flag8 = false;
						try
						{
							Monitor.Enter(sync3, ref flag8);
							flag2 = flag7;
							if (flag2)
							{
								// Parent PROCEDURE, child PARAMETERS.
								store.LoadSchema(catalogName, schemaName, procedureName, "PROCEDURE", "PARAMETERS");
							}
							store.SetProcedures(catalogName, schemaName, procedureName, array2);
							// This insert message is written at level 1, while the other messages
							// in this method use level 2.
							this.connection.WriteLog(1, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Inserted procedure parameters schema into MetaCache: [{0}] Success: {1} results", new object[]
							{
								(procedureName == null) ? "<NULL>" : procedureName,
								(array2 == null) ? 0 : array2.Length
							}), new object[0]);
						}
						finally
						{
							bool flag9 = flag8;
							if (flag9)
							{
								Monitor.Exit(sync3);
							}
						}
					}
					finally
					{
						bool flag10 = flag6;
						if (flag10)
						{
							Monitor.Exit(sync2);
						}
					}
					array = array2;
				}
			}
			return array;
		}

		/// <summary>
		/// Returns function entries under switch V, in the same stages as GetDatabases. The store
		/// reads this entry with GetForeignKeyList and writes it with SetForeignKeys under the
		/// FUNCTION key, while the source is asked through GetTriggers.
		/// </summary>
		public override SchemaEntry[] GetTriggers(string catalogName, string schemaName, string functionName)
		{
			bool flag = !this.options.V;
			SchemaEntry[] array;
			if (flag)
			{
				array = this.source.GetTriggers(catalogName, schemaName, functionName);
			}
			else
			{
				SchemaLoaderBase store = this.cacheStore;
				SchemaEntry[] array2 = null;
				bool flag2 = HasCacheFlag(store, CacheOption.l);
				if (flag2)
				{
					try
					{
						array2 = store.GetForeignKeyList(catalogName, schemaName, functionName);
					}
					catch (CacheExpiredException)
					{
						// On expiry the helper refreshes the entry. A null from it sends the call
						// to the locked stages.
						array2 = this.LoadTriggersFromSource(catalogName, schemaName, functionName);
					}
					flag2 = (array2 != null);
					if (flag2)
					{
						this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved function schema from MetaCache: [{0}] Success: {1} results", new object[]
						{
							(functionName == null) ? "<NULL>" : functionName,
							array2.Length
						}), new object[0]);
						array = array2;
						return array;
					}
				}
				object sync = store.ReadTableRow("FUNCTION", catalogName, schemaName, functionName);
				bool flag4 = false;
				try
				{
					Monitor.Enter(sync, ref flag4);
					try
					{
						array2 = store.GetForeignKeyList(catalogName, schemaName, functionName);
					}
					catch (CacheExpiredException)
					{
					}
				}
				finally
				{
					bool flag5 = flag4;
					if (flag5)
					{
						Monitor.Exit(sync);
					}
				}
				flag2 = (array2 != null);
				if (flag2)
				{
					this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved function schema from MetaCache: [{0}] Success: {1} results", new object[]
					{
						(functionName == null) ? "<NULL>" : functionName,
						array2.Length
					}), new object[0]);
					array = array2;
				}
				else
				{
					object sync2 = store.ReadTableRow("ROOT", null, null, null);
					bool flag6 = false;
					try
					{
						Monitor.Enter(sync2, ref flag6);
						bool flag7 = false;
						try
						{
							array2 = store.GetForeignKeyList(catalogName, schemaName, functionName);
						}
						catch (CacheExpiredException)
						{
							// Records expiry so that LoadSchema runs before SetForeignKeys.
							flag7 = true;
						}
						flag2 = (array2 != null);
						if (flag2)
						{
							this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved function schema from MetaCache: [{0}] Success: {1} results", new object[]
							{
								(functionName == null) ? "<NULL>" : functionName,
								array2.Length
							}), new object[0]);
							array = array2;
							return array;
						}
						array2 = this.source.GetTriggers(catalogName, schemaName, functionName);
						this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved function schema from LiveServer: [{0}] Success: {1} results", new object[]
						{
							(functionName == null) ? "<NULL>" : functionName,
							(array2 == null) ? 0 : array2.Length
						}), new object[0]);
						object sync3 = store.ReadViewRow("FUNCTION", catalogName, schemaName, functionName);
						bool flag8 = false;
						try
						{
							Monitor.Enter(sync3, ref flag8);
							flag2 = flag7;
							if (flag2)
							{
								// Parent SCHEMA, child FUNCTION.
								store.LoadSchema(catalogName, schemaName, functionName, "SCHEMA", "FUNCTION");
							}
							store.SetForeignKeys(catalogName, schemaName, functionName, array2);
							this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Inserted function schema into MetaCache: [{0}] Success: {1} results", new object[]
							{
								(functionName == null) ? "<NULL>" : functionName,
								(array2 == null) ? 0 : array2.Length
							}), new object[0]);
						}
						finally
						{
							bool flag9 = flag8;
							if (flag9)
							{
								Monitor.Exit(sync3);
							}
						}
					}
					finally
					{
						bool flag10 = flag6;
						if (flag10)
						{
							Monitor.Exit(sync2);
						}
					}
					array = array2;
				}
			}
			return array;
		}

		/// <summary>
		/// Returns function parameter entries under switch X, in the same stages as GetDatabases.
		/// The store reads and writes this entry with its ProcedureParameters pair under the
		/// FUNC_PARAMETERS key, while the source is asked through GetUniqueKeys.
		/// </summary>
		public override ColumnInfo2[] GetUniqueKeys(string catalogName, string schemaName, string functionName)
		{
			bool flag = !this.options.X;
			ColumnInfo2[] array;
			if (flag)
			{
				array = this.source.GetUniqueKeys(catalogName, schemaName, functionName);
			}
			else
			{
				SchemaLoaderBase store = this.cacheStore;
				ColumnInfo2[] array2 = null;
				bool flag2 = HasCacheFlag(store, CacheOption.l);
				if (flag2)
				{
					try
					{
						array2 = store.GetProcedureParameters(catalogName, schemaName, functionName);
					}
					catch (CacheExpiredException)
					{
						// On expiry the helper refreshes the entry. A null from it sends the call
						// to the locked stages.
						array2 = this.LoadUniqueKeysFromSource(catalogName, schemaName, functionName);
					}
					flag2 = (array2 != null);
					if (flag2)
					{
						this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved function parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
						{
							(functionName == null) ? "<NULL>" : functionName,
							array2.Length
						}), new object[0]);
						array = array2;
						return array;
					}
				}
				object sync = store.ReadTableRow("FUNC_PARAMETERS", catalogName, schemaName, functionName);
				bool flag4 = false;
				try
				{
					Monitor.Enter(sync, ref flag4);
					try
					{
						array2 = store.GetProcedureParameters(catalogName, schemaName, functionName);
					}
					catch (CacheExpiredException)
					{
					}
				}
				finally
				{
					bool flag5 = flag4;
					if (flag5)
					{
						Monitor.Exit(sync);
					}
				}
				flag2 = (array2 != null);
				if (flag2)
				{
					this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved function parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
					{
						(functionName == null) ? "<NULL>" : functionName,
						array2.Length
					}), new object[0]);
					array = array2;
				}
				else
				{
					object sync2 = store.ReadTableRow("ROOT", null, null, null);
					bool flag6 = false;
					try
					{
						Monitor.Enter(sync2, ref flag6);
						bool flag7 = false;
						try
						{
							array2 = store.GetProcedureParameters(catalogName, schemaName, functionName);
						}
						catch (CacheExpiredException)
						{
							// Records expiry so that LoadSchema runs before
							// SetProcedureParameters.
							flag7 = true;
						}
						flag2 = (array2 != null);
						if (flag2)
						{
							this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved function parameters schema from MetaCache: [{0}] Success: {1} results", new object[]
							{
								(functionName == null) ? "<NULL>" : functionName,
								array2.Length
							}), new object[0]);
							array = array2;
							return array;
						}
						array2 = this.source.GetUniqueKeys(catalogName, schemaName, functionName);
						this.connection.WriteLog(2, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Retrieved function parameters schema from LiveServer: [{0}] Success: {1} results", new object[]
						{
							(functionName == null) ? "<NULL>" : functionName,
							(array2 == null) ? 0 : array2.Length
						}), new object[0]);
						object sync3 = store.ReadViewRow("FUNC_PARAMETERS", catalogName, schemaName, functionName);
						bool flag8 = false;
						try
						{
							Monitor.Enter(sync3, ref flag8);
							flag2 = flag7;
							if (flag2)
							{
								// Parent FUNCTION, child FUNC_PARAMETERS.
								store.LoadSchema(catalogName, schemaName, functionName, "FUNCTION", "FUNC_PARAMETERS");
							}
							store.SetProcedureParameters(catalogName, schemaName, functionName, array2);
							// As in GetConstraints, this insert message uses level 1 while the
							// others here use level 2.
							this.connection.WriteLog(1, LogEntry.MetaSchemaLog, LocalizedMessages2.Format("Inserted function parameters schema into MetaCache: [{0}] Success: {1} results", new object[]
							{
								(functionName == null) ? "<NULL>" : functionName,
								(array2 == null) ? 0 : array2.Length
							}), new object[0]);
						}
						finally
						{
							bool flag9 = flag8;
							if (flag9)
							{
								Monitor.Exit(sync3);
							}
						}
					}
					finally
					{
						bool flag10 = flag6;
						if (flag10)
						{
							Monitor.Exit(sync2);
						}
					}
					array = array2;
				}
			}
			return array;
		}

		/// <summary>
		/// Prepares the instance for cached lookups. It resolves the optional string source, then
		/// builds and configures the store. Without a source it throws before touching the
		/// connection.
		/// </summary>
		public override void Initialize()
		{
			bool flag = this.source == null;
			if (flag)
			{
				throw new DetailedException("MetadataCacheContext", "There is no source DataContext!");
			}
			try
			{
				// A null from GetValueAs passes the cast and leaves GetTableType on its fallback.
				// An object of another type throws InvalidCastException, which the catch below
				// reports.
				this.stringSource = (IStringSource)this.connection.GetValueAs(typeof(IStringSource));
				this.cacheStore = new MetadataReaderFactory().Create(this.connection);
				// If LoadSettings throws, the field already holds the new store even though the
				// call fails.
				this.cacheStore.LoadSettings();
			}
			catch (Exception ex)
			{
				// The failure is written to the event log when one exists. It is then rethrown as
				// a plain Exception whose message is the text from StringUtil.xB and whose inner
				// exception is the original.
				Logger logger = this.connection.GetEventLog();
				bool flag2 = logger != null;
				if (flag2)
				{
					logger.a(1, LogEntry.MetaCacheLog.WithMessage("MetadataCacheContext"), StringUtil.xB(ex), new object[0]);
				}
				throw new Exception(StringUtil.xB(ex), ex);
			}
		}

		/// <summary>
		/// Only asks the store to refresh. It does nothing when Initialize never created one.
		/// </summary>
		public override void Disconnect()
		{
			bool flag = this.cacheStore != null;
			if (flag)
			{
				this.cacheStore.Refresh();
			}
		}

		/// <summary>
		/// Fills each switch from one cache kind. u and b share the Schemas result, so catalogs and
		/// schemas are cached together, and D and e share the Tables result. No switch is filled
		/// from CacheKind.Catalogs.
		/// </summary>
		public static FeatureFlags CreateOptions(IDatabaseEx connection)
		{
			FeatureFlags flags = new FeatureFlags();
			flags.u = (flags.b = CachedSchemaProvider2.IsCacheEnabled(CacheKind.Schemas, connection));
			flags.D = (flags.e = CachedSchemaProvider2.IsCacheEnabled(CacheKind.Tables, connection));
			flags.w = CachedSchemaProvider2.IsCacheEnabled(CacheKind.Columns, connection);
			flags.R = CachedSchemaProvider2.IsCacheEnabled(CacheKind.Procedures, connection);
			flags.V = CachedSchemaProvider2.IsCacheEnabled(CacheKind.Functions, connection);
			flags.h = CachedSchemaProvider2.IsCacheEnabled(CacheKind.ProcedureParameters, connection);
			flags.X = CachedSchemaProvider2.IsCacheEnabled(CacheKind.FunctionParameters, connection);
			flags.Q = CachedSchemaProvider2.IsCacheEnabled(CacheKind.Indexes, connection);
			return flags;
		}

		/// <summary>
		/// Gives other code in the assembly the store, which is null before Initialize.
		/// </summary>
		internal SchemaLoaderBase GetCacheStore()
		{
			return this.cacheStore;
		}

		/// <summary>
		/// Tells whether the FetchAllMetadata setting lists a kind name such as Tables, Views or
		/// Columns. The setting value is cast to a string array, so any other type throws. A null
		/// or empty array gives false; otherwise the result is whether StringUtil.tw returns a
		/// value above -1.
		/// </summary>
		protected internal bool HasSetting(string tableType)
		{
			string[] array = (string[])((IDatabase)this.connection).GetSettingValue(ConnectionOption.FetchAllMetadata);
			bool result;
			bool flag = array == null || !(array.Length > 0);
			if (flag)
			{
				result = false;
			}
			else
			{
				result = (StringUtil.tw(array, tableType) > -1);
			}
			return result;
		}

		/// <summary>
		/// Classifies one table type string as T or V. With a string source, T means StringUtil.tw
		/// over the source's GetTableTypes list returns above -1. Without one, T follows
		/// StringUtil.tA for TABLE and the type. Every other case gives V.
		/// </summary>
		protected internal string GetTableType(string columnTypes)
		{
			bool flag = this.stringSource != null;
			string result;
			if (flag)
			{
				string[] supportedTypes = this.stringSource.GetTableTypes();
				result = ((StringUtil.tw(supportedTypes, columnTypes) > -1) ? "T" : "V");
			}
			else
			{
				result = (StringUtil.tA("TABLE", columnTypes) ? "T" : "V");
			}
			return result;
		}

		/// <summary>
		/// Resolves one kind's switch from connection options, with a typed setting defaulting to
		/// true as fallback. Schemas, Catalogs, Tables and Indexes check a singular and then a
		/// plural option name, each parsed by StringUtil.tX. The other listed kinds use
		/// GetBoolValue on one name. Any CacheKind without a branch leaves caching off.
		/// </summary>
		private static bool IsCacheEnabled(CacheKind kind, IDatabaseEx connection)
		{
			CacheKind kind2 = kind;
			bool result;
			if (kind2 == CacheKind.Catalogs || kind2 == CacheKind.Schemas)
			{
				// Example: if cachemetadataschema is set, cachemetadataschemas is never consulted.
				// If only the plural is set, it decides. If StringUtil.vO holds for both,
				// CacheMetadataSchemas decides.
				string text = connection.GetConnectionOption("cachemetadataschema");
				string text2 = connection.GetConnectionOption("cachemetadataschemas");
				bool flag = connection.GetBoolSetting(ConnectionOption.CacheMetadataSchemas, true);
				try
				{
					bool flag2 = !StringUtil.vO(text);
					if (flag2)
					{
						result = StringUtil.tX(text, flag);
					}
					else
					{
						bool flag3 = !StringUtil.vO(text2);
						if (flag3)
						{
							result = StringUtil.tX(text2, flag);
						}
						else
						{
							result = flag;
						}
					}
					return result;
				}
				catch (Exception)
				{
				}
				result = flag;
				return result;
			}
			if (kind2 == CacheKind.Tables)
			{
				string text3 = connection.GetConnectionOption("cachemetadatatable");
				string text4 = connection.GetConnectionOption("cachemetadatatables");
				bool flag2 = connection.GetBoolSetting(ConnectionOption.CacheMetadataTables, true);
				try
				{
					bool flag3 = !StringUtil.vO(text3);
					if (flag3)
					{
						result = StringUtil.tX(text3, flag2);
					}
					else
					{
						bool flag4 = !StringUtil.vO(text4);
						if (flag4)
						{
							result = StringUtil.tX(text4, flag2);
						}
						else
						{
							result = flag2;
						}
					}
					return result;
				}
				catch (Exception)
				{
				}
				result = flag2;
				return result;
			}
			if (kind2 == CacheKind.Columns)
			{
				// GetBoolValue receives the typed setting as its fallback. The same pattern
				// repeats for procedures, procedure parameters, functions and function parameters.
				result = connection.GetBoolValue("cachemetadatatablecolumns", connection.GetBoolSetting(ConnectionOption.CacheMetadataColumns, true));
				return result;
			}
			if (kind2 == CacheKind.Procedures)
			{
				result = connection.GetBoolValue("cachemetadataprocedures", connection.GetBoolSetting(ConnectionOption.CacheMetadataProcedures, true));
				return result;
			}
			if (kind2 == CacheKind.ProcedureParameters)
			{
				result = connection.GetBoolValue("cachemetadataprocedureparameters", connection.GetBoolSetting(ConnectionOption.CacheMetadataProcedureParameters, true));
				return result;
			}
			if (kind2 == CacheKind.Functions)
			{
				result = connection.GetBoolValue("cachemetadatafunctions", connection.GetBoolSetting(ConnectionOption.CacheMetadataFunctions, true));
				return result;
			}
			if (kind2 == CacheKind.FunctionParameters)
			{
				result = connection.GetBoolValue("cachemetadatafunctionparameters", connection.GetBoolSetting(ConnectionOption.CacheMetadataFunctionParameters, true));
				return result;
			}
			if (kind2 == CacheKind.Indexes)
			{
				string text5 = connection.GetConnectionOption("cachemetadataindex");
				string text6 = connection.GetConnectionOption("cachemetadataindexes");
				bool flag5 = connection.GetBoolSetting(ConnectionOption.CacheMetadataIndexes, true);
				try
				{
					bool flag6 = !StringUtil.vO(text5);
					if (flag6)
					{
						result = StringUtil.tX(text5, flag5);
					}
					else
					{
						bool flag7 = !StringUtil.vO(text6);
						if (flag7)
						{
							result = StringUtil.tX(text6, flag5);
						}
						else
						{
							result = flag5;
						}
					}
					return result;
				}
				catch (Exception)
				{
				}
				result = flag5;
				return result;
			}
			result = false;
			return result;
		}

		/// <summary>
		/// True when the store's version shares a set bit with mask. Example: a version of 6 with
		/// mask 2 gives 2, so true; with mask 1 it gives 0, so false.
		/// </summary>
		private static bool HasCacheFlag(SchemaLoaderBase store, long mask)
		{
			return (store.GetCacheVersion() & mask) != 0L;
		}

		/// <summary>
		/// Refresh helper for the fast path of GetDatabases, reached only after an unlocked read
		/// reported expiry. It first rereads under the CATALOG lock and returns a cached value if
		/// one is found. A null falls to the end and returns null. A second expiry leads to a live
		/// fetch under ROOT, then LoadSchema and SetDatabases under the view lock, and the fetched
		/// array is returned. Exceptions other than CacheExpiredException reach the caller.
		/// </summary>
		private ProviderEntry[] LoadDatabasesFromSource()
		{
			SchemaLoaderBase store = this.cacheStore;
			ProviderEntry[] array2;
			try
			{
				object sync = store.ReadTableRow("CATALOG", null, null, null);
				bool flag = false;
				try
				{
					Monitor.Enter(sync, ref flag);
					ProviderEntry[] array = store.GetDatabases();
					bool flag2 = array != null;
					if (flag2)
					{
						array2 = array;
						return array2;
					}
				}
				finally
				{
					bool flag3 = flag;
					if (flag3)
					{
						Monitor.Exit(sync);
					}
				}
			}
			catch (CacheExpiredException)
			{
				object sync2 = store.ReadTableRow("ROOT", null, null, null);
				bool flag5 = false;
				try
				{
					Monitor.Enter(sync2, ref flag5);
					ProviderEntry[] databases = this.source.GetDatabases();
					object sync3 = store.ReadViewRow("CATALOG", null, null, null);
					bool flag6 = false;
					try
					{
						Monitor.Enter(sync3, ref flag6);
						// LoadSchema runs unconditionally here, since this branch is entered only
						// through an expiry.
						store.LoadSchema(null, null, null, "ROOT", "CATALOG");
						store.SetDatabases(databases);
					}
					finally
					{
						bool flag7 = flag6;
						if (flag7)
						{
							Monitor.Exit(sync3);
						}
					}
					array2 = databases;
					return array2;
				}
				finally
				{
					bool flag8 = flag5;
					if (flag8)
					{
						Monitor.Exit(sync2);
					}
				}
			}
			// Reached only when the reread returned null without expiring.
			array2 = null;
			return array2;
		}

		/// <summary>
		/// Same shape as LoadDatabasesFromSource for one catalog's schemas, saving with parent
		/// CATALOG and child SCHEMA through SetTables.
		/// </summary>
		private FieldGroup[] LoadSchemasFromSource(string catalogName)
		{
			SchemaLoaderBase store = this.cacheStore;
			FieldGroup[] array2;
			try
			{
				object sync = store.ReadTableRow("SCHEMA", catalogName, null, null);
				bool flag = false;
				try
				{
					Monitor.Enter(sync, ref flag);
					FieldGroup[] array = store.GetTableList(catalogName);
					bool flag2 = array != null;
					if (flag2)
					{
						array2 = array;
						return array2;
					}
				}
				finally
				{
					bool flag3 = flag;
					if (flag3)
					{
						Monitor.Exit(sync);
					}
				}
			}
			catch (CacheExpiredException)
			{
				object sync2 = store.ReadTableRow("ROOT", null, null, null);
				bool flag5 = false;
				try
				{
					Monitor.Enter(sync2, ref flag5);
					FieldGroup[] schemas = this.source.GetSchemas(catalogName);
					object sync3 = store.ReadViewRow("SCHEMA", null, null, null);
					bool flag6 = false;
					try
					{
						Monitor.Enter(sync3, ref flag6);
						store.LoadSchema(catalogName, null, null, "CATALOG", "SCHEMA");
						store.SetTables(catalogName, schemas);
					}
					finally
					{
						bool flag7 = flag6;
						if (flag7)
						{
							Monitor.Exit(sync3);
						}
					}
					array2 = schemas;
					return array2;
				}
				finally
				{
					bool flag8 = flag5;
					if (flag8)
					{
						Monitor.Exit(sync2);
					}
				}
			}
			array2 = null;
			return array2;
		}

		/// <summary>
		/// Refresh helper for the fast path of GetColumns. A cached list is narrowed to columnName
		/// unless StringUtil.vO holds for it. On expiry with Columns fetch-all, the parameters
		/// themselves are set to null for the unscoped query, so the caller's scope is kept in the
		/// requested variables for the read-back.
		/// </summary>
		private ConnectionSettings5[] LoadColumnsFromSource(string catalogName, string schemaName, string tableName, string columnName)
		{
			SchemaLoaderBase store = this.cacheStore;
			ConnectionSettings5[] array2;
			try
			{
				object sync = store.ReadTableRow("COLUMNS", catalogName, schemaName, tableName);
				bool flag = false;
				try
				{
					Monitor.Enter(sync, ref flag);
					ConnectionSettings5[] array = store.GetIndexList(catalogName, schemaName, tableName);
					bool flag2 = array != null;
					if (flag2)
					{
						bool flag3 = !StringUtil.vO(columnName);
						if (flag3)
						{
							array = this.FilterByColumn(array, columnName);
						}
						array2 = array;
						return array2;
					}
				}
				finally
				{
					bool flag4 = flag;
					if (flag4)
					{
						Monitor.Exit(sync);
					}
				}
			}
			catch (CacheExpiredException)
			{
				bool flag5 = this.HasSetting("Columns");
				bool flag6 = flag5;
				string requestedCatalog = catalogName;
				string requestedSchema = schemaName;
				string requestedTable = tableName;
				if (flag6)
				{
					catalogName = null;
					schemaName = null;
					tableName = null;
				}
				object sync2 = store.ReadTableRow("ROOT", null, null, null);
				bool flag7 = false;
				try
				{
					Monitor.Enter(sync2, ref flag7);
					ConnectionSettings5[] array3 = this.source.GetColumns(catalogName, schemaName, tableName, flag5 ? null : columnName);
					// Without fetch-all and with a column requested, the result is filtered and
					// returned unstored. Whole-table and fetch-all results are stored first.
					bool flag8 = flag5 || StringUtil.vO(columnName);
					if (!flag8)
					{
						array3 = this.FilterByColumn(array3, columnName);
						array2 = array3;
						return array2;
					}
					object sync3 = store.ReadViewRow("TABLE", null, null, null);
					bool flag9 = false;
					try
					{
						Monitor.Enter(sync3, ref flag9);
						store.LoadSchema(catalogName, schemaName, tableName, "TABLE", "COLUMNS");
						store.SetIndexes(catalogName, schemaName, tableName, array3);
					}
					finally
					{
						bool flag10 = flag9;
						if (flag10)
						{
							Monitor.Exit(sync3);
						}
					}
					// After a fetch-all, the full list has been stored. The requested table is read
					// back from the cache, and only the returned copy is narrowed to the column.
					if (flag5)
					{
						array3 = store.GetIndexList(requestedCatalog, requestedSchema, requestedTable);
					}
					bool flag11 = flag5 && !StringUtil.vO(columnName);
					if (flag11)
					{
						array3 = this.FilterByColumn(array3, columnName);
					}
					array2 = array3;
					return array2;
				}
				finally
				{
					bool flag12 = flag7;
					if (flag12)
					{
						Monitor.Exit(sync2);
					}
				}
			}
			array2 = null;
			return array2;
		}

		/// <summary>
		/// Index refresh helper with the same shape as LoadDatabasesFromSource, saving with parent
		/// TABLE and child INDEXES through SetViews.
		/// </summary>
		private ParameterDescriptor[] LoadKeysFromSource(string catalogName, string schemaName, string tableName)
		{
			SchemaLoaderBase store = this.cacheStore;
			ParameterDescriptor[] array2;
			try
			{
				object sync = store.ReadTableRow("INDEXES", catalogName, schemaName, tableName);
				bool flag = false;
				try
				{
					Monitor.Enter(sync, ref flag);
					ParameterDescriptor[] array = store.GetViewList(catalogName, schemaName, tableName);
					bool flag2 = array != null;
					if (flag2)
					{
						array2 = array;
						return array2;
					}
				}
				finally
				{
					bool flag3 = flag;
					if (flag3)
					{
						Monitor.Exit(sync);
					}
				}
			}
			catch (CacheExpiredException)
			{
				object sync2 = store.ReadTableRow("ROOT", null, null, null);
				bool flag5 = false;
				try
				{
					Monitor.Enter(sync2, ref flag5);
					ParameterDescriptor[] array3 = this.source.GetKeys(catalogName, schemaName, tableName);
					object sync3 = store.ReadViewRow("TABLE", null, null, null);
					bool flag6 = false;
					try
					{
						Monitor.Enter(sync3, ref flag6);
						store.LoadSchema(catalogName, schemaName, tableName, "TABLE", "INDEXES");
						store.SetViews(catalogName, schemaName, tableName, array3);
					}
					finally
					{
						bool flag7 = flag6;
						if (flag7)
						{
							Monitor.Exit(sync3);
						}
					}
					array2 = array3;
					return array2;
				}
				finally
				{
					bool flag8 = flag5;
					if (flag8)
					{
						Monitor.Exit(sync2);
					}
				}
			}
			array2 = null;
			return array2;
		}

		/// <summary>
		/// Table refresh helper. On expiry it builds the live query's arguments as GetTables does,
		/// passing the name only under a by-name option and dropping everything under CanFetchAll,
		/// and stores under those arguments. The source call here runs while both ROOT and the view
		/// lock are held. The fetched array is returned as fetched, and GetTables applies
		/// FilterByType to it when needed.
		/// </summary>
		private ColumnKey[] LoadTablesFromSource(string catalogName, string schemaName, string tableName, string[] tableTypes)
		{
			SchemaLoaderBase store = this.cacheStore;
			ColumnKey[] array2;
			try
			{
				object sync = store.ReadTableRow("TABLE", catalogName, schemaName, tableName);
				bool flag = false;
				try
				{
					Monitor.Enter(sync, ref flag);
					ColumnKey[] array = store.GetColumnList(catalogName, schemaName, tableName, tableTypes);
					bool flag2 = array != null;
					if (flag2)
					{
						array2 = array;
						return array2;
					}
				}
				finally
				{
					bool flag3 = flag;
					if (flag3)
					{
						Monitor.Exit(sync);
					}
				}
			}
			catch (CacheExpiredException)
			{
				string text = catalogName;
				string text2 = schemaName;
				string text3 = null;
				bool byName = OperationRegistry.FormatOptions.g(ConnectionOption.QueryTablesByName, false);
				bool hasPattern = OperationRegistry.FormatOptions.o(ConnectionOption.TableNamePattern) != null;
				bool flag5 = byName || hasPattern;
				if (flag5)
				{
					text3 = tableName;
				}
				bool flag7 = this.CanFetchAll(tableTypes);
				if (flag7)
				{
					text = null;
					text2 = null;
					text3 = null;
				}
				object sync2 = store.ReadTableRow("ROOT", null, null, null);
				bool flag8 = false;
				try
				{
					Monitor.Enter(sync2, ref flag8);
					object sync3 = store.ReadViewRow("TABLE", null, null, null);
					bool flag9 = false;
					try
					{
						Monitor.Enter(sync3, ref flag9);
						ColumnKey[] tables = this.source.GetTables(text, text2, text3, tableTypes);
						store.LoadSchema(text, text2, text3, "SCHEMA", "TABLE");
						store.SetColumns(text, text2, text3, tableTypes, tables);
						array2 = tables;
						return array2;
					}
					finally
					{
						bool flag10 = flag9;
						if (flag10)
						{
							Monitor.Exit(sync3);
						}
					}
				}
				finally
				{
					bool flag11 = flag8;
					if (flag11)
					{
						Monitor.Exit(sync2);
					}
				}
			}
			array2 = null;
			return array2;
		}

		/// <summary>
		/// Procedure refresh helper with the same shape as LoadDatabasesFromSource, saving with
		/// parent SCHEMA and child PROCEDURE through SetPrimaryKeys.
		/// </summary>
		private SchemaEntry[] LoadSequencesFromSource(string catalogName, string schemaName, string procedureName)
		{
			SchemaLoaderBase store = this.cacheStore;
			SchemaEntry[] array2;
			try
			{
				object sync = store.ReadTableRow("PROCEDURE", catalogName, schemaName, procedureName);
				bool flag = false;
				try
				{
					Monitor.Enter(sync, ref flag);
					SchemaEntry[] array = store.GetPrimaryKeyList(catalogName, schemaName, procedureName);
					bool flag2 = array != null;
					if (flag2)
					{
						array2 = array;
						return array2;
					}
				}
				finally
				{
					bool flag3 = flag;
					if (flag3)
					{
						Monitor.Exit(sync);
					}
				}
			}
			catch (CacheExpiredException)
			{
				object sync2 = store.ReadTableRow("ROOT", null, null, null);
				bool flag5 = false;
				try
				{
					Monitor.Enter(sync2, ref flag5);
					SchemaEntry[] sequences = this.source.GetSequences(catalogName, schemaName, procedureName);
					object sync3 = store.ReadViewRow("PROCEDURE", null, null, null);
					bool flag6 = false;
					try
					{
						Monitor.Enter(sync3, ref flag6);
						store.LoadSchema(catalogName, schemaName, procedureName, "SCHEMA", "PROCEDURE");
						store.SetPrimaryKeys(catalogName, schemaName, procedureName, sequences);
					}
					finally
					{
						bool flag7 = flag6;
						if (flag7)
						{
							Monitor.Exit(sync3);
						}
					}
					array2 = sequences;
					return array2;
				}
				finally
				{
					bool flag8 = flag5;
					if (flag8)
					{
						Monitor.Exit(sync2);
					}
				}
			}
			array2 = null;
			return array2;
		}

		/// <summary>
		/// Procedure parameter refresh helper. Its lock statements are equivalent to the Enter and
		/// Exit pairs used elsewhere and follow the same ROOT-then-view order.
		/// </summary>
		private ColumnInfo2[] LoadConstraintsFromSource(string catalogName, string schemaName, string procedureName)
		{
			SchemaLoaderBase store = this.cacheStore;
			ColumnInfo2[] result;
			try
			{
				lock (store.ReadTableRow("PARAMETERS", catalogName, schemaName, procedureName))
				{
					ColumnInfo2[] array = store.GetProcedureList(catalogName, schemaName, procedureName);
					bool flag = array != null;
					if (flag)
					{
						result = array;
						return result;
					}
				}
			}
			catch (CacheExpiredException)
			{
				lock (store.ReadTableRow("ROOT", null, null, null))
				{
					ColumnInfo2[] array2 = this.source.GetConstraints(catalogName, schemaName, procedureName);
					lock (store.ReadViewRow("PARAMETERS", catalogName, schemaName, procedureName))
					{
						store.LoadSchema(catalogName, schemaName, procedureName, "PROCEDURE", "PARAMETERS");
						store.SetProcedures(catalogName, schemaName, procedureName, array2);
					}
					result = array2;
					return result;
				}
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Function refresh helper with the same shape as LoadDatabasesFromSource, saving with
		/// parent SCHEMA and child FUNCTION through SetForeignKeys.
		/// </summary>
		private SchemaEntry[] LoadTriggersFromSource(string catalogName, string schemaName, string functionName)
		{
			SchemaLoaderBase store = this.cacheStore;
			SchemaEntry[] array2;
			try
			{
				object sync = store.ReadTableRow("FUNCTION", catalogName, schemaName, functionName);
				bool flag = false;
				try
				{
					Monitor.Enter(sync, ref flag);
					SchemaEntry[] array = store.GetForeignKeyList(catalogName, schemaName, functionName);
					bool flag2 = array != null;
					if (flag2)
					{
						array2 = array;
						return array2;
					}
				}
				finally
				{
					bool flag3 = flag;
					if (flag3)
					{
						Monitor.Exit(sync);
					}
				}
			}
			catch (CacheExpiredException)
			{
				object sync2 = store.ReadTableRow("ROOT", null, null, null);
				bool flag5 = false;
				try
				{
					Monitor.Enter(sync2, ref flag5);
					SchemaEntry[] triggers = this.source.GetTriggers(catalogName, schemaName, functionName);
					object sync3 = store.ReadViewRow("FUNCTION", null, null, null);
					bool flag6 = false;
					try
					{
						Monitor.Enter(sync3, ref flag6);
						store.LoadSchema(catalogName, schemaName, functionName, "SCHEMA", "FUNCTION");
						store.SetForeignKeys(catalogName, schemaName, functionName, triggers);
					}
					finally
					{
						bool flag7 = flag6;
						if (flag7)
						{
							Monitor.Exit(sync3);
						}
					}
					array2 = triggers;
					return array2;
				}
				finally
				{
					bool flag8 = flag5;
					if (flag8)
					{
						Monitor.Exit(sync2);
					}
				}
			}
			array2 = null;
			return array2;
		}

		/// <summary>
		/// Function parameter refresh helper. A cached array is returned, a null reread returns
		/// null, and an expiry fetches from the source, calls LoadSchema with FUNCTION and
		/// FUNC_PARAMETERS, saves, and returns the fetched array.
		/// </summary>
		private ColumnInfo2[] LoadUniqueKeysFromSource(string catalogName, string schemaName, string functionName)
		{
			SchemaLoaderBase store = this.cacheStore;
			ColumnInfo2[] result;
			try
			{
				ColumnInfo2[] array = store.GetProcedureParameters(catalogName, schemaName, functionName);
				bool flag = array != null;
				if (flag)
				{
					result = array;
					return result;
				}
			}
			catch (CacheExpiredException)
			{
				ColumnInfo2[] array2 = this.source.GetUniqueKeys(catalogName, schemaName, functionName);
				store.LoadSchema(catalogName, schemaName, functionName, "FUNCTION", "FUNC_PARAMETERS");
				store.SetProcedureParameters(catalogName, schemaName, functionName, array2);
				result = array2;
				return result;
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Passes to catalog.r each entry for which StringUtil.tm returns true, given the requested
		/// types and the entry's GetColumn value, and returns catalog.ToArray(). columns must not
		/// be null, since its Length is read.
		/// </summary>
		private ColumnKey[] FilterByType(ColumnKey[] columns, string[] columnTypes)
		{
			TableCatalog catalog = new TableCatalog();
			for (int i = 0; i < columns.Length; i++)
			{
				ColumnKey column = columns[i];
				bool flag = StringUtil.tm(columnTypes, column.GetColumn());
				if (flag)
				{
					catalog.r(column);
				}
			}
			return catalog.ToArray();
		}

		/// <summary>
		/// Passes to collection.r each entry for which StringUtil.tA returns true for columnName
		/// and the entry's GetPassword value, and returns collection.ToArray(). result must not be
		/// null.
		/// </summary>
		private ConnectionSettings5[] FilterByColumn(ConnectionSettings5[] result, string columnName)
		{
			ColumnInfoCollection collection = new ColumnInfoCollection();
			int i = 0;
			while (i < result.Length)
			{
				ConnectionSettings5 setting = result[i];
				bool flag = StringUtil.tA(columnName, setting.GetPassword());
				if (flag)
				{
					collection.r(setting);
				}
				i++;
			}
			return collection.ToArray();
		}

		/// <summary>
		/// Decides whether a live table query may drop catalog, schema and name. With both Tables
		/// and Views in FetchAllMetadata, the answer is true. With only one of them, it is true for
		/// null or empty tableTypes, or when GetTableType maps every entry to that kind's letter.
		/// With neither, it is false. Example: with only Tables listed, types mapping to T and then
		/// V return false at the second entry.
		/// </summary>
		private bool CanFetchAll(string[] tableTypes)
		{
			bool flag = this.HasSetting("Tables");
			bool flag2 = this.HasSetting("Views");
			bool result;
			bool flag3 = flag && flag2;
			if (flag3)
			{
				result = true;
			}
			else
			{
				bool flag4 = flag;
				if (flag4)
				{
					bool flag5 = tableTypes == null;
					if (flag5)
					{
						result = true;
					}
					else
					{
						for (int i = 0; i < tableTypes.Length; i++)
						{
							bool flag6 = !StringUtil.tA("T", this.GetTableType(tableTypes[i]));
							if (flag6)
							{
								result = false;
								return result;
							}
						}
						result = true;
					}
				}
				else
				{
					bool flag7 = flag2;
					if (flag7)
					{
						bool flag8 = tableTypes == null;
						if (flag8)
						{
							result = true;
						}
						else
						{
							for (int i = 0; i < tableTypes.Length; i++)
							{
								bool flag9 = !StringUtil.tA("V", this.GetTableType(tableTypes[i]));
								if (flag9)
								{
									result = false;
									return result;
								}
							}
							result = true;
						}
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}
	}
}
