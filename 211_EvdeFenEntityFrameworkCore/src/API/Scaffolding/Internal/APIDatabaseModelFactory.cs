using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Data.CData.API;
using EvdeFen.EntityFrameworkCore.API.Storage;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Annotations;

namespace EvdeFen.EntityFrameworkCore.API.Scaffolding.Internal
{
    /// <summary>
    /// Reads the schema through the driver to build a DatabaseModel for scaffolding.
    /// </summary>
    public class APIDatabaseModelFactory : ScaffoldingLoggerHost
    {
        // Creates a schema factory
        public APIDatabaseModelFactory() : base((IDiagnosticsLogger<DbLoggerCategory.Scaffolding>)null)
        {
            // Registers code page encodings here too, since scaffolding can run without ever
            // creating an APIRelationalConnection.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        // Creates a schema factory with the given IDiagnosticsLogger
        // <param name="logger">The IDiagnosticsLogger for logging purposes.</param>
        public APIDatabaseModelFactory(IDiagnosticsLogger<DbLoggerCategory.Scaffolding> logger) : base(logger)
        {
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        // Returns APIConnection from given string.
        // <param name="connectionString">Connection string to be used to create the DBConnection.</param>
        protected override DbConnection CreateConnection(string connectionString)
            => new APIConnection(connectionString);

        /// Creates a DatabaseModel based on the given connection string.
        /// <param name="connectionString">The connection string to be used to connect to the database.</param>
        /// <param name="options">A set of options that wil be used to modify ceratin features of the scaffolding process.</param>
        /// <returns>The DatabaseModel that was created based on the metadata within the database and the options given.</returns>
        public override DatabaseModel Create(string connectionString, DatabaseModelFactoryOptions options)
            => base.Create(connectionString, options);

        /// Creates a DatabaseModel based on the given DbConnection.
        /// <param name="connection">The DbConnection that will be used to connect to the database and retrieve metadata information from.</param>
        /// <param name="options">A set of options that wil be used to modify ceratin features of the scaffolding process.</param>
        /// <returns>The DatabaseModel that was created based on the metadata within the database and the options given.</returns>
        public override DatabaseModel Create(DbConnection connection, DatabaseModelFactoryOptions options)
            => base.Create(connection, options);

    }
}
