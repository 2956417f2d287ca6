/*
 * Runs a query as an AutoCacheQuery with select preparation skipped. Passthrough is set on each
 * cursor created, and the built result set is returned unwrapped.
 */
namespace QueryEngine {

  internal sealed class LocalViewStatement : AutoCacheQuery {
    protected internal override void PrepareSelect() {
    }

    protected internal override ConnectionHandle CreateCursorQuery(BaseProvider provider, SessionContext context) {
      ConnectionHandle handle = base.CreateCursorQuery(provider, context);
      if (handle != null) {
        handle.SetPassthrough(true);
      }
      return handle;
    }

    protected internal override DbConnection2 ExecuteQuery() {
      return BuildResultSet();
    }

    protected internal override DbConnection2 WrapPlan(DbConnection2 plan) {
      return plan;
    }
  }
}
