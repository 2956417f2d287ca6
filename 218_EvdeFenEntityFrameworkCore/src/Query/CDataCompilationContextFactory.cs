/*
 * Produces query compilation contexts. The factory keeps the two dependency objects given at
 * construction and passes them, with the async flag, to a new CDataQueryCompilationContext on each
 * Create call. That context type only forwards to RelationalQueryCompilationContext and overrides
 * nothing.
 */
using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query {
  public class CDataCompilationContextFactory : IQueryCompilationContextFactory {
    private readonly QueryCompilationContextDependencies _dependencies;
    private readonly RelationalQueryCompilationContextDependencies _relationalDependencies;

    public CDataCompilationContextFactory(
      QueryCompilationContextDependencies dependencies,
      RelationalQueryCompilationContextDependencies relationalDependencies) {
      _dependencies = dependencies;
      _relationalDependencies = relationalDependencies;
    }

    /// <summary>
    /// A fresh context is built per call, so no compilation state is carried from one query to the
    /// next; the async flag is passed to the base unchanged.
    /// </summary>
    public virtual QueryCompilationContext Create(bool async) {
      return new CDataQueryCompilationContext(_dependencies, _relationalDependencies, async);
    }

  }

  internal sealed class CDataQueryCompilationContext : RelationalQueryCompilationContext {
    public CDataQueryCompilationContext(QueryCompilationContextDependencies dependencies, RelationalQueryCompilationContextDependencies relationalDependencies, bool async) : 
      base(dependencies, relationalDependencies, async) {
    }
  }
}
