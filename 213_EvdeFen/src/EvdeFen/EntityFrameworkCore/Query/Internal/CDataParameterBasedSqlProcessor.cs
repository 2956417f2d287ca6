/*
 * Hooks this provider's nullability processing into EF Core's parameter-based SQL step, which runs
 * once actual parameter values are known.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query.Internal
{
    internal sealed class CDataParameterBasedSqlProcessor : RelationalParameterBasedSqlProcessor
    {
        public CDataParameterBasedSqlProcessor(RelationalParameterBasedSqlProcessorDependencies dependencies, bool useRelationalNulls)
            : base(dependencies, useRelationalNulls)
        {
        }

        protected override Expression ProcessSqlNullability(
            Expression expression,
            IReadOnlyDictionary<string, object?> parametersValues,
            out bool canCache)
        {
            // A new CDataSqlNullabilityProcessor is made per call with the same null mode; its
            // canCache flag passes straight out and tells EF whether the rewritten SQL may be
            // reused.
            var processor = new CDataSqlNullabilityProcessor(Dependencies, UseRelationalNulls);
            var result = processor.Process(expression, parametersValues, out canCache);
            return result;
        }
    }
}
