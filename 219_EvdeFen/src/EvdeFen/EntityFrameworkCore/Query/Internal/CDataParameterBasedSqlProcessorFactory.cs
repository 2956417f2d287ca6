/*
 * Wires the provider's IN-list null handling into parameter-based SQL processing. The factory
 * creates a processor for each Create call from the stored dependencies and the relational-nulls
 * flag. That processor leaves every step to RelationalParameterBasedSqlProcessor except
 * nullability, where it hands the select to a new CDataSqlNullabilityProcessor.
 */
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using System.Collections.Generic;

namespace EvdeFen.EntityFrameworkCore.Query.Internal
{
    internal sealed class CDataParameterBasedSqlProcessorFactory : IRelationalParameterBasedSqlProcessorFactory
    {
        private readonly RelationalParameterBasedSqlProcessorDependencies _dependencies;

        public CDataParameterBasedSqlProcessorFactory(
            RelationalParameterBasedSqlProcessorDependencies dependencies)
        {
            _dependencies = dependencies;
        }

        public RelationalParameterBasedSqlProcessor Create(bool useRelationalNulls)
            => new CDataParameterBasedSqlProcessor(_dependencies, useRelationalNulls);
    }

    internal sealed class CDataParameterBasedSqlProcessor : RelationalParameterBasedSqlProcessor
    {
        public CDataParameterBasedSqlProcessor(
            RelationalParameterBasedSqlProcessorDependencies dependencies,
            bool useRelationalNulls)
            : base(dependencies, useRelationalNulls)
        {
        }

        /// <summary>
        /// The canCache result comes from that processor, which clears it whenever an IN list has
        /// to be read from parameter values.
        /// </summary>
        protected override SelectExpression ProcessSqlNullability(
            SelectExpression selectExpression,
            IReadOnlyDictionary<string, object?> parametersValues,
            out bool canCache)
            => new CDataSqlNullabilityProcessor(Dependencies, UseRelationalNulls)
                .Process(selectExpression, parametersValues, out canCache);
    }
}
