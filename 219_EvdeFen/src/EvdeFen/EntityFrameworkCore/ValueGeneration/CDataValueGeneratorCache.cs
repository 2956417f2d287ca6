/*
 * Registers the provider's value generator cache, which adds nothing to EF Core's
 * ValueGeneratorCache.
 */
using Microsoft.EntityFrameworkCore.ValueGeneration;

namespace EvdeFen.EntityFrameworkCore.ValueGeneration
{
    public class CDataValueGeneratorCache : ValueGeneratorCache
    {
        public CDataValueGeneratorCache(
            ValueGeneratorCacheDependencies dependencies)
            : base(dependencies)
        {
        }
    }
}
