/*
 * Carries bulk query options. It returns the chunk size from q, the skip-errors flag from u and
 * the concurrency mode from j; PT does nothing.
 */
namespace rfo230H {

sealed class xfM : gA {

  private readonly bool skipErrors;

  private readonly int chunkSize;

  private readonly string query;

  private readonly string concurrencyMode;

  internal xfM(string query, string concurrencyMode, int chunkSize, bool skipErrors) {
    this.query = query;
    this.chunkSize = chunkSize;
    this.skipErrors = skipErrors;
    this.concurrencyMode = concurrencyMode;
  }

  public void PT() {
  }

  public int q() {
    int result = this.chunkSize;
    return result;
  }

  public bool u() {
    bool result = this.skipErrors;
    return result;
  }

  public string j() {
    string result = this.concurrencyMode;
    return result;
  }
}

}
