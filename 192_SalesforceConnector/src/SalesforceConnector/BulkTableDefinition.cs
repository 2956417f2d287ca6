/*
 * Supplies the result columns for bulk table operations. It picks the job-tracking set
 * (AffectedRows, BatchId, JobId, TableName, Id) when the stored connection's usebulkapi option is
 * on, and a Status/Id pair otherwise. SetConnection must run before GetColumns, because the choice
 * reads that stored connection.
 */
namespace SalesforceConnector {
    internal sealed class BulkTableDefinition : BulkTableBase, IBulkTableSource {
        /// <summary>
        /// Both column arrays are static and are returned directly, so every instance and caller
        /// gets the same array objects.
        /// </summary>
        private static FieldDescriptor2[] BulkColumns = new FieldDescriptor2[] {new FieldDescriptor2("AffectedRows", 16, 255), new FieldDescriptor2("BatchId", 16, 30), new FieldDescriptor2("JobId", 16, 30), new FieldDescriptor2("TableName", 16, 255), new FieldDescriptor2("Id", 16, 255)};
        private static FieldDescriptor2[] StandardColumns = new FieldDescriptor2[] {new FieldDescriptor2("Status", 16, 30), new FieldDescriptor2("Id", 16, 30)};
        private ConnectionSettings connection = null;

        public FieldDescriptor2[] GetColumns() {
            if (((ConfigReader)connection).ES("usebulkapi", false)) {
                return BulkColumns;
            } else {
                return StandardColumns;
            }
        }

        public void SetConnection(ConnectionSettings settings) {
            this.connection = settings;
        }

        public ConnectionSettings GetConnection() {
            ConnectionSettings settings = this.connection;
            return settings;
        }
    }
}
