/*
 * Manages the caches behind one connection: a per-instance in-memory ContentCache, shared
 * ContentCache stores for schema metadata keyed by csxString, and CacheSession databases that
 * query results are copied into. Each metadata Save* call writes to the shared store, and also to
 * memoryCache when defaultCacheFreshnessRange is zero. Each Get* call reads from the shared store
 * when that range is nonzero, and from memoryCache with a fixed age of 7200 when it is zero.
 * ExecuteCached dispatches cache requests: named transactions kept in a static table, table
 * renames, and row caching through GetCachedResultSet. The static tables are guarded by
 * MongoConnection.SharedLock, so they are shared by every instance in the process.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Threading;

using DataProvider;

namespace DataProvider
{
	internal class DatabaseCache
	{
		// An object representing the parameterization of the Connection.
		private MongoConnection m_connectionProperties;

		/// <summary>
		/// Replaced with a new list at the start of each GetCachedResultSet call, then filled with
		/// the string form of the chosen key column for every row when ShouldReplicateRecords
		/// matches the table.
		/// </summary>
		private ItemList<string> currentTransaction;

		// The metadata cache 
		public ContentCache memoryCache = null;
		/// <summary>
		/// Created on first use by GetSessionDatabase and emptied, not nulled, by CloseCaches.
		/// </summary>
		public CachingMetadataProvider sessionDatabase = null;		
		/// <summary>
		/// Set by EnsureConnection. GetCachedResultSet reads its ber field through the connection,
		/// so it must be non-null before results are cached.
		/// </summary>
		public CacheSession cacheDatabase = null;	

		public CacheSession tempDatabase = null;	
		/// <summary>
		/// Attached by LoadSettings from CacheStore under csxString, only when the querycache
		/// setting is above zero.
		/// </summary>
		public CacheStore queryCache = null;
		
		/// <summary>
		/// SQLite session over the cache.db file in the BulkInserter.N directory;
		/// EnsureMetadataFile rebuilds it after the file expires.
		/// </summary>
		public CacheSession designTimeDatabase = null;


		public CacheSession metadataDatabase = null;
		
		/// <summary>
		/// Appended to the cache location when that location is an existing directory.
		/// </summary>
		public string DatabaseFileName   = "cache.db";
		/// <summary>
		/// Stays -1 until LoadSettings finds a querycache setting; GetQueryCacheLimit returns it
		/// unchanged.
		/// </summary>
		private int querycache = -1;
		/// <summary>
		/// Key that selects the shared metadata store and the query cache store; ComputeCacheKey is
		/// the only method here that assigns it.
		/// </summary>
		private string csxString = "";

		/// <summary>
		/// Freshness passed to the shared store's reads; the value zero switches every metadata
		/// call to the in-memory path.
		/// </summary>
		private int defaultCacheFreshnessRange = 3600;

		
		/// <summary>
		/// When true, GetCachedResultSet turns off three of its flags and passes this value on to
		/// BeginCache.
		/// </summary>
		private bool CompatibilityModeOn = false;


		/// <summary>
		/// Open transactions keyed by upper-cased id; static, so a transaction begun through one
		/// instance can be committed through another.
		/// </summary>
		private static TypedHashtable<string, CacheSession> transactions = new TypedHashtable<string, CacheSession>();
		private static object locker = MongoConnection.SharedLock;

		
		public static TypedHashtable<string, object>            lockObjects  = new TypedHashtable<string, object>();
		/// <summary>
		/// Shared metadata stores keyed by lower-cased cache key; PurgeStaleEntries purges every
		/// entry in it.
		/// </summary>
		public static TypedHashtable<string, ContentCache> cacheStores  = new TypedHashtable<string, ContentCache>();
		
		public DatabaseCache(MongoConnection pProperties)
		{
			this.m_connectionProperties = pProperties;
			this.memoryCache = new ContentCache(this.m_connectionProperties);
		}

		/// <summary>
		/// Reads every row of the reader into its own CacheTable row, keyed by column name, and
		/// closes the reader in every case, ignoring errors raised while closing.
		/// </summary>
		public static ItemList<IPropertyBag> ReadRows(System.Data.IDataReader reader, MongoConnection cProperties)
		{
			ItemList<IPropertyBag> local_0;
			try
			{
				ItemList<IPropertyBag> rows = new ItemList<IPropertyBag>();
				
				DataTable localSchema = reader.GetSchemaTable();
				string[] localCols = new string[reader.FieldCount];
				string[] internalColumnName = new string[reader.FieldCount];
				
				
				// Both arrays start with the reader's column names. The mapping pass below
				// overwrites localCols, so it is the array used for the row keys.
				for (int i = 0; i < localCols.Length; ++i)
				{
					localCols[i] = reader.GetName(i);
					internalColumnName[i] = localCols[i];
				}
				
				// With ConfigKey.BJT on, a column is renamed when its base table's column specs
				// map its name to an internalcolumnname. Example: spec row "FirstName" ->
				// "first_name" makes the row key come from "first_name".
				if (ProviderBootstrap.Settings.f(ConfigKey.BJT))
				{
					TypedHashtable<string, TypedHashtable<string, string>> schema2InternalCache = new TypedHashtable<string, TypedHashtable<string, string>>();
					for (int i = 0; i < localCols.Length; ++i)
					{
						// GetSchemaTable returns one row per column in ordinal order, so row i
						// describes column i.
						string tableName = localSchema.Rows[i]["BaseTableName"] as string;
						if (!NameUtil.qp(tableName) && !NameUtil.qp(localCols[i]))						
						{
							tableName = tableName.ToLower();
							
							// The column specs are fetched once per lower-cased table name, even
							// when many result columns come from the same table.
							if (!schema2InternalCache.ContainsKey(tableName))
							{
								ScriptText typeInfo = cProperties.GetColumnSpecs(null, null, tableName);
							
								TypedHashtable<string, string> schemaMap = new TypedHashtable<string, string>();
								for (int j = 0; j < typeInfo.s(); ++j)
								{
									string externalName = typeInfo.p(j);
									string internalName = typeInfo.VO(j, "internalcolumnname");

									if (!NameUtil.qp(externalName) && !NameUtil.qp(internalName))
									{
										// Replace keeps the last internal name seen for a repeated
										// external name.
										schemaMap.Replace(externalName, internalName);
									}
								}
									
								schema2InternalCache.Replace(tableName, schemaMap);
							}
							
							// Columns with no entry in their table's map keep the name the reader
							// reported.
							if (schema2InternalCache.ContainsKey(tableName) && schema2InternalCache.Lookup(tableName).ContainsKey(localCols[i]))
							{
								internalColumnName[i] = localCols[i];									
								localCols[i] = schema2InternalCache.Lookup(tableName).Lookup(localCols[i]);											
							}
						}
					}
				}	
				           
				while (reader.Read())
				{
					CacheTable tbl = new CacheTable();
					CacheRowWriter tempRow = new CacheRowWriter(tbl);
					tempRow.o(true);					
					
					for (int i = 0; i < localCols.Length; ++i)
					{
						object value = reader.GetValue(i);
						// Null and DBNull both become an empty string, so every column produces a
						// key and value in the row.
						if (value == null || value == System.DBNull.Value)
						{
							value = "";
						}
						// Row keys are built from localCols, which holds the mapped name when one
						// applies.
						string localCol = NameUtil.qk(localCols[i]);
						string localVal = NameUtil.qh(value);

						// A DateTime is re-rendered as "yyyy-MM-dd HH:mm:ss" when
						// ProviderBootstrap.Settings.o returns true for ConfigKey.Ag; otherwise
						// the NameUtil.qh text stays.
						if (value is System.DateTime) {
							System.DateTime dt = (System.DateTime)value;
							if (ProviderBootstrap.Settings.o(ConfigKey.Ag, true)) {
								DateFormatter tmpWq = new DateFormatter(dt);
								localVal = tmpWq.C("yyyy-MM-dd HH:mm:ss", true);
							}
						}

						tempRow.ac(localCol, localVal);
					}
					
					rows.Add(tempRow);
				}
				local_0 = rows;
			}
			finally
			{
				try
				{
					reader.Close();
				}
				catch (System.Exception) { }
			}
			return local_0;
		}



		/// <summary>
		/// Unless the provider matches the SQLite connection type, a connection string for which
		/// NameUtil.qp is true raises ConnectionException. Otherwise a new cacheDatabase replaces
		/// the old one whenever the string passes that check.
		/// </summary>
		public void EnsureConnection()
		{
			string connection = GetCacheProvider();
			string connection_string = GetCacheConnectionString();
			if (!ColumnDefinitionBuilder.W(connection, "Community.CsharpSqlite.SQLiteClient.SqliteConnection") && NameUtil.qp(connection_string)) 
			{
				throw CacheErrors.W("ConnectionException", "The Cache Connection property was not set.", new object[0]);
			}
			else
			{
				if (!NameUtil.qp(connection_string))
				{
					cacheDatabase = CreateCacheDatabase();		
				}
			}
		}

		/// <summary>
		/// Closes metadataDatabase, releases cacheDatabase, clears sessionDatabase, then closes
		/// tempDatabase, in that order. A failure on the temp database is logged at level 3 and
		/// rethrown after the other three are already handled. designTimeDatabase and queryCache
		/// are not touched here.
		/// </summary>
		public void CloseCaches()
		{
			string s;
			if (metadataDatabase != null)
			{
				metadataDatabase.Close();
			}
			if (cacheDatabase != null)
			{
				cacheDatabase.Release();
			}
			if (sessionDatabase != null)
			{
				sessionDatabase.ClearCache();
			}
			if (tempDatabase != null)
			{
				try
				{
					this.tempDatabase.Close();
				}
				catch (System.Exception ex0)
				{
					s = "Temp database failed to close. Error: " + NameUtil.Ag(ex0);
					m_connectionProperties.Log(s, 3);
					throw new System.Exception(CacheErrors.T("Temp database creation failed. Error: {0}", NameUtil.Ag(ex0)));
				}
				m_connectionProperties.Log("Temp database closed successfully.", 3);					
			}
		}

		/// <summary>
		/// Keeps the design-time SQLite file usable: it creates the directory, drops a file whose
		/// last access is over 30 minutes old, builds the session if there is none, and then
		/// touches the file so the 30-minute clock restarts.
		/// </summary>
		public void EnsureMetadataFile()
		{
			string cacheDirectory = BulkInserter.N();
			
			// Check if the cache directory exists;
			DirectoryInfo di = new DirectoryInfo(cacheDirectory);
			if (!di.Exists)
			{
				try
				{
					// If not - create it
					di.Create();
				}
				catch (System.Exception e)
				{
					throw CacheErrors.W("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[] {e.Message});
				}
			}

			string cachePath = System.IO.Path.Combine(cacheDirectory, "cache.db");
			FileInfo fi = new FileInfo(cachePath);

			// Check the date of usage of the file - when the file is 
			// older than 30 minutes, is deleted
			if (fi.Exists && System.DateTime.Now.Subtract(fi.LastAccessTime).TotalMinutes > 30)
			{
				// Example: last access 45 minutes ago, 45 > 30. The session is closed and cleared
				// first so a new one is built over the path after the delete.
				if (designTimeDatabase != null)
				{
					designTimeDatabase.Close();
					designTimeDatabase = null;
				}
				try 
				{
					fi.Delete();
				}
				catch (System.Exception e)
				{
					throw CacheErrors.W("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[] {e.Message});
				}
			}

			// If there isn't a Server object, configure one
			// for the design-time cache.
			if (designTimeDatabase == null)
			{
				// A new session is built only when none exists, so an unexpired file keeps its
				// existing session across calls.
				designTimeDatabase = new CacheSession(DataProvider2.sqliteConnectionProvider.GetConnectionString(), "data source=file:" + cachePath);
				designTimeDatabase.SetDriver(this.m_connectionProperties);
			}

			// Last step, update usage time.
			fi = new FileInfo(cachePath);
			if (fi.Exists)
			{
				fi.LastAccessTime = System.DateTime.Now;
			}
		}

		/// <summary>
		/// Builds the key from ToConnectionString(true) plus ";name=hash" for each property whose
		/// value is not a string. Example: a boxed int 30 under "Timeout" adds ";Timeout=30", since
		/// an int hashes to itself. Nothing is rebuilt when pSetEmpty is false and NameUtil.qp is
		/// true for csxString.
		/// </summary>
		public void ComputeCacheKey(bool pSetEmpty)
		{
			String tmp;
			if (pSetEmpty || !NameUtil.qp(csxString))
			{
				tmp = m_connectionProperties.ToConnectionString(true);
				Cursor<string> enumerator = m_connectionProperties.GetPropertyNames().u();
				try
				{
					while (enumerator.MoveNext())
					{
						string name = enumerator.Current;
						Object val = m_connectionProperties.ReadSettingValue(name);
						if (!(val is String))
						{
							tmp = tmp + ";" + name + "=" + val.GetHashCode();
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
				csxString = tmp;
			}
		}

		public int GetQueryCacheLimit()
		{
			int size = querycache;
			return size;
		}

		/// <summary>
		/// Parses querycache and schemacacheduration. Non-numeric text throws ConnectionException,
		/// after the field has already been set to 0. A positive querycache attaches the CacheStore
		/// for the current csxString, so the key must be computed first.
		/// </summary>
		public void LoadSettings()
		{
			String val = m_connectionProperties.GetSetting("querycache");
			if (val != null && val.Length > 0) {
				querycache = 0;
				try {    	  
					querycache = System.Int32.Parse(val);
				}
				catch (System.Exception) {
					throw CacheErrors.W("ConnectionException", "The QueryCache property requires a numeric value.", new object[0]);
				}
				if (querycache > 0) {
					queryCache = CacheStore.GetInstance(csxString);
					if (queryCache == null) {
						queryCache = CacheStore.GetOrCreate(csxString);
					}
				}
			}
			val = m_connectionProperties.GetSetting("schemacacheduration");
			if (val != null && val.Length > 0) {
				// A value of "0" routes all metadata reads and writes through memoryCache.
				defaultCacheFreshnessRange = 0;
				try {    	  
					defaultCacheFreshnessRange =  System.Int32.Parse(val);
				}
				catch (System.Exception) {
					throw CacheErrors.W("ConnectionException", "The SchemaCacheDuration property requires an integer value.", new object[0]);
				}
			}
		}

		/// <summary>
		/// Begin, commit and rollback requests are checked first and return at once. Otherwise a
		/// transaction id swaps pDatabase for the session registered under the upper-cased id, so
		/// ids are case-insensitive. A rename may then run, and a request with no tt() returns a
		/// zero count without caching rows.
		/// </summary>
		public IRecordCursor ExecuteCached(String pProp, CacheSession pDatabase, CacheRequest values, QueryParameters args) {
			DatabaseCache cache = m_connectionProperties.GetCacheDatabase();
			if (values.u()) {
				return BeginTransaction(cache, values);
			}
			if (values.B()) {
				return CommitTransaction(values);
			}
			if (values.M()) {
				return RollbackTransaction(values);
			}

			// Turn transaction id into a transaction.
			if (!NameUtil.qp(values.td())) {
				// An unknown id throws rather than falling back to the pDatabase passed in.
				pDatabase = transactions.Lookup(values.td().ToUpper());
				if (pDatabase == null) {
					throw CacheErrors.W("ExecutionException", "The transaction [{0}] does not exist.", new object[]{values.td()});
				}
			}
			if (values.tf()) {
				UpdateTableInCache(pDatabase, values);
			}

			if (values.tt() == null) {
				return new CacheResult(0);
			}
			return GetCachedResultSet(pProp, pDatabase, values, args);
		}

		/// <summary>
		/// Runs the table-reference query and feeds each row to pDatabase.Update, counting only
		/// rows with a nonzero GetRowsAffected. Example: 5 rows read, 2 of them reporting 0
		/// affected, gives 3. A missing target table returns 0, and the opened result is still
		/// closed in finally.
		/// </summary>
		public IRecordCursor CacheRows(String pProp, CacheSession pDatabase, CacheRequest values, QueryParameters args) {

			int rowsCached = 0;
			SqlDialect2 creator = SqlDialect2.CreateDefault();
			string localQuery = creator.BuildTableReference(values.tt());
			IRecordCursor openedRes = null;

			TableRef table = values.ic();

			StatementBase reader = new CommandFactory().FL(m_connectionProperties, 1, localQuery);			
			IRecordCursor localRes;        
			try {
				localRes = reader.Execute(args);
				openedRes = localRes;
				if (!pDatabase.TableExists(table)) {
					return new CacheResult(rowsCached);
				}
				
				// Schema goes into the table only when values.W() is false and either the options'
				// P flag or values.s() holds.
				bool cacheSchemaInTable = !values.W() && (pDatabase.GetOptions().P || values.s());
				bool provideInternalName = values.q() || pDatabase.GetOptions().bdp;
				pDatabase.BeginCache(table, reader.GetRequest().K(), localRes.GetColumns(), cacheSchemaInTable, provideInternalName);	

				int idx = 0;
				while (localRes.MoveNext()) {
					pDatabase.Update(localRes);
					if (pDatabase.GetRowsAffected() > 0) {
						idx++;
					}
				}
				pDatabase.EndCache(true);
				rowsCached = idx;
			}
			catch (System.Exception ex0) {
				// EndCache(false) ends the cache pass as failed before the exception propagates.
				pDatabase.EndCache(false);
				throw ex0;
			}
			finally {
				if (openedRes != null) {
					openedRes.Close();
				}
			}
			return new CacheResult(rowsCached);
		}

		/// <summary>
		/// Returns a fresh session on each call, built from the provider, connection string, db
		/// type, options and schema settings; BeginTransaction relies on this to give each
		/// transaction its own session.
		/// </summary>
		public CacheSession CreateCacheDatabase()
		{
			CacheSession cacheTempDatabase = new CacheSession(GetCacheProvider(), GetCacheConnectionString(), GetCacheDbType(), GetCacheOptions(), GetCacheSchema());
			cacheTempDatabase.SetDriver(m_connectionProperties);
			cacheTempDatabase.logger = m_connectionProperties;
			return cacheTempDatabase;
		}

		/// <summary>
		/// Returns one shared object per name, matched case-insensitively by upper-casing, creating
		/// it on first request under the shared lock.
		/// </summary>
		public static object GetLockObject(String nameuri)
		{
			Monitor.Enter(locker);
			try
			{
				nameuri = nameuri.ToUpper();
				Object local;
				if (lockObjects.ContainsKey(nameuri))
				{
					local = lockObjects.Lookup(nameuri);
				} 
				else
				{
					local = new Object();
					lockObjects.Replace(nameuri, local);
				}
				return local;
			}
			finally
			{
				Monitor.Exit(locker);
			}
		}

		public void SaveCatalogs(string[] c)
		{
			CacheCatalogs(csxString, c, this.defaultCacheFreshnessRange);
		}

		public string[] GetCatalogs()
		{
			string[] res = GetCachedCatalogs(csxString, this.defaultCacheFreshnessRange);
			return res;
		}

		public void SaveSchemas(String pSchemaName, SchemaInfo[] pProceduresSchemas) {
			this.CacheSchemas(csxString, pSchemaName, pProceduresSchemas, this.defaultCacheFreshnessRange);
		}

		public SchemaInfo[] GetSchemas(String pCatalogName)
		{
			// The conditional returns pCatalogName unchanged in both branches.
			string catalog = pCatalogName == null ? null : pCatalogName;
			SchemaInfo[] res = GetCachedSchemas(catalog, csxString, this.defaultCacheFreshnessRange);
			return res;
		}

		public void SaveTablesOrViews(String pCatalogName, String pSchemaName, String pTableNamePattern, TableInfo[] pTablesSchemas, ObjectKind pTableType)
		{
			CacheTables(csxString, pCatalogName, pSchemaName, pTableNamePattern, pTablesSchemas, pTableType, this.defaultCacheFreshnessRange);
		}

		public void SaveProcedures(String pCatalogName, String pSchemaName, String pProcedureNamePattern, ProcedureInfo[] pProcedures)
		{
			CacheProcedures(csxString, pCatalogName, pSchemaName, pProcedureNamePattern, pProcedures, this.defaultCacheFreshnessRange);
		}

		public TableInfo[] GetTables(SchemaInfo pSchema, String pTableFilter, ObjectKind pTableType)
		{
			TableInfo[] tables = GetCachedTables(csxString, pSchema, pTableFilter, pTableType, this.defaultCacheFreshnessRange);
			return tables;
		}

		public ProcedureInfo[] GetProcedures(SchemaInfo pSchema, String name)
		{
			ProcedureInfo[] procedures = GetCachedProcedures(pSchema, name, csxString, this.defaultCacheFreshnessRange);
			return procedures;
		}

		public void SaveColumns(TableRef pTable, ColumnInfo[] columns)
		{
			CacheColumns(csxString, pTable, columns, this.defaultCacheFreshnessRange);
		}

		public void SaveIndexes(TableRef pTable, IndexInfo[] indices)
		{
			CacheIndexes(csxString, pTable, indices, this.defaultCacheFreshnessRange);
		}

		public void SaveParameters(TableRef pTable, ParameterInfo2[] parameters)
		{
			CacheParameters(csxString, pTable, parameters, this.defaultCacheFreshnessRange);
		}

		public ColumnInfo[] GetColumns(TableRef pTable)
		{
			ColumnInfo[] columns = GetCachedColumns(csxString, pTable, this.defaultCacheFreshnessRange);
			return columns;
		}

		public IndexInfo[] GetIndexes(TableRef pTable)
		{
			IndexInfo[] indexes = GetCachedIndexes(csxString, pTable, this.defaultCacheFreshnessRange);
			return indexes;
		}

		public ParameterInfo2[] GetParameters(TableRef pTable)
		{
			ParameterInfo2[] parameters = this.GetCachedParameters(csxString, pTable, this.defaultCacheFreshnessRange);
			return parameters;
		}








		/// <summary>
		/// Lazily creates the session provider from the connection and then returns that same
		/// instance on every call.
		/// </summary>
		public CachingMetadataProvider GetSessionDatabase()
		{
			CachingMetadataProvider res;
			if (sessionDatabase == null) 
			{
				sessionDatabase = new CachingMetadataProvider(null);
				sessionDatabase.SetSource(m_connectionProperties);
			}
			res = sessionDatabase;
			return res;
		}

		/// <summary>
		/// Purges every shared store with age 7200; memoryCache is purged with 7200 as well.
		/// </summary>
		public void PurgeStaleEntries()
		{
			FlushCacheOnAge(7200);
		}

		/// <summary>
		/// A project path from the connection location wins. Otherwise, unless the assembly is in
		/// the GAC, it probes a file named after the executing assembly (name "X" gives "X.db") by
		/// opening it read-write and deleting it. If that open fails, it falls back to a subfolder
		/// of ApplicationData, and it returns an empty string when even that fails.
		/// </summary>
		public string ResolveCacheFilePath()
		{
			m_connectionProperties.ValidateLocation();
			String xcLocation = "";
			String tmp = m_connectionProperties.GetLocation();
			String prjPath = NameUtil.B(tmp);
			String defaultPath = m_connectionProperties.C(m_connectionProperties.GetLocation(), false);

			if (!NameUtil.qp(prjPath))
			{
				xcLocation = NameUtil.Y(prjPath, DatabaseFileName);
				return xcLocation;
			}
			else if (!NameUtil.qp(defaultPath))
			{
				NameUtil.Y(defaultPath, DatabaseFileName);
			}

			String f = "cache.db";
			bool bDeleteSucceed = false;
			FileStream fs = null;

			// The probe file is created and deleted under the shared lock, so concurrent callers
			// in this process do not interleave on that path.
			Monitor.Enter(locker);

			try
			{
				try
				{
					var assembly = Assembly.GetExecutingAssembly();
					f = assembly.GetName().Name + ".db";
					if (!assembly.GlobalAssemblyCache)
					{
						xcLocation = m_connectionProperties.C(f, true);
						fs = File.Open(xcLocation, FileMode.OpenOrCreate, FileAccess.ReadWrite);
						// Set as soon as File.Open succeeds; a failed delete afterwards does not
						// clear it.
						bDeleteSucceed = true;
					}
				}
				catch (System.Exception)
				{
				}finally
				{
					if (fs != null)
					{
						fs.Close();
						try
						{
							File.Delete(xcLocation);
						}
						catch
						{
						}
					}
				}
			}
			finally
			{
				Monitor.Exit(locker);
			}


			if (!bDeleteSucceed)
			{
				try
				{
					// Creates the fallback folder if needed; any error here leaves the result as
					// an empty string.
					var dirPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "EvdeFen");
					xcLocation = System.IO.Path.Combine(dirPath, f);
					if (!Directory.Exists(dirPath))
						Directory.CreateDirectory(dirPath);
	            }
	            catch (System.Exception)
	            {
					xcLocation = "";
	            }
			}
			return xcLocation;
		}

		/// <summary>
		/// Falls back to the SQLite connection type when the cacheprovider setting is null or
		/// empty.
		/// </summary>
		public string GetCacheProvider()
		{
			String cache_provider = null;
			cache_provider = m_connectionProperties.GetSetting("cacheprovider");
			String res;
			if (cache_provider == null || cache_provider.Length <= 0) 
			{
				res = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
			}
			else 
			{
				res = cache_provider;
			}
			return res;
		}

		/// <summary>
		/// An explicit cacheconnection, or any non-SQLite provider, returns the setting as read.
		/// For SQLite without one, it uses cachelocation, or a resolved file path that is then
		/// saved back into cachelocation so later calls reuse it. An existing directory gets
		/// TVg.B() and DatabaseFileName appended, and the result gets the "data source=file:"
		/// prefix.
		/// </summary>
		public string GetCacheConnectionString()
		{
			String cache_provider = GetCacheProvider();
			String cache_conn = m_connectionProperties.GetSetting("cacheconnection");
			String res;
			if (NameUtil.qp(cache_conn)) {
				if (cache_provider.ToLower().Equals("Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToLower())) {
					cache_conn = GetCacheLocation();
					if (NameUtil.qp(cache_conn)) {
						// Try to make a file.
						cache_conn = ResolveCacheFilePath();
						m_connectionProperties.SetSetting("cachelocation", cache_conn);
					}
					if (System.IO.Directory.Exists(cache_conn)) {
						cache_conn = cache_conn + TVg.B() + DatabaseFileName;
					}
					cache_conn = "data source=file:" + cache_conn;
				} 
			}
			res=cache_conn;
			return res;
		}

		public string GetCacheLocation()
		{
			string c = m_connectionProperties.GetSetting("cachelocation");
			c = MongoConnection.NormalizePath(c);
			string path = c;
			return path;
		}

		public CacheOptions GetCacheOptions()
		{
			CacheOptions res;
			try
			{
				// A connection string that CacheOptions.T cannot parse yields a default
				// CacheOptions, not an error.
				res = CacheOptions.T(this.m_connectionProperties.ToConnectionString(false));
			}
			catch (System.Exception)
			{
				// If parsing of the CSX properties raised an exception, assume the default settings
				res = new CacheOptions();
			}
			CacheOptions typeInfo = res;
			return typeInfo;
		}

		private void CacheCatalogs(String cachekey, String[] catalogs, int freshnessRange)
		{
			// A null or empty list caches nothing and logs nothing.
			if (catalogs == null || catalogs.Length == 0)
			{
				return;
			}
			ContentCache cache = GetServerSchemaCache(cachekey, m_connectionProperties);
			cache.AddKeys(catalogs);
			if (freshnessRange == 0) {
				memoryCache.AddKeys(catalogs);
			}
			m_connectionProperties.Log("Caching " + catalogs.Length + " catalogs.", 2);
			return;
		}

		private String[] GetCachedCatalogs(string cacheKey, int freshnessRange)
		{
			ContentCache cache;
			String[] res;
			if (freshnessRange != 0) {
				cache = GetServerSchemaCache(cacheKey, m_connectionProperties);
				res = cache.GetKeys(freshnessRange);
			}
			else {
				// The in-memory read uses a fixed 7200 in place of the configured range.
				res = memoryCache.GetKeys(7200);
			}
			if (res != null) {
				m_connectionProperties.Log("Retrieved " + res.Length + " cached catalog.", 2);
			}
			return res;
		}

		/// <summary>
		/// Only shapes log text; a null catalog prints as "(NoCatalogSpecified)".
		/// </summary>
		private String ScrubCatalog(String catalog)
		{
			String res;
			if (catalog == null) {
				res = "(NoCatalogSpecified)";
			} else {
				res = catalog;
			}
			return res;
		}

		private String ScrubSchema(String schema)
		{
			String res;
			if (schema == null) {
				res = "(NoSchemaSpecified)";
			} else 
				res = schema;
			return res;
		}

		private void CacheSchemas(String cachekey, String pCatalogName, SchemaInfo[] pSchemaSchemas, int freshnessRange)
		{
			// Schemas are stored under the catalog name, so a null or empty catalog skips caching
			// entirely.
			if (pSchemaSchemas == null || pSchemaSchemas.Length == 0 || pCatalogName == null || pCatalogName.Length == 0) {
				return;
			}
			ContentCache cache = GetServerSchemaCache(cachekey, m_connectionProperties);
			cache.StoreRecords(pCatalogName, pSchemaSchemas);
			if (freshnessRange == 0) {
				memoryCache.StoreRecords(pCatalogName, pSchemaSchemas);
			}
			m_connectionProperties.Log("Caching " + pSchemaSchemas.Length + " schemas of the catalog " + ScrubCatalog(pCatalogName) + ".", 2);
		}

		private SchemaInfo[] GetCachedSchemas(String pCatalogName, String cachekey, int freshnessRange)
		{
			SchemaInfo[] schemaSchemas;
			String catalog = pCatalogName == null ? null : pCatalogName;
			SchemaInfo[] res;
			if (freshnessRange != 0) {
				schemaSchemas = GetServerSchemaCache(cachekey, m_connectionProperties).GetRecords(catalog, freshnessRange);
			}
			else {
				schemaSchemas = memoryCache.GetRecords(catalog, 7200);
			}
			if (schemaSchemas != null) {
				// Cached schemas pass through ResultMapper2.N before they are returned; the
				// column, index and parameter reads below do the same through their own
				// ResultMapper2 calls.
				schemaSchemas = ResultMapper2.N(schemaSchemas);
				m_connectionProperties.Log("Retrieved " + schemaSchemas.Length + " cached schema of the catalog " + ScrubCatalog(pCatalogName) + ".", 2);
			}
			res = schemaSchemas;
			return res;
		}

		private void CacheTables(String cachekey, String pCatalogName, String pSchemaName, String pTableNamePattern, TableInfo[] pTables, ObjectKind pTableType, int freshnessRange)
		{
			if (pTables == null) {
				return;
			}
			ContentCache cache = GetServerSchemaCache(cachekey, m_connectionProperties);
			// Tables use StoreAssets and views use AppendAssets; any other ObjectKind is neither
			// cached nor logged.
			if (pTableType == ObjectKind.TABLE) {
				cache.StoreAssets(pCatalogName, pSchemaName, pTableNamePattern, pTables);
				if (freshnessRange == 0) {
					memoryCache.StoreAssets(pCatalogName, pSchemaName, pTableNamePattern, pTables);
				}
				TextBuilder buffer = new TextBuilder();
				buffer.tx("Caching ").tx(pTables.Length).tx(" tables for ").tx(ScrubCatalog(pCatalogName)).tx(".").tx(ScrubSchema(pSchemaName));
				m_connectionProperties.Log(buffer.ToString(), 2);
			}
			else if (pTableType == ObjectKind.VIEW) {
				cache.AppendAssets(pCatalogName, pSchemaName, pTableNamePattern, pTables);
				if (freshnessRange == 0) {
					memoryCache.AppendAssets(pCatalogName, pSchemaName, pTableNamePattern, pTables);
				}
				TextBuilder buffer = new TextBuilder();
				buffer.tx("Caching ").tx(pTables.Length).tx(" views for ").tx(ScrubCatalog(pCatalogName)).tx(".").tx(ScrubSchema(pSchemaName));
				m_connectionProperties.Log(buffer.ToString(), 2);
			}
		}

		private void CacheProcedures(String cachekey, String pCatalogName, String pSchemaName, String pProcedureNamePattern, ProcedureInfo[] pProcedures, int freshnessRange)
		{
			if (pProcedures == null) {
				return;
			}
			ContentCache cache = GetServerSchemaCache(cachekey, m_connectionProperties);
			cache.StoreMedia(pCatalogName, pSchemaName, pProcedureNamePattern, pProcedures);
			if (freshnessRange == 0) {
				memoryCache.StoreMedia(pCatalogName, pSchemaName, pProcedureNamePattern, pProcedures);
			}
			TextBuilder buffer = new TextBuilder();
			buffer.tx("Caching ").tx(pProcedures.Length).tx(" procedure for ").tx(ScrubCatalog(pCatalogName)).tx(".").tx(ScrubSchema(pSchemaName));
			m_connectionProperties.Log(buffer.ToString(), 2);
		}

		private void CacheColumns(String cachekey, TableRef pTable, ColumnInfo[] pColumns, int freshnessRange)
		{
			// The guard checks pTable.A() but the store key is pTable.f() upper-cased, so names
			// differing only in case share one entry.
			if (pColumns == null || pColumns.Length == 0 || pTable == null || pTable.A().Length == 0) {
				return;
			}
			ContentCache cache = GetServerSchemaCache(cachekey, m_connectionProperties);
			cache.SetPages(pTable.f().ToUpper(), pColumns);
			if (freshnessRange == 0) {
				memoryCache.SetPages(pTable.f().ToUpper(), pColumns);
			}
			m_connectionProperties.Log("Caching " + pColumns.Length + " columns of the table " + pTable.A() + ".", 5);
		}

		private void CacheIndexes(String cachekey, TableRef pTable, IndexInfo[] pIndices, int freshnessRange)
		{
			if (pIndices == null || pIndices.Length == 0 || pTable == null || pTable.A().Length == 0) {
				return;
			}
			ContentCache cache = GetServerSchemaCache(cachekey, m_connectionProperties);
			cache.SetScripts(pTable.f().ToUpper(), pIndices);
			if (freshnessRange == 0) {
				memoryCache.SetScripts(pTable.f().ToUpper(), pIndices);
			}
			m_connectionProperties.Log("Caching " + pIndices.Length + " indexes of the table " + pTable.A() + ".", 5);
		}

		private void CacheParameters(String cachekey, TableRef pTable, ParameterInfo2[] pParameters, int freshnessRange)
		{
			// Parameters are keyed by the upper-cased pTable.f(); a null or empty name or list
			// skips caching.
			String procedure = pTable.f();
			if (pParameters == null || pParameters.Length == 0 || procedure == null || procedure.Length == 0) {
				return;
			}
			ContentCache cache = GetServerSchemaCache(cachekey, m_connectionProperties);
			cache.SetStyles(procedure.ToUpper(), pParameters);
			if (freshnessRange == 0) {
				memoryCache.SetStyles(procedure.ToUpper(), pParameters);
			}
			m_connectionProperties.Log("Caching " + pParameters.Length + " parameters of the procedure " + procedure + ".", 5);
		}

		private TableInfo[] GetCachedTables(String cachekey, SchemaInfo pSchema, String pTableFilter, ObjectKind pTableType, int freshnessRange)
		{
			// A null schema returns null without reading either cache. Views are read with
			// FindAssets to mirror AppendAssets on the write side.
			if (pSchema == null) {
				return null;
			}
			TableInfo[] tables = null;
			if (pTableType == ObjectKind.TABLE) {
				if (freshnessRange != 0) {
					tables = GetServerSchemaCache(cachekey, m_connectionProperties).GetAssets(pSchema.D(), pSchema.G(), pTableFilter, freshnessRange);
				}
				else {
					tables = memoryCache.GetAssets(pSchema.D(), pSchema.G(), pTableFilter, 7200);
				}
			}
			else if (pTableType == ObjectKind.VIEW) {
				if (freshnessRange != 0) {
					tables = GetServerSchemaCache(cachekey, m_connectionProperties).FindAssets(pSchema.D(), pSchema.G(), pTableFilter, freshnessRange);
				}
				else {
					tables = memoryCache.FindAssets(pSchema.D(), pSchema.G(), pTableFilter, 7200);
				}
			}
			if (tables != null) {
				m_connectionProperties.Log("Retrieved " + tables.Length + " cached table of " +  ((pSchema.D() == null) ? "NULL" : pSchema.D()) + "." + ((pSchema.G() == null) ? "NULL" : pSchema.G()), 2);
			}
			return tables;
		}

		private ProcedureInfo[] GetCachedProcedures(SchemaInfo pSchema, String pProcedureNamePattern, String cachekey, int freshnessRange)
		{
			if (pSchema == null) {
				return null;
			}
			ProcedureInfo[] procedures = null;
			if (freshnessRange != 0) {
				procedures = GetServerSchemaCache(cachekey, m_connectionProperties).GetMedia(pSchema.D(), pSchema.G(), pProcedureNamePattern, freshnessRange);
			}
			else {
				procedures = memoryCache.GetMedia(pSchema.D(), pSchema.G(), pProcedureNamePattern, 7200);      
			}
			if (procedures != null) {
				m_connectionProperties.Log("Retrieved " + procedures.Length + " cached procedure of " +  ((pSchema.D() == null) ? "NULL" : pSchema.D()) + "." + ((pSchema.G() == null) ? "NULL" : pSchema.G()), 2);
			}
			return procedures;
		}

		private ColumnInfo[] GetCachedColumns(String cachekey, TableRef pTable, int freshnessRange)
		{
			ColumnInfo[] columns = null;
			if (freshnessRange != 0) {
				columns = GetServerSchemaCache(cachekey, m_connectionProperties).GetPages(pTable.f().ToUpper(), freshnessRange);
			}
			else {
				columns = memoryCache.GetPages(pTable.f().ToUpper(), 7200);
			}
			if (columns != null) {
				columns = ResultMapper2.G(columns);
				m_connectionProperties.Log("Retrieved " + columns.Length + " cached columns of the table " + pTable.A() + ".", 5);
			}
			return columns;
		}

		private IndexInfo[] GetCachedIndexes(String cachekey, TableRef pTable, int freshnessRange)
		{
			IndexInfo[] indexes = null;
			if (freshnessRange != 0) {
				indexes = GetServerSchemaCache(cachekey, m_connectionProperties).GetScripts(pTable.f().ToUpper(), freshnessRange);
			}
			else {
				indexes = memoryCache.GetScripts(pTable.f().ToUpper(), 7200);
			}
			if (indexes != null) {
				indexes = ResultMapper2.C(indexes);
				m_connectionProperties.Log("Retrieved " + indexes.Length + " cached indexes of the table " + pTable.A() + ".", 5);
			}
			return indexes;
		}

		private ParameterInfo2[] GetCachedParameters(String cachekey, TableRef pTable, int freshnessRange)
		{
			String procedure = pTable.f();
			ParameterInfo2[] parameters = null;
			if (freshnessRange != 0) {
				parameters = GetServerSchemaCache(cachekey, m_connectionProperties).GetStyles(procedure.ToUpper(), freshnessRange);
			}
			else {
				parameters = memoryCache.GetStyles(procedure.ToUpper(), 7200);
			}
			if (parameters != null) {
				parameters = ResultMapper2.H(parameters);
				m_connectionProperties.Log("Retrieved " + parameters.Length + " cached parameters of the procedure " + procedure + ".", 5);
			}
			return parameters;
		}

		/// <summary>
		/// Purges every shared store only when age is positive, while memoryCache is always purged
		/// with 7200. Runs under the shared lock because cacheStores is static.
		/// </summary>
		private void FlushCacheOnAge(int age)
		{
			String dbName;
			Monitor.Enter(locker);
			try
			{
				if (age > 0) {
					using (System.Collections.Generic.IEnumerator<String> rd = cacheStores.KeyCollection().GetEnumerator())
					{
						while (rd.MoveNext())
						{
							dbName = rd.Current;
							cacheStores.Lookup(dbName).PurgeExpired(age);
						}
					}
				}
				memoryCache.PurgeExpired(7200);
			}
			finally
			{
				Monitor.Exit(locker);
			}
		}

		/// <summary>
		/// The id check and the registration happen together under the lock, so a second begin with
		/// the same id, in any case, throws. The session is opened after the lock is released.
		/// </summary>
		private IRecordCursor BeginTransaction(DatabaseCache cache, CacheRequest values)
		{
			if (values.td() == null || values.td().Length <= 0) {
				throw CacheErrors.W("ExecutionException", "Transaction Id was missing.", new object[0]);
			}
			CacheSession conn;
			lock (locker) {
				if (transactions.ContainsKey(values.td().ToUpper())) {
					throw CacheErrors.W("ExecutionException", "Transaction [{0}] is already open.", new object[]{(values.td())});
				}
				conn = cache.CreateCacheDatabase();
				transactions.Replace(values.td().ToUpper(), conn);
			}
			conn.skipTransaction = true;
			conn.Open();
			conn.GetAdapter().q(false);
			return new CacheResult(0);
		}

		/// <summary>
		/// Commits and closes before removing the entry, so if Commit or Close throws, the id stays
		/// registered.
		/// </summary>
		private IRecordCursor CommitTransaction(CacheRequest values)
		{
			if (values.td() == null || values.td().Length <= 0) {
				throw CacheErrors.W("ExecutionException", "Transaction Id was missing.", new object[0]);
			}
			CacheSession temp = transactions.Lookup(values.td().ToUpper());
			if (temp == null) {
				throw CacheErrors.W("ExecutionException", "The transaction [{0}] does not exist.", new object[]{ values.td()});
			}
			temp.Commit();
			temp.Close();
			lock (locker) {
				transactions.RemoveKey(values.td().ToUpper());
			}
			return new CacheResult(0);
		}

		private IRecordCursor RollbackTransaction(CacheRequest values)
		{
			if (values.td() == null || values.td().Length <= 0) {
				throw CacheErrors.W("ExecutionException", "Transaction Id was missing.", new object[0]);
			}
			CacheSession temp = transactions.Lookup(values.td().ToUpper());
			if (temp == null) 
			{
				throw CacheErrors.W("ExecutionException", "The transaction [{0}] does not exist.", new object[]{values.td()});
			}
			temp.Rollback();
			temp.Close();
			lock (locker) {
				transactions.RemoveKey(values.td().ToUpper());
			}
			return new CacheResult(0);
		}

		/// <summary>
		/// Renames the cached table, keeping its D() and q() parts and using the new name for both
		/// name components.
		/// </summary>
		private void UpdateTableInCache(CacheSession pDatabase, CacheRequest values)
		{
			TableRef table = values.ic();
			String name = values.tA();
			pDatabase.RenameTable(table, new TableRef(table.D(), table.q(), name, name));
		}

		/// <summary>
		/// Runs the request's query and copies every result row into pDatabase, or through a
		/// BatchWriter when tree caching applies, returning the number of rows handled. The flag
		/// transactionCommitted is set true only in the catch block, so in finally it marks the
		/// failure path.
		/// </summary>
		private IRecordCursor GetCachedResultSet(String pProp, CacheSession pDatabase, CacheRequest values, QueryParameters args) {
			int rowsCached = 0;

			TableRef table = values.ic();

			SqlDialect2 creator = SqlDialect2.CreateDefault();
			creator.ApplyProfile(m_connectionProperties.GetParameterMarker());
			creator.ApplyTableReference(values.tt());
			string localQuery = creator.GetStatement();

			// Query mode is 2 when values.f() is true, otherwise 0, and it is passed to SetOffset.
			IRecordCursor localRes = this.CreateResult(localQuery, args, values.f() ? 2 : 0);
			CacheOptions caseReport = GetCacheOptions();			
			bool provideInternalName = values.A() || caseReport.L;
			
			bool provideCacheParRef = values.Y() || caseReport.W;
			bool cacheSchemaInTable = values.q() || caseReport.bdp;
			// Schema is never written into the arguments when provideCacheParRef is on.
			bool cacheSchemaInArgs = !provideCacheParRef && (!values.W() && (caseReport.P || values.s()));			
			bool checkConstraints = values.I() || caseReport.Q;
			bool transactionCommitted = false;


			int rowsInCache = 0;

			if (CompatibilityModeOn) {
				provideCacheParRef = false;
				provideInternalName = false;
				cacheSchemaInArgs = false;
			}

			// Tree caching needs tY() and excludes f(). Rows then go through the BatchWriter
			// stored on the connection's cacheDatabase, not through pDatabase.Insert or Persist.
			bool treeCache = values.tY() && !values.f();

			currentTransaction = new ItemList<string>();

			try
			{	
				if (provideCacheParRef)
				{
					// The target table is dropped before BeginCache, so this path rebuilds it from
					// scratch.
					pDatabase.DropTable(table);
				}

				CacheScope pktable;
				pktable = GetTableScope(localQuery, localRes);
				if (treeCache) {
					m_connectionProperties.GetCacheDatabase().cacheDatabase.ber = new BatchWriter(pDatabase, localRes.GetColumns(), values);
					m_connectionProperties.GetCacheDatabase().cacheDatabase.ber.Process(values);
					m_connectionProperties.GetCacheDatabase().cacheDatabase.skipTransaction = true;
				}
				
				pDatabase.BeginCache(table, pktable, localRes.GetColumns(), cacheSchemaInArgs, cacheSchemaInTable, CompatibilityModeOn);

				if (provideInternalName)
				{
					pDatabase.ClearTable();
				}
				
				TextBuilder errorBuffer = new TextBuilder();
				int errorColumnAt = -1;

				// When the table is listed for replication, the first column for which
				// ColumnAccessor.IsPrimaryKey returns true is recorded for every row; -1 means
				// none is recorded.
				if (ShouldReplicateRecords(table.A(), m_connectionProperties.GetSetting("ReplicateQueryIndividualRecords"))) {

					for (int i = 0; i < ColumnAccessor.GetColumnCount(localRes); i++) {
						if (ColumnAccessor.IsPrimaryKey(pDatabase, localRes, i)) {
							errorColumnAt = i;
							break;
						}
					}
				}
				
				bool hasRow = localRes.MoveNext();
				while (hasRow) {
					// A non-null pProp makes each row check RowLimiter.j first and record one row
					// with RowLimiter.E; a false result aborts with "Operation interrupted.".
					if (pProp != null && !RowLimiter.j(pProp)) {
						throw new System.Exception("Operation interrupted.");
					}
					if (errorColumnAt != -1) {
						currentTransaction.Add(ColumnAccessor.GetValue(localRes, errorColumnAt).ToString());
					}
					if (treeCache) {
						// Append advances the cursor itself and returns whether another row
						// follows, so MoveNext is called only in the other branch.
						hasRow = m_connectionProperties.GetCacheDatabase().cacheDatabase.ber.Append(localRes, true);
					}
					else {
						try
						{
							if (provideInternalName || provideCacheParRef)								
							{
								pDatabase.Insert(localRes);
							} 
							else 
							{
								pDatabase.Persist(localRes);
							}
						}
						catch (System.Exception e3) {
							// With constraint checking on, a failed row is logged by its 1-based
							// number and the loop continues. Example: the third row failing adds
							// "Failed to cache row [3] ...", and all collected messages are thrown
							// together after the loop.
							if (checkConstraints) {
								errorBuffer.tx("Failed to cache row [").tx(rowsInCache + 1).tx("] ").tx(NameUtil.Ag(e3)).tx(System.Environment.NewLine);
							} else {
								throw e3;
							}
						}
						hasRow = localRes.MoveNext();
					}
					rowsInCache += 1;
					RowLimiter.E(pProp, 1);
				}
				if (errorBuffer.f() > 0) {
					throw new System.Exception(errorBuffer.ToString());
				}
				transactionCommitted = false;
				rowsCached = rowsInCache;
			}
			catch (System.Exception ex) {
				System.Exception thisEx = ex;

				// The rows-affected count is added to the message only when values.q() holds and
				// at least one row was processed.
				if (rowsInCache > 0 && values.q()) {
					thisEx = new System.Exception(NameUtil.Ag(ex) + " Cache update affected: " + rowsInCache + ".");
				}
				m_connectionProperties.Log("Cache failed: " + NameUtil.Ag(thisEx), 0);
				transactionCommitted = true;
				throw thisEx;
			}
			finally
			{
				try
				{
					// On failure an initialized batch is rolled back, its staging table dropped
					// when Succeeded is set, and its resources closed. On success any batch is
					// merged into the target. In both cases ber is cleared so the next call starts
					// without a batch.
					if (transactionCommitted) {
						// An error occurred: roll back the batch and drop its staging table.
						if (m_connectionProperties.GetCacheDatabase().cacheDatabase.ber != null && m_connectionProperties.GetCacheDatabase().cacheDatabase.ber.Initialized) {
							m_connectionProperties.GetCacheDatabase().cacheDatabase.ber.Rollback();
							if (m_connectionProperties.GetCacheDatabase().cacheDatabase.ber.Succeeded) {
								m_connectionProperties.GetCacheDatabase().cacheDatabase.ber.DropTable(m_connectionProperties.GetCacheDatabase().cacheDatabase.ber.StagingTable);
							}
							m_connectionProperties.GetCacheDatabase().cacheDatabase.ber.CloseResources();
							m_connectionProperties.GetCacheDatabase().cacheDatabase.ber = null;
						}
					} else 
					{
						if (m_connectionProperties.GetCacheDatabase().cacheDatabase.ber != null) 
						{
							m_connectionProperties.GetCacheDatabase().cacheDatabase.ber.MergeIntoTarget(false);
							m_connectionProperties.GetCacheDatabase().cacheDatabase.ber = null;
						}
					}
				}
				finally
				{
					// EndCache receives true on success and false after an error, and runs even if
					// the batch cleanup throws.
					pDatabase.EndCache(!transactionCommitted);
				}
				
				localRes.Close();
			}
			return new CacheResult(rowsCached);
		}
		

		/// <summary>
		/// An AutoCacheStatement is set to cache level 1 before execution, and the mode goes to
		/// SetOffset.
		/// </summary>
		private IRecordCursor CreateResult(String pQueryText, QueryParameters pQueryArgs, int pQueryMode) {

			StatementBase reader = (new CommandFactory()).FL(this.m_connectionProperties, 1, pQueryText);
			if (reader is AutoCacheStatement) {
				((AutoCacheStatement)reader).SetCacheLevel(1);
			}
			reader.SetOffset(pQueryMode);
			IRecordCursor res = reader.Execute(pQueryArgs);
			return res;
		}

		private CacheScope GetTableScope(string path, IRecordCursor results)
		{
			CacheScope publicKeysToCache;
			// A cached result supplies its scope directly. Otherwise the query text is parsed,
			// rewritten when its T() part reports K(), given a SchemaUpdater built from the
			// result's columns, and its K() is returned.
			if (results is CachedResultBase) {
				publicKeysToCache = ((CachedResultBase)results).GetConnection();
			}
			else {
				CommandText columnMetadata = CommandText.r(path);
				if (columnMetadata.T() != null && columnMetadata.T().K()) {
					columnMetadata = SqlQueryRewriter.RewriteQuery(columnMetadata, results);
				}
				SchemaUpdater cacheObject = new SchemaUpdater(m_connectionProperties, null, new ScriptText(results.GetColumns()));
				columnMetadata.K().Rt(cacheObject);
				publicKeysToCache = columnMetadata.K();
			}
			return publicKeysToCache;
		}

		private CacheDbType GetCacheDbType()
		{
			string valueDBTYPE = m_connectionProperties.GetSetting("cachedbtype");
			// An unset cachedbtype, or "Generic", maps to CacheDbType.bi; names are matched with
			// ColumnDefinitionBuilder.W, and an unrecognized name throws ConnectionException.
			CacheDbType dbType = CacheDbType.bi;
			CacheDbType res;
			if (valueDBTYPE == null || valueDBTYPE.Length <= 0) 
			{
				res = dbType;
			}
			else 
			{
				if (ColumnDefinitionBuilder.W(valueDBTYPE, "MySQL")) {
					res = CacheDbType.br;
				}
				else if (ColumnDefinitionBuilder.W(valueDBTYPE, "SQLServer")) {
					res = CacheDbType.bF;
				}
				else if (ColumnDefinitionBuilder.W(valueDBTYPE, "Oracle")) {
					res = CacheDbType.bx;
				}
				else if (ColumnDefinitionBuilder.W(valueDBTYPE, "PostgreSQL")) {
					res = CacheDbType.bC;
				}
				else if (ColumnDefinitionBuilder.W(valueDBTYPE, "Generic")) {
					res = CacheDbType.bi;
				}
				else {
					throw CacheErrors.W("ConnectionException", "The value for Cache DB Type was not recognized: [{0}]. Possible values are 'MySQL', 'SQLServer', 'Oracle', and 'Generic'.", new object[]{valueDBTYPE});
				}
			}
			return res;
		}

		/// <summary>
		/// Get-or-create under the shared lock with a lower-cased key, so keys differing only in
		/// case share one store, which is built from the first caller's connection.
		/// </summary>
		private static ContentCache GetServerSchemaCache(String nameUri, IDataSource connProperties)
		{
			String localNameUri = nameUri.ToLower();

			ContentCache cache;
			Monitor.Enter(locker);
			try
			{
				cache = cacheStores.Lookup(localNameUri);
				if (cache == null)
				{
					cache = new ContentCache(connProperties);
					cacheStores.Replace(localNameUri, cache);
				}
			}
			finally
			{
				Monitor.Exit(locker);
			}
			return cache;
		}

		/// <summary>
		/// Joins the global ConfigKey.BJd list with the view setting, adding a comma when needed,
		/// splits it with NameUtil.X, and compares each entry with name ignoring case. Example:
		/// "orders" plus view "Items" gives "orders,Items", and a name of "ITEMS" returns true.
		/// </summary>
		public static Boolean ShouldReplicateRecords(String name, String view)
		{
			string tables = ProviderBootstrap.Settings.W(ConfigKey.BJd);
			Boolean result = false;
			if (!(view == null || view.Equals(""))) {
				if (!tables.EndsWith(","))
				{
					tables += ",";
				}                  
				tables += view;
			}
			if (tables == null || tables.Equals(""))
			{
				result = false;
			}
			else
			{
				var arrayOfString = NameUtil.X(tables, true, ",");
				string[] strArray = arrayOfString;
				for (var index = 0; index < strArray.Length; ++index)
				{
					string str = strArray[index];
					if (str.ToLower().Equals(name.ToLower())) {
						result = true;
					}
				}
			}
			return result;
		}

		public string GetCacheSchema()
		{
			// Returns the raw cacheschema setting, which is passed as-is to each new session.
			string cacheSchemaName = m_connectionProperties.GetSetting("cacheschema");
			return cacheSchemaName;
		}
	}
}
