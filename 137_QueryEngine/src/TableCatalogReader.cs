/*
 * Lists the tables of the connection and writes one row per table with its display name, API name,
 * schema, catalog and type. Table names arrive in pages of at most 100 from ListTables requests.
 * The reader sets itself as each response's result handler, and ParseTableDescription records the
 * new names and the last name seen for the next request. Once paging stops, CreateUniqueNames
 * turns the collected names into the values output as TableName.
 */
using System;

namespace QueryEngine {
    class TableCatalogReader : IOperation, IFrameSender {
        #region Overridden
        public void CreateTable(DataConnection connection, CommandParameter statement, QueryContext context) {
            // Nothing is listed unless the IsTableType check on the execution context passes.
            if (!DbUtilities.IsTableType(context.GetExecutionContext())) {
                return;
            }

            simpleNames = connection.GetBoolOption("UseSimpleNames", false);

            int previousCount;
            // Pages are requested while the last request added names and the total is still a
            // multiple of the 100 limit. 100 and then 137 names stop after two requests; exactly
            // 200 names need a third request, which adds nothing and ends the loop.
            do {
                previousCount = tableNameMap.g();
                RequestTableNames(lastTableName, context);
            } while (tableNameMap.g() > previousCount && tableNameMap.g() % 100 == 0);

            ConnectionContext3 tableMap = DynamoDbHelper.CreateUniqueNames(tableNames);
            using (ColumnEnumerator<string> tableName = tableNames.CreateEnumerator()) {
                while (tableName.MoveNext()) {
                    string currentTableName = tableName.Current;

                    context.GetExecutionContext().bm("TableName", (string) tableMap.U(currentTableName));
                    context.GetExecutionContext().bm("other:tableApiName", (string) tableNameMap.U(currentTableName));
                    context.GetExecutionContext().bm("SchemaName", connection.GetSchemaName());
                    context.GetExecutionContext().bm("CatalogName", connection.GetCatalogName());
                    context.GetExecutionContext().bm("TableType", "TABLE");
                    context.GetExecutionContext().Ni();
                }
            }
        }
        #endregion
        #region Internal Methods
        private void RequestTableNames(string lastTableRead, QueryContext cx) {
            ExpressionBuilder payload = new ExpressionBuilder();

            // The last name read is sent as ExclusiveStartTableName, so the next page continues
            // after it.
            if (!StringUtil.wF(lastTableRead)) {
                payload.Y("/json/ExclusiveStartTableName", lastTableRead, TypeMap<TypeKind>.k);
            }
            payload.O("/json/Limit", "100");

            HttpRequest conn = DynamoDbHelper.CreateErrorHandler(cx.GetConnection());
            conn.Vs(DynamoDbHelper.ResolveEndpoint(cx.GetConnection()));
            DynamoDbHelper.SignRequest(conn, cx.GetConnection(), "post", payload.ToString(), "ListTables");

            JsonStream FromMapFields = new JsonStream(cx.GetExecutionContext());
            FromMapFields.SetPath("/json");
            FromMapFields.SetResultHandler(this);

            HttpRequestExecutor request = new HttpRequestExecutor(conn, FromMapFields);
            request.SetPayload(payload.ToString());
            request.SendRequest("POST");
        }
        #endregion
        #region Public Methods
        public void ParseTableDescription(IDocumentEditor r) {
            int i = 0;
            // Reads TableNames entries by index until an entry fails the wF check.
            while (StringUtil.wF(r.NE().Dw("TableNames", i)) == false) {
                string name = r.NE().Dw("TableNames", i);
                // The map is keyed by display name; when another table already holds the display
                // name, the raw name is used instead, and a raw name already listed is skipped.
                string evdefenName = simpleNames ? StringUtil.wc(name) : name;
                if (tableNameMap.ContainsKey(evdefenName) && !name.Equals((string) tableNameMap.U(evdefenName))) {
                    evdefenName = name;
                }
                if (!tableNameMap.ContainsKey(evdefenName)) {
                    tableNameMap.R(evdefenName, name);
                    tableNames.Add(evdefenName);
                }
                i += 1;

                // Every name read, whether kept or skipped, updates lastTableName, so the next
                // request starts after the last entry of this page.
                lastTableName = name;
            }
        }
        #endregion
        /// <summary>
        /// Maps each display name to its raw table name, while tableNames keeps the display names
        /// in the order they were found.
        /// </summary>
        private readonly ConnectionContext3 tableNameMap = new ConnectionContext3();
        private readonly ItemList<String> tableNames = new ItemList<String>();
        private String lastTableName = "";

        private bool simpleNames = false;
    }
}
