/*
 * Migration SQL generator that adds nothing of its own: all generation comes from
 * CustomMigrationsSqlGenerator, with the dependencies passed straight through.
 */
using System.Data.Common;
using Annotations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Storage;


namespace EvdeFen.EntityFrameworkCore.Migrations
{
    public class CDataMigrationsSqlGenerator : CustomMigrationsSqlGenerator
    {
        public CDataMigrationsSqlGenerator(MigrationsSqlGeneratorDependencies dependencies) : base(dependencies)
        {
        }
    }
}
