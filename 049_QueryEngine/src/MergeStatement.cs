/*
 * Prepares a merge by binding and resolving the table name, only when online. It never reports a
 * connection.
 */
namespace QueryEngine {

  internal sealed class MergeStatement : UpdateStatement {
    protected internal override void PrepareSelect() {
      if (!connection.IsOffline()) {
        Bind();
        if (ApplyColumnOptions()) {
          TableName = ResolveTableName();
        }
      }
    }

    protected internal override bool HasConnection() {
      return false;
    }
  }
}
