/*
 * EF Core relational connection for the XML provider. It creates a CData XMLConnection from the
 * configured connection string and, while doing so, reads the driver's 'Query Passthrough'
 * property into QueryPassthrough. The static constructor registers code-page encodings once,
 * before any instance exists. The class also supplies a data adapter for callers that need one.
 */
using System;
using System.Data.Common;
using System.Data.CData.XML;
using System.Text;
using Annotations;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Diagnostics.Internal;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Internal;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore.Update;
using System.Data.CData.Common;
using EvdeFen.EntityFrameworkCore.Storage;
using EvdeFen.EntityFrameworkCore.XML.Storage.Internal;

namespace EvdeFen.EntityFrameworkCore.XML.Storage
{
    public class XMLRelationalConnection : RelationalConnection, IXMLConnection, IQueryPassthroughConnection
    {

        static XMLRelationalConnection()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public bool QueryPassthrough { get; set; }

        public XMLRelationalConnection(RelationalConnectionDependencies dependencies)
            : base(dependencies)
        {
        }

        protected override DbConnection CreateDbConnection()
        {
            var connection = new System.Data.CData.XML.XMLConnection(this.ConnectionString);
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = "SELECT Value FROM sys_connection_props WHERE Name = 'Query Passthrough'";
                // Queries the driver's own property table through the connection just created.
                var value = cmd.ExecuteScalar();
                // Only a string equal to "true", ignoring case, sets the flag. Any other string
                // leaves the flag as it was, while null or DBNull clears it.
                if (value != null && value != System.DBNull.Value && value is string)
                {
                    if (((string)value).Equals("true", StringComparison.OrdinalIgnoreCase))
                        this.QueryPassthrough = true;
                }
                else
                    this.QueryPassthrough = false;
            }
            return connection;
        }

        public DbDataAdapter CreateDataAdapter()
        {
            return new System.Data.CData.XML.XMLDataAdapter();
        }

    }
}
