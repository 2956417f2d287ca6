/*
 * Builds query compilation contexts for the provider. The factory keeps the two dependency sets it
 * is given. On every Create call it passes them, with the async flag, into a fresh
 * CDataQueryCompilationContext, which adds nothing to RelationalQueryCompilationContext.
 */
using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query
{
    public class CDataCompilationContextFactory : IQueryCompilationContextFactory
    {
        private readonly QueryCompilationContextDependencies _dependencies;
        private readonly RelationalQueryCompilationContextDependencies _relationalDependencies;

        public CDataCompilationContextFactory(
            QueryCompilationContextDependencies dependencies,
            RelationalQueryCompilationContextDependencies relationalDependencies)
        {
            _dependencies = dependencies;
            _relationalDependencies = relationalDependencies;
        }

        public virtual QueryCompilationContext Create(bool async)
        {
            // A new context is made for each call, so compilation state from one query does not
            // carry into the next.
            return new CDataQueryCompilationContext(_dependencies, _relationalDependencies, async);
        }
    }

    internal sealed class CDataQueryCompilationContext : RelationalQueryCompilationContext
    {
        public CDataQueryCompilationContext(
            QueryCompilationContextDependencies dependencies,
            RelationalQueryCompilationContextDependencies relationalDependencies,
            bool async)
            : base(dependencies, relationalDependencies, async)
        {
        }
    }
}
