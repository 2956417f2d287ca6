/*
 * Executes a SELECT against one table and writes the rows into the execution context. A count()
 * select is answered from the table's item count without scanning. Otherwise a ProjectionBuilder
 * picks the requested items and aliases, and the read runs either as a parallel segmented scan
 * through StateTableRunner or as a single ExecuteStatement request. For the single request, paging
 * state travels in the next-rows link as 'token|statement'. SendStatement writes that link after
 * each page and CreateTable reads it on the next call; pvtName and nextOption are set in
 * CreateTable before SendStatement reads them.
 */
using System;

namespace QueryEngine {
    internal class StatementExecutor3 : IOperation {
        #region Overridden
        public void CreateTable(DataConnection connection, CommandParameter statement, QueryContext context) {
            pvtName = new NestedTableName(connection).Parse(statement.U().A());

            #region Request for Metadata and Data (Read Query)
            if (statement.S().fJ().A(0) is AggregateTerm) {
                String fn = statement.S().fJ().A(0).e();
                String name = statement.S().fJ().A(0).n();
                // count() produces one row holding the described item count as text under the
                // select item's name, and the method returns without a scan.
                if (StringUtil.Ay(fn, "count")) {
                    TableDescriber describer = new TableDescriber();
                    describer.DescribeTable(context, pvtName.GetApiName());
                    context.GetExecutionContext().bm(name, global::System.String.Empty + describer.GetItemCount());
                    context.GetExecutionContext().Ni();
                    return;
                } else if (StringUtil.Ay(fn, "document")) {
                    // For document(), nextOption is later passed on as the custom name to the JSON
                    // writer or to the scan tasks.
                    nextOption = StringUtil.AS(name, fn);
                }
            }

            ColumnMetadataCollection list = DbUtilities.GetTableByName(connection, statement.S().A());
            SchemaReader read = null;
            String scanStmt;

            // A parallel scan is used only when more than one thread is configured,
            // statement.U().fw() is null and the table name has no path expression.
            bool useParallelScan = DynamoDbHelper.GetMaxThreads(connection) > 1 && statement.U().fw() == null && pvtName.GetPathExpression() == null;

            ProjectionBuilder fMapping = new ProjectionBuilder(connection, statement);
            fMapping.SetPrefix(pvtName.GetValueExpression());
            fMapping.SetSimpleNames(useParallelScan);
            fMapping.Build();

            if (useParallelScan) {
                StateTableRunner runner = new StateTableRunner(context, list, fMapping.GetAliasMap(), pvtName);
                runner.SetTableName(nextOption);
                runner.Run();
                return;
            }

            if (!context.HasNextRows()) {
                NodeList<Expression> sLocal = statement.S().fJ();
                CommandParameter statementCopy = (CommandParameter)statement.fq();
                DynamoDbHelper.ConvertAndWrite(connection, list, statementCopy);
                // The copy's select list is replaced by the projection items. The items are sorted
                // by name only when the connection has test-file settings.
                statementCopy.U().KX(fMapping.GetItems(DynamoDbHelper.HasTestFileSettings(connection)));

                scanStmt = DynamoDbHelper.RunExpression(statementCopy, list);
                // A SchemaReader collects column names from the results only for flexible-schema
                // connections and when the nextOption check holds.
                if (DynamoDbHelper.IsFlexibleSchema(connection) && StringUtil.wF(nextOption)) {
                    read = new SchemaReader(context.GetExecutionContext(), pvtName.GetOriginalName(), !StringUtil.wF(pvtName.GetValueExpression()));
                    read.AddColumns(list);
                    read.CollectColumnNames(sLocal);
                }
            } else {
                // A later page reuses the stored statement. For the link 'abc|SELECT ...' the
                // statement is 'SELECT ...', and SendStatement sends 'abc' as NextToken, split at
                // the first '|'.
                scanStmt = context.GetNextRowsLink().Substring(context.GetNextRowsLink().IndexOf("|") + 1);
            }

            SendStatement(context, scanStmt, fMapping.GetAliasMap(), read);
            #endregion
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Sends the statement as an ExecuteStatement request and streams the response rows into
        /// the execution context under the given aliases. The name map captures the response's
        /// NextToken.
        /// </summary>
        private void SendStatement(QueryContext executeContext, String truth, ConnectionContext3 columnMapping, SchemaReader paging) {
            ExpressionBuilder payload = new ExpressionBuilder();
            payload.Y("/json/Statement", truth, TypeMap<TypeKind>.k);
            if (executeContext.HasNextRows()) {
                payload.Y("/json/NextToken", executeContext.GetNextRowsLink().Substring(0, executeContext.GetNextRowsLink().IndexOf("|")), TypeMap<TypeKind>.k);
            }
            
            HttpRequest conn = DynamoDbHelper.CreateErrorHandler(executeContext.GetConnection());
            conn.Vs(DynamoDbHelper.ResolveEndpoint(executeContext.GetConnection()));
            DynamoDbHelper.SignRequest(conn, executeContext.GetConnection(), "post", payload.ToString(), "ExecuteStatement");

            JsonItemWriter nep = new JsonItemWriter(executeContext.GetExecutionContext());
            nep.Start();
            nep.SetAtRoot(DynamoDbHelper.FlattenObjects(executeContext.GetConnection()));
            nep.SetSeparator(DynamoDbHelper.GetSeparatorChar(executeContext.GetConnection()));
            nep.SetAttributes(columnMapping);
            nep.SetPrefix(pvtName.GetPathExpression());
            nep.SetMaxDepth(DynamoDbHelper.GetFlattenArrays(executeContext.GetConnection()));
            nep.SetPathHandler(paging);
            nep.SetListener(paging);
            nep.SetCustomName(nextOption);

            ConnectionContext3 hej = new ConnectionContext3();
            hej.R("json.NextToken", "NextToken");
            nep.SetNameMap(hej);
            
            HttpRequestExecutor request = new HttpRequestExecutor(conn, nep);
            request.SetPayload(payload.ToString());
            request.SendRequest("POST");

            // The schema is built only after the whole response has been read.
            if (paging != null) {
                paging.BuildSchema();
            }

            String val_nextOption = (String)nep.GetResultAttributes().U("NextToken");
            // A returned NextToken is stored together with the statement as 'token|statement' for
            // the next call.
            if (!StringUtil.wF(val_nextOption)) {
                executeContext.GetPageProvider().of(val_nextOption + "|" + truth);
            }
        }
        #endregion

        private NestedTableName pvtName;
        private String nextOption = null;
    }
}
