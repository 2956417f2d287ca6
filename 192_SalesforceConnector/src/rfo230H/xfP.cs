/*
 * Plans a SOQL bulk query job. It parses the query to find its table, decides parallel execution
 * and chunking, configures an xVE job and passes it to the context wrapped in xVy.
 */
namespace rfo230H {

sealed class xfP : VI {

  private readonly string query;

  private readonly int chunkSize;

  private readonly string concurrencyMode;

  private readonly bool skipErrors;

  public xfP(string query, string concurrencyMode, int chunkSize, bool skipErrors) {
    this.query = query;
    this.chunkSize = chunkSize;
    this.skipErrors = skipErrors;
    this.concurrencyMode = concurrencyMode;
  }

  public void Pc(AVM context) {
    xgE parser = new xgE();
    xJH statement = parser.e(this.query);
    string table = statement.C();
    // Parallel mode needs statement.h() to be false and the concurrency mode to match "parallel".
    bool parallel = !statement.h() && Ec.IC(this.concurrencyMode, "parallel");
    // A chunk size of 0 turns chunking off. A positive size still needs xfs.M to accept the
    // connection settings, the table and the statement flags.
    bool useChunking = this.chunkSize > 0 && xfs.M((ft)context.wA("connection"), table, statement.h(), statement.u());
    xVE job = new xVE(this.query, table);
    job.x(true);
    job.W(this.chunkSize);
    job.n(this.skipErrors);
    job.D(parallel);
    job.M(parser.M(statement));
    job.L(useChunking);
    // The job gets a unique name carrying the "evdefen-sf-" prefix.
    job.u(Ec.V(Ec.W(), "evdefen-sf-" + Ec.S()));
    context.wN(new xVy(job));
  }

  public string gy() {
    string str = null;
    return str;
  }
}

}
