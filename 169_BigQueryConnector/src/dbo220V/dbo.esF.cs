/*
 * Plans and starts one BigQuery operation for a parsed statement and its settings. JR is the entry
 * point. It resumes from a saved aZC retry state, continues from a rows@next page token, or
 * translates the statement. It then either reads a table directly, runs and polls a query job,
 * pages query results, or hands a Post, Delete or Merge to an aZs writer. The private helpers save
 * aZC states numbered 1 to 4 at fixed steps, so a later JR call can resume at the matching step
 * through its switch. They share efh, the jobId field and X, which each route sets to the next
 * reader object or to null.
 */
using dbo220V;
using System;
using System.Data.Common;

namespace dbo220V {
	class esF: aZj {
	  /// <summary>
	  /// Starts as the "noJob" marker. StartStorageSession compares against it to choose
	  /// DirectReadMode, and RunQueryJob replaces it with the id of a submitted job.
	  /// </summary>
	  private string jobId = "noJob";
	  protected internal override void JR(kdZ settings) {
	    xM logger = base.v.QV();
	    bool passthrough = MF.o(efg);
	    efh.RV("QueryPassthrough", Uv.Qd(passthrough));
	    bool legacySql = Uv.Cj(settings.nB("useLegacySQL"), true);
	    string insertStrategy = settings.nB("InsertStrategy");
	    var columns = new kCw<string, dd>();
	    bool useStorageApi = Uv.Cj(settings.nB("UseStorageAPI"), true);
	    string unnestArrays = Uv.Cs(settings.nB("UnnestArrays"), "none");
	    bool unnestData = Uv.CF(unnestArrays, "data");
	    aZt unnester;
	    // When yb.l(a) holds, the Storage API route is turned off for this call, including the
	    // retry and dispatch steps below.
	    if (yb.l(a)) {
	      useStorageApi = false;
	    }
	    M();
	    // Unnesting is checked before any paging or retry handling. A passthrough statement, or
	    // one where efi.w() is null, is rejected before any request is sent.
	    if (unnestData) {
	      if (passthrough) {
	        throw new lj("GoogleBigQuery", "Query passthrough is not supported with data unnesting");
	      }
	      if (efi.w() == null) {
	        throw new lj("GoogleBigQuery", "Only SELECT statements are supported with data unnesting");
	      }
	      unnester = new aZt(new wMa(base.v), efi.w());
	      unnester.f(efh);
	    }
	    aZC retryState = null;
	    // A rows@next token is handled before retry states and translation. Storage tokens return
	    // here, and other tokens only seed settings and continue.
	    if (!Uv.QK(settings.nB("rows@next"))) {
	      string nextPage = settings.nB("rows@next");
	      // Storage tokens have three '|' fields, for example "storage|s1|500": parts[1] is "s1"
	      // and parts[2] supplies the row offset 500. Any other field count throws.
	      if (nextPage.StartsWith("storage|")) {
	        // With no Q, the whole token goes to w. With a Q, either the stream is read again from
	        // the offset or y is called, depending on Q.gO().
	        if (Q == null) {
	          w(nextPage);
	        } else {
	          string[] parts = Uv.NK(nextPage, '|');
	          if (parts.Length != 3) {
	            throw new lj("GoogleBigQuery", "Invalid Storage API page token: " + nextPage);
	          }
	          long rowOffset = Uv.Cu(parts[2], 0);
	          if (Q.gO()) {
	            f(parts[1], rowOffset);
	          } else {
	            y();
	          }
	        }
	        return;
	      } else {
	        // Other tokens are read as four '|' fields in the order jobId, PageToken, Region,
	        // RowPosition. For example, "j1|t9|EU|200" sets jobId to j1 and PageToken to t9.
	        string[] pageState = Uv.Nu(nextPage, "|");
	        jobId = pageState[0];
	        settings.RV("jobId", jobId);
	        settings.RV("PageToken", pageState[1]);
	        settings.RV("Region", pageState[2]);
	        settings.RV("RowPosition", pageState[3]);
	      }
	    } else {
	      // Without a page token, a retry state saved by an earlier call picks where to resume.
	      // States 1 to 4 match the aZC objects created in WaitForJobAndRead (1 and 4),
	      // StartStorageSession (2) and ReadStorageStreams (3).
	      retryState = aZC.r(efg);
	      if (retryState != null) {
	        retryState.p(settings);
	        switch (retryState.w()) {
	        case 1:
	          // State 1 was saved before polling, so the storage and unnesting choices are taken
	          // from the saved RetryUseStorageAPI and RetryUnnestData values instead of the
	          // current settings.
	          useStorageApi = Uv.Cj(settings.nB("RetryUseStorageAPI"), true);
	          unnestData = Uv.Cj(settings.nB("RetryUnnestData"), false);
	          if (logger != null) {
	            logger.Bh(2, "[BigQuery] ", "Resuming interrupted query: waiting for job to complete");
	          }
	          WaitForJobAndRead(settings, useStorageApi, unnestData);
	          return;
	        case 4:
	          if (logger != null) {
	            logger.Bh(2, "[BigQuery] ", "Resuming interrupted query: reading first page of job results");
	          }
	          X = new ans();
	          return;
	        case 2:
	          unnestData = Uv.Cj(settings.nB("RetryUnnestData"), false);
	          if (logger != null) {
	            logger.Bh(2, "[BigQuery] ", "Resuming interrupted query: creating new Storage API session");
	          }
	          StartStorageSession(true, unnestData);
	          return;
	        case 3:
	          string sessionInfo = settings.nB("RetrySessionInfo");
	          if (logger != null) {
	            logger.Bh(2, "[BigQuery] ", "Resuming interrupted query: reading first page of Storage API session");
	          }
	          // State 3 holds no live stream list, so ReadStorageStreams rebuilds it from the
	          // serialized RetrySessionInfo text.
	          ReadStorageStreams(null, sessionInfo);
	          return;
	        }
	      }
	    }
	    bool targetsTable = false;
	    wji targetTable = null;
	    wvi statementType;
	    try {
	      bool loadColumns = false;
	      wtq statement = null;
	      statementType = efi.k();
	      // For CREATE TABLE and CREATE VIEW, the inner statement is used for schema lookup and R
	      // becomes "Create". That value later feeds the V decision.
	      if (!passthrough) {
	        if (statementType == wvi.TABLE) {
	          statement = efi.f().r();
	          R = "Create";
	        }
	        if (statementType == wvi.VIEW) {
	          statement = efi.l().o();
	          R = "Create";
	        }
	      }
	      if (statement == null) {
	        statement = efi.M();
	      }
	      if (!passthrough && statement != null) {
	        // Column metadata is loaded for a wji statement, or for any statement under standard
	        // SQL. Passthrough never loads it here.
	        loadColumns = statement is wji || !legacySql;
	      }
	      if (loadColumns) {
	        columns = base.v.QL(statement);
	      }
	      if (!passthrough) {
	        bool selectInto = efi.k() == wvi.SELECTINTO && efi.N().U() != null;
	        bool selectIntoDirect = efi.k() == wvi.SELECTINTODIRECT && efi.JI().w() != null;
	        bool selectWithTarget = efi.k() == wvi.SELECT && efi.D().y() != null;
	        // Only the first matching form, in the order SELECT INTO, SELECT INTO DIRECT, then
	        // SELECT with a target, supplies the target table.
	        if (selectInto) {
	          targetsTable = true;
	          targetTable = efi.N().U();
	        } else if (selectIntoDirect) {
	          targetsTable = true;
	          targetTable = efi.JI().w();
	        } else if (selectWithTarget) {
	          targetsTable = true;
	          targetTable = efi.D().y();
	        }
	        // The target table's columns are added to the columns map under their own names, so
	        // both sets reach m.c below.
	        if (targetTable != null && targetTable.hT() != null && !wvw.f(targetTable.hT().U())) {
	          var targetColumns = base.v.QL(efi.N().U());
	          kol names = targetColumns.G();
	          for (; names.gX() ;) {
	            string name = (string)names.gT();
	            dd column = targetColumns.w(name);
	            columns.w(name, column);
	          }
	        }
	      }
	    } catch (Exception ex) {
	      throw new lj("GoogleBigQuery", "Get table schema failed: " + Uv.Rx(ex), ex);
	    }
	    settings.RV("TableId", settings.nB("Table"));
	    if (!passthrough && efi.M().hT() != null) {
	      wjq table = efi.M().hT().q();
	      p(settings, table.l(), table.f());
	    } else {
	      p(settings, null, null);
	    }
	    m.A(settings.nB("DataProjectId"));
	    m.l(settings.nB("DatasetId"));
	    m.w(passthrough);
	    m.c(columns);
	    m.k(Uv.Cj(settings.nB("InsertPartitionFilter"), false));
	    m.G(Uv.Ct(settings.nB("TableSamplePercent"), -1));
	    m.v(efj);
	    efl = targetsTable && !aZs.t(aZs.S(targetTable));
	    bool deleteOrMerge = !targetsTable && (this.R.Equals("Delete") || this.R.Equals("Merge"));
	    // V selects the server-side DML route. It needs standard SQL, no passthrough, and one of
	    // three cases: a Delete or Merge without a target table, efl, or a Create.
	    V = !legacySql && !passthrough && (deleteOrMerge || efl || this.R.Equals("Create"));
	    if (V) {
	      wtq query = efi.M();
	      if (query == null) {
	        throw aog.D("GoogleBigQueryAdoSysData", "The operation '{0}' is not supported for Google BigQuery.", new object[] { this.R });
	      }
	      statementType = efi.k();
	      // Only these statement types continue on the V route. Every other type throws here,
	      // before the query text is built.
	      if (!(statementType == wvi.SELECTINTO
	           || statementType == wvi.SELECTINTODIRECT
	           || statementType == wvi.SELECT
	           || statementType == wvi.INSERT
	           || statementType == wvi.TABLE
	           || statementType == wvi.VIEW)) {
	        throw new lj("GoogleBigQuery", "Only the following DML statements are supported: INSERT, UPDATE, DELETE, MERGE, CREATE TABLE, CREATE VIEW");
	      }
	      string destinationTable = query.hT().U();
	      settings.RV("DestinationTable", destinationTable);
	      // The translated DML text is sent with standard SQL and INTERACTIVE priority. X becomes
	      // aon, which runs it.
	      settings.RV("Query", m.w(base.v, efg, efi));
	      settings.RV("useLegacySql", "false");
	      settings.RV("priority", "INTERACTIVE");
	      if (logger != null) {
	        logger.Bh(2, "[BigQuery] ", "Finished translating input query into BigQuery syntax.");
	        logger.FF(2, "[BigQuery] ", "Normalized input query: [{0}].", new string[] { efi.M().ToString() });
	        logger.FF(2, "[BigQuery] ", "Output query: [{0}].", new string[] { settings.nB("Query") });
	      }
	      X = new aon();
	    } else if (this.R.Equals("Get") || passthrough) {
	      if (Uv.QK(settings.nB("Query"))) {
	        // The query text is translated only if settings do not already carry one. On a later
	        // call, a Query value already in settings is reused unchanged.
	        settings.RV("Query", m.k(base.v, efi, aZj.U(base.v), a, unnestData));
	        if (logger != null) {
	          logger.Bh(2, "[BigQuery] ", "Finished translating input query into BigQuery syntax.");
	          if (efi.M() != null) {
	            logger.FF(2, "[BigQuery] ", "Normalized input query: [{0}].", new string[] { efi.M().ToString() });
	          } else {
	            logger.FF(2, "[BigQuery] ", "Input query - Not normalized: [{0}].", new string[] { efi.E() });
	          }
	          logger.FF(2, "[BigQuery] ", "Output query: [{0}].", new string[] { settings.nB("Query") });
	        }
	      }
	      if (Uv.QK(settings.nB("JobId"))) {
	        // Type overrides are stored as indexed settings pairs, with TypeOverrideAlias and
	        // TypeOverrideType both at index 0, 1, 2 and so on. Key columns follow the same
	        // indexing.
	        kCw<string, string> typeOverrides = m.c();
	        if (typeOverrides != null) {
	          int index = 0;
	          kol keys = typeOverrides.G();
	          for (; keys.gX() ;) {
	            string alias = (string)keys.gT();
	            settings.QW("TypeOverrideAlias", alias, index);
	            settings.QW("TypeOverrideType", typeOverrides.w(alias), index);
	            index++;
	          }
	        }
	        kCw<string, string> keyColumns = m.A();
	        if (keyColumns != null) {
	          int index = 0;
	          kol keys = keyColumns.G();
	          for (; keys.gX() ;) {
	            string keyColumn = (string)keys.gT();
	            settings.QW("KeyColumns", keyColumn, index);
	            index++;
	          }
	        }
	      }
	      bool storageCandidate = m.N(efi, useStorageApi);
	      m.f(storageCandidate);
	      if (!passthrough) {
	        if (settings.nY("ColumnQueryMeta") == 0) {
	          if (legacySql) {
	            m.A(settings.nB("Query"), efi, settings);
	          } else {
	            m.c(efi, settings, m.w());
	          }
	        }
	        if (efi.w() != null && efi.w().l() != null) {
	          int limit = efi.w().t();
	          // A negative value from efi.w().t() leaves ReadLimit unset.
	          if (limit >= 0) {
	            efh.RV("ReadLimit", limit.ToString());
	          }
	        }
	        // A storage or unnesting read needs the table's column list. If the columns map is
	        // still empty, it is loaded from efi.w(), and the table name is looked up in lower
	        // case.
	        if (Uv.QK(settings.nB("JobID")) && (storageCandidate || unnestData)) {
	          if (columns.c() == 0) {
	            try {
	              columns = base.v.QL(efi.w());
	            } catch (Exception ex) {
	              throw new Fn("Get table schema failed, " + knM.N(ex));
	            }
	          }
	          dd tableColumn = columns.w(efi.M().hT().p().ToLower());
	          f(tableColumn.p(), (kdZ[])null, false);
	        }
	      }
	      // Dispatch order matters. A direct storage table read comes first. A query job runs for
	      // passthrough, a DestinationTable, or NeedsLargeResultSet. Everything else pages query
	      // results.
	      if (!passthrough && Uv.QK(settings.nB("JobId")) && storageCandidate) {
	        ReadTableDirect(settings, useStorageApi, unnestData);
	      } else if (passthrough || !Uv.QK(settings.nB("DestinationTable")) || Uv.Cj(settings.nB("NeedsLargeResultSet"), false)) {
	        RunQueryJob(settings, useStorageApi, unnestData);
	      } else {
	        ReadQueryResults(settings, useStorageApi);
	      }
	    } else if (this.R.Equals("Post")) {
	      var writer = new aZs(efg, efh, base.v, efi, efj, insertStrategy);
	      writer.k(columns);
	      writer.q();
	      X = null;
	    } else if (!legacySql && this.R.Equals("Delete")) {
	      // The streaming insert strategy is rejected for bulk Delete here and for Merge below,
	      // before any aZs writer is built.
	      if (insertStrategy.Equals("streaming")) {
	        throw new lj("GoogleBigQuery", "InsertMode=Streaming is not compatible with bulk DELETE statements");
	      }
	      var writer = new aZs(efg, efh, base.v, efi, efj, insertStrategy);
	      writer.k(columns);
	      writer.w();
	      X = null;
	    } else if (!legacySql && this.R.Equals("Merge")) {
	      if (insertStrategy.Equals("streaming")) {
	        throw new lj("GoogleBigQuery", "InsertMode=Streaming is not compatible with bulk UPDATE statements");
	      }
	      var writer = new aZs(efg, efh, base.v, efi, efj, insertStrategy);
	      writer.k(columns);
	      writer.f();
	      X = null;
	    } else {
	      // Any operation that reaches this point is refused, including Delete and Merge under
	      // legacy SQL.
	      throw aog.D("GoogleBigQueryAdoSysData", "It doesn't support operation '{0}' in Legacy SQL, please use Standard SQL.", new object[] { this.R });
	    }
	  }
	  /// <summary>
	  /// Records the schema and query metadata settings that every resume point needs, so a resumed
	  /// read keeps the same column metadata. It is called before each aZC state is saved.
	  /// </summary>
	  private void SaveRetrySettings(aZC state) {
	    state.j(efh, "ReadLimit");
	    state.j(efh, "NeedsLargeResultSet");
	    state.p(efh, "TypeOverrideAlias");
	    state.p(efh, "TypeOverrideType");
	    state.p(efh, "KeyColumns");
	    state.p(efh, "FieldSchemaMeta");
	    state.p(efh, "TypeSchemaMeta");
	    state.p(efh, "ModeSchemaMeta");
	    state.p(efh, "ArraySchemaMeta");
	    state.p(efh, "FieldQueryMeta");
	    state.p(efh, "TableQueryMeta");
	    state.p(efh, "ColumnQueryMeta");
	    state.p(efh, "KeyIndexQueryMeta");
	  }
	  /// <summary>
	  /// Uses the query's own table. Its dataset, and for the non-storage route its project,
	  /// override the connection defaults, and pages are sized by PageSize.
	  /// </summary>
	  private void ReadTableDirect(kdZ settings, bool useStorageApi, bool unnestData) {
	    if (!Uv.QK(efi.M().hT().f())) {
	      settings.RV("DatasetId", efi.M().hT().f());
	    }
	    settings.RV("MaxResults", settings.nB("PageSize"));
	    if (useStorageApi) {
	      StartStorageSession(false, unnestData);
	      X = null;
	    } else {
	      if (!Uv.QK(efi.M().hT().l())) {
	        settings.RV("DataProjectId", efi.M().hT().l());
	      }
	      X = new anM();
	    }
	  }
	  private void ReadQueryResults(kdZ settings, bool useStorageApi) {
	    if (Uv.QK(settings.nB("Table"))) {
	      settings.RV("Table", m.Z(efi).U());
	    }
	    // The Storage API route asks for StorageThreshold rows with ApiTimeout 1000 and
	    // PreferAsync. The paged route asks for PageSize rows.
	    if (useStorageApi) {
	      settings.RV("ApiTimeout", "1000");
	      settings.RV("PreferAsync", "true");
	      settings.RV("MaxResults", settings.nB("StorageThreshold"));
	    } else {
	      settings.RV("MaxResults", settings.nB("PageSize"));
	    }
	    // X becomes ana when the JobId check in the condition passes, and ans otherwise.
	    if (Uv.QK(settings.nB("JobId"))) {
	      X = new ana();
	    } else {
	      X = new ans();
	    }
	  }
	  private void RunQueryJob(kdZ settings, bool useStorageApi, bool unnestData) {
	    // A job is submitted or reused only when the PageToken check passes. The other outcome
	    // goes straight to WaitForJobAndRead, which then skips polling as well.
	    if (Uv.QK(settings.nB("PageToken"))) {
	      bool isDml = Uv.Cj(settings.nB(((ad)gI.s()[71])), false);
	      string region;
	      if (isDml || !Uv.QK(settings.nB("DestinationTable"))) {
	        if (isDml) {
	          settings.RV("IsDML", "true");
	        }
	        settings.RV("Table", settings.nB("DestinationTable"));
	        // The first returned row must carry a JobId, or the call throws. A job that is already
	        // DONE with an error reason also throws at once instead of being polled.
	        kdZ[] jobRows = efg.Wi(new anw(), settings);
	        if (!Uv.QK(jobRows[0].nB("JobId"))) {
	          jobId = jobRows[0].nB("JobId");
	        } else {
	          throw new lj("GoogleBigQuerySysData", "No jobId returned from inserting job. Please check logs for more details.");
	        }
	        region = jobRows[0].nB("Region");
	        string state = jobRows[0].nB("status_state");
	        if (koq.r(state, "DONE")) {
	          if (!Uv.QK(jobRows[0].nB("status_errorResult_reason"))) {
	            throw new lj("GoogleBigQuerySysData", "Job failure: " + jobRows[0].nB("status_errorResult_reason") + ":" + jobRows[0].nB("status_errorResult_message"));
	          }
	        }
	      } else {
	        jobId = settings.nB("JobId");
	        region = settings.nB("Region");
	      }
	      settings.RV("jobId", jobId);
	      if (!Uv.QK(region)) {
	        settings.RV("region", region);
	      }
	    }
	    WaitForJobAndRead(settings, useStorageApi, unnestData);
	  }
	  /// <summary>
	  /// Saves retry state 1 before polling, so an interrupted wait resumes here.
	  /// </summary>
	  private void WaitForJobAndRead(kdZ settings, bool useStorageApi, bool unnestData) {
	    string projectId = null;
	    string datasetId = null;
	    string tableId = null;
	    string statementType = "SELECT";
	    if (Uv.QK(settings.nB("PageToken"))) {
	      settings.RV("RetryUseStorageAPI", useStorageApi.ToString());
	      settings.RV("RetryUnnestData", unnestData.ToString());
	      var retryState = new aZC(1);
	      SaveRetrySettings(retryState);
	      retryState.j(settings, "jobId");
	      retryState.j(settings, "region");
	      retryState.j(settings, "BillingProjectID");
	      retryState.j(settings, "RetryUseStorageAPI");
	      retryState.j(settings, "RetryUnnestData");
	      retryState.q(efg);
	      bool done = false;
	      // PollingInterval is scaled by 1000 for aZj.t. For example, 15 gives 15000 per wait.
	      int pollInterval = Uv.Ct(settings.nB("PollingInterval"), 15) * 1000;
	      while (!done) {
	        // Each poll calls base.v.QT() first, then fetches the job with aoZ. An empty or null
	        // reply throws instead of looping.
	        base.v.QT();
	        kdZ[] jobRows = efg.Wi(new aoZ(), settings);
	        if (jobRows.Length > 0 && jobRows[0] != null) {
	          string state = jobRows[0].nB("status_state");
	          if (koq.r(state, "DONE")) {
	            if (!Uv.QK(jobRows[0].nB("status_errorResult_reason"))) {
	              throw new lj("GoogleBigQuerySysData", "Job failure: " + jobRows[0].nB("status_errorResult_reason") + ":" + jobRows[0].nB("status_errorResult_message"));
	            }
	            // A finished job supplies its destination table and its statement type. Only a
	            // "select" type goes on to read rows.
	            projectId = jobRows[0].nB("configuration_query_destinationTable_projectId");
	            datasetId = jobRows[0].nB("configuration_query_destinationTable_datasetId");
	            tableId = jobRows[0].nB("configuration_query_destinationTable_tableId");
	            statementType = jobRows[0].nB("statistics_query_statementType");
	            done = true;
	          } else {
	            try {
	              aZj.t(this, pollInterval);
	            } catch (Exception ex) {
	              throw new lj("GoogleBigQuerySysData", "Polling interval interrupted: " + Uv.Rx(ex), ex);
	            }
	          }
	        } else {
	          throw new lj("GoogleBigQuerySysData", "Unable to get Job '" + jobId + "' from Google BigQuery.");
	        }
	      }
	    }
	    // When the PageToken check skipped polling, statementType keeps its initial "SELECT", so
	    // reading starts at once.
	    if (Uv.CF(statementType, "select")) {
	      bool storageStarted = false;
	      if (useStorageApi) {
	        settings.RV("DataProjectId", projectId);
	        settings.RV("DatasetId", datasetId);
	        settings.RV("TableId", tableId);
	        // A copy of settings, with the destination table as catalog, schema and table name,
	        // fetches the schema through esi. That schema is passed to f before the storage
	        // session starts.
	        kdZ tableSettings = efg.gY();
	        Uv.sZ(settings, tableSettings, true);
	        tableSettings.RV("CatalogName", projectId);
	        tableSettings.RV("SchemaName", datasetId);
	        tableSettings.RV("TableName", tableId);
	        kdZ[] schemaRows = efg.Wi(new esi(), tableSettings);
	        f((wxa[])null, schemaRows, true);
	        storageStarted = StartStorageSession(true, unnestData);
	      }
	      // If StartStorageSession returns false because of an unsupported storage format, the
	      // read falls back to paged results. State 4 is saved first, so a resume reads the first
	      // page.
	      if (!storageStarted) {
	        settings.RV("MaxResults", settings.nB("PageSize"));
	        var firstPageState = new aZC(4);
	        SaveRetrySettings(firstPageState);
	        firstPageState.j(settings, "jobId");
	        firstPageState.j(settings, "region");
	        firstPageState.j(settings, "MaxResults");
	        firstPageState.j(settings, "BillingProjectID");
	        firstPageState.q(efg);
	        X = new ans();
	      }
	    }
	  }
	  /// <summary>
	  /// Returns false only when session creation fails with the unsupported storage format
	  /// message. Every other lj error is rethrown.
	  /// </summary>
	  private bool StartStorageSession(bool fromJob, bool unnestData) {
	    if (!fromJob) {
	      wjq table = efi.w().hT();
	      if (!Uv.QK(table.l())) {
	        efh.RV("DataProjectId", table.l());
	      }
	    }
	    if (Uv.QK(efh.nB("DirectReadMode"))) {
	      // DirectReadMode is chosen only if not already set. It is true when unnesting, or when
	      // jobId holds no real job, for example the initial "noJob".
	      bool directRead = unnestData || Uv.QK(jobId) || Uv.CF(jobId, "noJob");
	      efh.RV("DirectReadMode", directRead ? "true" : "false");
	    }
	    kdZ[] streams = null;
	    // Retry state 2 is saved only for sessions started from a job, so a resume can create a
	    // new session against the same destination table.
	    if (fromJob) {
	      efh.RV("RetryUnnestData", unnestData.ToString());
	      var retryState = new aZC(2);
	      SaveRetrySettings(retryState);
	      retryState.j(efh, "DirectReadMode");
	      retryState.j(efh, "DataProjectId");
	      retryState.j(efh, "DatasetId");
	      retryState.j(efh, "TableId");
	      retryState.j(efh, "RetryUnnestData");
	      retryState.q(efg);
	    }
	    try {
	      streams = efg.Wi(new ang(), efh);
	    } catch (lj ex) {
	      if (Uv.Rx(ex).Contains("the table has a storage format that is not supported")) {
	        return false;
	      } else {
	        throw;
	      }
	    }
	    ReadStorageStreams(streams, null);
	    return true;
	  }
	  /// <summary>
	  /// Accepts either live stream rows or a serialized session text, and converts each form into
	  /// the other. Both paths then run the same schema and first-stream steps.
	  /// </summary>
	  private void ReadStorageStreams(kdZ[] streams, string sessionInfo) {
	    int index;
	    if (streams == null) {
	      string[] entries = Uv.y(sessionInfo, false, "\0", false);
	      streams = new kdZ[entries.Length];
	      for (index = 0; index < entries.Length; index++) {
	        kdZ stream = efg.gY();
	        string[] pairs = Uv.y(entries[index], false, "\u0001", false);
	        foreach (string pair in pairs) {
	          string[] keyValue = Uv.y(pair, false, "\u0002", false);
	          stream.RV(keyValue[0], keyValue[1]);
	        }
	        streams[index] = stream;
	      }
	    } else {
	      var sessionText = new kop();
	      bool first = true;
	      for (index = 0; index < streams.Length; index++) {
	        if (index > 0) {
	          sessionText.nC("\0");
	        }
	        first = true;
	        string[] names = streams[index].gP();
	        foreach (string name in names) {
	          if (!first) {
	            sessionText.nC("\u0001");
	          }
	          first = false;
	          string value = Uv.Cs(streams[index].nB(name), "");
	          sessionText.nC(name).nC("\u0002").nC(value);
	        }
	      }
	      efh.RV("RetrySessionInfo", sessionText.ToString());
	    }
	    // Leading streams marked @isschema are emitted as rows through efg.gF().nu and efg.gQ().
	    // The loop stops at the first unmarked stream, and index is left pointing at it.
	    for (index = 0; index < streams.Length; index++) {
	      bool isSchema = !Uv.QK(streams[index].nB("@isschema"));
	      if (!isSchema) {
	        break;
	      }
	      efg.gF().nu(streams[index]);
	      efg.gQ();
	    }
	    // State 3 is saved after the schema rows are emitted, so a resume rebuilds the session
	    // from RetrySessionInfo.
	    var sessionState = new aZC(3);
	    SaveRetrySettings(sessionState);
	    sessionState.j(efh, "RetrySessionInfo");
	    sessionState.q(efg);
	    // Only the first data stream is opened, starting at row 0. When every stream is a schema
	    // stream, no reader starts.
	    if (index < streams.Length) {
	      string streamName = streams[index].nB("StorageStreamName");
	      efh.RV("StorageStreamName", streamName);
	      efh.RV("StartingRow", "0");
	      sessionState.j(efh, "StorageStreamName");
	      sessionState.j(efh, "StorageStreamName");
	      l(new ant());
	      f(streamName, 0);
	    }
	    X = null;
	  }
	}
}
