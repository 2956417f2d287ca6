/*
 * Shared helpers for cache commands. The two reader methods differ only in whether connection.u or
 * connection.Y runs the SQL. ApplyResult appends a CacheCommandTrace to N after the base handling.
 * WrapReader turns a raw reader into a CacheDataReader bound to a parsed key node. Each helper
 * that touches a connection calls connection.n() before rethrowing through ProviderErrors.M.
 */
using System;
using System.Data;

namespace CacheProvider {
  internal abstract class CacheCommandBase : CommandBase {

    protected internal IDataReader ExecuteReader(CacheConnection connection, string sql, int behaviorFlags) {
      try {
        connection.x();
        // CommandBehavior.KeyInfo is ORed onto whatever ConnectionManager.j maps from
        // behaviorFlags, so callers cannot leave it out.
        IDataReader reader = connection.u(sql, ConnectionManager.j(behaviorFlags) | CommandBehavior.KeyInfo, e);
        return reader;
      }
      catch (System.Exception ex) {
        connection.n();
        throw ProviderErrors.M(ex);
      }
    }

    protected internal IDataReader ExecuteCachedReader(CacheConnection connection, string sql, int behaviorFlags) {
      try {
        connection.x();
        IDataReader reader = connection.Y(sql, ConnectionManager.j(behaviorFlags) | CommandBehavior.KeyInfo, e);
        return reader;
      }
      catch (System.Exception ex) {
        connection.n();
        throw ProviderErrors.M(ex);
      }
    }

    protected internal override CommandResult ApplyResult(CommandResult result) {
      result = base.ApplyResult(result);
      Scope scope = g();
      // A missing scope yields a trace with null in place of scope.L().
      CacheCommandTrace trace = new CacheCommandTrace(this.N, scope == null ? null : scope.L(), this.c);
      trace.a(result);
      this.N.W(trace);
      CommandResult applied = result;
      return applied;
    }

    protected internal CacheDataReader WrapReader(CacheConnection connection, string tableName, IDataReader reader) {
      try {
        CacheRecordSource source = new CacheRecordSource(this.N, connection, reader, tableName);
        SqlStatement statement = StatementParser.I(source.P());
        KeyNode node = statement.M();
        node.Tb(source);
        return new CacheDataReader(connection, reader, node, this.N);
      }
      catch (System.Exception ex) {
        connection.n();
        throw ProviderErrors.M(ex);
      }
    }
  }
}
