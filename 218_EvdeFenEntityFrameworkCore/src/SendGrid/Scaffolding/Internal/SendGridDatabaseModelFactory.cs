/*
 * Scaffolding model factory that reverse-engineers a database model through the CData SendGrid
 * ADO.NET driver. Both constructors register the code-pages encoding provider, which makes legacy
 * code-page encodings available on .NET Core. CreateConnection supplies a new, unopened
 * SendGridConnection built from the connection string. Both Create overloads pass straight through
 * to the base implementation.
 */
using System.Data.Common;
using System.Data.CData.SendGrid;
using Annotations;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;

namespace EvdeFen.EntityFrameworkCore.SendGrid.Scaffolding.Internal
{
    public class SendGridDatabaseModelFactory : ScaffoldingLoggingBase
    {
        /// <summary>
        /// The parameterless form passes a null logger to the base.
        /// </summary>
        public SendGridDatabaseModelFactory(): base(null)
        {
			System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        public SendGridDatabaseModelFactory(IDiagnosticsLogger<DbLoggerCategory.Scaffolding> logger): base(logger)
        {
			System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        protected override DbConnection CreateConnection(string connectionString) {
        return new SendGridConnection(connectionString);
        }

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
