/*
 * Abstract bundle of what connection-bound work needs: the connection, an operator evaluator,
 * source and target value converters and type options, plus a session object that callers set.
 */
using System.Data.Common;

namespace Archiving {
  public abstract class ConnectionContext {
    private ColumnMetadata session;

    public abstract DbConnection2 GetConnection();

    public abstract IOperatorEvaluator GetDialect();

    public abstract ValueConverter GetSourceFormatter();

    public abstract ValueConverter GetTargetFormatter();

    public abstract TypeMapping2 GetOptions();

    /// <summary>
    /// Returns null until SetSession has been called.
    /// </summary>
    public ColumnMetadata GetSession() {
      return session;
    }

    public void SetSession(ColumnMetadata session) {
      this.session = session;
    }
  }
}
