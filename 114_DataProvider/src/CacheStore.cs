/*
 * Keeps query results in a local SQLite cache and also holds timed, case-insensitive metadata
 * caches and a cached command that rewrites queries before running them. CacheStore instances are
 * kept per string key. A read goes through FetchResult, then Dispatch under a static lock, then
 * ReadFromCache, where EnsureCached decides whether the cached table can be reused or must be
 * loaded again by PopulateCache. Each cached table gets a CacheTimestamp entry, and
 * CacheExpiryMonitor polls these entries on a timer and drops expired tables through DropEntry.
 * When the last table is dropped, Reset closes the SQLite session. CachedSchema, CachedTable and
 * CachedQuery nest as schema, table and query levels; each level's age check can clear the levels
 * below it.
 */
using System;
using System.Data;
using System.Threading;
using System.IO;
using System.Runtime.CompilerServices;

namespace DataProvider {
	/// <summary>
	/// Owns one cache session plus a map from lower-cased table name to CacheTimestamp. All cache
	/// work (drop, read, populate) goes through Dispatch, which locks the static syncRoot, so work
	/// on every CacheStore instance in the process runs one call at a time. The session is created
	/// lazily by EnsureCached and set back to null by Reset. Entries and the session are meant to
	/// change together, and Reset clears both.
	/// </summary>
	internal class CacheStore {
    CacheExpiryMonitor timer;	

		/// <summary>
		/// While true, EnsureCached reads the lifetime from the cache database's query cache limit.
		/// SetTimeToLive clears it so that CacheTimeout is used instead.
		/// </summary>
		private bool timeout = true;
		private int CacheTimeout = -1;
		private TypedHashtable<string, CacheTimestamp> entries;
		/// <summary>
		/// Registry shared by all callers, keyed by the string passed to GetInstance and
		/// GetOrCreate. Access is guarded by locking the table itself, not syncRoot.
		/// </summary>
		private static TypedHashtable<string, CacheStore> instances = new TypedHashtable<string, CacheStore>();
    /// <summary>
    /// Static, so one lock covers every CacheStore instance, and GetKeys on one store waits for
    /// Dispatch on another.
    /// </summary>
    private static object syncRoot = new object();
    private CacheSession cacheSession = null;

		/// <summary>
		/// Private, so instances only come from GetOrCreate. The expiry monitor is built here but
		/// only starts ticking when AddEntry first records a table.
		/// </summary>
		private CacheStore() {
			this.entries = new TypedHashtable<string, CacheTimestamp>();
      timer = new CacheExpiryMonitor(this);
		}

		/// <summary>
		/// Looks up an existing store under the registry lock and never creates one. GetOrCreate is
		/// the method that adds stores.
		/// </summary>
		public static CacheStore GetInstance(string str) {
			TypedHashtable<string, CacheStore> sync;
			System.Threading.Monitor.Enter(sync = CacheStore.instances);
			try {
				return CacheStore.instances.Lookup(str);
			}
			finally {
				System.Threading.Monitor.Exit(sync);
			}
		}
	    /// <summary>
	    /// Fixes the lifetime passed to CacheTimestamp and IsExpiredAfter. A value of -1 makes both
	    /// treat entries as never expiring, so tables are reused and the monitor never drops them.
	    /// </summary>
	    public void SetTimeToLive(int a) {
		    CacheTimeout = a;
		    timeout = false;
	    }
		/// <summary>
		/// The existence check and the insert happen under one lock, so two threads asking for the
		/// same key get the same instance.
		/// </summary>
		public static CacheStore GetOrCreate(string str) {
			TypedHashtable<string, CacheStore> sync;
			System.Threading.Monitor.Enter(sync = CacheStore.instances);
			try {
				if (!CacheStore.instances.ContainsKey(str))
				{
					CacheStore val = new CacheStore();
					CacheStore.instances.Replace(str, val);
					return val;
				}
				else
				{
				    return CacheStore.instances.Lookup(str);
				}
			}
			finally {
				System.Threading.Monitor.Exit(sync);
			}
		}
		/// <summary>
		/// Called by the expiry monitor on its timer thread. Routing through Dispatch(1) takes
		/// syncRoot, so the drop cannot interleave with a read in progress. Any exception is
		/// swallowed so that the timer callback never throws.
		/// </summary>
		public void DropEntry(string schemaName) {
			try {
				Dispatch(1, schemaName);
			}
			catch (Exception e) {
			}
		}
		/// <summary>
		/// Copies the keys under syncRoot so the monitor can walk them without holding the lock.
		/// The copy can therefore miss drops that happen after it is taken.
		/// </summary>
		public string[] GetKeys() {
			ItemList<string> arr = new ItemList<string>();
			lock (syncRoot) {
				ItemEnumerator keys = this.entries.KeyList();
				while (keys.HasNext()) {
					arr.Add((string) keys.Next());
				}
			}
			return (string[]) arr.ToArray(typeof(string));	
		}
		/// <summary>
		/// Keys are stored lower-cased, so lookups ignore case. This method does not lock; inside
		/// Dispatch it runs under syncRoot, but from the monitor it does not.
		/// </summary>
		public CacheTimestamp GetEntry(string schemaName) {
			return this.entries.Lookup(schemaName.ToLower());
		}
		public IRecordCursor LoadResult(StatementBase query) {
			return this.FetchResult(0, query);
		}
		/// <summary>
		/// Returns null in two cases: when the query touches a column the native driver reports as
		/// uncached, and when the cache path produced no rows or failed while reading. Exceptions
		/// thrown while populating the cache are not caught here or in ReadFromCache.
		/// </summary>
		public IRecordCursor FetchResult(int ocm, StatementBase query) {
			if (HasUncachedColumns(query))
			{
				return null;
			}
			object schemaDoesExist = this.Dispatch(ocm, query);
			if (schemaDoesExist == null)
			{
				return null;
			}
			IRecordCursor rdr = (IRecordCursor) schemaDoesExist;
			return rdr;
		}

		/// <summary>
		/// Returns true as soon as any column name from the driver's uncached list matches a column
		/// of the query's table. A query with no table is never rejected.
		/// </summary>
		private bool HasUncachedColumns(StatementBase query) {
			SourceNode2 schemaTable = query.GetRequest().GetTable();
			if (schemaTable != null)
			{
				String[] matchCols = query.GetSession().GetNativeDriver().GetUncachedColumns();
				string[] colsArr = matchCols;
				int index = 0;
				while (index < colsArr.Length)
				{
					string col = colsArr[index];
					Collection<ColumnDefinition> foundParam = schemaTable.FindColumns(col, null);
					if (foundParam != null && foundParam.GetCount() > 0)
					{
						return true;
					}
					index++;
				}
			}
			return false;
		}
		public bool HasEntry(string schemaName) {
			return this.entries.ContainsKey(schemaName.ToLower());
		}
		/// <summary>
		/// Fills the cached table for the query and records an entry whose lifetime is cachehrs. It
		/// returns false when there is no session, when the query has no table, or when the load
		/// reports zero or fewer rows. In that last case the table is dropped again so that an
		/// empty table is never reused.
		/// </summary>
		private bool PopulateCache(int ocm, StatementBase query, int cachehrs) {
			CommandText srcTable;
			string sTableName, sDatabase;
			CommandText cSQL;
			QueryParameters cmdParams;
			IRecordCursor rdr;
			int rowsAffected;
			if (this.cacheSession == null)
			{
				return false;
			}
			srcTable = query.GetRequest();
			if (srcTable.GetTable() == null)
			{
				return false;
			}
			try {
				this.cacheSession.Open();
				sTableName = srcTable.GetTable().GetTableRef().GetName();
				sDatabase = srcTable.GetTable().GetTableRef().GetSchema();
				cSQL = null;
				cmdParams = null;
				// Any ocm other than 2 or 3 copies the whole source table. Modes 2 and 3 cache the
				// query's own body together with its arguments. Bracket quoting doubles "]", so a
				// table named a]b becomes [a]]b].
				if (ocm != 2 && ocm != 3)
				{
					string[] arr_7 = new string[5];
					arr_7[0] = "CACHE WITH TRUNCATE SELECT * FROM ";
					arr_7[1] = !NameUtil.IsNullOrEmpty(sDatabase) ? ("[" + sDatabase.Replace("]", "]]") + "].") : "";
					arr_7[2] = "[";
					arr_7[3] = sTableName.Replace("]", "]]");
					arr_7[4] = "]";
					cSQL = CommandText.Parse(String.Concat(arr_7));
				}
				else
				{
					cmdParams = query.GetArguments();
					cSQL = CommandText.Parse("CACHE " + SqlDialect2.CreateDefault().BuildTableReference(srcTable.GetBody()));
				}
				rdr = null;
				rowsAffected = 0;
				try {
					DatabaseCache cache = query.GetSession().GetCacheDatabase();
					// Mode 3 goes through CacheRows; every other mode goes through ExecuteCached.
					if (ocm == 3)
					{
						rdr = cache.CacheRows(null, this.cacheSession, cSQL.ToQuery(), cmdParams);
					}
					else
					{
						rdr = cache.ExecuteCached(null, this.cacheSession, cSQL.ToQuery(), cmdParams);
					}
					// The result index is taken as the row count loaded, and it decides below
					// whether the table is kept.
					rowsAffected = rdr.GetResultIndex();
				}
				finally {
					// The reader is closed before the count is checked, and close errors are
					// ignored so they cannot hide the load's outcome.
					if (rdr != null)
					{
						try {
							rdr.Close();
						}
						catch (Exception e) {
						}
					}
				}
				if (rowsAffected <= 0)
				{
					this.DropTable(sTableName);
					return false;
				}
				this.AddEntry(sTableName, cachehrs);
				return true;
			}
			finally {
				// The session is released on every path, including the early returns inside this
				// try.
				try {
					this.cacheSession.Release();
				}
				catch (Exception e) {
				}
			}
		}
		/// <summary>
		/// Storing with Replace overwrites an older timestamp for the same table. Start does
		/// nothing if the timer is already running.
		/// </summary>
		private void AddEntry(string tableName, int hrs) {
			this.entries.Replace(tableName.ToLower(), new CacheTimestamp(hrs));
			this.timer.Start();
		}
		/// <summary>
		/// Mode 1 drops the named table. Every other mode treats o as a StatementBase and reads
		/// through the cache. Both run under syncRoot.
		/// </summary>
		private object Dispatch(int ocm, object o) {
			object returnValue;
			string schemaName;
			lock (syncRoot) {
			switch (ocm) {
				case 1:
					schemaName = (string) o;
					this.DropTable(schemaName);
					return null;
				default:
					returnValue = this.ReadFromCache(ocm, o);
					return returnValue;
				}
			}
		}
		/// <summary>
		/// Calls EnsureCached outside the try, so population failures propagate to the caller. Only
		/// failures in the read phase, from opening the session to building the result, drop the
		/// table and yield null.
		/// </summary>
		private object ReadFromCache(int ocm, object o) {
			StatementBase inputQuery = (StatementBase) o;
			CommandText srcTable = inputQuery.GetRequest();
			string tableName = srcTable.GetTable().GetName();
			MongoConnection props = inputQuery.GetSession();
			if (this.EnsureCached(inputQuery, ocm) == false)
			{
				return null;
			}
			System.Data.IDataReader rdr = null;
			try {
				this.cacheSession.Open();
				// The query body is rendered in the SQLite dialect because the cache session is
				// SQLite, whatever the source dialect is.
				string i = SqlDialect2.ForName("Sqlite").BuildTableReference(srcTable.GetBody());
				rdr = this.cacheSession.ExecuteReader(i, (CommandBehavior) inputQuery.GetOffset(), inputQuery.GetArguments());
				ItemList<IPropertyBag> items = DatabaseCache.ReadRows(rdr, props);
				// Visits the query body with the reader's schema, after the rows have been read
				// and before the result set is built from that same body.
				DataReaderSchema innerSchemaRdr = new DataReaderSchema(props, rdr, tableName);
				srcTable.GetBody().Accept(innerSchemaRdr);
				if (items != null)
				{
					return new CachedResultSet(items, srcTable.GetBody(), props, inputQuery);
				}
			}
			catch (Exception ex) {
				this.DropTable(tableName);
			}
			finally {
				if (rdr != null)
				{
					rdr.Dispose();
				}
				if (this.cacheSession != null)
				{
					this.cacheSession.Release();
				}
			}
			return null;
		}
		/// <summary>
		/// Does nothing without a session, leaving entries as they are. If the DROP fails, Reset
		/// discards the whole cache, after which the RemoveKey and count checks run against an
		/// empty map.
		/// </summary>
		private void DropTable(string tableName) {
			if (this.cacheSession == null)
			{
				return;
			}
			if (this.entries.ContainsKey(tableName.ToLower()))
			{
				try {
					string dropsql = "DROP TABLE [" + tableName.Replace("]", "]]") + "]";
					this.cacheSession.RunCommand(dropsql, null);
				}
				catch (Exception ce) {
					this.Reset();
				}
				this.entries.RemoveKey(tableName.ToLower());
			}
			// Dropping the last table closes the session through Reset. With the default
			// ":memory:" location this also discards the database, and the next read creates a new
			// one.
			if (this.entries.ItemCount() <= 0)
			{
				this.Reset();
			}
		}

		/// <summary>
		/// Reuses a cached table only in mode 0, when an entry exists and IsExpiredAfter says it is
		/// still fresh. A stale entry is dropped first. Every other mode always repopulates, using
		/// the same lifetime for the new entry.
		/// </summary>
		private bool EnsureCached(StatementBase query, int ocm) {
			SourceNode2 srcTable = query.GetRequest().GetTable();
			MongoConnection props = query.GetSession();
			DatabaseCache cacheType = props.GetCacheDatabase();
			// Example: after SetTimeToLive(30), expirationMinutes is 30 no matter what the cache
			// database limit is. Before SetTimeToLive is called, the limit comes from
			// GetQueryCacheLimit.
			int expirationMinutes = this.timeout ? cacheType.GetQueryCacheLimit() : CacheTimeout;
			if (ocm == 0 && this.HasEntry(srcTable.GetName()))
			{
				CacheTimestamp lastCachedItem = this.GetEntry(srcTable.GetName());
				if (lastCachedItem.IsExpiredAfter(expirationMinutes) == false)
				{
					return true;
				}
				this.DropTable(srcTable.GetName());
			}
			// An unset or empty QueryCacheLocation setting falls back to an in-memory SQLite
			// database.
			string cacheLocation = props.GetSetting("QueryCacheLocation");
			if (!(cacheLocation != null && cacheLocation.Length > 0))
			{
				cacheLocation = ":memory:";
			}
			try {
				// The session is created once per store and then kept until Reset. A failure while
				// opening it clears the cache state and is reported as a ConnectionException.
				if (this.cacheSession == null)
				{
					this.cacheSession = new CacheSession("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + cacheLocation);
					this.cacheSession.SetDriver(props);
					this.cacheSession.Open();
          this.cacheSession.logger = props;
				}
			}
			catch (Exception csex) {
				this.Reset();
				throw CacheErrors.Create("ConnectionException", "Unable to establish a connection. The following drivers are supported with QueryCache: [{0}].", "Community.CsharpSqlite.SQLiteClient.SqliteConnection");
			}
			return PopulateCache(ocm, query, expirationMinutes);
		}
		/// <summary>
		/// Returns the store to its just-built state: no session, no timer, no entries. Close
		/// errors are ignored so that the rest of the reset always runs.
		/// </summary>
		private void Reset() {
			try {
				if (this.cacheSession != null)
				{
					this.cacheSession.Close();
				}
			}
			catch (Exception e) {
			}
			this.cacheSession = null;
			this.timer.Stop();
			this.entries.Clear();
		}
	}

	/// <summary>
	/// Drives expiry for one CacheStore. Once started, a thread-pool timer fires immediately and
	/// then every 15000 ms, and each tick drops any table whose entry reports IsExpired.
	/// </summary>
	internal sealed class CacheExpiryMonitor {
		private CacheStore store;
		private Timer timer = null;
		public CacheExpiryMonitor(CacheStore store) {
			this.store = store;
		}
		/// <summary>
		/// Idempotent: a running timer is kept as it is. After Stop, calling Start again creates a
		/// new timer.
		/// </summary>
		public void Start() {
			if (timer != null) {
				return;
			}
			timer = new Timer(new TimerCallback(this.OnTick), null, 0, 15000);
		}
		/// <summary>
		/// Works from a key snapshot and drops each expired table separately through DropEntry. One
		/// failed drop therefore does not stop the remaining keys from being checked.
		/// </summary>
		private void CheckExpired() {
			string[] schemas = this.store.GetKeys();
			string[] keys = schemas;
			int index = 0;
			while (index < keys.Length)
			{
				string s = keys[index];
				CacheTimestamp item = this.store.GetEntry(s);
				// GetEntry returns null for a key that has already been dropped; such a key is
				// skipped. The key snapshot can go stale between ticks.
				if (item != null && item.IsExpired())
				{
					this.store.DropEntry(s);
				}
				index++;
			}
		}
		/// <summary>
		/// Disposes and forgets the timer, so that a later Start can run again.
		/// </summary>
		public void Stop() {
			if (timer != null) {
				timer.Dispose();
			}
			timer = null;
		}
		private void OnTick(object state) {
			this.CheckExpired();
		}
	}
	
	/// <summary>
	/// Records the time of creation and a lifetime. An entry counts as expired once the elapsed
	/// Clock.Now() difference is more than lifetime times 1000. A lifetime of -1 means it never
	/// expires.
	/// </summary>
	internal class CacheTimestamp {
	    private long createdAt;
	    private int lifetime;
	    
		public CacheTimestamp(int num_hrs) {
		    createdAt = Clock.Now();
		    lifetime = num_hrs;
		}
		/// <summary>
		/// Uses the lifetime stored when the table was cached. The expiry monitor relies on this
		/// check.
		/// </summary>
		public bool IsExpired() {
		    if (lifetime == -1)
		    {
		        return false;
		    }
		    long ts = Clock.Now();
		    // Example: with a lifetime of 30, the entry expires once more than 30000 Clock units
		    // have passed since creation.
		    return ts - createdAt > lifetime * 1000;
		}
		/// <summary>
		/// Same test, but against a lifetime given by the caller. EnsureCached uses this form so
		/// that the current setting applies, not the value stored when the entry was created.
		/// </summary>
		public bool IsExpiredAfter(int expirationMinutes) {
		    if (expirationMinutes == -1)
		    {
		        return false;
		    }
		    long ts = Clock.Now();
		    return ts - createdAt > expirationMinutes * 1000;
		}
	}
	
	/// <summary>
	/// Base for the nested metadata caches. It stores an upper-cased key, the data source used to
	/// build child items, and the creation time. IsOlderThan treats a negative creation time as
	/// never old.
	/// </summary>
	internal abstract class TimedCacheItem {
		protected internal string key;
	    private long createdAt;
		protected internal IDataSource database;
		protected internal TimedCacheItem(IDataSource a) {
			this.database = a;
		    this.createdAt = Clock.Now();
		}
		public bool IsOlderThan(int expirationMinutes) {
		    if (this.createdAt < 0) {
		        return false;
		    }
		    long span = Clock.Now() - this.createdAt;
		    return span > expirationMinutes * 1000;
		}
	}
	
	/// <summary>
	/// Caches the table list for one data source. state is 0 until set, 1 after stale clearing, 2
	/// after a partial load, and 3 once the full list is known. Only a full, fresh list is handed
	/// out by GetTableNames.
	/// </summary>
	internal sealed class CachedSchema : TimedCacheItem {
		private int state;
		private ItemList<CachedTable> tables;
		public CachedSchema(IDataSource ctx) : base(ctx) {		    
			this.tables = new ItemList<CachedTable>();
		}
		/// <summary>
		/// If the schema itself is too old, all tables go. Otherwise each table clears its own
		/// stale data. Either way the full list is no longer trusted, so state drops to 1.
		/// </summary>
		public void ClearStaleTables(int expirationMinutes) {
			if (this.IsOlderThan(expirationMinutes))
			{				
				this.tables.Clear();
			}
			else
			{
				for (int index = 0; index < this.tables.GetCount(); index++)
				{
					this.tables.GetAt(index).ClearStaleQueries(expirationMinutes);
				}
			}
			this.state = 1;
		}
		public ItemList<CachedTable> GetTables() {
			return this.tables;
		}
		/// <summary>
		/// Returns null instead of an empty array, so a caller cannot tell "no tables" apart from
		/// "not loaded" and has to reload in both cases.
		/// </summary>
		public string[] GetTableNames(int expirationMinutes) {
			if (!this.IsOlderThan(expirationMinutes) && this.state == 3)
			{
				ItemList<string> arrDataInfo = new ItemList<string>();
				for (int i = 0; i < this.tables.GetCount(); i += 1)
				{
					arrDataInfo.Add(this.tables.GetAt(i).GetName());
				}
				return arrDataInfo.GetCount() == 0 ? null : arrDataInfo.ToArray();
			}
			return null;
		}
		/// <summary>
		/// Matches on keys, which are upper-cased names, so comparison ignores case. A null item or
		/// a null key gives -1.
		/// </summary>
		public int IndexOfTable(CachedTable value) {
			if (value == null)
			{
				return -1;
			}
			if (value.key == null)
			{
				return -1;
			}
			int i = 0;
			while (i < this.tables.GetCount())
			{
				if (value.key.Equals(this.tables.GetAt(i).key))
				{
					return i;
				}
				i += 1;
			}
			return -1;
		}
		/// <summary>
		/// Builds a temporary CachedTable only to get its upper-cased key for the search.
		/// </summary>
		public CachedTable FindTable(string name) {
			int index = IndexOfTable(new CachedTable(name, this.database));
			if (index > -1)
			{
				return this.tables.GetAt(index);
			}
			return null;
		}
		/// <summary>
		/// A partial load (non-null match) never downgrades a list that is already complete.
		/// </summary>
		public void MarkLoaded(string sMatchValue) {
			if (this.state != 3) {				
				this.state = sMatchValue == null ? 3 : 2;
			}
		}
		public int GetState() {
			return this.state;
		}
		/// <summary>
		/// Replaces the table list wholesale and marks it complete, so later table lookups and
		/// GetTableNames trust it.
		/// </summary>
		public void LoadTables(string[] sTables) {
			this.tables.Clear();
			this.state = 3;
			for (int index = 0; index < sTables.Length; index += 1)
			{
				this.tables.Add(new CachedTable(sTables[index], this.database));
			}
		}
		/// <summary>
		/// A table with the same name replaces the existing object in place, which discards that
		/// table's cached queries. New names are appended.
		/// </summary>
		public CachedTable AddTable(string tableName) {
		    CachedTable obj = new CachedTable(tableName, this.database);
			int y = IndexOfTable(obj);
			if (y > -1)
			{
				this.tables.SetAt(y, obj);
			}
			else
			{
				this.tables.Add(obj);
			}
			return obj;
		}
	}
	
	/// <summary>
	/// Caches query definitions for one table, keyed by the upper-cased table name. Its state field
	/// uses the same values as in CachedSchema.
	/// </summary>
	internal sealed class CachedTable : TimedCacheItem {
		private int state;
		private string name;
		private ItemList<CachedQuery> queries;
		public CachedTable(string tableName, IDataSource ctx) : base(ctx) {
			this.name = tableName;
			this.key = tableName.ToUpper();
			this.queries = new ItemList<CachedQuery>();
		}
		/// <summary>
		/// Same cascade as in CachedSchema, one level down: an old table clears all its queries;
		/// otherwise each query clears its own stale categories.
		/// </summary>
		public void ClearStaleQueries(int expirationMinutes) {
			if (this.IsOlderThan(expirationMinutes))
			{
				this.queries.Clear();
			}
			else
			{
				for (int index = 0; index < this.queries.GetCount(); index += 1)
				{
					this.queries.GetAt(index).ClearExpired(expirationMinutes);	
				}
			}
			this.state = 1;			
		}
		public string GetName() {
			return this.name;
		}
		public ItemList<CachedQuery> GetQueries() {
			return this.queries;
		}
		/// <summary>
		/// The match value is upper-cased before comparing to each stored key, so lookups ignore
		/// case.
		/// </summary>
		public int IndexOfQuery(string matchValue) {
			if (matchValue == null)
			{
				return -1;
			}
			for (int i = 0; i < this.queries.GetCount(); i += 1)
			{
				if (matchValue.ToUpper().Equals(this.queries.GetAt(i).key))
				{
					return i;
				}
			}
			return -1;
		}
		public void MarkQueriesLoaded(string sMatchValue) {
			if (this.state != 3) {				
				this.state = sMatchValue == null ? 3 : 2;
			}
		}
		public int GetState() {
			return this.state;
		}
		public CachedQuery FindQuery(string matchValue) {
			int index = IndexOfQuery(matchValue);
			if (index > -1)
			{
				return this.queries.GetAt(index);
			}
			return null;
		}
		/// <summary>
		/// Returns definitions only while the table is fresh and its list is complete. Otherwise it
		/// returns null, which tells the caller to reload.
		/// </summary>
		internal ItemList<SchemaInfo> GetQueryDefinitions(int expirationMinutes) {
			if (this.IsOlderThan(expirationMinutes) || this.state != 3)
			{
				return null;
			}
			ItemList<SchemaInfo> arrParamInfo = new ItemList<SchemaInfo>();
			for (int i = 0; i < this.queries.GetCount(); i += 1)
			{
				arrParamInfo.Add(this.queries.GetAt(i).GetDefinition());
			}
			return arrParamInfo;
		}
		public void LoadQueries(SchemaInfo[] sParamInfo) {
			this.queries.Clear();
			this.state = 3;
			for (int index = 0; index < sParamInfo.Length; index += 1)
			{
				this.queries.Add(new CachedQuery(sParamInfo[index], this.database));
			}
		}
		/// <summary>
		/// The new query is built from the raw name, so a null name gets the database name as its
		/// key. The search below applies the same default, which keeps replacement working for null
		/// names. Adding a single query marks the list partial unless it was already complete.
		/// </summary>
		public CachedQuery AddQuery(string cataName) {
			int index = -1;
			CachedQuery thisObj = new CachedQuery(new SchemaInfo(this.name, cataName, null), this.database);
			if (cataName == null)
			{
				cataName = this.database.GetDatabaseName();
			}
			cataName = cataName.ToUpper();
			for (int i = 0; i < this.queries.GetCount(); i += 1)
			{
				if (cataName.Equals(this.queries.GetAt(i).key))
				{
					index = i;
					break;
				}
			}
			if (this.state != 3)
			{
				this.state = 2;
			}
			if (index >= 0)
			{
				this.queries.SetAt(index, thisObj);
			}
			else
			{
				this.queries.Add(thisObj);
			}
			return thisObj;
		}
	}
	
	/// <summary>
	/// Caches three separate categories for one query: columns, indexes and constraints. Each
	/// category has its own state (1 unknown, 2 partial, 3 complete), name map, set of names known
	/// to be missing, and load time. A lookup can therefore return a list, an empty list meaning
	/// "known absent", or null meaning "not known; fetch".
	/// </summary>
	internal sealed class CachedQuery : TimedCacheItem {
		private SchemaInfo definition;
		private int columnState;
		private int indexState;
		private int constraintState;
		private TypedHashtable<string, string> missingColumns;
		private TypedHashtable<string, string> missingIndexes;
		private TypedHashtable<string, string> missingConstraints;
		private long columnsLoadedAt = 0L;
		private long indexesLoadedAt = 0L;
		private long constraintsLoadedAt = 0L;
		public TypedHashtable<string, TableInfo> columns;
		public TypedHashtable<string, TableInfo> indexes;
		public TypedHashtable<string, ProcedureInfo> constraints;
		public CachedQuery(SchemaInfo paramInfo, IDataSource ctx) : base(ctx) {
			this.definition = paramInfo;
			if (paramInfo.GetName() == null)
			{
				this.key = this.database.GetDatabaseName().ToUpper();
			}
			else
			{
				this.key = paramInfo.GetName().ToUpper();
			}
			this.columnState = 1;
			this.indexState = 1;
			this.constraintState = 1;
			this.columns = new TypedHashtable<string, TableInfo>();
			this.indexes = new TypedHashtable<string, TableInfo>();
			this.constraints = new TypedHashtable<string, ProcedureInfo>();
			this.missingColumns = new TypedHashtable<string, string>();
			this.missingIndexes = new TypedHashtable<string, string>();
			this.missingConstraints = new TypedHashtable<string, string>();
		}
		/// <summary>
		/// Each stale category is emptied and set back to unknown. The load time is left unchanged,
		/// so the category keeps reading as stale until a new Add call. The missing-name sets are
		/// not touched here.
		/// </summary>
		public void ClearExpired(int expirationMinutes) {
			if (this.IsStale(this.columnsLoadedAt, expirationMinutes))
			{
				this.columnState = 1;
				this.columns.Clear();
				this.columnState = 1;
			}
			if (this.IsStale(this.indexesLoadedAt, expirationMinutes))
			{
				this.indexState = 1;
				this.indexes.Clear();
				this.indexState = 1;
			}
			if (this.IsStale(this.constraintsLoadedAt, expirationMinutes))
			{
				this.constraintState = 1;
				this.constraints.Clear();
				this.constraintState = 1;
			}
		}
		public SchemaInfo GetDefinition() {
			return this.definition;
		}
		/// <summary>
		/// Unlike the table and schema levels, this sets the state directly and can change it from
		/// complete to partial.
		/// </summary>
		public void MarkColumnsLoaded(string sMatchValue) {
			this.columnState = sMatchValue == null ? 3 : 2;
		}
		/// <summary>
		/// Stamps the load time first, then stores each item under its upper-cased name,
		/// overwriting duplicates. If a name was requested and is still absent after the add, it is
		/// recorded as missing. Example: AddColumns("id", empty) makes GetColumns("ID", m) return
		/// an empty list instead of null.
		/// </summary>
		public void AddColumns(string effectiveColumnName, TableInfo[] colInfo) {
			this.columnsLoadedAt = Clock.Now();
			for (int index = 0; index < colInfo.Length; index += 1)
			{
				string coln = colInfo[index].GetName().ToUpper();
				if (this.columns.ContainsKey(coln))
				{
					this.columns.RemoveKey(coln);
					this.columns.Replace(coln, colInfo[index]);
				}
				else
				{
					this.columns.Replace(coln, colInfo[index]);
				}
			}
			if (effectiveColumnName != null)
			{
				if (!this.columns.ContainsKey(effectiveColumnName.ToUpper()))
				{
					this.missingColumns.Replace(effectiveColumnName.ToUpper(), effectiveColumnName);
				}
				else
				{
					this.missingColumns.RemoveKey(effectiveColumnName.ToUpper());
				}
			}
		}
		/// <summary>
		/// Order matters. Staleness is checked first and gives null. A full request needs a
		/// complete state. A named request checks, in this order, the missing set, the map, and the
		/// complete state. A load time still at 0 makes the elapsed time the whole Clock.Now()
		/// value.
		/// </summary>
		public ItemList<TableInfo> GetColumns(string matchColumnName, int expirationMinutes) {
			if (this.IsStale(this.columnsLoadedAt, expirationMinutes))
			{
				return null;
			}
			if (matchColumnName == null)
			{
				if (this.columnState == 3)
				{
					ItemEnumerator keys = this.columns.KeyList();
					ItemList<TableInfo> arr = new ItemList<TableInfo>();
					while (keys.HasNext())
					{
						string key = (string) keys.Next();
						arr.Add(this.columns.Lookup(key));
					}
					return arr;
				}
				return null;
			}
			matchColumnName = matchColumnName.ToUpper();
			if (this.missingColumns.ContainsKey(matchColumnName))
			{
				return new ItemList<TableInfo>();
			}
			if (this.columns.ContainsKey(matchColumnName))
			{
				ItemList<TableInfo> arr = new ItemList<TableInfo>();
				arr.Add(this.columns.Lookup(matchColumnName));
				return arr;
			}
			if (this.columnState == 3)
			{
				return new ItemList<TableInfo>();
			}
			return null;
		}
		public void MarkIndexesLoaded(string sMatchValue) {
			this.indexState = sMatchValue == null ? 3 : 2;
		}
		/// <summary>
		/// Index version of AddColumns, with the same stamping, overwrite and missing-name rules.
		/// </summary>
		public void AddIndexes(string effectiveColumnName, TableInfo[] colInfo) {
			this.indexesLoadedAt = Clock.Now();
			for (int index = 0; index < colInfo.Length; index += 1)
			{
				string coln = colInfo[index].GetName().ToUpper();
				if (this.indexes.ContainsKey(coln))
				{
					this.indexes.RemoveKey(coln);
					this.indexes.Replace(coln, colInfo[index]);
				}
				else
				{
					this.indexes.Replace(coln, colInfo[index]);
				}
			}
			if (effectiveColumnName != null)
			{
				if (!this.indexes.ContainsKey(effectiveColumnName.ToUpper()))
				{
					this.missingIndexes.Replace(effectiveColumnName.ToUpper(), effectiveColumnName);
				}
				else
				{
					this.missingIndexes.RemoveKey(effectiveColumnName.ToUpper());
				}
			}
		}
		/// <summary>
		/// Index version of GetColumns, with the same order: staleness, missing names, found names,
		/// then the complete state.
		/// </summary>
		public ItemList<TableInfo> GetIndexes(string matchColumnName, int expirationMinutes) {
			if (this.IsStale(this.indexesLoadedAt, expirationMinutes))
			{
				return null;
			}
			if (matchColumnName == null)
			{
				if (this.indexState == 3)
				{
					ItemEnumerator keys = this.indexes.KeyList();
					ItemList<TableInfo> arr = new ItemList<TableInfo>();
					while (keys.HasNext())
					{
						string key = (string) keys.Next();
						arr.Add(this.indexes.Lookup(key));
					}
					return arr;
				}
				return null;
			}
			matchColumnName = matchColumnName.ToUpper();
			if (this.missingIndexes.ContainsKey(matchColumnName))
			{
				return new ItemList<TableInfo>();
			}
			if (this.indexes.ContainsKey(matchColumnName))
			{
				ItemList<TableInfo> arr = new ItemList<TableInfo>();
				arr.Add(this.indexes.Lookup(matchColumnName));
				return arr;
			}
			if (this.indexState == 3)
			{
				return new ItemList<TableInfo>();
			}
			return null;
		}
		public void MarkConstraintsLoaded(string sMatchValue) {
			this.constraintState = sMatchValue == null ? 3 : 2;
		}
		/// <summary>
		/// Constraint version of AddColumns, with the same stamping, overwrite and missing-name
		/// rules.
		/// </summary>
		public void AddConstraints(string effectiveColumnName, ProcedureInfo[] colInfo) {
			this.constraintsLoadedAt = Clock.Now();
			for (int index = 0; index < colInfo.Length; index += 1)
			{
				string coln = colInfo[index].GetName().ToUpper();
				if (this.constraints.ContainsKey(coln))
				{
					this.constraints.RemoveKey(coln);
					this.constraints.Replace(coln, colInfo[index]);
				}
				else
				{
					this.constraints.Replace(coln, colInfo[index]);
				}
			}
			if (effectiveColumnName != null)
			{
				if (!this.constraints.ContainsKey(effectiveColumnName.ToUpper()))
				{
					this.missingConstraints.Replace(effectiveColumnName.ToUpper(), effectiveColumnName);
				}
				else
				{
					this.missingConstraints.RemoveKey(effectiveColumnName.ToUpper());
				}
			}
		}
		/// <summary>
		/// Constraint version of GetColumns, with the same null and empty-list meanings.
		/// </summary>
		public ItemList<ProcedureInfo> GetConstraints(string matchColumnName, int expirationMinutes) {
			if (this.IsStale(this.constraintsLoadedAt, expirationMinutes))
			{
				return null;
			}
			if (matchColumnName == null)
			{
				if (this.constraintState == 3)
				{
					ItemEnumerator keys = this.constraints.KeyList();
					ItemList<ProcedureInfo> arr = new ItemList<ProcedureInfo>();
					while (keys.HasNext())
					{
						string key = (string) keys.Next();
						arr.Add(this.constraints.Lookup(key));
					}
					return arr;
				}
				return null;
			}
			matchColumnName = matchColumnName.ToUpper();
			if (this.missingConstraints.ContainsKey(matchColumnName))
			{
				return new ItemList<ProcedureInfo>();
			}
			if (this.constraints.ContainsKey(matchColumnName))
			{
				ItemList<ProcedureInfo> arr = new ItemList<ProcedureInfo>();
				arr.Add(this.constraints.Lookup(matchColumnName));
				return arr;
			}
			if (this.constraintState == 3)
			{
				return new ItemList<ProcedureInfo>();
			}
			return null;
		}
		/// <summary>
		/// A negative time never counts as stale. Otherwise the elapsed Clock.Now() difference is
		/// compared with num_hrs times 1000, the same scale CacheTimestamp uses.
		/// </summary>
		private bool IsStale(long data, int num_hrs) {
			if (data < 0)
			{
				return false;
			}
			long ts = Clock.Now() - data;
			return ts > num_hrs * 1000;
		}
	}

	/// <summary>
	/// Runs a statement against a cache driver. Statements without a table run as given. Statements
	/// with a table are rewritten through a chain of clone-and-transform steps, and the result is
	/// wrapped so that its columns describe the original query's columns.
	/// </summary>
	internal class CachedCommand : StatementBase {
		private CacheOptions innerType;
		private Database datasource;
		private Database overrideDatabase;
		private CommandText rewrittenRequest;
		private TypedHashtable<string, ScriptText> columnMap;
		private static readonly string[] Supported_JSON_Functions = new string[]{"JSON_EXTRACT", "JSON_AVG", "JSON_COUNT", "JSON_MAX", "JSON_MIN", "JSON_SUM"};
		/// <summary>
		/// Resolves no functions or tables. It lets the binder pass unknown names through, and it
		/// is the only source of the JSON-function test.
		/// </summary>
		private readonly CacheProviderBase stubCatalog = new CachedCommand.NullFunctionResolver();
		
		/// <summary>
		/// Empty resolver: every lookup returns null and Register ignores its input.
		/// IsNonJsonFunction is false only for a name in Supported_JSON_Functions, compared
		/// ignoring case.
		/// </summary>
		internal sealed class NullFunctionResolver : CacheProviderBase {
			public IRowStatus ResolveFunction(string str) {
				IRowStatus ret = null;
				return ret;
			}
			public IRowStatus ResolveTable(string str) {
				IRowStatus ret = null;
				return ret;
			}
			public void Register(IRowStatus r) {
			}
			public bool IsNonJsonFunction(string schemaname, string cmdtxt) {
				int index = 0;
				while (index < CachedCommand.Supported_JSON_Functions.Length)
				{
					if (NameUtil.EqualsIgnoreCase(cmdtxt, CachedCommand.Supported_JSON_Functions[index]))
					{
						return false;
					}
					index++;
				}
				return true;
			}
		}

		/// <summary>
		/// Maps the alias of each supported JSON function column in a select to a
		/// JsonFunctionContext, so that SchemaUpdater can resolve those columns by name.
		/// </summary>
		internal sealed class ResultMapper : ColumnCacheBase {
			private MongoConnection connection;
			private TypedHashtable<string, IContextProvider> functions;
			public ResultMapper(MongoConnection conn) {
				connection = conn;
				functions = new TypedHashtable<string, IContextProvider>();
			}
			/// <summary>
			/// Clears earlier mappings first, so one mapper reflects only the last statement. A
			/// later column with the same normalized alias replaces an earlier one.
			/// </summary>
			public void MapResults(SelectStatement statement) {
				functions.Clear();
				Collection<ColumnDefinition> columns = statement.GetColumns();
				int count = columns.GetCount();
				for (int index = 0; index < count; index++)
				{
					if (columns.GetAt(index) is ColumnExpression2)
					{
						ColumnExpression2 function = (ColumnExpression2) columns.GetAt(index);
						string name = function.GetName();
						for (int fn = 0; fn < CachedCommand.Supported_JSON_Functions.Length; fn++)
						{
							if (NameUtil.EqualsIgnoreCase(name, CachedCommand.Supported_JSON_Functions[fn]))
							{
								string key = NameUtil.NormalizeKey(function.GetAlias());
								JsonFunctionContext context = JsonFunctionContext.Create(connection, (CacheScope) statement, function, statement.GetTableSources(), null, null);
								functions.Replace(key, (IContextProvider) context);
							}
						}
					}
				}
			}
			public IContextProvider FindMapped(string name) {
				string key = NameUtil.NormalizeKey(name);
				if (functions.ContainsKey(key))
				{
					return functions.Lookup(key);
				}
				return null;
			}
			public SqlValue ResolveTableMapping(string name) {
				SqlValue ret = null;
				return ret;
			}
		}
		
		public CachedCommand() {
		}
		public void SetOverrideSession(Database a) {
			this.overrideDatabase = a;
		}
		/// <summary>
		/// Disconnects only the driver this command created; an override database set by the caller
		/// is left open.
		/// </summary>
		public override void Release() {
			if (this.datasource != null)
			{
				this.datasource.Disconnect();
			}
			this.datasource = null;
			base.Release();
		}
		/// <summary>
		/// Builds the map once per command and then reuses it, even when it is empty. Missing
		/// catalog and schema names come from the session settings. Tables for which the database
		/// returns no columns are left out.
		/// </summary>
		protected internal override TypedHashtable<string, ScriptText> GetColumnMap() {
			if (this.columnMap != null)
			{
				return this.columnMap;
			}
			TypedHashtable<string, ScriptText> res = new TypedHashtable<string, ScriptText>();
			Collection<TableRef> relations = RelationChecker.GetRelations(Request.GetBody());
			Enumerator2<TableRef> enumerator = relations.Enumerate();
			try
			{
				while (enumerator.MoveNext())
				{
					TableRef rel = enumerator.Current;
					string catName = rel.GetCatalog();
					string schemaName = rel.GetSchema();
					string tableName = rel.GetName();
					if (catName == null)
					{
						catName = Session.GetSetting("cachecatalog");
					}
					if (schemaName == null)
					{
						schemaName = Session.GetSetting("cacheschema");
					}
					ColumnInfo[] colInfo = this.GetDatabase().GetColumns(catName, schemaName, tableName);
					if (colInfo != null && colInfo.Length > 0)
					{
						res.Replace(rel.GetName().ToLower(), new ScriptText(colInfo));
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
			this.columnMap = res;
			return this.columnMap;
		}
		protected internal override void ValidateQuery() {
			if (this.Request == null)
			{
				throw CacheErrors.Create("ExecutionException", "Invalid query [{0}].", "<NULL>");
			}
			if (this.Request.GetBody() == null)
			{
				throw CacheErrors.Create("ExecutionException", "Invalid query [{0}].", this.Request.GetSql());
			}
		}
		/// <summary>
		/// A driver is created only when no override is set and none exists yet, so repeated
		/// prepares reuse the same connection.
		/// </summary>
		protected internal override void PrepareCache() {
			this.innerType = Session.GetConnectionInfo();
			if (this.overrideDatabase == null && this.datasource == null)
			{
				this.datasource = Session.CreateCacheDriver(true);
				this.datasource.PrepareConnection();
			}
		}
		protected internal override IRecordCursor CreateResult() {
			if (this.Request.GetTable() == null)
			{
				return this.ExecuteDirect();
			}
			else
			{
				return this.ExecuteRewritten();
			}
		}
		/// <summary>
		/// After base processing, registers a CommandContext carrying the cache key, the request
		/// and this result as the session's event sink.
		/// </summary>
		protected internal override IRecordCursor ProcessResult(IRecordCursor rdr) {
			rdr = base.ProcessResult(rdr);
			CommandContext nestMapCatalog = new CommandContext(Session, this.ComputeCacheKey(), this.Request);
			nestMapCatalog.SetPreCommand(rdr);
			Session.SetEventSink(nestMapCatalog);
			return rdr;
		}
		private IRecordCursor ExecuteDirect() {
			IRecordCursor rdr = this.GetDatabase().ExecuteQuery(new CommandRequest(this.Request, this.ExecutionMode), this.Arguments, this.Offset);
			return rdr;
		}
		/// <summary>
		/// Each rewrite step returns a separate object, so rewrittenRequest keeps the aliased form
		/// and is what the output mapping is built from. The name normalization and cache-schema
		/// steps apply only to the SQL that is actually executed.
		/// </summary>
		private IRecordCursor ExecuteRewritten() {
			this.GetColumnMap();
			if (this.columnMap == null || this.columnMap.ItemCount() == 0)
			{
				throw CacheErrors.Create("ExecutionException", "Unable to get schema.");
			}
			this.rewrittenRequest = SqlQueryRewriter.RewriteWithAliases(this.Request, this.columnMap, null);
			CommandText ntable = ApplyBinder(this.rewrittenRequest, this.stubCatalog);
			ntable = NormalizeColumnNames(ntable, this.innerType.MaxNameLength, this.innerType.PreserveCase);
			ntable = ApplyCacheSchema(ntable, Session.GetSetting("cacheschema"));
			IRecordCursor rdr = this.GetDatabase().ExecuteQuery(new CommandRequest(ntable, 1), this.Arguments, this.Offset);
			CacheScope jt = BuildResultMapping((SelectStatement) this.rewrittenRequest.GetBody(), rdr.GetColumns());
			return new MappedRecordCursor(rdr, jt, Session);
		}
		/// <summary>
		/// Requires one result column per select column; otherwise the query is reported invalid.
		/// The first pass rebuilds each column as a source mapping tied to a resolved table name or
		/// to the driver's reported name and label. JSON function columns are kept, with the table
		/// of their first argument resolved.
		/// </summary>
		private CacheScope BuildResultMapping(SelectStatement schemaTable, ColumnInfo[] actColInfo) {
			if (actColInfo != null && schemaTable != null && schemaTable.GetColumns() != null && actColInfo.Length != schemaTable.GetColumns().GetCount())
			{
				throw CacheErrors.Create("ExecutionException", "Invalid query [{0}].", this.Request.GetSql());
			}
			SelectStatement retTable = new SelectStatement((DialectOptions) null);
			retTable.SetIdentifier(schemaTable.GetIdentifier());
			retTable.SetColumns(new Collection<ColumnDefinition>());
			Collection<ColumnDefinition> qc = schemaTable.GetColumns();
			Collection<ColumnDefinition> innerqc = retTable.GetColumns();
			for (int index = 0; index < schemaTable.GetColumns().GetCount(); index++)
			{
				ColumnInfo ci = actColInfo[index];
				ColumnDefinition col = qc.GetAt(index);
				if (col is SourceMapping)
				{
					TableRef cattab = col.GetTable();
					TableRef nCatTab = cattab;
					if (cattab != null)
					{
						string ncat = schemaTable.ResolveTableName(cattab.GetName());
						nCatTab = new TableRef(cattab.GetCatalog(), cattab.GetSchema(), ncat, ncat);
					}
					col = new SourceMapping(nCatTab, col.GetName(), col.GetAlias());
				}
				else if ((col is AggregateColumn) || (col is NestedColumn))
				{
					col = new SourceMapping((TableRef) null, ci.GetColumnName(), ci.GetColumnLabel());
				}
				else if (col is ComputedColumn)
				{
					col = new SourceMapping(ci.GetColumnLabel());
				}
				else if (col is ColumnExpression2)
				{
					if (this.stubCatalog.IsNonJsonFunction(null, col.GetName()))
					{
						col = new SourceMapping((TableRef) null, ci.GetColumnName(), ci.GetColumnLabel());
					}
					else
					{
						Collection<TableSource> funParams = ((ColumnExpression2) col).GetArguments();
						if (funParams.GetCount() > 0)
						{
							SourceMapping param = (SourceMapping) funParams.GetAt(0);
							string catName = null;
							string schemaName = null;
							string tableName = null;
							TableRef relParam = param.GetTable();
							if (relParam != null)
							{
								catName = relParam.GetCatalog();
								schemaName = relParam.GetSchema();
								tableName = schemaTable.ResolveTableName(relParam.GetName());
							}
							funParams.SetAt(0, new SourceMapping(new TableRef(catName, schemaName, tableName), param.GetName(), param.GetAlias()));
						}
					}
				}
				innerqc.Add(col);
			}
			// Second pass. The SchemaUpdater is built once, the first time a function column is
			// seen, and it visits the whole new select before any single column. Every other
			// column gets the driver's column metadata, but keeps the query's own name and alias.
			SchemaUpdater funcCatalog = null;
			for (int index = 0; index < schemaTable.GetColumns().GetCount(); index++)
			{
				ColumnInfo ci = actColInfo[index];
				ColumnDefinition col = innerqc.GetAt(index);
				if (col is ColumnExpression2)
				{
					if (funcCatalog == null)
					{
						CachedCommand.ResultMapper mapper = new CachedCommand.ResultMapper(Session);
						mapper.MapResults(retTable);
						funcCatalog = new SchemaUpdater(Session, mapper, null, null, null, null);
						funcCatalog.Visit((CacheScope) retTable);
					}
					funcCatalog.Visit(col);
				}
				else
				{
					col.SetReference(new ColumnRef(new ColumnInfo(ci.GetCatalog(), ci.GetSchema(), ci.GetTable(), ci.GetBaseCatalog(), ci.GetBaseSchema(), ci.GetBaseTable(), col.GetName(), col.GetAlias(), ci.GetDataType(), ci.GetTypeName(), ci.GetColumnSize(), ci.GetPrecision(), ci.GetScale(), ci.IsNullable(), ci.IsKey(), ci.IsReadOnly(), ci.IsAutoIncrement(), ci.IsUnique(), ci.GetDescription(), ci.GetDefaultValue(), ci.GetOrdinal(), ci.IsHidden(), ci.GetExtendedProperties())));
				}
			}
			return retTable;
		}
		/// <summary>
		/// An override database always takes precedence over the driver this command created.
		/// </summary>
		private Database GetDatabase() {
			Database ds = this.overrideDatabase != null ? this.overrideDatabase : this.datasource;
			return ds;
		}
		/// <summary>
		/// Works on a clone. The options skip unknown functions and tables and keep parameters, so
		/// binding against the empty resolver does not fail on names it cannot resolve.
		/// </summary>
		private static CommandText ApplyBinder(CommandText ctab, CacheProviderBase cat) {
			ctab = (CommandText) ctab.Clone();
			OptionsSource cattr = new OptionsSource();
			cattr.SetOption(ConfigKey.SkipUnknownFunctions, true);
			cattr.SetOption(ConfigKey.SkipUnknownTables, true);
			cattr.SetOption(ConfigKey.PreserveParameters, true);
			ProviderOptions2 ctattr = cattr.Build();
			ParameterBinder castrc = new ParameterBinder(ctab, cat, ctattr);
			castrc.RewriteStatement(ctab);
			return ctab;
		}
		/// <summary>
		/// Runs only when a length limit is set or case is not preserved. Example: a limit of 0
		/// with case preserved returns the input object unchanged.
		/// </summary>
		private static CommandText NormalizeColumnNames(CommandText table, int ctimeout, bool islocal) {
			if (ctimeout > 0 || !islocal)
			{
				table = (CommandText) table.Clone();
				ColumnNameNormalizer xobj = new ColumnNameNormalizer();
				xobj.SetMaxLength(ctimeout);
				xobj.SetIgnoreCase(!islocal);
				xobj.RewriteStatement(table);
			}
			return table;
		}
		/// <summary>
		/// With no cache schema configured, the statement is returned unchanged. Otherwise a clone
		/// is qualified with that schema and a null catalog.
		/// </summary>
		private static CommandText ApplyCacheSchema(CommandText table, string nschemaName) {
			if (!NameUtil.IsNullOrEmpty(nschemaName))
			{
				table = (CommandText) table.Clone();
				SchemaQualifier csobj = new SchemaQualifier();
				csobj.SetMode(7);
				csobj.SetCatalog(null);
				csobj.SetSchema(nschemaName);
				csobj.RewriteStatement(table);
			}
			return table;
		}
	}
}
