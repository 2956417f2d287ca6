/*
 * Value generator cache identical to EF Core's ValueGeneratorCache; the constructor only forwards
 * the dependencies.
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
