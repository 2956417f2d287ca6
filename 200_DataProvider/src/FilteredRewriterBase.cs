/*
 * CreateResult stores the ownerBinding field on the scope before wrapping the factory, scope and
 * flag in a QueryExecutor3.
 */
namespace DataProvider
{
    abstract class FilteredRewriterBase : ClauseRewriterBase
    {
        private QualifiedName ownerBinding = null;

        protected FilteredRewriterBase(IScopeContext scope, INodeFactory nodeFactory) :
            base(scope, nodeFactory)
        {
        }

        protected override QueryExecutor3 CreateResult(IFactory factory, IScopeContext scope, bool flag)
        {
            scope.SetOwnerBinding(this.ownerBinding);
            QueryExecutor3 result = new QueryExecutor3(factory, scope, flag);
            return result;
        }
    }
}
