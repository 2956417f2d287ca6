/*
 * Executes an xiF cache statement on the command's connection or session.bkn. xtF content goes to
 * session.d, SELECT or absent content goes to session.M, and other kinds are rejected. Both paths
 * reserve a table name through ReserveTableName and release it in finally. ApplyResult logs or
 * records the outcome depending on hasCacheQuery and offline, then replaces an xYr result with a
 * plain row count.
 */
using System;

namespace CacheProvider {
  internal sealed class CacheStatementCommand : CacheCommandBase {
    private bool hasCacheQuery;

    /// <summary>
    /// A name set here is used as given and is not released afterwards, because ReserveTableName
    /// returns null when a name is already present.
    /// </summary>
    public void SetTableName(string name) {
      this.tableName = name;
    }

    protected internal override CommandResult RunCommand() {
      SqlStatement statement = this.c;
      // Stored for ApplyResult, which logs the inserted or updated count only when this is true.
      this.hasCacheQuery = statement.uY() != null && (statement.uY().LL() is SelectQuery ||
              statement.uY().LL() is xtF);
      CacheSession session = this.N.xF();

      CacheConnection connection = this.connection;
      if (connection == null) {
        connection = session.bkn;
      }

      if (connection == null) {
        throw ExceptionFactory.S("ExecutionException", "Cannot execute command: Cache has not been " +
                "configured.");
      }

      // Y() must be an xiF; any other type makes this cast throw InvalidCastException.
      xiF cacheStatement = (xiF) this.c.Y();
      // A statement with no inner query and neither LK() nor Lv() set is rejected with its text.
      if (cacheStatement.LL() == null && !cacheStatement.LK() && !cacheStatement.Lv()) {
        throw ExceptionFactory.S("ExecutionException", "Invalid query [{0}].", this.c.Q());
      }

      CommandResult result;

      if (cacheStatement.LL() != null && !(cacheStatement.LL() is SelectQuery)) {
        if (cacheStatement.LL() is xtF) {
          string reservedName = null;
          try {
            reservedName = this.ReserveTableName();
            result = session.d(this.tableName, connection, cacheStatement, this.e);
            return result;
          }
          finally {
            if (!StringUtil.pb(reservedName)) {
              CacheStorage.u(reservedName);
              this.tableName = null;
            }
          }
        }
        else {
          throw ExceptionFactory.S("CacheStatement", "Unsupported cache query: {0}",
              CommandBase.n().Sa(cacheStatement.LL()));
        }
      }

      string reserved = null;
      try {
        reserved = this.ReserveTableName();
        result = session.M(this.tableName, connection, cacheStatement, this.e);
      }
      finally {
        if (!StringUtil.pb(reserved)) {
          CacheStorage.u(reserved);
          this.tableName = null;
        }
      }
      return result;
    }

    protected internal override CommandResult ApplyResult(CommandResult result) {
      // The count is read before base.ApplyResult, so the replacement result reports the original
      // value.
      int rowCount = result.sN();
      if (this.hasCacheQuery) {
        this.N.vH(StringFormatter.V("Cache: {0} rows inserted or updated.", new object[] { rowCount }), 1);
      }
      else if (this.N.c("offline", false)) {
        long affected = ConnectionManager.k(result);
        ConnectionManager.C(this.N, this.c, this.B, affected, this.bld);
      }

      result = base.ApplyResult(result);
      if (result != null && result is xYr) {
        // Errors from sb() are ignored so the row count is still returned.
        try {
          result.sb();
        }
        catch (System.Exception) {
        }
        result = new RowCountResult(rowCount);
      }

      CommandResult applied = result;
      return applied;
    }

    private string ReserveTableName() {
      if (StringUtil.pb(this.tableName)) {
        this.tableName = CacheStorage.c(this, CacheKeyFactory.I());
        CacheStorage.R(this.tableName, true);
        return this.tableName;
      }

      return null;
    }

    private CacheConnection connection = null;
    private string tableName = null;
  }
}
