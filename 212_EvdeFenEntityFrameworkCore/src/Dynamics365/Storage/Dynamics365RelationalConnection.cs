using System.Data.CData.Dynamics365;
using System.Data.Common;
using System.Text;
using EvdeFen.EntityFrameworkCore.Dynamics365.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;

namespace EvdeFen.EntityFrameworkCore.Dynamics365.Storage
{
    ///<inheritdoc />
    public class Dynamics365RelationalConnection : RelationalConnection, IDynamics365Connection
    {
        /// <inheritdoc />
        public Dynamics365RelationalConnection(RelationalConnectionDependencies dependencies)
            : base(dependencies)
        {
        }

        static Dynamics365RelationalConnection()
        {
            // Runs once per process before the first connection is created, so the code-page
            // encodings are available to the driver.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <inheritdoc />
        protected override DbConnection CreateDbConnection()
        {
            // Each new underlying connection queries the driver once for its Query Passthrough
            // property.
            var Dynamics365Connection = new Dynamics365Connection(ConnectionString);

            using (var cmd = Dynamics365Connection.CreateCommand())
            {
                cmd.CommandText = "SELECT Value FROM sys_connection_props WHERE Name = 'Query Passthrough'";
                var value = cmd.ExecuteScalar();

                // Only a string equal to "true", ignoring case, enables passthrough.
                if (value != null && value != System.DBNull.Value && value is string)
                {
                    if (((string)value).Equals("true", System.StringComparison.OrdinalIgnoreCase))
                    {
                        QueryPassthrough = true;
                    }
                }
                else
                {
                    // A null, DBNull or non-string result switches passthrough off; a string other
                    // than "true" leaves the current value as it was.
                    QueryPassthrough = false;
                }
            }

            return Dynamics365Connection;
        }

        /// <summary>
        /// Specifies if Cloud-specific SQL queries get executed through EF or if they run as-is.
        /// <remarks>
        /// Set to true to avoid EF generating the SQL query for you.
        /// This should better support native queries that are not supported through EF LINQ parsing.
        /// </remarks>
        /// </summary>
        public bool QueryPassthrough { get; set; } = false;

        /// <summary>
        /// Creates a provider-type DataAdapter.
        /// </summary>
        public System.Data.Common.DbDataAdapter CreateDataAdapter()
        {
            return new Dynamics365DataAdapter();
        }
    }
}
