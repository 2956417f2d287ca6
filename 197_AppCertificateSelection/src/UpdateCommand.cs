/*
 * Updates documents: resolves the collection as the other write commands do, then runs an
 * UpdateOperation with the update selector and field document taken from the parsed query.
 */
namespace App.CertificateSelection {
    internal class UpdateCommand : MongoOperationBase, ServiceOperation {
        public string GetEmptyString() {
            string result = "";
            return result;
        }

        public void ExecuteUpdate(ExecutionContext execContext) {
            Initialize(execContext);
            ILanguageService languageService = (ILanguageService)execContext.Ow("language.service");
            OperationParams query = languageService.OT("_query");
            string table = query.gc("table");
            string collection = execContext.Of("collection");
            bool checkTableName;
            string selector, fields;
            if (!MongoHelper.PX(collection)) {
                table = collection;
            }
            checkTableName = MongoHelper.s(execContext.Of("checktablename"), false);
            if (checkTableName) {
                table = FindTable(table);
            }
            results.Clear();
            selector = query.gc("MONGODB_UPDATE");
            fields = query.gc("MONGODB_UPDATE_FIELDS");
            connectionParams.Nr("collection", table);
            connectionParams.Nr("selector", selector);
            connectionParams.Nr("document", fields);
            // Every matching document is updated, and no document is created when none matches.
            connectionParams.Nr("multiupdate", "true");
            connectionParams.Nr("upsert", "false");
            // No handler is passed and this class does not implement IOperationHandler, so nothing
            // in this class adds to results.
            execContext.Tr(new UpdateOperation(), connectionParams, null);
        }
    }
}
