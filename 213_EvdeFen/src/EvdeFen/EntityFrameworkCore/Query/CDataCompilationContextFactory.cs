using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query
{
    /// <summary>
    /// Creates query compilation contexts for this provider.
    /// </summary>
    public class CDataCompilationContextFactory : IQueryCompilationContextFactory
    {
        /// <summary>
        /// The dependencies are held once and shared by every context this factory creates.
        /// </summary>
        private readonly QueryCompilationContextDependencies _dependencies;
        private readonly RelationalQueryCompilationContextDependencies _relationalDependencies;

        public CDataCompilationContextFactory(QueryCompilationContextDependencies dependencies, RelationalQueryCompilationContextDependencies relationalDependencies)
        {
            _dependencies = dependencies;
            _relationalDependencies = relationalDependencies;
        }

        /// <summary>
        ///     Creates a new <see cref="QueryCompilationContext" />.
        /// </summary>
        /// <returns> The newly created query compilation context. </returns>
        public virtual QueryCompilationContext Create(bool async)
            => new CDataQueryCompilationContext(_dependencies, _relationalDependencies, async);
    }

    /// <summary>
    ///     An implementation of <see cref="QueryCompilationContext" />.
    /// </summary>
    internal sealed class CDataQueryCompilationContext : RelationalQueryCompilationContext
    {
        /// <summary>
        ///     Creates a new instance of the <see cref="CDataQueryCompilationContext" /> class.
        /// </summary>
        /// <param name="dependencies"> The dependencies. </param>
        /// <param name="relationalDependencies"> The relational dependencies. </param>
        /// <param name="async"> A bool value indicating whether async query is being compiled. </param>
        public CDataQueryCompilationContext(
            QueryCompilationContextDependencies dependencies,
            RelationalQueryCompilationContextDependencies relationalDependencies,
            bool async)
            : base(dependencies, relationalDependencies, async)
        {
        }
    }
}
