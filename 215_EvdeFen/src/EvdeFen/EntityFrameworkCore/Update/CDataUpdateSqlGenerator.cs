/*
 * Update SQL generator that only forwards its dependencies to SqlUpdateCommandGenerator, adding no
 * members.
 */
using Annotations;
using Microsoft.EntityFrameworkCore.Update;

namespace EvdeFen.EntityFrameworkCore.Update
{
    public class CDataUpdateSqlGenerator : SqlUpdateCommandGenerator
    {
        public CDataUpdateSqlGenerator(UpdateSqlGeneratorDependencies dependencies) : base(dependencies) { }
    }
}
