/*
 * Reads the rows of sliced queries through a PartitionedCursor. When that reader runs dry, it asks
 * the plan for further pending slices and opens a new reader over them. The constructor tries
 * statement sets with prefetch until one reports columns, and that first layout serves for all
 * later readers. MoveNextAdaptive closes the used-up reader, looks for pending slices through
 * NextStatements inside a traced ChildBuilder call, then binds the stored cancel sink to the new
 * reader and rewinds it. The row set and slice capacity come from the plan and are passed to every
 * reader, and CloseAdaptive releases the consumed table.
 */
using System.Diagnostics;

namespace QueryRewriting
{
    /// <summary>
    /// Reads sliced query results and fetches further pending slices when the
    /// current ones are used up.
    /// </summary>
    internal sealed class AdaptiveCursor : DataReaderWrapper, IBitSet
    {
        /// <summary>
        /// Current reader. It is null when no statement set opened, after CloseAdaptive, or once no
        /// pending slices remain; the data methods then return null, zero or false.
        /// </summary>
        private DataReaderWrapper source;
        private IQueryPlan plan;
        private bool resolveFlag;
        private MappingSpec table;
        private InnerModel innerModel;
        private IConnectionFactory factory;
        private int fetchSize;
        private bool forward;
        private ColumnDescriptor[] columns;
        private IHashSink sink;
        private RowSet rowSet;
        private int capacity;

        public AdaptiveCursor(IQueryPlan plan, QueryDefinition[] statements, MappingSpec table, bool resolveFlag, InnerModel innerModel, IConnectionFactory factory, int fetchSize, bool forward)
        {
            this.plan = plan;
            this.resolveFlag = resolveFlag;
            this.table = table;
            this.innerModel = innerModel;
            this.factory = factory;
            this.fetchSize = fetchSize;
            this.forward = forward;
            rowSet = new RowSet(plan.by());
            // The buffer policy's row limit is handed to each PartitionedCursor as the most slices
            // one of its batches may hold.
            this.capacity = plan.by().GetBufferPolicy().GetRowLimit();

            // With prefetch, OpenSlices fails when the first slice yields no columns. The next
            // pending set is then tried until one opens or NextStatements returns null, which
            // leaves source and columns null.
            while (statements != null && !OpenSlices(statements, true))
            {
                statements = NextStatements();
            }

            // The layout is read once here and is not refreshed when MoveNextAdaptive opens later
            // readers.
            columns = source == null ? null : source.GetColumns();
        }

        /// <summary>
        /// Adds each statement's node to a SequenceNode, traces its ordinal, and builds one
        /// PartitionedCursor over all of them. With prefetch, a cursor that reports no columns is
        /// closed and false is returned; without prefetch the cursor is always kept and true is
        /// returned.
        /// </summary>
        private bool OpenSlices(QueryDefinition[] statements, bool prefetch)
        {
            CompositeNode node = new SequenceNode();
            ErrorSink trace = ExecutionModel.GetStatementState(plan.by().GetStatement());
            trace.WriteTraceMessage(TraceMessage.ExecutingHSlicedQuery, TraceSeverity.Debug);
            for (int i = 0; i < statements.Length; ++i)
            {
                QueryDefinition statement = statements[i];
                node.AddChild(statement.B());
                trace.WriteOrdinal(i, statement.j().ToString(), false);
            }

            PartitionedCursor cursor = new PartitionedCursor(node.GetChildren(),
                innerModel,
                factory,
                this.fetchSize,
                plan, // its target connection
                this.forward,
                rowSet,
                prefetch,
                this.capacity);

            source = prefetch && cursor.GetColumns() == null ? null : cursor;
            if (source == null)
            {
                cursor.Close();
            }
            return (source != null);
        }

        private QueryDefinition[] NextStatements()
        {
            ErrorSink trace = ExecutionModel.GetStatementState(plan.by().GetStatement());
            QueryDefinition[] statements;
            // More slices are fetched only when the plan lets this table be consumed. An empty or
            // null result becomes null, so callers stop searching.
            if (plan.by().TryConsume(table.v()))
            {
                trace.WriteTraceMessage(TraceMessage.ContinuePendingSlices, TraceSeverity.Info);

                IColumnInfo pending = plan.dH(resolveFlag, true, table);
                QueryDefinition[] found = pending.bw();
                statements = (found == null || found.Length == 0) ? null : found;
            }
            else
            {
                trace.WriteTraceMessage(TraceMessage.NoPendingSlices, TraceSeverity.Info);
                statements = null;
            }
            return statements;
        }

        public bool CanSeekBackAdaptive()
        {
            return false;
        }

        /// <summary>
        /// Loops because a newly opened reader may itself be empty. Each pass either returns a row,
        /// or closes the reader and tries the next pending set; the loop ends with false once Build
        /// finds none.
        /// </summary>
        public bool MoveNextAdaptive()
        {
            while (source != null)
            {
                ChildBuilder builder = new ChildBuilder();
                builder.cursor = this;
                if (source.MoveNext())
                {
                    return true;
                }

                // The used-up cursor is closed before any pending slices are fetched. When a new
                // one opens, it is bound to the cancel sink that was set before and then rewound.
                source.Close();
                source = null;

                // A one-element array lets Build, run as a delegate inside TraceInvoker, report
                // back whether a new reader was opened.
                builder.found = new bool[1];
                builder.trace = ExecutionModel.GetStatementState(plan.by().GetStatement());
                TraceInvoker.Invoke(builder.trace, new TraceInvoker.ResultDelegate(builder.Build));
                if (builder.found[0])
                {
                    // The new cursor was opened without prefetch and has no current batch yet.
                    // Binding the stored sink and then calling Seek(-1) opens its first batch;
                    // without that, its MoveNext would return false at once.
                    source.BindParameters(sink);
                    source.Seek(-1);
                }
            }

            return false;
        }

        /// <summary>
        /// Only dir -1 is handled. If the current reader cannot rewind, for instance when none of
        /// its batches has rows, MoveNextAdaptive moves to a later reader and consumes its first
        /// row. Seek(-2) then sets that batch's position back to -1, so the next MoveNext returns
        /// that row again.
        /// </summary>
        public bool SeekAdaptive(int dir)
        {
            if (dir == -1)
            {
                if (source != null && source.Seek(dir)) // move to before first?
                {
                    return true;
                }
                else
                {
                    return MoveNextAdaptive() && source != null && source.Seek(-2); // move to after last?
                }
            }
            return false;
        }

        public void CloseAdaptive()
        {
            // The shared row set is cleared first. The table taken in NextStatements is released
            // even when no reader is open.
            rowSet.Clear();
            if (source != null)
            {
                source.Close();
                source = null;
            }
            plan.by().Release(table.v());
        }

        public ColumnDescriptor[] GetColumnsAdaptive()
        {
            return columns;
        }

        public object GetValueAdaptive(int ctr)
        {
            return (source != null) ? source.GetValue(ctr) : null;
        }

        public object GetValueAtAdaptive(int ctr, int index)
        {
            return (source != null) ? source.GetValueAt(ctr, index) : null;
        }

        public int GetColumnCountAdaptive()
        {
            return columns != null ? columns.Length : 0;
        }

        public int GetRowCountAdaptive()
        {
            return source != null ? source.GetRowCount() : 0;
        }

        public void BindAdaptive(IHashSink cancel)
        {
            // Kept so that readers opened later in MoveNextAdaptive are bound to the same sink.
            sink = cancel;
            if (source != null)
            {
                source.BindParameters(cancel);
            }
        }

        public bool IsNoLimit(int ctr) { return ctr == -1; }
        /// <summary>
        /// Reports the current batch's buffered row count, not a row index, and 0 without a reader.
        /// </summary>
        public int GetPosition() { return (source != null ? source.GetRowCount() : 0); }
        public void SetPosition(int p) { }
        public int GetFetchSize() { return 1; }
        public bool HasInner() { return source != null; }
        public bool IsOpen() { return source != null; }
        public bool SupportsSeek() { return true; }

        private sealed class ChildBuilder
        {
            public bool[] found;
            public ErrorSink trace;
            public AdaptiveCursor cursor;

            /// <summary>
            /// Always returns null. The outcome travels through found[0] and through the cursor's
            /// source field, which OpenSlices sets.
            /// </summary>
            public DataReaderWrapper Build()
            {
                trace.Notify(TraceCategory.LookForPendingSlices);

                QueryDefinition[] statements = cursor.NextStatements();
                found[0] = statements != null && cursor.OpenSlices(statements, false) && cursor.source != null;
                return null;
            }
        }
    }
}
