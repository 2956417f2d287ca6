/*
 * Turns a document source into a SourceResult. Build asks the subclass for a query and returns
 * null when there is none; otherwise it has the factory create a new source over that query, calls
 * the OnSourceCreated hook with the factory's scope, and lets the subclass wrap the source with
 * owned set to true.
 */
namespace DataProviders {
	internal abstract class CteBuilderBase {
		private IConnectionPool pool;
		private IDocumentSource source;

		/* Methods */
		protected CteBuilderBase(IDocumentSource source, IConnectionPool pool)
		{
			this.pool = pool;
			this.source = source;
		}
		protected abstract QueryNode ResolveDefinition(IDocumentSource source);
		protected abstract SourceResult CreateResult(IContextFactory factory, IDocumentSource source, bool owned);
		protected virtual void OnSourceCreated(IDocumentSource source, ScopeInfo scope)
		{
		}
		protected IConnection GetUsableReference(SqlExpr expression)
		{
			// Only function calls can refer to a pooled connection, and one is returned only when
			// acquired and busy.
			if (!(expression is FuncCall))
				return null;
			IConnection connection = this.pool.Acquire((FuncCall) expression);
			if (null == connection || !connection.IsBusy())
				return null;
			return connection;
		}
		protected bool IsUsable(IConnection connection)
		{
			return (null != connection && connection.IsOpenConn() && !(connection is SharedConnection));
		}
		public SourceResult Build(IContextFactory factory)
		{
			QueryNode query = this.ResolveDefinition(this.source);
			if (null == query) {
				SourceResult none = null;
				return none;
			}
			IDocumentSource created = factory.CreateSource(this.source, new ExecuteCommand(query), null, null);
			this.OnSourceCreated(created, factory.GetScope());
			SourceResult result = this.CreateResult(factory, created, true);
			return result;
		}
	} /* class DataProviders.CteBuilderBase */
} /* Package DataProviders */
