/*
 * Update SQL generation is ScopedIdentityUpdateSqlGenerator's unchanged; this subclass only passes
 * the dependencies to its constructor.
 */
using EvdeFen.EntityFrameworkCore.Update;
using Dto.TypeMappings;
using Microsoft.EntityFrameworkCore.Update;

namespace EvdeFen.EntityFrameworkCore.Update
{
    public class CDataUpdateSqlGenerator : ScopedIdentityUpdateSqlGenerator
    {
        public CDataUpdateSqlGenerator(UpdateSqlGeneratorDependencies dependencies)
            : base(dependencies)
        {
        }
    }
}
