/*
 * Value generator cache that forwards its dependencies to ValueGeneratorCache, keeping the base
 * caching unchanged.
 */
using Microsoft.EntityFrameworkCore.ValueGeneration;

namespace EvdeFen.EntityFrameworkCore.ValueGeneration
{
    public class CDataValueGeneratorCache : ValueGeneratorCache
    {
        public CDataValueGeneratorCache(ValueGeneratorCacheDependencies dependencies) : base(dependencies)
        {
        }
    }
}
