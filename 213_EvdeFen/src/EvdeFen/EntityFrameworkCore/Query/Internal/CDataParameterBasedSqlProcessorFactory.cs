/*
 * Factory that EF Core calls to get the parameter-based SQL processor; it keeps the dependencies
 * given at construction.
 */
using Microsoft.EntityFrameworkCore.Query;

namespace EvdeFen.EntityFrameworkCore.Query.Internal
{
    internal sealed class CDataParameterBasedSqlProcessorFactory : IRelationalParameterBasedSqlProcessorFactory
    {
        private readonly RelationalParameterBasedSqlProcessorDependencies _dependencies;

        public CDataParameterBasedSqlProcessorFactory(RelationalParameterBasedSqlProcessorDependencies dependencies)
        {
            _dependencies = dependencies;
        }
        /// <summary>
        /// Returns a new CDataParameterBasedSqlProcessor each time, sharing the stored dependencies
        /// and using the caller's null-semantics flag.
        /// </summary>
        public RelationalParameterBasedSqlProcessor Create(bool useRelationalNulls)
            => new CDataParameterBasedSqlProcessor(_dependencies, useRelationalNulls);
    }
}
