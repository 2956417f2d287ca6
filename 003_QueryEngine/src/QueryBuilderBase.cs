/*
 * Reads one table of a query as a stage in a chain of stages, where each stage joins its rows to
 * the rows coming from the stages before it. Process must run first: it opens the subclass cursor,
 * records where this table's columns start, sets up every next stage recursively, and binds the
 * output, having and order columns. ApplyFlag then starts each round of output. ApplyItems pulls
 * rows through JoinNext, which reads from either the cursor or a BoundedPool, and passes them to
 * next.ApplyItems. ProjectRecords turns them into RowBuffers, and CompleteGroups and
 * CompleteOrdering finish the result. The rowsLeft countdown enforces the row limit, and outer
 * joins track matched rows by hash so that GetItems can add the rows that found no match.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
    /// <summary>
    /// Reads the rows of one table of a query and joins, groups and limits them.
    /// </summary>
    internal abstract class QueryBuilderBase<TStore, TCursor> : IResultSource, IBatchProcessor
    {
        /// <summary>
        /// Created by CreateCursor in Process and dropped by Flush; Process treats a non-null value
        /// as an open scan that must be flushed first.
        /// </summary>
        private TCursor cursor;
        private TableReference2 table;
        /// <summary>
        /// NoJoin makes this stage the one that projects, groups and orders; any other kind makes
        /// it join each outer row passed to ApplyItems.
        /// </summary>
        private CursorOptions joinKind;
        /// <summary>
        /// Set by FindJoinCondition; while null, every inner row pairs with the outer row.
        /// </summary>
        private INodeBase joinCondition;
        private int limit;
        private TStore store;
        /// <summary>
        /// The match trackers are keyed by row GetHashCode, with the shared marker as value;
        /// CreateJoinTrackers creates only the ones the join kind needs.
        /// </summary>
        private Dictionary<int, object> matchedLeftRows;
        private Dictionary<int, object> matchedRightRows;
        private NestedDictionary unmatchedLeftRows;
        /// <summary>
        /// At least 10 (checked in the constructor); caps GetResults().h() per unbatched ApplyItems
        /// call unless the stage is grouped.
        /// </summary>
        private int maxBufferedRows;
        /// <summary>
        /// Capacity given to each new BoundedPool; IsComplete is false unless it is positive.
        /// </summary>
        private int poolSize;
        /// <summary>
        /// Set by BindColumns when any output column is Ju, JK or JO; it lifts the buffer cap in
        /// IsBufferFull.
        /// </summary>
        private bool isGrouped;
        private bool lastFlag;
        /// <summary>
        /// True once any Ju column's Wt() is true; it forces the full loop in CompleteGroups.
        /// </summary>
        private bool needsPostProcessing;
        /// <summary>
        /// Taken from state.GetBinding at the end of Process and passed to every BoundedPool that
        /// RefillPool creates.
        /// </summary>
        private SortedMap<IRowItem, FlagState> binding;
        /// <summary>
        /// The first outputCount entries are the selected columns; the entries past outputCount are
        /// group-key or filter columns read by ProjectRecords.
        /// </summary>
        private ResultList<INodeBase> outputColumns;
        private INodeBase havingCondition;
        private ResultList<INodeBase> havingColumns;
        private INodeBase orderKey;
        private ResultList<INodeBase> orderColumns;
        /// <summary>
        /// Stays at -1 until Process sets it from state.GetResultCount.
        /// </summary>
        private int outputCount;
        /// <summary>
        /// Number of columns this table adds to a joined row.
        /// </summary>
        private int columnCount;
        /// <summary>
        /// Position of this table's first column within the joined row; the next stage's offset is
        /// columnOffset + columnCount.
        /// </summary>
        private int columnOffset;
        private ResultList<INodeList> results;
        private IBatchProcessor next;
        private ObjectMap groups;
        private ObjectMap orderedRows;
        private ColumnInfo[] fields;
        /// <summary>
        /// While non-null, NextRecord reads inner rows from it instead of the cursor.
        /// </summary>
        private BoundedPool pool;
        private bool isBatched;
        /// <summary>
        /// Set when an ungrouped aggregate must still produce one row on empty input; cleared once
        /// CompleteGroups has run.
        /// </summary>
        private bool emitEmptyGroup;
        /// <summary>
        /// Countdown of rows still allowed; Int32.MaxValue means no limit, and zero makes
        /// isLastRecord stop every emitting loop.
        /// </summary>
        private int rowsLeft;
        /// <summary>
        /// rowLimit and rowOffset count only when they are zero or more; ApplyFlag ignores negative
        /// values.
        /// </summary>
        private int rowLimit;
        private int rowOffset;

        protected abstract ColumnInfo[] GetColumns(TCursor cursor, IResultBatch batch);

        protected abstract void ResetState(TCursor cursor);

        protected abstract TCursor CreateCursor(TStore store, IExecutionState state, TableReference2 table, bool rewind);

        protected abstract void BeginScan(TCursor cursor);

        protected abstract INodeList FetchNext(TCursor cursor, INodeList row);

        protected abstract void ApplyParameters(TCursor cursor, ICompletable completion);

        /// <summary>
        /// Stores settings only; cursor, columns and trackers are created later by Process.
        /// </summary>
        protected QueryBuilderBase(TStore store, bool flag, int maxBufferedRows, int poolSize, int rowLimit, int rowOffset, TableReference2 table, int limit, CursorOptions joinKind)
        {
            this.cursor = default(TCursor);
            this.table = null;
            this.needsPostProcessing = false;
            this.havingColumns = new ResultList<INodeBase>();
            this.orderColumns = new ResultList<INodeBase>();
            this.outputCount = -1;
            this.results = new ResultList<INodeList>();
            this.isBatched = false;
            this.emitEmptyGroup = false;
            this.rowsLeft = Int32.MaxValue;

            this.store = store;
            this.maxBufferedRows = maxBufferedRows;
            this.isGrouped = false;
            this.limit = limit;
            this.table = table;
            this.joinKind = joinKind;
            this.poolSize = poolSize;
            this.rowLimit = rowLimit;
            this.rowOffset = rowOffset;

            END.RequireTrue(this.maxBufferedRows >= 10);
        }

        /// <summary>
        /// True once rowsLeft has counted down to zero.
        /// </summary>
        private bool isLastRecord
        {
            get
            {
                bool last = rowsLeft == 0;
                return last;
            }
        }

        /// <summary>
        /// Counts one emitted row against rowsLeft. ProjectRecords passes (true, true),
        /// CompleteGroups (false, true) and CompleteOrdering (false, false), so each row is counted
        /// only at the last step it goes through. For example, with groups set, a projected row is
        /// not counted until its group is emitted.
        /// </summary>
        private void UpdateRecordCount(bool beforeGrouping, bool beforeOrdering)
        {
            // rows that still go to a grouping or ordering step are counted there
            if ((groups != null && beforeGrouping) || (orderedRows != null && beforeOrdering))
            {
                return;
            }

            // Stops at zero, so rowsLeft never goes negative and isLastRecord stays true.
            if (rowsLeft > 0)
            {
                rowsLeft--;
            }
        }

        /// <summary>
        /// Ungrouped stages report full when h() reaches maxBufferedRows; for example, with 10 the
        /// eleventh row is never added in one call. Grouped stages compare against Int32.MaxValue
        /// instead.
        /// </summary>
        private bool IsBufferFull()
        {
            bool full = GetResults().h() >= (isGrouped ? Int32.MaxValue : maxBufferedRows);
            return full;
        }

        /// <summary>
        /// Without a join, it wraps the single inner row, or returns null when there is none, which
        /// ends the caller's loop. With a join, it pairs outer with this inner row and with every
        /// later row from NextRecord, and keeps the pairs the condition accepts. If an outer row
        /// has no match, it goes to the unmatched tracker.
        /// </summary>
        private ResultList<INodeList> JoinRows(INodeList outer, INodeList inner)
        {
            // An outer row is required for every join kind except NoJoin.
            END.RequireTrue(joinKind == CursorOptions.NoJoin || outer != null);

            ResultList<INodeList> joined;
            if (joinKind == CursorOptions.NoJoin)
            {
                if (inner == null)
                {
                    joined = null;
                }
                else
                {
                    joined = new ResultList<INodeList>();
                    joined.Add(inner);
                }
            }
            else
            {
                joined = new ResultList<INodeList>();
                while (inner != null)
                {
                    INodeList record = MakeRecord(outer, inner);
                    // A pair is kept when there is no join condition, or when the condition's
                    // value on the combined record equals BoolValues.c.
                    bool accepted = joinCondition == null || joinCondition.GetValue(record).Equals(BoolValues.c);
                    if (accepted)
                    {
                        joined.Add(record);
                        MarkAsMatched(outer, inner);
                    }

                    // Reads the inner source until null, so after one call the scan or pool is
                    // used up for this outer row.
                    inner = NextRecord();
                }

                if (joined.h() == 0)
                {
                    MarkAsUnmatched(outer);
                }
            }

            return joined;
        }

        // Adds the inner row, or empty values when there is none, to a copy of the outer row.
        private INodeList MakeRecord(INodeList outer, INodeList inner)
        {
            outer = outer.WX();

            if (inner == null)
            {
                // Pads with exactly columnCount markers, so the record has this table's full width
                // even when there is no inner row.
                for (int index = 0; index < columnCount; index++)
                {
                    outer.RK(NullMarker.A);
                }
            }
            else
            {
                foreach (INodeItem item in inner)
                {
                    outer.RK(item);
                }
            }

            return outer;
        }

        /// <summary>
        /// Restarts the inner source. With a pool, it hands outer to pool.q and returns; otherwise
        /// it calls BeginScan and resets scanIndex, so FetchNext numbers its buffers from 1.
        /// </summary>
        private void BeginRecords(INodeList outer)
        {
            try
            {
                if (pool != null)
                {
                    pool.q(outer);
                    return;
                }

                BeginScan(cursor);

                // scanIndex is static, so all instances with the same type arguments share one
                // counter.
                scanIndex = 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns null at the end of the inner rows, whether they come from the pool or from the
        /// cursor.
        /// </summary>
        private INodeList NextRecord()
        {
            INodeList record;
            try
            {
                if (pool != null)
                {
                    record = pool.q();
                }
                else
                {
                    // scanIndex is incremented before use, so the first row after BeginRecords
                    // gets RowBuffer(1).
                    record = FetchNext(cursor, new RowBuffer(++scanIndex));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return record;
        }

        /// <summary>
        /// Optionally restarts the inner source, joins the next inner row to outer, and sends a
        /// non-empty result through next.ApplyItems when a next stage exists. A null or empty
        /// result is returned as it is, which is how NoJoin callers detect the end of the scan.
        /// </summary>
        private ResultList<INodeList> JoinNext(INodeList outer, bool restart)
        {
            if (restart)
            {
                BeginRecords(outer);
            }

            INodeList inner = NextRecord();

            ResultList<INodeList> joined = JoinRows(outer, inner);

            if (joined == null || joined.h() == 0)
            {
                return joined;
            }

            ResultList<INodeList> combined = new ResultList<INodeList>();
            // The combined list is new, so the caller gets a separate list even when
            // next.ApplyItems returns its own results list.
            combined.s(next == null ? joined : next.ApplyItems(joined));
            return combined;
        }

        /// <summary>
        /// Turns joined rows into output records. The columns past outputCount are checked from the
        /// last one back: JK or JO columns give the group key, and any other must give a BoolValues
        /// equal to BoolValues.c, unless force is set. An accepted row becomes a RowBuffer that
        /// holds output values, then order values, then having values.
        /// </summary>
        private ResultList<INodeList> ProjectRecords(ResultList<INodeList> rows, bool force)
        {
            // With no output columns, rows pass through unprojected and are not counted against
            // the limit.
            if (outputColumns.Count == 0)
            {
                return rows;
            }

            ResultList<INodeList> projected = new ResultList<INodeList>();
            var enumerator = rows.B();
            try
            {
                while (enumerator.MoveNext())
                {
                    INodeList row = enumerator.Current;
                    // Once the limit is used up, the remaining rows of this batch are dropped.
                    if (isLastRecord)
                    {
                        break;
                    }

                    IRowKey key = null;
                    bool accepted = true;

                    // The loop stops after the first rejection; aliased columns are skipped here
                    // because FindJoinCondition may take them as the join condition.
                    for (int index = outputColumns.Count - 1; index >= outputCount && accepted; index--)
                    {
                        INodeBase column = outputColumns[index];
                        if (column.HasAlias())
                        {
                            continue;
                        }

                        INodeItem value = column.GetValue(row);
                        if (column.JK() || column.JO())
                        {
                            key = (IRowKey)value;
                        }
                        else
                        {
                            END.RequireTrue(value is BoolValues);
                            accepted = force || value.Equals(BoolValues.c);
                        }
                    }

                    if (!accepted)
                    {
                        continue;
                    }

                    RowBuffer record = new RowBuffer(row.WJ());
                    if (groups != null)
                    {
                        // AddIfAbsent keys the record by group; later rows with the same key reach
                        // the stored record only through the mH calls in FillRecord.
                        groups.AddIfAbsent(key, record);
                    }

                    FillRecord(row, record, outputColumns, outputCount, 0, groups, key, force);
                    // Layout example: with outputCount 2, two order columns and one having column,
                    // the order values land at positions 2 and 3 and the having value at 4. These
                    // match the indices BindColumns assigns with SetIndex.
                    FillRecord(row, record, orderColumns, orderColumns.h(), outputCount, groups, key, force);
                    FillRecord(row, record, havingColumns, havingColumns.h(), outputCount + orderColumns.h(), groups, key, force);

                    projected.Add(record);

                    // Counted here only when there is neither grouping nor ordering; otherwise the
                    // later step counts the row.
                    UpdateRecordCount(true, true);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            return projected;
        }

        /// <summary>
        /// Appends the values of the first count columns to record. For each Ju column it first
        /// calls mH with the group record found under key, the position index + offset, and force.
        /// </summary>
        private void FillRecord(INodeList row, RowBuffer record, ResultList<INodeBase> columns, int count, int offset, ObjectMap groupMap, IRowKey key, bool force)
        {
            for (int index = 0; index < count; index++)
            {
                INodeBase column = columns[index];
                if (column.Ju())
                {
                    ((INodeEditable)column).mH(groupMap.Find(key), index + offset, force);
                }

                INodeItem value = column.GetValue(row);
                record.RK(value);
            }
        }

        /// <summary>
        /// Joins the rows of this table to the given rows.
        /// </summary>
        public ResultList<INodeList> ApplyItems(ResultList<INodeList> rows)
        {
            results.Clear();

            // Once the limit is used up, the cleared and therefore empty results are returned.
            if (isLastRecord)
            {
                return GetResults();
            }

            if (joinKind == CursorOptions.NoJoin)
            {
                // lastFlag, set by ApplyFlag, decides whether the scan starts over or continues
                // from where the last call stopped.
                bool restart = lastFlag;

                if (isBatched)
                {
                    // With a batched chain, SetFlag fills the downstream pools before the first
                    // batch and reports whether the chain has rows.
                    restart = SetFlag(lastFlag);
                }

                do
                {
                    ResultList<INodeList> batch = JoinNext(null, restart);

                    while (batch != null)
                    {
                        GetResults().s(ProjectRecords(batch, false));

                        // An unbatched stage stops at a full buffer; the next ApplyFlag(false)
                        // continues the cursor without a restart.
                        if (isLastRecord || (!isBatched && IsBufferFull()))
                        {
                            break;
                        }

                        batch = JoinNext(null, false);
                    }

                    restart = true;
                } while (isBatched && !IsBufferFull() && !isLastRecord && SetFlag(false));

                // Adds unmatched outer rows from GetItems: always when grouped, so they take part
                // in groups, or when the scan produced nothing.
                if (GetResults().h() == 0 || isGrouped)
                {
                    GetResults().s(ProjectRecords(GetItems(), false));
                }

                // Grouping must finish before ordering, because CompleteOrdering reads the rows
                // that CompleteGroups leaves in results.
                CompleteGroups();
                CompleteOrdering();
            }
            else
            {
                // Each outer row restarts the inner source, so every outer row is compared with
                // all inner rows.
                var enumerator = rows.B();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        INodeList outer = enumerator.Current;
                        GetResults().s(JoinNext(outer, true));
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }

            return GetResults();
        }

        /// <summary>
        /// Collects the left rows that found no match, padded with empty values, and the right rows
        /// that no outer row matched. It then passes them down the chain: next.ApplyItems repeats
        /// while next.SetFlag reports more pool rounds, and next.GetItems adds that stage's own
        /// leftovers. Each tracker is dropped after it is read, so it contributes rows only once.
        /// </summary>
        public ResultList<INodeList> GetItems()
        {
            ResultList<INodeList> rows = new ResultList<INodeList>();
            rows.s(GetUnmatchedLeftRecords());

            rows.s(GetUnmatchedRightRecords());

            if (next != null)
            {
                ResultList<INodeList> joined = new ResultList<INodeList>();

                bool more = IsJoin() && next.SetFlag(true);
                do
                {
                    joined.s(next.ApplyItems(rows));
                } while (more && next.SetFlag(false));

                joined.s(next.GetItems());
                rows = joined;
            }

            return rows;
        }

        /// <summary>
        /// Appends columnCount NullValue(null) entries, then lets each next stage append its own,
        /// giving a row as wide as the whole chain with no data. CompleteGroups uses it for the
        /// empty-group row.
        /// </summary>
        public INodeList Transform(INodeList row)
        {
            for (int index = 0; index < columnCount; index++)
            {
                row.RK(new NullValue(null));
            }

            return next == null ? row : next.Transform(row);
        }

        /// <summary>
        /// Binds the output columns and counts the Ju, JK and JO ones; any of them switches the
        /// stage to grouping. Order and having columns get indices directly after the output
        /// columns, order first, which matches the layout ProjectRecords writes.
        /// </summary>
        private void BindColumns(IResultBatch batch)
        {
            int editableCount = 0, keyCount = 0, otherCount = 0;

            var enumerator = outputColumns.B();
            try
            {
                while (enumerator.MoveNext())
                {
                    INodeBase column = enumerator.Current;
                    column.Bind(batch);
                    if (column.Ju())
                    {
                        editableCount++;
                        needsPostProcessing = needsPostProcessing || ((INodeEditable)column).Wt();
                    }

                    if (column.JK())
                    {
                        keyCount++;
                    }

                    if (column.JO())
                    {
                        otherCount++;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            if (editableCount > 0 || keyCount > 0 || otherCount > 0)
            {
                isGrouped = true;
                groups = new ObjectMap();
            }

            int columnIndex = outputCount;
            if (orderKey != null)
            {
                orderedRows = new ObjectMap();

                enumerator = orderColumns.B();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        enumerator.Current.SetIndex(columnIndex++);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }

                orderKey.Bind(batch);
            }

            if (havingCondition != null)
            {
                enumerator = havingColumns.B();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        enumerator.Current.SetIndex(columnIndex++);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }

                havingCondition.Bind(batch);
            }

            // With Ju columns but no JK column, CompleteGroups emits one row even when no group
            // was built.
            emitEmptyGroup = editableCount > 0 && keyCount == 0;
        }

        /// <summary>
        /// Right and full joins track matched inner rows; left and full joins track matched and
        /// unmatched outer rows; inner joins create no tracker, so their unmatched rows are never
        /// reported.
        /// </summary>
        private void CreateJoinTrackers()
        {
            if (joinKind == CursorOptions.RightOuterJoin || joinKind == CursorOptions.LeftOuterJoin || joinKind == CursorOptions.FullOuterJoin)
            {
                if (joinKind != CursorOptions.LeftOuterJoin)
                {
                    matchedRightRows = new Dictionary<int, object>();
                }

                if (joinKind != CursorOptions.RightOuterJoin)
                {
                    unmatchedLeftRows = new NestedDictionary();
                    matchedLeftRows = new Dictionary<int, object>();
                }
            }
        }

        /// <summary>
        /// Replaces results with one row per group. Without post-processing, a having condition or
        /// ordering, the group records are emitted as stored. Otherwise RV is called on each Ju
        /// output column, the having condition filters the record, and the trailing having values
        /// are removed. groups is cleared on every path, including early returns.
        /// </summary>
        private void CompleteGroups()
        {
            if (groups == null || groups.Count == 0)
            {
                if (!emitEmptyGroup)
                {
                    return;
                }

                // Builds an empty row as wide as the chain and projects it with force, so it
                // becomes a group under a null key even though the filter columns would reject it.
                INodeList empty = Transform(new RowBuffer(0));
                ResultList<INodeList> emptyRows = new ResultList<INodeList>();
                emptyRows.Add(empty);
                ProjectRecords(emptyRows, true);
            }

            emitEmptyGroup = false;
            // The rows projected so far are discarded; the group records take their place.
            GetResults().Clear();

            try
            {
                if (!needsPostProcessing && havingCondition == null && orderKey == null)
                {
                    // Fast path: the group records already hold their final values.
                    foreach (INodeList row in groups.Values)
                    {
                        if (isLastRecord)
                        {
                            return;
                        }

                        GetResults().Add(row);
                        UpdateRecordCount(false, true);
                    }

                    return;
                }

                foreach (INodeList row in groups.Values)
                {
                    if (isLastRecord)
                    {
                        break;
                    }

                    for (int index = 0; index < outputCount; index++)
                    {
                        INodeBase column = outputColumns[index];

                        if (column.Ju())
                        {
                            ((INodeEditable)column).RV(row);
                        }
                    }

                    if (havingCondition == null)
                    {
                        GetResults().Add(row);
                        UpdateRecordCount(false, true);
                        continue;
                    }

                    // Keep only groups that meet the condition
                    if (!havingCondition.GetOtherValue(row).Equals(BoolValues.c))
                    {
                        continue;
                    }

                    // Removes the havingColumns.h() trailing values that ProjectRecords appended;
                    // for example, a record of 5 values with 1 having value keeps 4, and any order
                    // values stay at the end.
                    int remaining = havingColumns.h();
                    for (int index = row.Count - 1; index >= 0 && remaining > 0; index--, remaining--)
                    {
                        row.RemoveAt(index);
                    }

                    GetResults().Add(row);
                    UpdateRecordCount(false, true);
                }
            }
            finally
            {
                groups.Clear();
            }
        }

        /// <summary>
        /// Keys each result row by orderKey.GetOtherValue, removes the trailing order values, and
        /// stores the row in orderedRows with D. It then re-emits the rows in orderedRows.Values
        /// order, counting each against the limit.
        /// </summary>
        private void CompleteOrdering()
        {
            if (orderKey == null)
            {
                return;
            }

            try
            {
                var enumerator = GetResults().B();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        INodeList row = enumerator.Current;
                        IRowKey key = (IRowKey)orderKey.GetOtherValue(row);

                        // Having values are already gone, so the trailing orderColumns.h() values
                        // are the order values; for example, 2 output values plus 2 order values
                        // leave 2.
                        int remaining = orderColumns.h();
                        for (int index = row.Count - 1; index >= 0 && remaining > 0; index--, remaining--)
                        {
                            row.RemoveAt(index);
                        }

                        orderedRows.D(key, row);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }

                GetResults().Clear();
                foreach (INodeList row in orderedRows.Values)
                {
                    if (isLastRecord)
                    {
                        break;
                    }

                    GetResults().Add(row);
                    UpdateRecordCount(false, false);
                }
            }
            finally
            {
                // Release memory
                orderedRows.Clear();
            }
        }

        /// <summary>
        /// Records both rows as matched by hash. A matching outer row is also taken out of
        /// unmatchedLeftRows, where an earlier inner pass may have placed it.
        /// </summary>
        private void MarkAsMatched(INodeList outer, INodeList inner)
        {
            if (matchedRightRows != null)
            {
                int innerHash = inner.GetHashCode();
                if (!matchedRightRows.ContainsKey(innerHash))
                {
                    matchedRightRows.Add(innerHash, marker);
                }
            }

            if (matchedLeftRows != null)
            {
                int outerHash = outer.GetHashCode();
                if (!matchedLeftRows.ContainsKey(outerHash))
                {
                    matchedLeftRows.Add(outerHash, marker);
                }

                if (unmatchedLeftRows != null)
                {
                    unmatchedLeftRows.Remove(outerHash);
                }
            }
        }

        /// <summary>
        /// Adds the outer row only if no earlier pass matched its hash; together with the removal
        /// in MarkAsMatched, a row that matches in any pass ends up outside unmatchedLeftRows.
        /// </summary>
        private void MarkAsUnmatched(INodeList outer)
        {
            if (unmatchedLeftRows == null)
            {
                return;
            }

            int outerHash = outer.GetHashCode();
            if (!matchedLeftRows.ContainsKey(outerHash))
            {
                unmatchedLeftRows.AddEntry(outerHash, outer);
            }
        }

        /// <summary>
        /// Rescans the whole inner table from the cursor with the pool set aside. Each inner row
        /// whose hash was never matched is prefixed with columnOffset NullMarker.A values, so its
        /// values land in this table's columns. The pool is restored even on failure.
        /// </summary>
        private ResultList<INodeList> GetUnmatchedRightRecords()
        {
            ResultList<INodeList> rows = new ResultList<INodeList>();
            if (matchedRightRows == null)
            {
                return rows;
            }

            BoundedPool savedPool = pool;
            pool = null;

            try
            {
                BeginRecords(null);

                INodeList inner;

                while ((inner = NextRecord()) != null)
                {
                    if (matchedRightRows.ContainsKey(inner.GetHashCode()))
                    {
                        continue;
                    }

                    INodeList record = new RowBuffer(inner.WJ());
                    for (int index = 0; index < columnOffset; index++)
                    {
                        record.RK(NullMarker.A);
                    }

                    foreach (INodeItem item in inner)
                    {
                        record.RK(item);
                    }

                    rows.Add(record);
                }
            }
            finally
            {
                pool = savedPool;
            }

            // Dropping the tracker makes later calls return an empty list.
            matchedRightRows = null;

            return rows;
        }

        /// <summary>
        /// Turns every tracked unmatched outer row into a record padded with this table's empty
        /// values through MakeRecord.
        /// </summary>
        private ResultList<INodeList> GetUnmatchedLeftRecords()
        {
            ResultList<INodeList> rows = new ResultList<INodeList>();
            if (unmatchedLeftRows == null)
            {
                return rows;
            }

            var enumerator = unmatchedLeftRows.GetAllValues().B();
            try
            {
                while (enumerator.MoveNext())
                {
                    INodeList outer = enumerator.Current;
                    rows.Add(MakeRecord(outer, null));
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            // Signals that no unmatched rows are pending anymore.
            unmatchedLeftRows = null;
            matchedLeftRows = null;

            return rows;
        }

        /// <summary>
        /// Returns the results field itself, so anything a caller adds to it becomes part of the
        /// stage's results.
        /// </summary>
        public ResultList<INodeList> GetResults()
        {
            ResultList<INodeList> rows = results;
            return rows;
        }

        public IResultSource GetLog()
        {
            IResultSource source = this;
            return source;
        }

        public int GetCount()
        {
            int count = results.h();
            return count;
        }

        /// <summary>
        /// Sets up this stage and, recursively, every next stage. It reopens the cursor, records
        /// the column count and offset, and passes the offset past its own columns to next. A
        /// NoJoin stage then splits the state's row lists into output, having and order parts and
        /// binds them; a join stage instead creates its match trackers. It must run before
        /// ApplyFlag or ApplyItems.
        /// </summary>
        public void Process(IExecutionState state, int offset)
        {
            END.RequireTrue(offset >= 0);

            // A repeated Process call first releases the previous cursors of the whole chain.
            if ((object)cursor != null)
            {
                Flush();
            }

            // The row limit reaches the state only when there is no offset: rowLimit 10 with
            // rowOffset 0 gives SetRange(10, -1), while rowOffset 5 gives SetRange(-1, -1).
            state.SetRange(rowOffset <= 0 ? rowLimit : -1, -1);

            cursor = CreateCursor(store, state, table, RequiresRewind());
            END.RequireTrue((object)cursor != null);

            IResultBatch batch = state.GetCursor();
            ColumnInfo[] columns = GetFieldColumns(batch);

            columnOffset = offset;
            columnCount = columns.Length;

            ApplyTableKeys(state, columns);

            if (next != null)
            {
                // For example, offset 0 with 3 columns gives the next stage offset 3.
                next.Process(state, columnOffset + columnCount);
            }

            if (joinKind == CursorOptions.NoJoin)
            {
                outputColumns = state.GetPrimaryRows();
                outputCount = state.GetResultCount();
                havingCondition = SplitFirst(state.GetSecondaryRows(), havingColumns);
                orderKey = SplitFirst(state.GetTertiaryRows(), orderColumns);

                BindConstants(outputColumns);
                BindColumns(batch);

                // Batched mode needs a next stage whose IsComplete holds.
                isBatched = next != null && next.IsComplete();
            }
            else
            {
                CreateJoinTrackers();
            }

            FindJoinCondition(state);

            binding = state.GetBinding(table, columnOffset);
        }

        /// <summary>
        /// Uses the first primary row whose alias equals this table's alias, ignoring case, and
        /// binds it as the join condition; if none matches, joinCondition keeps its value.
        /// </summary>
        private void FindJoinCondition(IExecutionState state)
        {
            var enumerator = state.GetPrimaryRows().B();
            try
            {
                while (enumerator.MoveNext())
                {
                    INodeBase column = enumerator.Current;
                    if (column.HasAlias() && StringUtil.CompareIgnoreCase(column.GetAlias(), table.GetAlias()) == 0)
                    {
                        joinCondition = column;
                        column.Bind(state.GetCursor());
                        return;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the first element, or null when source is empty, and refills rest with the
        /// others; for example, [a, b, c] gives a with rest [b, c].
        /// </summary>
        private INodeBase SplitFirst(ResultList<INodeBase> source, ResultList<INodeBase> rest)
        {
            rest.Clear();
            INodeBase first;
            if (source.h() > 0)
            {
                for (int index = 1; index < source.h(); index++)
                {
                    rest.Add(source.Ru(index));
                }

                first = source.Ru(0);
            }
            else
            {
                first = null;
            }

            return first;
        }

        /// <summary>
        /// A rewindable cursor is requested whenever the table may be scanned more than once: when
        /// a next stage exists or this stage joins.
        /// </summary>
        private bool RequiresRewind()
        {
            bool rewind = next != null || joinKind != CursorOptions.NoJoin;
            return rewind;
        }

        private ColumnInfo[] GetFieldColumns(IResultBatch batch)
        {
            ColumnInfo[] columns = GetColumns(cursor, batch);
            return columns;
        }

        private void ApplyTableKeys(IExecutionState state, ColumnInfo[] columns)
        {
            ApplyKeys(table, state, columns);
        }

        /// <summary>
        /// Follows each column up its GetParent chain and binds the topmost node to this table when
        /// it is a ConstantColumn.
        /// </summary>
        private void BindConstants(ResultList<INodeBase> columns)
        {
            var enumerator = columns.B();
            try
            {
                while (enumerator.MoveNext())
                {
                    INodeBase column = enumerator.Current;
                    INodeBase root = column;
                    INodeBase parent = column.GetParent();
                    while (parent != null)
                    {
                        root = parent;
                        parent = root.GetParent();
                    }

                    if (root is ConstantColumn)
                    {
                        ((ConstantColumn)root).SetBinding(table);
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }

        public void Append(IBatchProcessor processor)
        {
            next = processor;
        }

        /// <summary>
        /// Starts one round of output. With flag true, it resets rowsLeft to rowLimit plus
        /// rowOffset (or no limit) and drops the first rowOffset rows. Example: rowLimit 10 and
        /// rowOffset 5 give rowsLeft 15. If the first round yields 3 rows, all 3 are dropped, skip
        /// falls to 2, and ApplyFlag(false) fetches more.
        /// </summary>
        public bool ApplyFlag(bool flag)
        {
            lastFlag = flag;
            int skip = 0;

            if (flag)
            {
                this.rowsLeft = Int32.MaxValue;
                if (rowLimit >= 0)
                {
                    this.rowsLeft = rowLimit;

                    if (rowOffset >= 0)
                    {
                        this.rowsLeft += rowOffset;
                    }
                }

                if (rowOffset >= 0)
                {
                    skip = rowOffset;
                }
            }

            ResultList<INodeList> rows = ApplyItems(null);

            while (skip > 0 && rows != null && rows.h() > 0)
            {
                while (skip > 0 && rows.h() > 0)
                {
                    rows.RemoveAt(0);
                    skip--;
                }

                if (skip == 0)
                {
                    // returns true only if there are more data
                    return rows.h() > 0;
                }

                // rows is the shared results list, so this recursive call refills it and the loop
                // keeps dropping from the new rows.
                ApplyFlag(false);
            }

            return rows != null && rows.h() > 0;
        }

        /// <summary>
        /// True for a join stage with a positive poolSize whose later stages are all complete as
        /// well; ApplyItems uses this to choose batched mode.
        /// </summary>
        public bool IsComplete()
        {
            bool complete = poolSize > 0 && IsJoin() && (next == null || next.IsComplete());
            return complete;
        }

        /// <summary>
        /// Advances the chain to its next pool round, innermost stage first. If next still has
        /// more, a continue call returns true at once, while a restart call also refills this
        /// stage's pool. If next is exhausted, a continue call refills this pool and restarts next.
        /// Non-join stages only pass on next's answer.
        /// </summary>
        public bool SetFlag(bool restart)
        {
            bool nextResult = false;

            if (next != null)
            {
                nextResult = next.SetFlag(restart);
                if (!nextResult)
                {
                    if (restart)
                    {
                        return false;
                    }

                    return IsJoin() && RefillPool(false) && next.SetFlag(true);
                }

                if (!restart)
                {
                    return true;
                }
            }

            if (!IsJoin())
            {
                return nextResult;
            }

            return RefillPool(restart) || restart;
        }

        private bool IsJoin()
        {
            bool join = joinKind == CursorOptions.InnerJoin || joinKind == CursorOptions.RightOuterJoin || joinKind == CursorOptions.LeftOuterJoin || joinKind == CursorOptions.FullOuterJoin;
            return join;
        }

        /// <summary>
        /// Clears or creates the pool, then sets it aside so NextRecord reads the cursor, and fills
        /// it until E reports no more. With restart the scan starts over; without it, the cursor
        /// continues where the previous fill stopped. Returns whether the pool holds rows.
        /// </summary>
        private bool RefillPool(bool restart)
        {
            BoundedPool buffer = pool;
            if (buffer != null)
            {
                buffer.Clear();
            }
            else
            {
                buffer = new BoundedPool(poolSize, binding);
            }

            pool = null;
            if (restart)
            {
                BeginRecords(null);
            }

            bool more;
            do
            {
                more = buffer.E(NextRecord());
            } while (more);

            pool = buffer;
            return buffer.h() > 0;
        }

        /// <summary>
        /// Resets and drops this stage's cursor, then every next stage's.
        /// </summary>
        public void Flush()
        {
            ResetState(cursor);
            cursor = default(TCursor);

            if (next != null)
            {
                next.Flush();
            }
        }

        public int GetItemCount()
        {
            int count = GetFields().Length;
            return count;
        }

        /// <summary>
        /// Builds one ColumnInfo per part of each output column, numbered across all parts; for
        /// example, output columns of 1 and 2 parts give indices 0, 1 and 2. The array is kept
        /// after the first call.
        /// </summary>
        public ColumnInfo[] GetFields()
        {
            if (fields != null)
            {
                return fields;
            }

            ResultList<ColumnInfo> list = new ResultList<ColumnInfo>();
            int fieldIndex = 0;
            for (int index = 0; index < outputCount; index++)
            {
                INodeBase column = outputColumns.Ru(index);
                INodeBase[] parts = column.GetSelfArray();
                foreach (INodeBase part in parts)
                {
                    ColumnInfo info = part.CloneColumnInfo(fieldIndex);
                    END.RequireTrue(info != null);
                    list.Add(info);
                    fieldIndex++;
                }
            }

            fields = list.M(typeof(ColumnInfo));
            return fields;
        }

        /// <summary>
        /// Applies completion to this cursor, then to every next stage's.
        /// </summary>
        public void SetCompletion(ICompletable completion)
        {
            ApplyParameters(cursor, completion);

            if (next != null)
            {
                next.SetCompletion(completion);
            }
        }

        /// <summary>
        /// Indexes the columns by lower-cased key: r() for a subquery, x() + "::" + j() when the
        /// table has a parent, otherwise x(). It then passes the keys and the tables from
        /// CollectTables to state.Configure.
        /// </summary>
        protected virtual void ApplyKeys(TableReference2 source, IExecutionState state, ColumnInfo[] columns)
        {
            bool hasSubquery = source.GetSubquery() != null;
            bool hasParent = source.GetParent() != null;

            TypedHashtable<string, ColumnInfo> keys = new TypedHashtable<string, ColumnInfo>();
            foreach (ColumnInfo column in columns)
            {
                string key = hasSubquery ? column.r() : hasParent ? column.x() + "::" + column.j() : column.x();
                keys.Set(key.ToLower(), column);
            }

            ResultList<TableReference2> tables = new ResultList<TableReference2>();
            CollectTables(tables, source);
            state.Configure(hasSubquery, hasParent, tables, keys, columns, columnOffset);
        }

        /// <summary>
        /// When source has a parent, adds the parent and continues from v() of the parent's join
        /// clause; otherwise adds source itself. A parent without a join clause fails the check.
        /// </summary>
        private void CollectTables(ResultList<TableReference2> tables, TableReference2 source)
        {
            if (source.GetParent() != null)
            {
                source = source.GetParent();
                tables.Add(source);
                END.Check(source.GetJoinClause() != null, "Nested join isn't referring joined table");
                CollectTables(tables, source.GetJoinClause().v());
            }
            else
            {
                tables.Add(source);
            }
        }

        /// <summary>
        /// Shared placeholder value for the match dictionaries, whose keys alone carry the
        /// information.
        /// </summary>
        private static object marker = new object();
        private static int scanIndex = 0;
    }
}
