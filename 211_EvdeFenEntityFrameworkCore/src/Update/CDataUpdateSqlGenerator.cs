/*
 * Update SQL generator for the provider that keeps the base generator's SQL for inserts, updates
 * and deletes as it is.
 */
using System.Data.CData.API;
using System.Data.Common;
using Annotations;
using EvdeFen.EntityFrameworkCore.Update.Internal;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;

namespace EvdeFen.EntityFrameworkCore.Update
{
    public class CDataUpdateSqlGenerator : UpdateSqlGeneratorBase
    {
        public CDataUpdateSqlGenerator(UpdateSqlGeneratorDependencies dependencies)
            : base(dependencies)
        {
        }
    }
}
