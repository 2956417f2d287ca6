/*
 * Runs a replication statement that copies rows from source tables or queries into cache tables
 * and records each step in a status log. vC merges the statement's options with preferred options
 * read from the cache connection; vl checks provider support; vv builds the list of nA entries and
 * parses the start and end dates; vX then either runs status upgrades per entry or, under a shared
 * run id, locks each entry's cache table and calls nA.B. Each entry chooses a time column, and its
 * RangeCursor walks forward from the last recorded modification time in interval steps. For each
 * step it executes an optional get-deleted delete and then an upsert, reading the summary row back
 * through ag into an nz range. Counters, the cache connection, the status log and the option set p
 * are shared between the outer class and its nested entry classes.
 */
using System;

namespace ljo230d {

  #region CGH
  /// <summary>
  /// The base hooks vC, vl, vv, vR, vX, Rk and vp are overridden below. Fields set in one hook are
  /// read by later ones, so vv depends on vC having filled p and initError.
  /// </summary>
  internal sealed class CGH : BF {
    private FG logger;
    /// <summary>
    /// Built once in vv by BuildTables and iterated in order by vX; the order is the order in which
    /// entries were added there.
    /// </summary>
    private nA[] tables;
    /// <summary>
    /// Null unless a start date was configured; RangeCursor uses it only when no last-modified time
    /// exists for the entry.
    /// </summary>
    private FE startDate;
    /// <summary>
    /// Set in vv, defaulting to the current time; GetRangeEnd and RangeCursor.Advance clip every
    /// range at this value.
    /// </summary>
    private FE endDate;
    /// <summary>
    /// Reset at the start of each vX run and summed from every entry that finished, then reported
    /// by Rk.
    /// </summary>
    private int rowsUpserted;
    private int rowsDeleted;
    /// <summary>
    /// Stays null when p.cth is set; every status read and write checks for null first, so
    /// replication still runs without a log.
    /// </summary>
    private CGB statusLog;
    /// <summary>
    /// Opened lazily by P and reused by every cache statement; vp closes it only when its pW().t
    /// flag is set.
    /// </summary>
    private Pa cacheConnection;
    /// <summary>
    /// Filled once from SYS_SQLINFO and kept even when empty, so the query runs at most once per
    /// instance.
    /// </summary>
    private uav<String, String> sqlInfo;
    /// <summary>
    /// Holds any failure from vC so that it is thrown from vv rather than from setup.
    /// </summary>
    private Exception initError;
    /// <summary>
    /// Created lazily from statusLog, so statusLog must be set before GetStatusTable is called.
    /// </summary>
    private ulm statusTable;

    public uYD p;
    /// <summary>
    /// Tolerance compared by IsReplicationDue against the time since the last run; vC resets it to
    /// 0, and 0 means every entry is always due.
    /// </summary>
    public int cga;

    #region CGH(Constructors)
    /// <summary>
    /// The parameterless form keeps the provider support check in vl enabled.
    /// </summary>
    public CGH() : this(true) {
    }

    public CGH(bool checkSupport) {
      // vl reads I; false skips the provider capability test.
      I = checkSupport;
    }

    #endregion

    /// <summary>
    /// Marker meaning that no time column was found, compared by reference everywhere, so it must
    /// never be replaced by another Ctt with a null name.
    /// </summary>
    private static Ctt NoTimeColumn = new Ctt(null);
    public static String cfo = "evdefen_sync_status.db";

    #region Methods
    /// <summary>
    /// Collects the option set p. Any failure is stored rather than thrown, so that it is rethrown
    /// from vv.
    /// </summary>
    public override void vC() {
      base.vC();
      try {
        Pa connection = P();
        // Options advertised by the cache connection itself, parsed from its SYS_SQLINFO rows.
        uYD preferred = GetPreferredOptions(GetSqlInfo(connection));
        uav<String, String> options = GetOptions(boy.Kb().Br());
        // Combines the current name, the statement's own settings and the preferred options into
        // one option object.
        p = uYD.P(u.Eu(), options, preferred);
        // An empty temp table name is replaced with a fixed default so later settings always carry
        // a name.
        if (vE.qq(p.cto)) {
          p.cto = "evdefen_r_temp";
        }
        // Reads the ReplicateUseTempTable connection setting, defaulting to false.
        p.X = IBI.O.c(uNv.ReplicateUseTempTable, false);
      } catch (Exception ex) {
        initError = ex;
      }
      cga = 0;
    }

    protected internal override void vl() {
      base.vl();
      if (I && !u.Kr(zD.r)) {
        throw CNC.P("ReplicationStatement", "The provider does not allow the \"{0}\" operation.", "REPLICATE");
      }
    }

    protected internal override void vv() {
      // Surfaces a setup failure from vC at validation time.
      if (initError != null) {
        throw initError;
      }
      logger = u.En();
      // Builds every entry and calls WE on each, which fetches schemas, so metadata errors appear
      // here.
      tables = BuildTables(boy.Kb());
      // When p.c is set, only the status log is opened, unless p.cth is set; dates are not parsed
      // and the status table version is not checked.
      if (p.c) {
        if (!p.cth) {
          statusLog = CGB.s(u, p);
        }
      }
      else {
        startDate = null;
        // A missing start date leaves startDate null, so RangeCursor falls back to other sources
        // for its first start.
        if (!vE.qq(p.V)) {
          try {
            startDate = FE.L(p.V);
          }
          catch (Exception ex) {
            String message = CNC.P("Failed to parse ReplicateStartDate.");
            String detail = CNC.P("Error parsing date value [{0}].", new object[] { p.V });
            // Both messages are joined and the parse error is kept as the inner exception.
            throw new Exception(message + detail, ex);
          }
        }
        if (vE.qq(p.E)) {
          // With no end date, the moment of validation becomes the upper bound of all ranges in
          // this run.
          endDate = FE.a();
        }
        else {
          try {
            endDate = FE.L(p.E);
          }
          catch (Exception ex) {
            String message = CNC.P("Failed to parse ReplicateEndDate.");
            String detail = CNC.P("Error parsing date value [{0}].", new object[] { p.E });
            throw new Exception(message + detail, ex);
          }
        }
        // Forces delete skipping with the same two flags that GetPreferredOptions sets when the
        // cache does not support DELETE; BuildDeletedRange checks both.
        if (boy.Ke().H()) {
          p.u = true;
          p.R = "SkipDelete";
        }
        if (!p.cth) {
          statusLog = CGB.s(u, p);
          ulm table = GetStatusTable();
          // Refuses to run while the status table reports the old layout, so status rows are never
          // written into it.
          if (table.N()) {
            throw CNC.P("ReplicationStatement", "The status table is the old version. Please run the upgrade statement first.");
          }
        }
      }
    }

    protected internal override void vR() {
      base.vR();
      if (logger != null) {
        logger.k(2, lv.W.P(u.a()), CNN.P("Executing query: [{0}]", boy.e()));
      }
    }

    /// <summary>
    /// Two modes. When p.c is set, it runs a status upgrade per entry and returns the summed count.
    /// Otherwise it replicates every entry under a run id and returns the upserted row count.
    /// </summary>
    protected internal override GI vX() {
      GI result;
      if (p.c) {
        int total = 0;
        foreach (nA table in tables) {
          // Each upgrade result is a single count row; EM reads it.
          GI upgraded = RunStatusUpgrade(table.cgc);
          total += upgraded.EM();
        }
        result = new CGK(u, null).e(total).N();
      }
      else {
        String runId = null;
        rowsUpserted = 0;
        rowsDeleted = 0;
        try {
          // A run id is registered with the current time; nA.B checks it before each range and
          // stops when CGt.r reports that it is no longer active.
          runId = CGt.d(this, FE.a());
          CGt.T(runId, true);
          foreach (nA table in tables) {
            ulN tableLock = null;
            try {
              // The lock is named after the cache table, so two runs targeting the same cache
              // table wait on each other.
              tableLock = AcquireTableLock(table.Wv());
              table.B(runId, this.d());
            }
            catch (uFz) {
              if (logger != null) {
                logger.k(4, lv.ave.P(u.a()).e("Warning"), CNN.P("The [{0}] cache table is locked.", table.Wv().U()));
              }
              continue;
            }
            catch (Exception ex) {
              if (logger != null) {
                logger.k(1, lv.ave.P(u.a()), CNN.P("Cache failed: {0}", vE.nc(ex)));
              }
              // Other failures are skipped only when p.csz is set and there is more than one
              // entry; a single-entry run always rethrows.
              if (p.csz && tables.Length > 1) {
                continue;
              }
              throw;
            }
            finally {
              // Runs on every path, including continue, so a skipped entry never keeps its lock.
              ReleaseTableLock(tableLock);
            }
            // Reached only after a successful B call, so skipped entries add nothing to the
            // totals.
            rowsUpserted += table.i();
            rowsDeleted += table.L();
          }
          // The returned count holds upserted rows only; deletions appear only in the Rk log
          // message.
          result = new CGK(u, null).e(rowsUpserted).N();
        }
        catch (Exception ex) {
          if (logger != null) {
            logger.k(0, lv.LL.P(u.a()), "Replication Failed. Error: {0}", Imz.K(ex));
          }
          throw;
        }
        finally {
          // Always releases the run id, even when CGt.d threw and runId is still null.
          CGt.x(runId);
        }
      }
      return result;
    }

    protected internal override GI Rk(GI f) {
      if (logger != null) {
        // The elapsed time is measured from bpj, which is held by the base class.
        String message = CNN.P("Executed  query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", boy.e(), rowsDeleted, rowsUpserted, IIY.K() - bpj);
        logger.k(1, lv.LL.P(u.a()), message);
      }
      return f;
    }

    public override void vp() {
      // A connection whose pW().t flag is false is neither closed nor cleared here.
      if (cacheConnection != null && cacheConnection.pW().t) {
        cacheConnection.pt();
        cacheConnection = null;
      }
      base.vp();
    }

    #region Support Methods
    /// <summary>
    /// Returns the shared cache connection. It first asks u.EW(true); if that connection's pW().t
    /// flag is set, it keeps it and calls pE, otherwise it takes u.EW(false) instead. Later calls
    /// return the stored connection.
    /// </summary>
    public Pa P() {
      if (cacheConnection == null) {
        Pa connection = u.EW(true);
        if (connection.pW().t) {
          cacheConnection = connection;
          cacheConnection.pE();
        }
        else {
          cacheConnection = u.EW(false);
        }
      }
      return cacheConnection;
    }

    /// <summary>
    /// Executes statement f with parameter set h; ExecuteRange uses it to run each range.
    /// </summary>
    protected internal GI L(BE f, uCN h) {
      GI result = f.Rq(h);
      return result;
    }

    /// <summary>
    /// Writes one status row. On success the modified time is the range end if there is one, else
    /// the last record time from the summary, else the run time, but only when the entry has a time
    /// column and the range touched rows. Example: no range end, no last record time, 5 rows and a
    /// time column gives runTime. On error the status is E, the message is the error, and the
    /// modified time stays null.
    /// </summary>
    private void WriteStatus(CoC table, int affected, int rangeRows, FE runTime, FE rangeEnd, FE lastRecordTime, String error, CQx timeColumn) {
      FE modified = null;
      String status;
      String message;
      if (vE.qq(error)) {
        if (rangeEnd != null) {
          modified = rangeEnd;
        }
        if (modified == null) {
          if (lastRecordTime != null) {
            modified = lastRecordTime;
          }
        }
        if (modified == null && timeColumn != NoTimeColumn && rangeRows > 0) {
          modified = runTime;
        }
        status = "S";
        message = "Records affected: " + affected;
      }
      else {
        status = "E";
        message = error;
      }
      statusLog.k(table, modified, runTime, status, message, affected, "");
    }

    /// <summary>
    /// Builds the entry list in a fixed order: collect entries, call WE on each, remove excluded
    /// tables, then drop listed columns. WE must come first because column removal works on the
    /// column lists that WE builds.
    /// </summary>
    private nA[] BuildTables(CoC statement) {
      Car<nA> list = new Car<nA>();
      // When a prefix is set, every table becomes a query entry whose cache table is the prefix
      // followed by the table name.
      String prefix = p.x;
      if (statement.x()) {
        bool withCatalog = IBI.O.e(uNv.IncludeCatalog);
        bool withSchema = IBI.O.e(uNv.IncludeSchema);
        Cat allTables = u.F(null, null, null);
        IIx<uCl> tableEntries = allTables.N().x();
        try {
          while (tableEntries.MoveNext()) {
            uCl entry = tableEntries.Current;
            // Catalog and schema are kept in the name only when the IncludeCatalog and
            // IncludeSchema settings are on.
            Col name = new Col(withCatalog ? entry.L() : null, withSchema ? entry.m() : null, entry.N());
            if (!vE.qq(prefix)) {
              list.Add(CreatePrefixedTable(name, prefix));
            }
            else {
              list.Add(new nM(this, name));
            }
          }
        }
        finally {
          ((IDisposable) tableEntries).Dispose();
        }
        Cat allViews = u.P(null, null, null);
        IIx<uCl> viewEntries = allViews.N().x();
        try {
          while (viewEntries.MoveNext()) {
            uCl entry = viewEntries.Current;
            Col name = new Col(withCatalog ? entry.L() : null, withSchema ? entry.m() : null, entry.N());
            if (!vE.qq(prefix)) {
              list.Add(CreatePrefixedTable(name, prefix));
            }
            else {
              list.Add(new nM(this, name));
            }
          }
        }
        finally {
          ((IDisposable) viewEntries).Dispose();
        }
        // Names from the ReplicateAllExcludedTables setting are parsed and applied only in the
        // all-tables mode.
        String[] excluded = IBI.O.K(uNv.ReplicateAllExcludedTables);
        if (excluded != null && excluded.Length > 0) {
          foreach (String excludedName in excluded) {
            Col parsed = CBW.r(new CoG(excludedName));
            ExcludeTable(list, new Col(parsed.e(), parsed.g(), parsed.U()));
          }
        }
      }
      else {
        if (statement.c().B() > 0) {
          CQE<Col> names = statement.c().K();
          try {
            while (names.MoveNext()) {
              Col name = names.Current;
              if (!vE.qq(prefix)) {
                list.Add(CreatePrefixedTable(name, prefix));
              }
              else {
                list.Add(new nM(this, name));
              }
            }
          }
          finally {
            ((IDisposable) names).Dispose();
          }
        }
        else {
          // A statement with a query becomes a query entry named by the statement; without one,
          // the statement's single target table becomes a table entry.
          if (statement.BD() != null) {
            list.Add(new nw(this, ((CQS) statement).x(), statement.BD()));
          }
          else if (statement.BD() == null) {
            list.Add(new nM(this, statement.Wn()));
          }
        }
      }
      IIx<nA> entries = list.x();
      try {
        while (entries.MoveNext()) {
          nA entry = entries.Current;
          // WE fetches schemas and builds column lists, so an unknown table fails here before
          // anything is replicated.
          entry.WE();
        }
      }
      finally {
        ((IDisposable) entries).Dispose();
      }
      // Exclusions apply to the whole list, whatever mode built it.
      if (statement.N().B() > 0) {
        CQE<Col> exclusions = statement.N().K();
        try {
          while (exclusions.MoveNext()) {
            Col name = exclusions.Current;
            ExcludeTable(list, name);
          }
        }
        finally {
          ((IDisposable) exclusions).Dispose();
        }
      }
      // Each listed column must be qualified by a table. The matching entry's lW is called with
      // the column name; a table entry removes that column, a query entry ignores it, and a column
      // whose table matches no entry is silently skipped.
      if (statement.m().B() > 0) {
        CQE<CQx> inclusions = statement.m().K();
        try {
          while (inclusions.MoveNext()) {
            CQx column = inclusions.Current;
            Col owningTable = column.Xf();
            if (owningTable != null && !vE.qq(owningTable.U())) {
              nA entry = FindTableEntry(list, owningTable);
              if (entry != null) {
                entry.lW(column.L());
              }
            }
            else {
              throw CNC.P("ReplicateStatement", "The column '{0}' in the include expression must contain a table name, such as Table1.Column1", column.L());
            }
          }
        }
        finally {
          ((IDisposable) inclusions).Dispose();
        }
      }
      nA[] result = list.o();
      return result;
    }

    /// <summary>
    /// The final argument true is passed through to u.m unchanged.
    /// </summary>
    private WW GetTableSchema(Col table) {
      WW schema = u.m(table.e(), table.g(), table.U(), true);
      return schema;
    }

    /// <summary>
    /// Builds one schema per source table of the query, keyed by lowercase name so that
    /// nw.GetSchema can look it up without regard to case.
    /// </summary>
    private uav<String, WW> GetViewSchemas(CQS view) {
      uav<String, WW> schemas = new uav<String, WW>();
      CQE<Col> sources = CoQ.T(view).K();
      try {
        while (sources.MoveNext()) {
          Col source = sources.Current;
          schemas.K(source.H().ToLower(), u.m(source.e(), source.g(), source.U(), true));
        }
      }
      finally {
        ((IDisposable) sources).Dispose();
      }
      return schemas;
    }

    /// <summary>
    /// Searches tables first, then views, and returns the first match. A name with no match throws
    /// instead of returning null.
    /// </summary>
    private uCl FindTable(Col table) {
      Cat matchingTables = u.F(table.e(), table.g(), table.U());
      if (matchingTables != null && matchingTables.P() > 0) {
        uCl found = matchingTables.g(0);
        return found;
      }
      Cat matchingViews = u.P(table.e(), table.g(), table.U());
      if (matchingViews != null && matchingViews.P() > 0) {
        uCl found = matchingViews.g(0);
        return found;
      }
      throw CNC.P("ListTables", "A table could not be found that matches {0}.", table.d());
    }

    /// <summary>
    /// Excluding a name that matches no entry is not an error; it only logs a warning.
    /// </summary>
    private void ExcludeTable(Car<nA> list, Col table) {
      nA entry = FindTableEntry(list, table);
      if (entry != null) {
        list.Remove(entry);
        if (logger != null) {
          logger.k(4, lv.LL.P(u.a()), "Exclude the table '{0}'", table.U('[', ']'));
        }
      }
      else {
        if (logger != null) {
          logger.k(2, lv.LL.P(u.a()).e("Warning"), "Unable to exclude the table '{0}'. No such table included in the current Replication.", table.U('[', ']'));
        }
      }
    }

    /// <summary>
    /// Wraps a table as SELECT * FROM table in a query entry, then replaces the entry's statement
    /// with one whose target is the prefixed name. Example: prefix c_ and table Orders give target
    /// c_Orders. nw.WE reads that target as the cache table.
    /// </summary>
    private nA CreatePrefixedTable(Col table, String prefix) {
      CoN query = new CoI(new Cma());
      CQa<CQx> columns = new CQa<CQx>();
      columns.Add(new CoW());
      query.kq(table);
      query.kE(columns);
      nA entry = new nw(this, table.U(), query);
      CoC statement = new CoC(null);
      Col target = new Col(prefix + table.U());
      statement.kq(target);
      statement.s(query);
      entry.cgc = statement;
      return entry;
    }

    /// <summary>
    /// Chooses a first start time for an entry that has no last-modified time and no configured
    /// start. It tries the ReplicateStartDateQuery template, then the MIN-style function, then
    /// DefaultReplicateStartDate; it returns null when the entry has no time column.
    /// </summary>
    private FE GetInitialStartTime(nA table) {
      CQx timeColumn = table.Wq();
      FE start, result;
      if (timeColumn != NoTimeColumn) {
        start = GetStartTimeFromQuery(table, timeColumn);
        if (start == null) {
          start = GetMinTimeFromTable(table, timeColumn);
        }
        if (start == null) {
          start = GetDefaultStartTime();
        }
        result = start;
      }
      else {
        result = null;
      }
      return result;
    }

    /// <summary>
    /// A value that cannot be parsed is logged and yields null, so the entry runs without a lower
    /// bound.
    /// </summary>
    private FE GetDefaultStartTime() {
      String configured = IBI.O.L(uNv.DefaultReplicateStartDate, null);
      if (!vE.qq(configured)) {
        FE start = null;
        try {
          start = FE.L(configured);
        }
        catch (Exception ex) {
          if (logger != null) {
            logger.k(2, lv.LL.P(u.a()), vE.nc(ex));
          }
        }
        return start;
      }
      return null;
    }

    /// <summary>
    /// Runs the configured ReplicateStartDateFunction over the time column as a one-row query
    /// against the entry's source. Only a DateTime or FE in the first column is accepted. Any error
    /// is logged and gives null, so GetInitialStartTime moves on to its next fallback.
    /// </summary>
    private FE GetMinTimeFromTable(nA table, CQx timeColumn) {
      String function = IBI.O.L(uNv.ReplicateStartDateFunction, null);
      if (!vE.qq(function)) {
        CJW command = null;
        GI reader = null;
        FE start = null;
        try {
          CQa<CQt> arguments = new CQa<CQt>();
          arguments.Add(new Ctt(timeColumn.L()));
          CQa<CQx> columns = new CQa<CQx>();
          // The function column is given the alias Min.
          columns.Add(new CtE(function, "Min", arguments));
          CoI query = new CoI(null);
          query.kq(table.WR().Wn());
          query.kE(columns);
          CQl builder = CQl.x();
          builder.L(query);
          command = new CJW();
          command.P(u);
          command.Rl(CxH.T(builder.L()));
          command.K(1);
          command.vC();
          reader = ExecuteCacheQuery(command);
          if (reader.El()) {
            object value = reader.pA(0, 6);
            if (value is DateTime) {
              start = new FE((DateTime) value);
            }
            else if (value is FE) {
              start = (FE) value;
            }
          }
        }
        catch (Exception ex) {
          if (logger != null) {
            logger.k(2, lv.LL.P(u.a()), vE.nc(ex));
          }
        }
        finally {
          // The reader and the command are closed in separate guarded blocks, so a failure closing
          // one does not stop the other from closing.
          if (reader != null) {
            try {
              reader.Ek();
            }
            catch (Exception) {
            }
          }
          if (command != null) {
            try {
              command.vp();
            }
            catch (Exception) {
            }
          }
        }
        return start;
      }
      return null;
    }

    /// <summary>
    /// Fills the ReplicateStartDateQuery template, replacing the names table and time_check_column
    /// with the SQL text of the source table and the time column. It runs the result and reads a
    /// date from the first column. Errors are logged and return null.
    /// </summary>
    private FE GetStartTimeFromQuery(nA table, CQx timeColumn) {
      String template = IBI.O.L(uNv.ReplicateStartDateQuery, null);
      if (!vE.qq(template)) {
        CJW command = null;
        GI reader = null;
        FE start = null;
        try {
          CQl builder = CQl.x();
          CQa<CQx> columns = new CQa<CQx>();
          columns.Add(timeColumn);
          IIQ values = new IIQ();
          values.N("table", builder.hA(table.Wt()));
          values.N("time_check_column", builder.hW(columns));
          template = vE.yF(template, values);
          CxH sql = CxH.T(template);
          command = new CJW();
          command.P(u);
          command.Rl(sql);
          command.K(1);
          command.vC();
          reader = ExecuteCacheQuery(command);
          if (reader.El()) {
            object value = reader.pA(0, 6);
            if (value is DateTime) {
              start = new FE((DateTime) value);
            }
            else if (value is FE) {
              start = (FE) value;
            }
          }
        }
        catch (Exception ex) {
          if (logger != null) {
            logger.k(2, lv.LL.P(u.a()), vE.nc(ex));
          }
        }
        finally {
          if (reader != null) {
            try {
              reader.Ek();
            }
            catch (Exception) {
            }
          }
          if (command != null) {
            try {
              command.vp();
            }
            catch (Exception) {
            }
          }
        }
        return start;
      }
      return null;
    }

    /// <summary>
    /// Decides whether an entry should replicate now. It is always due when cga is 0, when p.cte or
    /// p.s is set, when there is no last run time, or when the elapsed time cannot be computed.
    /// Otherwise it is skipped while elapsed is less than cga; for example, cga 60 and elapsed 30
    /// skip the entry.
    /// </summary>
    private bool IsReplicationDue(FE lastRunTime) {
      if (cga == 0) {
        return true;
      }
      if (p.cte || p.s) {
        return true;
      }
      if (lastRunTime == null) {
        return true;
      }
      try {
        long elapsed = FE.a().r(lastRunTime, 3);
        if (elapsed < cga) {
          return false;
        }
      }
      catch (Exception) {
      }
      return true;
    }

    /// <summary>
    /// The configured start date applies only to entries that have a time column.
    /// </summary>
    private FE GetConfiguredStartDate(nA table) {
      CQx timeColumn = table.Wq();
      FE result;
      if (timeColumn == NoTimeColumn) {
        result = null;
      }
      else {
        result = startDate;
      }
      return result;
    }

    /// <summary>
    /// Returns the end of the range that begins at start: start plus interval, clipped to endDate.
    /// With no endDate, a computed end that is not before now gives null, meaning the range is
    /// open. A non-positive interval or a null start also gives null, which makes a single range.
    /// Example: if start plus interval lands past endDate, endDate itself is returned.
    /// </summary>
    private FE GetRangeEnd(FE start, int interval) {
      if (interval > 0 && start != null) {
        FE end = new FE(start.uN());
        end.a(interval);
        if (endDate != null) {
          if (end.e(endDate) >= 0) {
            return endDate;
          }
          return end;
        }
        if (end.e(FE.a()) < 0) {
          return end;
        }
      }
      return null;
    }

    private ulm GetStatusTable() {
      if (statusTable == null) {
        statusTable = new ulm(u, statusLog.V(), p);
      }
      return statusTable;
    }

    /// <summary>
    /// Calls the status table upgrade for one entry's statement and wraps the count in a one-row
    /// result.
    /// </summary>
    private GI RunStatusUpgrade(CoC table) {
      ulm status = GetStatusTable();
      GI result = new CGK(u, null).e(status.c(table, statusLog.J(), statusLog.d())).N();
      return result;
    }

    private GI ExecuteCacheQuery(BF statement) {
      try {
        if (logger != null) {
          logger.k(1, lv.ave.P(u.a()), CNN.P("Executing cache query: [{0}]", statement.e().e()));
        }
        long started = IIY.K();
        // Only statements of type CJK get U(1) before execution.
        if (statement is CJK) {
          ((CJK) statement).U(1);
        }
        GI result = statement.Rq(new uCN());
        if (logger != null) {
          logger.k(1, lv.LL.P(u.a()), CNN.P("Success: ({0} ms)", IIY.K() - started));
        }
        return result;
      }
      catch (Exception ex) {
        if (logger != null) {
          logger.k(1, lv.LL.P(u.a()), CNN.P("Error: {0}", vE.nc(ex)));
        }
        throw;
      }
    }

    /// <summary>
    /// Runs one range with its bound parameters, then copies the summary row's last record time,
    /// affected rows and error message into the range. It returns the affected count. An error
    /// message in the summary does not throw here; nA.B checks range.k after this call.
    /// </summary>
    private int ExecuteRange(BE statement, nz range) {
      GI reader = null;
      try {
        reader = L(statement, range.P());
        ag summary = new ag(reader);
        summary.N();
        range.e = summary.p;
        range.s = summary.cgr;
        range.k = summary.v;
      }
      catch (Exception ex) {
        if (logger != null) {
          logger.k(1, lv.ave.P(u.a()), vE.nc(ex));
        }
        throw;
      }
      finally {
        if (reader != null) {
          try {
            reader.Ek();
          }
          catch (Exception) {
          }
        }
      }
      return range.s;
    }

    private ulN AcquireTableLock(Col table) {
      String name = table.d();
      ulN tableLock = ulN.P(name, 0);
      // Waits for the lock for the time given by the ReplicateWaitTime property, or 1200000 when
      // that property is missing or cannot be read.
      int waitTime = vE.pr(u.ER("ReplicateWaitTime"), 1200000);
      tableLock.kG(waitTime);
      return tableLock;
    }

    private void ReleaseTableLock(ulN tableLock) {
      if (tableLock != null) {
        tableLock.Xn();
      }
    }

    private BE CreateCacheStatement() {
      BE statement = new BE(false);
      // Binds to the cache connection only if P has already opened it; PrepareUpsert and
      // PrepareDelete bind it again each time.
      if (cacheConnection != null) {
        statement.P(cacheConnection);
      }
      return statement;
    }

    /// <summary>
    /// Reads name/value pairs from SYS_SQLINFO, but only when the connection's pW().V flag is set.
    /// Null values are skipped. Any failure is swallowed, leaving whatever pairs were read before
    /// it.
    /// </summary>
    private uav<String, String> GetSqlInfo(Pa connection) {
      if (sqlInfo == null) {
        sqlInfo = new uav<String, String>();
        if (connection.pW().V) {
          CxH sql = CxH.T("SELECT [NAME], [VALUE] FROM [SYS_SQLINFO]");
          DK command = null;
          GI reader = null;
          try {
            command = connection.pD(new uCY(sql, 1));
            reader = connection.fX(command, null, 0);
            while (reader.El()) {
              String name = (String) reader.pA(0, 16);
              String value = (String) reader.pA(1, 16);
              if (value != null) {
                sqlInfo.K(name, value);
              }
            }
          }
          catch (Exception) {
          }
          finally {
            if (reader != null) {
              try {
                reader.Ek();
              }
              catch (Exception) {
              }
            }
            if (command != null) {
              try {
                command.tG();
              }
              catch (Exception) {
              }
            }
          }
        }
      }
      return sqlInfo;
    }

    /// <summary>
    /// Builds the cache's preferred options. PREFERRED_CACHE_OPTIONS, when present and not empty,
    /// is parsed into settings. A SQL_CAP list without DELETE turns on delete skipping; for
    /// example, SELECT,INSERT sets u and R to SkipDelete.
    /// </summary>
    private static uYD GetPreferredOptions(uav<String, String> info) {
      uYD preferred;
      if (info.ContainsKey("PREFERRED_CACHE_OPTIONS")) {
        uav<String, String> values = new uav<String, String>();
        String cacheOptions = info.o("PREFERRED_CACHE_OPTIONS");
        if (!vE.qq(cacheOptions)) {
          uYD.K(cacheOptions, values);
        }
        preferred = uYD.P("", values, null);
      }
      else {
        preferred = new uYD();
      }
      if (info.ContainsKey("SQL_CAP")) {
        String capabilities = info.o("SQL_CAP");
        if (!vE.qq(capabilities)) {
          String[] parts = vE.Ua(capabilities, ',');
          if (vE.pj(parts, "DELETE") == -1) {
            preferred.u = true;
            preferred.R = "SkipDelete";
          }
        }
      }
      return preferred;
    }

    /// <summary>
    /// Matches catalog and schema only when the search name has them, and always matches the table
    /// name through vE.pb. The first matching entry is returned, or null if none match.
    /// </summary>
    private static nA FindTableEntry(Car<nA> list, Col table) {
      IIx<nA> entries = list.x();
      try {
        while (entries.MoveNext()) {
          nA entry = entries.Current;
          Col name = entry.cgb;
          if (table.e() != null && !vE.pb(table.e(), name.e())) {
            continue;
          }
          if (table.g() != null && !vE.pb(table.g(), name.g())) {
            continue;
          }
          if (!vE.pb(table.U(), name.U())) {
            continue;
          }
          return entry;
        }
      }
      finally {
        ((IDisposable) entries).Dispose();
      }
      return null;
    }

    /// <summary>
    /// Returns null for no settings. Otherwise it maps each setting's lowercase name to its value,
    /// with an empty default applied through N("").
    /// </summary>
    private static uav<String, String> GetOptions(CQa<CQP> settings) {
      if (settings != null && settings.B() > 0) {
        uav<String, String> options = new uav<String, String>();
        CQE<CQP> entries = settings.K();
        try {
          while (entries.MoveNext()) {
            CQP setting = entries.Current;
            options.K(setting.o().ToLower(), setting.g().Xy().N(""));
          }
        }
        finally {
          ((IDisposable) entries).Dispose();
        }
        return options;
      }
      return null;
    }

    #endregion
    #endregion

    #region CGH::nA
    /// <summary>
    /// One replicated source: a plain table (nM) or a query (nw). Subclasses provide the source
    /// name, query, cache table and time column; B runs the range loop against them.
    /// </summary>
    internal abstract class nA {
      /// <summary>
      /// The name the entry was created from, matched by FindTableEntry for exclusions and column
      /// removal.
      /// </summary>
      public Col cgb;
      /// <summary>
      /// The statement whose target is the cache table; it also serves as the key for status log
      /// reads and writes.
      /// </summary>
      public CoC cgc;
      protected Col sourceTable;
      protected Col cacheTable;
      protected CQa<CQx> columns;
      protected CGH owner;
      protected FG logger;
      protected uYD options;

      protected int upserted = 0;
      protected int deleted = 0;
      /// <summary>
      /// Null means not yet resolved; Wq fills it once, with NoTimeColumn when nothing fits, and WE
      /// resets it.
      /// </summary>
      protected CQx timeColumn = null;

      #region nA(Constructors)
      protected nA(CGH parent, Col table) {
        owner = parent;
        cgb = table;
        logger = owner.u.En();
        options = owner.p;
        // Starts as the outer statement's Kb(); nM and CreatePrefixedTable replace it.
        cgc = ((BF) parent).e().Kb();
      }

      #endregion

      #region Methods
      public abstract void lW(String column);

      public abstract Col Wt();

      public abstract CQS WR();

      public abstract Col Wv();

      public abstract CQx Wq();

      protected abstract WW GetSchema(Col table);

      public int i() {
        return upserted;
      }

      public int L() {
        return deleted;
      }

      /// <summary>
      /// Subclasses call this last, after rebuilding their columns, so the time column is resolved
      /// again against the new schema.
      /// </summary>
      public virtual void WE() {
        upserted = 0;
        deleted = 0;
        timeColumn = null;
      }

      /// <summary>
      /// Replicates one entry and returns the rows upserted. It reads the last run and modification
      /// times from the status log, skips the entry if it is not due, then runs ranges from the
      /// cursor. Each range may run a delete first and then an upsert, and status is written after
      /// each range until the cursor is exhausted.
      /// </summary>
      public int B(String runId, uCN parameters) {
        FE rangeTime = FE.a();
        upserted = 0;
        deleted = 0;
        FE lastRunTime = null;
        FE lastModified = null;
        bool hasStatus = false;
        if (owner.statusLog != null) {
          // When p.cte or p.s is set, the log is not read, so the run starts without a
          // last-modified time and without deletes.
          if (!options.cte && !options.s) {
            owner.statusLog.V(cgc);
            if (owner.statusLog.s()) {
              hasStatus = true;
              lastRunTime = owner.statusLog.m();
              lastModified = owner.statusLog.w();
            }
          }
        }
        if (!owner.IsReplicationDue(lastRunTime)) {
          if (logger != null) {
            object[] args = new object[1];
            args[0] = (lastModified == null) ? "" : lastRunTime.ToString();
            logger.k(2, lv.ave.P(owner.u.a()), "LastModifiedTime, '{0}' is within Cache Tolerance. Skipping Replicate command.", args);
          }
          return 0;
        }
        else {
          bool continuing = false;
          RangeCursor cursor = new RangeCursor(this, lastModified);
          BE statement = owner.CreateCacheStatement();
          // Null when the entry's query selects no columns; the loop then never runs and 0 is
          // returned.
          nz range = BuildUpsertRange(cursor, parameters);
          nz deletedRange = null;
          if (hasStatus) {
            // Deletes are considered only when the status log had a prior record for this entry.
            deletedRange = BuildDeletedRange(cursor);
          }
          try {
            while (range != null) {
              // Checked before every range, so an interrupted run stops between ranges rather than
              // in the middle of one.
              if (runId != null && !CGt.r(runId)) {
                throw new Exception("Operation interrupted.");
              }
              if (deletedRange != null) {
                try {
                  PrepareDelete(statement, runId, deletedRange);
                  owner.ExecuteRange(statement, deletedRange);
                }
                catch (Exception) {
                  // Delete failures are ignored only when options.cti is set.
                  if (!options.cti) {
                    throw;
                  }
                }
              }
              #region Doing the UPSERT function
              PrepareUpsert(statement, runId, range);
              // Later ranges clear bit 1 of M and U, and of F unless f is set, and set S, so
              // options carried by that bit apply to the first range only.
              if (continuing) {
                if (!statement.bpu.f) {
                  statement.bpu.F &= ~1;
                }
                statement.bpu.M &= ~1;
                statement.bpu.U &= ~1;
                statement.bpu.S = true;
              }
              upserted += owner.ExecuteRange(statement, range);
              #endregion
              #region Update the status log
              // An error reported in the summary row becomes an exception after the rows are
              // counted, so the catch below writes it to the status log.
              if (!vE.qq(range.k)) {
                throw new Exception(range.k);
              }
              if (owner.statusLog != null) {
                // The count passed is the running total for the entry, while range.s covers this
                // range alone.
                owner.WriteStatus(cgc, upserted, range.s, rangeTime, range.K, range.e, range.k, this.timeColumn);
              }
              #endregion
              // Advance returns false once there is no end or the end reached endDate; otherwise
              // the next window is built.
              if (!cursor.Advance()) {
                #region No more range, exit "while loop"
                break;
                #endregion
              }
              #region More ranges left, continue
              range = BuildUpsertRange(cursor, parameters);
              if (hasStatus) {
                deletedRange = BuildDeletedRange(cursor);
              }
              // Each range records its own start moment as its run time.
              rangeTime = FE.a();
              continuing = true;
              #endregion
            }
          }
          catch (Exception ex) {
            #region Update the status log, in case an exception occurs
            // The failing range's error text replaces any earlier message before the status is
            // written.
            if (range != null && owner.statusLog != null) {
              range.k = vE.nc(ex);
              owner.WriteStatus(cgc, upserted, range.s, rangeTime, range.K, range.e, range.k, this.timeColumn);
            }
            #endregion
            throw;
          }
          finally {
            try {
              // The statement is disposed on every path, and a disposal failure is ignored.
              statement.vp();
            }
            catch (Exception) {
            }
          }
          return upserted;
        }
      }
      #endregion

      #region Support Methods
      /// <summary>
      /// Keeps the catalog only when IncludeCatalog is off and the schema only when IncludeSchema
      /// is off; the table name is always kept.
      /// </summary>
      protected Col GetSourceTable(Col table) {
        String catalog = null;
        String schema = null;
        if (!IBI.O.c(uNv.IncludeCatalog, false)) {
          catalog = table.e();
        }
        if (!IBI.O.c(uNv.IncludeSchema, false)) {
          schema = table.g();
        }
        Col result = new Col(catalog, schema, table.U());
        return result;
      }

      /// <summary>
      /// Returns key column names ordered by their 1-based key position; for example, B at position
      /// 2 and A at position 1 give [A, B]. On failure it logs and returns null, or the partly
      /// filled array if the failure came after allocation.
      /// </summary>
      protected String[] GetPrimaryKeys(Col table) {
        String[] keys = null;
        try {
          uNW[] keyColumns = owner.u.m(table.e(), table.g(), table.U());
          keys = new String[keyColumns.Length];
          for (int index = 0; index < keyColumns.Length; index++) {
            int position = keyColumns[index].s();
            keys[position - 1] = keyColumns[index].a();
          }
        }
        catch (Exception ex) {
          if (logger != null) {
            logger.ft(2, "[" + owner.u.a() + "|Q-Id]\t[SQL |Cache ] ", "ErrorMessage.ERR_GET_PK" + vE.nc(ex));
          }
        }
        return keys;
      }

      /// <summary>
      /// With upper or lower case requested, a plain column gets an alias made from its existing
      /// alias or its name, with the case changed. Functions and expressions change only an alias
      /// they already have. Upper case wins when both flags are set.
      /// </summary>
      protected CQx ApplyCase(CQx column) {
        bool upper = options.ctk;
        bool lower = options.m;
        if (upper || lower) {
          if ((column is Ctt) && !(column is CoW)) {
            String alias = column.L();
            if (column.XR()) {
              alias = column.N();
            }
            alias = this.ChangeCase(alias, upper, lower);
            column = new Ctt(column.Xf(), column.L(), alias, column.Xp(), true);
          }
          else if (column is CtE) {
            CtE function = (CtE) column;
            if (function.XR()) {
              String alias = this.ChangeCase(column.N(), upper, lower);
              column = new CtE(function.L(), alias, function.U(), true, function.d());
            }
          }
          else if (column is CtS) {
            CtS expression = (CtS) column;
            if (expression.XR()) {
              String alias = this.ChangeCase(column.N(), upper, lower);
              column = new CtS(alias, (CoB) expression.Xt());
            }
          }
        }
        return column;
      }

      protected Col ApplyTableCase(Col table) {
        bool upper = options.ctk;
        bool lower = options.m;
        if (upper || lower) {
          String catalog = this.ChangeCase(table.e(), upper, lower);
          String schema = this.ChangeCase(table.g(), upper, lower);
          String name = this.ChangeCase(table.U(), upper, lower);
          Col result = new Col(catalog, schema, name);
          return result;
        }
        return table;
      }

      /// <summary>
      /// Decides whether the entry is read in time ranges. It returns false when ctg is set or
      /// there is no time column, and true for a query over more than one source. On a first run
      /// with no last-modified time, a table named in FullReplicateTables (compared in lowercase)
      /// returns false; everything else returns true.
      /// </summary>
      private bool UsesTimeRange(FE lastModified) {
        if (options.ctg) {
          return false;
        }
        CQx timeCol = Wq();
        if (timeCol == CGH.NoTimeColumn) {
          return false;
        }
        CQS query = WR();
        if (query is CoI) {
          if (((CoI) query).o().B() > 1) {
            return true;
          }
        }
        if (lastModified == null) {
          Col table = query.Wn();
          String name = table.U().ToLower();
          String[] fullTables = IBI.O.K(uNv.FullReplicateTables);
          if (fullTables != null) {
            foreach (String fullTable in fullTables) {
              if (fullTable.ToLower().Equals(name)) {
                return false;
              }
            }
          }
        }
        return true;
      }

      private nz BuildUpsertRange(RangeCursor cursor, uCN parameters) {
        if (WR().WD().B() == 0) {
          return null;
        }
        CQJ upsert = new CQJ(null);
        upsert.kq(this.Wv());
        CQS select = (CQS) WR().WO();
        CQx timeCol = Wq();
        if (timeCol != CGH.NoTimeColumn) {
          // Throws if the user's WHERE clause already refers to the time column, since the range
          // conditions are added on that column.
          CheckFilter(WR().Wb(), timeCol.L());
          if (cursor.Start != null) {
            select.kR(new Ctu((CQt) timeCol, cursor.StartOperator, (CQt) new CoB("@replparam1")));
            if (cursor.End != null) {
              select.kR(new Ctu((CQt) timeCol, cursor.EndOperator, (CQt) new CoB("@replparam2")));
            }
          }
        }
        upsert.s(select);
        CQl builder = CQl.x();
        builder.L(upsert);
        CxH sql = CxH.T(builder.L());
        nz range = new nz(sql, cursor.Start, cursor.End, parameters);
        return range;
      }

      /// <summary>
      /// Builds the get-deleted range. It returns null unless SupportGetDeleted is on, the cursor
      /// has a start, deletes are not skipped, neither cte nor s is set, there is a time column,
      /// the entry has a single source table, and that table's metadata does not turn off
      /// SupportGetDeleted.
      /// </summary>
      private nz BuildDeletedRange(RangeCursor cursor) {
        if (!IBI.O.c(uNv.SupportGetDeleted, false)) {
          return null;
        }
        if (cursor.Start == null) {
          return null;
        }
        // The check passes only when u is false, R is not SkipDelete, and cte and s are both
        // false; the message is logged only when the skip comes from u or R.
        if (!(!options.u && !vE.pb(options.R, "SkipDelete") && !options.cte && !options.s)) {
          if ((options.u || vE.pb(options.R, "SkipDelete")) && logger != null) {
            logger.k(2, lv.ave.P(owner.u.a()), "The GetDeleted is skipped because the user specifies SKIP_DELETED or the destination provider doesn't support delete operation at all.");
          }
          return null;
        }
        CQx timeCol = Wq();
        if (timeCol == CGH.NoTimeColumn) {
          return null;
        }
        Col table = this.Wt();
        if (table == null) {
          return null;
        }
        uCl tableInfo = owner.FindTable(table);
        if (tableInfo != null) {
          if (!vE.pl(tableInfo.kb("SupportGetDeleted"), true)) {
            return null;
          }
        }
        if (table.eR()) {
          table = new Col(table.e(), table.g(), table.U());
        }
        Ctx getDeleted = new Ctx(null);
        getDeleted.kq(table);
        getDeleted.kt(new Ctu((CQt) timeCol, cursor.StartOperator, (CQt) new CoB("@replparam1")));
        if (cursor.End != null) {
          getDeleted.kR(new Ctu((CQt) timeCol, cursor.EndOperator, (CQt) new CoB("@replparam2")));
        }
        CQJ delete = new CQJ(null);
        delete.kq(this.Wv());
        delete.s(getDeleted);
        // No user parameters are carried, only the range bounds.
        nz range = new nz(CxH.T(CQl.x().hk(delete)), cursor.Start, cursor.End, null);
        return range;
      }

      /// <summary>
      /// Rebuilds the statement's settings for one range. Primary keys are copied from the previous
      /// settings when present, so the key lookup runs once per entry. bhd is true only when the
      /// range has an end. cte or s turns S off.
      /// </summary>
      private void PrepareUpsert(BE statement, String runId, nz range) {
        if (range != null) {
          ((BF) statement).P(owner.u);
          statement.Rl(range.cgp);
          statement.e(cgc.L());
          ((BF) statement).K(1);
          statement.K(owner.u.Ke());
          statement.P(owner.cacheConnection);
          Ex settings = new Ex();
          ApplyOptions(settings);
          if (options.cte || options.s) {
            settings.S = false;
          }
          settings.v = runId;
          settings.bhd = (range.K != null);
          if (statement.bpu != null && statement.bpu.bhm != null) {
            settings.bhm = statement.bpu.bhm;
          }
          else {
            settings.bhm = GetPrimaryKeys(this.Wt());
          }
          statement.bpu = settings;
          statement.vC();
        }
      }

      /// <summary>
      /// Same preparation as PrepareUpsert, but F is 4 instead of 3, bhd is always true, and no
      /// primary keys or target statement are set.
      /// </summary>
      private void PrepareDelete(BE statement, String runId, nz range) {
        if (range != null) {
          ((BF) statement).P(owner.u);
          statement.Rl(range.cgp);
          ((BF) statement).K(1);
          statement.K(owner.u.Ke());
          statement.P(owner.cacheConnection);
          Ex settings = new Ex();
          ApplyOptions(settings);
          settings.F = 4;
          settings.v = runId;
          settings.bhd = true;
          statement.bpu = settings;
          statement.vC();
        }
      }

      /// <summary>
      /// Walks binary, unary and comparison nodes recursively; other node kinds are not inspected.
      /// </summary>
      private void CheckFilter(CQt condition, String column) {
        if (condition != null) {
          if (condition is CtN) {
            CtN binary = (CtN) condition;
            CheckFilter(binary.L(), column);
            CheckFilter(binary.r(), column);
          }
          else if (condition is Ctm) {
            Ctm unary = (Ctm) condition;
            CheckFilter(unary.P(), column);
          }
          else if (condition is Ctu) {
            Ctu comparison = (Ctu) condition;
            CheckOperand(comparison.P(), column);
            CheckOperand(comparison.K(), column);
          }
        }
      }

      private void CheckOperand(CQt operand, String column) {
        if (operand != null && (operand is CQx) && vE.pb(((CQx) operand).L(), column)) {
          throw CNC.P("ReplicationException", "The column [{0}] is not allowed in the WHERE clause of a replication", column);
        }
      }

      /// <summary>
      /// Copies options into statement settings. M is 59 whenever cte is set, 58 for csr alone, and
      /// 0 otherwise. U collects bit flags: 1 for s without cte, 2 for cst, 4 for h, 8 for csu; for
      /// example, s and h alone give 5. X is 1 for ctk, 2 for m, and 0 otherwise. O and q are the
      /// inverses of o and csy.
      /// </summary>
      private void ApplyOptions(Ex settings) {
        uYD opts = options;
        settings.F = 3;
        if (opts.csr && opts.cte) {
          settings.M = 59;
        }
        else if (opts.csr && !opts.cte) {
          settings.M = 58;
        }
        else if (!opts.csr && opts.cte) {
          settings.M = 59;
        }
        else {
          settings.M = 0;
        }
        settings.U = 0;
        if (opts.s && !opts.cte) {
          settings.U |= 1;
        }
        if (opts.cst) {
          settings.U |= 2;
        }
        if (opts.h) {
          settings.U |= 4;
        }
        if (opts.csu) {
          settings.U |= 8;
        }
        if (opts.ctk) {
          settings.X = 1;
        }
        else if (opts.m) {
          settings.X = 2;
        }
        else {
          settings.X = 0;
        }
        if (opts.ctp != null) {
          for (int index = 0; index < opts.ctp.Length; index++) {
            if (vE.pb(opts.ctp[index], "DATA_TRUNCATE")) {
              settings.P |= 1;
            }
          }
        }
        settings.O = opts.o ? 0 : 1;
        settings.K = opts.csv;
        settings.y = false;
        settings.Y = opts.ctd;
        settings.H = opts.ctb;
        settings.b = true;
        settings.S = true;
        settings.J = opts.ctm;
        settings.bhl = opts.ctn;
        settings.n = opts.csw;
        settings.bhc = (Wq() == CGH.NoTimeColumn) ? null : Wq().L();
        settings.l = opts.ctl;
        // Cleared here; the callers set the run id after this call.
        settings.v = null;
        settings.q = !opts.csy;
        settings.D = opts.cto;
        settings.d = opts.X;
        settings.bhf = opts.M;
        settings.bhg = opts.ctq;
        settings.W = opts.T;
        settings.I = opts.R;
        settings.f = opts.ctr;
      }

      /// <summary>
      /// Null or empty values are returned unchanged; upper case takes precedence over lower case.
      /// </summary>
      private String ChangeCase(String value, bool upper, bool lower) {
        String original = value;
        String result;
        if (vE.qq(value)) {
          result = value;
        }
        else {
          if (upper) {
            result = original.ToUpper();
          }
          else if (lower) {
            result = original.ToLower();
          }
          else {
            result = original;
          }
        }
        return result;
      }
      /// <summary>
      /// Holds the current window for one entry: Start with its operator and End with its operator.
      /// When both are null, the entry runs as a single unfiltered range.
      /// </summary>
      private sealed class RangeCursor {
        private nA table;
        public FE Start;
        public FE End;
        public CEF StartOperator;
        public CEF EndOperator;

        /// <summary>
        /// When time ranges apply, the start comes from the last-modified time (compared with
        /// &gt;=), else the configured start date (compared with &gt;), else the initial start time
        /// (compared with &gt;=). The end is start plus options.e() when any start was found.
        /// </summary>
        public RangeCursor(nA entry, FE lastModified) {
          table = entry;
          StartOperator = CEF.GreaterThanOrEqual;
          EndOperator = CEF.LessThan;
          if (entry.UsesTimeRange(lastModified)) {
            Start = lastModified;
            if (Start == null) {
              StartOperator = CEF.GreaterThan;
              Start = entry.owner.GetConfiguredStartDate(entry);
            }
            if (Start == null) {
              StartOperator = CEF.GreaterThanOrEqual;
              Start = entry.owner.GetInitialStartTime(entry);
            }
            if (Start != null) {
              this.End = entry.owner.GetRangeEnd(Start, entry.options.e());
            }
          }
        }

        /// <summary>
        /// Moves the window forward. It returns false when there is no end or the end has reached
        /// endDate. Otherwise the old end becomes the new start with &gt;=, and the new end is
        /// computed from it. Because each range ends with &lt; and the next starts with &gt;=, no
        /// row falls between windows or into two.
        /// </summary>
        public bool Advance() {
          if (this.End == null) {
            return false;
          }
          if (table.owner.endDate != null) {
            if (this.End.e(table.owner.endDate) >= 0) {
              return false;
            }
          }
          Start = this.End;
          if (Start != null) {
            StartOperator = CEF.GreaterThanOrEqual;
            this.End = table.owner.GetRangeEnd(Start, table.options.e());
          }
          return true;
        }
      }
      #endregion
    }
    #endregion

    #region CGH::nM
    /// <summary>
    /// Entry for a plain table; its cache table has the same bare name as the source table.
    /// </summary>
    internal sealed class nM : nA {
      private WW schema;
      private CoI query;

      /// <summary>
      /// Targets its own statement at the table and copies the outer statement's Br() and L()
      /// settings onto it.
      /// </summary>
      public nM(CGH parent, Col table) : base(parent, table) {
        cgc = new CoC(null);
        cgc.kq(table);
        cgc.w(((BF) parent).e().Kb().Br());
        cgc.s(((BF) parent).e().Kb().L());
      }

      public override void WE() {
        schema = owner.GetTableSchema(cgb);
        this.sourceTable = this.GetSourceTable(cgb);
        columns = new CQa<CQx>();
        CoC statement = (CoC) ((BF) owner).e().K();
        // With no column list in the outer statement the query selects *; otherwise it lists every
        // non-pseudo column, which lW needs in order to remove named columns.
        if (statement.m().Count == 0) {
          columns.Add(ApplyCase(new CoW()));
        }
        else {
          foreach (uNu column in schema.P()) {
            if (!vE.pl(column.kb("IsPseudoColumn"), false)) {
              columns.Add(ApplyCase(new Ctt(this.GetSourceTable(cgb), column.c())));
            }
          }
        }
        query = new CoI(null);
        query.kq(this.sourceTable);
        query.kE(columns);
        // The cache table drops catalog and schema and gets the configured case.
        cacheTable = ApplyTableCase(new Col(cgb.U()));
        base.WE();
      }

      public override void lW(String column) {
        CQx found = FindColumn(column);
        if (found != null) {
          columns.Remove(found);
        }
      }

      public override Col Wt() {
        return this.sourceTable;
      }

      public override CQS WR() {
        return query;
      }

      public override Col Wv() {
        return cacheTable;
      }

      /// <summary>
      /// Resolves the time column once. It tests the names from Hl.c in order against the table's
      /// schema and takes the first present one, or NoTimeColumn when none match.
      /// </summary>
      public override CQx Wq() {
        if (this.timeColumn == null) {
          String[] candidates = Hl.c(owner.u, cgb, owner.logger);
          WW tableSchema = GetSchema(null);
          foreach (String candidate in candidates) {
            if (tableSchema.P(candidate)) {
              this.timeColumn = new Ctt(candidate);
              break;
            }
          }
          if (this.timeColumn == null) {
            this.timeColumn = CGH.NoTimeColumn;
          }
        }
        return this.timeColumn;
      }

      protected override WW GetSchema(Col table) {
        return schema;
      }

      private CQx FindColumn(String name) {
        CQE<CQx> entries = columns.K();
        try {
          while (entries.MoveNext()) {
            CQx column = entries.Current;
            if (vE.pb(name, column.L())) {
              return column;
            }
          }
        }
        finally {
          ((IDisposable) entries).Dispose();
        }
        return null;
      }
    }
    #endregion

    #region CGH::nw
    /// <summary>
    /// Entry for a query, named separately from its sources; the name and target come from the
    /// statement built for it.
    /// </summary>
    internal sealed class nw : nA {
      private CQS view;
      private uav<String, WW> schemas;

      public nw(CGH parent, String name, CQS query) : base(parent, new Col(name)) {
        view = query;
      }

      /// <summary>
      /// Fetches schemas for all source tables, copies each selected column through WO with the
      /// configured case, and takes the cache table from cgc's target.
      /// </summary>
      public override void WE() {
        schemas = owner.GetViewSchemas(view);
        columns = new CQa<CQx>();
        CQE<CQx> entries = view.WD().K();
        try {
          while (entries.MoveNext()) {
            CQx column = entries.Current;
            columns.Add(ApplyCase((CQx) column.WO()));
          }
        }
        finally {
          ((IDisposable) entries).Dispose();
        }
        cacheTable = ApplyTableCase(cgc.Wn());
        base.WE();
      }

      public override void lW(String column) {
      }

      /// <summary>
      /// A query over more than one source has no single source table, which also turns off
      /// get-deleted ranges.
      /// </summary>
      public override Col Wt() {
        if (view is CoI) {
          CQa<Col> sources = ((CoI) view).o();
          if (sources.B() > 1) {
            return null;
          }
        }
        return view.Wn();
      }

      public override CQS WR() {
        return view;
      }

      public override Col Wv() {
        return cacheTable;
      }

      /// <summary>
      /// For each source, it takes the first name from Hl.c that the source's schema contains. A
      /// pseudo column is used by its schema name; another column must appear in the select list or
      /// be covered by a star. The name is qualified by the source only when there are several
      /// sources. break ends only the candidate loop, so a later source can replace an earlier
      /// choice.
      /// </summary>
      public override CQx Wq() {
        if (this.timeColumn == null) {
          CQa<Col> sources;
          CQS query = WR();
          if (query is CoI) {
            sources = ((CoI) query).o();
          }
          else {
            sources = new CQa<Col>();
            sources.Add(query.Wn());
          }
          CQE<Col> entries = sources.K();
          try {
            while (entries.MoveNext()) {
              Col source = entries.Current;
              String[] candidates = Hl.c(owner.u, source, logger);
              WW schema = GetSchema(source);
              foreach (String candidate in candidates) {
                if (schema.P(candidate)) {
                  bool isPseudo = false;
                  try {
                    isPseudo = vE.pl(schema.Cb(candidate, "IsPseudoColumn"), false);
                  }
                  catch (Exception ex) {
                    if (logger != null) {
                      logger.k(2, lv.LL.P(owner.u.a()), vE.nc(ex));
                    }
                  }
                  if (isPseudo) {
                    try {
                      String columnName = schema.J(candidate);
                      this.timeColumn = new Ctt(sources.B() > 1 ? source : null, columnName);
                    }
                    catch (Fa ex) {
                      if (logger != null) {
                        logger.k(2, lv.LL.P(owner.u.a()), vE.nc(ex));
                      }
                    }
                  }
                  else {
                    CQx selected = query.N(source.J(), candidate);
                    if (selected != null) {
                      this.timeColumn = new Ctt(selected.L());
                    }
                    else {
                      if (SelectsAll(query, source)) {
                        try {
                          String columnName = schema.J(candidate);
                          this.timeColumn = new Ctt(sources.B() > 1 ? source : null, columnName);
                        }
                        catch (Fa ex) {
                          if (logger != null) {
                            logger.k(2, lv.LL.P(owner.u.a()), vE.nc(ex));
                          }
                        }
                      }
                    }
                  }
                  break;
                }
              }
            }
          }
          finally {
            ((IDisposable) entries).Dispose();
          }
          if (this.timeColumn == null) {
            this.timeColumn = CGH.NoTimeColumn;
          }
        }
        return this.timeColumn;
      }

      /// <summary>
      /// Returns null for a table whose lowercase name was not collected by GetViewSchemas.
      /// </summary>
      protected override WW GetSchema(Col table) {
        String key = table.U().ToLower();
        if (schemas.ContainsKey(key)) {
          return schemas.o(key);
        }
        return null;
      }

      /// <summary>
      /// True for an unqualified * or for a star whose qualifier resolves through kv to this
      /// table's name.
      /// </summary>
      private bool SelectsAll(CQS query, Col table) {
        CQE<CQx> entries = query.WD().K();
        try {
          while (entries.MoveNext()) {
            CQx column = entries.Current;
            if (column is CoW) {
              Col qualifier = column.Xf();
              if (qualifier == null) {
                return true;
              }
              Col resolved = query.kv(qualifier.U());
              if (vE.pb(resolved.U(), table.U())) {
                return true;
              }
            }
          }
        }
        finally {
          ((IDisposable) entries).Dispose();
        }
        return false;
      }
    }
    #endregion

    #region CGH::nz
    /// <summary>
    /// One range of work: its SQL, start and end bounds, the summary results written back by
    /// ExecuteRange (last record time, affected rows, error message), and the user parameters.
    /// </summary>
    internal sealed class nz {
      public readonly CxH cgp;
      public readonly FE cgq;
      public readonly FE K;

      public FE e;
      public int s;
      public String k;
      public uCN T;

      public nz(CxH sql, FE start, FE end, uCN parameters) {
        cgp = sql;
        cgq = start;
        K = end;
        e = null;
        s = 0;
        k = null;
        T = parameters;
      }

      public uCN P() {
        uCN result = new uCN();
        if (T != null) {
          CQE<uNz> entries = T.K();
          try {
            while (entries.MoveNext()) {
              uNz parameter = entries.Current;
              result.Add(parameter);
            }
          }
          finally {
            ((IDisposable) entries).Dispose();
          }
        }
        if (cgq != null) {
          result.Add(new uNz("replparam1", 6, cgq));
          if (K != null) {
            result.Add(new uNz("replparam2", 6, K));
          }
        }
        return result;
      }
    }
    #endregion

    #region CGH::ag
    internal sealed class ag {
      public FE p;
      public int cgr;
      public String v;

      private GI reader;

      public ag(GI result) {
        reader = result;
      }

      /// <summary>
      /// Reads only the first row and finds columns by name. LAST_RECORD_MAX_TIME, AFFECTED_ROWS
      /// and LAST_ERROR_MESSAGE are each optional, and a missing column leaves its field at null or
      /// 0.
      /// </summary>
      public void N() {
        if (reader.El()) {
          WW schema = new WW(reader.EW());
          int index = schema.Y("LAST_RECORD_MAX_TIME", null);
          if (index > -1) {
            object value = reader.pA(index, 6);
            if (value != null) {
              if (value is DateTime) {
                p = new FE((DateTime) value);
              }
              else if (value is FE) {
                p = (FE) value;
              }
            }
          }
          index = schema.Y("AFFECTED_ROWS", null);
          if (index > -1) {
            object value = reader.pA(index, 11);
            if (value != null) {
              cgr = (int) value;
            }
          }
          index = schema.Y("LAST_ERROR_MESSAGE", null);
          if (index > -1) {
            this.v = (String) reader.pA(index, 16);
          }
        }
      }
    }
    #endregion
  }
  #endregion
}
