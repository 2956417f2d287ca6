/*
 * Compiled query cache key generator that keeps the relational key rules, so cached queries are
 * keyed exactly as they are for other relational providers.
 */
using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query
{
    public class CDataCompiledQueryCacheKeyGenerator : RelationalCompiledQueryCacheKeyGenerator
    {
        public CDataCompiledQueryCacheKeyGenerator(
            CompiledQueryCacheKeyGeneratorDependencies dependencies,
            RelationalCompiledQueryCacheKeyGeneratorDependencies relationalDependencies)
            : base(dependencies, relationalDependencies)
        {
        }
    }
}
