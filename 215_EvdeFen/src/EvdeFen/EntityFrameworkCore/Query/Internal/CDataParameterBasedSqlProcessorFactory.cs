/*
 * Creates a CDataParameterBasedSqlProcessor on each Create call, pairing the stored dependencies
 * with the caller's useRelationalNulls flag, which decides whether SQL NULL semantics are kept as
 * written.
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

        public RelationalParameterBasedSqlProcessor Create(bool useRelationalNulls)
            => new CDataParameterBasedSqlProcessor(_dependencies, useRelationalNulls);
    }
}
