/*
 * A scoped relational connection that creates SquareConnection instances and records whether query
 * passthrough is on. When it creates the underlying connection, it queries the driver's connection
 * properties and sets QueryPassthrough from the result. CreateDataAdapter returns a
 * SquareDataAdapter.
 */
using System;
using System.Data.CData.Square;
using System.Data.Common;
using System.Text;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using ScaffoldingBase;

namespace EvdeFen.EntityFrameworkCore.Square.Storage
{
    public class SquareRelationalConnection
        : RelationalConnection,
            ISquareConnection,
            IQueryPassthroughConnection
    {
        private bool queryPassthrough;

        /// <summary>
        /// Runs once for the type, before its first use, so code-page encodings are available to
        /// every connection.
        /// </summary>
        static SquareRelationalConnection()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public bool QueryPassthrough
        {
            get => queryPassthrough;
            set => queryPassthrough = value;
        }

        public SquareRelationalConnection(RelationalConnectionDependencies dependencies)
            : base(dependencies)
        {
        }

        /// <summary>
        /// Runs the properties query on the new connection before returning it, so QueryPassthrough
        /// reflects the current connection string.
        /// </summary>
        protected override DbConnection CreateDbConnection()
        {
            var connection = new SquareConnection(ConnectionString);
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT Value FROM sys_connection_props WHERE Name = 'Query Passthrough'";
                var property = command.ExecuteScalar();

                // A string equal to "true" in any letter case, such as "TRUE", sets the flag. A
                // null, DBNull or non-string result clears it. Any other string leaves it
                // unchanged.
                if (property != null && property != DBNull.Value && property is string)
                {
                    if (((string)property).Equals("true", StringComparison.OrdinalIgnoreCase))
                    {
                        QueryPassthrough = true;
                    }
                }
                else
                {
                    QueryPassthrough = false;
                }
            }

            return connection;
        }

        public DbDataAdapter CreateDataAdapter()
        {
            return new SquareDataAdapter();
        }
    }
}
