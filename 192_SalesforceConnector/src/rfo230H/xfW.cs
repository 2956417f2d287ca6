/*
 * Entry point for a query batch call; it picks one of three modes. With both jobid and batchid
 * set, xfQ reads the existing batch, and chunk size and concurrency are never checked. Otherwise a
 * query is required. The chunk size defaults to 30000 and must lie between 0 and 250000, and the
 * concurrency mode defaults to "parallel". The work then goes to xfn for querymode "sql", or to
 * xfP otherwise.
 */
namespace rfo230H {

partial class xfW : VI {

  public void Pc(AVM context) {
    string query = context.yE("query");
    string jobId = context.yE("jobid");
    string batchId = context.yE("batchid");
    xfW.xx mode = this.GetMode(context, jobId, batchId, query);
    bool skipErrors = Ec.IA(context.yE("skiperrors"), false);
    if (mode == xfW.xx.ExistingBatch) {
      context.wN(new xfQ(jobId, batchId, skipErrors));
      return;
    }

    int chunkSize = Ec.Ik(context.yE("chunksize"), 30000);
    string concurrencyMode = Ec.IV(context.yE("concurrencymode"), "parallel");
    // For example, 300000 throws, while 0 is accepted and turns chunking off in xfP.
    if (chunkSize < 0 || chunkSize > 250000) {
      throw xfD.Y("500", "ChunkSize should be an integer between 0 and 250,000.", new object[0]);
    }

    if (mode == xfW.xx.SqlQuery) {
      context.wN(new xfn(query, concurrencyMode, chunkSize, skipErrors));
      return;
    }

    if (mode == xfW.xx.SoqlQuery) {
      context.wN(new xfP(query, concurrencyMode, chunkSize, skipErrors));
    }

  }

  private xfW.xx GetMode(AVM context, string jobId, string batchId, string query) {
    // A jobid without a batchid, or the reverse, falls through to the query path.
    if (!Ec.DA(batchId) && !Ec.DA(jobId)) {
      return xfW.xx.ExistingBatch;
    }

    if (Ec.DA(query)) {
      throw xfD.Y("500", "QueryBatch: Query or BatchId and JobId should be specified to execute this stored procedure.", new object[0]);
    }

    // A missing querymode counts as "soql"; only a match for "sql" selects the SQL path.
    string queryMode = Ec.IV(context.yE("querymode"), "soql");
    return Ec.IC(queryMode, "sql") ? xfW.xx.SqlQuery : xfW.xx.SoqlQuery;
  }

  public string gy() {
    string str = null;
    return str;
  }
}

}
