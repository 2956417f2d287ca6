/*
 * Reads the results of an existing bulk query batch. When dic carries a "rows@next" token, the
 * next result id and its job and batch ids come from that token. Otherwise it checks the job,
 * polls the batch until it finishes and gathers its result ids. The rows are then read through xVx
 * with this object as row callback, and gJ stamps each row with the job and batch ids. Any
 * remaining token goes to the page provider. Failures go through ReportError, which throws only
 * when skipErrors is false.
 */
namespace rfo230H {

sealed class xfQ : xWV, VI, IIH {

  private readonly string jobId;

  private readonly string batchId;

  private readonly bool skipErrors;

  internal xfQ(string jobId, string batchId, bool skipErrors) {
    this.jobId = jobId;
    this.batchId = batchId;
    this.skipErrors = skipErrors;
  }

  public void Pc(AVM context) {
    this.QT(context);
    string resultId = dic.wK("resultid");
    string nextPage = dic.wK("rows@next");
    if (!Ec.DA(nextPage)) {
      nextPage = this.ParseNextPage(resultId, nextPage);
    } else {
      this.CheckJob(this.jobId);
      string state = this.GetBatchState(this.jobId, this.batchId);
      nextPage = this.WaitForResults(resultId, state, this.batchId, this.jobId);
    }

    r.Ai(new xVx(), dic, (IIH)this);
    if (!Ec.DA(nextPage)) {
      IBH pageProvider = (IBH)r.wA("pageprovider");
      pageProvider.sU(nextPage);
    }

  }

  private void CheckJob(string id) {
    dic.lK("id", id);
    xRV[] jobs = r.Hi(new xLM(), dic);
    if (jobs != null && jobs.Length > 0) {
      // The first returned job is checked; missing failure counts count as 0.
      int failedBatches = Ec.Ik(jobs[0].wK("numberbatchesfailed"), 0);
      int failedRecords = Ec.Ik(jobs[0].wK("numberrecordsfailed"), 0);
      if (failedBatches > 0 || failedRecords > 0) {
        this.ReportError("Query Batch", "Specified job failed. Number of batches failed:" + failedBatches + ". Number of records failed:" + failedRecords);
      }

      return;
    }

    // Reached only when the job lookup returns no rows.
    this.ReportError("Query Batch", "Failed to get specified job");
  }

  private string GetBatchState(string job, string batch) {
    dic.lK("jobid", job);
    dic.lK("batchid", batch);
    xRV[] batches = r.Hi(new xLE(), dic);
    // Exactly one batch must come back. Any other count throws whatever skipErrors says.
    if (batches != null && batches.Length == 1) {
      string state = batches[0].wK("state");
      string id = batches[0].wK("id");
      // A batch is treated as failed when the returned id differs from the one requested, or it is
      // FAILED, NOTPROCESSED or has failed records.
      if (!Ec.IC(id, batch) || Ec.IC(state, "FAILED") || Ec.IC(state, "NOTPROCESSED") || Ec.Ik(batches[0].wK("numberrecordsfailed"), 0) > 0) {
        this.ReportError("Query Batch", "Batch failed with state: " + state + ". State message:" + batches[0].wK("StateMessage"));
      }

      return state;
    }

    // The message says "create" when no batch id was given.
    throw new os("Query Batch", (!Ec.DA(batch)) ? "Failed to get specified batch." : "Failed to create batch.");
  }

  private xxI<string> GetResultIds(string job, string batch, string resultId) {
    xxI<string> ids = new xxI<string>();
    // A known result id is used alone, with no lookup.
    if (!Ec.DA(resultId)) {
      ids.Add(resultId);
      return ids;
    }

    dic.lK("jobid", job);
    dic.lK("batchid", batch);
    xRV[] results = r.Hi(new xLt(), dic);
    if (results == null || results.Length <= 0) {
      this.ReportError("Query Batch", "Failed to get results for batch:" + batch);
      return ids;
    }

    foreach (xRV result in results) {
      // The id comes from "id", or from "result" when "id" is empty. Empty ids are still added,
      // and each is reported as an error.
      string id = (!Ec.DA(result.wK("id"))) ? result.wK("id") : result.wK("result");
      ids.Add(id);
      if (Ec.DA(id)) {
        this.ReportError("Batch Query", "Batch result failed. Error:" + result.wK("Errors_Message"));
      }
    }

    return ids;
  }

  /// <summary>
  /// Takes the first result id from a page token, stores it with its job and batch ids in dic, and
  /// returns the token with that id removed. For example, "J|BatchesB;COMPLETED|ResultsB;r2,r3"
  /// sets resultid r2, jobid J and batchid B, and returns "J|BatchesB;COMPLETED|ResultsB;r3". The
  /// next call on that token finds no further ids and returns null.
  /// </summary>
  private string ParseNextPage(string resultId, string nextPage) {
    // Parse results id from query results page provider.
    if (!nextPage.Contains("Results")) {
      return null;
    }

    xxg remaining = new xxg();
    string[] parts = Ec.eA(nextPage, "|");
    // A three-part token takes its third part and any other its second. The text before ";" is the
    // batch key, and the text after it is the comma-separated result ids.
    string[] results = Ec.eA((parts.Length != 3) ? parts[1] : parts[2], ";");
    string batchKey = results[0];
    for (int i = 0; i < Ec.eA(results[1], ",").Length; i++) {
      if (i == 0) {
        resultId = Ec.eA(results[1], ",")[0];
        dic.lK("resultid", resultId);
        dic.lK("jobid", parts[0]);
        dic.lK("batchid", Ec.Mf(batchKey, "Results", ""));
      } else {
        // This buffer holds the ids after the first; only whether it is empty decides the return.
        remaining.im((remaining.k() == 0) ? ("Results" + batchKey + "|" + Ec.eA(results[1], ",")[i])
          : ("," + Ec.eA(results[1], ",")[i]));
      }
    }

    return (remaining.k() <= 0) ? null : Ec.Mf(nextPage, resultId + ",", "");
  }

  private string WaitForResults(string resultId, string state, string batch, string job) {
    xxg pending = new xxg();
    // Polls without any delay or limit until the batch reports COMPLETED, FAILED or NOTPROCESSED.
    // GetBatchState throws when the batch cannot be read, and it throws on failure states only
    // when errors are not skipped.
    while (!Ec.IC(state, "COMPLETED") && !Ec.IC(state, "FAILED") && !Ec.IC(state, "NOTPROCESSED")) {
      state = this.GetBatchState(job, batch);
    }

    // Result ids are read only for a COMPLETED batch. The first id goes into dic for the current
    // read, and the rest are joined after "Results<batch>;".
    if (Ec.IC(state, "COMPLETED")) {
      xxI<string> ids = this.GetResultIds(job, batch, resultId);
      for (int i = 0; i < ids.j(); i++) {
        if (i == 0) {
          dic.lK("resultid", ids.M(0));
          dic.lK("batchid", batch);
          dic.lK("jobid", job);
        } else {
          pending.im((pending.k() == 0) ? ("Results" + batch + ";" + ids.M(i)) : ("," + ids.M(i)));
        }
      }

    }

    // Null means at most one result id, or a batch that ended FAILED or NOTPROCESSED.
    if (pending.k() == 0) {
      return null;
    }

    xxg token = new xxg();
    string batchState = batch + ";" + state;
    // Builds the token ParseNextPage reads. For job J, batch B and ids r1, r2, r3 it returns
    // "J|BatchesB;COMPLETED|ResultsB;r2,r3".
    token.im((token.k() == 0) ? (job + "|Batches" + batchState) : ("," + batchState));
    token.im("|");
    token.im(pending);
    return token.ToString();
  }

  private void ReportError(string source, string message) {
    if (!this.skipErrors) {
      throw new os(source, message);
    }

  }

  public string gy() {
    string str = null;
    return str;
  }

  /// <summary>
  /// Each row gets the job and batch ids this reader was created with, and is then committed
  /// through r.iU.
  /// </summary>
  public void gJ(xRV row) {
    row.lK("QueryJobId", this.jobId);
    row.lK("QueryBatchId", this.batchId);
    r.iU();
  }
}

}
