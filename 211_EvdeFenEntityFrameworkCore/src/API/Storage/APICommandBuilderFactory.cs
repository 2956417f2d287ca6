/*
 * Produces this provider's command builders. AddEntityFrameworkAPI maps
 * IRelationalCommandBuilderFactory to this type, so every command requested through that service
 * is built by an APICommandBuilder and ends up as an APIRelationalCommand.
 */
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;
using EvdeFen.EntityFrameworkCore.API.Storage.Internal;
using EvdeFen.EntityFrameworkCore.API.Storage;
using Annotations;

namespace EvdeFen.EntityFrameworkCore.API.Storage
{
    public class APICommandBuilderFactory : RelationalCommandBuilderFactory, IApiCommandBuilderFactory
    {
        private IDiagnosticsLogger<DbLoggerCategory.Database.Command> _logger;
        private IRelationalTypeMappingSource _relationalTypeMapper;
        private RelationalCommandBuilderDependencies _dependencies;

        public IDiagnosticsLogger<DbLoggerCategory.Database.Command> Logger => _logger;
        /// <summary>
        /// Exposes the type mapping source taken from the dependencies at construction.
        /// </summary>
        public IRelationalTypeMappingSource TypeMapper => _relationalTypeMapper;
        public APICommandBuilderFactory(RelationalCommandBuilderDependencies dependencies) : base(dependencies)
        {
            _dependencies = dependencies;
            _relationalTypeMapper = dependencies.TypeMappingSource;
        }

        /// <summary>
        /// Returns a new builder on every call, because each builder accumulates the text and
        /// parameters of a single command.
        /// </summary>
        public override IRelationalCommandBuilder Create() => new APICommandBuilder(_dependencies);
    }
}
