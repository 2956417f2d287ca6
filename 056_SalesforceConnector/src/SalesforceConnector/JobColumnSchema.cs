/*
 * Supplies the column layout for job results: five columns when the connection's usebulkapi
 * setting is true, otherwise two. SetConnection must run before GetColumnSchema, which reads that
 * setting through the stored connection.
 */
using SalesforceConnector;

namespace SalesforceConnector
{
    internal sealed class JobColumnSchema : ProviderOperationBase, IConnectionAware
    {
        public ColumnDescriptor[] GetColumnSchema()
        {
            // A missing usebulkapi setting reads as false, which gives the two-column layout.
            if (((ISettingsReader)this.connection).Yh("usebulkapi", false))
            {
                return JobColumnSchema.BulkApiColumns;
            }
            return JobColumnSchema.SoapColumns;
        }

        public void SetConnection(IConnection connection)
        {
            this.connection = connection;
        }

        public IConnection GetConnection()
        {
            IConnection current = this.connection;
            return current;
        }

        /// <summary>
        /// Both layouts are shared static arrays returned as they are, so a caller that edits one
        /// changes it for every later call.
        /// </summary>
        private static ColumnDescriptor[] BulkApiColumns = new ColumnDescriptor[]
        {
            new ColumnDescriptor("AffectedRows", 16, 255),
            new ColumnDescriptor("BatchId", 16, 30),
            new ColumnDescriptor("JobId", 16, 30),
            new ColumnDescriptor("TableName", 16, 255),
            new ColumnDescriptor("Id", 16, 255)
        };

        private static ColumnDescriptor[] SoapColumns = new ColumnDescriptor[]
        {
            new ColumnDescriptor("Status", 16, 30),
            new ColumnDescriptor("Id", 16, 30)
        };

        private IConnection connection;
    }
}
