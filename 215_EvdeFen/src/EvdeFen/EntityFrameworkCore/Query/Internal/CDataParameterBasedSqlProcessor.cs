/*
 * Routes the nullability step of parameter-based SQL processing to CDataSqlNullabilityProcessor,
 * so IN expressions get its rewrites. A new processor is made per call with the same dependencies
 * and relational-nulls flag, and canCache reports whether the result may be cached.
 */
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using Microsoft.EntityFrameworkCore.Query;
using System.Collections.Generic;
namespace EvdeFen.EntityFrameworkCore.Query.Internal
{
    internal sealed class CDataParameterBasedSqlProcessor : RelationalParameterBasedSqlProcessor
    {
        public CDataParameterBasedSqlProcessor(RelationalParameterBasedSqlProcessorDependencies dependencies, bool useRelationalNulls) : base(dependencies, useRelationalNulls)
        {
        }

        protected override SelectExpression ProcessSqlNullability(SelectExpression selectExpression, IReadOnlyDictionary<string, object> parametersValues, out bool canCache)
            => new CDataSqlNullabilityProcessor(Dependencies, UseRelationalNulls).Process(selectExpression, parametersValues, out canCache);
    }
}
