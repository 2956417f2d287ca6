/*
 * Registered as the IRelationalCommandBuilderFactory, so EF Core's relational pipeline builds its
 * commands with ExcelServicesCommandBuilder. It also exposes the type mapping source taken from
 * its dependencies.
 */
using System.Collections.Immutable;
using EvdeFen.EntityFrameworkCore.ExcelServices.Storage.Internal;
using Dto.TypeMappings;
using JetBrains.Annotations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Diagnostics.Internal;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;

namespace EvdeFen.EntityFrameworkCore.ExcelServices.Storage
{
    public class ExcelServicesCommandBuilderFactory : RelationalCommandBuilderFactory, IRelationalServices
    {
        private readonly IDiagnosticsLogger<DbLoggerCategory.Database.Command> _logger;
        private readonly IRelationalTypeMappingSource _relationalTypeMapper;
        private readonly RelationalCommandBuilderDependencies _dependencies;

        public IDiagnosticsLogger<DbLoggerCategory.Database.Command> Logger => _logger;

        public IRelationalTypeMappingSource TypeMapper => _relationalTypeMapper;

        public ExcelServicesCommandBuilderFactory([NotNull] RelationalCommandBuilderDependencies dependencies) : base(dependencies)
        {
            // Kept so that Create can hand the same dependencies to every builder it makes.
            _dependencies = dependencies;

            _relationalTypeMapper = dependencies.TypeMappingSource;
        }

        /// <summary>
        /// Returns a new builder on each call, since a builder accumulates the text of a single
        /// command.
        /// </summary>
        public override IRelationalCommandBuilder Create()
            => new ExcelServicesCommandBuilder(_dependencies);
    }
}
