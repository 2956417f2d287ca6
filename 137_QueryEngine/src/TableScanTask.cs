/*
 * Scans one segment of a table with Scan requests and streams the items to the document editor.
 * WriteReport installs the expression values and then runs one page, or every remaining page when
 * continueScan is false. Each page runs through a RetryingExecutor that is given this task, and
 * Execute sends one page. ScanPage clears startKey before each request and refills it from the
 * LastEvaluatedKey fields named in keyTypes, so startKey holds the resume point between pages.
 * Callers can read and set startKey to pass a scan position from one task to another.
 */
using System;
using System.Collections;

namespace QueryEngine {
    internal sealed class TableScanTask : IStatementExecutor, IReportWriter {
        /// <summary>
        /// totalSegments starts at the connection's thread count and resultLimit at its page size.
        /// </summary>
        public TableScanTask(DataConnection conn, SyncHashtable<string, JsonColumnList<string>> realMap, ConnectionContext3 pvtList, NestedTableName tbl) { connection = conn; keyTypes = realMap; attributes = pvtList; table = tbl; totalSegments = DynamoDbHelper.GetMaxThreads(connection); resultLimit = DynamoDbHelper.GetPageSize(connection); }
        public void SetFilter(IPageListener listener) { filter = listener; }
        public void SetSortOrder(IWriteCallback callback) { responseHandler = callback; }
        public void SetExpressionValues(System.Collections.Hashtable values) { expressionValues = values; }
        public void SetSegment(int value) { segment = value; }
        public void SetTotalSegments(int value) { totalSegments = value; }
        public void SetContinueScan(bool value) { continueScan = value; }
        public string GetLastKey() { return startKey; }
        public void SetLastKey(string value) { startKey = value; }
        public void SetPageLimit(int value) { resultLimit = value; }
        public void SetTableName(string value) { tableName = value; }

        public void WriteReport(IDocumentEditor vwVar) {
            editor = vwVar;

            if (expressionValues != null) {
                editor.NE().Gc(true);
                editor.NE().Gf(expressionValues);
            }
            RunRequest();

            // With continueScan false, a new page is requested each time startKey passes the !wF
            // check after a request.
            if (!continueScan) {
                while (StringUtil.wF(startKey) == false) {
                    RunRequest();
                }
            }
        }
        /// <summary>
        /// CdcExceptions pass through unchanged. Any other failure, and the first retry error, are
        /// wrapped in a CdcException with code "DynamoDBScan".
        /// </summary>
        private void RunRequest() {
            RetryingExecutor request = new RetryingExecutor(connection, this);
            try {
                request.Execute();
            } catch (CdcException gns) {
                throw gns;
            } catch (System.Exception e) {
                throw new CdcException("DynamoDBScan", StringUtil.jE(e));
            }

            ItemList<FilterClause> tmp = request.GetRetryErrors();
            if (tmp.CountItems() > 0) {
                throw new CdcException("DynamoDBScan", StringUtil.jE(tmp.GetAt(0)));
            }
        }

        private void ScanPage() {
            ExpressionBuilder payload = new ExpressionBuilder();
            payload.Y("/json/TableName", table.GetApiName(), TypeMap<TypeKind>.k);
            payload.O("/json/Segment", global::System.String.Empty + segment);
            payload.O("/json/TotalSegments", global::System.String.Empty + totalSegments);

            if (StringUtil.wF(startKey) == false) {
                payload.O("/json/ExclusiveStartKey", startKey);
            }

            // -1 is the default value for resultLimit (not set).
            // 0 is not allowed.
            if (resultLimit > 0) {
                payload.O("/json/Limit", global::System.String.Empty + resultLimit);
            }

            payload.O("/json/ConsistentRead", StringUtil.mr(DynamoDbHelper.UseConsistentReads(connection)).ToLower());

            HttpRequest conn = DynamoDbHelper.CreateErrorHandler(connection);
            conn.eV(conn.x() + global::System.String.Empty + segment);
            conn.Vs(DynamoDbHelper.ResolveEndpoint(connection));
            DynamoDbHelper.SignRequest(conn, connection, "post", payload.ToString(), "Scan");

            JsonItemWriter nep = new JsonItemWriter(editor);
            nep.Start();
            nep.SetAtRoot(DynamoDbHelper.FlattenObjects(connection));
            nep.SetMaxDepth(DynamoDbHelper.GetFlattenArrays(connection));
            nep.SetSeparator(DynamoDbHelper.GetSeparatorChar(connection));
            nep.SetAttributes(attributes);
            nep.SetPrefix(table.GetPathExpression());
            nep.SetListener(filter);
            nep.SetPathHandler(responseHandler);
            nep.SetCustomName(tableName);

            // Maps each key attribute's LastEvaluatedKey field to a $json field. A key id of type
            // S maps json.LastEvaluatedKey.id.S to $json.id.S, and the captured values form the
            // next ExclusiveStartKey.
            ConnectionContext3 hej = new ConnectionContext3();
            KeyEnumerator Cg = keyTypes.GetKeySnapshot();
            while (Cg.NN()) {
                string tbl = (string)Cg.NP();
                JsonColumnList<string> map = keyTypes.Get(tbl);
                string ddbType = map.Ph(0);
                SqlBuilder ret = new SqlBuilder().Py("json").Py(".").Py("LastEvaluatedKey").Py(".").Py(tbl).Py(".").Py(ddbType);
                SqlBuilder vu = new SqlBuilder().Py("$json").Py(".").Py(tbl).Py(".").Py(ddbType);
                hej.R(ret.ToString(), vu.ToString());
            }
            nep.SetNameMap(hej);

            // Cleared before sending, so a page whose response yields no key fields leaves
            // startKey null.
            startKey = null;

            HttpRequestExecutor request = new HttpRequestExecutor(conn, nep);
            request.SetPayload(payload.ToString());
            request.SendRequest("POST");

            // The captured key fields are gathered into one document, and that document becomes
            // startKey only when its text is non-empty.
            ExpressionBuilder lO = new ExpressionBuilder();
            lO.M(false);
            Cg = nep.GetResultAttributes().e();
            while (Cg.NN()) {
                string key = (string)Cg.NP();
                lO.Y(key, (string)nep.GetResultAttributes().U(key), TypeMap<TypeKind>.k);
            }

            if (lO.ToString().Length > 0) {
                startKey = lO.ToString();
            }
        }
        public void Execute() {
            ScanPage();
        }
        /// <summary>
        /// Query and GetReport return null; this task's rows go through the JsonItemWriter built on
        /// the editor.
        /// </summary>
        public ItemList<IDocumentNode> Query() {
            ItemList<IDocumentNode> U = null;
            return U;
        }
        public string GetReport() {
            string U = null;
            return U;
        }
        private readonly DataConnection connection;
        private int segment = 0;
        private int totalSegments;
        private int resultLimit = -1;

        /// <summary>
        /// Resume point as a document of key fields. It is null before the first page unless
        /// SetLastKey set it, and after a page that returned no key fields.
        /// </summary>
        private string startKey = null;
        private bool continueScan = false;

        private readonly ConnectionContext3 attributes;
        private readonly SyncHashtable<String, JsonColumnList<String>> keyTypes;
        private readonly NestedTableName table;

        private IDocumentEditor editor;

        private System.Collections.Hashtable expressionValues = null;
        private IPageListener filter = null;

        private IWriteCallback responseHandler = null;

        private string tableName = null;
    }
}
