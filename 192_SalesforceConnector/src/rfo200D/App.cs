/*
 * Lists metadata and runs a batched query job for a connector. WtX emits one index row for each
 * column flagged "isindexed". Wtf gathers tables through its MN callback, renames them if needed
 * and writes them out with optional descriptions. WtW either starts from a query (validate, get or
 * create a job, create or read batches, close the job) or resumes from a "rows@next" token, then
 * hands the first ready result to WSA. Between pages, progress is carried only in that text token,
 * which ProcessBatches writes and ReadNextPage reads back. Wtk maps one message to a translation
 * for the language Dt.L.
 */
#pragma warning disable 1591

using System;
using System.Threading;

namespace rfo200D
{
  /// <summary>
  /// Builds index metadata for one table. Each indexed column becomes its own single-column index
  /// named "&lt;column&gt;_Index", so no row here spans several columns.
  /// </summary>
  internal class WtX : WAg, jM
  {
    public void HM(fRY a)
    {
      this.L(a);
      string tableName = a.eq("tablename");
      XjU[] columns = vR.I(this.e, (string) null, (string) null, tableName);
      foreach (XjU column in columns)
      {
        if (Dz.lh(column.ky("isindexed"), false))
        {
          this.crg.Mr("CatalogName", column.D());
          this.crg.Mr("SchemaName", column.g());
          this.crg.Mr("TableName", column.o());
          this.crg.Mr("IndexName", column.W() + "_Index");
          this.crg.Mr("ColumnName", column.W());
          // string.Concat on a boxed bool writes "True" or "False", not lowercase text.
          this.crg.Mr("IsUnique", string.Concat((object) Dz.lh(column.ky("isunique"), false)));
          this.crg.Mr("IsPrimary", string.Concat((object) column.qg()));
          this.crg.Mr("Type", "3");
          this.crg.Mr("SortOrder", "A");
          this.crg.dk();
        }
      }
    }

    /// <summary>
    /// Always returns null; WtW.HP and Wtf.HP do the same.
    /// </summary>
    public string HP()
    {
      string HP = (string) null;
      return HP;
    }
  }

  internal class Wtf : WAg, jM, Nt
  {
    /// <summary>
    /// Table names already given out, added in lower case, which WAg.Y and WAg.E take when choosing
    /// a new name.
    /// </summary>
    private readonly Xki<string> usedTableNames = new Xki<string>();
    private readonly Xki<fYC> tables = new Xki<fYC>();
    /// <summary>
    /// Original table names of accepted tables; WSv is built from this list, so it must be filled
    /// before descriptions are read.
    /// </summary>
    private readonly Xki<string> internalTableNames = new Xki<string>();
    private bool exposeNonqueryable = false;

    public void HM(fRY a)
    {
      if (!vR.HI(a))
        return;
      Yg connection = (Yg) a.ek("connection");
      if (!Dz.CT(connection.qH("ExposeNonqueryable")))
        this.exposeNonqueryable = Dz.lh(connection.qH("ExposeNonqueryable"), false);
      this.L(a);
      // Copies the call's inputs into crh, which the qy and MG calls below receive.
      Dz.gE(a.dH(), this.crh, false);
      this.crh.bu("connectionobject", this.y);
      this.crf.Clear();
      WSq wsQ = new WSq();
      ((fRv) (object) a).qy((jM) wsQ, this.crh, (Nt) this);
      string includeDescription = this.crh.eu("IncludeMetadataDescription");
      bool flag = Dz.ly(includeDescription, "Tables") || Dz.ly(includeDescription, "TablesAndColumns");
      WSv wsV = (WSv) null;
      if (flag)
      {
        // Built only after qy, so internalTableNames already holds every accepted table.
        wsV = new WSv(this.internalTableNames);
        ((fRv) (object) a).MG((jM) wsV, this.crh);
      }
      fjW<fYC> enumerator = this.tables.Y();
      try
      {
        while (enumerator.MoveNext())
        {
          fYC table = enumerator.Current;
          foreach (string index in table.de())
            this.crg.Mr(index, table.eu(index));
          if (wsV != null)
            this.crg.Mr("Description", wsV.K(table.eu("internal")));
          this.crg.dk();
        }
      }
      finally
      {
        if (enumerator != null)
          ((IDisposable) enumerator).Dispose();
      }
      // The extra "OrderItemsRest" row is written only when the connection's EnableOrderAPI
      // setting is on (default false).
      if (!connection.NG("EnableOrderAPI", false))
        return;
      this.crg.dM().er((fot) null);
      this.crg.Mr("TableName", "OrderItemsRest");
      this.crg.Mr("BaseCatalogName", connection.qb());
      this.crg.Mr("BaseSchemaName", connection.qV());
      this.crg.Mr("TableType", "TABLE");
      this.crg.Mr("SupportGetDeleted", "false");
      this.crg.dk();
    }

    public string HP()
    {
      string HP = (string) null;
      return HP;
    }

    public void MN(fYC a)
    {
      // Non-queryable tables are dropped unless ExposeNonqueryable was set; "queryable" is
      // compared to "true" after ToLower, so "True" also passes.
      if (!this.exposeNonqueryable && !a.eu("queryable").ToLower().Equals("true"))
        return;
      // Saves the name before any renaming below so HM can find the description later.
      a.bu("internal", a.eu("tablename"));
      this.internalTableNames.Add(a.eu("tablename"));
      // With crl the new name comes from the label; otherwise, with crk, only names ending in
      // "__c" are rebuilt from the name without that suffix. With neither flag, the name stays and
      // usedTableNames is not updated.
      if (this.crl)
      {
        string name = WAg.Y(this.usedTableNames, a.eu("label"));
        a.bu("tablename", name);
        this.usedTableNames.Add(name.ToLower());
      }
      else
      {
        if (this.crk)
        {
          string tableName = a.eu("tablename");
          if (tableName.EndsWith("__c"))
          {
            string name = WAg.E(this.usedTableNames, fjR.g(tableName, 0, tableName.Length - 3), tableName);
            a.bu("tablename", name);
            this.usedTableNames.Add(name.ToLower());
          }
          else
            this.usedTableNames.Add(tableName.ToLower());
        }
      }
      a.bu("BaseCatalogName", this.e.qb());
      a.bu("BaseSchemaName", this.e.qV());
      a.bu("TableType", "TABLE");
      this.tables.Add(a);
    }
  }

  /// <summary>
  /// Runs one page of a query job. Each call reads one completed batch's first result id, and any
  /// other ids or pending batches go into the "nextpage" token.
  /// </summary>
  internal class WtW : WAg, jM
  {
    private readonly string contentType = "CSV";
    private readonly string queryAction = "query";
    private bool jobClosed = false;
    /// <summary>
    /// When true, Fail does nothing, so failed jobs, batches or results go on with whatever ids
    /// they returned, possibly empty.
    /// </summary>
    private bool skipErrors = false;
    private fYC parameters;
    /// <summary>
    /// Set by ValidateQuery and used by GetJob as "objectname"; ValidateInput therefore has to run
    /// before GetJob.
    /// </summary>
    private string tableName = "";

    public void HM(fRY a)
    {
      this.crg = a;
      this.skipErrors = Dz.lh(this.crg.eq("skiperrors"), false);
      this.parameters = this.crg.dV();
      Dz.gE(this.crg.dH(), this.parameters, false);
      string id = this.crg.eq("batchid");
      string resultId = this.crg.eq("resultid");
      string nextPage = this.crg.eq("rows@next");
      // A non-empty continuation token skips validation and job setup, since the job id and batch
      // states are inside it.
      if (!Dz.CT(nextPage))
      {
        nextPage = this.ReadNextPage(resultId, nextPage);
      }
      else
      {
        this.ValidateInput();
        string jobId = this.GetJob();
        ffW<string, string> batchMap = this.GetBatches(jobId, id);
        // CloseJob comes before the results are read; it is skipped when the caller gave a jobid.
        this.CloseJob(jobId);
        nextPage = this.ProcessBatches(resultId, batchMap, jobId);
      }
      // The resultid, batchid and jobid for this page were put into this.parameters by
      // ProcessBatches or ReadNextPage before WSA reads them.
      this.parameters.bu("nextpage", nextPage);
      a.MG((jM) new WSA(), this.parameters);
    }

    private void ValidateInput()
    {
      string chunkSize = this.crg.eq("chunksize");
      string batchId = this.crg.eq("batchid");
      string jobId = this.crg.eq("jobid");
      string query = this.crg.eq("query");
      // Returns early when Dz.CT is false for both batchid and jobid; otherwise a query is
      // required and checked.
      if (!Dz.CT(batchId) && !Dz.CT(jobId))
        return;
      if (Dz.CT(query))
        throw new gS("Query batch invalid input", "Query or BatchId and JobId should be specified : order to execute this stored procedure.");
      this.ValidateQuery();
      // Dz.z falls back to -1, so a missing or unreadable chunksize fails the 0 to 250000 range
      // check.
      if (Dz.z(chunkSize, -1) < 0 || Dz.z(chunkSize, -1) > 250000)
        throw new gS("Query batch invalid input", "ChunkSize should be an integer equal or greater than 0 and equal or lower than 250 000.");
    }

    private void ValidateQuery()
    {
      string query = this.crg.eq("Query");
      if (Dz.CT(query))
        return;
      // Every exception inside, including the gS errors thrown here, is thrown again as a new gS
      // with the "Query Validation" summary and Dz.GY's text.
      try
      {
        Xtz xtz = Xtz.E(query);
        if (xtz.T() != XSX.kt)
          throw new gS("Query Validation", "Invalid SELECT statement");
        this.tableName = xtz.X().I();
        if (Dz.CT(this.tableName))
          throw new gS("Query Validation", "Invalid SELECT statement, table missing.");
        XUp<XAX> columns = xtz.X().kt();
        // A single XRz column is the "*" case and gets expanded; XRz mixed with other columns is
        // rejected by ValidateColumns.
        if (columns.U() == 1 && columns.U(0) is XRz)
        {
          this.ExpandSelectAll(this.tableName, query);
          return;
        }
        this.ValidateColumns(columns);
      }
      catch (Exception ex)
      {
        throw new gS("Query Validation", Dz.GY(ex));
      }
    }

    private void ExpandSelectAll(string table, string query)
    {
      this.e = (tL) this.crg.ek("connection");
      string columnList = "";
      XjU[] columns = this.n(table);
      foreach (XjU column in columns)
      {
        string name = column.W();
        if (columnList.Length > 0)
          columnList += ", ";
        columnList += name;
      }
      // Replace changes every "*" in the text, e.g. "SELECT * FROM T" with columns Id and Name
      // becomes "SELECT Id, Name FROM T". The result goes into this.parameters, which later calls
      // copy.
      this.parameters.bu("query", query.Replace("*", columnList));
    }

    private void ValidateColumns(XUp<XAX> salesforceQueryText)
    {
      using (XUi<XAX> enumerator = salesforceQueryText.s())
      {
        while (enumerator.MoveNext())
        {
          XAX column = enumerator.Current;
          if ((object) column is XAY || (object) column is XAB || (object) column is XRz)
            throw new gS("Query Validation", "Only column names are allowed : SELECT statement. Do not add constants or formulas as columns. You must use * or column names, not both at the same time.");
        }
      }
    }

    private string GetJob()
    {
      string id = this.parameters.eu("jobid");
      fYC t = this.crg.dV();
      Dz.gE(this.parameters, t, false);
      fYC[] fYCArray;
      // No jobid given: a new job is made with WRf from the query's table; otherwise the given job
      // is fetched with WRj.
      if (Dz.CT(id))
      {
        t.bu("action", this.queryAction);
        t.bu("contenttype", this.contentType);
        t.bu("objectname", this.tableName);
        fYCArray = this.crg.MP((jM) new WRf(), t);
      }
      else
      {
        t.bu("id", id);
        fYCArray = this.crg.MP((jM) new WRj(), t);
      }
      if (fYCArray != null && fYCArray.Length > 0)
      {
        int num1 = Dz.z(fYCArray[0].eu("numberbatchesfailed"), 0);
        int num2 = Dz.z(fYCArray[0].eu("numberrecordsfailed"), 0);
        // id is replaced by the returned id, so the message below checks whether the service
        // returned an id, not whether the caller gave one.
        id = fYCArray[0].eu("id");
        if (num1 > 0 || num2 > 0)
          this.Fail("Query Batch", (Dz.CT(id) ? "Failed to create job." : "Specified job failed.") + " Number of batches failed:" + (object) num1 + ". Number of records failed:" + (object) num2);
      }
      else
        this.Fail("Query Batch", (Dz.CT(id) ? "Failed to create job." : "Failed to get specified job"));
      return id;
    }

    private ffW<string, string> GetBatches(string jobId, string inputBatchId)
    {
      return this.GetBatches(jobId, inputBatchId, false);
    }

    private ffW<string, string> GetBatches(string jobId, string inputBatchId, bool jobCreatedWithWrongBatchInfo)
    {
      string id = "";
      fYC[] fYCArray = (fYC[]) null;
      ffW<string, string> batchMap = new ffW<string, string>();
      fYC t = this.crg.dV();
      Dz.gE(this.parameters, t, false);
      t.bu("jobid", jobId);
      if (Dz.CT(inputBatchId))
      {
        t.bu("id", jobId);
        t.bu("contenttype", this.contentType);
        t.bu("action", this.queryAction);
        // The query is sent under "aggregate" when a new batch is made with WRX.
        t.bu("aggregate", t.eu("query"));
        fYC[] fYCArray1 = this.crg.MP((jM) new WRX(), t);
        try
        {
          Thread.Sleep(10000);
        }
        catch (Exception)
        {
        }
        // When chunking, the batch just created is polled until its state is "NOTPROCESSED". The
        // loop has no limit, and that batch is left out of the map below because its id matches
        // id.
        if (Dz.z(this.parameters.eu("chunksize"), 0) > 0 && fYCArray1 != null && fYCArray1.Length > 0)
        {
          id = fYCArray1[0].eu("id");
          string str;
          // The nested call passes true so a "NOTPROCESSED" state doesn't count as a failure
          // there. Its own id stays empty, so the polled batch stays in that call's map.
          for (str = fYCArray1[0].eu("state"); !Dz.ly(str, "NOTPROCESSED"); str = this.GetBatches(jobId, id, true).n(id))
            ;
        }
      }
      else
        t.bu("batchid", inputBatchId);
      fYCArray = this.crg.MP((jM) new WRA(), t);
      if (fYCArray != null && fYCArray.Length > 0)
      {
        foreach (fYC batch in fYCArray)
        {
          string state = batch.eu("state");
          string batchId = batch.eu("id");
          if (!Dz.ly(id, batchId))
          {
            // A batch fails on "FAILED", on any failed records, or on "NOTPROCESSED" unless
            // jobCreatedWithWrongBatchInfo is set.
            if (Dz.ly(state, "FAILED") || Dz.ly(state, "NOTPROCESSED") && !jobCreatedWithWrongBatchInfo || Dz.z(batch.eu("numberrecordsfailed"), 0) > 0)
              this.Fail("Query Batch", "Batch failed with state: " + state + ". State message:" + batch.eu("StateMessage"));
            batchMap.K(batchId, state);
          }
        }
      }
      else
      {
        // The job is closed before throwing because HM's own CloseJob call will not be reached.
        this.CloseJob(jobId);
        throw new gS("Query Batch", Dz.CT(inputBatchId) ? "Failed to create batch." : "Failed to get specified batch.");
      }
      return batchMap;
    }

    private fLo<string> GetResultIds(string jobId, string batchId, string outputResultId)
    {
      fLo<string> resultIds = new fLo<string>();
      fYC t = this.crg.dV();
      Dz.gE(this.parameters, t, false);
      // A result id already given skips the lookup and is returned alone.
      if (Dz.CT(outputResultId))
      {
        t.bu("jobid", jobId);
        t.bu("batchid", batchId);
        fYC[] fYCArray = this.crg.MP((jM) new WRt(), t);
        if (fYCArray != null && fYCArray.Length > 0)
        {
          foreach (fYC result in fYCArray)
          {
            // The "result" field is used when "id" is empty; an empty value is still added before
            // Fail.
            string str = !Dz.CT(result.eu("id")) ? result.eu("id") : result.eu("result");
            resultIds.Add((object) str);
            if (Dz.CT(str))
              this.Fail("Batch Query", "Batch result failed. Error:" + result.eu("Errors_Message"));
          }
        }
        else
          this.Fail("Query Batch", "Failed to get results for batch:" + batchId);
      }
      else
        resultIds.Add((object) outputResultId);
      return resultIds;
    }

    private void CloseJob(string jobId)
    {
      // jobClosed stops a second close when GetBatches has already closed the job before throwing.
      if (!Dz.CT(this.crg.eq("jobid")) || this.jobClosed)
        return;
      try
      {
        // Writes "id" into the shared this.parameters, which WSA later receives too.
        this.parameters.bu("id", jobId);
        this.crg.MP((jM) new Wti(), this.parameters);
        this.jobClosed = true;
      }
      catch (Exception)
      {
      }
    }

    private string ReadNextPage(string resultId, string nextPage)
    {
      string str1 = "";
      string str2 = "";
      string str3 = "";
      ffW<string, string> batchMap = new ffW<string, string>();
      string[] strArray1 = Dz.hl(nextPage, "|");
      if (nextPage.Contains("Results"))
      {
        // With three parts the results segment is the third, after the batch list; with two it is
        // the second.
        string[] strArray2 = Dz.hl(strArray1.Length == 3 ? strArray1[2] : strArray1[1], ";");
        str1 = strArray2[0];
        // For "J1|BatchesB2;QUEUED|ResultsB1;R2,R3", str1 is "ResultsB1": R2 becomes this page's
        // resultid with batchid "B1", and R3 makes str2 non-empty. str2 is tested only for length.
        for (int index = 0; index < Dz.hl(strArray2[1], ",").Length; ++index)
        {
          if (index == 0)
          {
            resultId = Dz.hl(strArray2[1], ",")[0];
            this.parameters.bu("resultid", resultId);
            this.parameters.bu("jobid", strArray1[0]);
            this.parameters.bu("batchid", Dz.gv(str1, "Results", ""));
          }
          else
            str2 += str2.Length == 0 ? "Results" + str1 + "|" + Dz.hl(strArray2[1], ",")[index]
              : "," + Dz.hl(strArray2[1], ",")[index];
        }
        // The text removed from the token is either the leading id plus a comma, when more ids
        // follow, or the whole "|Results<batch>;<id>" segment when this was the last id, led by the
        // job id when no batches remain.
        str3 = str2.Length > 0 ? resultId + ","
          : (strArray1.Length == 3 ? "" : strArray1[0]) + "|" + str1 + ";" + resultId;
        nextPage = Dz.gv(nextPage, str3, "");
      }
      else
      {
        // With no results left, the "Batches" list is read back into id and state pairs and
        // handled like a fresh job.
        foreach (string str4 in Dz.hl(Dz.gv(strArray1[1], "Batches", ""), ","))
          batchMap.K(Dz.hl(str4, ";")[0], Dz.hl(str4, ";")[1]);
        nextPage = this.ProcessBatches(resultId, batchMap, strArray1[0]);
      }
      return nextPage;
    }

    private string ProcessBatches(string resultId, ffW<string, string> batchMap, string jobId)
    {
      string batchId = "";
      string s = "";
      string str2 = "";
      bool flag = false;
      bool pending = true;
      // Loops until a pass finds one batch in the "COMPLETED" state, or until no batch is still
      // pending because the rest failed or none is left; only that one batch's results are read
      // per call, and the rest are left for later pages. On the first pass the stored states are
      // trusted, and each later pass re-reads a batch's state from the service before testing it.
      while (!Dz.ly(s, "COMPLETED") && pending)
      {
        pending = false;
        fLp batchIds = batchMap.X();
        while (batchIds.uq())
        {
          batchId = (string) batchIds.ua();
          s = batchMap.n(batchId);
          // From the second pass on (flag set), a batch that isn't completed has its state read
          // again through GetBatches, which can throw or close the job on failure.
          if (!Dz.ly(s, "COMPLETED") && flag)
            s = this.GetBatches(jobId, batchId).n(batchId);
          if (Dz.ly(s, "COMPLETED"))
          {
            // The completed batch is removed so it isn't listed again in the token.
            batchMap.R(batchId);
            fLo<string> resultIds = this.GetResultIds(jobId, batchId, resultId);
            for (int index = 0; index < resultIds.W(); ++index)
            {
              if (index == 0)
              {
                this.parameters.bu("resultid", resultIds.A(index));
                this.parameters.bu("batchid", batchId);
                this.parameters.bu("jobid", jobId);
              }
              else
                str2 += str2.Length == 0 ? "|Results" + batchId + ";" + resultIds.A(index) : "," + resultIds.A(index);
            }
            break;
          }
          pending = pending || !(Dz.ly(s, "FAILED") || Dz.ly(s, "NOTPROCESSED"));
        }
        flag = true;
      }
      fjL builder = new fjL();
      fLp remaining = batchMap.X();
      while (remaining.uq())
      {
        batchId = (string) remaining.ua();
        string str4 = batchId + ";" + batchMap.n(batchId);
        // Builds the continuation token as "jobId|Batches" followed by "id;state" pairs joined by
        // ",", then the pending "|Results" segment, led by jobId when no batches remain. For
        // example, "J1|Batches" + "B2;QUEUED,B3;QUEUED" + "|ResultsB1;R2,R3" gives
        // "J1|BatchesB2;QUEUED,B3;QUEUED" followed by "|ResultsB1;R2,R3". ReadNextPage splits this
        // same layout, so the two methods must change together.
        builder.dV(builder.L() == 0 ? jobId + "|Batches" + str4 : "," + str4);
      }
      // With no batches left, the results segment is led by jobId, e.g. "J1|ResultsB1;R2,R3"; with
      // neither, the token is empty.
      builder.dV(builder.L() == 0 && str2.Length > 0 ? jobId + str2 : str2);
      return builder.ToString();
    }

    /// <summary>
    /// Throws gS unless skipErrors is set, in which case the caller goes on.
    /// </summary>
    private void Fail(string summary, string message)
    {
      if (!this.skipErrors)
        throw new gS(summary, message);
    }

    public string HP()
    {
      string HP = (string) null;
      return HP;
    }
  }

  /// <summary>
  /// Holds translated messages in one shared instance m, used by T.
  /// </summary>
  internal class Wtk : X
  {
    public static Wtk m = new Wtk();
    private ffW<string, string> translations = (ffW<string, string>) null;

    protected internal Wtk()
    {
      this.translations = new ffW<string, string>();
      this.translations.K("Label {0} corresponds to this field.", "'{0}' ラベルはこのフィールドに一致します。");
    }

    public string w(string language, string text)
    {
      string key = text;
      // Only the language Dt.L is looked up; other languages, and text with no non-empty entry,
      // come back unchanged.
      if (language.Equals(Dt.L))
      {
        string str = this.translations.n(text);
        if (!Dz.CT(str))
          key = str;
      }
      return key;
    }

    public static string T(string format, params object[] args)
    {
      return Dt.J(Wtk.m, format, args);
    }
  }
}
