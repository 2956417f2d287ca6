/*
 * Reads rows flagged IsDeleted directly from the object and writes every column of every returned
 * row. BuildQuery fills the template with the id column list and the resolved object name, then
 * attaches the request's WHERE criteria. Execute runs the query through the connection and closes
 * the cursor whether or not it succeeded. SetIdColumn must be called before Execute to change the
 * selected columns from the default "Id".
 */
using System;

namespace SalesforceConnector {
    internal class DeletedRowsQuery : SalesforceDataLoader, IOperation {
        public void Execute(IStatementContext context) {
            Initialize(context);
            QueryDefinition query = BuildQuery();
            QueryCursor cursor = null;
            try {
                cursor = ((ConnectionHandle)connectionInfo).wK().gM(new BatchQueryCall(connectionInfo, new CommandInfo(query, 1)), new QueryParameters(), 0);
                WriteRows(context, cursor);
            } catch (Exception ex) {
                // Any failure, including one raised while writing rows, surfaces as a SOAP fault
                // with code "500" that wraps the original exception.
                throw new SoapFaultException("500", DataUtils.vg(ex), ex);
            } finally {
                if (cursor != null) {
                    try {
                        // Errors while closing are ignored so they cannot replace the result or
                        // the fault already under way.
                        cursor.KQ();
                    } catch (Exception) {
                        //ignored
                    }
                }
            }
        }

        public void SetIdColumn(string columns) {
            idColumns = columns;
        }

        private QueryDefinition BuildQuery() {
            QueryContext queryContext = queryDefinition.da();
            string tableName = queryContext.B();
            string template = QueryTemplate;
            object[] args = new object[2];
            args[0] = idColumns;
            // For example, idColumns "Id,SystemModstamp" makes the text "SELECT Id,SystemModstamp
            // FROM <object> WHERE IsDeleted = true".
            args[1] = SalesforceDataLoader.ResolveObjectName(useDisplayOrStrippedNames, connectionInfo, tableName);
            QueryDefinition query = QueryDefinition.V(DataUtils.TS(template, args));
            CriteriaNode criteria = queryDefinition.da().hc();
            if (criteria != null) {
                query.d().Ia(criteria);
            }
            return query;
        }

        private void WriteRows(IStatementContext context, QueryCursor cursor) {
            FieldDescriptor2[] columns = cursor.Ku();
            while (cursor.KT()) {
                for (int i = 0; i < columns.Length; i++) {
                    // Null cell values stay null instead of becoming strings.
                    context.Fj(columns[i].A(), (cursor.wE(i) == null) ? null : cursor.wE(i).ToString());
                }
                context.xI();
            }
        }

        public string GetOperationName() {
            string text = null;
            return text;
        }

        private static readonly string QueryTemplate = "SELECT {0} FROM {1} WHERE IsDeleted = true";

        private string idColumns = "Id";
    }
}
