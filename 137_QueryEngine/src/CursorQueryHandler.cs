/*
 * Runs a query for a document editor. It builds a QueryContext, obtains an operation from the
 * default factory, and either writes the table at once or drives an iterator processor. For an
 * iterator, a pending request slot is kept in the execution context's state store under
 * "iterator". Later calls on the same context therefore reuse one handle instead of starting over.
 */
namespace QueryEngine {
    internal class CursorQueryHandler : IReportWriter {
        public string GetReport() {
            return null;
        }
        public void WriteReport(IDocumentEditor editor) {
            QueryContext context = new QueryContext(editor);
            IOperationFactory factory = OperationRegistry.CreateDefaultCommand();
            IOperation operation = factory.CreateOperation(context.GetConnection(), context.GetQuery(), context);
            if (operation is IteratorProcessor) {
                RunIterator(context, (IteratorProcessor)operation);
            } else {
                operation.CreateTable(context.GetConnection(), context.GetQuery(), context);
            }
        }
        private void RunIterator(QueryContext context, IteratorProcessor processor) {
            IFileCache cache = DbUtilities.GetStateStore(context.GetExecutionContext());
            PendingRequestSlot slot = (PendingRequestSlot)cache.Fetch("iterator");
            // A missing slot marks the first call. The handle is created, given the connection's
            // "Timeout" option (120 when unset), and passed to the processor. It is then stored
            // before any rows are requested.
            bool created = slot == null;
            if (created) {
                slot = new PendingRequestSlot();
                slot.Handle = context.GetExecutionContext().bN((IReportWriter)new CursorQueryHandler.ForwardingHandler(processor), context.GetExecutionContext().Na());
                slot.Handle.GZ(context.GetConnection().GetIntOption("Timeout", 120));
                processor.y(slot.Handle);
                DbUtilities.GetStateStore(context.GetExecutionContext()).Store("iterator", slot);
            }
            // After the first call, the processor only runs again when the context carries a
            // non-empty "rows@next" link.
            if (created || !StringUtil.wF(context.GetNextRowsLink())) {
                try {
                    processor.C(slot.Handle, context);
                } catch (CdcException) {
                    // Evicting the slot on failure means the next call builds a fresh handle
                    // instead of reusing the failed one; the exception is still rethrown.
                    cache.Evict("iterator");
                    throw;
                }
            }
        }
        /// <summary>
        /// Wraps an operation so the execution context can invoke it later as a report writer. Each
        /// WriteReport builds a fresh QueryContext from the editor it receives and writes the
        /// operation's table.
        /// </summary>
        public sealed class ForwardingHandler : IReportWriter {
            private IOperation operation;
            public ForwardingHandler(IOperation operation) {
                this.operation = operation;
            }
            public string GetReport() {
                return null;
            }
            public void WriteReport(IDocumentEditor editor) {
                QueryContext context = new QueryContext(editor);
                operation.CreateTable(context.GetConnection(), context.GetQuery(), context);
            }
        }
    }
}
