using System;
using System.Data.Common;
using System.Data.CData.GoogleAnalytics;
using System.Text;
using Annotations;
using Microsoft.EntityFrameworkCore.Storage;

namespace EvdeFen.EntityFrameworkCore.GoogleAnalytics.Storage
{  
  /// <summary>
  /// Represents a connection with the underlying data store.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///     Instances of this class are typically obtained from <see cref="IRelationalConnection" />
  ///     and it is not designed to be directly constructed in your application code.
  ///   </para>
  ///   <para>
  ///     See <see href="https://aka.ms/efcore-docs-providers">Implementation of database providers and extensions</see>
  ///     for more information and examples.
  ///   </para>
  /// </remarks>
  public class GoogleAnalyticsRelationalConnection : RelationalConnection, IGoogleAnalyticsConnection, IConnectionSupport
  {
    /// <summary>
    /// The static constructor runs once before any instance is used, so the code-page encodings are
    /// registered before the first connection is opened.
    /// </summary>
    static GoogleAnalyticsRelationalConnection()
    {
      // On .NET 6 only a few encodings are built in; registering this provider makes the legacy
      // code pages available through Encoding.GetEncoding.
      Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    /// <summary>
    /// Indicates whether query passthrough mode is enabled on the provider.
    /// </summary>
    public bool QueryPassthrough { get; set; } = false;

    /// <summary>
    /// The constructor for GoogleAnalyticsRelationalConnection.
    /// </summary>
    public GoogleAnalyticsRelationalConnection(RelationalConnectionDependencies dependencies)
      : base(dependencies)
    {
    }

    /// <summary>
    /// Creates a GoogleAnalyticsConnection for the connection.
    /// </summary>
    /// <return>The GoogleAnalyticsConnection for the connection.</return>
    protected override DbConnection CreateDbConnection()
    {
      // The command below runs on this new connection before it is returned, so the data source is
      // queried each time a connection object is created.
      GoogleAnalyticsConnection dataConnection = new GoogleAnalyticsConnection(this.ConnectionString);
      using (GoogleAnalyticsCommand cmd = dataConnection.CreateCommand())
      {
        cmd.CommandText = "SELECT Value FROM sys_connection_props WHERE Name = 'Query Passthrough'";
        object val = cmd.ExecuteScalar();
        // QueryPassthrough is only set to true by an exact "true" string, in any letter case; a
        // null, DBNull or non-string value resets it to false.
        if (val != null && val != System.DBNull.Value && val is String)
        {
          if (((string)val).Equals("true", StringComparison.OrdinalIgnoreCase))
            QueryPassthrough = true;
        }
        else
        {
          QueryPassthrough = false;
        }
      }

      // The connection is returned even when passthrough was not detected; later commands use the
      // flag read here.
      return dataConnection;
    }

    /// <summary>
    /// Creates a GoogleAnalyticsDataAdapter for the connection. 
    /// </summary>
    /// <return>The GoogleAnalyticsDataAdapter for the connection.</return>
    public DbDataAdapter CreateDataAdapter()
    {
      return new GoogleAnalyticsDataAdapter();
    }
  }
}
