/*
 * Supplies a ConnectionContext from a single ConnectionBase2. The connection itself is the
 * returned connection, and the converters and evaluator are built once over that connection's
 * caches.
 */
using System.Data.Common;

namespace Archiving {
  internal sealed class DefaultConnectionContext : ConnectionContext {
    private readonly ConnectionBase2 connection;
    private readonly IOperatorEvaluator evaluator;
    private readonly ValueAccessor targetFormatter;
    private readonly ValueAccessor sourceFormatter;

    /// <summary>
    /// The target formatter wraps the write cache. The source formatter and the comparison
    /// evaluator both wrap the read cache.
    /// </summary>
    public DefaultConnectionContext(ConnectionBase2 connection) {
      this.connection = connection;
      targetFormatter = new ValueAccessor(connection.GetWriteCache());
      sourceFormatter = new ValueAccessor(connection.GetReadCache());
      evaluator = new ComparisonEvaluator(connection.GetReadCache());
    }

    public override DbConnection2 GetConnection() {
      return connection;
    }

    public override IOperatorEvaluator GetDialect() {
      return evaluator;
    }

    public override ValueConverter GetSourceFormatter() {
      return sourceFormatter;
    }

    public override ValueConverter GetTargetFormatter() {
      return targetFormatter;
    }

    /// <summary>
    /// Options are fetched from the connection on every call rather than stored.
    /// </summary>
    public override TypeMapping2 GetOptions() {
      return connection.GetEmptyCache();
    }
  }
}
