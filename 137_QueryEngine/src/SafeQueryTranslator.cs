/*
 * Extends the base validator by building a translator for a single-table statement. The translator
 * is consulted whenever the base asks whether a filter, order item or aggregate column is allowed.
 * When no translator exists, every check falls back to the base class. A rejected filter turns the
 * translator's Client-level items into recorded errors.
 */
namespace QueryEngine {
    internal abstract class SafeQueryTranslator : QueryValidator {
        protected internal DataReader2 translator;
        protected internal ColumnMetadataCollection metadataProvider;
        protected internal System.Exception pendingError;
        public override ITransactionState ValidateRequest(DbRequest request) {
            // Locking the instance makes validations on the same object run one at a time. The
            // resets clear any translator or error left by a previous request.
            lock (this) {
                pendingError = null;
                translator = null;
                metadataProvider = null;
                ITransactionState state = base.ValidateRequest(request);
                if (pendingError != null) {
                    throw pendingError;
                }
                return state;
            }
        }
        protected internal virtual DataReader2 CreateTranslator(ColumnMetadataCollection metadata, DbObject statement) {
            return null;
        }
        protected internal override ITransactionState ValidateStatement(ColumnSet statement) {
            // A translator is built only when statement.fu().L() is null. Any exception from the
            // table lookup or construction is swallowed, leaving the translator null, so base
            // rules apply. CreateTranslator itself returns null in this class.
            try {
                if (statement.fu().L() == null) {
                    metadataProvider = DbUtilities.GetTableInfo(Context, statement.fu());
                    translator = CreateTranslator(metadataProvider, statement);
                }
            } catch (System.Exception) {
            }
            return base.ValidateStatement(statement);
        }
        /// <summary>
        /// Any exception thrown during translation counts as a disallowed expression.
        /// </summary>
        protected internal override bool IsExpressionAllowed(Expr expression) {
            if (translator == null) {
                return base.IsExpressionAllowed(expression);
            }
            bool allowed;
            try {
                allowed = translator.TryTranslateFilter(expression);
            } catch (System.Exception) {
                allowed = false;
            }
            // On rejection, every Client-level item the translator holds is reported, including
            // items added on earlier passes.
            if (!allowed) {
                FlagPendingItems(IExecutionLevel.Client);
            }
            return allowed;
        }
        /// <summary>
        /// The translator is asked only after the base accepts the item, and an exception from
        /// either call yields false. IsAggregateAllowed follows the same pattern using
        /// IncludeColumn.
        /// </summary>
        protected internal override bool IsOrderByAllowed(OrderItem item) {
            if (translator == null) {
                return base.IsOrderByAllowed(item);
            }
            try {
                if (base.IsOrderByAllowed(item)) {
                    return translator.AcceptRow(item);
                }
            } catch (System.Exception) {
                return false;
            }
            return false;
        }
        protected internal override bool IsAggregateAllowed(Expression column) {
            if (translator == null) {
                return base.IsAggregateAllowed(column);
            }
            try {
                if (base.IsAggregateAllowed(column)) {
                    return translator.IncludeColumn(column);
                }
            } catch (System.Exception) {
                return false;
            }
            return false;
        }
        private void FlagPendingItems(IExecutionLevel kind) {
            ColumnEnumerator<PendingItem> items = translator.GetUnsupportedItems().CreateEnumerator();
            try {
                while (items.MoveNext()) {
                    PendingItem item = items.Current;
                    if (item.Kind == kind) {
                        // For an item found in the annotations, the item is replaced by the
                        // comparison's I() value before it is reported. The replacement is written
                        // back into the PendingItem, so it persists for any later pass.
                        if (GetAnnotations() != null && GetAnnotations().ContainsKey(item.Item)) {
                            item.Item = ((ComparisonNode)item.Item).I();
                        }
                        RecordError(item.Item, kind);
                    }
                }
            } finally {
                if (items != null) {
                    ((System.IDisposable)items).Dispose();
                }
            }
        }
    }
}
