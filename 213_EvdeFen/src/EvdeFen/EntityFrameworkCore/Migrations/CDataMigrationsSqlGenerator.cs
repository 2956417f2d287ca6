/*
 * Declares the migrations SQL generator as a subclass of RelationalMigrationsSqlGeneratorBase with
 * no members of its own, so all SQL generation comes from that base, which gets the dependencies
 * unchanged.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Dto.TypeMappings;

namespace EvdeFen.EntityFrameworkCore.Migrations
{
    public class CDataMigrationsSqlGenerator
        : RelationalMigrationsSqlGeneratorBase
    {
        public CDataMigrationsSqlGenerator(MigrationsSqlGeneratorDependencies dependencies)
            : base(dependencies)
        {
        }
    }
}
