/*
 * Lists calculated fields with their formulas, either for the one table named in the query's
 * TableName criteria or for every table in the connection's catalog and schema. For each table,
 * the connection's _skipformulafields setting is "false" while the field metadata is loaded and
 * "true" afterward.
 */
namespace SalesforceConnector {
    internal class FormulaFieldsReader : IOperation {
        public void Execute(IStatementContext context) {
            QueryDefinition query = (QueryDefinition)context.DZ("query");
            ConnectionHandle connection = (ConnectionHandle)context.DZ("connection");
            string tableName = QueryMetadata.uB(query.s().hc(), "TableName");
            if (tableName != null) {
                WriteFormulaFields(connection, context, tableName);
            } else {
                TableCollection tables = connection.U(connection.KZ(), connection.wS(), null);
                ObjectMetadata[] tableList = tables.L();
                foreach (ObjectMetadata table in tableList) {
                    WriteFormulaFields(connection, context, table.V());
                }
            }
        }

        private static void WriteFormulaFields(ConnectionHandle connection, IStatementContext context, string tableName) {
            try {
                connection.jZ("_skipformulafields", "false");
                FieldTable fields = QueryMetadata.n(context, tableName);
                WriteCalculatedFields(context, fields);
            } finally {
                // Restored in finally so a failed lookup does not leave the setting at "false" for
                // later metadata calls.
                connection.jZ("_skipformulafields", "true");
            }
        }

        private static void WriteCalculatedFields(IStatementContext context, FieldTable fields) {
            FieldDescriptor2[] columns = fields.p();
            foreach (FieldDescriptor2 field in columns) {
                // Non-calculated fields are skipped. Each calculated one yields its table, column
                // and calculatedformula text.
                if (!DataUtils.Ar(field.Il("calculated"), false)) {
                    continue;
                }
                context.Fj("TableName", field.y());
                context.Fj("ColumnName", field.A());
                context.Fj("Formula", field.Il("calculatedformula"));
                context.xI();
            }
        }

        public string GetOperationName() {
            string text = null;
            return text;
        }
    }
}
