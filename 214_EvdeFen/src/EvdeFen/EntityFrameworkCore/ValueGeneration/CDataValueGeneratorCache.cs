using Microsoft.EntityFrameworkCore.Infrastructure.Internal;
using Microsoft.EntityFrameworkCore.ValueGeneration;

namespace EvdeFen.EntityFrameworkCore.ValueGeneration
{
  /// <summary>
  /// Provides the cache used by Entity Framework Core to create generating values.
  /// </summary>
  public class CDataValueGeneratorCache : ValueGeneratorCache
  {
    /// <summary>
    /// The constructor for CDataValueGeneratorCache.
    /// </summary>
    public CDataValueGeneratorCache(
      ValueGeneratorCacheDependencies dependencies)
      : base(dependencies)
    {
    }
  }
}
