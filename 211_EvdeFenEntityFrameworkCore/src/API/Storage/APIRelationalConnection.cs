/*
 * Supplies the relational connection that EF Core uses for this provider, creating an
 * APIConnection from the configured connection string. While the connection is being created, it
 * queries its own sys_connection_props table for the Query Passthrough setting and records the
 * result in QueryPassthrough, which is exposed through IQueryPassthroughConnection. A static
 * constructor registers code page encodings before any instance is built.
 */
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.EntityFrameworkCore.Storage;
using System.Data.CData.API;
using Annotations;

[assembly: InternalsVisibleTo("CData.EntityFrameworkCore.API.Design")]

namespace EvdeFen.EntityFrameworkCore.API.Storage
{
    public class APIRelationalConnection : RelationalConnection, IAPIConnection, IQueryPassthroughConnection
    {
        /// <summary>
        /// Runs once for the type, before the first instance, so that code page encodings can be
        /// resolved through Encoding.GetEncoding anywhere in the process.
        /// </summary>
        static APIRelationalConnection()
        {
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }
        public bool QueryPassthrough { get; set; } = false;    

        public APIRelationalConnection(RelationalConnectionDependencies dependencies) : base(dependencies)
        {
        }

        protected override DbConnection CreateDbConnection()
        {
            APIConnection conn = new APIConnection(ConnectionString);

            using (APICommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT Value FROM sys_connection_props WHERE Name = 'Query Passthrough'";
                // Example: a value of "TRUE" sets the flag; a null, DBNull or non-string result
                // resets it to false, while any other string leaves it as it was.
                var queryPassthrough = cmd.ExecuteScalar();
                if (queryPassthrough != null && queryPassthrough != DBNull.Value && queryPassthrough is string) {
                    if (((string)queryPassthrough).Equals("true", StringComparison.OrdinalIgnoreCase))
                    { 
                        QueryPassthrough = true; 
                    }
                } else {
                    QueryPassthrough = false;
                }
                
            }
            return conn;
        }

        public DbDataAdapter CreateDataAdapter()
        {
            return new APIDataAdapter();
        }
    }
}
