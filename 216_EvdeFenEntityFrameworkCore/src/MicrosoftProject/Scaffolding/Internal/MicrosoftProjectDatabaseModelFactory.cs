using System.Data.Common;
using System.Text;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using cos240Q;

namespace EvdeFen.EntityFrameworkCore.MicrosoftProject.Scaffolding.Internal;

// ReSharper disable once InconsistentNaming

#pragma warning disable EF1001

/// <summary>
/// Scaffolding (re-create database model) class to generate entity code from a database
/// model which, in this case, is Microsoft Project.
/// </summary>
public class MicrosoftProjectDatabaseModelFactory : ScaffoldingLoggerBase
{
    /// <summary>
    /// Base constructor for the Microsoft Project database model factory.
    /// Creates the factory without a scaffolding logger.
    /// </summary>
    public MicrosoftProjectDatabaseModelFactory()
        : base(null)
    {
        // Registers the code-page encodings that .NET Core leaves out by default, so they can be
        // resolved when reading from the source.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    /// <summary>
    /// Overload which gives way to a logger instance for the database model factory.
    /// </summary>
    /// <param name="logger">The logger to log the scaffolding diagnostics to.</param>
    public MicrosoftProjectDatabaseModelFactory(IDiagnosticsLogger<DbLoggerCategory.Scaffolding>? logger)
        : base(logger)
    {
        // Same registration as the parameterless constructor; registering the same provider more
        // than once is harmless.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    /// <summary>
    /// Creates a Microsoft Project connection using a connection string.
    /// </summary>
    /// <param name="connectionString">The connection string.</param>
    /// <returns>A connection object for Microsoft Project.</returns>
    protected override DbConnection CreateConnection(string connectionString)
    {
        // Scaffolding opens its own driver connection from the given string, outside the
        // DbContext's connection handling.
        return new System.Data.CData.MicrosoftProject.MicrosoftProjectConnection(connectionString);
    }

    /// <summary>
    /// Creates a model object into which to scaffold using a given connection string.
    /// </summary>
    /// <param name="connectionString">The connection string.</param>
    /// <param name="options">Additional options for the database model.</param>
    /// <returns>Database object model.</returns>
    public override DatabaseModel Create(string connectionString, DatabaseModelFactoryOptions options)
    {
        return base.Create(connectionString, options);
    }

    /// <summary>
    /// Creates a model object into which to scaffold using a given connection string.
    /// </summary>
    /// <param name="connection">The connection object.</param>
    /// <param name="options">Additional options for the database model.</param>
    /// <returns>Database object model.</returns>
    public override DatabaseModel Create(DbConnection connection, DatabaseModelFactoryOptions options)
    {
        return base.Create(connection, options);
    }
}

#pragma warning restore EF1001
