/*
 * When offline, returns EmptyResult without touching the session. Otherwise it picks session.bkn
 * under autocache or a new CacheConnection, stores it as session.s, and runs CACHE WITH TRUNCATE
 * plus the uM() text through session.M with no table name.
 */
namespace CacheProvider {
  internal sealed class CacheTruncateCommand : CacheCommandBase {
    protected internal override CommandResult RunCommand() {
      if (this.N.c("offline", false)) {
        return new EmptyResult();
      }

      CacheSession session = this.N.xF();

      CacheConnection connection = null;
      if (this.N.c("autocache", false)) {
        connection = session.bkn;
      }
      else {
        connection = new CacheConnection(session.UH(), session.Ur());
      }
      connection.bvt = this.N;

      if (this.N.xn() > 10) {
        connection.bvs = false;
      }

      // CacheReadCommand reads session.s when neither offline nor autocache is set.
      session.s = connection;

      SqlStatement statement = SqlStatement.Q("CACHE WITH TRUNCATE " + this.c.uM().Q());
      CommandResult result = session.M(null, connection, statement.uY(), this.e != null ? this.e :
              new EntityList<xqx>());

      return result;
    }
  }
}
