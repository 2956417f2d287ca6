/*
 * Tce runs one BigQuery request. PP maps the "Operation" setting to a handler object r and
 * dispatches it through the context v. Each row that comes back goes to lh, which records job
 * details or reports affected rows, and g writes per-row results in batch mode. The static helpers
 * q, o, p and E page through project, dataset, table and procedure listings by feeding each page's
 * "List_NextPageToken" back in as "PageToken". T, u, H, w and q keep an iterator and a row buffer
 * in the context's "statestore", and they pass paging tokens of the form "storage|stream|page"
 * between calls.
 */
using System;
using dbo200c;



namespace dbo200c
{
/// <summary>
/// Acts both as the handler that PP hands to v.DX and as the receiver of rows through lh. Its
/// instance state is only valid after PP has assigned v, M and c.
/// </summary>
internal class Tce : dbo200c.Jq, dbo200c.gu
{

  /// <summary>
  /// Builds the audit object from the connection's GD(), the "AuditMode" setting and the
  /// "AuditLimit" value (DZ.z is given 1000 as its second argument). It records the query text, or
  /// "QUERY UNKNOWN" when no query was supplied, and stores the object in the context under
  /// "bigqueryaudit". Because d calls this method, every settings build records an audit entry.
  /// </summary>
  public static void p(dbo200c.vP connection, dbo200c.fIf context, dbo200c.fvP settings, dbo200c.NSJ query)
  {
    int auditLimit = dbo200c.DZ.z(settings.Kf("AuditLimit"), 1000);
    THk audit = new THk(connection.GD(), settings.Kf("AuditMode"), auditLimit);
    bool hasQuery = !(query == null);
    if (!hasQuery)
    {
      audit.p("QUERY UNKNOWN");
    }
    else
    {
      audit.p(query.F());
    }
    context.lZ("bigqueryaudit", audit);
  }

  /// <summary>
  /// Reads "connection" from v, so it is only usable after PP has assigned v. PP calls it only for
  /// the delete, insert and cancel operations, before it creates their handlers.
  /// </summary>
  private void RegisterOperation(string operationName, string kind)
  {
    dbo200c.vP connection = (dbo200c.vP) v.Ks("connection");
    connection.w(kind, operationName);
  }

  public Tce()
  {
  }

  public string PV()
  {
    string result = "";
    return result;
  }

  /// <summary>
  /// The order of steps matters here. v and M must be set before RegisterOperation, q and the
  /// dispatch use them. c must be built before "Operation" and "Action" can be read from it.
  /// </summary>
  public void PP(dbo200c.fIf context)
  {
    v = context;
    M = (dbo200c.vP) context.Ks("connection");
    eih.w(new NuS(M));
    eii = (dbo200c.NSJ) context.Ks("query");
    eij = (dbo200c.NJL) context.Ks("parameters");
    s = (int) context.Ks("behavior");
    affectedRowsReported = false;
    // Passing true merges the context's il() input into the settings, and it also records an audit
    // entry through p.
    c = d(context, true);
    string operation = dbo200c.DZ.tE(c.Kf("Operation"), "");
    bool batchFailed;
    string batchError;
    // Each recognised operation name selects one handler type. eik is set for the auth, delete,
    // insert, cancel and get operations, which stops lh from emitting its one-time "@affectedrows"
    // row for them. An empty operation leaves r unassigned by this call, and any other name throws
    // the "not been mapped" error.
    bool condition = !dbo200c.fJr.x(operation, "googleauthGetOAuthAccessToken");
    if (!condition)
    {
      r = new dbo200c.Tgw();
      eik = true;
    }
    else
    {
      condition = !dbo200c.fJr.x(operation, "googleauthGetUserAuthorizationURL");
      if (!condition)
      {
        r = new dbo200c.Tge();
        eik = true;
      }
      else
      {
        condition = !dbo200c.fJr.x(operation, "googlebigqueryDatasetsList");
        if (!condition)
        {
          r = new dbo200c.THP();
          // When the Kn check on ProjectId holds, the dataset listing is fanned out over every
          // project that q returns. Each iteration overwrites ProjectId and sets All to "true"
          // before dispatching. The method then returns early and skips the shared dispatch and
          // result handling below.
          condition = !dbo200c.DZ.Kn(c.Kf("ProjectId"));
          if (!condition)
          {
            dbo200c.fwL<dbo200c.TcY> projects = q(v, c).d();
            try
            {
              for (; projects.MoveNext();)
              {
                dbo200c.TcY project = projects.get_Current();
                c.OY("ProjectId", project.r);
                c.OY("All", "true");
                v.DX(r, c, this);
              }
            }
            finally
            {
              // The finally block disposes the project enumerator even when a dispatch inside the
              // loop throws.
              condition = projects == null;
              if (!condition)
              {
                ((System.IDisposable) projects).Dispose();
              }
            }
            return;
          }
        }
        else
        {
          condition = !dbo200c.fJr.x(operation, "googlebigqueryProjectsList");
          if (!condition)
          {
            r = new dbo200c.THc();
          }
          else
          {
            condition = !dbo200c.fJr.x(operation, "googlebigqueryTablesList");
            if (!condition)
            {
              r = new dbo200c.TcS();
            }
            else
            {
              condition = !dbo200c.fJr.x(operation, "googlebigqueryPartitionsList");
              if (!condition)
              {
                r = new dbo200c.TqT();
              }
              else
              {
                condition = !dbo200c.fJr.x(operation, "googlebigqueryPartitionsValues");
                if (!condition)
                {
                  r = new dbo200c.Tqk();
                }
                else
                {
                  condition = !dbo200c.fJr.x(operation, "googlebigqueryTablesDelete");
                  if (!condition)
                  {
                    RegisterOperation("DeleteTable", dbo200c.eJ.C);
                    r = new dbo200c.TcP();
                    eik = true;
                  }
                  else
                  {
                    condition = !dbo200c.fJr.x(operation, "googlebigqueryJobsInsert");
                    if (!condition)
                    {
                      RegisterOperation("InsertJob", dbo200c.eJ.e);
                      r = new dbo200c.THL();
                      eik = true;
                    }
                    else
                    {
                      condition = !dbo200c.fJr.x(operation, "googlebigqueryJobsCancel");
                      if (!condition)
                      {
                        RegisterOperation("CancelJob", dbo200c.eJ.D);
                        r = new dbo200c.THJ();
                        eik = true;
                      }
                      else
                      {
                        condition = !dbo200c.fJr.x(operation, "googlebigqueryJobsGet");
                        if (!condition)
                        {
                          r = new dbo200c.THY();
                          eik = true;
                        }
                        else
                        {
                          condition = operation.Equals("");
                          if (!condition)
                          {
                            string source = "GoogleBigQueryAdoCore";
                            string message = "The operation {0} has not been mapped.";
                            object[] args = new object[1];
                            args[0] = operation;
                            throw dbo200c.THS.c(source, message, args);
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
    // eie holds the "Action" setting. lh and the result handling below compare it against "Post"
    // and "POST".
    eie = dbo200c.DZ.tE(c.Kf("Action"), "");
    // DatasetId is taken from the connection's Dt() only when Kn holds for the current DatasetId
    // and does not hold for M.Dt().
    condition = !dbo200c.DZ.Kn(c.Kf("DatasetId")) || dbo200c.DZ.Kn(M.Dt());
    if (!condition)
    {
      c.OY("DatasetId", M.Dt());
    }
    // The YZ hook sees the final settings before the null check on r. Subclasses therefore get it
    // even when the operation is empty and nothing is dispatched.
    this.YZ(c);
    condition = !(r == null);
    if (!condition)
    {
      return;
    }
    batchFailed = false;
    batchError = null;
    try
    {
      v.DX(r, c, this);
    }
    catch (System.Exception ex)
    {
      // Two specific BigQuery error texts, about a response that is too large and a query that did
      // not complete synchronously, trigger a second request through TqI with NeedsLargeResultSet
      // set. That request reuses the Region and JobId that lh captured from an earlier row. For
      // any other error in batch mode (f), the message is kept for g; outside batch mode the error
      // is rethrown wrapped in Du.
      condition = !dbo200c.DZ.dO(ex).Equals("403:Response too large to return. Consider setting allowLargeResults to true in your job configuration. For more information, see https://cloud.google.com/bigquery/troubleshooting-errors") && !dbo200c.DZ.dO(ex).Contains("Query did not complete synchronously because it took too long to execute, please set Destination Table and rerun the query.");
      if (!condition)
      {
        condition = dbo200c.DZ.Kn(this.lastRegion);
        if (!condition)
        {
          c.OY("Region", this.lastRegion);
          c.OY("JobId", lastJobId);
        }
        c.OY("NeedsLargeResultSet", "True");
        v.lV(new dbo200c.TqI(), c);
      }
      else
      {
        condition = !this.f;
        if (!condition)
        {
          batchFailed = true;
          batchError = dbo200c.DZ.dO(ex);
        }
        else
        {
          throw new dbo200c.Du(ex);
        }
      }
    }
    // In batch mode, g writes one result row for each of the eig inputs. Otherwise a POST action
    // that lh has not already reported gets a single "@affectedrows" of "1".
    condition = !this.f;
    if (!condition)
    {
      g(batchFailed, batchError);
    }
    else
    {
      condition = !dbo200c.fJr.x(eie, "POST") || affectedRowsReported;
      if (!condition)
      {
        v.lQ("@affectedrows", "1");
        v.ij();
      }
    }
  }

  /// <summary>
  /// Returns the context's iU() settings, adding the il() input first when includeInput is true. It
  /// then applies the error paths, Tcv.r and the audit step in that order.
  /// </summary>
  public static dbo200c.fvP d(dbo200c.fIf context, bool includeInput)
  {
    dbo200c.fvP settings = context.iU();
    bool skipInput = !includeInput;
    dbo200c.fvP result;
    if (!skipInput)
    {
      settings.iA(context.il());
    }
    dbo200c.DZ.iN(settings, ErrorMessagePaths, ErrorCodePaths);
    Tcv.r(context, settings);
    p((dbo200c.vP) context.Ks("connection"), context, settings, (dbo200c.NSJ) context.Ks("query"));
    result = settings;
    return result;
  }

  public void lh(dbo200c.fvP row)
  {
    string reason;
    bool condition = !dbo200c.DZ.th(row.Kf("@iserror"), false);
    if (!condition)
    {
      this.lastRegion = row.Kf("Region");
      lastJobId = row.Kf("JobId");
    }
    else
    {
      YW(row);
      condition = !this.f;
      if (!condition)
      {
        // In batch mode a row is not emitted; its v() value is collected in O instead.
        O.Add(((dbo200c.fvx) (object)row).v());
      }
      else
      {
        // For a "Post" action, a row whose "reason" fails the Kn check aborts the request with
        // "Insert failed: " followed by the row's message.
        condition = !dbo200c.DZ.tn(eie, "Post");
        if (!condition)
        {
          reason = row.Kf("reason");
          condition = dbo200c.DZ.Kn(reason);
          if (!condition)
          {
            throw new dbo200c.Bu("BigQuery", "Insert failed: " + row.Kf("message"));
          }
        }
        // The "@affectedrows" row plus a copy of the current row into v.iO() is emitted at most
        // once per PP call. affectedRowsReported guards it, and it is skipped when eik is set or
        // the row's action is "Get". The ij() call after the block still runs for every row.
        condition = affectedRowsReported || eik || dbo200c.DZ.tn(row.Kf("action"), "Get");
        if (!condition)
        {
          v.lQ("@affectedrows", "1");
          v.ij();
          dbo200c.DZ.Fi(row, v.iO(), false);
          affectedRowsReported = true;
        }
        v.ij();
      }
    }
  }

  /// <summary>
  /// Extension hook for subclasses, run on each row before lh handles it. The base class does
  /// nothing.
  /// </summary>
  protected internal virtual void YW(dbo200c.fvP row)
  {
    // no op
  }

  /// <summary>
  /// Extension hook for subclasses, run on the finished settings in PP. The base class does
  /// nothing.
  /// </summary>
  protected internal virtual void YZ(dbo200c.fvP settings)
  {
    // no op
  }

  /// <summary>
  /// Loops until fwB.S() reaches the start value plus milliseconds, calling DZ.F on the monitor
  /// with 50 on each pass. For example, 200 keeps it looping until the clock value has advanced by
  /// 200.
  /// </summary>
  public static void E(object monitor, int milliseconds)
  {
    long deadline = dbo200c.fwB.S() + milliseconds;
    for (; dbo200c.fwB.S() < deadline; )
    {
      dbo200c.DZ.F(monitor, 50, true);
    }
  }

  public void g(bool failed, string error)
  {
    dbo200c.AZ rows = M.GD();
    System.Exception cause;
    try
    {
      rows.w();
    }
    catch (System.Exception ex)
    {
      cause = ex;
      throw new dbo200c.Bu("BulkRowsManager", dbo200c.DZ.dO(cause), cause);
    }
    int index = 0;
    bool condition;
    for (; index < eig; )
    {
      dbo200c.fwx row = new dbo200c.fwx();
      bool succeeded = !failed;
      if (!succeeded)
      {
        row.Add("false");
        row.Add("400");
        row.Add("Batch insert failed");
        row.Add(error);
        row.Add("0");
      }
      else
      {
        row.Add("true");
        row.Add("0");
        row.Add("Success");
        row.Add("CREATED");
        row.Add("1");
      }
      row.Add(string.Concat(index));
      try
      {
        rows.d(dbo200c.AZ.axx, row);
      }
      catch (System.Exception ex)
      {
        cause = ex;
        throw new dbo200c.Bu("BulkRowsManager", dbo200c.DZ.dO(cause), cause);
      }
      index++;
    }
    v.lQ("@isnonquery", "true");
    condition = !failed;
    if (!condition)
    {
      v.lQ("@affectedrows", "0");
    }
    else
    {
      v.lQ("@affectedrows", string.Concat(eig));
    }
    v.ij();
  }

  /// <summary>
  /// Builds an option map from the connection's "GoogleBigQueryOptions" property. A null result
  /// from hM, or a first piece that passes the Kn check, gives an empty map. Otherwise each piece
  /// must yield exactly two parts around "=" and a name starting with "gbqo", or the whole call
  /// throws.
  /// </summary>
  public static dbo200c.fNL<string, string> a(dbo200c.vP connection)
  {
    dbo200c.fNL<string, string> options = new dbo200c.fNL<string, string>();
    string[] pairs = dbo200c.DZ.hM(connection.DG("GoogleBigQueryOptions"), ",");
    bool condition = !(pairs == null);
    dbo200c.fNL<string, string> result;
    if (!condition)
    {
      result = options;
    }
    else
    {
      condition = !dbo200c.DZ.Kn(pairs[0]);
      if (!condition)
      {
        result = options;
      }
      else
      {
        string[] items = pairs;
        int index = 0;
        for (; index < items.Length; )
        {
          string pair = items[index];
          string[] parts = dbo200c.DZ.hM(pair, "=");
          condition = parts.Length == 2 && parts[0].StartsWith("gbqo");
          if (!condition)
          {
            throw new dbo200c.Bu("GoogleBigQueryConnection", "Invalid Option specified: " + pair);
          }
          options.L(parts[0], parts[1]);
          index++;
        }
        result = options;
      }
    }
    return result;
  }

  /// <summary>
  /// Collects projects through THc, one page per request, and names each one by
  /// "ProjectReference_ProjectId". Only the first page is read when the Kn check on
  /// "PerformConnectionTest" fails. The caller's settings are modified, because "PageToken" and
  /// "all" are written into them.
  /// </summary>
  internal static dbo200c.Nkw<dbo200c.TcY> q(dbo200c.fIf context, dbo200c.fvP settings)
  {
    string pageToken = null;
    dbo200c.Nkw<dbo200c.TcY> projects = new dbo200c.Nkw<dbo200c.TcY>();
    string connectionTest = settings.Kf("PerformConnectionTest");
    dbo200c.fvP[] page;
    do
    {
      settings.OY("PageToken", pageToken);
      settings.OY("all", "false");
      page = context.lW((dbo200c.Jq) new dbo200c.THc(), settings);
      bool condition = page.Length <= 0 || !dbo200c.DZ.Kn(connectionTest);
      if (!condition)
      {
        pageToken = page[0].Kf("List_NextPageToken");
      }
      else
      {
        pageToken = null;
      }
      dbo200c.fvP[] rows = page;
      int index = 0;
      for (; index < rows.Length; )
      {
        dbo200c.fvP row = rows[index];
        projects.Add(new dbo200c.TcY(row.Kf("ProjectReference_ProjectId"), row));
        index++;
      }
    }
    while (!dbo200c.DZ.Kn(pageToken));
    dbo200c.Nkw<dbo200c.TcY> result = projects;
    return result;
  }

  /// <summary>
  /// Pages through the datasets of projectId through THP. Each dataset is named by
  /// "datasetReference_datasetId". An empty page ends the loop.
  /// </summary>
  internal static dbo200c.Nkw<dbo200c.TcY> o(dbo200c.fIf context, dbo200c.fvP settings, string projectId)
  {
    string pageToken = null;
    dbo200c.Nkw<dbo200c.TcY> datasets = new dbo200c.Nkw<dbo200c.TcY>();
    dbo200c.fvP[] page;
    do
    {
      settings.OY("PageToken", pageToken);
      settings.OY("all", "false");
      settings.OY("ProjectId", projectId);
      page = context.lW((dbo200c.Jq) new dbo200c.THP(), settings);
      bool condition = page.Length <= 0;
      if (!condition)
      {
        pageToken = page[0].Kf("List_NextPageToken");
      }
      else
      {
        pageToken = null;
      }
      dbo200c.fvP[] rows = page;
      int index = 0;
      for (; index < rows.Length; )
      {
        dbo200c.fvP row = rows[index];
        datasets.Add(new dbo200c.TcY(row.Kf("datasetReference_datasetId"), row));
        index++;
      }
    }
    while (!dbo200c.DZ.Kn(pageToken));
    dbo200c.Nkw<dbo200c.TcY> result = datasets;
    return result;
  }

  /// <summary>
  /// Pages through the tables of one dataset through TcS. With tables set to true, only rows of
  /// type "TABLE" or "EXTERNAL" are kept; with false, only "VIEW" rows are kept. Filtered rows
  /// still advance the paging.
  /// </summary>
  internal static dbo200c.Nkw<dbo200c.TcY> p(dbo200c.fIf context, dbo200c.fvP settings, string projectId, string datasetId, bool tables)
  {
    string pageToken = null;
    dbo200c.Nkw<dbo200c.TcY> found = new dbo200c.Nkw<dbo200c.TcY>();
    dbo200c.fvP[] page;
    do
    {
      settings.OY("ProjectID", projectId);
      settings.OY("DatasetId", datasetId);
      settings.OY("PageToken", pageToken);
      page = context.lW((dbo200c.Jq) new dbo200c.TcS(), settings);
      bool condition = page.Length <= 0;
      if (!condition)
      {
        pageToken = page[0].Kf("List_NextPageToken");
      }
      else
      {
        pageToken = null;
      }
      dbo200c.fvP[] rows = page;
      int index = 0;
      for (; index < rows.Length; )
      {
        dbo200c.fvP row = rows[index];
        bool include = false;
        condition = !tables;
        if (!condition)
        {
          include = dbo200c.DZ.tn(row.Kf("type"), "TABLE") || dbo200c.DZ.tn(row.Kf("type"), "EXTERNAL");
        }
        else
        {
          include = dbo200c.DZ.tn(row.Kf("type"), "VIEW");
        }
        condition = !include;
        if (!condition)
        {
          found.Add(new dbo200c.TcY(row.Kf("tableReference_tableId"), row));
        }
        index++;
      }
    }
    while (!dbo200c.DZ.Kn(pageToken));
    dbo200c.Nkw<dbo200c.TcY> result = found;
    return result;
  }

  /// <summary>
  /// Pages through routines through THm with a "routineType:PROCEDURE" filter. Each routine is
  /// named by "routineReference_routineId".
  /// </summary>
  internal static dbo200c.Nkw<dbo200c.TcY> E(dbo200c.fIf context, dbo200c.fvP settings, string projectId, string datasetId)
  {
    string pageToken = null;
    dbo200c.Nkw<dbo200c.TcY> procedures = new dbo200c.Nkw<dbo200c.TcY>();
    dbo200c.fvP[] page;
    do
    {
      settings.OY("ProjectID", projectId);
      settings.OY("DatasetId", datasetId);
      settings.OY("PageToken", pageToken);
      settings.OY("Filter", "routineType:PROCEDURE");
      page = context.lW((dbo200c.Jq) new dbo200c.THm(), settings);
      bool condition = page.Length <= 0;
      if (!condition)
      {
        pageToken = page[0].Kf("List_NextPageToken");
      }
      else
      {
        pageToken = null;
      }
      dbo200c.fvP[] rows = page;
      int index = 0;
      for (; index < rows.Length; )
      {
        dbo200c.fvP row = rows[index];
        procedures.Add(new dbo200c.TcY(row.Kf("routineReference_routineId"), row));
        index++;
      }
    }
    while (!dbo200c.DZ.Kn(pageToken));
    dbo200c.Nkw<dbo200c.TcY> result = procedures;
    return result;
  }

  /// <summary>
  /// Computes the iterator id and stores it in c as "iteratorid", which u later reads when it saves
  /// a new iterator. If the store already holds state under that id, its iterator is reused as eif.
  /// </summary>
  protected internal void T()
  {
    dbo200c.NkY store = (dbo200c.NkY) v.Ks("statestore");
    string iteratorId = dbo200c.Av.EE(v, c);
    c.OY("iteratorid", iteratorId);
    dbo200c.NTq state = (dbo200c.NTq) b_lookup(store, iteratorId);
    bool missing = state == null;
    if (!missing)
    {
      eif = state.r;
    }
  }

  private static object b_lookup(dbo200c.NkY store, string key)
  {
    return store.lZ(key);
  }

  /// <summary>
  /// Opens a new iterator for the given table through v.Oh and configures it with the "Timeout"
  /// value (default argument 60). It saves the iterator in the state store under c's "iteratorid",
  /// so T() must have run first. It also creates and stores the shared "rowbuffer" sized by
  /// "StoragePageSize".
  /// </summary>
  protected internal void u(dbo200c.Jq table)
  {
    eif = v.Oh(table, c);
    eif.ij(1);
    int timeout = dbo200c.DZ.z(c.Kf("Timeout"), 60);
    eif.iR(timeout);
    eif.iU(2);
    dbo200c.NkY store = (dbo200c.NkY) v.Ks("statestore");
    dbo200c.NTq state = new dbo200c.NTq();
    state.r = eif;
    store.DU(c.Kf("iteratorid"), state);
    int pageSize = dbo200c.DZ.z(c.Kf("StoragePageSize"), 10000);
    G = new dbo200c.THZ(pageSize, timeout);
    store.DU("rowbuffer", G);
  }

  /// <summary>
  /// Produces one page only when eif.ie() holds. A DJ raised by iQ first releases the iterator and
  /// buffer through q() and is then rethrown. The buffered rows are written to the output as
  /// records, k() is called on the buffer, and the next token is handed to the page provider. For
  /// example, stream "s1" at page 0 yields "storage|s1|1".
  /// </summary>
  protected internal void H(string streamName, long pageIndex)
  {
    dbo200c.NkY store = (dbo200c.NkY) v.Ks("statestore");
    dbo200c.THZ buffer = (dbo200c.THZ) store.lZ("rowbuffer");
    dbo200c.fvf output = ((dbo200c.fIT) (object)v).L();
    bool condition = !eif.ie();
    if (!condition)
    {
      try
      {
        eif.iQ();
      }
      catch (dbo200c.DJ)
      {
        this.q();
        throw;
      }
      dbo200c.fwY columns = buffer.p;
      dbo200c.Nkw<dbo200c.fwx> rows = buffer.T();
      int index = 0;
      for (; index < rows.UK(); )
      {
        dbo200c.fvB record = new dbo200c.fvB(false, columns, rows.th(index), null);
        dbo200c.fIw item = new dbo200c.fIw(null, record);
        output.WN(item);
        index++;
      }
      buffer.k();
      string nextToken = "storage|" + streamName + "|" + (pageIndex + 1L);
      dbo200c.cB pageProvider = (dbo200c.cB) v.Ks("PAGEPROVIDER");
      pageProvider.lQ(nextToken);
    }
  }

  protected internal void w()
  {
    eif.iV();
  }

  /// <summary>
  /// Closes the stored iterator and ignores any error from closing it. Both store entries are
  /// removed even when no iterator state was found.
  /// </summary>
  protected internal void q()
  {
    dbo200c.NkY store = (dbo200c.NkY) v.Ks("statestore");
    string iteratorId = dbo200c.Av.EE(v, c);
    c.OY("iteratorid", iteratorId);
    dbo200c.NTq state = (dbo200c.NTq) store.lZ(iteratorId);
    bool missing = state == null;
    if (!missing)
    {
      try
      {
        state.r.iV();
      }
      catch (System.Exception)
      {
      }
    }
    store.Oh(iteratorId);
    store.Oh("rowbuffer");
  }

  /// <summary>
  /// Resumes from a page token that must split into exactly three parts on '|'. With "storage|s1|2"
  /// and a page size of 10000, StartingRow becomes 20000 and stream "s1" is read from there. The
  /// new iterator comes from u with TcN, and H then emits the page and the following token.
  /// </summary>
  protected internal void T(string token)
  {
    string[] parts = dbo200c.DZ.ht(token, '|');
    bool valid = parts.Length == 3;
    if (!valid)
    {
      throw new dbo200c.Bu("GoogleBigQuery", "Invalid Storage API page token: " + token);
    }
    long pageIndex = dbo200c.DZ.tM(parts[2], 0L);
    int pageSize = dbo200c.DZ.z(c.Kf("StoragePageSize"), 10000);
    long startingRow = pageIndex * pageSize;
    c.OY("StorageStreamName", parts[1]);
    c.OY("StartingRow", string.Concat(startingRow));
    u(new dbo200c.TcN());
    this.H(parts[1], pageIndex);
  }

  /// <summary>
  /// When true, PP and lh switch to batch handling: rows are collected in O, errors are saved
  /// instead of thrown, and g writes eig result rows.
  /// </summary>
  protected internal bool f = false;
  protected internal int eig = 0;
  protected internal dbo200c.fwx O = new dbo200c.fwx();
  protected internal dbo200c.Tcg eih = new dbo200c.Tcg();
  protected internal dbo200c.vP M = null;
  protected internal int Y = -1;
  public dbo200c.Jq r;
  public string eie;
  public dbo200c.fIf v;
  protected internal dbo200c.fvP c;
  protected internal dbo200c.fvS eif;
  protected internal dbo200c.THZ G;
  protected internal dbo200c.NSJ eii;
  protected internal dbo200c.NJL eij;
  protected internal int s;
  protected internal bool eik = false;
  /// <summary>
  /// Ensures lh reports affected rows at most once. PP resets it on each call.
  /// </summary>
  private bool affectedRowsReported = false;
  private string lastRegion;
  private string lastJobId;
  /// <summary>
  /// Passed to DZ.iN in d, together with ErrorCodePaths, when the settings are built.
  /// </summary>
  private static string[] ErrorMessagePaths = new string[] { "/json/error/message" };
  private static string[] ErrorCodePaths = new string[] { "/json/error/code" };
}

/// <summary>
/// Pairs a listing entry's name with the full row it came from. The paging helpers build these, and
/// PP iterates them to fan out dataset listings.
/// </summary>
internal sealed class TcY
{
  public readonly string r;
  public readonly dbo200c.fvP ein;
  public TcY(string name, dbo200c.fvP row)
  {
    r = name;
    ein = row;
  }
}

}
