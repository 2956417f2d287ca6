/*
 * Answers an identity query in one of two ways. When a SCOPE_IDENTITY function is available, it
 * runs the statement through an AutoCacheQuery. Otherwise it returns an empty result with custom
 * sorting applied for the root. PrepareSelect must run before ExecuteQuery, since it sets the flag
 * that picks the path.
 */
namespace QueryEngine {

  internal sealed class IdentityStatement : StatementBase {
    private bool hasScopeIdentity = false;

    protected internal override void PrepareSelect() {
      FunctionDefinition function = connection.GetFunctionRegistry().FindFunction(new RoutineReference("SCOPE_IDENTITY", new ColumnList<ExpressionBase>()));
      hasScopeIdentity = function.IsAvailable();
    }

    protected internal override DbConnection2 ExecuteQuery() {
      DbConnection2 result;
      if (hasScopeIdentity) {
        AutoCacheQuery query = new AutoCacheQuery();
        query.SetConnection(connection);
        query.SetStatement(m_cur);
        query.SetCommandOptions(1);
        query.ConfigureOptions();
        result = query.ExecuteQuery();
      }
      else {
        result = new ResultSetBuilder(connection, null)
          .ApplySingleFilter(new ColumnMetadata[0], new CellBatch())
          .ApplyCustomSorting(new BindingCache(), null, m_cur.GetRoot(), true)
          .GetResultSet();
      }
      return result;
    }
  }
}
