/*
 * Builds a plan directly from the current query, with no preparation or rewriting.
 * PrepareExecution does nothing, CreatePlan calls BuildQuery, and WrapPlan returns the plan
 * unchanged. Every non-null prepared statement it creates has its workspace marked open.
 */
namespace QueryRewriting
{
    using System.Runtime.CompilerServices;
    
    internal class NativeQueryBuilder : SelectCommand
    {
        public override void PrepareExecution()
        {
        }

        protected internal override CacheRequest CreatePreparedStatement(IQuerySource source, ConnectionSource request)
        {
            CacheRequest result = base.CreatePreparedStatement(source, request);

            if (result != null)
            {
                result.SetWorkspaceOpen(true);
            }

            return result;
        }

        public override IItemCollection CreatePlan()
        {
            IItemCollection executor = BuildQuery();

            return executor;
        }

        protected internal override IItemCollection WrapPlan(IItemCollection plan)
        {
            IItemCollection wrapper = plan;

            return wrapper;
        }
    }
}
