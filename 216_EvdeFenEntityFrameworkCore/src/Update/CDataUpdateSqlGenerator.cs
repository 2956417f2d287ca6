/*
 * Update SQL generator for the provider; it inherits all statement building from
 * UpdateSqlGeneratorBase and overrides nothing.
 */
using EvdeFen.EntityFrameworkCore.Update.Internal;
using Microsoft.EntityFrameworkCore.Update;

namespace EvdeFen.EntityFrameworkCore.Update
{
    public class CDataUpdateSqlGenerator : UpdateSqlGeneratorBase
    {
        public CDataUpdateSqlGenerator(UpdateSqlGeneratorDependencies dependencies) : base(dependencies)
        {
        }

    }
}
