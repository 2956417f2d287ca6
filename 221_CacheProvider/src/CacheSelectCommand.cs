/*
 * Runs SQL on the connection given at construction, but only when D is 1 and ux() is null;
 * otherwise it throws ProviderErrors.O(450) when offline or returns null. Queries come back as
 * wrapped readers and other statements as a row count.
 */
using System;
using System.Data;

namespace CacheProvider {
  internal sealed class CacheSelectCommand : CacheCommandBase {
    private CacheConnection connection;

    public CacheSelectCommand(CacheConnection connection) {
      this.connection = connection;
    }

    protected internal override CommandResult RunCommand() {
      CacheConnection connection = this.connection;
      if (this.D == 1 && this.c.ux() == null) {
        connection.x();
        string sql = this.c.Q();

        SqlStatement parsed = null;
        // NormalizeQuery defaults to true; if parsing or connection.B fails, the original SQL is
        // kept.
        if (this.IsNormalizeQueryEnabled()) {
          try {
            parsed = SqlStatement.Q(sql);
            sql = connection.B(parsed);
          }
          catch (System.Exception) {
          }
        }
        // Query detection uses the original text, not the normalized one.
        if (SqlStatement.V(this.c.Q())) {
          CommandResult result;
          try {
            System.Data.IDataReader reader = this.ExecuteReader(connection, sql, this.B);
            result = this.WrapReader(connection, this.c.Y().W(), reader);
          }
          catch {
            connection.n();
            throw;
          }
          return result;
        }
        else {
          int affected;
          try {
            affected = connection.u(sql, this.e);
          }
          finally {
            connection.n();
          }
          CommandResult countResult = new RowCountResult(affected);
          return countResult;
        }
      }
      else {
        if (this.N.c("offline", false)) {
          throw ProviderErrors.O(450);
        }
      }
      return null;
    }

    private bool IsNormalizeQueryEnabled() {
      bool defaultValue = true;
      bool enabled = this.N.c("NormalizeQuery", defaultValue);
      return enabled;
    }
  }
}
