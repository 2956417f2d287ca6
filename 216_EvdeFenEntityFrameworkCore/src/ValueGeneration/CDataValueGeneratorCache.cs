/*
 * Value generator cache that adds nothing to the base and only forwards its dependencies.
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
