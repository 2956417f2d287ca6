/*
 * Gives the provider its update SQL generator, inheriting all statement generation from
 * UpdateSqlGeneratorBase.
 */
using EvdeFen.EntityFrameworkCore.Update;
using Microsoft.EntityFrameworkCore.Update;
using ScaffoldingBase;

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
