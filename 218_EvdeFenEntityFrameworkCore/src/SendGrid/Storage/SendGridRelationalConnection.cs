/*
 * Scoped EF relational connection that creates SendGridConnection instances and records whether
 * the driver reports query passthrough. The static constructor registers the code-pages encoding
 * provider once per process. CreateDbConnection queries the driver's connection properties before
 * returning the connection, and sets QueryPassthrough from the answer. CreateDataAdapter returns a
 * new driver data adapter.
 */
using System;
using System.Data.Common;
using System.Data.CData.SendGrid;
using Annotations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace EvdeFen.EntityFrameworkCore.SendGrid.Storage
{
    public class SendGridRelationalConnection : RelationalConnection, ISendGridConnection, IPassthroughConnection
    {        
        public bool QueryPassthrough { get; set; }
        
        public SendGridRelationalConnection(RelationalConnectionDependencies dependencies)
            : base(dependencies)
        {
        }
        
        static SendGridRelationalConnection()
        {
			System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        protected override DbConnection CreateDbConnection()
        {
            var connection = new SendGridConnection(ConnectionString);
            using (SendGridCommand command = connection.CreateCommand())
            {
                // Reads the driver's own Query Passthrough setting through SQL against its
                // connection-properties table, so the flag follows whatever the connection string
                // configured.
                command.CommandText = "SELECT Value FROM sys_connection_props WHERE Name = 'Query Passthrough'";
                object value = command.ExecuteScalar();
                
                // A string equal to "true", in any letter case, sets the flag. A null or
                // non-string result sets it to false. Any other string leaves the current value as
                // it is.
                if ((value != null) && value is string)
                {
                    if (((string)value).Equals("true", StringComparison.OrdinalIgnoreCase))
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
            return new SendGridDataAdapter();
        }
    }
}
