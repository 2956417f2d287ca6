/*
 * Base for rewriters that turn a scope into a QueryExecutor3. Rewrite asks the subclass's
 * FindFunction for a select statement in the scope given at construction, and returns null when
 * there is none. Otherwise it builds a new context from the factory around that statement, runs
 * the OnBuilt hook with the factory's options, then hands the context to CreateResult with flag
 * true.
 */
namespace DataProvider
{
    abstract class ClauseRewriterBase
    {
        private INodeFactory nodeFactory;

        private IScopeContext scope;

        protected abstract SelectStatement FindFunction(IScopeContext p0);

        protected abstract QueryExecutor3 CreateResult(IFactory p0, IScopeContext p1, bool p2);

        protected ClauseRewriterBase(IScopeContext scope, INodeFactory nodeFactory)
        {
            this.nodeFactory = nodeFactory;
            this.scope = scope;
        }

        protected virtual void OnBuilt(IScopeContext scope, QueryOptions2 options)
        {
        }

        /// <summary>
        /// Returns the bound node only for a FunctionCall whose binding is non-null and reports
        /// HasFilter; any other expression yields null.
        /// </summary>
        protected IDataNode ResolveTable(Expression expression)
        {
            if (expression is FunctionCall)
            {
                IDataNode node = nodeFactory.BindExpression((FunctionCall)expression);
                if (null != node && node.HasFilter())
                {
                    return node;
                }
            }
            return null;
        }

        protected bool IsRewritable(IDataNode node)
        {
            return (null != node && node.IsAggregate() && !(node is AggregateFunction3));
        }

        public QueryExecutor3 Rewrite(IFactory factory)
        {
            SelectStatement query = this.FindFunction(this.scope);
            if (null == query)
            {
                return null;
            }
            IScopeContext context = factory.CreateContext(this.scope, new ParsedStatement((ColumnSchemaRow)query), null, null);
            OnBuilt(context, factory.GetContextOptions());
            QueryExecutor3 result = this.CreateResult(factory, context, true);
            return result;
        }
    }
}
