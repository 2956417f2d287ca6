/*
 * Compiled query cache key generator that keeps the relational key behaviour of its base
 * unchanged, forwarding only the core and relational dependencies.
 */
using Microsoft.EntityFrameworkCore.Query;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace EvdeFen.EntityFrameworkCore.Query {
    public class CDataCompiledQueryCacheKeyGenerator : RelationalCompiledQueryCacheKeyGenerator {
        public CDataCompiledQueryCacheKeyGenerator(
            CompiledQueryCacheKeyGeneratorDependencies dependencies,
            RelationalCompiledQueryCacheKeyGeneratorDependencies relationalDependencies)
            : base(dependencies, relationalDependencies) { }
    }
}
