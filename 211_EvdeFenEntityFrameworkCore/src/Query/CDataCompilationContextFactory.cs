/*
 * Supplies query compilation contexts for the provider. The factory keeps the two dependency sets
 * it was constructed with, and each Create call builds a new context from them. Create also passes
 * through whether the query is being compiled for async execution. The context type itself adds no
 * behaviour to the relational one.
 */
using Microsoft.EntityFrameworkCore.Metadata.Internal;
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
            return new CDataQueryCompilationContext(_dependencies, _relationalDependencies, async);
        }
    }

    sealed class CDataQueryCompilationContext : RelationalQueryCompilationContext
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
