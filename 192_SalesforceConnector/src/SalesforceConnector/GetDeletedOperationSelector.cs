/*
 * Picks and runs the operation for a GetDeleted request based on the target object.
 * ContentDocument and ContentVersion go through a direct query of IsDeleted rows, wrapped in
 * DeletedIdsOperation when the connection's UR() check passes. Every other object uses
 * GetDeletedTimeRange wrapped in DeletedIdsOperation.
 */
namespace SalesforceConnector {
    internal class GetDeletedOperationSelector : SalesforceDataLoader, IOperation {
        public void Execute(IStatementContext context) {
            context.FK(SelectOperation(context), this.requestSettings);
        }

        public string GetOperationName() {
            string text = null;
            return text;
        }

        private IOperation SelectOperation(IStatementContext context) {
            Initialize(context);
            // The object name is resolved with the same display-or-stripped naming the tables were
            // listed under, so ContentDocument is recognized either way.
            string tableName = SalesforceDataLoader.GetObjectNameFromQuery((ConnectionHandle)connectionInfo, queryDefinition, useDisplayOrStrippedNames);
            IOperation operation;
            if (IsContentTable(tableName)) {
                operation = CreateDeletedRowsOperation();
            } else {
                operation = CreateGetDeletedOperation();
            }
            return operation;
        }

        private IOperation CreateGetDeletedOperation() {
            IOperation operation = new DeletedIdsOperation(new GetDeletedTimeRange());
            return operation;
        }

        private bool IsContentTable(string tableName) {
            bool flag = DataUtils.AM(tableName, "ContentDocument") || DataUtils.AM(tableName, "ContentVersion");
            return flag;
        }

        private IOperation CreateDeletedRowsOperation() {
            IOperation operation;
            if (((ConnectionHandle)connectionInfo).UR()) {
                operation = new DeletedIdsOperation(new DeletedRowsQuery());
            } else {
                operation = new DeletedRowsQuery();
            }
            return operation;
        }
    }
}
