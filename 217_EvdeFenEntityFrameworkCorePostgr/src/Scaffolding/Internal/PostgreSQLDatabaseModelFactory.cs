/*
 * Builds a scaffolding database model for PostgreSQL by giving the base scaffold factory
 * PostgreSQL connections. Both Create overloads pass straight through to the base class.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using EvdeFen.EntityFrameworkCore.Scaffolding;
using System.Data.CData.PostgreSQL;
using System.Text;
using System.Data.Common;
namespace EvdeFen.EntityFrameworkCore.PostgreSQL.Scaffolding.Internal
{
    public class PostgreSQLDatabaseModelFactory : CDataScaffoldFactory
    {
        /// <summary>
        /// This constructor passes a null logger to the base class.
        /// </summary>
        public PostgreSQLDatabaseModelFactory() : base(null)
        {
            // Registering the code-pages provider makes legacy code-page encodings available
            // through Encoding. Both constructors do it, so the encodings are there whichever one
            // is used.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        public PostgreSQLDatabaseModelFactory(
            IDiagnosticsLogger<DbLoggerCategory.Scaffolding> logger) : base(logger)
        {
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            
        }

        /// <summary>
        /// Returns a new PostgreSQLConnection built from the given connection string.
        /// </summary>
        protected override DbConnection CreateConnection(string connectionString)
           => new PostgreSQLConnection(connectionString);

        public override DatabaseModel Create(string connectionString, DatabaseModelFactoryOptions options)
            => base.Create(connectionString, options);

        public override DatabaseModel Create(DbConnection connection, DatabaseModelFactoryOptions options)
            => base.Create(connection, options);
    }
}
