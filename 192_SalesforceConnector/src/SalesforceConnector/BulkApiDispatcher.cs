/*
 * Picks how a bulk command runs on a Salesforce connection. A command whose text already has
 * stored batch info gets a fixed status code after L() or t(). Otherwise a table that passes the
 * bulk API support check goes through the base executor after p() or L(). Every other case falls
 * to RunStandard, which pairs t() with the base call.
 */
namespace SalesforceConnector {
    internal sealed class BulkApiDispatcher : ExecutorBaseCommand {
        public BulkApiDispatcher() : base(ExecutorBaseCommand.G) {
        }

        public override int ExecuteCommand(ConnectionSettings settings, StatementInfo statement) {
            ConnectionHandle connection = (ConnectionHandle)settings;
            if (connection.ES("", false)) {
                int result = RunStandard(settings, statement);
                return result;
            } else {
                CommandInfo command = statement.PP();
                string commandText = command.J();
                // Batch info is looked up under a key derived from the command text. A
                // SoapFaultException in this block is swallowed, so the command goes on to the
                // bulk support check below instead of failing.
                if (BatchQueryKeys.HasBatchInfo(connection, BatchQueryKeys.GetBatchKeyFor(commandText))) {
                    try {
                        if (BatchQueryKeys.IsParallelMode(connection, commandText)) {
                            L();
                            return ExecutorBaseCommand.U;
                        }
                        t();
                        return ExecutorBaseCommand.G;
                    } catch (SoapFaultException) {
                    }
                }
                if (command.t().d() != null && connection.ES("", false)) {
                    // bulkSupported starts true, so a SOAP fault from the support check leaves the
                    // bulk route open rather than forcing the standard path.
                    bool bulkSupported = true;
                    try {
                        string tableName = command.t().d().B();
                        bulkSupported = SalesforceDataLoader.CheckBulkApiSupport(connection, tableName);
                    } catch (SoapFaultException) {
                    }
                    if (bulkSupported) {
                        // Anything other than a SELECT takes the bulk route without further
                        // checks; only SELECTs depend on the configured BulkAPIVersion.
                        if (command.t().G() != OperationKind.Select) {
                            this.p();
                            return base.ExecuteCommand(settings, statement);
                        }
                        // "v1" is passed as AL's second argument and then compared through AM. A
                        // SELECT that fails that comparison falls through to RunStandard.
                        string bulkApiVersion = DataUtils.AL(settings.wP("BulkAPIVersion"), "v1");
                        if (DataUtils.AM(bulkApiVersion, "v1")) {
                            L();
                            return base.ExecuteCommand(settings, statement);
                        }
                    }
                }
                int standardResult = RunStandard(settings, statement);
                return standardResult;
            }
        }

        private int RunStandard(ConnectionSettings settings, StatementInfo statement) {
            t();
            int result = base.ExecuteCommand(settings, statement);
            return result;
        }
    }
}
