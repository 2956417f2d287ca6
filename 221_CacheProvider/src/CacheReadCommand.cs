/*
 * Executes the statement's uk() SQL through ExecuteReader and wraps the reader. The connection is
 * session.bkn when offline or autocache is set, and session.s otherwise.
 */
using System;

namespace CacheProvider {
  internal sealed class CacheReadCommand : CacheCommandBase {
    protected internal override CommandResult RunCommand() {
      CacheSession session = this.N.xF();

      CacheConnection connection = null;
      if (this.N.c("offline", false) || this.N.c("autocache", false)) {
        connection = session.bkn;
      }
      else {
        connection = session.s;
      }

      SqlStatement statement = this.Dp();

      try {
        string tableName = statement.uk().W();

        // B is reset to 0 first, so this command always passes zero behavior flags.
        this.B = 0;
        System.Data.IDataReader reader = this.ExecuteReader(connection, statement.uk().S(), this.B);

        CommandResult result = this.WrapReader(connection, tableName, reader);
        return result;
      }
      catch (System.Exception ex) {
        connection.n();
        throw ProviderErrors.M(ex);
      }
    }
  }
}
