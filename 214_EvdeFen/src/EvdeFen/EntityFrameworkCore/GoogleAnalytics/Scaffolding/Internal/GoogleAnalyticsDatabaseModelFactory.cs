using System.Text;
using System.Data.CData.GoogleAnalytics;
using Annotations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using System.Data.Common;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeFen.EntityFrameworkCore.GoogleAnalytics.Scaffolding.Internal
{
    /// <summary>
    /// Provides methods for generating <see cref="DatabaseModel"/>.
    /// </summary>
    public class GoogleAnalyticsDatabaseModelFactory : ScaffoldingServiceBase
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public GoogleAnalyticsDatabaseModelFactory()
            : base(null)
        {
            // Registers the code-page encodings, which .NET 6 does not include by default, before
            // any schema reading. Registering the provider more than once is harmless.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="logger"> The logger.</param>
        public GoogleAnalyticsDatabaseModelFactory(
            IDiagnosticsLogger<DbLoggerCategory.Scaffolding> logger)
            : base(logger)
        {
            // Same registration as the parameterless constructor, so both construction paths have
            // the encodings available.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// See <see cref="DatabaseModelFactory.CreateConnection" />.
        /// </summary>
        /// <param name="connectionString"> The connection string of the database.</param>
        protected override DbConnection CreateConnection(string connectionString)
            => new GoogleAnalyticsConnection(connectionString);

        /// <summary>
        /// See <see cref="DatabaseModelFactory.Create(string, DatabaseModelFactoryOptions)" />.
        /// </summary>
        /// <param name="connectionString"> The connection string of the database.</param>
        /// <param name="options"> The options for controlling scaffolding.</param>
        /// <returns> The reverse engineered database model.</returns>
        public override DatabaseModel Create(string connectionString, DatabaseModelFactoryOptions options)
            => base.Create(connectionString, options);

        /// <summary>
        /// See <see cref="DatabaseModelFactory.Create(DbConnection, DatabaseModelFactoryOptions)" />.
        /// </summary>
        /// <param name="connection"> An open connection to use.</param>
        /// <param name="options"> The options for controlling scaffolding.</param>
        /// <returns> The reverse engineered database model.</returns>
        public override DatabaseModel Create(DbConnection connection, DatabaseModelFactoryOptions options)
            => base.Create(connection, options);
    }
}
