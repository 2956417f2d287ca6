/*
 * Accepts a statement only when it is a DerivedTable or CompoundSource with at least one CTE
 * definition. It then validates the definitions' recursion and resolves CTE references in place,
 * returning the same query object for Rewrite to wrap.
 */
namespace DataProvider
{
    sealed class TableValueRewriter : FilteredRewriterBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TableValueRewriter(IScopeContext scope, INodeFactory nodeFactory) :
            base(scope, nodeFactory)
        {
        }

        /// <summary>
        /// Passes false whatever flag the caller gives, so the true that Rewrite supplies never
        /// reaches QueryExecutor3.
        /// </summary>
        protected override QueryExecutor3 CreateResult(IFactory factory, IScopeContext scope, bool flag)
        {
            QueryExecutor3 result = base.CreateResult(factory, scope, false);
            return result;
        }

        protected override SelectStatement FindFunction(IScopeContext scope)
        {
            SelectStatement query = scope.ww().r().AsSelect();
            ItemList2<IndexDefinition> definitions = ((ColumnSchemaRow)query).E();
            if (null == definitions || definitions.GetCount() == 0)
            {
                return null;
            }
            if (!(query is DerivedTable) && !(query is CompoundSource))
            {
                return null;
            }
            // The recursion check runs on the definitions as parsed, before the resolver visits
            // and changes the query tree.
            CteRecursionChecker checker = new CteRecursionChecker();
            checker.Check(((ColumnSchemaRow)query).E());
            CteReferenceResolver resolver = new CteReferenceResolver();
            resolver.VisitNode(new ParsedStatement((ColumnSchemaRow)query));
            return query;
        }

    }
}
