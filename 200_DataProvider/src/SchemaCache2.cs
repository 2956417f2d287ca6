/*
 * Keeps per-connection schema metadata for one server and database pair, so lookups can be
 * answered from memory. Routines, parameters, indexes, constraints and foreign keys go into a
 * shared SchemaCache object; columns, unique keys, index entries, triggers, synonyms and both
 * kinds of privileges go into local maps keyed by BuildKey. The Add methods store fetched rows and
 * the Get and Find methods read them back. IsCached reports whether stored data has expired, and
 * EnsureCacheEntry drops it. Missing catalog and schema values usually fall back to serverName and
 * databaseName, so writes and reads build matching keys.
 */
namespace DataProvider {
	/// <summary>
	/// Class representing an AmazonS3 virtual database.
	/// </summary>
	internal sealed class SchemaCache2
	{
		/// <summary>
		/// Default catalog (serverName) and default schema (databaseName), read from the connection
		/// properties once in the constructor; ResolveCatalog, ResolveSchema, NormalizeKeyParts and
		/// the Find methods use them in place of a missing part.
		/// </summary>
		private string databaseName, serverName;
		/// <summary>
		/// Holds the routine, parameter, index, constraint and foreign-key data; it is built from
		/// the same context object that this class reads and updates.
		/// </summary>
		private SchemaCache schemaCache;

		/// <summary>
		/// Count of currently open connections to this virtual database.
		/// </summary>
		private int openConnections;
		/// <summary>
		/// ID of the first connection the database was created for.
		/// </summary>
		private int connectionId;

		// virtual DB cache
		private object globalLock = new object();
		/// <summary>
		/// GetStateLock returns this object for every kind. EnsureCacheEntry locks on it, and
		/// ForkSession passes it on, so all forked instances lock on the same object.
		/// </summary>
		private object stateLock = new object();
		/// <summary>
		/// Maps a BuildKey string to a lock object that GetKeyedLock creates on first request;
		/// later requests for the same normalized key get the same object.
		/// </summary>
		private ConnectionProperties<string, object> keyLocks =
			new ConnectionProperties<string, object>();
		/// <summary>
		/// Each of these maps goes from a BuildKey string to an ExpiringEntry whose Payload is the
		/// row array given to the matching Store method; an entry with an empty array means the
		/// lookup was done and found nothing.
		/// </summary>
		private ConnectionProperties<string, ExpiringEntry> uniqueKeyCache =
			new ConnectionProperties<string, ExpiringEntry>();
		private ConnectionProperties<string, ExpiringEntry> columnCache =
			new ConnectionProperties<string, ExpiringEntry>();
		private ConnectionProperties<string, ExpiringEntry> indexEntryCache =
			new ConnectionProperties<string, ExpiringEntry>();
		private ConnectionProperties<string, ExpiringEntry> triggerCache =
			new ConnectionProperties<string, ExpiringEntry>();
		private ConnectionProperties<string, ExpiringEntry> synonymCache =
			new ConnectionProperties<string, ExpiringEntry>();
		private ConnectionProperties<string, ExpiringEntry> tablePrivilegeCache =
			new ConnectionProperties<string, ExpiringEntry>();
		private ConnectionProperties<string, ExpiringEntry> columnPrivilegeCache =
			new ConnectionProperties<string, ExpiringEntry>();
		/// <summary>
		/// Set by AddColumns when the restriction names list Columns; GetColumns then returns an
		/// empty array instead of null when nothing matches.
		/// </summary>
		private bool columnsLoaded = false;
		/// <summary>
		/// Holds the service locator, the restriction names, the CacheEnabled and AutoRefresh flags
		/// and the per-kind refresh states that the Add and Find methods read and set.
		/// </summary>
		private SchemaContext context = null;

		/// <summary>
		/// Constructs a new virtual database object.
		/// </summary>
		/// <param name="props">Connection properties.</param>
		/// <param name="connId">ID of the connection creating this database.</param>
		public SchemaCache2(ConnectionContext props, int connId)
		{
			// Catalog and schema defaults are fixed here for the life of the instance; every key
			// built later depends on them.
			serverName = props.GetServerName();
			databaseName = props.GetDatabaseName();
			connectionId = connId;
			// The creating connection counts as the first open one; Acquire and Release adjust
			// this count afterwards.
			openConnections = 1;
			context = new SchemaContext();
			context.SchemaInfo = props.GetServiceLocator();
			// The Schema setting is cast straight to string[]; AddColumns later looks for
			// "Columns" in this array.
			context.RestrictionNames = (string[])props.GetSettingValue(ConnectionOption.Schema);
			// AutoRefresh comes from the Strict option and CacheEnabled from MapSystemTables. When
			// either is false, the Get methods for constraints, foreign keys and indexes replace
			// the caller's schema or catalog with the default.
			context.AutoRefresh = props.GetBoolSetting(ConnectionOption.Strict, false);
			context.CacheEnabled = props.GetBoolSetting(ConnectionOption.MapSystemTables, false);

			// The shared schema cache gets the same context object, so state changes made through
			// context are visible to it.
			schemaCache = new SchemaCache(context);
		}

		/// <summary>
		/// Used only by ForkSession. It reads settings exactly like the public constructor, then
		/// swaps in lock objects from an existing instance.
		/// </summary>
		private SchemaCache2(ConnectionContext props, int connId, object lockObject, object secondaryLockObject)
		{
			serverName = props.GetServerName();
			databaseName = props.GetDatabaseName();
			connectionId = connId;
			openConnections = 1;
			context = new SchemaContext();
			context.SchemaInfo = props.GetServiceLocator();
			context.RestrictionNames = (string[])props.GetSettingValue(ConnectionOption.Schema);
			context.AutoRefresh = props.GetBoolSetting(ConnectionOption.Strict, false);
			context.CacheEnabled = props.GetBoolSetting(ConnectionOption.MapSystemTables, false);

			schemaCache = new SchemaCache(context);
			// Replaces the lock objects created by the field initializers, so the fork and its
			// source share both locks.
			globalLock = lockObject;
			stateLock = secondaryLockObject;
		}

		/// <summary>
		/// Creates a fresh instance for another connection that has its own caches and SchemaCache
		/// but shares globalLock and stateLock with this one. Cached rows are not carried over.
		/// </summary>
		public SchemaCache2 ForkSession(ConnectionContext props, int connId)
		{
			SchemaCache2 c2 = new SchemaCache2(props, connId, globalLock, stateLock);

			return c2;
		}

		/// <summary>
		/// Converts null string to empty and everything to uppercase.
		/// </summary>
		public static string ToUpperKey(string value)
		{
			// Uses string.ToUpper with no culture argument, so the current culture decides the
			// casing, the same as in BuildKey.
			return (value != null) ? value.ToUpper() : "";
		}

		/// <summary>
		/// Joins catalog, schema and table into one upper-case key, ending each part with a NUL
		/// character. A null part becomes an empty segment, so every key has exactly three NULs.
		/// For example, ("db", null, "t") gives "DB\0\0T\0". The Find and IsCached scans rely on
		/// this layout when they cut prefixes and suffixes out of these keys.
		/// </summary>
		public static string BuildKey(string catalog, string schema, string table)
		{
			string key;
			if (catalog != null)
			{
				if (schema != null)
				{
					if (table != null)
						key = catalog + '\0' + schema + '\0' + table + '\0';
					else
						key = catalog + '\0' + schema + "\0\0";
				}
				else
				{
					if (table != null)
						key = catalog + "\0\0" + table + '\0';
					else
						key = catalog + "\0\0\0";
				}
			}
			else
			{
				if (schema != null)
				{
					if (table != null)
						key = "\0" + schema + '\0' + table + '\0';
					else
						key = "\0" + schema + "\0\0";
				}
				else
				{
					if (table != null)
						key = "\0\0" + table + '\0';
					else
						key = "\0\0\0";
				}
			}

			// Upper-casing makes lookups with different letter case hit the same entry.
			return key.ToUpper();
		}

		/// <summary>
		/// Each routine is registered by its name alone; catalog, schema and table slots are left
		/// null, and the entry is wrapped in a ConnectionSchema built with this instance's context.
		/// </summary>
		public void AddRoutines(ProviderEntry[] routines) {
			for (int i = 0; i < routines.Length; i++) {
				schemaCache.RegisterConnection(
					CacheKind.Routines,
					routines[i].GetName(),
					null,
					null,
					new ConnectionSchema(routines[i], context));
			}
		}

		public ProviderEntry[] GetRoutines() {
			// All four filters are null, so every routine held by the schema cache is returned; a
			// null result from QueryObjects is passed on as null rather than an empty array.
			RecordList2<object> objs = schemaCache.QueryObjects(
				CacheKind.Routines,
				null,
				null,
				null,
				null);
			if (objs != null) {
				ProviderEntry[] drs = new ProviderEntry[objs.Length()];
				for (int i = 0; i < drs.Length; i++) {
					drs[i] = (ProviderEntry)objs.GetAt(i);
				}

				return drs;
			}

			return null;
		}

		/// <summary>
		/// The folder's own name is given first chance as catalog key, then the catalog argument,
		/// then serverName, in the order set by ResolveCatalog.
		/// </summary>
		public void AddParameters(string catalog, FieldGroup[] folders) {
			for (int i = 0; i < folders.Length; ++i) {
				FieldGroup folder = folders[i];
				
				string k = ResolveCatalog(catalog, folder.GetName());
				string v = folder.GetAlias();
				schemaCache.RegisterConnection(
					CacheKind.Parameters,
					k,
					null,
					v,
					folder);
			}
		}

		/// <summary>
		/// Passes the catalog unchanged to QueryObjects (a null catalog is not replaced here) and
		/// casts each returned object to FieldGroup.
		/// </summary>
		public FieldGroup[] GetParameters(string catalog) {
			RecordList2<object> objs =
				schemaCache.QueryObjects(
					CacheKind.Parameters,
					catalog,
					null,
					null,
					null);
			if (objs != null) {
				FieldGroup[] items = new FieldGroup[objs.Length()];
				for (int i = 0; i < items.Length; ++i) {
					items[i] = (FieldGroup)objs.GetAt(i);
				}

				return items;
			}

			return null;
		}

		/// <summary>
		/// Each column key is registered under its own catalog and schema when present, falling
		/// back to the arguments and then to the defaults, and under its own table name.
		/// </summary>
		public void AddIndexes(string catalog, string schema, ColumnKey[] columns)
		{
			for (int i = 0; i < columns.Length; i++) {
				ColumnKey column = columns[i];
				schemaCache.RegisterConnection(
					CacheKind.Indexes,
					ResolveCatalog(catalog, column.GetCatalog()),
					ResolveSchema(schema, column.GetSchema()),
					column.GetTable(),
					column);
			}
		}

		/// <summary>
		/// When CacheEnabled is false the caller's catalog is ignored and serverName used; when
		/// AutoRefresh is false the schema becomes databaseName. Rows are then kept only when
		/// columnNames is null or StringUtil.tm accepts the row's column.
		/// </summary>
		public ColumnKey[] GetIndexes(string catalog, string schema, string table, string[] columnNames)
		{
			if (context.CacheEnabled == false) catalog = serverName;
			if (context.AutoRefresh == false) schema = databaseName;

			RecordList2<object> os = this.schemaCache.QueryObjects(CacheKind.Indexes, catalog, schema, table, columnNames);
			if (os != null)
			{
				RecordList2<ColumnKey> drList = new RecordList2<ColumnKey>(os.Length());
				for (int i = 0; i < os.Length(); ++i)
				{
					ColumnKey row = (ColumnKey)os.GetAt(i);

					if (columnNames == null || StringUtil.tm(columnNames, row.GetColumn()))
						drList.Add(row);
				}

				return drList.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Constraint rows supply their own catalog through GetKeyName, schema through GetTableName
		/// and table through GetSchemaName; these getters are used as they stand, and
		/// AddForeignKeys maps rows the same way.
		/// </summary>
		public void AddConstraints(string catalog, string schema, SchemaEntry[] columns) {
			for (int i = 0; i < columns.Length; i++) {
				SchemaEntry column = columns[i];
				schemaCache.RegisterConnection(
					CacheKind.Constraints,
					ResolveCatalog(catalog, column.GetKeyName()),
					ResolveSchema(schema, column.GetTableName()),
					column.GetSchemaName(),
					column);
			}
		}

		/// <summary>
		/// The catalog and schema are overridden by the same CacheEnabled and AutoRefresh rules as
		/// in GetIndexes before querying; every returned object is cast to SchemaEntry.
		/// </summary>
		public SchemaEntry[] GetConstraints(string catalog, string schema, string table) {
			if (context.CacheEnabled == false) catalog = serverName;
			if (context.AutoRefresh == false) schema = databaseName;
			
			RecordList2<object> os = this.schemaCache.QueryObjects(CacheKind.Constraints, catalog, schema, table, null);
			if (os != null)
			{
				SchemaEntry[] drs = new SchemaEntry[os.Length()];
				for (int i = 0; i < drs.Length; ++i)
					drs[i] = (SchemaEntry)os.GetAt(i);

				return drs;
			}

			return null;
		}

		public void AddForeignKeys(string catalog, string schema, SchemaEntry[] columns) {
			for (int i = 0; i < columns.Length; i++) {
				SchemaEntry column = columns[i];
				schemaCache.RegisterConnection(
					CacheKind.ForeignKeys,
					ResolveCatalog(catalog, column.GetKeyName()),
					ResolveSchema(schema, column.GetTableName()),
					column.GetSchemaName(),
					column);
			}
		}

		/// <summary>
		/// Same flow as GetConstraints, but reads CacheKind.ForeignKeys entries.
		/// </summary>
		public SchemaEntry[] GetForeignKeys(string catalog, string schema, string table) {
			if (context.CacheEnabled == false) catalog = serverName;
			if (context.AutoRefresh == false) schema = databaseName;
			
			RecordList2<object> os = this.schemaCache.QueryObjects(CacheKind.ForeignKeys, catalog, schema, table, null);
			if (os != null)
			{
				SchemaEntry[] drs = new SchemaEntry[os.Length()];
				for (int i = 0; i < drs.Length; ++i)
					drs[i] = (SchemaEntry)os.GetAt(i);

				return drs;
			}

			return null;
		}

		/// <summary>
		/// Missing catalog and schema take the defaults first, so the exact-key path sees all three
		/// parts whenever StringUtil.vO rejects each of them. Otherwise every column key is split
		/// on NUL and compared part by part with StringUtil.tA, a part being skipped when
		/// StringUtil.vO accepts its vM form. Matching arrays are merged into one result.
		/// </summary>
		public ConnectionSettings5[] GetColumns(string catalog, string schema, string table) {
			if (catalog == null) catalog = serverName;
			if (schema == null) schema = databaseName;

			string k = BuildKey(catalog, schema, table);
			if (StringUtil.vO(catalog) == false && StringUtil.vO(schema) == false && StringUtil.vO(table) == false)
			{
				// A miss on the exact key falls through to the columnsLoaded check below rather
				// than trying the scan.
				if (columnCache.ContainsKey(k))
				{
					ExpiringEntry lc = columnCache.j(k);
					return (ConnectionSettings5[])lc.Payload;
				}
			}
			else
			{
				string catalogKey = StringUtil.vM(catalog);
				string schemaKey = StringUtil.vM(schema);
				string tableKey = StringUtil.vM(table);
				RecordList2<ConnectionSettings5> kList = null;
				ConnectionStringEnumerator keys = columnCache.Y();
				while (keys.ie())
				{
					string key = (string)keys.ib();
					// parsed[0], [1] and [2] are the catalog, schema and table segments that
					// BuildKey wrote.
					string[] parsed = StringUtil.k(key, false, "\0", false);
					if (StringUtil.vO(catalogKey) || StringUtil.tA(parsed[0], catalogKey))
					{
						if (StringUtil.vO(schemaKey) || StringUtil.tA(parsed[1], schemaKey))
						{
							if (StringUtil.vO(tableKey) || StringUtil.tA(parsed[2], tableKey))
							{
								if (kList == null)
									kList = new RecordList2<ConnectionSettings5>();

								ConnectionSettings5[] subs = (ConnectionSettings5[])columnCache.j(key).Payload;
								foreach (ConnectionSettings5 sub in subs)
									kList.Add(sub);
							}
						}
					}
				}

				if (kList != null)
				{
					return kList.ToArray();
				}
			}

			// Null means nothing is known, while an empty array means columns were loaded and none
			// matched; callers can tell the two apart.
			if (columnsLoaded) {
				return new ConnectionSettings5[0];
			}
			
			return null;
		}

		/// <summary>
		/// Exact lookup only: no pattern scan is tried, and a miss or a null table that has no
		/// stored entry returns null. FindTriggers and FindUniqueKeys work the same way on their
		/// own maps.
		/// </summary>
		public ColumnInfo2[] FindIndexes(string catalog, string schema, string table)
		{
			if (catalog == null) catalog = serverName;
			if (schema == null) schema = databaseName;

			string k = BuildKey(catalog, schema, table);
			if (this.indexEntryCache.ContainsKey(k))
			{
				ExpiringEntry lc = this.indexEntryCache.j(k);
				return (ColumnInfo2[])lc.Payload;
			}

			return null;
		}
		
		public ColumnInfo2[] FindTriggers(string catalog, string schema, string table)
		{
			if (catalog == null) catalog = serverName;
			if (schema == null) schema = databaseName;

			string k = BuildKey(catalog, schema, table);
			if (this.triggerCache.ContainsKey(k))
			{
				ExpiringEntry lc = triggerCache.j(k);

				return (ColumnInfo2[])lc.Payload;
			}

			return null;
		}

		public ParameterDescriptor[] FindUniqueKeys(string catalog, string schema, string table)
		{
			if (catalog == null) catalog = serverName;
			if (schema == null) schema = databaseName;

			string k = BuildKey(catalog, schema, table);
			if (this.uniqueKeyCache.ContainsKey(k))
			{
				ExpiringEntry lc = uniqueKeyCache.j(k);
				return (ParameterDescriptor[])lc.Payload;
			}

			return null;
		}

		/// <summary>
		/// With a table, an exact hit is returned first. On a miss, when AddSynonyms has marked the
		/// full list as loaded (ProcedureState All), keys are scanned with StringUtil.tr against a
		/// suffix cut from a BuildKey result. Without a table, keys are scanned with StringUtil.tU
		/// against a prefix, again only under ProcedureState All. Every other path returns null.
		/// </summary>
		public ConnectionDescriptor[] FindSynonyms(string catalog, string schema, string table)
		{
			if (catalog == null) catalog = serverName;
			if (schema == null) schema = databaseName;

			if(table != null)
			{
				string cacheKey = BuildKey(catalog, schema, table);
				if (this.synonymCache.ContainsKey(cacheKey))
				{
					ExpiringEntry lc = synonymCache.j(cacheKey);
					return (ConnectionDescriptor[])lc.Payload;
				}

				if(context.ProcedureState == CacheRefreshMode.All)
				{
					//BEGIN CACHE HACKS
					string suffix = null;
					RecordList2<ConnectionDescriptor> found = null;
					if(StringUtil.vO(schema) == false)
					{
						if (StringUtil.vO(catalog))
						{
							// For schema "S" and table "T", BuildKey gives "\0S\0T\0" and dropping
							// one character leaves "S\0T\0".
							suffix = BuildKey(null, schema, table);
							suffix = suffix.Substring(1);
						}
					}
					else
					{
						// For table "T", BuildKey gives "\0\0T\0" and dropping two characters
						// leaves "T\0".
						suffix = BuildKey(null, null, table);
						suffix = suffix.Substring(2);
					}

					ConnectionStringEnumerator keys = synonymCache.Y();
					while (keys.ie())
					{
						string entryKey = (string)keys.ib();
						if (StringUtil.tr(entryKey, suffix, false))
						{
							if(found == null)
								found = new RecordList2<ConnectionDescriptor>();

							var entries = (ConnectionDescriptor[])synonymCache.j(entryKey).Payload;
							foreach(var item in entries)
								found.Add(item);
						}
					}
					// Once the scan has run, its result is final: null when no key matched, with
					// no fall-through to the end of the method.
					return found == null ? null : found.ToArray();
					//END CACHE HACKS
				}
			}
			else
			{
				RecordList2<ConnectionDescriptor> cs = null;
				if(context.ProcedureState == CacheRefreshMode.All)
				{
					string prefix;
					if (StringUtil.vO(catalog) == false)
					{
						if (StringUtil.vO(schema) == false)
						{
							// For catalog "C" and schema "S", BuildKey gives "C\0S\0\0"; cutting
							// the last character leaves "C\0S\0".
							prefix = BuildKey(catalog, schema, null);
							prefix = prefix.Substring(0, prefix.Length - 1);
						}
						else
						{
							// For catalog "C", BuildKey gives "C\0\0\0"; cutting two characters
							// leaves "C\0".
							prefix = BuildKey(catalog, null, null);
							prefix = prefix.Substring(0, prefix.Length - 2);
						}
					}
					else
					{
						prefix = BuildKey(catalog, null, null);
						prefix = prefix.Substring(0, prefix.Length - 3);
					}

					ConnectionStringEnumerator keys = this.synonymCache.Y();
					while (keys.ie())
					{
						string entryKey = (string)keys.ib();
						if(StringUtil.tU(entryKey, prefix, false))
						{
							if(cs == null)
								cs = new RecordList2<ConnectionDescriptor>();

							var entries = (ConnectionDescriptor[])this.synonymCache.j(entryKey).Payload;
							foreach(var item in entries)
								cs.Add(item);
						}
					}
				}

				return cs == null ? null : cs.ToArray();
			}
			return null;

		}

		/// <summary>
		/// Works like FindSynonyms, but picks tablePrivilegeCache guarded by ColumnState for
		/// TablePrivileges, and columnPrivilegeCache guarded by IndexState for ColumnPrivileges.
		/// Any other kind returns null.
		/// </summary>
		public ColumnDescriptor3[] FindPrivileges(string catalog, string schema, string table, CacheKind kind)
		{
			if (catalog == null) catalog = serverName;
			if (schema == null) schema = databaseName;

			if(table != null)
			{
				string cacheKey = BuildKey(catalog, schema, table);
				if(kind == CacheKind.TablePrivileges)
				{
					if (this.tablePrivilegeCache.ContainsKey(cacheKey))
					{
						ExpiringEntry lc = this.tablePrivilegeCache.j(cacheKey);
						return (ColumnDescriptor3[])lc.Payload;
					}

					// ColumnState is set to All by AddPrivileges after a full load with
					// privilegeType 1, which is what lets this scan stand in for a missing exact
					// entry.
					if(context.ColumnState == CacheRefreshMode.All)
					{
						//BEGIN CACHE HACKS
						string suffix = null;
						RecordList2<ColumnDescriptor3> listOfObjects = null;
						if(StringUtil.vO(schema) == false)
						{
							if (StringUtil.vO(catalog))
							{
								suffix = BuildKey(null, schema, table);
								suffix = suffix.Substring(1);
							}
						}
						else
						{
							suffix = BuildKey(null, null, table);
							suffix = suffix.Substring(2);
						}

						ConnectionStringEnumerator keys = this.tablePrivilegeCache.Y();
						while (keys.ie())
						{
							string entryKey = (string)keys.ib();
							if (StringUtil.tr(entryKey, suffix, false))
							{
								if(listOfObjects == null)
									listOfObjects = new RecordList2<ColumnDescriptor3>();

								var entries = (ColumnDescriptor3[])this.tablePrivilegeCache.j(entryKey).Payload;
								foreach(var item in entries)
									listOfObjects.Add(item);
							}
						}
						return listOfObjects == null ? null : listOfObjects.ToArray();
						//END CACHE HACKS
					}
				}
				else
				{
					if (kind == CacheKind.ColumnPrivileges)
					{
						if (this.columnPrivilegeCache.ContainsKey(cacheKey))
						{
							ExpiringEntry lc = this.columnPrivilegeCache.j(cacheKey);
							return (ColumnDescriptor3[])lc.Payload;
						}

						// IndexState reaches All through AddPrivileges with privilegeType 2 after
						// a full load.
						if (context.IndexState == CacheRefreshMode.All)
						{
							//BEGIN CACHE HACKS
							string suffix = null;
							RecordList2<ColumnDescriptor3> listOfObjects = null;
							if (StringUtil.vO(schema) == false)
							{
								if (StringUtil.vO(catalog))
								{
									suffix = BuildKey(null, schema, table);
									suffix = suffix.Substring(1);
								}
							}
							else
							{
								suffix = BuildKey(null, null, table);
								suffix = suffix.Substring(2);
							}

							ConnectionStringEnumerator keys = this.columnPrivilegeCache.Y();
							while (keys.ie())
							{
								string entryKey = (string)keys.ib();
								if (StringUtil.tr(entryKey, suffix, false))
								{
									if (listOfObjects == null)
										listOfObjects = new RecordList2<ColumnDescriptor3>();

									var entries = (ColumnDescriptor3[])this.columnPrivilegeCache.j(entryKey).Payload;
									foreach (var item in entries)
										listOfObjects.Add(item);
								}
							}
							return listOfObjects == null ? null : listOfObjects.ToArray();
							//END CACHE HACKS
						}
					}
				}
			}
			else
			{
				RecordList2<ColumnDescriptor3> cs = null;
				string prefix;

				// The prefix keeps only the parts given: catalog and schema, catalog alone, or
				// what remains of a key with every part cut away; it is then matched with
				// StringUtil.tU.
				if (StringUtil.vO(catalog) == false)
				{
					if (StringUtil.vO(schema) == false)
					{
						prefix = BuildKey(catalog, schema, null);
						prefix = prefix.Substring(0, prefix.Length - 1);
					}
					else
					{
						prefix = BuildKey(catalog, null, null);
						prefix = prefix.Substring(0, prefix.Length - 2);
					}
				}
				else
				{
					prefix = BuildKey(catalog, null, null);
					prefix = prefix.Substring(0, prefix.Length - 3);
				}

				// Each privilege kind scans only when its own state is All; with a null table and
				// no such state, the method ends with null.
				if(kind == CacheKind.TablePrivileges && context.ColumnState == CacheRefreshMode.All)
				{
					ConnectionStringEnumerator keys = this.tablePrivilegeCache.Y();
					while (keys.ie())
					{
						string entryKey = (string)keys.ib();
						if (StringUtil.tU(entryKey, prefix, false))
						{
							if (cs == null)
								cs = new RecordList2<ColumnDescriptor3>();
							
							var entries = (ColumnDescriptor3[])this.tablePrivilegeCache.j(entryKey).Payload;
							foreach (var item in entries)
								cs.Add(item);
						}
					}
					return cs == null ? null : cs.ToArray();
				}

				if (kind == CacheKind.ColumnPrivileges && context.IndexState == CacheRefreshMode.All)
				{
					ConnectionStringEnumerator keys = this.columnPrivilegeCache.Y();
					while (keys.ie())
					{
						string entryKey = (string)keys.ib();
						if (StringUtil.tU(entryKey, prefix, false))
						{
							if (cs == null)
								cs = new RecordList2<ColumnDescriptor3>();

							var entries = (ColumnDescriptor3[])this.columnPrivilegeCache.j(entryKey).Payload;
							foreach (var item in entries)
								cs.Add(item);
						}
					}
					return cs == null ? null : cs.ToArray();
				}
			}
			return null;
		}

		/// <summary>
		/// An empty or null key list is still stored, as an empty array, so a later FindUniqueKeys
		/// returns an empty array rather than null. Otherwise the whole list is stored under one
		/// key whose catalog and schema come from the first key's GetAlias and GetDescription.
		/// </summary>
		public void AddUniqueKeys(string catalog, string schema, string table, ParameterDescriptor[] keys)
		{
			if ((keys == null) || (keys.Length == 0)) {
				string cacheKey = BuildKey(ResolveCatalog(catalog, null), ResolveSchema(schema, null), table);
				StoreUniqueKeys(cacheKey, new ParameterDescriptor[0]);
			} else {
				string cacheKey = BuildKey(ResolveCatalog(catalog, keys[0].GetAlias()), ResolveSchema(schema, keys[0].GetDescription()), table);
				StoreUniqueKeys(cacheKey, keys);
			}
		}

		/// <summary>
		/// Three cases. Empty input stores an empty array under the resolved key. A broad request
		/// (no table, or a catalog or schema left open under CacheEnabled or AutoRefresh) splits
		/// items by each one's own catalog, schema and table. A narrow request stores all items
		/// under one key built from the first item.
		/// </summary>
		public void AddSynonyms(string catalog, string schema, string table, ConnectionDescriptor[] cs) {
			if ((cs == null) || (cs.Length == 0)) {
				string cacheKey = BuildKey(ResolveCatalog(catalog, null), ResolveSchema(schema, null), table);
				StoreSynonyms(cacheKey, new ConnectionDescriptor[0]);
			} else if (table == null || (context.CacheEnabled && catalog == null) || (context.AutoRefresh && schema == null)) {
				// Items are grouped by their full key, so each stored entry holds the synonyms of
				// a single table, which is what the exact lookups in FindSynonyms expect.
				ConnectionProperties<string, RecordList2<ConnectionDescriptor>> byColl =
					new ConnectionProperties<string, RecordList2<ConnectionDescriptor>>();
				for (int i = 0; i < cs.Length; i++) {
					ConnectionDescriptor item = cs[i];

					string itemCatalog = ResolveCatalog(catalog, item.GetTitle());
					string itemSchema = ResolveSchema(schema, item.GetDescription());
					string itemTable = item.GetHint();
					string key = BuildKey(itemCatalog, itemSchema, itemTable);
					RecordList2<ConnectionDescriptor> list;
					if (byColl.ContainsKey(key)) {
						list = byColl.j(key);
					} else {
						list = new RecordList2<ConnectionDescriptor>();
						byColl.I(key, list);
					}

					list.Add(item);
				}

				ConnectionStringEnumerator e = byColl.Y();
				while (e.ie()) {
					string cacheKey = (string)e.ib();
					RecordList2<ConnectionDescriptor> sl = byColl.j(cacheKey);

					StoreSynonyms(cacheKey, sl.ToArray());
				}
				// Marks synonyms as fully loaded only when no table was given and the catalog and
				// schema were not restricting; FindSynonyms then answers misses by scanning
				// instead of returning null.
				if (table == null && (!context.CacheEnabled || catalog == null) && (!context.AutoRefresh || schema == null))
					context.ProcedureState = CacheRefreshMode.All;
			}
			else
			{
				string cacheKey = BuildKey(ResolveCatalog(catalog, cs[0].GetTitle()), ResolveSchema(schema, cs[0].GetDescription()), table);
				StoreSynonyms(cacheKey, cs);
			}
		}

		/// <summary>
		/// Same three-way split as AddSynonyms. privilegeType 1 reads catalog, schema and table
		/// through GetDefaultValue, GetComment and GetFormat, and stores into tablePrivilegeCache.
		/// Any other type reads GetTableName for both catalog and schema and GetSchemaName for the
		/// table; StorePrivileges keeps the data only for type 2.
		/// </summary>
		public void AddPrivileges(string catalog, string schema, string table, int privilegeType, ColumnDescriptor3[] cs)
		{
			if ((cs == null) || (cs.Length == 0))
			{
				string cacheKey = BuildKey(ResolveCatalog(catalog, null), ResolveSchema(schema, null), table);
				this.StorePrivileges(cacheKey, privilegeType, new ColumnDescriptor3[0]);
			}
			else if (table == null || (context.CacheEnabled && catalog == null) || (context.AutoRefresh && schema == null))
			{
				ConnectionProperties<string, RecordList2<ColumnDescriptor3>> byColl = new ConnectionProperties<string, RecordList2<ColumnDescriptor3>>();
				for (int i = 0; i < cs.Length; i++) {
					ColumnDescriptor3 item = cs[i];

					string itemCatalog = ResolveCatalog(catalog, (privilegeType == 1 ? item.GetDefaultValue() : item.GetTableName()));
					string itemSchema  = ResolveSchema(schema, (privilegeType == 1 ? item.GetComment() : item.GetTableName()));
					string itemTable   = (privilegeType == 1 ? item.GetFormat() : item.GetSchemaName());
					string key  = BuildKey(itemCatalog, itemSchema, itemTable);
					RecordList2<ColumnDescriptor3> List;
					if (byColl.ContainsKey(key))
						List = byColl.j(key);
					else
					{
						List = new RecordList2<ColumnDescriptor3>();
						byColl.I(key, List);
					}

					List.Add(item);
				}

				ConnectionStringEnumerator e = byColl.Y();
				while (e.ie()) {
					string cacheKey = (string)e.ib();
					RecordList2<ColumnDescriptor3> sl = byColl.j(cacheKey);
					this.StorePrivileges(cacheKey, privilegeType, sl.ToArray());
				}
				// A full load sets ColumnState for type 1 or IndexState for type 2, the flags
				// FindPrivileges checks before scanning; other types change no state.
				if (table == null && (!context.CacheEnabled || catalog == null) && (!context.AutoRefresh || schema == null))
				{
					if(privilegeType == 1)
						context.ColumnState = CacheRefreshMode.All;

					else if(privilegeType == 2)
						context.IndexState = CacheRefreshMode.All;
				}
			}
			else
			{
				string cacheKey = BuildKey(ResolveCatalog(catalog, privilegeType == 1 ? cs[0].GetDefaultValue() : cs[0].GetTableName()), ResolveSchema(schema, privilegeType == 1 ? cs[0].GetComment() : cs[0].GetTableName()), table);
				this.StorePrivileges(cacheKey, privilegeType, cs);
			}
		}

		/// <summary>
		/// Same three-way split as AddSynonyms. Items give their catalog through GetHost, their
		/// schema through GetDatabase and their table through GetUsername. An empty input stores an
		/// empty array and leaves columnsLoaded untouched.
		/// </summary>
		public void AddColumns(string catalog, string schema, string table, ConnectionSettings5[] columns) {
			if ((columns == null) || (columns.Length == 0)) {
				string cacheKey = BuildKey(ResolveCatalog(catalog, null), ResolveSchema(schema, null), table);
				this.StoreColumns(cacheKey, new ConnectionSettings5[0]);
			} else {
				if (table == null || (context.CacheEnabled && catalog == null) || (context.AutoRefresh && schema == null)) {
					ConnectionProperties<string, RecordList2<ConnectionSettings5>> byColl =
						new ConnectionProperties<string, RecordList2<ConnectionSettings5>>();
					for (int i = 0; i < columns.Length; i++) {
						ConnectionSettings5 item = columns[i];

						string itemCatalog = ResolveCatalog(catalog, item.GetHost());
						string itemSchema = ResolveSchema(schema, item.GetDatabase());
						string itemTable = item.GetUsername();
						string key = BuildKey(itemCatalog, itemSchema, itemTable);
						RecordList2<ConnectionSettings5> list;
						if (byColl.ContainsKey(key)) {
							list = byColl.j(key);
						} else {
							list = new RecordList2<ConnectionSettings5>();
							byColl.I(key, list);
						}

						list.Add(item);
					}

					ConnectionStringEnumerator e = byColl.Y();
					while (e.ie()) {
						string cacheKey = (string)e.ib();
						RecordList2<ConnectionSettings5> ds = byColl.j(cacheKey);

						this.StoreColumns(cacheKey, ds.ToArray());
					}
				} else {
					string cacheKey = BuildKey(ResolveCatalog(catalog, columns[0].GetHost()), ResolveSchema(schema, columns[0].GetDatabase()), table);
					this.StoreColumns(cacheKey, columns);
				}

				// Only a non-empty add can set columnsLoaded, and only when StringUtil.tJ finds
				// "Columns" in the restriction names at an index of 0 or above.
				if ( StringUtil.tJ(context.RestrictionNames, "Columns") > -1 )
					this.columnsLoaded = true;
			}
		}

		/// <summary>
		/// Index and trigger entries are always stored under one key: the resolved catalog and
		/// schema come from the first entry's GetTableName and GetSchemaName, and the table is the
		/// table argument. An empty input stores an empty array.
		/// </summary>
		public void AddIndexEntries(string catalog, string schema, string table, ColumnInfo2[] entries)
		{
			if ((entries == null) || (entries.Length == 0))
			{
				string cacheKey = BuildKey(ResolveCatalog(catalog, null), ResolveSchema(schema, null), table);
				this.StoreIndexEntries(cacheKey, new ColumnInfo2[0]);
			}
			else
			{
				string cacheKey = BuildKey(ResolveCatalog(catalog, entries[0].GetTableName()), ResolveSchema(schema, entries[0].GetSchemaName()), table);
				this.StoreIndexEntries(cacheKey, entries);
			}
		}

		public void AddTriggerEntries(string catalog, string schema, string table, ColumnInfo2[] entries)
		{
			if ((entries == null) || (entries.Length == 0))
			{
				string cacheKey = BuildKey(ResolveCatalog(catalog, null), ResolveSchema(schema, null), table);
				this.StoreTriggerEntries(cacheKey, new ColumnInfo2[0]);
			}
			else
			{
				string cacheKey = BuildKey(ResolveCatalog(catalog, entries[0].GetTableName()), ResolveSchema(schema, entries[0].GetSchemaName()), table);
				this.StoreTriggerEntries(cacheKey, entries);
			}
		}

		/// <summary>
		/// Sends a refresh mode to the setter for one kind that lives in the shared schema cache;
		/// kinds outside these five are ignored. The names array is used only for Indexes.
		/// </summary>
		public void SetStateForKind(CacheKind kind, string catalog, string schema, string[] names, CacheRefreshMode mode)
		{
			
			if (kind == CacheKind.Routines)
			{
				this.SetRoutineState(mode);
			}
			else
			{
				switch (kind)
				{
					case CacheKind.Parameters:
						this.SetParameterState(catalog, mode);
						break;
					case CacheKind.Indexes:
						this.SetItemRequest(catalog, schema, names, mode);
						break;
					case CacheKind.Constraints:
						SetConstraintState(catalog, schema, mode);
						break;
					case CacheKind.ForeignKeys:
						SetForeignKeyState(catalog, schema, mode);
						break;
				}
			}
		}

		// Tests to see if a particular table is cached.
		public bool IsCached(CacheKind kind, string catalog, string schema, string table)
		{
			// For these six kinds the answer comes from the shared schema cache's IsStale for this
			// connection, whatever names are passed.
			if (kind == CacheKind.Routines || kind == CacheKind.Parameters || kind == CacheKind.Indexes || kind == CacheKind.Tables || kind == CacheKind.Constraints || kind == CacheKind.ForeignKeys)
				return this.schemaCache.IsStale(connectionId);  // test to see if the global cache has expired

			// With both a table and a catalog, the exact key is checked and the entry's IsExpired
			// result returned. A missing entry, or a kind with no case, ends with false.
			if (table != null && catalog != null)
			{
				if (schema == null)
					schema = databaseName;
				string cacheKey = BuildKey(catalog, schema, table);

				switch (kind)
				{
					case CacheKind.Columns:
						if (this.columnCache.ContainsKey(cacheKey))
							return columnCache.j(cacheKey).IsExpired(connectionId);
						break;
					case CacheKind.UniqueKeys:
						if (this.uniqueKeyCache.ContainsKey(cacheKey))
							return uniqueKeyCache.j(cacheKey).IsExpired(connectionId);
						break;
					case CacheKind.IndexEntries:
						if (indexEntryCache.ContainsKey(cacheKey))
							return indexEntryCache.j(cacheKey).IsExpired(connectionId);
						break;
					case CacheKind.Triggers:
						if (triggerCache.ContainsKey(cacheKey))
							return triggerCache.j(cacheKey).IsExpired(connectionId);
						break;
					case CacheKind.Synonyms:
						if (this.synonymCache.ContainsKey(cacheKey))
							return this.synonymCache.j(cacheKey).IsExpired(connectionId);
						break;
					case CacheKind.TablePrivileges:
						if (this.tablePrivilegeCache.ContainsKey(cacheKey))
							return tablePrivilegeCache.j(cacheKey).IsExpired(connectionId);
						break;
					case CacheKind.ColumnPrivileges:
						if (this.columnPrivilegeCache.ContainsKey(cacheKey))
							return columnPrivilegeCache.j(cacheKey).IsExpired(connectionId);
						break;
				}
			}
			else
			{
				// Without a full key, a pattern is built as in the Find methods: a suffix, tested
				// with StringUtil.tr, when only the table is known, and a prefix, tested with
				// StringUtil.tU, when no table is given. The first matching entry whose IsExpired
				// is true makes the method return true.
				string pattern;
				bool fromStart;

				if (table != null)
				{
					fromStart = false;
					if (schema == null)
					{
						pattern = BuildKey(null, null, table);
						pattern = pattern.Substring(2);
					}
					else
					{
						pattern = BuildKey(null, schema, table);
						pattern = pattern.Substring(1);
					}
				}
				else
				{
					fromStart = true;
					if (catalog != null)
					{
						if (schema != null)
						{
							pattern = BuildKey(catalog, schema, null);
							pattern = pattern.Substring(0, pattern.Length - 1);
						}
						else
						{
							pattern = BuildKey(catalog, null, null);
							pattern = pattern.Substring(0, pattern.Length - 2);
						}
					}
					else
					{
						pattern = BuildKey(catalog, null, null);
						pattern = pattern.Substring(0, pattern.Length - 3);
					}
				}

				switch (kind)
				{
					case CacheKind.Columns:
						{
							ConnectionStringEnumerator e = columnCache.Y();
							while (e.ie())
							{
								string k = (string)e.ib();
								if (fromStart ? StringUtil.tU(k, pattern, false) : StringUtil.tr(k, pattern, false))
								{
									if (columnCache.j(k).IsExpired(connectionId))
										return true;
								}
							}
						}
						break;
					case CacheKind.UniqueKeys:
						{
							ConnectionStringEnumerator e = this.uniqueKeyCache.Y();
							while (e.ie())
							{
								string k = (string)e.ib();
								if (fromStart ? StringUtil.tU(k, pattern, false) : StringUtil.tr(k, pattern, false))
								{
									if (uniqueKeyCache.j(k).IsExpired(connectionId))
										return true;
								}
							}
						}
						break;
					case CacheKind.IndexEntries:
						{
							ConnectionStringEnumerator e = this.indexEntryCache.Y();
							while (e.ie())
							{
								string k = (string)e.ib();
								if (fromStart ? StringUtil.tU(k, pattern, false) : StringUtil.tr(k, pattern, false))
								{
									if (indexEntryCache.j(k).IsExpired(connectionId))
										return true;
								}
							}
						}
						break;
					case CacheKind.Triggers:
						{
							ConnectionStringEnumerator e = this.triggerCache.Y();
							while (e.ie())
							{
								string k = (string)e.ib();
								if (fromStart ? StringUtil.tU(k, pattern, false) : StringUtil.tr(k, pattern, false))
								{
									if (triggerCache.j(k).IsExpired(connectionId))
										return true;
								}
							}
						}
						break;
					case CacheKind.Synonyms:
						{
							ConnectionStringEnumerator e = this.synonymCache.Y();
							while (e.ie())
							{
								string k = (string)e.ib();
								if (fromStart ? StringUtil.tU(k, pattern, false) : StringUtil.tr(k, pattern, false))
								{
									if (synonymCache.j(k).IsExpired(connectionId))
										return true;
								}
							}
						}
						break;
					case CacheKind.TablePrivileges:
						{
							ConnectionStringEnumerator e = this.tablePrivilegeCache.Y();
							while (e.ie())
							{
								string k = (string)e.ib();
								if (fromStart ? StringUtil.tU(k, pattern, false) : StringUtil.tr(k, pattern, false))
								{
									if (tablePrivilegeCache.j(k).IsExpired(connectionId))
										return true;
								}
							}
						}
						break;
					case CacheKind.ColumnPrivileges:
						{
							ConnectionStringEnumerator e = this.columnPrivilegeCache.Y();
							while (e.ie())
							{
								string k = (string)e.ib();
								if (fromStart ? StringUtil.tU(k, pattern, false) : StringUtil.tr(k, pattern, false))
								{
									if (columnPrivilegeCache.j(k).IsExpired(connectionId))
										return true;
								}
							}
						}
						break;
				}
			}

			return false;
		}

		// Clears one of the caches.
		public void EnsureCacheEntry(CacheKind kind, string catalog, string schema, string table)
		{
			// Kinds held in local maps keep all three parts for the key; the five schema-cache
			// kinds are normalized to the parts they use.
			string[] vals = NormalizeKeyParts(kind, catalog, schema, table);
			object lockObject = this.GetStateLock(kind, catalog, schema, table);

			switch(kind)
			{
				case CacheKind.Routines:
				case CacheKind.Parameters:
				case CacheKind.Indexes:
				case CacheKind.Constraints:
				case CacheKind.ForeignKeys:
					// For the schema-cache kinds, ApplyRequest and ResetStates run together under
					// the state lock, so the context's refresh states are reset in the same step.
					lock(lockObject)
					{
						schemaCache.ApplyRequest(kind, vals[0], vals[1], vals[2]);
						context.ResetStates();
					}
					break;
				case CacheKind.Columns:
					{
						string cacheKey = BuildKey(vals[0], vals[1], vals[2]);
						// The key is checked once without the lock and again inside it, because
						// another thread may have removed it in between. The change is made on the
						// object returned by Clone, and that object is then assigned to the field,
						// so the field is only ever replaced as a whole. Every case below follows
						// this pattern for its own map.
						if (columnCache.ContainsKey(cacheKey))
						{
							lock(lockObject)
							{
								if (columnCache.ContainsKey(cacheKey))
								{
									ConnectionProperties<string, ExpiringEntry> copy = (ConnectionProperties<string, ExpiringEntry>)this.columnCache.Clone();
									copy.F(cacheKey);
									this.columnCache = copy;
								}
							}
						}
						break;
					}
				case CacheKind.UniqueKeys:
					{
						string cacheKey = BuildKey(vals[0], vals[1], vals[2]);
						if (this.uniqueKeyCache.ContainsKey(cacheKey))
						{
							lock(lockObject)
							{
								if (this.uniqueKeyCache.ContainsKey(cacheKey))
								{
									ConnectionProperties<string, ExpiringEntry> copy = (ConnectionProperties<string, ExpiringEntry>)this.uniqueKeyCache.Clone();
									copy.F(cacheKey);
									this.uniqueKeyCache = copy;
								}
							}
						}
						break;
					}
				case CacheKind.IndexEntries:
					{
						string cacheKey = BuildKey(vals[0], vals[1], vals[2]);
						if (this.indexEntryCache.ContainsKey(cacheKey))
						{
							lock(lockObject)
							{
								if (this.indexEntryCache.ContainsKey(cacheKey))
								{
									ConnectionProperties<string, ExpiringEntry> copy = (ConnectionProperties<string, ExpiringEntry>)this.indexEntryCache.Clone();
									copy.F(cacheKey);
									this.indexEntryCache = copy;
								}
							}
						}
						break;
					}
				case CacheKind.Triggers:
					{
						string cacheKey = BuildKey(vals[0], vals[1], vals[2]);
						if (this.triggerCache.ContainsKey(cacheKey))
						{
							lock(lockObject)
							{
								if (this.triggerCache.ContainsKey(cacheKey))
								{
									ConnectionProperties<string, ExpiringEntry> copy = (ConnectionProperties<string, ExpiringEntry>)this.triggerCache.Clone();
									copy.F(cacheKey);
									this.triggerCache = copy;
								}
							}
						}
						break;
					}
				case CacheKind.Synonyms:
					{
						string cacheKey = BuildKey(vals[0], vals[1], vals[2]);
						if (this.synonymCache.ContainsKey(cacheKey))
						{
							lock(lockObject)
							{
								if (this.synonymCache.ContainsKey(cacheKey))
								{
									ConnectionProperties<string, ExpiringEntry> copy = (ConnectionProperties<string, ExpiringEntry>)this.synonymCache.Clone();
									copy.F(cacheKey);
									this.synonymCache = copy;
								}
							}
						}
						break;
					}
				case CacheKind.TablePrivileges:
					{
						string cacheKey = BuildKey(vals[0], vals[1], vals[2]);
						if (this.tablePrivilegeCache.ContainsKey(cacheKey))
						{
							lock(lockObject)
							{
								if (this.tablePrivilegeCache.ContainsKey(cacheKey))
								{
									ConnectionProperties<string, ExpiringEntry> copy = (ConnectionProperties<string, ExpiringEntry>)this.tablePrivilegeCache.Clone();
									copy.F(cacheKey);
									this.tablePrivilegeCache = copy;
								}
							}
						}
						break;
					}
				case CacheKind.ColumnPrivileges:
				{
					string cacheKey = BuildKey(vals[0], vals[1], vals[2]);
					if (this.columnPrivilegeCache.ContainsKey(cacheKey))
					{
						lock(lockObject)
						{
							if (this.columnPrivilegeCache.ContainsKey(cacheKey))
							{
								ConnectionProperties<string, ExpiringEntry> copy = (ConnectionProperties<string, ExpiringEntry>)this.columnPrivilegeCache.Clone();
								copy.F(cacheKey);
								this.columnPrivilegeCache = copy;
							}
						}
					}
					break;
				}
			}
		}

		public void ResetStore()
		{
			// Calls MarkStale on the shared schema cache; the local maps are not touched here.
			this.schemaCache.MarkStale();
		}

		/// <summary>
		/// Global returns the shared globalLock. Other kinds return one lock object per normalized
		/// key, created on first use. Creation is checked again under a lock on keyLocks, so two
		/// threads asking at the same time for the same key get the same object.
		/// </summary>
		public object GetKeyedLock(CacheKind kind, string catalog, string schema, string table)
		{
			object vo;
			
			if (kind == CacheKind.Global)
			{
				vo = globalLock;
			}
			else
			{
				string[] vals = NormalizeKeyParts(kind, catalog, schema, table);
				string key = BuildKey(vals[0], vals[1], vals[2]);
				if (keyLocks.ContainsKey(key) == false)
				{
					lock(keyLocks)
					{
						if (keyLocks.ContainsKey(key) == false)
							keyLocks.I(key, new object());
					}
				}

				vo = keyLocks.j(key);
			}
			
			return vo;
		}

		/// <summary>
		/// All arguments are ignored: every kind and every name maps to the single stateLock.
		/// </summary>
		public object GetStateLock(CacheKind kind, string catalog, string schema, string table)
		{
			object vo = stateLock;
			
			return vo;
		}

		/// <summary>
		/// Only the Indexes kind has an effect here, where it writes context.ConnectionState; every
		/// other kind is ignored.
		/// </summary>
		public void SetSettingState(CacheKind kind, CacheRefreshMode mode)
		{
			if (kind == CacheKind.Indexes)
			{
				context.ConnectionState = mode;
			}
		}

		/// <summary>
		/// Acquire and Release only move the open-connection count, which starts at 1 in both
		/// constructors; no bounds are checked here.
		/// </summary>
		public void Acquire()
		{
			openConnections++;
		}

		public void Release()
		{
			openConnections--;
		}

		private void StoreColumns(string cacheKey, ConnectionSettings5[] ds)
		{
			ExpiringEntry Lc = new ExpiringEntry();

			Lc.Payload = ds;
			Lc.StartTicks = Clock.r();

			columnCache.I(cacheKey, Lc);
		}

		private void StoreUniqueKeys(string cacheKey, ParameterDescriptor[] keys)
		{
			ExpiringEntry Lc = new ExpiringEntry();

			Lc.Payload = keys;
			Lc.StartTicks = Clock.r();

			uniqueKeyCache.I(cacheKey, Lc);
		}

		private void StoreIndexEntries(string cacheKey, ColumnInfo2[] entries)
		{
			ExpiringEntry Lc = new ExpiringEntry();

			Lc.Payload = entries;
			Lc.StartTicks = Clock.r();

			indexEntryCache.I(cacheKey, Lc);
		}

		private void StoreTriggerEntries(string cacheKey, ColumnInfo2[] entries)
		{
			ExpiringEntry Lc = new ExpiringEntry();

			Lc.Payload = entries;
			Lc.StartTicks = Clock.r();

			triggerCache.I(cacheKey, Lc);
		}

		private void StoreSynonyms(string cacheKey, ConnectionDescriptor[] cs)
		{
			ExpiringEntry Lc = new ExpiringEntry();

			Lc.Payload = cs;
			Lc.StartTicks = Clock.r();

			this.synonymCache.I(cacheKey, Lc);
		}

		/// <summary>
		/// Type 1 goes to tablePrivilegeCache and type 2 to columnPrivilegeCache; any other value
		/// builds the entry and stores nothing.
		/// </summary>
		private void StorePrivileges(string cacheKey, int privilegeType, ColumnDescriptor3[] cs)
		{
			ExpiringEntry Lc = new ExpiringEntry();

			Lc.Payload = cs;
			Lc.StartTicks = Clock.r();

			if (privilegeType == 1)
			{
				this.tablePrivilegeCache.I(cacheKey, Lc);
			}
			else if (privilegeType == 2)
			{
				this.columnPrivilegeCache.I(cacheKey, Lc);
			}
		}

		/// <summary>
		/// Once LoadState is All it is kept; any other state takes the new mode. The parameter
		/// setter follows the same rule for each ConnectionSchema.
		/// </summary>
		private void SetRoutineState(CacheRefreshMode mode)
		{
			if(schemaCache.LoadState != CacheRefreshMode.All)
				schemaCache.LoadState = mode;
		}
		// sets the database cache to a particular cache option
		private void SetParameterState(string catalog, CacheRefreshMode mode)
		{
			// A null catalog applies the mode to every connection schema returned by
			// GetAllConnections; otherwise only the one found by GetConnection, and a catalog with
			// no entry is ignored.
			if (catalog == null)
			{
				RecordList2<ConnectionSchema> tc = schemaCache.GetAllConnections();
				for (int i = 0; i < tc.Length(); i++)
				{
					ConnectionSchema ib = tc.GetAt(i);
					if (ib.LoadState != CacheRefreshMode.All)
						ib.LoadState = mode;
				}
			}
			else
			{
				ConnectionSchema ib2 = schemaCache.GetConnection(catalog);
				if (ib2 != null)
				{
					if (ib2.LoadState != CacheRefreshMode.All)
						ib2.LoadState = mode;
				}
			}
		}

		/// <summary>
		/// Passes schema, names and mode to LoadObjects on every connection schema, or only on the
		/// one matching the catalog, with the same null-catalog rule as the other setters.
		/// </summary>
		public void SetItemRequest(string catalog, string schema, string[] names, CacheRefreshMode mode)
		{
			if (catalog == null)
			{
				RecordList2<ConnectionSchema> tc = schemaCache.GetAllConnections();
				for (int i = 0; i < tc.Length(); i++)
				{
					ConnectionSchema ib = tc.GetAt(i);
					ib.LoadObjects(schema, names, mode);
				}
			}
			else
			{
				ConnectionSchema ib2 = schemaCache.GetConnection(catalog);
				if (ib2 != null)
				{
					ib2.LoadObjects(schema, names, mode);
				}
			}
		}

		/// <summary>
		/// Constraint requests go to RequestTables and foreign-key requests, below, to
		/// RequestViews, following the same catalog selection as SetItemRequest.
		/// </summary>
		private void SetConstraintState(string catalog, string schema, CacheRefreshMode mode)
		{
			if (catalog == null)
			{
				RecordList2<ConnectionSchema> tc = schemaCache.GetAllConnections();
				for (int i = 0; i < tc.Length(); i++)
				{
					ConnectionSchema ib = tc.GetAt(i);
					ib.RequestTables(schema, mode);
				}
			}
			else
			{
				ConnectionSchema ib2 = schemaCache.GetConnection(catalog);
				if (ib2 != null)
				{
					ib2.RequestTables(schema, mode);
				}
			}
		}

		private void SetForeignKeyState(string catalog, string schema, CacheRefreshMode mode)
		{
			if (catalog == null)
			{
				RecordList2<ConnectionSchema> tc = schemaCache.GetAllConnections();
				for (int i = 0; i < tc.Length(); i++)
				{
					ConnectionSchema ib = tc.GetAt(i);
					ib.RequestViews(schema, mode);
				}
			}
			else
			{
				ConnectionSchema ib2 = schemaCache.GetConnection(catalog);
				if (ib2 != null)
				{
					ib2.RequestViews(schema, mode);
				}
			}
		}

		// Abbreviates some common cascading code.
		private string ResolveCatalog(string fallback, string value)
		{
			// Order of preference is the row's own value, then the caller's fallback, then
			// serverName, each rejected when StringUtil.vO returns true for it. ResolveSchema
			// follows the same order, ending at databaseName.
			string val = value;
			if (StringUtil.vO(value))
				val = fallback;
			if (StringUtil.vO(val))
				val = serverName;

			return val;
		}

		private string ResolveSchema(string fallback, string value)
		{
			string val = value;
			if (StringUtil.vO(value))
				val = fallback;
			if (StringUtil.vO(val))
				val = databaseName;

			return val;
		}

		/// <summary>
		/// Nulls out the parts a kind does not use and fills defaults for the rest. For example,
		/// Parameters with catalog null, schema "s" and table "t" gives {serverName, null, null};
		/// Columns with the same input gives {serverName, "s", "t"}. Both GetKeyedLock and
		/// EnsureCacheEntry build their keys from this result.
		/// </summary>
		private string[] NormalizeKeyParts(CacheKind kind, string catalog, string schema, string table)
		{
			switch (kind)
			{
				case CacheKind.Routines:
					catalog = null;
					schema = null;
					table = null;
					break;
				case CacheKind.Parameters:
					catalog = (catalog != null) ? catalog : serverName;
					schema = null;
					table = null;
					break;
				case CacheKind.Indexes:
				case CacheKind.Constraints:
				case CacheKind.ForeignKeys:
					catalog = (catalog != null) ? catalog : serverName;
					schema = (schema != null) ? schema : databaseName;
					table = null;
					break;
				default:
					catalog = (catalog != null) ? catalog : serverName;
					schema = (schema != null) ? schema : databaseName;
					break;
			}

			string[] vals = { catalog, schema, table };
			return vals;
		}
	}
}
