/*
 * Inserts documents. ExecuteInsert resolves the collection, chooses which generated document text
 * to send depending on generateinsertid, and runs an InsertCommand with itself as handler.
 * HandleInsertResult adds the stored id, if any, to the output before keeping the record.
 * lastInsertId carries state between the two calls.
 */
namespace App.CertificateSelection {
    internal class InsertCommand2 : MongoOperationBase, ServiceOperation, IOperationHandler {
        private string lastInsertId;
        public string GetEmptyString() {
            string result = "";
            return result;
        }

        public void ExecuteInsert(ExecutionContext execContext) {
            Initialize(execContext);
            ILanguageService languageService = (ILanguageService)execContext.Ow("language.service");
            OperationParams query = languageService.OT("_query");
            string table = query.gc("table");
            string collection = execContext.Of("collection");
            bool checkTableName, generateId;
            string documents;
            if (!MongoHelper.PX(collection)) {
                table = collection;
            }
            checkTableName = MongoHelper.s(execContext.Of("checktablename"), false);
            if (checkTableName) {
                table = FindTable(table);
            }
            // results is cleared so only this insert's records are collected.
            results.Clear();
            // Unlike checktablename, this flag is read from connectionParams rather than from the
            // execution context.
            generateId = MongoHelper.s(connectionParams.gc("generateinsertid"), false);
            if (generateId) {
                documents = query.gc("MONGODB_INSERT_GENERATE_ID");
                this.lastInsertId = query.gc("LAST_INSERT_ID");
            }
            else {
                documents = query.gc("MONGODB_INSERT");
                // Cleared so an id from an earlier insert is not reported for this one.
                this.lastInsertId = null;
            }
            connectionParams.Nr("collection", table);
            connectionParams.Nr("documents#", documents);
            execContext.Tr(new InsertCommand(), connectionParams, this);
        }

        public void HandleInsertResult(OperationParams result) {
            RecordEntry entry = ((IRecordWrapper)result).U();
            if (!MongoHelper.PX(this.lastInsertId)) {
                // The id is normalized as bson:ObjectId whatever the column's own type.
                context.PL("_id", MongoOperationBase.NormalizeValue(this.lastInsertId, "bson:ObjectId"));
            }
            results.Add(entry);
            context.ON();
        }
    }
}
