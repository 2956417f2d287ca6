/*
 * Supplies the provider's connection for a context. When the ADO.NET connection is created, it
 * asks the driver whether query passthrough is enabled and keeps the answer in QueryPassthrough.
 * It also hands out data adapters of the driver's type.
 */
using System;
using System.Data.CData.ExcelServices;
using System.Data.Common;
using System.Text;
using EvdeFen.EntityFrameworkCore.ExcelServices.Infrastructure.Internal;
using Dto.TypeMappings;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;

namespace EvdeFen.EntityFrameworkCore.ExcelServices.Storage
{
    public class ExcelServicesRelationalConnection : RelationalConnection, IExcelServicesConnection, IDataAdapterFactory
    {
        private bool _queryPassthrough;

        /// <summary>
        /// Runs once for the type, before the first connection is created.
        /// </summary>
        static ExcelServicesRelationalConnection()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public bool QueryPassthrough
        {
            get => _queryPassthrough;
            set => _queryPassthrough = value;
        }

        public ExcelServicesRelationalConnection(RelationalConnectionDependencies dependencies) : base(dependencies)
        {
        }

        protected override DbConnection CreateDbConnection()
        {
            var connection = new ExcelServicesConnection(ConnectionString);

            using (ExcelServicesCommand accessCommand = connection.CreateCommand())
            {
                // Traced: a Value of "TRUE" or "true" sets the flag. Any other string, such as
                // "false", leaves the flag as it was. A null, DBNull or non-string result sets it
                // to false.
                accessCommand.CommandText = "SELECT Value FROM sys_connection_props WHERE Name = 'Query Passthrough'";
                object result = accessCommand.ExecuteScalar();
                if (result != null && result != DBNull.Value && result is string)
                {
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

            return connection;
        }
        
        public DbDataAdapter CreateDataAdapter()
        {
            var dataAdapter = new ExcelServicesDataAdapter();
            return dataAdapter;
        }
    }
}
