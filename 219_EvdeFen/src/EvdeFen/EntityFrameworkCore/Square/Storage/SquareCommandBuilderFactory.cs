/*
 * Supplies the relational pipeline with SquareCommandBuilder instances, each given the same
 * dependencies this factory received. It also exposes the type-mapping source taken from those
 * dependencies, along with a logger property.
 */
using EvdeFen.EntityFrameworkCore.Infrastructure;
using EvdeFen.EntityFrameworkCore.Square.Storage.Internal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;
using ScaffoldingBase;

namespace EvdeFen.EntityFrameworkCore.Square.Storage
{
    public class SquareCommandBuilderFactory : RelationalCommandBuilderFactory, ISquareCommandBuilderFactory
    {
        private IDiagnosticsLogger<DbLoggerCategory.Database.Command> _logger;
        private IRelationalTypeMappingSource _relationalTypeMapper;
        /// <summary>
        /// Kept so that every builder created below shares the injected dependencies.
        /// </summary>
        private RelationalCommandBuilderDependencies _dependencies;

        public IDiagnosticsLogger<DbLoggerCategory.Database.Command> Logger => _logger;

        /// <summary>
        /// The same type-mapping source the dependencies carry.
        /// </summary>
        public IRelationalTypeMappingSource TypeMapper => _relationalTypeMapper;

        public SquareCommandBuilderFactory(RelationalCommandBuilderDependencies dependencies)
            : base(dependencies)
        {
            _dependencies = dependencies;

            _relationalTypeMapper = dependencies.TypeMappingSource;
        }

        /// <summary>
        /// Returns a new builder on every call. Builders hold per-command state, so each command
        /// needs its own.
        /// </summary>
        public override IRelationalCommandBuilder Create()
            => new SquareCommandBuilder(_dependencies);
    }
}
