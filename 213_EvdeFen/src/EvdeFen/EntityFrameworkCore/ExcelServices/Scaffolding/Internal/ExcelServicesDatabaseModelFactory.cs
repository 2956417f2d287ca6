/*
 * Reads a database schema for scaffolding through ScaffoldingLoggerBase, supplying it with the
 * provider's own connection type. Both Create overloads pass their work straight to the base.
 */
using System.Data.CData.ExcelServices;
using System.Data.Common;
using System.Text;
using Dto.TypeMappings;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;

namespace EvdeFen.EntityFrameworkCore.ExcelServices.Scaffolding.Internal
{
    public class ExcelServicesDatabaseModelFactory : ScaffoldingLoggerBase
    {
        /// <summary>
        /// Both constructors register the code-page encoding provider, which makes legacy code-page
        /// encodings available through Encoding. The parameterless constructor passes no logger.
        /// </summary>
        public ExcelServicesDatabaseModelFactory() : base(null)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public ExcelServicesDatabaseModelFactory(IDiagnosticsLogger<DbLoggerCategory.Scaffolding> logger)
            : base(logger)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Wraps a connection string in the provider's connection type.
        /// </summary>
        protected override DbConnection CreateConnection(string connectionString) => new ExcelServicesConnection(connectionString);

        public override DatabaseModel Create(string connectionString, DatabaseModelFactoryOptions options)
        {
            return base.Create(connectionString, options);
        }

        public override DatabaseModel Create(DbConnection connection, DatabaseModelFactoryOptions options)
        {
            return base.Create(connection, options);
        }
    }
}
