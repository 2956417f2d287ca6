/*
 * Deletes documents. ExecuteDelete resolves the target collection, takes the delete selector from
 * the parsed query and runs a DeleteCommand with itself as handler. CollectDeletedRow appends each
 * record it is given to the shared results list, which is cleared first.
 */
namespace App.CertificateSelection {
    internal class DeleteCommand2 : MongoOperationBase, ServiceOperation, IOperationHandler {

        public string GetEmptyString() {
            string result = "";
            return result;
        }

        public void ExecuteDelete(ExecutionContext execContext) {
            Initialize(execContext);
            ILanguageService languageService = (ILanguageService)execContext.Ow("language.service");
            OperationParams query = languageService.OT("_query");
            string table = query.gc("table");
            string collection = execContext.Of("collection");
            bool checkTableName;
            string selector;
            // Unless PX rejects it, the collection setting replaces the table name parsed from the
            // query.
            if (!MongoHelper.PX(collection)) {
                table = collection;
            }
            checkTableName = MongoHelper.s(execContext.Of("checktablename"), false);
            if (checkTableName) {
                table = FindTable(table);
            }
            results.Clear();
            selector = query.gc("MONGODB_DELETE");
            connectionParams.Nr("collection", table);
            connectionParams.Nr("selector", selector);
            execContext.Tr(new DeleteCommand(), connectionParams, this);
        }

        public void CollectDeletedRow(OperationParams result) {
            // The cast throws InvalidCastException when the result is not an IRecordWrapper.
            RecordEntry entry = ((IRecordWrapper)result).U();
            results.Add(entry);
        }
    }
}
