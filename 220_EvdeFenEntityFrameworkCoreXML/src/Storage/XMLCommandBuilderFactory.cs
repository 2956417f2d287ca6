/*
 * Factory the relational pipeline calls for each new command builder. It keeps the dependencies it
 * was constructed with and hands them to every XMLCommandBuilder it creates, so commands come out
 * as XMLRelationalCommand. It also exposes the type mapping source taken from those dependencies.
 */
using Annotations;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.EntityFrameworkCore.Update.Internal;
using EvdeFen.EntityFrameworkCore.XML.Storage.Internal;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeFen.EntityFrameworkCore.XML.Storage
{
    public class XMLCommandBuilderFactory : RelationalCommandBuilderFactory, IProviderCommandBuilderFactory
    {
        private IDiagnosticsLogger<Microsoft.EntityFrameworkCore.DbLoggerCategory.Database.Command> _logger;
        private IRelationalTypeMappingSource _relationalTypeMapper;
        public IDiagnosticsLogger<Microsoft.EntityFrameworkCore.DbLoggerCategory.Database.Command> Logger => _logger;
        public IRelationalTypeMappingSource TypeMapper => _relationalTypeMapper;


        private RelationalCommandBuilderDependencies _dependencies;

        public XMLCommandBuilderFactory(RelationalCommandBuilderDependencies dependencies) : base(dependencies)
        {
            _dependencies = dependencies;
            _relationalTypeMapper = dependencies.TypeMappingSource;
        }

        /// <summary>
        /// Returns a fresh builder on each call, because a builder holds the text and parameters of
        /// a single command.
        /// </summary>
        public override IRelationalCommandBuilder Create()
            => new XMLCommandBuilder(_dependencies);
    }
}
