/*
 * Creates query compilation contexts for the provider. The factory keeps the two dependency sets
 * from its constructor. On each Create call it passes them, with the async flag, to a new
 * CDataQueryCompilationContext, which adds nothing to the relational context.
 */
using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query
{
    public class CDataCompilationContextFactory : IQueryCompilationContextFactory
    {
        private readonly QueryCompilationContextDependencies _dependencies;
        private readonly RelationalQueryCompilationContextDependencies _relationalDependencies;

        public CDataCompilationContextFactory(QueryCompilationContextDependencies dependencies, RelationalQueryCompilationContextDependencies relationalDependencies)
        {
            _dependencies = dependencies;
            _relationalDependencies = relationalDependencies;
        }

        /// <summary>
        /// Each call returns a new context, so no compilation shares one; async tells the context
        /// whether the query is being compiled for asynchronous execution.
        /// </summary>
        public virtual QueryCompilationContext Create(bool async)
            => new CDataQueryCompilationContext(_dependencies, _relationalDependencies, async);
    }

    sealed class CDataQueryCompilationContext : RelationalQueryCompilationContext
    {
        public CDataQueryCompilationContext(QueryCompilationContextDependencies dependencies, RelationalQueryCompilationContextDependencies relationalDependencies, bool async) : base(dependencies, relationalDependencies, async)
        {
        }
    }
}
