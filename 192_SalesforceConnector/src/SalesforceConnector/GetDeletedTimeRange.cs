/*
 * Turns a GETDELETED query into a start and end date and runs a deleted-records loader for the
 * resolved object. ResolveTimeRange walks the WHERE clause through CollectBounds, which validates
 * each part and records bounds. It then fills missing bounds and enforces a 28-day window and a
 * minimum span. The static validators are shared with DeletedIdsOperation, so both accept only one
 * range comparison or an AND of two on the same column.
 */
using System;

namespace SalesforceConnector {
    internal class GetDeletedTimeRange : SalesforceDataLoader, IOperation {
        public void Execute(IStatementContext context) {
            Initialize(context);
            QueryContext query = queryDefinition.da();
            string tableName = query.B();
            string fullTableName = SalesforceDataLoader.ResolveObjectName(useDisplayOrStrippedNames, connectionInfo, tableName);
            ResolveTimeRange(query);
            this.requestSettings.FZ("objectname", fullTableName);
            this.requestSettings.FZ("enddate", endDate.jc(""));
            this.requestSettings.FZ("startdate", this.startDate.jc("yyyy-MM-dd'T'HH:mm:sszzz"));
            context.FK(new DeletedRecordsLoader(), this.requestSettings);
        }

        public string GetOperationName() {
            string text = null;
            return text;
        }

        private void ResolveTimeRange(QueryContext query) {
            // A configured HTTPTestFile turns on test mode, where a missing end date comes from
            // GetDeletedTimestamp instead of DateFormatter.p().
            bool testMode = !DataUtils.sg(connectionInfo.wP("HTTPTestFile"));
            DateFormatter testTimestamp = testMode ? DateFormatter.e(connectionInfo.wP("GetDeletedTimestamp")) : null;
            if (query != null && query.hc() != null) {
                CollectBounds(query.hc(), query.hh());
            }
            if (endDate == null) {
                endDate = (testMode ? new DateFormatter(testTimestamp.U()) : DateFormatter.p());
            }
            // A copy of endDate adjusted by G(-28). Neither bound may fall before it, which the
            // fault below describes as the last 28 days, and a missing start date defaults to it.
            DateFormatter oldestAllowed = new DateFormatter(endDate.U());
            oldestAllowed.G(-28);
            if (this.startDate == null) {
                this.startDate = oldestAllowed;
            }
            if (endDate.@do(oldestAllowed) < 0 || this.startDate.@do(oldestAllowed) < 0) {
                throw new SoapFaultException("500", "The GetDeleted operation can only get deleted data from the last 28 days.");
            }
            // When the KY() difference is under 60, the shortfall is passed to de on endDate. For
            // example, a span of 45 passes 15.
            long span = endDate.KY() - this.startDate.KY();
            if (span < 60L) {
                endDate.de(60L - span);
            }
            if (endDate == null || this.startDate == null) {
                throw new SoapFaultException("500", "The time range was not automatically resolved.");
            }
        }

        private void CollectBounds(CriteriaNode criteria, EventEntity table) {
            if (criteria is LogicalCondition) {
                LogicalCondition condition = (LogicalCondition)criteria;
                ValidateGetDeletedQuery(condition, (ConnectionHandle)connectionInfo, table);
                CollectBounds(condition.p(), table);
                CollectBounds(condition.d(), table);
            } else {
                if (!(criteria is ComparisonCondition)) {
                    throw MessageResources.CreateException("InvalidGetDeletedQuery", "The GetDeleted query should be of the form: GETDELETED FROM TABLE WHERE [last updated column name] > DateTime AND [last updated column name] < DateTime;", new object[0]);
                }
                ComparisonCondition comparison = (ComparisonCondition)criteria;
                ValidateComparison(comparison, (ConnectionHandle)connectionInfo, table);
                string op = comparison.m();
                // The comparison's value is taken as text and parsed into a date bound.
                string dateTimeString = comparison.n().hR().H(null);
                DateFormatter bound = DateFormatter.t(dateTimeString, false, true);
                // Only > and >= set the start; < and <=, the other operators ValidateComparison
                // allows, set the end. If both comparisons use the same direction, the one visited
                // second wins.
                if (op.Equals(">") || op.Equals(">=")) {
                    this.startDate = bound;
                    return;
                }
                this.endDate = bound;
            }
        }

        /// <summary>
        /// Accepts only an AND whose two sides are comparisons that each pass ValidateComparison
        /// and name the same column. An OR, or a nested logical condition, throws the usage error.
        /// </summary>
        public static void ValidateGetDeletedQuery(LogicalCondition condition, ConnectionHandle connection, EventEntity table) {
            if (condition.r() == LogicalOperator.Or || (!(condition.d() is ComparisonCondition) || !(condition.p() is ComparisonCondition))) {
                throw MessageResources.CreateException("InvalidGetDeletedQuery", "The GetDeleted query should be of the form: GETDELETED FROM TABLE WHERE [last updated column name] > DateTime AND [last updated column name] < DateTime;", new object[0]);
            }
            ComparisonCondition left = (ComparisonCondition)condition.p();
            ComparisonCondition right = (ComparisonCondition)condition.d();
            ValidateComparison(left, connection, table);
            ValidateComparison(right, connection, table);
            if (!DataUtils.AM(left.p(), right.p())) {
                throw MessageResources.CreateException("InvalidGetDeletedQuery", "The GetDeleted query should be of the form: GETDELETED FROM TABLE WHERE [last updated column name] > DateTime AND [last updated column name] < DateTime;", new object[0]);
            }
        }

        /// <summary>
        /// Valid only when q() is a FieldExpression, the operator is &lt;, &gt;, &lt;= or &gt;=,
        /// and the column from p() exists on the table.
        /// </summary>
        public static void ValidateComparison(ComparisonCondition comparison, ConnectionHandle connection, EventEntity table) {
            if (!(comparison.q() is FieldExpression) || !IsRangeOperator(comparison.m()) || !ContainsColumn(connection, table, comparison.p())) {
                throw MessageResources.CreateException("InvalidGetDeletedQuery", "The GetDeleted query should be of the form: GETDELETED FROM TABLE WHERE [last updated column name] > DateTime AND [last updated column name] < DateTime;", new object[0]);
            }
        }

        private static bool IsRangeOperator(string op) {
            bool flag = op.Equals("<") || op.Equals(">") || op.Equals("<=") || op.Equals(">=");
            return flag;
        }

        /// <summary>
        /// Checks the name with DataUtils.AM against each column listed by QueryMetadata.LL and
        /// stops at the first match.
        /// </summary>
        public static bool ContainsColumn(ConnectionHandle connection, EventEntity table, string columnName) {
            string[] columns = QueryMetadata.LL(connection, table, connection.wE());
            foreach (string column in columns) {
                if (!DataUtils.AM(columnName, column)) {
                    continue;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both stay null until the query or ResolveTimeRange's defaults set them, and nothing
        /// clears them between calls to Execute.
        /// </summary>
        private DateFormatter endDate = null;

        private DateFormatter startDate = null;
    }
}
