/*
 * Wraps another ITransaction and answers its metadata lookups for catalogs, schemas, tables,
 * views, columns, procedures, procedure parameters and indexes from a ScopedStore held in a static
 * map. That map is shared by every instance and keyed by a string built from the connection string
 * and the non-string options. Each lookup method first checks its flag in capabilities, which the
 * constructor computes once from connection properties. When that flag is set, the method fetches
 * the store, resets it if expired and returns a hit; on a miss it takes a per-entry lock, checks
 * again, asks the wrapped object, then writes the result under the store's root lock and records
 * how complete that level now is. Transaction and command calls are forwarded unchanged, and the
 * constructor and Refresh call Retain and Release on an existing store while Invalidate removes
 * it.
 */
using System;
using System.Threading;

namespace QueryEngine
{
	internal partial class CachingMetadataQuery : IQueryBuilder, ITransaction
	{
		/// <summary>
		/// Comes from the schemacacheduration property or 3600, and is passed to each ScopedStore
		/// this instance creates in GetEntry; a store already in the map keeps the value it was
		/// built with.
		/// </summary>
		private int cacheDuration;
		/// <summary>
		/// The wrapped object that does the real work; the lookup and forwarding methods check it
		/// for null first and return an empty array, null, 0 or false, or do nothing, when it is
		/// missing.
		/// </summary>
		private ITransaction nextQuery;
		/// <summary>
		/// Per-kind caching switches computed once in the constructor; enabled and readOnly both
		/// come from the Schemas switch, and cached and hidden both come from the Tables switch.
		/// </summary>
		private OptionFlags capabilities;
		/// <summary>
		/// Key of this connection's store in the shared map, set in the constructor through
		/// GetCacheKey and reused by Refresh and, through GetCacheKey, by GetEntry and Invalidate.
		/// </summary>
		protected internal string cacheKey;
		protected internal ConnectionBase connection;
		/// <summary>
		/// Key of the latest column group built by GroupColumns; it persists across calls, so the
		/// first column of a later result is compared with the last key of the previous result.
		/// </summary>
		private string lastColumnKey;
		/// <summary>
		/// When true, each call that goes to the wrapped object first writes a line naming that
		/// call and its arguments to Console.Out.
		/// </summary>
		private static bool traceEnabled = false;
		/// <summary>
		/// Process-wide map from cache key to store; its own monitor guards creation, removal,
		/// Retain and Release, so instances on connections with equal keys share one store.
		/// </summary>
		private static AliasMap<string, ScopedStore> stores = new AliasMap<string, ScopedStore>();

		/// <summary>
		/// Order matters here: connection must be assigned before capabilities, duration and key
		/// are derived from it, and the key must exist before the map lookup. An existing store is
		/// retained; if none exists, nothing is created here, and the first lookup creates one
		/// through GetEntry without calling Retain.
		/// </summary>
		public CachingMetadataQuery(IConnectionContext vfClass, ITransaction nextQE)
		{
			bool lockTaken = false;
			AliasMap<string, ScopedStore> lockObject = default(AliasMap<string, ScopedStore>);
			nextQuery = nextQE;
			connection = (ConnectionBase)vfClass;
			capabilities = BuildCapabilities(connection);
			cacheDuration = GetCacheDuration(3600);
			cacheKey = GetCacheKey();
			try
			{
				Monitor.Enter((lockObject = stores), ref lockTaken);
				if (stores.ContainsKey(cacheKey))
				{
					ScopedStore store = stores.U(cacheKey);
					store.Retain();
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

		/// <summary>
		/// Returns this connection's store, creating it on first use. The first lookup runs without
		/// the map's monitor so hits avoid locking; on a miss the lookup is repeated under the
		/// monitor, so two threads racing on a new key both get the one store inserted first.
		/// </summary>
		internal ScopedStore GetEntry()
		{
			AliasMap<string, ScopedStore> lockObject = default(AliasMap<string, ScopedStore>);
			string key = GetCacheKey();
			ScopedStore store = stores.U(key);
			if (store != null)
			{
				return store;
			}
			bool lockTaken = false;
			try
			{
				Monitor.Enter(lockObject = stores, ref lockTaken);
				if (stores.ContainsKey(key))
				{
					return stores.U(key);
				}
				// A new store is named from the connection and database names and given
				// cacheDuration; it is inserted before returning so that later callers find it.
				store = new ScopedStore(connection.GetConnectionName(), connection.GetDatabaseName(), cacheDuration);
				stores.j(key, store);
				return store;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
		}

		/// <summary>
		/// Replaces the shared map with an empty one, dropping the stores of every connection at
		/// once; each instance then builds a fresh store on its next lookup, since GetEntry reads
		/// the static field each time.
		/// </summary>
		public static void InitializeCache()
		{
			stores = new AliasMap<string, ScopedStore>();
		}

		/// <summary>
		/// Decides one caching switch. Catalogs share the Schemas switch and Views the Tables
		/// switch. The Catalogs/Schemas, Tables/Views and Indexes cases each read a singular
		/// property, then its plural spelling, and fall back to a connection setting that defaults
		/// to true; any exception while converting a value yields that fallback. Columns,
		/// procedures and procedure parameters go through HasOption with the same kind of fallback,
		/// and any other kind returns false.
		/// </summary>
		private static bool IsCachingEnabled(MetadataKind kind, ConnectionBase source)
		{
			string text = default(string);
			string text2 = default(string);
			bool flag = default(bool);
			switch (kind)
			{
			case MetadataKind.Catalogs:
			case MetadataKind.Schemas:
				text = source.ResolveConnection("cachemetadataschema");
				text2 = source.ResolveConnection("cachemetadataschemas");
				flag = source.GetBoolSetting((SettingKey)14, true);
				try
				{
					// The singular property is tried before the plural one; a value is handed to
					// StringHelper.mg with the setting as default, and the setting itself is
					// returned when StringHelper.Ev holds for both values.
					return (!StringHelper.Ev(text)) ? StringHelper.mg(text, flag) : ((!StringHelper.Ev(text2)) ? StringHelper.mg(text2, flag) : flag);
				}
				catch (Exception)
				{
					return flag;
				}
			case MetadataKind.Tables:
			case MetadataKind.Views:
			{
				text = source.ResolveConnection("cachemetadatatable");
				text2 = source.ResolveConnection("cachemetadatatables");
				flag = source.GetBoolSetting((SettingKey)15, true);
				try
				{
					return (!StringHelper.Ev(text)) ? StringHelper.mg(text, flag) : ((!StringHelper.Ev(text2)) ? StringHelper.mg(text2, flag) : flag);
				}
				catch (Exception)
				{
					return flag;
				}
			}
			case MetadataKind.Columns:
				return source.HasOption("cachemetadatatablecolumns", source.GetBoolSetting((SettingKey)16, true));
			case MetadataKind.Procedures:
				return source.HasOption("cachemetadataprocedures", source.GetBoolSetting((SettingKey)17, true));
			case MetadataKind.ProcedureParameters:
				return source.HasOption("cachemetadataprocedureparameters", source.GetBoolSetting((SettingKey)18, true));
			case MetadataKind.Indexes:
			{
				string text3 = source.ResolveConnection("cachemetadataindex");
				string text4 = source.ResolveConnection("cachemetadataindexes");
				bool flag2 = source.GetBoolSetting((SettingKey)19, true);
				try
				{
					return (!StringHelper.Ev(text3)) ? StringHelper.mg(text3, flag2) : ((!StringHelper.Ev(text4)) ? StringHelper.mg(text4, flag2) : flag2);
				}
				catch (Exception)
				{
					return flag2;
				}
			}
			default:
				return false;
			}
		}

		/// <summary>
		/// Comes from the connection, not from the wrapped object, so it does not depend on
		/// nextQuery.
		/// </summary>
		public TypeMap GetTransactionInfo()
		{
			TypeMap result = connection.GetTypeMap();
			return result;
		}

		/// <summary>
		/// Returns the wrapped object rather than this wrapper, so calls made on the result go
		/// around the cache.
		/// </summary>
		public ITransaction Begin()
		{
			return nextQuery;
		}

		public int GetIsolationLevel()
		{
			if (nextQuery != null)
			{
				return nextQuery.GetIsolationLevel();
			}
			return 0;
		}

		public bool IsActive()
		{
			if (nextQuery != null)
			{
				return nextQuery.IsActive();
			}
			return false;
		}

		/// <summary>
		/// Caches under MetadataKind.Catalogs while capabilities.enabled is set. The lookup methods
		/// share one pattern: an unlocked store read, then the store's per-entry lock from GetLock
		/// with a second read so only one thread per entry calls the wrapped object, then the root
		/// lock from GetRoot while writing, always taken in that order. Unlike the schema and table
		/// lookups, this result is stored and marked Complete even when empty.
		/// </summary>
		public CatalogInfo[] GetLocks()
		{
			CatalogInfo[] array = default(CatalogInfo[]);
			if (nextQuery == null)
			{
				return new CatalogInfo[0];
			}
			if (capabilities.enabled)
			{
				ScopedStore store = GetEntry();
				store.ResetIfExpired();
				array = store.GetDefinitions();
				if (array != null)
				{
					return array;
				}
				// Second read under the lock: another thread may have filled the entry while this
				// one waited.
				object readLock = store.GetLock(MetadataKind.Catalogs, (string)null, (string)null, (string)null);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(readLock, ref lockTaken);
					array = store.GetDefinitions();
					if (array != null)
					{
						return array;
					}
					if (traceEnabled)
					{
						Console.Out.WriteLine("MetadataQuery: calling next getCatalogs");
					}
					array = nextQuery.GetLocks();
					// The root lock is nested inside the entry lock, so a writer holds both while
					// changing the store.
					object writeLock = store.GetRoot(MetadataKind.Catalogs, (string)null, (string)null, (string)null);
					bool writeLockTaken = false;
					try
					{
						Monitor.Enter(writeLock, ref writeLockTaken);
						store.LoadDefinitions(array);
						store.ApplyState(MetadataKind.Catalogs, (string)null, (string)null, CacheMode.Complete);
					}
					finally
					{
						if (writeLockTaken)
						{
							Monitor.Exit(writeLock);
						}
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(readLock);
					}
				}
			}
			else
			{
				if (traceEnabled)
				{
					Console.Out.WriteLine("MetadataQuery: calling next getCatalogs");
				}
				array = nextQuery.GetLocks();
			}
			return array;
		}

		/// <summary>
		/// Caches MetadataKind.Schemas per catalog while capabilities.readOnly (the Schemas switch)
		/// is set. Only a non-empty result is stored, but the schema level for the catalog is
		/// marked Complete in either case.
		/// </summary>
		public CatalogItem[] GetProcedureList(string catalog)
		{
			CatalogItem[] array = default(CatalogItem[]);
			if (nextQuery == null)
			{
				return new CatalogItem[0];
			}
			if (capabilities.readOnly)
			{
				ScopedStore store = GetEntry();
				store.ResetIfExpired();
				array = store.GetValues(catalog);
				if (array != null)
				{
					return array;
				}
				object readLock = store.GetLock(MetadataKind.Schemas, catalog, null, null);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(readLock, ref lockTaken);
					array = store.GetValues(catalog);
					if (array != null)
					{
						return array;
					}
					if (traceEnabled)
					{
						Console.Out.WriteLine(StringHelper.gC("MetadataQuery: calling next getSchemas({0})", new string[1] { catalog }));
					}
					array = nextQuery.GetProcedureList(catalog);
					object writeLock = store.GetRoot(MetadataKind.Schemas, catalog, null, null);
					bool writeLockTaken = false;
					try
					{
						Monitor.Enter(writeLock, ref writeLockTaken);
						// A non-empty answer also sets the catalog level: Partial when a catalog
						// was named and setting 111 is true, Complete otherwise. Example: catalog
						// "sales" with setting 111 true gives Partial; a null catalog gives
						// Complete whatever the setting.
						if (array.Length > 0)
						{
							bool partialCatalogs = connection.GetBoolSetting((SettingKey)111, false);
							store.SetValues(catalog, array);
							store.ApplyState(MetadataKind.Catalogs, null, null, (catalog != null && partialCatalogs) ? CacheMode.Partial : CacheMode.Complete);
						}
						store.ApplyState(MetadataKind.Schemas, catalog, null, CacheMode.Complete);
					}
					finally
					{
						if (writeLockTaken)
						{
							Monitor.Exit(writeLock);
						}
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(readLock);
					}
				}
			}
			else
			{
				if (traceEnabled)
				{
					Console.Out.WriteLine(StringHelper.gC("MetadataQuery: calling next getSchemas({0})", new string[1] { catalog }));
				}
				array = nextQuery.GetProcedureList(catalog);
			}
			return array;
		}

		/// <summary>
		/// Caches MetadataKind.Tables while capabilities.cached is set. A null table name marks the
		/// schema's table level Complete and a named table marks it Partial. Example: ("main",
		/// "dbo", null) records Complete for main.dbo, while ("main", "dbo", "Orders") records
		/// Partial.
		/// </summary>
		public MetadataRecord[] GetIndexList(string catalog, string schema, string table)
		{
			MetadataRecord[] array = default(MetadataRecord[]);
			if (nextQuery == null)
			{
				return new MetadataRecord[0];
			}
			if (capabilities.cached)
			{
				ScopedStore store = GetEntry();
				store.ResetIfExpired();
				array = store.GetFields(catalog, schema, table);
				if (array != null)
				{
					return array;
				}
				object readLock = store.GetLock(MetadataKind.Tables, catalog, schema, table);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(readLock, ref lockTaken);
					array = store.GetFields(catalog, schema, table);
					if (array != null)
					{
						return array;
					}
					if (traceEnabled)
					{
						Console.Out.WriteLine(StringHelper.gC("MetadataQuery: calling next getTables({0}, {1}, {2})", new string[3] { catalog, schema, table }));
					}
					array = nextQuery.GetIndexList(catalog, schema, table);
					object writeLock = store.GetRoot(MetadataKind.Tables, catalog, schema, table);
					bool writeLockTaken = false;
					try
					{
						Monitor.Enter(writeLock, ref writeLockTaken);
						if (array.Length > 0)
						{
							store.SetFields(catalog, schema, array);
							// When StringHelper.mC on setting 75's string array and "Tables"
							// returns above -1, catalogs and schemas are marked Complete with null
							// keys; otherwise settings 111 and 112 choose Partial or Complete for
							// the catalogs and for this catalog's schemas.
							if (StringHelper.mC((string[])connection.GetSetting((SettingKey)75), "Tables") > -1)
							{
								store.ApplyState(MetadataKind.Catalogs, null, null, CacheMode.Complete);
								store.ApplyState(MetadataKind.Schemas, null, null, CacheMode.Complete);
							}
							else
							{
								bool partialCatalogs = connection.GetBoolSetting((SettingKey)111, false);
								bool partialSchemas = connection.GetBoolSetting((SettingKey)112, false);
								store.ApplyState(MetadataKind.Catalogs, null, null, partialCatalogs ? CacheMode.Partial : CacheMode.Complete);
								store.ApplyState(MetadataKind.Schemas, catalog, null, partialSchemas ? CacheMode.Partial : CacheMode.Complete);
							}
						}
						// Applied even for an empty answer, so the table level is recorded whether
						// or not rows came back.
						store.ApplyState(MetadataKind.Tables, catalog, schema, (table != null) ? CacheMode.Partial : CacheMode.Complete);
					}
					finally
					{
						if (writeLockTaken)
						{
							Monitor.Exit(writeLock);
						}
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(readLock);
					}
				}
			}
			else
			{
				if (traceEnabled)
				{
					Console.Out.WriteLine(StringHelper.gC("MetadataQuery: calling next getTables({0}, {1}, {2})", new string[3] { catalog, schema, table }));
				}
				array = nextQuery.GetIndexList(catalog, schema, table);
			}
			return array;
		}

		/// <summary>
		/// Uses the same flag, locks and store entries as GetIndexList, but reads through
		/// GetFieldsExcept with the excluded list. On a miss the wrapped object gets excluded only
		/// if it is itself an IQueryBuilder; otherwise its GetIndexList is called without it.
		/// Either way the result is stored with SetFields like a plain table lookup.
		/// </summary>
		public MetadataRecord[] BuildQuery(string catalog, string schema, string table, string[] excluded)
		{
			MetadataRecord[] array = default(MetadataRecord[]);
			if (nextQuery == null)
			{
				return new MetadataRecord[0];
			}
			if (capabilities.cached)
			{
				ScopedStore store = GetEntry();
				store.ResetIfExpired();
				array = store.GetFieldsExcept(catalog, schema, table, excluded);
				if (array != null)
				{
					return array;
				}
				object readLock = store.GetLock(MetadataKind.Tables, catalog, schema, table);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(readLock, ref lockTaken);
					array = store.GetFieldsExcept(catalog, schema, table, excluded);
					if (array != null)
					{
						return array;
					}
					if (traceEnabled)
					{
						Console.Out.WriteLine(StringHelper.gC("MetadataQuery: calling next getTables({0}, {1}, {2})", new string[3] { catalog, schema, table }));
					}
					array = ((!(nextQuery is IQueryBuilder)) ? nextQuery.GetIndexList(catalog, schema, table) : ((IQueryBuilder)nextQuery).BuildQuery(catalog, schema, table, excluded));
					object writeLock = store.GetRoot(MetadataKind.Tables, catalog, schema, table);
					bool writeLockTaken = false;
					try
					{
						Monitor.Enter(writeLock, ref writeLockTaken);
						if (array.Length > 0)
						{
							store.SetFields(catalog, schema, array);
							if (StringHelper.mC((string[])connection.GetSetting((SettingKey)75), "Tables") > -1)
							{
								store.ApplyState(MetadataKind.Catalogs, null, null, CacheMode.Complete);
								store.ApplyState(MetadataKind.Schemas, null, null, CacheMode.Complete);
							}
							else
							{
								bool partialCatalogs = connection.GetBoolSetting((SettingKey)111, false);
								bool partialSchemas = connection.GetBoolSetting((SettingKey)112, false);
								store.ApplyState(MetadataKind.Catalogs, null, null, partialCatalogs ? CacheMode.Partial : CacheMode.Complete);
								store.ApplyState(MetadataKind.Schemas, catalog, null, partialSchemas ? CacheMode.Partial : CacheMode.Complete);
							}
						}
						store.ApplyState(MetadataKind.Tables, catalog, schema, (table != null) ? CacheMode.Partial : CacheMode.Complete);
					}
					finally
					{
						if (writeLockTaken)
						{
							Monitor.Exit(writeLock);
						}
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(readLock);
					}
				}
			}
			else
			{
				if (traceEnabled)
				{
					Console.Out.WriteLine(StringHelper.gC("MetadataQuery: calling next getTables({0}, {1}, {2})", new string[3] { catalog, schema, table }));
				}
				array = ((!(nextQuery is IQueryBuilder)) ? nextQuery.GetIndexList(catalog, schema, table) : ((IQueryBuilder)nextQuery).BuildQuery(catalog, schema, table, excluded));
			}
			return array;
		}

		/// <summary>
		/// Caches MetadataKind.Views while capabilities.hidden, which follows the Tables switch, is
		/// set. A non-empty result touches the catalog and schema levels only when setting 75
		/// yields "Views" through StringHelper.mC; unlike the table lookups there is no branch
		/// driven by settings 111 and 112.
		/// </summary>
		public MetadataRecord[] GetKeyList(string catalog, string schema, string table)
		{
			MetadataRecord[] array = default(MetadataRecord[]);
			if (nextQuery == null)
			{
				return new MetadataRecord[0];
			}
			if (capabilities.hidden)
			{
				ScopedStore store = GetEntry();
				store.ResetIfExpired();
				array = store.GetAttributes(catalog, schema, table);
				if (array != null)
				{
					return array;
				}
				object readLock = store.GetLock(MetadataKind.Views, catalog, schema, table);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(readLock, ref lockTaken);
					array = store.GetAttributes(catalog, schema, table);
					if (array != null)
					{
						return array;
					}
					if (traceEnabled)
					{
						Console.Out.WriteLine(StringHelper.gC("MetadataQuery: calling next getViews({0}, {1}, {2})", new string[3] { catalog, schema, table }));
					}
					array = nextQuery.GetKeyList(catalog, schema, table);
					object writeLock = store.GetRoot(MetadataKind.Views, catalog, schema, table);
					bool writeLockTaken = false;
					try
					{
						Monitor.Enter(writeLock, ref writeLockTaken);
						if (array.Length > 0)
						{
							store.SetAttributes(catalog, schema, array);
							if (StringHelper.mC((string[])connection.GetSetting((SettingKey)75), "Views") > -1)
							{
								store.ApplyState(MetadataKind.Catalogs, null, null, CacheMode.Complete);
								store.ApplyState(MetadataKind.Schemas, null, null, CacheMode.Complete);
							}
						}
						// A null table name marks the views level Complete and a named one
						// Partial, even for an empty answer.
						store.ApplyState(MetadataKind.Views, catalog, schema, (table != null) ? CacheMode.Partial : CacheMode.Complete);
					}
					finally
					{
						if (writeLockTaken)
						{
							Monitor.Exit(writeLock);
						}
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(readLock);
					}
				}
			}
			else
			{
				if (traceEnabled)
				{
					Console.Out.WriteLine(StringHelper.gC("MetadataQuery: calling next getViews({0}, {1}, {2})", new string[3] { catalog, schema, table }));
				}
				array = nextQuery.GetKeyList(catalog, schema, table);
			}
			return array;
		}

		/// <summary>
		/// Caches MetadataKind.Procedures while capabilities.temporary is set. The result goes to
		/// SetEvents whether or not it is empty; a named procedure marks the level Partial and a
		/// null one Complete, and the catalog and schema levels are left alone.
		/// </summary>
		public ProcedureInfo[] GetPrivilegeList(string catalog, string schema, string procedure)
		{
			ProcedureInfo[] array = default(ProcedureInfo[]);
			if (nextQuery == null)
			{
				return new ProcedureInfo[0];
			}
			if (capabilities.temporary)
			{
				ScopedStore store = GetEntry();
				store.ResetIfExpired();
				array = store.GetEvents(catalog, schema, procedure);
				if (array != null)
				{
					return array;
				}
				object readLock = store.GetLock(MetadataKind.Procedures, catalog, schema, procedure);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(readLock, ref lockTaken);
					array = store.GetEvents(catalog, schema, procedure);
					if (array != null)
					{
						return array;
					}
					if (traceEnabled)
					{
						Console.Out.WriteLine(StringHelper.gC("MetadataQuery: calling next getProcedures({0}, {1}, {2})", new string[3] { catalog, schema, procedure }));
					}
					array = nextQuery.GetPrivilegeList(catalog, schema, procedure);
					object writeLock = store.GetRoot(MetadataKind.Procedures, catalog, schema, procedure);
					bool writeLockTaken = false;
					try
					{
						Monitor.Enter(writeLock, ref writeLockTaken);
						store.SetEvents(catalog, schema, array);
						store.ApplyState(MetadataKind.Procedures, catalog, schema, (procedure != null) ? CacheMode.Partial : CacheMode.Complete);
					}
					finally
					{
						if (writeLockTaken)
						{
							Monitor.Exit(writeLock);
						}
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(readLock);
					}
				}
			}
			else
			{
				if (traceEnabled)
				{
					Console.Out.WriteLine(StringHelper.gC("MetadataQuery: calling next getProcedures({0}, {1}, {2})", new string[3] { catalog, schema, procedure }));
				}
				array = nextQuery.GetPrivilegeList(catalog, schema, procedure);
			}
			return array;
		}

		/// <summary>
		/// Caches MetadataKind.Columns while capabilities.persistent is set. When setting 3 is true
		/// the answer is split by GroupColumns, each group is stored under its own key, and only
		/// matching groups are returned; otherwise the whole array is stored under the requested
		/// key. The pass-through branch applies the same filtering without storing anything.
		/// </summary>
		public ColumnDefinition[] GetColumnList(string catalog, string schema, string table)
		{
			ColumnDefinition[] array = default(ColumnDefinition[]);
			if (nextQuery == null)
			{
				return new ColumnDefinition[0];
			}
			if (capabilities.persistent)
			{
				ScopedStore store = GetEntry();
				store.ResetIfExpired();
				array = store.GetMethods(catalog, schema, table);
				if (array != null)
				{
					return array;
				}
				object readLock = store.GetLock(MetadataKind.Columns, catalog, schema, table);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(readLock, ref lockTaken);
					array = store.GetMethods(catalog, schema, table);
					if (array != null)
					{
						return array;
					}
					if (traceEnabled)
					{
						Console.Out.WriteLine(StringHelper.gC("MetadataQuery: calling next getColumns({0}, {1}, {2})", new string[3] { catalog, schema, table }));
					}
					array = nextQuery.GetColumnList(catalog, schema, table);
					// Read once here; it decides both how the result is stored and what this call
					// returns.
					bool groupByTable = connection.GetBoolSetting((SettingKey)3, false);
					object writeLock = store.GetRoot(MetadataKind.Columns, catalog, schema, table);
					bool writeLockTaken = false;
					try
					{
						Monitor.Enter(writeLock, ref writeLockTaken);
						if (groupByTable)
						{
							// The filtered array replaces the wrapped object's answer, so the
							// caller can receive fewer columns than the wrapped object produced.
							array = FilterColumnGroups(array, store, catalog, schema, table);
						}
						else
						{
							store.StoreMethods(catalog, schema, table, array);
						}
					}
					finally
					{
						if (writeLockTaken)
						{
							Monitor.Exit(writeLock);
						}
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(readLock);
					}
				}
			}
			else
			{
				if (traceEnabled)
				{
					Console.Out.WriteLine(StringHelper.gC("MetadataQuery: calling next getColumns({0}, {1}, {2})", new string[3] { catalog, schema, table }));
				}
				array = nextQuery.GetColumnList(catalog, schema, table);
				if (connection.GetBoolSetting((SettingKey)3, false))
				{
					array = FilterColumnGroups(array, null, catalog, schema, table);
				}
			}
			return array;
		}

		/// <summary>
		/// Caches MetadataKind.Indexes while capabilities.shared is set; the whole result, even
		/// when empty, goes to StorePropertyList for the requested names, and no state call is made
		/// here.
		/// </summary>
		public IndexSchemaRow[] GetConstraintList(string catalog, string schema, string table)
		{
			IndexSchemaRow[] array = default(IndexSchemaRow[]);
			if (nextQuery == null)
			{
				return new IndexSchemaRow[0];
			}
			if (capabilities.shared)
			{
				ScopedStore store = GetEntry();
				store.ResetIfExpired();
				array = store.GetProperties(catalog, schema, table);
				if (array != null)
				{
					return array;
				}
				object readLock = store.GetLock(MetadataKind.Indexes, catalog, schema, table);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(readLock, ref lockTaken);
					array = store.GetProperties(catalog, schema, table);
					if (array != null)
					{
						return array;
					}
					if (traceEnabled)
					{
						Console.Out.WriteLine(StringHelper.gC("MetadataQuery: calling next getIndexes({0}, {1}, {2})", new string[3] { catalog, schema, table }));
					}
					array = nextQuery.GetConstraintList(catalog, schema, table);
					object writeLock = store.GetRoot(MetadataKind.Indexes, catalog, schema, table);
					bool writeLockTaken = false;
					try
					{
						Monitor.Enter(writeLock, ref writeLockTaken);
						store.StorePropertyList(catalog, schema, table, array);
					}
					finally
					{
						if (writeLockTaken)
						{
							Monitor.Exit(writeLock);
						}
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(readLock);
					}
				}
			}
			else
			{
				if (traceEnabled)
				{
					Console.Out.WriteLine(StringHelper.gC("MetadataQuery: calling next getIndexes({0}, {1}, {2})", new string[3] { catalog, schema, table }));
				}
				array = nextQuery.GetConstraintList(catalog, schema, table);
			}
			return array;
		}

		/// <summary>
		/// Caches MetadataKind.ProcedureParameters while capabilities.locked is set; the result
		/// goes to StoreListeners for the requested procedure, with no separate state call.
		/// </summary>
		public ProcedureParameterInfo[] GetSequenceList(string catalog, string schema, string procedure)
		{
			ProcedureParameterInfo[] array = default(ProcedureParameterInfo[]);
			if (nextQuery == null)
			{
				return new ProcedureParameterInfo[0];
			}
			if (capabilities.locked)
			{
				ScopedStore store = GetEntry();
				store.ResetIfExpired();
				array = store.GetListeners(catalog, schema, procedure);
				if (array != null)
				{
					return array;
				}
				object readLock = store.GetLock(MetadataKind.ProcedureParameters, catalog, schema, procedure);
				bool lockTaken = false;
				try
				{
					Monitor.Enter(readLock, ref lockTaken);
					array = store.GetListeners(catalog, schema, procedure);
					if (array != null)
					{
						return array;
					}
					if (traceEnabled)
					{
						Console.Out.WriteLine(StringHelper.gC("MetadataQuery: calling next getProcedureParameters({0}, {1}, {2})", new string[3] { catalog, schema, procedure }));
					}
					array = nextQuery.GetSequenceList(catalog, schema, procedure);
					object writeLock = store.GetRoot(MetadataKind.ProcedureParameters, catalog, schema, procedure);
					bool writeLockTaken = false;
					try
					{
						Monitor.Enter(writeLock, ref writeLockTaken);
						store.StoreListeners(catalog, schema, procedure, array);
					}
					finally
					{
						if (writeLockTaken)
						{
							Monitor.Exit(writeLock);
						}
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(readLock);
					}
				}
			}
			else
			{
				if (traceEnabled)
				{
					Console.Out.WriteLine(StringHelper.gC("MetadataQuery: calling next getProcedureParameters({0}, {1}, {2})", new string[3] { catalog, schema, procedure }));
				}
				array = nextQuery.GetSequenceList(catalog, schema, procedure);
			}
			return array;
		}

		/// <summary>
		/// Commands never touch the cache; they go straight to the wrapped object, and null comes
		/// back when there is none.
		/// </summary>
		public IResultSet CreateCommand(DbCommandRequest request)
		{
			if (nextQuery != null)
			{
				return nextQuery.CreateCommand(request);
			}
			return null;
		}

		public IResultSet CreateCommandWith(DbCommandRequest request, ParameterList parameters, int count)
		{
			if (nextQuery != null)
			{
				return nextQuery.CreateCommandWith(request, parameters, count);
			}
			return null;
		}

		/// <summary>
		/// The transaction-control methods below only forward, do nothing without a wrapped object,
		/// and leave the metadata cache unchanged.
		/// </summary>
		public void Commit()
		{
			if (nextQuery != null)
			{
				nextQuery.Commit();
			}
		}

		public void Rollback()
		{
			if (nextQuery != null)
			{
				nextQuery.Rollback();
			}
		}

		public void Savepoint()
		{
			if (nextQuery != null)
			{
				nextQuery.Savepoint();
			}
		}

		public void ReleaseSavepoint()
		{
			if (nextQuery != null)
			{
				nextQuery.ReleaseSavepoint();
			}
		}

		public void SetReadOnly(bool value)
		{
			if (nextQuery != null)
			{
				nextQuery.SetReadOnly(value);
			}
		}

		public void Detach()
		{
			if (nextQuery != null)
			{
				nextQuery.Detach();
			}
		}

		public void Suspend()
		{
			if (nextQuery != null)
			{
				nextQuery.Suspend();
			}
		}

		public void Resume()
		{
			if (nextQuery != null)
			{
				nextQuery.Resume();
			}
		}

		public void SetTimeout(int value)
		{
			if (nextQuery != null)
			{
				nextQuery.SetTimeout(value);
			}
		}

		public void Dispose2()
		{
		}

		/// <summary>
		/// Removes this connection's store from the shared map under its monitor. Other instances
		/// with the same key lose it too, and the next GetEntry from any of them builds a new empty
		/// store.
		/// </summary>
		public void Invalidate()
		{
			bool lockTaken = false;
			AliasMap<string, ScopedStore> lockObject = default(AliasMap<string, ScopedStore>);
			try
			{
				Monitor.Enter((lockObject = stores), ref lockTaken);
				string key = GetCacheKey();
				if (stores.ContainsKey(key))
				{
					stores.k(key);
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

		/// <summary>
		/// Goes through GetEntry, so the store is created if it does not exist yet, then hands the
		/// kind and names to RegisterCache.
		/// </summary>
		public void RecordQuery(MetadataKind kind, string catalog, string schema, string name)
		{
			ScopedStore store = GetEntry();
			store.RegisterCache(kind, catalog, schema, name);
		}

		/// <summary>
		/// Counterpart of the constructor's Retain: calls Release under the map's monitor if a
		/// store exists for cacheKey, and does nothing when Invalidate or InitializeCache has
		/// already removed it.
		/// </summary>
		public void Refresh()
		{
			bool lockTaken = false;
			AliasMap<string, ScopedStore> lockObject = default(AliasMap<string, ScopedStore>);
			try
			{
				Monitor.Enter((lockObject = stores), ref lockTaken);
				if (stores.ContainsKey(cacheKey))
				{
					ScopedStore store = stores.U(cacheKey);
					store.Release();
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

		/// <summary>
		/// Fills eight flags from six IsCachingEnabled calls; the two pairs exist because catalogs
		/// follow the Schemas switch and views follow the Tables switch. It is static, so it needs
		/// only a connection.
		/// </summary>
		public static OptionFlags BuildCapabilities(ConnectionBase source)
		{
			OptionFlags flags = new OptionFlags();
			flags.enabled = flags.readOnly = IsCachingEnabled(MetadataKind.Schemas, source);
			flags.hidden = flags.cached = IsCachingEnabled(MetadataKind.Tables, source);
			flags.persistent = IsCachingEnabled(MetadataKind.Columns, source);
			flags.temporary = IsCachingEnabled(MetadataKind.Procedures, source);
			flags.locked = IsCachingEnabled(MetadataKind.ProcedureParameters, source);
			flags.shared = IsCachingEnabled(MetadataKind.Indexes, source);
			return flags;
		}

		/// <summary>
		/// With a store, every group is cached under the o(), a() and d() values of its first
		/// column, matching or not, so one answer can fill several entries. A group is returned
		/// only if each of catalog, schema and table either makes StringHelper.Ev true or passes
		/// StringHelper.mK against the first column's value. With a null store, only the filtering
		/// happens.
		/// </summary>
		private ColumnDefinition[] FilterColumnGroups(ColumnDefinition[] columns, ScopedStore store, string catalog, string schema, string table)
		{
			Off<ColumnDefinition> result = new Off<ColumnDefinition>();
			GroupedColumnMap<string, Off<ColumnDefinition>> groups = GroupColumns(columns);
			foreach (string key in groups.Keys)
			{
				Off<ColumnDefinition> group = groups.fu(key);
				if (store != null)
				{
					store.StoreMethods(group.PQ(0).o(), group.PQ(0).a(), group.PQ(0).d(), group.a(typeof(ColumnDefinition)));
				}
				if ((StringHelper.Ev(catalog) || StringHelper.mK(group.PQ(0).o(), catalog)) && (StringHelper.Ev(schema) || StringHelper.mK(group.PQ(0).a(), schema)) && (StringHelper.Ev(table) || StringHelper.mK(group.PQ(0).d(), table)))
				{
					result.t(group);
				}
			}
			return result.a(typeof(ColumnDefinition));
		}

		/// <summary>
		/// Starts from GetConnectionString(true) and appends ";name=hash" for each option whose
		/// resolved value is not a string, skipping names that begin with "_persist_"; string
		/// values add nothing. The result is upper-cased, so keys differing only in case share a
		/// store. Example: "Server=a" plus an option "port" resolving to the int 5432 gives
		/// "SERVER=A;PORT=5432", since an Int32 hash code equals its value.
		/// </summary>
		private string ComputeCacheKey()
		{
			string text = connection.GetConnectionString(true);
			ItemEnumerator<string> enumerator = connection.GetOptions().d();
			try
			{
				while (enumerator.MoveNext())
				{
					string item = enumerator.Current;
					if (!item.StartsWith("_persist_"))
					{
						object value = connection.ResolveSetting(item);
						if (!(value is string))
						{
							text = text + ";" + item + "=" + value.GetHashCode().ToString();
						}
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return text.ToUpper();
		}

		/// <summary>
		/// Converts schemacacheduration with StringHelper.S and defaultValue. A ConnectionException
		/// is logged through the connection with level 3 and defaultValue is returned instead of
		/// the exception propagating.
		/// </summary>
		private int GetCacheDuration(int defaultValue)
		{
			string text = connection.ResolveConnection("schemacacheduration");
			if (!StringHelper.Ev(text))
			{
				try
				{
					return StringHelper.S(text, defaultValue);
				}
				catch (ConnectionException)
				{
					connection.LogErrorText("The QueryCache property requires a numeric value.", 3);
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Computes the key only when StringHelper.Ev holds for the current cacheKey and then keeps
		/// it, so the constructor's call fixes the key for later calls.
		/// </summary>
		private string GetCacheKey()
		{
			if (StringHelper.Ev(cacheKey))
			{
				cacheKey = ComputeCacheKey();
			}
			return cacheKey;
		}

		/// <summary>
		/// Compares a catalog, schema and table against lastColumnKey from the last character
		/// backwards, matching the upper-cased input. Zero characters in the stored key are skipped
		/// as separators. Returns true at the first mismatch, when the stored key runs out, or when
		/// stored characters remain after the last non-empty part.
		/// </summary>
		private bool KeyChanged(string catalog, string schema, string table)
		{
			checked
			{
				// Example with a stored key of 'A', zero, 'B', zero, 'T' and arguments ("a", "b",
				// "t"): the table loop matches T at index 4, the schema loop skips the zero at 3
				// and matches B, the catalog loop skips the zero at 1 and matches A, leaving index
				// at -1, so the result is false. With table "u" the first comparison fails and the
				// result is true.
				int num = table.Length - 1;
				int index = lastColumnKey.Length - 1;
				while (num >= 0)
				{
					if (index < 0)
					{
						return true;
					}
					char c2 = lastColumnKey[index];
					if (c2 != 0)
					{
						if (c2 != char.ToUpper(table[num]))
						{
							return true;
						}
						num--;
						index--;
						continue;
					}
					index--;
				}
				if (StringHelper.Ev(schema) && StringHelper.Ev(catalog))
				{
					if (index > 0 && lastColumnKey[index] != 0)
					{
						return true;
					}
				}
				else
				{
					// Schema is skipped by setting num to -1 when StringHelper.Ev holds for it,
					// yet the catalog is still compared afterwards when it is given.
					num = StringHelper.Ev(schema) ? -1 : schema.Length - 1;
					while (num >= 0)
					{
						if (index < 0)
						{
							return true;
						}
						char c3 = lastColumnKey[index];
						if (c3 != 0)
						{
							if (c3 != char.ToUpper(schema[num]))
							{
								return true;
							}
							num--;
							index--;
							continue;
						}
						index--;
					}
					if (StringHelper.Ev(catalog))
					{
						if (index > 0 && lastColumnKey[index] != 0)
						{
							return true;
						}
					}
					else
					{
						num = catalog.Length - 1;
						while (num >= 0)
						{
							if (index < 0)
							{
								return true;
							}
							char c4 = lastColumnKey[index];
							if (c4 != 0)
							{
								if (c4 != char.ToUpper(catalog[num]))
								{
									return true;
								}
								num--;
								index--;
								continue;
							}
							index--;
						}
						if (index > 0 && lastColumnKey[index] != 0)
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Builds groups keyed by ScopedStore.BuildKey over each column's o(), a() and d() values,
		/// using a current-culture case-insensitive comparer. KeyChanged lets a run of columns with
		/// the same three values reuse lastColumnKey instead of rebuilding it. Each column is
		/// appended to its key's group or starts a new one, so input order is kept inside a group.
		/// </summary>
		private GroupedColumnMap<string, Off<ColumnDefinition>> GroupColumns(ColumnDefinition[] columns)
		{
			GroupedColumnMap<string, Off<ColumnDefinition>> groups = new GroupedColumnMap<string, Off<ColumnDefinition>>(StringComparer.CurrentCultureIgnoreCase);
			ColumnDefinition[] array = columns;
			foreach (ColumnDefinition column in array)
			{
				// The first column ever seen builds the key directly, since KeyChanged needs a
				// stored key to compare against.
				if (lastColumnKey == null)
				{
					lastColumnKey = ScopedStore.BuildKey(column.o(), column.a(), column.d());
				}
				else if (KeyChanged(column.o(), column.a(), column.d()))
				{
					lastColumnKey = ScopedStore.BuildKey(column.o(), column.a(), column.d());
				}
				if (groups.ContainsKey(lastColumnKey))
				{
					groups.fu(lastColumnKey).Add(column);
					continue;
				}
				Off<ColumnDefinition> group = new Off<ColumnDefinition>();
				group.Add(column);
				groups.wc(lastColumnKey, group);
			}
			return groups;
		}
	}
}
