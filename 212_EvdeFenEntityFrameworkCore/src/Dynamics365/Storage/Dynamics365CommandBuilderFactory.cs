/*
 * Factory that EF uses to start each relational command. Every Create returns a fresh
 * Dynamics365CommandBuilder sharing the dependencies captured at construction. The factory also
 * exposes the type mapping source through the IRelationalCommandBuilderWithLogger contract.
 */
using EvdeFen.EntityFrameworkCore.Dynamics365.Storage.Internal;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;


namespace EvdeFen.EntityFrameworkCore.Dynamics365.Storage
{
    public class Dynamics365CommandBuilderFactory : RelationalCommandBuilderFactory, 
		EvdeFen.EntityFrameworkCore.Storage.IRelationalCommandBuilderWithLogger
    {
        private readonly IDiagnosticsLogger<DbLoggerCategory.Database.Command> _logger;

        private IRelationalTypeMappingSource _relationalTypeMapper;

        private readonly RelationalCommandBuilderDependencies _dependencies;

        public IDiagnosticsLogger<DbLoggerCategory.Database.Command> Logger => _logger;

        public IRelationalTypeMappingSource TypeMapper => _relationalTypeMapper;

        public Dynamics365CommandBuilderFactory(
            RelationalCommandBuilderDependencies dependencies) 
            : base(dependencies)
		{
            _dependencies = dependencies;
            // TypeMapper exposes the type mapping source taken from these dependencies.
            _relationalTypeMapper = dependencies.TypeMappingSource;
        }

        /// <summary>
        /// Creates a new builder per call, since each builder accumulates its own text and
        /// parameters.
        /// </summary>
        public override IRelationalCommandBuilder Create() => new Dynamics365CommandBuilder(_dependencies);
    }
}
