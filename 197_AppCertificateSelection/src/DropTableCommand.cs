/*
 * Drops a collection by building a drop command document from the parsed table name and running it
 * through ExecCmdCommand; HandleDropResult copies the success field to the output.
 */
using System;

namespace App.CertificateSelection {
    internal class DropTableCommand : MongoOperationBase, ServiceOperation, IOperationHandler {
        public string GetEmptyString() {
            string result = "";
            return result;
        }

        public void ExecuteDropTable(ExecutionContext execContext) {
            Initialize(execContext);
            ILanguageService languageService = (ILanguageService)execContext.Ow("language.service");
            OperationParams query = languageService.OT("_query");
            string tableName = query.gc("MONGODB_DROP_TABLENAME");
            if (tableName != null) {
                // Backslashes are escaped before quotes so the added escapes are not doubled; a
                // name a'b becomes a\'b inside the single-quoted string.
                tableName = tableName.Replace("\\", "\\\\").Replace("'", "\\'");
            }
            connectionParams.Nr("command", "{'drop': '" + tableName + "'}");
            execContext.Tr(new ExecCmdCommand(), connectionParams, this);
        }

        public void HandleDropResult(OperationParams result) {
            context.PL("success", result.gc("success"));
            context.ON();
        }
    }
}
