using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query
{
  /// <summary>
  /// Creates the query compilation contexts for the CData provider.
  /// </summary>
  public class CDataCompilationContextFactory : IQueryCompilationContextFactory
  {
    /// <summary>
    /// The dependencies are kept so that every call to Create passes the same services to a new
    /// context.
    /// </summary>
    private readonly QueryCompilationContextDependencies _dependencies;
    private readonly RelationalQueryCompilationContextDependencies _relationalDependencies;

    /// <summary>
    /// The constructor for the compilation context factory.
    /// </summary>
    public CDataCompilationContextFactory(
      QueryCompilationContextDependencies dependencies,
      RelationalQueryCompilationContextDependencies relationalDependencies)
    {
      _dependencies = dependencies;
      _relationalDependencies = relationalDependencies;
    }

    /// <summary>
    /// Creates a new query compilation context.
    /// </summary>
    public virtual QueryCompilationContext Create(bool async)
    {
      // A new context is made for each compilation, so no state is shared between queries; async
      // selects the asynchronous execution path.
      return new CDataQueryCompilationContext(_dependencies, _relationalDependencies, async);
    }
  }

  /// <summary>
  /// The query compilation context for the CData provider.
  /// </summary>
  sealed class CDataQueryCompilationContext : RelationalQueryCompilationContext
  {
    /// <summary>
    /// The constructor for the query compilation context.
    /// </summary>
    public CDataQueryCompilationContext(
      QueryCompilationContextDependencies dependencies,
      RelationalQueryCompilationContextDependencies relationalDependencies,
      bool async)
      : base(dependencies, relationalDependencies, async)
    {
    }
  }
}
