#nullable disable

using Microsoft.EntityFrameworkCore.Storage;
using System;
using System.Data.Common;
using System.Text;
using System.Transactions;
using cos240Q;

namespace EvdeFen.EntityFrameworkCore.MicrosoftProject.Storage;

/// <summary>
/// CData internal implementation of a relational connection class for Microsoft Project.
/// Makes use of the Microsoft Project ADO.NET connction class.
/// </summary>
/// <remarks>Good article on EF Core DB connections https://learn.microsoft.com/en-us/ef/core/logging-events-diagnostics/connection-resilience </remarks>
public class MicrosoftProjectRelationalConnection : RelationalConnection, IMicrosoftProjectConnection, IQueryPassthroughConnection
{
    /// <summary>
    /// Defaults to false, and is set again each time a driver connection is created.
    /// </summary>
    private bool _queryPassthrough;

    static MicrosoftProjectRelationalConnection()
    {
        // Runs once per process, before any driver connection is made, so code-page encodings are
        // available for the first connection.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    /// <summary>Value to check the "Query Passthrough" connection property is set to "true" or "false".</summary>
    public bool QueryPassthrough { get { return _queryPassthrough; } set { _queryPassthrough = value; } }
    #region IMicrosoftProjectConnection Implementation

    /// <summary>
    /// Constructor for the relational connection.
    /// </summary>
    /// <param name="dependencies">The set of dependencies for the connection.</param>
    public MicrosoftProjectRelationalConnection(RelationalConnectionDependencies dependencies)
        : base(dependencies)
    {
    }

    /// <summary>
    /// Base Create method for the Microsoft Project ADO.NET connection. Returns a connection
    /// object configured for Microsoft Project.
    /// </summary>
    /// <returns>Connection object.</returns>
    protected override DbConnection CreateDbConnection()
    {
        var connection = new System.Data.CData.MicrosoftProject.MicrosoftProjectConnection(ConnectionString);

        /* Checking the "Query Passthrough" property of the connection string */
        using (var cmd = connection.CreateCommand())
        {
            // The driver exposes its connection properties as a queryable table; this reads the
            // pass-through setting of the connection being created.
            cmd.CommandText = "SELECT Value FROM sys_connection_props WHERE Name = 'Query Passthrough'";
            // This runs the query on the connection before it is returned, so any driver error
            // here stops the connection from being created.
            object result = cmd.ExecuteScalar();

            // Only a string value is parsed; null, DBNull or another type falls through to the
            // else branch and sets the flag to false.
            if (result != null && result != DBNull.Value && result is string)
            {
                // The match is case-insensitive, so "True" and "TRUE" both turn pass-through on.
                if (((string)result).Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    QueryPassthrough = true;
                }
            }
            else
            {
                QueryPassthrough = false;
            }
        }

        // The connection is returned to EF Core, which then manages its open and close lifetime.
        return connection;
    }

    /// <summary>
    /// Method to create a Microsoft Project data adapter. Not currently used.
    /// </summary>
    /// <returns>Data adapter object for Microsoft Project.</returns>
    public System.Data.Common.DbDataAdapter CreateDataAdapter()
    {
        return new System.Data.CData.MicrosoftProject.MicrosoftProjectDataAdapter();
    }

    #endregion
}
