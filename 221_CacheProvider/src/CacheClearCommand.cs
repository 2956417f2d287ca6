/*
 * Depending on the parsed options, this either clears CacheSession.C and gives the session a new
 * jq, or sets the pool's connection limit. It returns zero rows.
 */
namespace CacheProvider {
  internal sealed class CacheClearCommand : CommandBase {
    protected internal override CommandResult RunCommand() {
      xtD options = this.c.uf();

      CacheSession session = this.N.xF();
      if (options.P()) {
        CacheSession.C.Clear();
        session.F = new jq();
      }
      else if (options.V() > 0) {
        CacheProvider.ConnectionPool.SetMaxConnections(options.V());
      }

      CommandResult result = new RowCountResult(0);
      return result;
    }
  }
}
