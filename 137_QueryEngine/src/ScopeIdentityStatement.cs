/*
 * Answers a SCOPE_IDENTITY request. PrepareQuery asks Connection.qy().uG whether that function is
 * deterministic. ExecuteCore then either runs the query as an AutoCacheSelect at position 1 or
 * returns an empty result with no columns. If PrepareQuery has not run, the flag stays false.
 */
namespace QueryEngine
{
	internal sealed class ScopeIdentityStatement : QueryCommandBase
	{
		private bool useScopeIdentity = false;

		protected internal override void PrepareQuery()
		{
			FunctionResult function = Connection.qy().uG(new AggregateTerm("SCOPE_IDENTITY", new NodeList<Expr>()));
			useScopeIdentity = function.IsDeterministic();
		}

		protected internal override DataReader ExecuteCore()
		{
			if (useScopeIdentity)
			{
				AutoCacheSelect select = new AutoCacheSelect();
				select.Initialize(Connection);
				select.SetQuery(CurrentQuery);
				select.SetPosition(1);
				select.RefreshResultName();
				return select.ExecuteCore();
			}

			return (new QueryBuilder(Connection, null)).A(new IColumnInfo[0], new JsonArray()).U(new ExpressionConverter(), null, CurrentQuery.U(), true).R();
		}
	}
}
