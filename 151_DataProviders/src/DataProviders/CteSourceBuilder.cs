/*
 * Builds a source from a statement's WITH clause: it validates the recursive terms, rewrites CTE
 * references in place and hands back the same query node, and reports the result as not owned
 * whatever the caller passes.
 */
namespace DataProviders {
	internal sealed class CteSourceBuilder : TempTableBuilder {

		/* Methods */
		public CteSourceBuilder(IDocumentSource source, IConnectionPool pool) : base(source, pool)
		{
		}
		protected override SourceResult CreateResult(IContextFactory factory, IDocumentSource source, bool owned)
		{
			SourceResult result = base.CreateResult(factory, source, false);
			return result;
		}
		protected override QueryNode ResolveDefinition(IDocumentSource source)
		{
			QueryNode query = source.GetStatement().GetCommand().GetQueryNode();
			ExprList<ColumnQualifier> withClause = query.GetWithClause();
			if (null == withClause || withClause.GetCount() == 0)
				return null;
			if (!(query is QueryScope) && !(query is SetOperation))
				return null;
			// Validation must come before the rewrite, because the rewriter strips the WITH clause
			// that the validator reads.
			RecursiveCteValidator validator = new RecursiveCteValidator();
			validator.CheckRecursiveTerm(query.GetWithClause());
			CteReferenceRewriter rewriter = new CteReferenceRewriter();
			rewriter.VisitHolder(new ExecuteCommand(query));
			QueryNode result = query;
			return result;
		}
	} /* class DataProviders.CteSourceBuilder */
} /* Package DataProviders */
