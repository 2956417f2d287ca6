/*
 * Reads a Dynamics365 source's schema into a database model for scaffolding by reusing the shared
 * CData factory logic. This subclass only supplies the Dynamics365 ADO.NET connection and makes
 * code-page encodings available.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using System.Data.Common;
using System.Data.CData.Dynamics365;
using System.Diagnostics.CodeAnalysis;
using EvdeFen.EntityFrameworkCore.Scaffolding.Internal;
using System.Text;

namespace EvdeFen.EntityFrameworkCore.Dynamics365.Scaffolding.Internal
{
    /// <summary>
    /// Scaffolding database model generator for CData Dynamics365 provider for EF Core
    /// </summary>
    [RequiresUnreferencedCode(
        "Scaffolding (reverse engineering) is not supported with trimming. Compile-time models produced by reverse engineering are trim-safe. "
        + "Therefore, the application must not be trimmed when performing scaffolding operations. Alternatively, the application can be trimmed if not performing scaffolding.")]
    public class Dynamics365DatabaseModelFactory : CDataDatabaseModelFactory
    {
        /// <summary>
        /// The parameterless form passes a null logger to the base factory.
        /// </summary>
        public Dynamics365DatabaseModelFactory() : base(null)
        {
            // Registers the code-pages encoding provider so that encodings outside .NET's built-in
            // set can be obtained through Encoding.GetEncoding while scaffolding; both
            // constructors do this.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public Dynamics365DatabaseModelFactory(IDiagnosticsLogger<DbLoggerCategory.Scaffolding> logger) : base(logger)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <inheritdoc />
        protected override DbConnection CreateConnection(string connectionString)
        {
            // Supplies the provider-specific connection for a given connection string.
            return new Dynamics365Connection(connectionString);
        }

        /// <inheritdoc />
        public override DatabaseModel Create(string connectionString, DatabaseModelFactoryOptions options)
        {
            // Both Create overloads delegate unchanged to the shared CData logic.
            return base.Create(connectionString, options);
        }

        /// <inheritdoc />
        public override DatabaseModel Create(DbConnection connection, DatabaseModelFactoryOptions options)
        {
            return base.Create(connection, options);
        }
    }
}
