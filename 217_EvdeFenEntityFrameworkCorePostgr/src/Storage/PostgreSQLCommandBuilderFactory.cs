/*
 * Builds PostgreSQL relational commands for EF Core. The factory gives each request a new command
 * builder that shares the factory's dependencies, and that builder's Build turns its collected SQL
 * text and parameters into a PostgreSQLRelationalCommand.
 */
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;
using EvdeFen.EntityFrameworkCore.Storage;
using EvdeFen.EntityFrameworkCore.PostgreSQL.Storage.Internal;

namespace EvdeFen.EntityFrameworkCore.PostgreSQL.Storage
{
    public class PostgreSQLCommandBuilderFactory : RelationalCommandBuilderFactory, ICDataCommandBuilderFactory
    {
        private IDiagnosticsLogger<DbLoggerCategory.Database.Command> _logger;
        private IRelationalTypeMappingSource _relationalTypeMapper;
        /// <summary>
        /// The dependencies are kept so that every builder created by Create gets the same ones.
        /// </summary>
        private RelationalCommandBuilderDependencies _dependencies;

        public IDiagnosticsLogger<DbLoggerCategory.Database.Command> Logger => _logger;

        /// <summary>
        /// Exposes the type mapping source taken from the dependencies when the factory is
        /// constructed.
        /// </summary>
        public IRelationalTypeMappingSource TypeMapper => _relationalTypeMapper;

        public PostgreSQLCommandBuilderFactory(RelationalCommandBuilderDependencies dependencies) : base(dependencies)
        {
            _dependencies = dependencies;
            _relationalTypeMapper = dependencies.TypeMappingSource;
        }

        /// <summary>
        /// Returns a new builder on each call, so builders never share text or parameters.
        /// </summary>
        public override IRelationalCommandBuilder Create()
        {
            return new PostgreSQLCommandBuilder(_dependencies);
        }
    }

    public class PostgreSQLCommandBuilder : RelationalCommandBuilder
    {
        public PostgreSQLCommandBuilder(RelationalCommandBuilderDependencies dependencies) : base(dependencies)
        {
        }

        public override IRelationalCommand Build()
        {
            // ToString gives the SQL text built up so far; that text and the current parameter
            // list are fixed into the new command.
            return CreateCommand(Dependencies, ToString(), Parameters);
        }

        private static IRelationalCommand CreateCommand(
            RelationalCommandBuilderDependencies dependencies,
            string commandText,
            IReadOnlyList<IRelationalParameter> parameters)
        {
            return new PostgreSQLRelationalCommand(dependencies, commandText, parameters);
        }
    }
}
