/*
 * Caches schema metadata, query results and cache-table copies for a connection. It uses in-memory
 * tables keyed by name plus a cache database reached through DatabaseConnection. CacheManager
 * reads its settings through the ConnectionBase given to its constructor (middleware), works out
 * the cache database's provider, connection string and file location, and copies query results
 * into cache tables in ApplyCacheUpdate. Metadata goes through AddItem, GetItem, PutColumns and
 * GetColumns, which choose between the instance TableCache and a static per-connection ResultCache
 * by schemaCacheDuration. ResultCache keeps three upper-cased key tables of CacheEntry2 values
 * whose timestamps decide expiry, and static tables of transactions, locks and per-connection
 * caches are shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;

namespace QueryEngine {
  /// <summary>
  /// Pairs a stored value with the Clock.l() reading taken when ResultCache stored it; ResultCache
  /// casts Value back to the array or SchemaObject type of the table it came from.
  /// </summary>
  internal sealed class CacheEntry2 {
    // This class holds a cached value and the time it was stored.
    public object Value;
    public long Timestamp;
    /// <summary>
    /// Returns true when more than a*1000 Clock.l() units separate Timestamp from the current
    /// reading. For example a = 3600 expires once the difference exceeds 3,600,000, and a = 0
    /// expires on any positive difference; because the comparison is strict, a difference exactly
    /// equal to the limit is not expired.
    /// </summary>
    public bool IsExpired(int a) {
      // Check if expired.
      bool b1 = (Clock.l() - this.Timestamp > (a * 1000));
      // Return.
      return b1;
    }
  }

  /// <summary>
  /// Owns the cache configuration and cache connections for one ConnectionBase. Settings are read
  /// from middleware on demand, so LoadConnectionString should run before LoadSettings and the
  /// metadata accessors, which all key the per-connection caches by connectionKey.
  /// </summary>
  internal class CacheManager {

    /// <summary>
    /// Only the parent is stored; caches, connections and durations keep their field defaults until
    /// the setup methods run.
    /// </summary>
    public CacheManager(ConnectionBase parent) {
      this.middleware = parent;
    }

    // The main caches.
    public ResultCache TableCache = new ResultCache();       // Global.
    /// <summary>
    /// When set through SetDisabled, ApplyCacheUpdate ignores drop, truncate and alter-schema
    /// requests and passes the flag on to c.b.
    /// </summary>
    private bool disabled = false;

    // The main cache database file name.
    public string DatabaseFileName = "cache.db";

    /// <summary>
    /// Created on the first GetSchemaProvider call and only has its cache cleared by
    /// CloseConnections; the field itself is kept.
    /// </summary>
    public CachingProvider SchemaProvider = null;
    /// <summary>
    /// Set by EnsureConnection. ApplyCacheUpdate uses the bru field of this connection, on the
    /// manager returned by middleware.GetSchemaCache(), to hold the batch processor between the
    /// copy and the merge or rollback.
    /// </summary>
    public DatabaseConnection Connection = null;          // For holding a pooled cache.
    /// <summary>
    /// Closed last by CloseConnections, where a failure is traced and rethrown.
    /// </summary>
    public DatabaseConnection TempConnection = null;      // For holding the temp db used during a transaction.

    // Objects for ad-hoc caching.
    private static TypedHashtable<string, DatabaseConnection> transactions = new TypedHashtable<string, DatabaseConnection>(); // Used by all instances.
    /// <summary>
    /// The same object as ConnectionBase.syncLock, so cache locking here also excludes any
    /// ConnectionBase code that locks on it.
    /// </summary>
    private static object syncRoot = ConnectionBase.syncLock;

    // Objects for per-connection locking.
    public static TypedHashtable<string, object> LockObjects = new TypedHashtable<string, object>(); // Used by all instances.
    /// <summary>
    /// Keyed by the lower-cased connection key through GetConnectionCache; entries are created on
    /// demand and never removed, only their contents expire.
    /// </summary>
    public static TypedHashtable<string, ResultCache> TableCaches = new TypedHashtable<string, ResultCache>();

    /// <summary>
    /// Set by LoadSettings only when the querycache setting parses to a positive number.
    /// </summary>
    public TableCache QueryCache = null;           // Query caching object.
    /// <summary>
    /// Connection to the file cache that InitializeLocalDatabase builds and SynchronizeMetadata
    /// fills.
    /// </summary>
    public DatabaseConnection LocalConnection = null;            // For holding a pooled cache.
    public DatabaseConnection MainConnection = null;

    // Other objects.
    private ConnectionBase middleware;
    /// <summary>
    /// LoadSettings overwrites it with the parsed querycache value; zero or negative leaves
    /// QueryCache unset.
    /// </summary>
    private int queryCacheDuration = -1;           // Query cache duration. -1 means no choice has been made yet.
    private string connectionKey = "";
    /// <summary>
    /// Seconds; 0 routes metadata to TableCache with a fixed 7200-second window instead of the
    /// per-connection cache.
    /// </summary>
    private int schemaCacheDuration = 3600;         // Offline metadata cache.
    /// <summary>
    /// Rebuilt at the start of each ApplyCacheUpdate and filled only for tables that
    /// IsTableExcluded reports.
    /// </summary>
    private ResultList<string> keyValues;

    // Utility functions for processing data set.
    public static ResultList<IRequestParameters> ReadReaderRows(IDataReader b, ConnectionBase c) {
      // Get the resultset column names.
      ResultList<IRequestParameters> m;
      // Reads every row of the reader into a list of DataRow2 objects with one SetParameter call
      // per column. The finally block closes the reader whether reading succeeds or throws, and
      // any exception then propagates after the close.
      try {
        m = new ResultList<IRequestParameters>();
        IRequestParameters r1 = null;
        // dt is only used in the base-column-name branch, where schema row i is read for reader
        // column i.
        DataTable dt = b.GetSchemaTable(); // Will be null if the reader is closed.
        // ar holds one output name per reader column, starting with the reader's own names.
        string[] ar = new string[b.FieldCount];
        for (int i = 0; i < ar.Length; i++) {
          ar[i] = b.GetName(i);
        }
        // Get the base column names.
        bool b1 = ConnectorRegistry.Settings.E(SettingKey.UseBaseColumnNames);
        // With UseBaseColumnNames on, each column whose BaseTableName is known is renamed through
        // that table's pseudo-column map; all other columns keep their reader names.
        if (b1) {
          // This may cause problems because we are using base column name whereas the query is using the alias.
          TypedHashtable<string, TypedHashtable<string, string>> h = new TypedHashtable<string, TypedHashtable<string, string>>();
          for (int i = 0; i < ar.Length; i++) {
            string s1 = dt.Rows[i]["BaseTableName"] as string;
            b1 = MetadataHelper.Hs(s1) || MetadataHelper.Hs(ar[i]);
            if (b1) {
              // No tablename in query. No need for deep metadata.
              continue;
            }
            s1 = s1.ToLower();
            b1 = !h.ContainsKey(s1);
            if (b1) {
              TypedHashtable<string, string> ht = new TypedHashtable<string, string>();
              DescriptorCollection u1 = c.GetPseudoColumns(null, null, s1);
              for (int j = 0; j < u1.M(); j++) {
                // Track regular column names and display names.
                string rn = u1.GetDescriptionAt(j);
                string n1 = u1.GetColumnNameByIndex(j, "internalcolumnname");
                // Pairs where MetadataHelper.Hs holds for either the description or the internal
                // name are left out of the map.
                b1 = MetadataHelper.Hs(rn) || MetadataHelper.Hs(n1);
                if (b1) {
                  continue;
                }
                ht.Set(rn, n1);
              }
              h.Set(s1, ht);
            }
            // A table without a map, or a column the map lacks, keeps its reader name; only
            // columns found in the map take the mapped internal name.
            b1 = !h.ContainsKey(s1) || !h.Get(s1).ContainsKey(ar[i]);
            if (b1) {
              // Since we aren't using the base table name, columns may not always exist in metadata.
              continue;
            }
            ar[i] = h.Get(s1).Get(ar[i]);
          }
        }
        // Each row gets a fresh DataRow2 around a new KeywordEntry and is added to m only after
        // all of its columns are set.
        while (b.Read()) { // Semi-stream processing.
          KeywordEntry j1 = new KeywordEntry();
          DataRow2 k1 = new DataRow2(j1);
          k1.w(true); // Force col index reset.
          r1 = k1;
          for (int i = 0; i < ar.Length; i++) {
            string s1 = ar[i];
            object o = b.GetValue(i);
            // Null and DBNull values become an empty string before conversion, so every column
            // appears in every row.
            b1 = o == null || o == System.DBNull.Value;
            if (b1) {
              o = "";
            }
            string n = MetadataHelper.HN(s1);
            string v = MetadataHelper.HC(o);
            // DateTime values keep the MetadataHelper.HC text unless FormatDateTimes is on, in
            // which case they are rewritten with the pattern yyyy-MM-dd HH:mm:ss.
            b1 = o is System.DateTime;
            if (b1) {
              System.DateTime d = (System.DateTime)o;
              // Normalize the date format when the setting is on.
              b1 = ConnectorRegistry.Settings.q(SettingKey.FormatDateTimes, false);
              if (b1) {
                DateTimeValue m1 = new DateTimeValue(d);
                v = m1.w("yyyy-MM-dd HH:mm:ss", true);
              }
            }
            r1.SetParameter(n, v);
          }
          m.Add(r1);
        }
      }
      finally {
        try {
          // Close errors are swallowed so they never replace an exception thrown while reading.
          b.Close();
        }
        catch (System.Exception) {
          // Just close it if it's still open.
        }
      }
      // Return.
      return m;
    }

    /// <summary>
    /// Validates the cache provider and connection string settings, then creates Connection through
    /// CreateConnection without opening it.
    /// </summary>
    public void EnsureConnection() {
      // See if we actually need to set up a cache.
      string p = GetProviderName(); // PROVIDER.
      string connStr = GetConnectionString();
      // Passes when StringUtil2.n accepts the provider against the default provider name, or when
      // MetadataHelper.Hs is false for the connection string; otherwise the missing-property
      // exception is thrown.
      bool b1 = StringUtil2.n(p, "Community.CsharpSqlite.SQLiteClient.SqliteConnection") || !MetadataHelper.Hs(connStr);
      if (!b1) {
        throw ErrorFactory.w("ConnectionException", "The Cache Connection property was not set.");
      }
      // Create the cache object.
      b1 = MetadataHelper.Hs(connStr);
      // Connection is only assigned when MetadataHelper.Hs is false for the string; otherwise the
      // existing value is kept.
      if (!b1) {
        Connection = CreateConnection();
      }
    }

    /// <summary>
    /// Handles the cache's connections in a fixed order: main, pooled, schema provider cache, then
    /// the temp transaction database. Only the temp database step is guarded; its failure is traced
    /// at level 3 and rethrown as a new exception carrying the original message, after the earlier
    /// steps have already run.
    /// </summary>
    public void CloseConnections() {
      // Close the connections of the cache.

      if (MainConnection != null) {
        MainConnection.G();
      }

      if (Connection != null) {
        Connection.r(); // Closes connection, if open. Database file remains.
      }
      if (SchemaProvider != null) {
        SchemaProvider.ClearCache();
      }

      // The temp db for transactions.
      if (TempConnection != null) {
        try {
          TempConnection.G();
        }
        catch (System.Exception e) {
          // Log it.
          string msg = "Temp database failed to close. Error: " + MetadataHelper.QN(e);

          // Log it.
          middleware.WriteTrace(msg, 3);

          // Push it up.
          throw new System.Exception(ErrorFactory.G("Temp database creation failed. Error: {0}", MetadataHelper.QN(e)));
        }

        // Log it.
        middleware.WriteTrace("Temp database closed successfully.", 3);
      }
    }

    /// <summary>
    /// Makes sure the directory from IntParser.n() exists, deletes a stale cache.db there, creates
    /// LocalConnection if needed and then refreshes the file's last-access time, so the staleness
    /// window restarts on each call.
    /// </summary>
    public void InitializeLocalDatabase() {
      // Setup a global file based metadata cache. Avoids requerying the schema each app pool spinup.
      // The file is dropped once it is older than 30 minutes.

      // Set the location.
      string dir = IntParser.n();

      // Create a database file if it doesn't exist.
      DirectoryInfo di = new DirectoryInfo(dir);
      if (!di.Exists) {
        try {
          di.Create();
        }
        catch (System.Exception e3) {
          throw ErrorFactory.w("CacheException", "The metadata used for additional design-time integration could not be loaded.", e3.Message);
        }
      }
      string path = Path.Combine(dir, "cache.db");
      var fi = new FileInfo(path);

      // Check last access time &  refresh if stale.
      if (fi.Exists && DateTime.Now.Subtract(fi.LastAccessTime).TotalMinutes > 30) {
        if (LocalConnection != null) {
          LocalConnection.G();
          LocalConnection = null;
        }
        try {
          fi.Delete();
        }
        catch (System.Exception e4) {
          throw ErrorFactory.w("CacheException", "The metadata used for additional design-time integration could not be loaded.", e4.Message);
        }
      }

      // Check if the file exists.
      if (LocalConnection == null) {
        LocalConnection = new DatabaseConnection(DatabaseProvider.i.GetProviderName(), "data source=file:" + path);
      }

      // Update access time.
      fi = new FileInfo(path);
      // The file may not exist yet, so the timestamp is only written when it does.
      if (fi.Exists) {
        fi.LastAccessTime = DateTime.Now;
      }
    }

    /// <summary>
    /// Copies table, view and procedure metadata from the live source into the local file cache
    /// when LocalConnection exists and its h() check is false; ResolveCatalog and ResolveSchema run
    /// before the searches.
    /// </summary>
    public void SynchronizeMetadata() {
      // Maintain the global cache.

      // Proceed.
      if (LocalConnection != null && !LocalConnection.h()) {
        // Update.
        LocalConnection.v();

        // Update tables&schemas. This is additive, records are never removed.
        middleware.ResolveCatalog();
        middleware.ResolveSchema();

        // Tables
        RowCollection cats = middleware.SearchTables(null, null, null);
        // The table and view loops both pass the GetKeyName, GetColumnName and GetColumnType
        // values in that order to LocalConnection.C; only the local variable names differ, and the
        // fourth argument is false for tables and true for views.
        int k = 0;
        while (k < cats.M()) {
          string cat = cats.GetColumnType(k);
          string schem = cats.GetKeyName(k);
          string tabl = cats.GetColumnName(k);
          DescriptorCollection rset = middleware.GetPseudoColumns(schem, tabl, cat);
          LocalConnection.C(schem, tabl, cat, false, rset);
          k++;
        }

        // Views
        RowCollection schems = middleware.SearchViews(null, null, null);
        k = 0;
        while (k < schems.M()) {
          string schem = schems.GetColumnType(k);
          string cat = schems.GetKeyName(k);
          string tabl = schems.GetColumnName(k);
          DescriptorCollection rset = middleware.GetPseudoColumns(cat, tabl, schem);
          LocalConnection.C(cat, tabl, schem, true, rset);
          k++;
        }

        // Procedures
        ItemCollection types = middleware.GetProcedures(null, null, null);
        // Each procedure goes to LocalConnection.b with its GetDisplayName, GetDataType and
        // GetDefaultValue values plus its parameter list.
        k = 0;
        while (k < types.M()) {
          string typNam = types.GetDefaultValue(k);
          string schema = types.GetDisplayName(k);
          string dataTyp = types.GetDataType(k);
          ColumnCollection rset = middleware.GetProcedureParameterList(schema, dataTyp, typNam); // Must be called first.
          LocalConnection.b(schema, dataTyp, typNam, rset);
          k++;
        }
      }
    }

    /// <summary>
    /// Passing true always reloads connectionKey from middleware.GetConnectionString(true); passing
    /// false reloads it only when MetadataHelper.Hs holds for the current key. The key selects the
    /// per-connection caches and the query cache.
    /// </summary>
    public void LoadConnectionString(bool b) {
      // Get the current connection key.
      bool b1 = !b && !MetadataHelper.Hs(connectionKey);
      if (!b1) {
        connectionKey = middleware.GetConnectionString(true);
      }
    }

    /// <summary>
    /// Returns -1 until LoadSettings finds a querycache setting, and afterwards the parsed number,
    /// which may be 0 or negative.
    /// </summary>
    public int GetQueryCacheLimit() {
      // The lifetime of the query cache.
      return queryCacheDuration;
    }

    /// <summary>
    /// Reads querycache and schemacacheduration from middleware. An unset or empty setting leaves
    /// the current value, and a non-integer throws a ConnectionException naming the property.
    /// </summary>
    public void LoadSettings() {
      // Additional setup for query and metadata cache.

      // Query Cache.
      string p = middleware.GetStringSetting("querycache");
      bool b1 = p != null && p.Length > 0;
      if (b1) {
        queryCacheDuration = 0;
        try {
          queryCacheDuration = int.Parse(p);
        }
        catch (System.Exception) {
          throw ErrorFactory.w("ConnectionException", "The QueryCache property requires a numeric value.");
        }
        // Only a positive duration attaches a QueryCache, found or else created under
        // connectionKey, so LoadConnectionString should already have run.
        b1 = queryCacheDuration > 0;
        if (b1) {
          // Initialize and set invariants.
          QueryCache = QueryEngine.TableCache.Find(connectionKey);
          b1 = QueryCache == null;
          if (b1) {
            QueryCache = QueryEngine.TableCache.GetOrCreate(connectionKey);
          }
        }
      }

      // Schema Cache duration.
      p = middleware.GetStringSetting("schemacacheduration");
      b1 = p != null && p.Length > 0;
      if (b1) {
        // A value of 0 here switches metadata storage and lookup to the TableCache path in
        // StoreItem, LoadItem, LoadItems and the column methods.
        schemaCacheDuration = 0;
        try {
          schemaCacheDuration = int.Parse(p);
        }
        catch (System.Exception) {
          throw ErrorFactory.w("ConnectionException", "The SchemaCacheDuration property requires an integer value.");
        }
      }

      // Other metadata caching is handled by the ResultCache class.
    }

    /// <summary>
    /// Copies the rows of statement.x() into a cache table on connection c, or handles the
    /// transaction statements that begin, commit or roll back a cache transaction. The returned
    /// RowCursor carries the number of rows processed; it is 0 for transaction statements and when
    /// statement.x() is null.
    /// </summary>
    public IRowSet ApplyCacheUpdate(string operationId, DatabaseConnection c, EKl statement, ResultList<QueryParameter> parameters) {
      CacheManager schemaCache = middleware.GetSchemaCache();
      int affected = 0;

      // Transaction statements need an id.
      bool b1 = statement.D() || statement.v() || statement.f();
      if (b1) {
        b1 = statement.P() != null && statement.P().Length > 0;
        if (!b1) {
          throw ErrorFactory.w("ExecutionException", "Transaction Id was missing.");
        }
      }

      b1 = statement.P() != null && statement.P().Length > 0;
      if (b1) {
        // The id is upper-cased, so ids that differ only in case name the same entry in the static
        // transactions table shared across instances.
        string transactionId = statement.P().ToUpper();
        if (statement.D()) {
          // Begin a transaction.
          DatabaseConnection t;
          // The duplicate check and the insert happen under one lock, so two begins with the same
          // id cannot both register; the new connection comes from the schema cache manager, not
          // from this instance.
          lock (transactions) {
            if (transactions.ContainsKey(transactionId)) {
              throw ErrorFactory.w("ExecutionException", "Transaction [{0}] is already open.", statement.P());
            }
            t = schemaCache.CreateConnection();
            transactions.Set(transactionId, t);
          }
          t.O = true;
          t.M();
          t.D().C(false);
          return new RowCursor(affected);
        }

        // Any other statement that carries an id runs on the stored transaction connection, which
        // replaces the caller's c; an unknown id throws.
        c = transactions.Get(transactionId);
        if (c == null) {
          throw ErrorFactory.w("ExecutionException", "The transaction [{0}] does not exist.", statement.P());
        }
        if (statement.v()) {
          // Commit.
          c.D().T();
          // After G() the entry is removed under the lock, so a later begin can reuse the same id.
          c.G();
          lock (transactions) {
            transactions.Remove(transactionId);
          }
          return new RowCursor(affected);
        }
        if (statement.f()) {
          // Rollback.
          c.D().B();
          c.G();
          lock (transactions) {
            transactions.Remove(transactionId);
          }
          return new RowCursor(affected);
        }
      }

      // When statement.Kc() holds, c.f runs with the target table name and statement.B() before
      // anything is copied.
      if (statement.Kc()) {
        TableReference2 table = statement.Qb();
        string target = statement.B();
        c.f(table.GetTableName(), target);
      }

      // With no source query there is nothing to copy, so the call ends with 0 affected.
      if (statement.x() == null) {
        return new RowCursor(affected);
      }

      // Run the source query.
      IDialect dialect = IDialect.r();
      dialect.WW(middleware.GetIdentifierQuoting());
      dialect.l(statement.x());
      string sql = dialect.s();
      string tableName = statement.Qb().GetTableName();
      QueryStatement query = new CommandFactory().CreateFilter(middleware, 1, sql);
      CachedOperation cached = query as CachedOperation;
      if (cached != null) {
        cached.SetCacheEnabled(false);
      }
      if (statement.s()) {
        query.SetFlags(2);
      }
      IRowSet rows = query.ExecuteWithParameters(parameters);

      // Options.
      ProviderOptions options = GetOptions();
      // Each option is on when either the statement or the provider options request it, and
      // alterSchema is forced off whenever dropExisting is on.
      bool withTruncate = statement.T() || options.GetWithTruncate();
      bool dropExisting = statement.o() || options.GetDropExisting();
      bool autoCommit = statement.w() || options.GetAutoCommit();
      bool alterSchema = !dropExisting && (statement.n() || options.GetAlterSchema());
      bool continueOnError = statement.r() || options.GetContinueOnError();
      bool failed = false;
      int count = 0;
      // A disabled manager keeps autoCommit and continueOnError but never drops, truncates or
      // alters.
      if (disabled) {
        dropExisting = false;
        withTruncate = false;
        alterSchema = false;
      }
      // Batch mode needs statement.U and a false statement.s(). In that mode rows go to a
      // BatchProcessor stored on the schema cache's Connection, and the finally block later merges
      // it or rolls it back.
      bool useBatch = statement.U && !statement.s();
      keyValues = new ResultList<string>();

      try {
        try {
          if (dropExisting) {
            c.w(tableName);
          }
          if (useBatch) {
            schemaCache.Connection.bru = new BatchProcessor(c, rows.GetColumns(), statement);
            schemaCache.Connection.bru.Execute(statement);
            schemaCache.Connection.O = true;
          }

          // Describe the cache table.
          ISqlExpression definition;
          // The table definition comes from the reader's metadata when the rows are a
          // CachedReaderBase. Otherwise the query is expanded when its B().j() check holds, and
          // SchemaColumnBuilder walks it over the result columns.
          CachedReaderBase reader = rows as CachedReaderBase;
          if (reader != null) {
            definition = reader.GetMetadata();
          }
          else {
            CacheQuery source = query.GetQuery();
            if (source.B() != null && source.B().j()) {
              source = SelectExpander.ExpandQueryWithCache(source, rows);
            }
            SchemaColumnBuilder builder = new SchemaColumnBuilder(middleware, null, new DescriptorCollection(rows.GetColumns()));
            source.T().Accept(builder);
            definition = source.T();
          }
          c.b(tableName, definition, rows.GetColumns(), alterSchema, autoCommit, null, disabled);
          if (withTruncate) {
            c.l();
          }

          // Find the key column of tables whose keys are tracked.
          SqlBuilder errors = new SqlBuilder();
          // more starts from rows.IsAtEnd() and is refreshed after each row; the loop runs while
          // it is true.
          bool more = rows.IsAtEnd();
          int keyIndex = -1;
          // Key values are collected only for tables listed in the ExcludedTables setting, from
          // the first column ColumnHelper reports as a primary key; when no such column exists
          // keyIndex stays -1 and nothing is collected.
          if (IsTableExcluded(tableName)) {
            for (int i = 0; i < ColumnHelper.GetColumnCount(rows); i++) {
              if (ColumnHelper.IsPrimaryKey(c, rows, i)) {
                keyIndex = i;
                break;
              }
            }
          }

          // Copy the rows.
          while (more) {
            // An operation id whose registry entry is no longer enabled stops the copy with an
            // exception, which goes through the failure path below.
            if (operationId != null && !EntryRegistry.IsEnabled(operationId)) {
              throw new System.Exception("Operation interrupted.");
            }
            if (keyIndex != -1) {
              keyValues.Add(ColumnHelper.GetValue(rows, keyIndex).ToString());
            }
            if (useBatch) {
              more = schemaCache.Connection.bru.AddRow(rows, true);
            }
            else {
              try {
                if (withTruncate) {
                  c.v(rows);
                }
                else {
                  c.a(rows);
                }
                more = rows.IsAtEnd();
              }
              catch (System.Exception ex) {
                // With continueOnError, a failed row is recorded with its 1-based position and the
                // copy goes on; if the third row fails, the text reads Failed to cache row [3].
                // All collected errors are thrown together after the loop, so the run still counts
                // as failed.
                if (continueOnError) {
                  errors.eW("Failed to cache row [").eW(count + 1).eW("] ").eW(MetadataHelper.QN(ex)).eW(System.Environment.NewLine);
                  more = rows.IsAtEnd();
                }
                else {
                  throw;
                }
              }
            }
            // count includes rows that failed under continueOnError, and each pass adds one to the
            // operation's hit count.
            count++;
            EntryRegistry.IncrementHitCount(operationId, 1L);
          }
          if (errors.B() > 0) {
            throw new System.Exception(errors.ToString());
          }
          failed = false;
          affected = count;
        }
        catch (System.Exception ex) {
          System.Exception error = ex;
          // When rows were already processed and statement.w() is set, the message is extended
          // with that count; otherwise the original exception is rethrown.
          if (count > 0 && statement.w()) {
            error = new System.Exception(MetadataHelper.QN(ex) + " Cache update affected: " + count + ".");
          }
          middleware.WriteTrace("Cache failed: " + MetadataHelper.QN(error), 0);
          failed = true;
          throw error;
        }
      }
      finally {
        // On failure an open batch is rolled back, its temp table dropped when batch.Succeeded,
        // and then closed; on success a pending batch is merged. The batch reference is cleared
        // either way, and c.B(!failed) runs even if this cleanup throws.
        try {
          if (failed) {
            BatchProcessor batch = schemaCache.Connection.bru;
            if (batch != null && batch.IsOpen) {
              batch.RollbackTransaction();
              if (batch.Succeeded) {
                batch.DropTempTable(batch.TempTable);
              }
              batch.Close();
              schemaCache.Connection.bru = null;
            }
          }
          else {
            if (schemaCache.Connection.bru != null) {
              schemaCache.Connection.bru.MergeIntoTarget(false);
              schemaCache.Connection.bru = null;
            }
          }
        }
        finally {
          c.B(!failed);
        }
        // rows is reset after every run, whether it succeeded or not.
        rows.Reset();
      }

      return new RowCursor(affected);
    }

    /// <summary>
    /// Runs statement.x() as rendered by dialect.Wy and applies each result row to tableName on c
    /// through c.E, counting only rows after which c.C() is positive. When c.f(tableName) is false
    /// nothing is applied and 0 is returned. Any exception calls c.B(false) and is rethrown;
    /// success calls c.B(true).
    /// </summary>
    public IRowSet ApplyDirectUpdate(string operationId, DatabaseConnection c, EKl statement, ResultList<QueryParameter> parameters) {
      int affected = 0;
      IDialect dialect = IDialect.r();
      string sql = dialect.Wy(statement.x());
      string tableName = statement.Qb().GetTableName();
      QueryStatement query = new CommandFactory().CreateFilter(middleware, 1, sql);
      try {
        IRowSet rows = query.ExecuteWithParameters(parameters);
        if (!c.f(tableName)) {
          return new RowCursor(affected);
        }
        // Options come from c.o() here rather than GetOptions, and there are no drop, truncate or
        // disabled overrides.
        bool alterSchema = statement.n() || c.o().GetAlterSchema();
        bool autoCommit = statement.w() || c.o().GetAutoCommit();
        c.s(tableName, query.GetQuery().T(), rows.GetColumns(), alterSchema, autoCommit, null);

        // Copy the rows and count those that changed something.
        int count = 0;
        while (rows.IsAtEnd()) {
          c.E(rows);
          if (c.C() > 0) {
            count++;
          }
        }
        c.B(true);
        affected = count;
      }
      catch (System.Exception) {
        c.B(false);
        throw;
      }
      return new RowCursor(affected);
    }

    /// <summary>
    /// Create a pooled cache if the data source settings are there.
    /// </summary>
    /// <returns></returns>
    public DatabaseConnection CreateConnection() {
      // Create the pooled cache. Do not open it yet.

      DatabaseConnection c = new DatabaseConnection(this.GetProviderName(), GetConnectionString(), GetCacheDbType(), GetOptions());

      // brt links the new connection back to middleware. Provider, connection string, database
      // type and options are all resolved from settings at this call, so a connection created
      // earlier does not see later setting changes.
      c.brt = middleware;

      // Return.
      return c;
    }

    // Caching utilities.

    public static object GetOrCreateLock(string b) {

      // Returns one shared lock object per name, ignoring case: "orders" and "ORDERS" get the same
      // object. Upper-casing and the lookup-or-insert both run under syncRoot, so concurrent
      // callers cannot create two objects for one name.
      object o;
      string h;
      lock (syncRoot) {
        h = b.ToUpper();
        bool b1 = LockObjects.ContainsKey(h);
        if (b1) {
          o = LockObjects.Get(h);
        }
        else {
          o = new object();
          LockObjects.Set(h, o);
        }
      }

      return o;
    }

    /// <summary>
    /// Stores under connectionKey with schemaCacheDuration, so the item lands in the per-connection
    /// cache, and in TableCache as well when the duration is 0.
    /// </summary>
    public void AddItem(string a, SchemaObject b, ObjectKind c) {
      // This is the global cache. Called by store methods.
      StoreItem(connectionKey, a, b, c, schemaCacheDuration);
    }

    /// <summary>
    /// Returns null when the name is empty, the kind is neither Table nor View, or the entry is
    /// missing or expired.
    /// </summary>
    public SchemaObject GetItem(string a, ObjectKind b) {
      // This is the global cache.
      SchemaObject r = LoadItem(connectionKey, a, b, schemaCacheDuration);
      return r;
    }

    /// <summary>
    /// Returns null rather than an empty array when nothing is cached or any entry of that kind has
    /// expired.
    /// </summary>
    public SchemaObject[] GetItems(ObjectKind a) {
      SchemaObject[] r = LoadItems(connectionKey, a, schemaCacheDuration);
      return r;
    }

    /// <summary>
    /// Null or empty columns and null or empty names are ignored.
    /// </summary>
    public void PutColumns(string a, ColumnInfo[] b) {
      this.StoreColumns(connectionKey, a, b, schemaCacheDuration);
    }

    /// <summary>
    /// Returns a copy of the cached columns, or null when they are absent or expired.
    /// </summary>
    public ColumnInfo[] GetColumns(string a) {
      ColumnInfo[] r = this.LoadColumns(connectionKey, a, schemaCacheDuration);
      return r;
    }

    /// <summary>
    /// Created once and then reused; it is bound to middleware only at creation.
    /// </summary>
    public CachingProvider GetSchemaProvider() {
      if (SchemaProvider == null) {
        SchemaProvider = new CachingProvider(null);
        SchemaProvider.SetConnection(middleware);
      }

      CachingProvider c = SchemaProvider;
      return c;
    }

    /// <summary>
    /// Expires the per-connection caches and TableCache with a 7200-second window.
    /// </summary>
    public void ClearExpired() {
      ExpireCaches(7200);
    }

    /// <summary>
    /// Chooses the cache database path in three steps. First comes the directory part of the
    /// configured location plus DatabaseFileName. Next is a file named after the executing assembly
    /// beside the assembly, when that spot is writable and the assembly is not in the global
    /// assembly cache. Last is the same file name under a subfolder of the user's application data
    /// folder. The returned path may name a file that does not exist yet.
    /// </summary>
    public string ResolveCacheLocation() {
      // Main cache file.
      middleware.ValidateLocation();
      string p = "";
      string b21 = middleware.GetLocation();
      string b22 = MetadataHelper.HX(b21); // Directory.
      string b23 = middleware.ResolveFilePath(middleware.GetLocation(), false);
      if (!MetadataHelper.Hs(b22)) {
        // Add the file name.
        p = MetadataHelper.y(b22, DatabaseFileName);
      }
      else {
        if (!MetadataHelper.Hs(b23)) {
          MetadataHelper.y(b23, DatabaseFileName);
        }

        // Use assembly name.
        string p2 = "cache.db";

        // Try to open the file first. Avoid infinite loop if file is locked.
        bool b1 = false;
        // The probe opens the candidate for read-write under syncRoot. If it created the file only
        // to test access, that file is deleted again. Any failure leaves b1 false and falls
        // through to the application data folder.
        bool b2 = false; // True when the probe created the file.
        FileStream fs = null;
        lock (syncRoot) {
          try {
            Assembly asm = Assembly.GetExecutingAssembly();
            p2 = asm.GetName().Name + ".db";
            if (!asm.GlobalAssemblyCache) {
              // Put the file beside the dll/exe if it is writable.
              p = middleware.ResolveFilePath(p2, true);
              b2 = !File.Exists(p);
              fs = File.Open(p, FileMode.OpenOrCreate, FileAccess.ReadWrite);
              b1 = true;
            }
          }
          catch (System.Exception) {
            // The cache file would not be writable.
          }
          finally {
            if (fs != null) {
              fs.Close();
              if (b2) {
                try {
                  File.Delete(p);
                }
                catch { }
              }
            }
          }
        }

        // Use app data.
        if (!b1) {
          // The folder is created if missing; any failure here resets p, so callers get no path
          // instead of an exception.
          try {
            string slaa = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvdeFen");

            // Add file name.
            p = Path.Combine(slaa, p2);

            // Create the directory if it doesn't exist.
            if (!Directory.Exists(slaa)) {
              Directory.CreateDirectory(slaa);
            }
          }
          catch (System.Exception) {
            // Safety measure.
            p = "";
          }
        }
      }

      // Do NOT turn it into a valid directory here. It may not exist yet.
      // Return.
      return p;
    }

    /// <summary>
    /// Returns the cacheprovider setting, or the default provider name when that setting is unset
    /// or empty.
    /// </summary>
    public string GetProviderName() {
      // Get the provider.

      string p = null;
      p = middleware.GetStringSetting("cacheprovider");
      bool b1 = p != null && p.Length > 0;
      string r;
      if (!b1) {
        r = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
      }
      else {
        r = p;
      }

      // Return.
      return r;
    }

    /// <summary>
    /// When MetadataHelper.Hs is false for cacheconnection, or the provider differs from the
    /// default name ignoring case, the setting is returned unchanged. Otherwise a file data source
    /// is built from cachelocation. If MetadataHelper.Hs holds for that location,
    /// ResolveCacheLocation supplies one and it is saved back into cachelocation, so later calls
    /// reuse it.
    /// </summary>
    public string GetConnectionString() {
      // Get the connection string.

      string c = middleware.GetStringSetting("cacheconnection");
      bool b1 = !MetadataHelper.Hs(c) || !GetProviderName().ToLower().Equals("Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToLower());
      if (!b1) {
        // Get the location and filename from string.
        c = GetConfiguredLocation();
        b1 = !MetadataHelper.Hs(c);
        if (!b1) {
          // Get a default.
          c = ResolveCacheLocation();
          middleware.SetSetting("cachelocation", c);
        }
        // An existing directory gets LocationResolver.D() and DatabaseFileName appended, and
        // anything else is used as a file path; with the default file name, an existing directory
        // dir yields data source=file: followed by dir, D() and cache.db.
        b1 = !Directory.Exists(c);
        if (!b1) {
          // Dir. Use default db filename.
          c = c + LocationResolver.D() + this.DatabaseFileName;
        }
        else {
          // It must be a file name.
        }
        c = "data source=file:" + c;

        // Might not exist yet. Will be created.
      }
      else {
        // Use explicit setting.
      }

      // Return.
      return c;
    }

    /// <summary>
    /// Passes the cachelocation setting through ConnectionBase.ResolveLocation.
    /// </summary>
    public string GetConfiguredLocation() {
      // Set the file location. Users can change this.
      string location = middleware.GetStringSetting("cachelocation");
      location = ConnectionBase.ResolveLocation(location);

      // Return.
      return location;
    }

    /// <summary>
    /// A MetadataException while parsing the connection string falls back to default
    /// ProviderOptions; other exceptions propagate.
    /// </summary>
    public ProviderOptions GetOptions() {
      ProviderOptions r;
      try {
        r = ProviderOptions.FromConfig(middleware.GetConnectionString(false), null);
      }
      catch (MetadataException) {
        r = new ProviderOptions();
      }
      return r;
    }

    /// <summary>
    /// Tables go to the item table and views to the row table of the per-connection cache, keyed
    /// upper-case, and with duration 0 they are also written to TableCache. Null items, empty names
    /// and other kinds are ignored.
    /// </summary>
    private void StoreItem(string key, string name, SchemaObject item, ObjectKind kind, int duration) {
      // See if caching is even on
      bool b1 = item != null && name.Length != 0;
      if (!b1) {
        return;
      }

      // Get the cache.
      ResultCache p = GetConnectionCache(key);

      // Save this
      b1 = kind == ObjectKind.Table;
      if (b1) {
        p.SetItem(name.ToUpper(), item);

        // Also add to the global cache, if connection independent.
        b1 = duration == 0;
        if (b1) {
          TableCache.SetItem(name.ToUpper(), item);
        }
      }
      else {
        b1 = kind == ObjectKind.View;
        if (b1) {
          p.SetRow(name.ToUpper(), item);

          // Also add to the global cache, if connection independent.
          b1 = duration == 0;
          if (b1) {
            TableCache.SetRow(name.ToUpper(), item);
          }
        }
      }
    }

    /// <summary>
    /// Same routing as StoreItem for columns; a successful store is traced at level 5 with the
    /// column count.
    /// </summary>
    private void StoreColumns(string key, string name, ColumnInfo[] columns, int duration) {
      // See if caching is even on
      bool b1 = columns == null
        || columns.Length == 0
        || name == null
        || name.Length == 0;
      if (!b1) {
        // Get the cache.
        ResultCache p = GetConnectionCache(key);

        // Cache the columns.
        p.SetColumns(name.ToUpper(), columns);

        // Also add to the global cache, if connection independent.
        b1 = duration == 0;
        if (b1) {
          TableCache.SetColumns(name.ToUpper(), columns);
        }

        // Log it.
        middleware.WriteTrace("Caching " + columns.Length + " columns of the table " + name + ".", 5);
      }
    }

    /// <summary>
    /// Duration 0 reads TableCache with a fixed 7200-second window, and any other value reads the
    /// per-connection cache with that duration; kinds other than Table and View return null.
    /// </summary>
    private SchemaObject[] LoadItems(string key, ObjectKind kind, int duration) {
      SchemaObject[] p = null;
      SchemaObject[] r;

      bool b1 = kind == ObjectKind.Table;
      if (b1) {
        b1 = duration == 0;
        if (!b1) {
          // Element level cache duration.
          p = GetConnectionCache(key).GetAllItems(duration);
        }
        else {
          p = TableCache.GetAllItems(7200);
        }
      }
      else {
        b1 = kind == ObjectKind.View;
        if (b1) {
          b1 = duration == 0;
          if (!b1) {
            // Element level cache duration.
            p = GetConnectionCache(key).GetAllRows(duration);
          }
          else {
            p = TableCache.GetAllRows(7200);
          }
        }
      }

      // Return. Null indicates it timed out or was never set.
      r = p;

      return r;
    }

    /// <summary>
    /// Lookups use the same caches and windows as LoadItems, and the caller receives p.Clone()
    /// instead of the cached instance.
    /// </summary>
    private SchemaObject LoadItem(string key, string name, ObjectKind kind, int duration) {
      // This is the selected cache.
      SchemaObject p;
      SchemaObject r;
      bool b1 = name != null && name.Length > 0;
      if (!b1) {
        r = null;
      }
      else {
        p = null;
        b1 = kind == ObjectKind.Table;
        if (b1) {
          b1 = duration == 0;
          if (!b1) {
            p = GetConnectionCache(key).GetItem(name.ToUpper(), duration);
          }
          else {
            p = TableCache.GetItem(name.ToUpper(), 7200);
          }
        }
        else {
          b1 = kind == ObjectKind.View;
          if (b1) {
            b1 = duration == 0;
            if (!b1) {
              p = GetConnectionCache(key).GetRow(name, duration);
            }
            else {
              p = TableCache.GetRow(name.ToUpper(), 7200);
            }
          }
        }

        // Normalize. The value may have expired (-> null) OR never been set (-> null).
        r = (p == null ? null : p.Clone());
      }

      // Return.
      return r;
    }

    /// <summary>
    /// Duration 0 reads TableCache with 7200 seconds and any other value reads the per-connection
    /// cache; a hit is traced at level 5 with the column count.
    /// </summary>
    private ColumnInfo[] LoadColumns(string key, string name, int duration) {
      // This is the selected cache.

      ColumnInfo[] p = null;

      // Get global cache or connection dependent.
      bool b1 = duration == 0;
      if (!b1) {
        // Get the connection dependent cache.
        // Element level cache duration.
        p = GetConnectionCache(key).GetColumns(name.ToUpper(), duration);
      }
      else {
        // Get global cache.
        p = TableCache.GetColumns(name.ToUpper(), 7200);
      }

      ColumnInfo[] re;
      b1 = p != null;
      if (b1) {
        p = SchemaHelper.CloneColumns(p); // Enable cols to be added and configured post-retrieval.

        // Log it.
        middleware.WriteTrace("Retrieved " + p.Length + " cached columns of the table " + name + ".", 5);
      }

      // Return;
      re = p;

      return re;
    }

    /// <summary>
    /// Runs under syncRoot. A positive b expires every per-connection cache with that window, while
    /// TableCache always uses 7200 seconds whatever b is.
    /// </summary>
    private void ExpireCaches(int b) {
      // Meta data
      lock (syncRoot) {
        bool b1 = b > 0;
        if (b1) {
          foreach (string p in TableCaches.GetKeyCollection()) {
            TableCaches.Get(p).ExpireEntries(b);
          }
        }

        // Global cache.
        TableCache.ExpireEntries(7200);
      }
    }

    /// <summary>
    /// An unset or empty cachedbtype yields Generic. Otherwise StringUtil2.n checks the value
    /// against MySQL, SQLServer, Oracle, PostgreSQL and Generic in that order, and the first
    /// accepted one is returned. A value none of them accepts throws a ConnectionException that
    /// quotes it.
    /// </summary>
    private ProviderKind GetCacheDbType() {
      string cdp = middleware.GetStringSetting("cachedbtype");
      ProviderKind re;
      ProviderKind sld = ProviderKind.Generic;
      bool b1 = cdp != null && cdp.Length > 0;
      if (!b1) {
        re = sld;
        return re;
      }
      b1 = !StringUtil2.n(cdp, "MySQL");
      if (!b1) {
        re = ProviderKind.MySQL;
        return re;
      }
      else {
        b1 = !StringUtil2.n(cdp, "SQLServer");
        if (!b1) {
          re = ProviderKind.SQLServer;
          return re;
        }
        else {
          b1 = !StringUtil2.n(cdp, "Oracle");
          if (!b1) {
            re = ProviderKind.Oracle;
            return re;
          }
          else {
            b1 = !StringUtil2.n(cdp, "PostgreSQL");
            if (!b1) {
              re = ProviderKind.PostgreSQL;
              return re;
            }
            else {
              b1 = !StringUtil2.n(cdp, "Generic");
              if (!b1) {
                re = ProviderKind.Generic;
                return re;
              }
              else {
                throw ErrorFactory.w("ConnectionException", "The value for Cache DB Type was not recognized: [{0}]. Possible values are 'MySQL', 'SQLServer', 'Oracle', and 'Generic'.", cdp);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Keys are lower-cased, so connection keys that differ only in case share one cache; lookup
    /// and creation both run under syncRoot.
    /// </summary>
    private static ResultCache GetConnectionCache(string a) {
      // Get or create the connection cache.
      string c = a.ToLower();

      ResultCache o;
      lock (syncRoot) {
        // Use the existing connection dependent cache.
        o = TableCaches.Get(c);
        bool b1 = o == null;
        if (b1) {
          o = new ResultCache();
          TableCaches.Set(c, o);
        }
      }

      return o;
    }

    /// <summary>
    /// Splits the ExcludedTables setting on commas with MetadataHelper.w and compares each entry to
    /// a without regard to case; an unset or empty setting gives false.
    /// </summary>
    public static bool IsTableExcluded(string a) {
      // Check if the table is in the configured list.
      string csv = ConnectorRegistry.Settings.r(SettingKey.ExcludedTables);
      bool re = false;

      // Check if the value is set.
      bool b1 = csv == null
        || csv.Equals("");
      if (!b1) {
        string[] e = MetadataHelper.w(csv, true, ",");
        foreach (string s in e) {
          b1 = s.ToLower().Equals(a.ToLower());
          if (b1) {
            re = true;
          }
        }
      }

      return re;
    }

    /// <summary>
    /// Only ApplyCacheUpdate calls made after this point see the new value.
    /// </summary>
    public void SetDisabled(bool b) {
      this.disabled = b;
    }
  }

  /// <summary>
  /// Holds three independent timestamped tables for columns, schema items and rows. Keys are
  /// upper-cased on both store and lookup, so callers may pass any case. Getters take the allowed
  /// age and treat an expired entry as missing without removing it; removal only happens in
  /// ExpireEntries.
  /// </summary>
  internal class ResultCache {
    // This class facilitates query and metadata caching.
    private TypedHashtable<string, CacheEntry2> columnEntries = new TypedHashtable<string, CacheEntry2>();   // Column cache.
    private TypedHashtable<string, CacheEntry2> itemEntries = new TypedHashtable<string, CacheEntry2>();     // Item cache.
    private TypedHashtable<string, CacheEntry2> rowEntries = new TypedHashtable<string, CacheEntry2>();      // Row cache.

    /// <summary>
    /// Removes every entry for which IsExpired(c) is true.
    /// </summary>
    private void ExpireTable(TypedHashtable<string, CacheEntry2> b, int c) {
      // Expire the cache.
      ConnectionStringEntries e = b.GetKeyList();
      while (e.cS()) {
        string a = (string)e.cY();
        CacheEntry2 d = b.Get(a);
        bool b1 = d.IsExpired(c);
        if (b1) {
          // Clear key.
          b.Remove(a);
        }
      }
    }

    /// <summary>
    /// Returns null when the key is absent or the entry is older than e. The stored array reference
    /// itself is returned, so callers that need a private copy must clone it, as
    /// CacheManager.LoadColumns does.
    /// </summary>
    public ColumnInfo[] GetColumns(string a, int e) {
      // Get the expiring cached columns

      CacheEntry2 p = columnEntries.Get(a.ToUpper());
      ColumnInfo[] r;
      bool b1 = p == null || p.IsExpired(e);
      if (!b1) {
        r = (ColumnInfo[])p.Value;
      }
      else {
        r = null;
      }

      return r;
    }

    /// <summary>
    /// Each store replaces the whole entry and restarts its age from the current Clock.l() value.
    /// </summary>
    public void SetColumns(string a, ColumnInfo[] b) {
      // Store the record in the cache.
      CacheEntry2 p = new CacheEntry2();
      p.Value = b;
      p.Timestamp = Clock.l();
      columnEntries.Set(a.ToUpper(), p);
    }

    public SchemaObject GetItem(string a, int b) {
      // Get a cached item.
      CacheEntry2 p = itemEntries.Get(a.ToUpper());
      SchemaObject r;
      bool b1 = p == null || p.IsExpired(b);
      if (!b1) {
        r = (SchemaObject)p.Value;
      }
      else {
        r = null;
      }

      return r;
    }

    public void SetItem(string a, SchemaObject b) {
      // Cache an item.
      CacheEntry2 p = new CacheEntry2();
      p.Value = b;
      p.Timestamp = Clock.l();
      itemEntries.Set(a.ToUpper(), p);
    }

    public SchemaObject GetRow(string a, int b) {
      // Get a cached row.
      CacheEntry2 p = rowEntries.Get(a.ToUpper());
      SchemaObject r;
      bool b1 = p == null || p.IsExpired(b);
      if (!b1) {
        r = (SchemaObject)p.Value;
      }
      else {
        r = null;
      }

      return r;
    }

    public void SetRow(string a, SchemaObject b) {
      // Cache a row.
      CacheEntry2 p = new CacheEntry2();
      p.Value = b;
      p.Timestamp = Clock.l();
      rowEntries.Set(a.ToUpper(), p);
    }

    /// <summary>
    /// One expired entry makes the whole result null, and an empty table also yields null, so
    /// callers must treat null as a cache miss.
    /// </summary>
    public SchemaObject[] GetAllItems(int a) {
      // Get all cached items.
      ResultList<SchemaObject> p = new ResultList<SchemaObject>();
      ConnectionStringEntries e = itemEntries.GetKeyList();
      while (e.cS()) {
        String s1 = (String)e.cY();
        CacheEntry2 c = itemEntries.Get(s1);
        bool b1 = c.IsExpired(a);
        if (b1) {
          return null;
        }
        p.Add((SchemaObject)c.Value);
      }
      SchemaObject[] re;
      bool b2 = p.h() == 0;
      if (b2) {
        re = null;
      }
      else {
        re = p.f();
      }
      return re;
    }

    /// <summary>
    /// Same rule as GetAllItems, applied to the row table.
    /// </summary>
    public SchemaObject[] GetAllRows(int a) {
      // Get all cached rows.
      ResultList<SchemaObject> p = new ResultList<SchemaObject>();
      ConnectionStringEntries e = rowEntries.GetKeyList();
      while (e.cS()) {
        String s1 = (String)e.cY();
        CacheEntry2 c = rowEntries.Get(s1);
        bool b1 = c.IsExpired(a);
        if (b1) {
          return null;
        }
        p.Add((SchemaObject)c.Value);
      }
      SchemaObject[] re;
      bool b2 = p.h() == 0;
      if (b2) {
        re = null;
      }
      else {
        re = p.f();
      }
      return re;
    }

    /// <summary>
    /// Applies the same age limit to all three tables.
    /// </summary>
    public void ExpireEntries(int a) {
      // Clear all if appropriate.
      this.ExpireTable(columnEntries, a);
      this.ExpireTable(itemEntries, a);
      this.ExpireTable(rowEntries, a);
    }
  }
}
