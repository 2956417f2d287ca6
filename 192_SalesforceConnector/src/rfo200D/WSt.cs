/*
 * Runs an XML bulk query job and returns CSV results over several calls, keeping progress in a Wth
 * stored as "bulkpageitem" in the statestore. The first call creates a job from jobInfoTemplate,
 * submits the query as a CSV batch, polls in WaitForJob, and lists batches in ReadBatchList,
 * storing completed batches' result URLs. ReadResult downloads results until one yields a value,
 * leaving the rest for later calls. XML lists are parsed by Vd and Nb; result bytes flow through
 * a, the decoder, P and csvReader into NG and Nf, which build rows on agn.
 */
namespace rfo200D {
  using tem030c;
  using tem001E;
  using tem026D;
  using tem0018;
  using System;
  using System.Data.Common;
  class WSt : WtN, jM, fi, Xgo, Ug, gz {
    private DM decoder;
    public string HP() {
                 string result = null;
                 return result;
    }
    /// <summary>
    /// Batch IDs seen in the current listing as Completed, filtered by queuedBatchIds when that is
    /// non-empty, and as InProgress or Queued.
    /// </summary>
    private Xki<string> completedBatchIds = new Xki<string>();
    private Xki<string> pendingBatchIds = new Xki<string>();
    /// <summary>
    /// Pending batch IDs carried over from the previous round; when it is empty, every Completed
    /// batch counts.
    /// </summary>
    private ffW<string, string> queuedBatchIds = new ffW<string, string>();
    private Xki<string> resultIds = new Xki<string>();
    private string currentBatchId = "";
    private fjL text = new fjL();
    /// <summary>
    /// Holds the first error raised in a callback; the callbacks do nothing once it is set, and HM
    /// throws it after the loop.
    /// </summary>
    private tem01EA.tem001B.gS error = null;
    private tem00C1.fMq xml = null;
    private UA csvReader = null;
    /// <summary>
    /// Maps each column name, after alias mapping, to its position; it is filled from the first
    /// header row only.
    /// </summary>
    private fjX columnIndexes = new fjX();
    private fLN rowValues = new fLN();
    private fjX aliasMap = new fjX();
    /// <summary>
    /// Set before each download so that Nf treats that download's first row as a header.
    /// </summary>
    internal bool ctj = false;
    /// <summary>
    /// Stays true until NG stores the first value; HM stops reading further results once it turns
    /// false.
    /// </summary>
    internal bool L = true;
    private bool batchFailed = false;
    /// <summary>
    /// The placeholders are the operation (query or queryAll), the lowercased object name and the
    /// concurrency mode.
    /// </summary>
    private string jobInfoTemplate = "<jobInfo xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\">\r\n  <operation>{0}</operation>\r\n  <object>{1}</object>\r\n  <concurrencyMode>{2}</concurrencyMode>\r\n  <contentType>CSV</contentType>\r\n</jobInfo>";
    private int rowCount = 0;

    public WSt() {
      csvReader = new UA((Ug) this);
      decoder = new DM("utf-8", (gz)this);
    }


    public void HM(fRY FR) {
      if (Dz.CT(FR.eq("query"))) {
        throw WSj.X("QueryException", "The 'query' input attribute must be specified.");
      }
      if (Dz.CT(FR.eq("loginurl"))) {
        throw WSj.X("QueryException", "The 'loginurl' input attribute must be specified.");
      }
      agn = FR;
      Q(FR);
      string url = WtN.F(csn);
      int pollInterval = Dz.z(FR.eq("BulkPollingInterval"), 500);
      long timeout = Dz.z(FR.eq("BulkQueryTimeout"), 25) * 60L * 10000000;
      bool isDeleted = Dz.lh(agn.eq(""), false);

      aliasMap = ParseAliasMapping(FR.eq("aliasmapping"));


      xml = new tem00C1.fMq(null, this);

      // bulkPageItem persists across calls: T is the job ID, N the pending batch IDs, Y the result
      // URLs still to read, and D the number of completed batches already listed.
      XgX ssc = (XgX)FR.ek("statestore");
      Wth bulkPageItem = (Wth)ssc.bS("bulkpageitem");
      try {
        if (bulkPageItem == null) {
          bulkPageItem = new Wth();
          bulkPageItem.t = FR.dV();
          Dz.gE(FR.dH(), bulkPageItem.t, true);
          ssc.qk("bulkpageitem", bulkPageItem);
        }

        // A stored result URL is served first and the call returns, so each later call reads one
        // stored result.
        if (bulkPageItem.Y.kd() > 0) {
          ReadResult(bulkPageItem.Y.Vj(0));
          bulkPageItem.Y.RemoveAt(0);
          return;
        }

        // PK chunking applies to names ending in "__c" and to the entries of ChunkingObjects,
        // unless bulkQuerySupportsChunking is false; only the job and batch creation requests
        // carry the header.
        string objectnamel = FR.eq("objectname").ToLower();
        bool supportsChunking = objectnamel.EndsWith("__c");
        if (!supportsChunking) {
          for (int i = 0; i < ChunkingObjects.Length; i++) {
            if (ChunkingObjects[i].Equals(objectnamel)) {
              supportsChunking = true;
              break;
            }
          }
        }
        if (supportsChunking) {
          supportsChunking = Dz.lh(FR.eq("bulkQuerySupportsChunking"), true);
        }
        WX w = CreateRequest(supportsChunking, url, "application/xml; charset=UTF-8",
            FR.dH());
        fL wWriter = new fL(w, isDeleted);
        // With batches pending from an earlier call, the job already exists, so only its ID is
        // appended to url.
        if (bulkPageItem.N.kd() > 0) {
          url = url + bulkPageItem.T;
        } else {
          //Create a job on first run
          string q = FR.eq("query").ToLower();
          bool archiveMode = Dz.lh(FR.eq("ArchiveMode"), false);
          string queryType =
          archiveMode ||
          q.Contains("isdeleted = true") ||
          q.Contains("isarchived = true") ?
              "queryAll" : "query";

          fz sxr = new fz();
          try {
            xml.s(true);
            // The mode defaults to Serial; "parallel" in any casing becomes "Parallel", and other
            // values pass through unchanged.
            string bulkAPIConcurrencyMode = Dz.lq(FR.eq("BulkAPIConcurrencyMode"), "Serial");
            if (bulkAPIConcurrencyMode.ToLower().Equals("parallel")) {
              bulkAPIConcurrencyMode = "Parallel";
            }
            wWriter.n(Dz.hX(this.jobInfoTemplate, queryType,
                objectnamel,
                bulkAPIConcurrencyMode
              ));
            // /jobInfo/id from the job-creation response becomes T, which the finally block later
            // uses to close the job.
            xml.W(sxr.n(wWriter));
            xml.VX("/jobInfo/id");
            bulkPageItem.T = xml.K();
          } catch (System.Exception e1) {
            try {
              xml.m();
              xml.W(sxr.E());
              xml.VX("/error/exceptionMessage");
              throw new tem01EA.tem001B.gS("QueryBulk",
                      "Failed to create job: "
                      + xml.K());
            } catch (System.Exception e2) {
              throw new tem01EA.tem001B.gS("QueryBulk",
                      "Failed to create job: "
                      + Dz.GY(e1)
                      + ": "
                      +
                      Dz.GY(e2));
            }
          } finally {
            wWriter.l();
          }

          // CSV batch
          url = url + bulkPageItem.T;
          try {
            w = this.CreateRequest(supportsChunking, url + "/batch/",
                "text/csv charset=UTF-8", FR.dH());
            wWriter = new fL(w, isDeleted);
            // The batch body is the original query text, not the lowercased copy.
            wWriter.n(FR.eq("query"));
            sxr.n(wWriter);
          } catch (System.Exception e) {
            throw new tem01EA.tem001B.gS("QueryBulk",
                "Failed to create batch: " + Dz.GY(e));
          } finally {
            wWriter.l();
          }
        }

        // Continue while there are more result batches (unbounded data)
        do {
          // The sets are rebuilt each round; queuedBatchIds limits Nb to the batches pending in
          // the previous round, so batches that were already listed are not read again.
          queuedBatchIds.Clear();
          this.completedBatchIds.Clear();
          this.pendingBatchIds.Clear();
          if (bulkPageItem.N.kd() > 0) {
            using (fjW<string> queued = bulkPageItem.N.Y()) {
              while (queued.MoveNext()) {
                queuedBatchIds.K(queued.Current, "");
              }
            }
          }
          // Poll for batch completion
          this.WaitForJob(url, bulkPageItem.D, pollInterval, timeout);

          this.resultIds = new Xki<string>();
          this.ReadBatchList(url, bulkPageItem);
          // Stops once a result has produced a value, leaving the remaining URLs in Y for later
          // calls.
          while (L && bulkPageItem.Y.kd() > 0) {
            this.ReadResult(bulkPageItem.Y.Vj(0));
            bulkPageItem.Y.RemoveAt(0);
          }
        } while (error == null && L && bulkPageItem.N.kd() > 0);
        if (error != null) {
          throw error;
        }
      } finally {
        // The job is closed only when no batches are pending, no result URLs remain and a job ID
        // exists.
        if (bulkPageItem.N.kd() == 0 && bulkPageItem.Y.kd() == 0 &&
            !Dz.CT(bulkPageItem.T)) {
          this.CloseJob(bulkPageItem.T);
        }
      }
    }

    /// <summary>
    /// Lists the job's batches, appends each completed batch's result URLs to Y, and replaces N
    /// with the IDs that are still pending.
    /// </summary>
    private void ReadBatchList(string ulr, Wth pageItem) {
      xml.m();
      xml.s(false);
      xml.p((object) this);
      WX w = this.CreateRequest(false, ulr + "/batch/", null, agn.dH());
      bool isDeleted = Dz.lh(agn.eq(""), false);

      fL writer = new fL(w, isDeleted);
      fz sxr = new fz();
      string parseStr = sxr.W(writer);
      // After WaitForJob has seen a failed batch, the first failed batch's stateMessage is thrown;
      // an empty message lets the listing continue.
      if (batchFailed) {
        String errorMessage = GetFailedBatchMessage(parseStr);
        if (!Dz.CT(errorMessage)) {
          throw new tem01EA.tem001B.gS("QueryBulk", errorMessage);
        }
      }
      xml.W(parseStr);
      // D grows by the batches completed in this listing, which raises the threshold for the next
      // WaitForJob.
      pageItem.D += completedBatchIds.kd();
      using (fjW<string> batches = completedBatchIds.Y()) {
        while (batches.MoveNext()) {
          string batchId = batches.Current;
          resultIds.Clear();
          this.ReadBatchResults(ulr, batchId);
          using (fjW<string> results = this.resultIds.Y()) {
            while (results.MoveNext()) {
              string resultId = results.Current;
              // For batch B1 with result R1, the URL is url + "/batch/B1/result/R1".
              pageItem.Y.Add(ulr + "/batch/" + batchId + "/result/" +
                  resultId);
            }
          }
        }
      }
      pageItem.N.Clear();
      using (fjW<string> pending = this.pendingBatchIds.Y()) {
        while (pending.MoveNext()) {
          pageItem.N.Add(pending.Current);
        }
      }
    }

    private void ReadBatchResults(string url, string batchId) {
      xml.m();
      xml.s(false);
      xml.p((object) this);
      bool isDeleted = Dz.lh(agn.eq(""), false);

      WX w = this.CreateRequest(false, url + "/batch/" + batchId + "/result/",
          null, agn.dH());
      fL wWriter = new fL(w, isDeleted);
      try {
        xml.W((new fz()).W(wWriter));
      } finally {
        wWriter.l();
      }
    }

    /// <summary>
    /// Downloads one result CSV with this object as the stream callback; ctj marks the first row
    /// that arrives as the header.
    /// </summary>
    private void ReadResult(string url) {
      bool isDeleted = Dz.lh(agn.eq(""), false);

      WX builder = this.CreateRequest(false, url, null, agn.dH());
      fL w = new fL(builder, isDeleted);
      w.p((fi)this);
      try {
        this.ctj = true;
        this.rowCount = 0;
        w.G();
      } finally {
        w.l();
      }
    }

    /// <summary>
    /// Polls /jobInfo until the state leaves InProgress, then checks the batch counts. Polling ends
    /// when more than 'completed' batches are complete, all are complete, or complete plus failed
    /// equals the total; any failure sets batchFailed and also ends it.
    /// </summary>
    private void WaitForJob(String url, int completed, int pollInterval, long timeout) {
      bool d = false;
      xml.s(true);
      WX w = this.CreateRequest(false, url, null, agn.dH());
      bool isDeleted = Dz.lh(agn.eq(""), false);

      long st = gv.v().E();
      while (!d) {
        if (gv.v().E() - st > timeout) {
          throw WSj.X("QueryException",
              "Bulk query timeout expired.");
        }
        fL jr = new fL(w, isDeleted);
        fz sxr = new fz();
        xml.m();
        xml.W(sxr.W(jr));
        sxr.u();
        xml.VX("/jobInfo/state");
        String state = xml.K();
        if (state.Equals("InProgress")) {
          // Do nothing
        } else {
          xml.VX("/jobInfo/numberBatchesCompleted");
          int completeV = Dz.z(xml.K(), 0);
          xml.VX("/jobInfo/numberBatchesFailed");
          int failedV = Dz.z(xml.K(), 0);
          xml.VX("/jobInfo/numberBatchesTotal");
          int total = Dz.z(xml.K(), 0);

          if (failedV > 0) {
            this.batchFailed = d = true;
          }

          // With completed 2 and total 5, a complete count of 2 keeps polling and 3 ends it; when
          // completed exceeds total, a warning is logged if logfile is set and polling ends.
          if (completeV > completed || completeV == total ||
              failedV + completeV == total) {
            d = true;
            // loop terminates
          } else if (completed > total) {
            String lf = agn.eq("logfile");
            if (!Dz.CT(lf)) {
              gD logger = gD.E(lf);
              logger.U(3,
                  "Completed batches exceeds total: " + completed +"/"+total);
            }
            d = true;
          } else {
            this.g(pollInterval);
          }
        }
      }
    }

    /// <summary>
    /// Errors from E are logged at level 3 when logfile is set and otherwise dropped.
    /// </summary>
    private void CloseJob(String val) {
      if (!Dz.CT(val)) {
        string lf = agn.eq("logfile");
        try {
          E(val);
        } catch (System.Exception s2) {
          if (!Dz.CT(lf)) {
            gD.E(lf).U(3,
                "Failed to close job: " + Dz.GY(s2));
          }
        }
      }
    }

    /// <summary>
    /// Walks batchInfo elements 1 to g() and returns the first failed batch's stateMessage, "" when
    /// none failed, or "Batch failed." if parsing throws.
    /// </summary>
    private String GetFailedBatchMessage(string xmlQueryResultInfo) {
      string ls = "";
      try {
        xml.m();
        xml.s(true);
        xml.W(xmlQueryResultInfo);
        xml.VX("/batchInfoList");
        for (int i = 1; i <= xml.g(); i++) {
          xml.VX("/batchInfoList/batchInfo[" + i + "]/state/");
          if (xml.K().ToLower().Equals("failed")) {
            xml.VX("../stateMessage/");
            ls = xml.K();
            break;
          } else {
            xml.VX("/");
          }
        }
      } catch (System.Exception) {
        ls = "Batch failed.";
      }

      return ls;
    }

    /// <summary>
    /// Parses "a=b;c=d" into a map keyed by the lowercased left side, so "Name=AccountName" maps
    /// "name" to "AccountName".
    /// </summary>
    private fjX ParseAliasMapping(String pr) {
      fjX vt = new fjX();
      if (!Dz.CT(pr)) {
        string[] ms = Dz.gD(pr, true, ";");
        foreach (string m in ms) {
          string[] rayV = Dz.gD(m, true, "=");
          vt.X(rayV[0].ToLower(), rayV[1]);
        }
      }

      return vt;
    }


    /// <summary>
    /// Every request carries the session in X-SFDC-Session; with chunking, it also sends chunkSize
    /// read from the row, defaulting to 100000.
    /// </summary>
    private WX CreateRequest(bool enableChunking, String url, String ctT, fYC FR) {
      WX MX = new WX(FR);
      MX.iB(url);
      if (!Dz.CT(ctT)) {
        MX.aK(ctT);
      }
      MX.n("X-SFDC-Session", this.h);
      if (enableChunking) {
        // https://developer.salesforce.com/docs/atlas.en-us.200.0.object_reference.meta/object_reference/sforce_api_calls_bulkquery_create_job.htm
        // https://developer.salesforce.com/docs/atlas.en-us.200.0.api_asynch.meta/api_asynch/API_asynch_chunk_processing.htm
        string chunkSize = FR.eu("chunkSize");
        if (Dz.CT(chunkSize)) {
          chunkSize = "100000";
        }
        MX.n("Sforce-Enable-PKChunking", "chunkSize=" + chunkSize);
      }
      return MX;
    }

    /// <summary>
    /// This is the CSV field callback. Until a value is stored, the text "Records not found for
    /// this query" is skipped, and empty fields are stored as null.
    /// </summary>
    public void NG(string value) {
      try {
        if (error == null) {
          if (L && "Records not found for this query".Equals(value)) {
            return;
          }
          rowValues.Add("".Equals(value) ? null : value);
          L = false;
        }
      } catch (System.Exception e) {
        error = new DS(e);
      }
    }

    /// <summary>
    /// This is the row-end callback. The first row builds columnIndexes: a header "Name,Id" with
    /// alias name=AccountName gives AccountName 0 and Id 1. Later header rows (ctj true) are
    /// dropped, and data rows go to agn with the column map.
    /// </summary>
    public void Nf() {
      try {
        if (error == null) {
          if (columnIndexes.J() == 0) {
            // The first row holds the column names.
            for (int i = 0; i < rowValues.L(); i++) {
              string column = rowValues.F(i).ToString();
              if (aliasMap.ContainsKey(column.ToLower())) {
                column = aliasMap.h(column.ToLower()).ToString();
              }
              columnIndexes.X(column, columnIndexes.J());
            }
          } else if (!ctj) {
            fYC row = agn.dM();
            row.eG(true);
            row.et(columnIndexes);
            row.eP(rowValues);
            agn.dk();
          }
          ctj = false;
          rowValues = new fLN();
        }
      } catch (tem01EA.tem001B.gS e) {
        error = e;
      }
    }

    public void y(int i1, string s1) {
    }
    public void S(string s1, int i1, string s2) {
    }
    /// <summary>
    /// Only the first non-zero code is kept.
    /// </summary>
    public void e(int code, string message) {
      if (error == null && code != 0) {
        error = new tem01EA.tem001B.gS(code.ToString(), message);
      }
    }
    public void d(int i1, string s1) {
    }
    public void u(string s1, string s2) {
    }
    public void j(int i1, string s1, string s2) {
    }
    public void l(string s1, bool[] b1) {
    }
    public void a(byte[] b, string s1, string s2, string s3, bool[] b1) {
    }
    public void d(string s1) {
    }
    public void q(string s1, string s2, string s3, string s4,
        string s5, bool b1) {
    }
    public void u(int i) {
    }
    public void x(string s1, int i1, string s2) {
    }

    public void e(int status) {
      if (status == 1 && error == null) {
        try {
          csvReader.u();
        } catch (System.Exception e) {
          error = new tem01EA.tem001B.gS("QueryBulk", Dz.GY(e));
        }
      }
    }

    public void P(char[] c, int offset, int length) {
      try {
        if (error == null) {
          csvReader.c(c, offset, length);
        }
      } catch (System.Exception e) {
        error = new tem01EA.tem001B.gS("QueryBulk", Dz.GY(e));
      }
    }

    public void Vd(string s1) {
      text.dV(s1);
    }
    public void Vu(string s1) {
    }

    /// <summary>
    /// This is the end-element callback for batch lists. An id element sets currentBatchId for the
    /// state that follows, Completed and InProgress or Queued states sort the batch, and result
    /// adds a trimmed result ID. The gathered text is then cleared.
    /// </summary>
    public void Nb(string s1, string name, string s2, bool b1) {
      try {
        if (error == null) {
          if (name.Equals("id")) {
            currentBatchId = text.ToString();
          } else if (name.Equals("state") && text.ToString().Equals("Completed")) {
            if (queuedBatchIds.Q() == 0 || queuedBatchIds.ContainsKey(currentBatchId)) {
              completedBatchIds.Add(currentBatchId);
            }
          } else if (name.Equals("state") &&
              (text.ToString().Equals("InProgress") || text.ToString().Equals("Queued"))) {
            pendingBatchIds.Add(currentBatchId);
          } else if (name.Equals("result")) {
            this.resultIds.Add(text.ToString().Trim());
          }
          text.K(0);
        }
      } catch (System.Exception e) {
        error = new tem01EA.tem001B.gS("QueryBulk", Dz.GY(e));
      }
    }

    public void qP(string s1, string s2) {
    }
    public void Vl(string s1) {
    }
    public void qG(string s1, string[] s2) {
    }
    public void Vi(string s1) {
    }
    public void Vr(string s1) {
    }
    public void Vc(string s1) {
    }
    public void qt(string s1, string s2) {
    }
    public void NV(string s1, string s2, string s3, bool b1) {
    }

    /// <summary>
    /// Only data of type 1 is decoded; the decoded characters arrive at P.
    /// </summary>
    public void a(int type, byte[] data, int offset, int length) {
      if (type == 1 && error == null) {
        try {
          decoder.F(data, 0, length);
        } catch (System.Exception e) {
          error = new tem01EA.tem001B.gS("QueryBulk", Dz.GY(e));
        }
      }
    }

    // Standard objects that support PK chunking.
    private static string[] ChunkingObjects = new string[] {
      "account", "campaign", "campaignmember", "case", "contact",
      "lead", "loginhistory", "opportunity", "task", "user"
    };
  }
}
