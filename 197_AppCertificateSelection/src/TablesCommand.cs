/*
 * Lists collections as tables: ExecuteTables runs a ListCollectionsCommand with itself as handler,
 * and DescribeTable outputs a given collection's name as tablename.
 */
namespace App.CertificateSelection {
    internal class TablesCommand : MongoOperationBase, ServiceOperation, IOperationHandler {
        public string GetEmptyString() {
            string result = "";
            return result;
        }

        public void ExecuteTables(ExecutionContext execContext) {
            Initialize(execContext);
            execContext.Tr(new ListCollectionsCommand(), connectionParams, this);
        }

        public void DescribeTable(OperationParams collection) {
            context.PL("tablename", collection.gc("name"));
            context.ON();
        }
    }
}
