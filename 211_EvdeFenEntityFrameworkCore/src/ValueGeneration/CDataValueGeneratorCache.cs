using Microsoft.EntityFrameworkCore.ValueGeneration;

namespace EvdeFen.EntityFrameworkCore.ValueGeneration
{
    /// <summary>
    /// Adds nothing to the base cache; it exists so it can be registered under this provider's
    /// name.
    /// </summary>
    public class CDataValueGeneratorCache : ValueGeneratorCache
    {
        public CDataValueGeneratorCache(ValueGeneratorCacheDependencies dependencies)
            : base(dependencies)
        {
        }
    }
}
