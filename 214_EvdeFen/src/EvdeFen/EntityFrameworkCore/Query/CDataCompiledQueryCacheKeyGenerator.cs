using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query
{
  /// <summary>
  /// Generates the cache keys for compiled queries.
  /// </summary>
  public class CDataCompiledQueryCacheKeyGenerator : RelationalCompiledQueryCacheKeyGenerator
  {
    /// <summary>
    /// The constructor for the cache key generator.
    /// </summary>
    public CDataCompiledQueryCacheKeyGenerator(
      CompiledQueryCacheKeyGeneratorDependencies dependencies,
      RelationalCompiledQueryCacheKeyGeneratorDependencies relationalDependencies)
      : base(dependencies, relationalDependencies)
    {
    }
  }
}
