/*
 * Wraps another operation that finds deleted records and reshapes its rows into delete markers.
 * Execute first works out a timestamp column. When the query has a WHERE clause, that is the
 * validated criteria column; otherwise it is SystemModstamp if the table has it. From that column
 * it builds the DELETEBY list. The inner operation then runs with this object as listener, and
 * WriteRow emits DELETEBY plus, when enabled, the deleted date under the timestamp column's name.
 */
using System;

namespace SalesforceConnector {
    internal class DeletedIdsOperation : SalesforceDataLoader, IOperation, IBulkResultListener {
        /// <summary>
        /// Either "Id", or "Id," followed by the timestamp column, as in "Id,SystemModstamp".
        /// </summary>
        private string deleteByColumns;
        private string timestampColumn;
        private bool includeDeletedDate;
        private readonly IOperation innerOperation;

        public DeletedIdsOperation(IOperation inner) {
            innerOperation = inner;
        }

        public void Execute(IStatementContext context) {
            timestampColumn = ResolveTimestampColumn(context);
            this.deleteByColumns = (DataUtils.sg(timestampColumn) ? "Id" : ("Id," + timestampColumn));
            // A DeletedRowsQuery selects the DELETEBY columns itself through SetIdColumn, so no
            // deletedDate is copied. Other inner operations report deletedDate, which is mapped
            // onto the timestamp column when one was found.
            if (innerOperation is DeletedRowsQuery) {
                this.includeDeletedDate = false;
                ((DeletedRowsQuery)innerOperation).SetIdColumn(this.deleteByColumns);
            } else {
                this.includeDeletedDate = !DataUtils.sg(timestampColumn);
            }
            context.wS(innerOperation, requestSettings, (IBulkResultListener)this);
        }

        private string ResolveTimestampColumn(IStatementContext context) {
            Initialize(context);
            // Without a query context there is no table to check, so DELETEBY is just "Id" and no
            // date is written.
            QueryContext query = queryDefinition.da();
            string result;
            if (query != null) {
                result = (query.hc() == null ? this.FindSystemModstamp(query.hh()) : GetCriteriaColumn(query.hc(), query.hh()));
            } else {
                result = null;
            }
            return result;
        }

        private string FindSystemModstamp(EventEntity table) {
            FieldTable fields = QueryMetadata.V(connectionInfo, table);
            string result;
            if (fields.U("SystemModstamp")) {
                result = "SystemModstamp";
            } else {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// The criteria must have the GETDELETED shape checked in GetDeletedTimeRange. For an AND
        /// of two comparisons that check also requires both to name the same column, so the left
        /// comparison's column stands for both.
        /// </summary>
        private string GetCriteriaColumn(CriteriaNode criteria, EventEntity table) {
            if (criteria is LogicalCondition) {
                LogicalCondition condition = (LogicalCondition)criteria;
                GetDeletedTimeRange.ValidateGetDeletedQuery(condition, (ConnectionHandle)connectionInfo, table);
                return ((ComparisonCondition)condition.p()).p();
            } else {
                if (!(criteria is ComparisonCondition)) {
                    // Criteria that are neither a logical condition nor a single comparison are
                    // rejected with the usage message.
                    throw MessageResources.CreateException("InvalidGetDeletedQuery", "The GetDeleted query should be of the form: GETDELETED FROM TABLE WHERE [last updated column name] > DateTime AND [last updated column name] < DateTime;", new object[0]);
                }
                ComparisonCondition comparison = (ComparisonCondition)criteria;
                GetDeletedTimeRange.ValidateComparison(comparison, (ConnectionHandle)connectionInfo, table);
                return comparison.p();
            }
        }

        public string GetOperationName() {
            string text = null;
            return text;
        }

        public void WriteRow(IResultRow row) {
            serviceContext.Fj("DELETEBY", this.deleteByColumns);
            if (this.includeDeletedDate) {
                serviceContext.Fj(timestampColumn, row.RP("deletedDate"));
            }
            serviceContext.xI();
        }
    }
}
