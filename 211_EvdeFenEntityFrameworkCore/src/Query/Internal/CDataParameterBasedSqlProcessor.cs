/*
 * Hooks the provider's null-semantics rewriting into parameter-based SQL processing. The factory
 * creates one processor per call from its stored dependencies and the requested null mode. That
 * processor replaces only the nullability step with CDataSqlNullabilityProcessor and leaves every
 * other step to the base.
 */
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeFen.EntityFrameworkCore.Query.Internal
{
    sealed class CDataParameterBasedSqlProcessor : RelationalParameterBasedSqlProcessor
    {
        public CDataParameterBasedSqlProcessor(
            RelationalParameterBasedSqlProcessorDependencies dependencies,
            bool useRelationalNulls) : base(dependencies, useRelationalNulls)
        {
        }

        /// <summary>
        /// A new nullability processor is made for each call. canCache comes back false whenever
        /// that processor had to read parameter values, as it does for a parameterised IN list.
        /// </summary>
        protected override SelectExpression ProcessSqlNullability(SelectExpression selectExpression, IReadOnlyDictionary<string, object> parametersValues, out bool canCache)
            => new CDataSqlNullabilityProcessor(Dependencies, UseRelationalNulls).Process(selectExpression, parametersValues, out canCache);
    }

    sealed class CDataParameterBasedSqlProcessorFactory : IRelationalParameterBasedSqlProcessorFactory
    {
        private readonly RelationalParameterBasedSqlProcessorDependencies _dependencies;

        public CDataParameterBasedSqlProcessorFactory(
            RelationalParameterBasedSqlProcessorDependencies dependencies)
        {
            _dependencies = dependencies;
        }


        public RelationalParameterBasedSqlProcessor Create(bool useRelationalNulls)
        {
            return new CDataParameterBasedSqlProcessor(_dependencies, useRelationalNulls);
        }
    }
}
