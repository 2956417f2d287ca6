/*
 * Runs the parameter-dependent pass over translated SQL once parameter values are known. The
 * factory creates one processor per useRelationalNulls setting. The processor replaces only the
 * nullability step: ProcessSqlNullability hands the select expression and the parameter values to
 * a new CDataSqlNullabilityProcessor, and that processor's canCache result is passed straight back
 * out.
 */
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query.Internal
{
    sealed class CDataParameterBasedSqlProcessor : RelationalParameterBasedSqlProcessor
    {
        public CDataParameterBasedSqlProcessor(
        RelationalParameterBasedSqlProcessorDependencies dependencies,
        bool useRelationalNulls)
        : base(dependencies, useRelationalNulls)
        {
        }

        /// <summary>
        /// A new nullability processor is made for every call, with the same dependencies and
        /// null-semantics flag this processor was built with.
        /// </summary>
        protected override SelectExpression ProcessSqlNullability(SelectExpression selectExpression, IReadOnlyDictionary<string, object> parametersValues, out bool canCache)
           => (new CDataSqlNullabilityProcessor(Dependencies, UseRelationalNulls)).Process(selectExpression, parametersValues, out canCache);
    }

    sealed class CDataParameterBasedSqlProcessorFactory : IRelationalParameterBasedSqlProcessorFactory
    {
        private readonly RelationalParameterBasedSqlProcessorDependencies _dependencies;

        public CDataParameterBasedSqlProcessorFactory(RelationalParameterBasedSqlProcessorDependencies dependencies)
            => _dependencies = dependencies;

        /// <summary>
        /// Each call builds a new processor, so the null-semantics flag is fixed per instance.
        /// </summary>
        public RelationalParameterBasedSqlProcessor Create(bool useRelationalNulls)
            => new CDataParameterBasedSqlProcessor(_dependencies, useRelationalNulls);
    }
}
