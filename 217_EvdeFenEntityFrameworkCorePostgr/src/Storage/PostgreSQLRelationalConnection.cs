/*
 * Wraps PostgreSQLConnection as EF Core's relational connection. When the DbConnection is created
 * it reads the driver's Query Passthrough connection property into QueryPassthrough, which
 * PostgreSQLRelationalCommand checks to decide what command text to send. It also hands out
 * PostgreSQL data adapters.
 */
using System;
using System.Data.Common;
using Microsoft.EntityFrameworkCore.Storage;
using System.Data.CData.PostgreSQL;
using System.Text;
using EvdeFen.EntityFrameworkCore.Storage;
namespace EvdeFen.EntityFrameworkCore.PostgreSQL.Storage
{
    public class PostgreSQLRelationalConnection : RelationalConnection, IPostgreSQLConnection, ICDataConnection
    {
        private bool _querypassthrough = false;

        /// <summary>
        /// The static constructor registers code-page encodings once, before any instance of this
        /// type is used.
        /// </summary>
        static PostgreSQLRelationalConnection() {
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        public PostgreSQLRelationalConnection(RelationalConnectionDependencies dependencies) : base(dependencies)
        {
        }

        public bool QueryPassthrough { 
            get
            {
                return _querypassthrough;
            }
            set
            {
                _querypassthrough = value;
            }
        }

        /// <summary>
        /// QueryPassthrough is set here as a side effect, so its value reflects the most recently
        /// created DbConnection.
        /// </summary>
        protected override DbConnection CreateDbConnection()
        {
            PostgreSQLConnection connection = new PostgreSQLConnection(ConnectionString);
            using (var command = connection.CreateCommand()) {
                command.CommandText = "SELECT Value FROM sys_connection_props WHERE Name = 'Query Passthrough'";
                object val = command.ExecuteScalar();
                // A string equal to true, ignoring case, turns passthrough on; a null, DBNull or
                // non-string value turns it off.
                if (val != null && val != DBNull.Value && val is string) {
                    if (((string)val).Equals("true", StringComparison.OrdinalIgnoreCase)) {
                        QueryPassthrough = true;
                    }
                }
                else {
                    QueryPassthrough = false;
                }
            }
            return connection;
        }

        /// <summary>
        /// Returns a new, unconfigured PostgreSQLDataAdapter.
        /// </summary>
        public DbDataAdapter CreateDataAdapter()
        {
            return new PostgreSQLDataAdapter();
        }
    }
}
