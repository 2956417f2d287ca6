/*
 * Generates cache keys for compiled queries using the relational key logic unchanged. It only
 * forwards its dependencies, so queries are cached under the keys the relational base builds.
 */
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Query;
using System.Linq.Expressions;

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
