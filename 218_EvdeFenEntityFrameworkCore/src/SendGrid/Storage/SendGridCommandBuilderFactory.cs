/*
 * Command builder factory registered for IRelationalCommandBuilderFactory. Create returns a fresh
 * SendGridCommandBuilder on each call, reusing the dependencies captured in the constructor. The
 * type mapping source from those dependencies is also exposed through TypeMapper for callers that
 * use the ICommandBuilderFactory interface.
 */
using Annotations;
using EvdeFen.EntityFrameworkCore.SendGrid.Storage.Internal;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;

namespace EvdeFen.EntityFrameworkCore.SendGrid.Storage
{
    public class SendGridCommandBuilderFactory: RelationalCommandBuilderFactory, ICommandBuilderFactory
    {
        private IDiagnosticsLogger<DbLoggerCategory.Database.Command> _logger;
        private IRelationalTypeMappingSource _relationalTypeMapper;
        private RelationalCommandBuilderDependencies _dependencies;
        
        public IDiagnosticsLogger<DbLoggerCategory.Database.Command> Logger => _logger;
        public IRelationalTypeMappingSource TypeMapper => _relationalTypeMapper;
        
        public SendGridCommandBuilderFactory(
            RelationalCommandBuilderDependencies dependencies
        )
        : base(dependencies)
        {
            _dependencies = dependencies;
            _relationalTypeMapper = dependencies.TypeMappingSource;
        }

        public override IRelationalCommandBuilder Create()
        {
            // A new builder per call matters because builders accumulate text and parameters and
            // must not be shared between commands.
            return new SendGridCommandBuilder(_dependencies);
        }
    }
}
