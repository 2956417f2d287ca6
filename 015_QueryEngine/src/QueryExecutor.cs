/*
 * Runs one stage of a chain of query stages. Each stage owns a cursor over one table and is either
 * a select stage or a join stage (inner, outer or anti), and it hands its rows to the next stage
 * through ExecuteBatch. Open prepares columns, filters and aggregation state, then opens the next
 * stage with the combined column list. EnablePrefetch fills the shared rows buffer and applies
 * limit and offset. A select stage pulls its own rows, pushes them through the later stages, and
 * aggregates or groups the result, paging in blocks when later join stages can suspend through
 * TryAdvance and their join caches. Join stages only react to rows handed in, and they record
 * matches so CollectRows can emit padded unmatched rows at the end.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
    /// <summary>
    /// Subclasses supply the cursor type TState and the abstract hooks below. The base class owns
    /// paging, joining, aggregation and the chaining to the next stage.
    /// </summary>
    internal abstract class QueryExecutor<TState> : IRowSource, IStatementContext
    {
        /// <summary>
        /// Row number given to each inner row read from the cursor. NextInnerRow pre-increments it,
        /// so numbering starts at 1, and RewindInner resets it to 0.
        /// </summary>
        private int rowSequence;

        /// <summary>
        /// Subclass cursor created by OpenState. ReleaseCursor resets it to default, and
        /// ReopenState replaces it.
        /// </summary>
        private TState state;

        private IQueryClause clause;

        /// <summary>
        /// Select for the stage that pulls rows itself, otherwise a join kind. IsJoin and most
        /// branches in this class test it.
        /// </summary>
        private FeatureKind2 kind;

        /// <summary>
        /// First writable select column whose name matches this clause. JoinRows keeps a row pair
        /// only when this column yields LogicalValue.True, and keeps every pair while it is null.
        /// </summary>
        private IElementNode targetColumn;

        /// <summary>
        /// Hashes of outer rows that found at least one match. Every value is MarkerValue, so the
        /// dictionary is used as a set. It exists only for left, full and anti joins.
        /// </summary>
        private Dictionary<int, object> matchedOuterRows;

        /// <summary>
        /// Hashes of matched inner rows, kept only for right and full joins so
        /// CollectUnmatchedInnerRows can emit the inner rows that never matched.
        /// </summary>
        private Dictionary<int, object> matchedInnerRows;

        /// <summary>
        /// Outer rows still without a match, keyed by row hash. RecordMatch removes an entry as
        /// soon as a later pass matches that row.
        /// </summary>
        private PendingRowMap unmatchedOuterRows;

        /// <summary>
        /// Rows per fill pass of the join cache when the cursor gives no count. It defaults to 100
        /// and is overwritten by SetPaging.
        /// </summary>
        private int fetchBatchSize;

        private int maxRowsInBuffer;

        /// <summary>
        /// When true, IsBufferFull compares against int.MaxValue, so the buffer never fills.
        /// PrepareAggregation sets it when aggregation has no column counted in withAvg.
        /// </summary>
        private bool unlimitedBuffer;

        private bool hasSucceedings;

        private bool needsGroupEvaluation;

        /// <summary>
        /// Set when the last select pass stopped on the limit or a full buffer. The next
        /// ExecuteBatch then resumes the current block instead of advancing the later stages first.
        /// </summary>
        private bool bufferFilled;

        /// <summary>
        /// True from a successful OpenState until the first row is read. NeedsReopen skips
        /// reopening such an untouched cursor.
        /// </summary>
        private bool freshState;

        private FilterEntry filter;

        private ColumnDefinition[] innerColumns;

        private ColumnDefinition[] outerColumns;

        /// <summary>
        /// Select list taken from the schema. The first selectColumnCount entries are output
        /// columns; entries after them are key or condition columns that AggregateRows scans.
        /// </summary>
        private ItemList<IElementNode> selectColumns;

        /// <summary>
        /// First HAVING expression. SplitFirst moves the remaining ones into havingExtraColumns,
        /// whose values are appended last in each aggregate row.
        /// </summary>
        private IElementNode havingColumn;

        private ItemList<IElementNode> havingExtraColumns;

        /// <summary>
        /// First GROUP BY expression. The remaining ones go to groupByExtraColumns and are appended
        /// after the select columns in each aggregate row.
        /// </summary>
        private IElementNode groupByColumn;

        private ItemList<IElementNode> groupByExtraColumns;

        /// <summary>
        /// Stays -1 until Open of a select stage reads the count from the schema.
        /// </summary>
        private int selectColumnCount;

        private int innerColumnCount;

        private int outerColumnCount;

        /// <summary>
        /// Shared output buffer returned by ExecuteBatch and GetRows. Every ExecuteBatch clears it
        /// first, so a caller must copy rows before calling again.
        /// </summary>
        private ItemList<ValueKey> rows;

        /// <summary>
        /// Following stage in the chain. It receives this stage's joined rows and is opened, paged,
        /// advanced and released together with this one.
        /// </summary>
        private IStatementContext next;

        /// <summary>
        /// Holds aggregate group rows keyed by node lists. PrepareAggregation creates it only when
        /// aggregate, nullable-flag or auto-increment columns exist.
        /// </summary>
        private ITreeIndex groupIndex;

        /// <summary>
        /// Created only when a GROUP BY column exists. EmitGroupedRows reorders output rows by
        /// group key through it.
        /// </summary>
        private IGroupMap<GroupKey, ValueKey> groupedRows;

        private ColumnDefinition[] columnsCache;

        /// <summary>
        /// Block of inner rows loaded by FillJoinCache. While it is set, NextInnerRow and
        /// RewindInner read the cache instead of the cursor.
        /// </summary>
        private JoinCache joinCache;

        private bool nextCanSuspend;

        /// <summary>
        /// True when aggregates exist without any nullable-flag key column. EmitGroups then yields
        /// one row even from empty input and clears the flag afterwards.
        /// </summary>
        private bool scalarAggregate;

        /// <summary>
        /// Rows still allowed before the limit is hit. int.MaxValue means no limit;
        /// DecrementRemaining never goes below 0, and 0 stops further work.
        /// </summary>
        private int remainingRows;

        /// <summary>
        /// Limit and offset use -1 for "unset". SetPaging passes -1 to later stages, so only the
        /// stage it is called on applies them.
        /// </summary>
        private int rowLimit;

        private int rowOffset;

        private StateManager stateManager;

        /// <summary>
        /// Created only for join stages, and only FillJoinCache uses it, to size each cache block
        /// from measured timings.
        /// </summary>
        private QueryExecutor<TState>.CostEstimator costEstimator;

        private ISchemaTable schema;

        protected abstract ColumnDefinition[] BuildColumns(TState current, ISchemaTable table);

        protected abstract void ReleaseState(TState current);

        protected abstract TState OpenState(ISchemaTable table, IQueryClause queryClause, ColumnDefinition[] columns, int options);

        protected abstract void CloseState(TState current);

        /// <summary>
        /// Must return null once the cursor is exhausted, because every read loop here stops on
        /// null. The row passed in is a fresh ValueRow carrying the next sequence number.
        /// </summary>
        protected abstract ValueKey FetchNext(TState current, ValueKey row);

        /// <summary>
        /// Called only when the cursor is an IBitSet whose Reset reports true; otherwise the
        /// callers return -1 without asking the subclass.
        /// </summary>
        protected abstract int CountRows(TState current);

        protected abstract int CountPending(TState current);

        protected abstract void ApplyOptions(TState current, IValueSink sink);

        /// <summary>
        /// The constructor sets defaults: no limit (remainingRows int.MaxValue), offset and limit
        /// -1, and batch size 100. The cost estimator exists only for join kinds.
        /// </summary>
        protected QueryExecutor(IQueryClause queryClause, FeatureKind2 featureKind, StateManager manager)
        {
            this.rowSequence = 0;
            this.state = default(TState);
            this.clause = null;
            this.fetchBatchSize = 100;
            this.needsGroupEvaluation = false;
            this.bufferFilled = false;
            this.havingExtraColumns = new ItemList<IElementNode>();
            this.groupByExtraColumns = new ItemList<IElementNode>();
            this.selectColumnCount = -1;
            this.rows = new ItemList<ValueKey>();
            this.nextCanSuspend = false;
            this.scalarAggregate = false;
            this.remainingRows = int.MaxValue;
            this.rowLimit = -1;
            this.rowOffset = -1;
            this.unlimitedBuffer = false;
            this.clause = queryClause;
            this.kind = featureKind;
            bool flag = !this.IsJoin();
            if (!flag)
            {
                this.costEstimator = new QueryExecutor<TState>.CostEstimator();
            }
            this.stateManager = manager;
        }

        private bool IsLimitReached()
        {
            bool result = this.remainingRows == 0;
            return result;
        }

        private void DecrementRemaining(bool stmAggregationOp, bool qUeryEngineOp)
        {
            // AggregateRows passes (true, true) and counts only when neither groupIndex nor
            // groupedRows exists. EmitGroups passes (false, true) and counts only without
            // groupedRows. EmitGroupedRows passes (false, false) and always counts. A row
            // therefore counts once, at the step that finally emits it.
            bool flag = (this.groupIndex == null || !stmAggregationOp) && (this.groupedRows == null || !qUeryEngineOp);
            if (flag && this.remainingRows > 0)
            {
                this.remainingRows--;
            }
        }

        private bool IsBufferFull()
        {
            bool result = this.GetRows().Size() >= (this.unlimitedBuffer ? int.MaxValue : this.maxRowsInBuffer);
            return result;
        }

        /// <summary>
        /// Joins one outer row with every remaining inner row, starting from pagedOutRow and
        /// reading on through NextInnerRow until it gets null. For a select stage there is no outer
        /// row, and the fetched row is wrapped in a one-item list, or null at the end.
        /// </summary>
        private ItemList<ValueKey> JoinRows(ValueKey newClientRow, ValueKey pagedOutRow)
        {
            Check.Assert(this.kind == FeatureKind2.Select || newClientRow != null);
            ItemList<ValueKey> newClientRows;
            if (this.kind == FeatureKind2.Select)
            {
                if (pagedOutRow == null)
                {
                    newClientRows = null;
                }
                else
                {
                    newClientRows = new ItemList<ValueKey>();
                    newClientRows.Add(pagedOutRow);
                }
                return newClientRows;
            }
            newClientRows = new ItemList<ValueKey>();
            while (pagedOutRow != null)
            {
                this.stateManager.CheckForCancellation();
                ValueKey namedClientRow = this.CombineRows(newClientRow, pagedOutRow);
                // A pair counts as a match when there is no target column or the column evaluates
                // to LogicalValue.True on the combined row. Each match is recorded so outer and
                // full joins can later tell which rows never matched.
                bool flag5 = this.targetColumn == null || this.targetColumn.GetValueFromRow(namedClientRow).Equals(LogicalValue.True);
                if (flag5)
                {
                    newClientRows.Add(namedClientRow);
                    this.RecordMatch(newClientRow, pagedOutRow);
                }
                pagedOutRow = this.NextInnerRow();
            }
            // An outer row that matched nothing is remembered for padding. An anti join then drops
            // all combined rows; its output comes only from the unmatched rows that CollectRows
            // emits later.
            bool flag6 = newClientRows.Size() == 0;
            if (flag6)
            {
                this.RecordUnmatched(newClientRow);
            }
            bool flag7 = this.kind == FeatureKind2.AntiJoin;
            if (flag7)
            {
                newClientRows.Clear();
            }
            return newClientRows;
        }

        /// <summary>
        /// Builds a combined row from an outer row and an inner row. A missing side is filled with
        /// EmptyFilter placeholders: innerColumnCount values appended for a missing inner row, or
        /// outerColumnCount values prepended for a missing outer row, which keeps column positions
        /// stable.
        /// </summary>
        private ValueKey CombineRows(ValueKey row, ValueKey pagedOutRow)
        {
            bool flag = pagedOutRow == null;
            ValueKey namedClientRow;
            if (flag)
            {
                namedClientRow = row.CreateEmptyClone();
                for (int i = 0; i < this.innerColumnCount; i++)
                {
                    namedClientRow.AddValue(EmptyFilter.Instance);
                }

            }
            else
            {
                bool flag2 = row == null;
                if (flag2)
                {
                    namedClientRow = pagedOutRow.CreateEmptyClone();
                    for (int i = 0; i < this.outerColumnCount; i++)
                    {
                        namedClientRow.AddLeadingValue(EmptyFilter.Instance);
                    }

                }
                else
                {
                    namedClientRow = row.CreateEmptyClone();
                    namedClientRow.CopyValuesFrom(pagedOutRow);
                }
            }
            return namedClientRow;
        }

        /// <summary>
        /// Restarts inner reading. A cached block rewinds in memory. Otherwise the cursor is
        /// reopened only when NeedsReopen says it was used, then CloseState runs and row numbering
        /// restarts.
        /// </summary>
        private void RewindInner(ValueKey row)
        {
            try
            {
                bool flag = this.joinCache != null;
                if (flag)
                {
                    this.joinCache.Rewind(row);
                }
                else
                {
                    bool needsReopen = this.NeedsReopen();
                    if (needsReopen)
                    {
                        this.ReopenState();
                    }
                    this.CloseState(this.state);
                    this.rowSequence = 0;
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        private ValueKey NextInnerRow()
        {
            ValueKey result;
            try
            {
                bool flag = this.joinCache != null;
                if (flag)
                {
                    result = this.joinCache.NextItem();
                }
                else
                {
                    this.freshState = false;
                    result = this.FetchNext(this.state, new ValueRow(this.rowSequence = this.rowSequence + 1));
                }
            }
            catch (System.Exception)
            {
                throw;
            }
            return result;
        }

        private bool HasBitSet()
        {
            // The bit-set features are usable only when the cursor implements IBitSet and its
            // Reset call returns true. Every bit-set helper below goes through this check.
            bool result = this.state is IBitSet && ((IBitSet)this.state).Reset();
            return result;
        }

        private bool NeedsReopen()
        {
            bool result;
            // A fresh cursor never needs reopening. A cursor without bit-set support always does.
            // One with bit-set support needs it only when its set is not empty.
            bool flag = this.freshState;
            if (flag)
            {
                result = false;
            }
            else
            {
                bool flag2 = !this.HasBitSet();
                if (flag2)
                {
                    result = true;
                }
                else
                {
                    result = !((IBitSet)this.state).IsEmpty();
                }
            }
            return result;
        }

        private int GetBlockSize()
        {
            // Block size is the first set bit when it is positive; otherwise it is 1. For example,
            // a first set bit of 3 gives 3, and a plain cursor gives 1.
            if (this.HasBitSet())
            {
                int num = ((IBitSet)this.state).GetFirstSet();
                bool flag = num > 0;
                if (flag)
                {
                    return num;
                }
            }
            return 1;
        }

        private void SetBlock(int cb)
        {
            bool flag = this.HasBitSet();
            if (flag)
            {
                ((IBitSet)this.state).SetBit(cb);
            }
        }

        private int CountInnerRows()
        {
            int result;
            try
            {
                // Both count helpers return -1 when the cursor has no bit-set support.
                // FillJoinCache ignores these counts in that case and falls back to
                // fetchBatchSize.
                bool flag = !this.HasBitSet();
                if (flag)
                {
                    result = -1;
                }
                else
                {
                    result = this.CountRows(this.state);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
            return result;
        }

        private int CountPendingRows()
        {
            int result;
            try
            {
                bool flag = !this.HasBitSet();
                if (flag)
                {
                    result = -1;
                }
                else
                {
                    result = this.CountPending(this.state);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
            return result;
        }

        /// <summary>
        /// Reads one inner row, joins it with dummyRow, and sends any non-empty result through the
        /// next stage's ExecuteBatch. The output is copied into a new list because the next stage
        /// clears and reuses its buffer. A null return tells the select loop that input is
        /// exhausted.
        /// </summary>
        private ItemList<ValueKey> FetchJoinedRows(ValueKey dummyRow, bool rewind)
        {
            bool flag = rewind;
            if (flag)
            {
                this.RewindInner(dummyRow);
            }
            ValueKey newClientRow = this.NextInnerRow();
            ItemList<ValueKey> newClientRows = this.JoinRows(dummyRow, newClientRow);
            bool flag2 = newClientRows == null || newClientRows.Size() == 0;
            ItemList<ValueKey> result;
            if (flag2)
            {
                result = newClientRows;
            }
            else
            {
                ItemList<ValueKey> joinedRows = new ItemList<ValueKey>();
                joinedRows.AddAll((this.next == null) ? newClientRows : this.next.ExecuteBatch(newClientRows));
                result = joinedRows;
            }
            return result;
        }

        private ItemList<ValueKey> AggregateRows(ItemList<ValueKey> dummyRows, bool forceMatch)
        {
            // With no select columns, rows pass through unchanged and no limit counting happens
            // here.
            bool flag = this.selectColumns.Count == 0;
            if (flag)
            {
                return dummyRows;
            }
            ItemList<ValueKey> newRows = new ItemList<ValueKey>();
            ItemEnumerator<ValueKey> rowIterator = dummyRows.GetItemEnumerator();
            try
            {
                while (rowIterator.MoveNext())
                {
                    ValueKey dummyRow = rowIterator.Current;
                    bool flag2 = this.IsLimitReached();
                    if (flag2)
                    {
                        break;
                    }
                    INodeList queryExtracotr = null;
                    bool flag3 = true;
                    // Scans only the trailing columns at index selectColumnCount and above, from
                    // last to first, skipping writable ones. Nullable-flag or auto-increment
                    // columns supply a grouping key list. Any other such column must be a
                    // LogicalValue that gates the row, unless forceMatch is set.
                    for (int i = this.selectColumns.Count - 1; i >= this.selectColumnCount && flag3; i--)
                    {
                        IElementNode field = this.selectColumns[i];
                        bool flag4 = field.IsWritable();
                        if (flag4)
                        {
                            continue;
                        }
                        INodeItem newField = field.GetValueFromRow(dummyRow);
                        bool flag5 = field.IsNullableFlag() || field.IsAutoIncrement();
                        if (flag5)
                        {
                            queryExtracotr = (INodeList)newField;
                            field.BindIndex(this.groupIndex);
                        }
                        else
                        {
                            Check.Assert(newField is LogicalValue);
                            flag3 = forceMatch || newField.Equals(LogicalValue.True);
                        }
                    }

                    bool flag6 = flag3;
                    if (!flag6)
                    {
                        continue;
                    }
                    ValueKey newClientRow2 = null;
                    ItemList<object[]> offBranchAttr = null;
                    // With a group index, the row feeds group rows instead of producing its own
                    // output row. Without a key list it goes into one group registered under a
                    // null key. With a key list, each key from NextKey creates a group, and the
                    // row is accumulated into every one of them.
                    bool flag7 = this.groupIndex != null;
                    if (flag7)
                    {
                        bool flag8 = queryExtracotr == null;
                        if (flag8)
                        {
                            GroupRow newSum = new KeyedGroupRow(dummyRow.GetRowNumber(), true, queryExtracotr);
                            this.groupIndex.AddGroup(queryExtracotr, newSum);
                            newClientRow2 = newSum;
                        }
                        else
                        {
                            INodeList theKey = queryExtracotr.NextKey(true);
                            while (theKey != null)
                            {
                                bool flag10 = offBranchAttr == null;
                                if (flag10)
                                {
                                    offBranchAttr = new ItemList<object[]>();
                                }
                                GroupRow newSum = new KeyedGroupRow(dummyRow.GetRowNumber(), true, theKey);
                                this.groupIndex.AddGroup(theKey, newSum);
                                object[] pair = new object[]
                                {
                                    theKey,
                                    newSum
                                };
                                offBranchAttr.Add(pair);
                                newClientRow2 = newSum;
                                theKey = queryExtracotr.NextKey(false);
                            }
                        }
                        // Keys were present but NextKey produced none, so this input row
                        // contributes to no group and is skipped.
                        bool flag9 = newClientRow2 == null;
                        if (flag9)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // Without aggregation, each accepted input row becomes one new output row
                        // with the same row number, filled by FillAggregateRow below.
                        newClientRow2 = new ValueRow(dummyRow.GetRowNumber());
                        newRows.Add(newClientRow2);
                    }
                    bool flag11 = queryExtracotr == null || offBranchAttr == null;
                    if (flag11)
                    {
                        this.FillAggregateRow(dummyRow, newClientRow2, queryExtracotr, forceMatch);
                    }
                    else
                    {
                        ItemEnumerator<object[]> pairIterator = offBranchAttr.GetItemEnumerator();
                        try
                        {
                            while (pairIterator.MoveNext())
                            {
                                object[] current = pairIterator.Current;
                                queryExtracotr = (INodeList)current[0];
                                newClientRow2 = (GroupRow)current[1];
                                this.FillAggregateRow(dummyRow, newClientRow2, queryExtracotr, forceMatch);
                            }
                        }
                        finally
                        {
                            bool flag12 = pairIterator != null;
                            if (flag12)
                            {
                                ((IDisposable)pairIterator).Dispose();
                            }
                        }
                    }
                    this.DecrementRemaining(true, true);
                }
            }
            finally
            {
                bool flag13 = rowIterator != null;
                if (flag13)
                {
                    ((IDisposable)rowIterator).Dispose();
                }
            }
            return newRows;
        }

        private void FillAggregateRow(ValueKey aClientRow, ValueKey aCandidateRow, INodeList dummyOutput, bool appendSum)
        {
            // Fills the row in a fixed layout: select columns first, then group-by extras, then
            // having extras. The offsets also index accumulators; for example, 3 select columns, 2
            // group-by extras and 1 having extra use positions 0-2, 3-4 and 5.
            this.CopyColumns(aClientRow, aCandidateRow, this.selectColumns, this.selectColumnCount, 0, this.groupIndex, dummyOutput, appendSum);
            this.CopyColumns(aClientRow, aCandidateRow, this.groupByExtraColumns, this.groupByExtraColumns.Size(), this.selectColumnCount, this.groupIndex, dummyOutput, appendSum);
            this.CopyColumns(aClientRow, aCandidateRow, this.havingExtraColumns, this.havingExtraColumns.Size(), this.selectColumnCount + this.groupByExtraColumns.Size(), this.groupIndex, dummyOutput, appendSum);
        }

        private void CopyColumns(ValueKey aClientRow, ValueKey aCandidateRow, ItemList<IElementNode> fields, int fieldCount, int fieldPosOffset, ITreeIndex sumOutput, INodeList dummyOutput, bool appendSum)
        {
            for (int i = 0; i < fieldCount; i++)
            {
                IElementNode field = fields[i];
                // Aggregate columns first add this input row to the accumulator of the group
                // identified by dummyOutput. The current value is then appended in either case, so
                // positions stay aligned.
                bool flag = field.IsUnique();
                if (flag)
                {
                    ((AliasedNode)field).Accumulate(sumOutput.GetAccumulator(dummyOutput), i + fieldPosOffset, appendSum);
                }
                INodeItem fieldValue = field.GetValueFromRow(aClientRow);
                aCandidateRow.AddValue(fieldValue);
            }

        }

        /// <summary>
        /// Sets paging for this stage. The next stage gets -1 for limit and offset, so they apply
        /// only here, but it shares the buffer bound and the fetch batch size.
        /// </summary>
        public void SetPaging(int limit, int offset, int maxRowsInBuffer, int curMemExecStepForFetching)
        {
            this.rowLimit = limit;
            this.rowOffset = offset;
            this.maxRowsInBuffer = maxRowsInBuffer;
            this.fetchBatchSize = curMemExecStepForFetching;
            Check.Assert(this.maxRowsInBuffer >= 10);
            bool flag = this.next != null;
            if (flag)
            {
                this.next.SetPaging(-1, -1, maxRowsInBuffer, curMemExecStepForFetching);
            }
        }

        public ItemList<ValueKey> ExecuteBatch(ItemList<ValueKey> dummyRows)
        {
            // The shared buffer is cleared first, so a reached limit returns an empty list.
            this.rows.Clear();
            bool flag = this.IsLimitReached();
            ItemList<ValueKey> result;
            if (flag)
            {
                result = this.GetRows();
            }
            else
            {
                bool flag2 = this.kind == FeatureKind2.Select;
                if (flag2)
                {
                    bool flag3 = this.hasSucceedings;
                    // On a fresh call, later suspendable stages first load their next or first
                    // block. When the previous call stopped on a full buffer, that block is still
                    // loaded and is continued instead.
                    bool flag4 = this.nextCanSuspend && !this.bufferFilled;
                    if (flag4)
                    {
                        flag3 = this.TryAdvance(this.hasSucceedings);
                    }
                    // The outer loop repeats until EmitGroups reports that it has output or has
                    // flushed everything. The inner loop walks through all cache blocks of the
                    // later stages while the buffer has room.
                    do
                    {
                        bool moreBlocks;
                        this.bufferFilled = false;
                        do
                        {
                            // Only the first fetch of a pass may rewind. Later fetches continue
                            // the cursor. A select stage's buffer can fill mid-pass, which sets
                            // bufferFilled and keeps the cursor position for the next call.
                            ItemList<ValueKey> intermediateDummyRows = this.FetchJoinedRows(null, flag3);
                            while (intermediateDummyRows != null)
                            {
                                this.stateManager.CheckForCancellation();
                                this.GetRows().AddAll(this.AggregateRows(intermediateDummyRows, false));
                                bool flag5 = this.IsLimitReached() || (!this.IsJoin() && this.IsBufferFull());
                                if (flag5)
                                {
                                    this.bufferFilled = true;
                                    break;
                                }
                                intermediateDummyRows = this.FetchJoinedRows(null, false);
                            }
                            flag3 = !this.bufferFilled;
                            // Another block is processed only when later stages can suspend, the
                            // buffer has room, the limit is not reached, and TryAdvance(false)
                            // moves to the next block combination.
                            moreBlocks = this.nextCanSuspend && !this.IsBufferFull() && !this.IsLimitReached() && this.TryAdvance(false);
                        }
                        while (moreBlocks);
                        // When the chain produced nothing, rows left over in later join stages
                        // (unmatched outer or inner rows) are collected and aggregated instead.
                        bool flag6 = this.GetRows().Size() == 0;
                        if (flag6)
                        {
                            this.GetRows().AddAll(this.AggregateRows(this.CollectRows(), false));
                        }
                    }
                    while (!this.EmitGroups(!this.bufferFilled));
                    this.EmitGroupedRows();
                }
                else
                {
                    // A join stage receives outer rows from the previous stage. Each one rewinds
                    // the inner side and is joined against all inner rows.
                    ItemEnumerator<ValueKey> rowIterator = dummyRows.GetItemEnumerator();
                    try
                    {
                        while (rowIterator.MoveNext())
                        {
                            ValueKey dummyRow = rowIterator.Current;
                            this.GetRows().AddAll(this.FetchJoinedRows(dummyRow, true));
                        }
                    }
                    finally
                    {
                        bool flag13 = rowIterator != null;
                        if (flag13)
                        {
                            ((IDisposable)rowIterator).Dispose();
                        }
                    }
                }
                result = this.GetRows();
            }
            return result;
        }

        public ItemList<ValueKey> CollectRows()
        {
            // Unmatched outer rows come before unmatched inner rows. Both collectors run only
            // once, because they clear their tracking state.
            ItemList<ValueKey> memRows = new ItemList<ValueKey>();
            memRows.AddAll(this.CollectUnmatchedOuterRows());
            memRows.AddAll(this.CollectUnmatchedInnerRows());
            bool flag = this.next != null;
            ItemList<ValueKey> pagedClientRows;
            if (flag)
            {
                ItemList<ValueKey> concatenatedExtendedRows = new ItemList<ValueKey>();
                bool flag2 = memRows.Size() > 0;
                if (flag2)
                {
                    // The collected rows are joined by the next stage against each of its cache
                    // blocks in turn. The next stage's own leftovers are then appended.
                    bool flag3 = this.IsJoin() && this.next.TryAdvance(true);
                    do
                    {
                        concatenatedExtendedRows.AddAll(this.next.ExecuteBatch(memRows));
                    }
                    while (flag3 && this.next.TryAdvance(false));
                }
                concatenatedExtendedRows.AddAll(this.next.CollectRows());
                memRows = concatenatedExtendedRows;
            }
            pagedClientRows = memRows;
            return pagedClientRows;
        }

        public ValueKey PadRow(ValueKey dummyRow)
        {
            // Appends a null value for each inner column of this stage and every later stage, so a
            // row built for no input has the full column count.
            for (int i = 0; i < this.innerColumnCount; i++)
            {
                dummyRow.AddValue(new RecordValue(null));
            }

            ValueKey result;
            if (this.next != null)
            {
                result = this.next.PadRow(dummyRow);
            }
            else
            {
                result = dummyRow;
            }
            return result;
        }

        private void PrepareAggregation()
        {
            // Counts column roles: withAggregates for unique (aggregate) columns, withSum for
            // nullable-flag columns, withAvg for those that are also read-only, and
            // withWordAndSign for auto-increment columns. These counts decide whether a group
            // index, an unlimited buffer or a scalar aggregate is used.
            int withAggregates = 0;
            int withSum = 0;
            int withAvg = 0;
            int withWordAndSign = 0;
            ItemEnumerator<IElementNode> columnIterator = this.selectColumns.GetItemEnumerator();
            try
            {
                while (columnIterator.MoveNext())
                {
                    IElementNode field = columnIterator.Current;
                    field.Resolve(this.schema);
                    bool flag = field.IsUnique();
                    if (flag)
                    {
                        withAggregates++;
                        this.needsGroupEvaluation = (this.needsGroupEvaluation || ((AliasedNode)field).NeedsGroupEvaluation());
                    }
                    bool flag2 = field.IsNullableFlag();
                    if (flag2)
                    {
                        withSum++;
                        bool flag3 = field.IsReadOnly();
                        if (flag3)
                        {
                            withAvg++;
                        }
                    }
                    bool flag4 = field.IsAutoIncrement();
                    if (flag4)
                    {
                        withWordAndSign++;
                    }
                }
            }
            finally
            {
                bool flag5 = columnIterator != null;
                if (flag5)
                {
                    ((IDisposable)columnIterator).Dispose();
                }
            }
            // Extra columns get sort ordinals after the select columns, group-by extras before
            // having extras. For example, with 4 select columns and 2 group-by extras, those get 4
            // and 5, and the first having extra gets 6.
            int firstField = this.selectColumnCount;
            bool flag6 = this.groupByColumn != null;
            if (flag6)
            {
                this.groupedRows = new GroupMap<GroupKey, ValueKey>();
                ItemEnumerator<IElementNode> groupIterator = this.groupByExtraColumns.GetItemEnumerator();
                try
                {
                    while (groupIterator.MoveNext())
                    {
                        IElementNode field = groupIterator.Current;
                        field.SetSortOrdinal(firstField++);
                    }
                }
                finally
                {
                    bool flag7 = groupIterator != null;
                    if (flag7)
                    {
                        ((IDisposable)groupIterator).Dispose();
                    }
                }
                this.groupByColumn.Resolve(this.schema);
            }
            bool flag8 = this.havingColumn != null;
            if (flag8)
            {
                ItemEnumerator<IElementNode> havingIterator = this.havingExtraColumns.GetItemEnumerator();
                try
                {
                    while (havingIterator.MoveNext())
                    {
                        IElementNode field = havingIterator.Current;
                        field.SetSortOrdinal(firstField++);
                        bool flag9 = field.IsUnique();
                        if (flag9)
                        {
                            withAggregates++;
                        }
                    }
                }
                finally
                {
                    bool flag10 = havingIterator != null;
                    if (flag10)
                    {
                        ((IDisposable)havingIterator).Dispose();
                    }
                }
                this.havingColumn.Resolve(this.schema);
            }
            // Any aggregate, key or auto-increment column needs a group index. When withAvg is
            // non-zero the buffer stays bounded, and that combination with auto-increment columns
            // throws instead.
            bool flag11 = withAggregates > 0 || withSum > 0 || withWordAndSign > 0;
            if (flag11)
            {
                this.unlimitedBuffer = (withAvg == 0);
                bool flag12 = this.unlimitedBuffer || withWordAndSign <= 0;
                if (flag12)
                {
                    this.groupIndex = new RowCollector();
                }
                else
                {
                    throw new System.Exception("ORDER BY cannot be used in this expression.");
                }
            }
            // A scalar aggregate has aggregates but no nullable-flag key columns, so it always
            // yields exactly one group.
            this.scalarAggregate = (withAggregates > 0 && withSum == 0);
        }

        private void PrepareJoinTracking()
        {
            // Right and full joins track matched inner rows. Left, full and anti joins track
            // matched and pending outer rows.
            bool flag = this.kind != FeatureKind2.RightOuterJoin && this.kind != FeatureKind2.FullOuterJoin;
            if (!flag)
            {
                this.matchedInnerRows = new Dictionary<int, object>();
            }
            flag = this.kind != FeatureKind2.LeftOuterJoin && this.kind != FeatureKind2.FullOuterJoin && this.kind != FeatureKind2.AntiJoin;
            if (!flag)
            {
                this.unmatchedOuterRows = new PendingRowMap();
                this.matchedOuterRows = new Dictionary<int, object>();
            }
        }

        /// <summary>
        /// Moves finished groups into the rows buffer. A group is finished when it is no longer
        /// open, or in every case when flushAll is set. The return value is false only when nothing
        /// was emitted and more input should be read. An empty index returns true at once, except
        /// for a scalar aggregate, which builds one padded all-null row so even empty input yields
        /// a result row.
        /// </summary>
        private bool EmitGroups(bool flushAll)
        {
            bool flag = this.groupIndex != null && !this.groupIndex.IsEmpty();
            bool result;
            if (!flag)
            {
                bool flag2 = this.scalarAggregate;
                if (!flag2)
                {
                    return true;
                }
                ValueKey nullDrivenRow = this.PadRow(new ValueRow(0));
                ItemList<ValueKey> nullDrivenRows = new ItemList<ValueKey>();
                nullDrivenRows.Add(nullDrivenRow);
                this.AggregateRows(nullDrivenRows, true);
            }
            this.scalarAggregate = false;
            this.GetRows().Clear();
            ItemList<INodeList> succeedingRowKeys = new ItemList<INodeList>();
            try
            {
                // Without group evaluation, HAVING or GROUP BY, group rows are emitted as they
                // are. Otherwise, each aggregate select column is evaluated on the group and
                // HAVING filters it.
                bool flag3 = this.needsGroupEvaluation || this.havingColumn != null || this.groupByColumn != null;
                if (!flag3)
                {
                    foreach (GroupRow curSum in this.groupIndex.GetGroups())
                    {
                        bool flag4 = !curSum.IsOpen() || flushAll;
                        if (flag4)
                        {
                            bool flag5 = this.IsLimitReached();
                            if (flag5)
                            {
                                // Setting flushAll before returning makes the finally block
                                // release all groups, since no further output is wanted after the
                                // limit.
                                flushAll = true;
                                result = true;
                                return result;
                            }
                            succeedingRowKeys.Add(curSum.GetKey());
                            this.GetRows().Add(curSum);
                            this.DecrementRemaining(false, true);
                        }
                    }
                    result = (flushAll || this.GetRows().Size() > 0);
                }
                else
                {
                    foreach (GroupRow curSum2 in this.groupIndex.GetGroups())
                    {
                        bool flag10 = !curSum2.IsOpen() || flushAll;
                        if (flag10)
                        {
                            bool flag11 = this.IsLimitReached();
                            if (flag11)
                            {
                                flushAll = true;
                                result = true;
                                return result;
                            }
                            succeedingRowKeys.Add(curSum2.GetKey());
                            for (int i = 0; i < this.selectColumnCount; i++)
                            {
                                IElementNode field2 = this.selectColumns[i];
                                bool flag12 = field2.IsUnique();
                                if (flag12)
                                {
                                    field2.GetValueAt(curSum2);
                                }
                            }

                            bool flag13 = this.havingColumn == null;
                            if (flag13)
                            {
                                this.GetRows().Add(curSum2);
                                this.DecrementRemaining(false, true);
                            }
                            else
                            {
                                bool flag14 = this.havingColumn.GetValueAt(curSum2).Equals(LogicalValue.True);
                                if (flag14)
                                {
                                    // A passing group loses its trailing having-extra values. For
                                    // example, with 2 having extras, the last two values are
                                    // removed, so only select and group-by values remain for
                                    // EmitGroupedRows.
                                    int i3 = this.havingExtraColumns.Size();
                                    for (int removePosFromAgg = curSum2.Count - 1; removePosFromAgg >= 0 && i3 > 0; i3--)
                                    {
                                        curSum2.RemoveAt(removePosFromAgg);
                                        removePosFromAgg--;
                                    }
                                    this.GetRows().Add(curSum2);
                                    this.DecrementRemaining(false, true);
                                }
                            }
                        }
                    }
                    result = (flushAll || this.GetRows().Size() > 0);
                }
            }
            finally
            {
                // Emitted groups are released by key so open groups can keep accumulating. A null
                // argument is passed when flushing, so every group is released.
                this.groupIndex.ReleaseGroups((!flushAll) ? succeedingRowKeys : null);
            }
            return result;
        }

        private void EmitGroupedRows()
        {
            // Only runs with GROUP BY. It keys each emitted row by its group value, strips the
            // trailing group-by extra values, and re-adds the rows in the order the group map
            // returns them, up to the limit.
            bool flag = this.groupByColumn == null;
            if (!flag)
            {
                try
                {
                    ItemEnumerator<ValueKey> rowIterator = this.GetRows().GetItemEnumerator();
                    try
                    {
                        while (rowIterator.MoveNext())
                        {
                            ValueKey rowGroup = rowIterator.Current;
                            FilterBase2 groupKey = (FilterBase2)this.groupByColumn.GetValueAt(rowGroup);
                            int numFields = this.groupByExtraColumns.Size();
                            int i;
                            for (i = rowGroup.Count - 1; i >= 0 && numFields > 0; numFields--)
                            {
                                rowGroup.RemoveAt(i);
                                i--;
                            }
                            this.groupedRows.Add(groupKey, rowGroup);
                        }
                    }
                    finally
                    {
                        bool flag2 = rowIterator != null;
                        if (flag2)
                        {
                            ((IDisposable)rowIterator).Dispose();
                        }
                    }
                    this.GetRows().Clear();
                    foreach (ValueKey a in this.groupedRows.GetValues())
                    {
                        bool flag3 = this.IsLimitReached();
                        if (flag3)
                        {
                            break;
                        }
                        this.GetRows().Add(a);
                        this.DecrementRemaining(false, false);
                    }
                }
                finally
                {
                    // The map is cleared even on failure, so the next batch starts without stale
                    // groups.
                    this.groupedRows.Clear();
                }
            }
        }

        /// <summary>
        /// Rows are identified by GetRowHash, not by reference. Matching an outer row also removes
        /// it from the pending unmatched map, so it will not be padded later.
        /// </summary>
        private void RecordMatch(ValueKey newClientRow, ValueKey pagedOutRow)
        {
            bool flag = this.matchedInnerRows != null;
            if (flag)
            {
                int hashCode = pagedOutRow.GetRowHash();
                bool flag3 = !this.matchedInnerRows.ContainsKey(hashCode);
                if (flag3)
                {
                    this.matchedInnerRows.Add(hashCode, QueryExecutor<TState>.MarkerValue);
                }
            }
            bool flag5 = this.matchedOuterRows != null;
            if (flag5)
            {
                int hashCode3 = newClientRow.GetRowHash();
                bool flag6 = !this.matchedOuterRows.ContainsKey(hashCode3);
                if (flag6)
                {
                    this.matchedOuterRows.Add(hashCode3, QueryExecutor<TState>.MarkerValue);
                }
                bool flag7 = this.unmatchedOuterRows != null;
                if (flag7)
                {
                    this.unmatchedOuterRows.Remove(hashCode3);
                }
            }
        }

        private void RecordUnmatched(ValueKey dummyRow)
        {
            bool flag = this.unmatchedOuterRows == null;
            if (!flag)
            {
                int hashCode = dummyRow.GetRowHash();
                // An outer row that matched on an earlier pass is not made pending again.
                bool flag2 = !this.matchedOuterRows.ContainsKey(hashCode);
                if (flag2)
                {
                    this.unmatchedOuterRows.Put(hashCode, dummyRow);
                }
            }
        }

        private ItemList<ValueKey> CollectUnmatchedInnerRows()
        {
            ItemList<ValueKey> unmatchedRows = new ItemList<ValueKey>();
            bool flag = this.matchedInnerRows == null;
            ItemList<ValueKey> newClientRows;
            if (flag)
            {
                newClientRows = unmatchedRows;
            }
            else
            {
                // The cache is detached so RewindInner and NextInnerRow scan the whole underlying
                // cursor, and it is restored in the finally block. When a cache was in use, the
                // block is reset to 1 and reading repeats while the cursor reports pending rows.
                JoinCache oldList = this.joinCache;
                this.joinCache = null;
                try
                {
                    this.RewindInner(null);
                    bool flag2 = oldList != null;
                    if (flag2)
                    {
                        this.SetBlock(1);
                        this.CountInnerRows();
                    }
                    do
                    {
                        ValueKey newClientRow;
                        while ((newClientRow = this.NextInnerRow()) != null)
                        {
                            bool flag3 = this.matchedInnerRows.ContainsKey(newClientRow.GetRowHash());
                            if (!flag3)
                            {
                                unmatchedRows.Add(this.CombineRows(null, newClientRow));
                            }
                        }
                    }
                    while (oldList != null && this.CountPendingRows() > 0);
                }
                finally
                {
                    this.joinCache = oldList;
                }
                // Clearing the set makes this collection happen only once per open.
                this.matchedInnerRows = null;
                newClientRows = unmatchedRows;
            }
            return newClientRows;
        }

        private ItemList<ValueKey> CollectUnmatchedOuterRows()
        {
            ItemList<ValueKey> unmatchedRows = new ItemList<ValueKey>();
            bool flag = this.unmatchedOuterRows == null;
            ItemList<ValueKey> newClientRows;
            if (flag)
            {
                newClientRows = unmatchedRows;
            }
            else
            {
                ItemEnumerator<ValueKey> rowIterator = this.unmatchedOuterRows.GetValues().GetItemEnumerator();
                try
                {
                    while (rowIterator.MoveNext())
                    {
                        ValueKey pagedOutRow = rowIterator.Current;
                        unmatchedRows.Add(this.CombineRows(pagedOutRow, null));
                    }
                }
                finally
                {
                    bool flag2 = rowIterator != null;
                    if (flag2)
                    {
                        ((IDisposable)rowIterator).Dispose();
                    }
                }
                // Both outer tracking structures are dropped, so outer rows are padded and emitted
                // only once.
                this.unmatchedOuterRows = null;
                this.matchedOuterRows = null;
                newClientRows = unmatchedRows;
            }
            return newClientRows;
        }

        public ItemList<ValueKey> GetRows()
        {
            return this.rows;
        }

        public IRowSource AsOperator()
        {
            return this;
        }

        public int GetRowsCount()
        {
            return this.rows.Size();
        }

        /// <summary>
        /// Open must run before any fetching. It stores schema and outer columns, sets the range,
        /// opens the cursor and resolves inner columns, then opens the next stage with the outer
        /// and inner columns concatenated. For example, 3 outer and 2 inner columns open the next
        /// stage with an outer count of 5.
        /// </summary>
        public void Open(ISchemaTable eInv, int outerCount, ColumnDefinition[] metaFields)
        {
            Check.Assert(outerCount >= 0);
            this.schema = eInv;
            this.outerColumns = metaFields;
            this.outerColumnCount = outerCount;
            this.schema.SetRange(this.rowLimit, this.rowOffset);
            this.ReopenState();
            Check.Assert(this.state != null);
            this.innerColumns = this.ResolveInnerColumns();
            this.innerColumnCount = this.innerColumns.Length;
            this.RegisterColumns();
            bool flag = this.next != null;
            ColumnDefinition[] childrenAsSign;
            int numSignFields;
            int numApplyFields;
            int i;
            if (flag)
            {
                numSignFields = ((this.outerColumns == null) ? 0 : this.outerColumns.Length);
                numApplyFields = this.innerColumns.Length;
                childrenAsSign = new ColumnDefinition[numSignFields + numApplyFields];
                i = 0;
                while (i < numSignFields)
                {
                    childrenAsSign[i] = this.outerColumns[i];
                    i++;
                }

                i = 0;
                while (i < numApplyFields)
                {
                    childrenAsSign[numSignFields + i] = this.innerColumns[i];
                    i++;
                }

                this.next.Open(this.schema, this.outerColumnCount + this.innerColumnCount, childrenAsSign);
            }
            bool flag2 = this.kind == FeatureKind2.Select;
            if (flag2)
            {
                this.selectColumns = this.schema.GetSelectColumns();
                this.ApplyRecordLoader();
                this.selectColumnCount = this.schema.GetSelectColumnCount();
                // Splits the HAVING and GROUP BY lists into a head expression and extras before
                // PrepareAggregation, which needs both parts and the select count.
                this.havingColumn = this.SplitFirst(this.schema.GetHavingColumns(), this.havingExtraColumns);
                this.groupByColumn = this.SplitFirst(this.schema.GetGroupByColumns(), this.groupByExtraColumns);
                this.BindColumnSources(this.selectColumns);
                this.PrepareAggregation();
                this.nextCanSuspend = (this.next != null && this.next.CanSuspend());
            }
            else
            {
                // Join stages need no aggregation. They set up match tracking and build the filter
                // used to fill join caches.
                this.PrepareJoinTracking();
                this.filter = this.schema.CreateFilter(this.clause, this.outerColumnCount);
            }
            this.FindTargetColumn();
        }

        private void ReopenState()
        {
            bool flag = this.state != null;
            if (flag)
            {
                // Only this stage's cursor is released; false keeps the later stages open.
                this.ReleaseCursor(false);
            }
            // An explicit option from the expression context is used as given. Otherwise join
            // stages open with 16 and select stages with 0.
            int newClientRowOptions = this.schema.GetExpressionContext().GetOrdinal();
            bool flag2 = !ClientOptions.IsExplicit(newClientRowOptions);
            if (flag2)
            {
                newClientRowOptions = this.UsesJoinOptions() ? 16 : 0;
            }
            TState tmp = this.OpenState(this.schema, this.clause, this.outerColumns, newClientRowOptions);
            this.freshState = (tmp != null);
            this.state = tmp;
        }

        private void FindTargetColumn()
        {
            ItemEnumerator<IElementNode> columnIterator = this.schema.GetSelectColumns().GetItemEnumerator();
            try
            {
                while (columnIterator.MoveNext())
                {
                    IElementNode field = columnIterator.Current;
                    // The match is case-insensitive and stops at the first writable select column
                    // whose qualified name equals the clause name.
                    bool flag = field.IsWritable() && StringUtil2.CompareIgnoreCase(field.GetQualifiedName(), this.clause.GetName()) == 0;
                    if (flag)
                    {
                        this.targetColumn = field;
                        field.Resolve(this.schema);
                        break;
                    }
                }
            }
            finally
            {
                bool flag2 = columnIterator != null;
                if (flag2)
                {
                    ((IDisposable)columnIterator).Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the first item and copies the rest into d, which is cleared first. For example,
        /// [a, b, c] returns a and leaves d as [b, c]; an empty list returns null and leaves d
        /// empty.
        /// </summary>
        private IElementNode SplitFirst(ItemList<IElementNode> o, ItemList<IElementNode> d)
        {
            d.Clear();
            bool flag = o.Size() > 0;
            IElementNode result;
            if (flag)
            {
                for (int i = 1; i < o.Size(); i++)
                {
                    d.Add(o.GetAt(i));
                }

                result = o.GetAt(0);
            }
            else
            {
                result = null;
            }
            return result;
        }

        private bool UsesJoinOptions()
        {
            bool flag = this.kind != FeatureKind2.Select;
            return flag;
        }

        private ColumnDefinition[] ResolveInnerColumns()
        {
            ColumnDefinition[] result = this.BuildColumns(this.state, this.schema);
            return result;
        }

        private void RegisterColumns()
        {
            this.BuildColumnIndex(this.clause, this.schema, this.innerColumns);
        }

        private void ApplyRecordLoader()
        {
            IRecordLoader groupByInfo = this.schema.GetRecordLoader();
            bool flag = groupByInfo == null || !groupByInfo.HasColumnSchemas();
            if (!flag)
            {
                this.ApplyAggregates(groupByInfo, this.selectColumns);
            }
        }

        private void BindColumnSources(ItemList<IElementNode> fields)
        {
            ItemEnumerator<IElementNode> columnIterator = fields.GetItemEnumerator();
            try
            {
                while (columnIterator.MoveNext())
                {
                    IElementNode field = columnIterator.Current;
                    IElementNode nextField = field;
                    IElementNode tmpField;
                    // Walks up to the root node; only a BoundColumnNode root is tied to this
                    // stage's clause.
                    while ((tmpField = nextField.GetParent()) != null)
                    {
                        nextField = tmpField;
                    }
                    bool flag = nextField is BoundColumnNode;
                    if (flag)
                    {
                        ((BoundColumnNode)nextField).SetSource(this.clause);
                    }
                }
            }
            finally
            {
                bool flag2 = columnIterator != null;
                if (flag2)
                {
                    ((IDisposable)columnIterator).Dispose();
                }
            }
        }

        public void SetParent(IStatementContext aeFetcher)
        {
            this.next = aeFetcher;
        }

        /// <summary>
        /// Performs the first or a follow-up fetch into the shared buffer. On a first fetch the
        /// limit is widened by the offset, because skipped rows are still counted. For example,
        /// limit 10 and offset 5 allow 15 rows, of which the first 5 are dropped here.
        /// </summary>
        public bool EnablePrefetch(bool hasSucceedings)
        {
            this.hasSucceedings = hasSucceedings;
            int rowsToSkip = 0;
            bool flag = !hasSucceedings;
            if (!flag)
            {
                this.remainingRows = int.MaxValue;
                bool flag2 = this.rowLimit >= 0;
                if (flag2)
                {
                    this.remainingRows = this.rowLimit;
                    bool flag3 = this.rowOffset > 0;
                    if (flag3)
                    {
                        this.remainingRows += this.rowOffset;
                    }
                }
                bool flag4 = this.rowOffset > 0;
                if (flag4)
                {
                    rowsToSkip = this.rowOffset;
                }
            }
            ItemList<ValueKey> buffer;
            try
            {
                // A FetchAbortedException ends prefetching with false instead of propagating.
                buffer = this.ExecuteBatch(null);
            }
            catch (FetchAbortedException)
            {
                return false;
            }
            while (rowsToSkip > 0 && buffer != null && buffer.Size() > 0)
            {
                while (rowsToSkip > 0 && buffer.Size() > 0)
                {
                    buffer.RemoveAt(0);
                    rowsToSkip--;
                }
                bool flag6 = buffer.Size() <= 0;
                if (!flag6)
                {
                    return true;
                }
                // The buffer was used up by skipping, so a follow-up fetch refills it. buffer is
                // the same list as this.rows, so the loop sees the new rows. The follow-up also
                // clears hasSucceedings, so later batches do not rewind.
                this.EnablePrefetch(false);
            }
            bool result = buffer != null && buffer.Size() > 0;
            return result;
        }

        public bool CanSuspend()
        {
            // Only a join stage whose later stages are all joins can suspend between cache blocks.
            bool result = this.IsJoin() && (this.next == null || this.next.CanSuspend());
            return result;
        }

        /// <summary>
        /// Advances the block combination across the chain. With hasPrecedings set, every join
        /// stage loads its first block. Without it, the last stage tries its next block; when that
        /// is exhausted, the stage before it advances and the later ones restart from their first
        /// block.
        /// </summary>
        public bool TryAdvance(bool hasPrecedings)
        {
            bool flag = false;
            bool flag2 = this.next != null;
            if (flag2)
            {
                flag = this.next.TryAdvance(hasPrecedings);
                if (!flag)
                {
                    if (hasPrecedings)
                    {
                        return false;
                    }
                    // The next stage ran out while continuing, so this stage loads its next block
                    // and the next stage restarts from its first block.
                    return this.IsJoin() && this.FillJoinCache(false) && this.next.TryAdvance(true);
                }
                if (!hasPrecedings)
                {
                    return true;
                }
            }
            bool flag6 = !this.IsJoin();
            bool result;
            if (flag6)
            {
                result = flag;
            }
            else
            {
                // A join stage reports success when it loaded rows, or in every case when
                // starting, even if its first block is empty.
                result = (this.FillJoinCache(hasPrecedings) || hasPrecedings);
            }
            return result;
        }

        private bool IsJoin()
        {
            bool flag = this.kind != FeatureKind2.Select;
            return flag;
        }

        /// <summary>
        /// Loads the next block of inner rows into the join cache. With aoBackwards set, the cursor
        /// is rewound first; otherwise the cost estimator picks the block size. The cache is
        /// detached during loading so NextInnerRow reads the cursor. The method returns whether the
        /// block holds any row.
        /// </summary>
        private bool FillJoinCache(bool aoBackwards)
        {
            JoinCache tmpList = this.joinCache;
            bool flag = tmpList != null;
            if (flag)
            {
                tmpList.Clear();
            }
            else
            {
                tmpList = new JoinCache(this.filter, this.innerColumns, this.outerColumns);
            }
            this.joinCache = null;
            int rowsCount = -1;
            int withRelColCountOrFormerPos = this.GetBlockSize();
            bool fieldPosVector = this.HasBitSet();
            bool flag2 = aoBackwards;
            if (flag2)
            {
                this.RewindInner(null);
                rowsCount = this.CountInnerRows();
            }
            else
            {
                this.costEstimator.UpdateMetrics();
                withRelColCountOrFormerPos = this.costEstimator.ComputeBatchSize();
                this.SetBlock(withRelColCountOrFormerPos);
                rowsCount = this.CountPendingRows();
            }
            int posIncrement = withRelColCountOrFormerPos;
            this.costEstimator.BeginCycle(posIncrement);
            int posIterator = withRelColCountOrFormerPos;
            // Each pass raises the cache cap by the pending count, or by fetchBatchSize without
            // bit-set support, and adds rows until TryAdd refuses one. A pass that adds fewer rows
            // than its cap means the cursor is exhausted.
            while (posIterator > 0 && (!fieldPosVector || rowsCount > 0))
            {
                int currentRelCount = (fieldPosVector ? rowsCount : this.fetchBatchSize);
                tmpList.SetBatchSize(tmpList.GetCount() + currentRelCount);
                int numNewRows = tmpList.GetCount();
                while (tmpList.TryAdd(this.NextInnerRow()))
                {
                }
                bool flag3 = tmpList.GetCount() - numNewRows < currentRelCount;
                if (flag3)
                {
                    break;
                }
                posIterator--;
                bool flag4 = posIterator <= 0;
                if (!flag4)
                {
                    rowsCount = this.CountPendingRows();
                }
                else
                {
                    // On a rewind pass, a cache still smaller than fetchBatchSize gets another
                    // round of passes, and the recorded estimate grows by the block size each
                    // round.
                    bool flag5 = !aoBackwards;
                    if (!flag5)
                    {
                        bool flag6 = tmpList.GetCount() < this.fetchBatchSize;
                        if (flag6)
                        {
                            posIterator = withRelColCountOrFormerPos;
                            posIncrement += withRelColCountOrFormerPos;
                            rowsCount = this.CountPendingRows();
                        }
                    }
                }
            }
            // The estimate, the block reset to 1 and the row count are recorded for the next
            // ComputeBatchSize call, after the cache is attached again.
            this.costEstimator.SetEstimate(posIncrement);
            this.SetBlock(1);
            int numNewRows2 = tmpList.GetCount();
            this.joinCache = tmpList;
            this.costEstimator.RecordRows(numNewRows2);
            return numNewRows2 > 0;
        }

        public void ReleaseCursor(bool cf)
        {
            this.ReleaseState(this.state);
            this.state = default(TState);
            // Later stages are released only when cf is true.
            bool flag = !cf || this.next == null;
            if (!flag)
            {
                this.next.ReleaseCursor(cf);
            }
        }

        public int GetColumnCount()
        {
            return this.GetColumns().Length;
        }

        /// <summary>
        /// Builds one column definition per element of each output select column. Each element gets
        /// its position in the whole row and its position within its field. For example, fields a
        /// and (b, c) give (0,0), (1,0) and (2,1). The array is built once and cached, so it must
        /// be read only after Open of a select stage.
        /// </summary>
        public ColumnDefinition[] GetColumns()
        {
            bool flag = this.columnsCache != null;
            ColumnDefinition[] result;
            if (flag)
            {
                result = this.columnsCache;
                return result;
            }
            ItemList<ColumnDefinition> children = new ItemList<ColumnDefinition>();
            int posWithinIndexedRow = 0;
            for (int posWithinField = 0; posWithinField < this.selectColumnCount; posWithinField++)
            {
                IElementNode field = this.selectColumns.GetAt(posWithinField);
                int posWithinTuple = 0;
                IElementNode[] elements = field.AsArray();
                for (int i = 0; i < elements.Length; i++)
                {
                    IElementNode fieldElem = elements[i];
                    ColumnDefinition childInfo = fieldElem.CreateColumnRef(posWithinIndexedRow, posWithinTuple);
                    Check.Assert(childInfo != null);
                    children.Add(childInfo);
                    posWithinTuple++;
                    posWithinIndexedRow++;
                }
            }

            result = (this.columnsCache = children.ToTypedArray(typeof(ColumnDefinition)));
            return result;
        }

        public void ApplyPolicy(IValueSink mi)
        {
            this.ApplyOptions(this.state, mi);
            bool flag = this.next != null;
            if (flag)
            {
                this.next.ApplyPolicy(mi);
            }
        }

        protected virtual void BuildColumnIndex(IQueryClause aspectFilter, ISchemaTable eInv, ColumnDefinition[] rawMetaFields)
        {
            // Column lookup keys are the full name for joined clauses, "name::alias" when the
            // clause has a qualifier, and the plain name otherwise, always in lower case. Each key
            // maps to a one-item list.
            bool join = aspectFilter.GetJoin() != null;
            bool flag = aspectFilter.GetQualifier() != null;
            AliasMap<string, ItemList<ColumnDefinition>> proxyCheck = new AliasMap<string, ItemList<ColumnDefinition>>();
            ColumnDefinition[] array = rawMetaFields;
            for (int num = 0; num < array.Length; num++)
            {
                ColumnDefinition current = array[num];
                string key = join ? current.GetFullName() : (flag ? (current.GetName() + "::" + current.GetAlias()) : current.GetName());
                ItemList<ColumnDefinition> singleton = new ItemList<ColumnDefinition>();
                singleton.Add(current);
                proxyCheck.Put(key.ToLower(), singleton);
            }

            ItemList<IQueryClause> fieldInfoCollection;
            fieldInfoCollection = SelectPlanner.GetLeafSources(aspectFilter);
            eInv.BindColumnIndex(join, flag, fieldInfoCollection, proxyCheck, rawMetaFields, this.outerColumnCount);
        }

        protected virtual void ApplyAggregates(IRecordLoader groupByInfo, ItemList<IElementNode> columns)
        {
            ItemEnumerator<IElementNode> columnIterator = columns.GetItemEnumerator();
            try
            {
                while (columnIterator.MoveNext())
                {
                    IElementNode col = columnIterator.Current;
                    this.ApplyAggregate(groupByInfo, col);
                }
            }
            finally
            {
                bool flag = columnIterator != null;
                if (flag)
                {
                    ((IDisposable)columnIterator).Dispose();
                }
            }
        }

        /// <summary>
        /// Recurses through dependency links down to leaf columns. A leaf with a column schema in
        /// the loader is relinked in its parent as a BoundColumnNode over a ParameterMarker.
        /// </summary>
        private void ApplyAggregate(IRecordLoader groupByInfo, IElementNode col)
        {
            bool flag = col.GetDependencies() != null;
            if (flag)
            {
                ItemEnumerator<ChainLink> linkIterator = col.GetDependencies().GetItemEnumerator();
                try
                {
                    while (linkIterator.MoveNext())
                    {
                        IElementNode scalarChainLink = linkIterator.Current;
                        this.ApplyAggregate(groupByInfo, scalarChainLink);
                    }
                }
                finally
                {
                    bool flag2 = linkIterator != null;
                    if (flag2)
                    {
                        ((IDisposable)linkIterator).Dispose();
                    }
                }
            }
            else
            {
                ColumnSchema skBasis = groupByInfo.FindColumnSchema(col);
                bool flag3 = skBasis != null;
                if (flag3)
                {
                    col.GetParent().Link((ChainLink)col, new BoundColumnNode(new ParameterMarker(skBasis), col.GetParent(), col.GetColumnName()));
                }
            }
        }

        /// <summary>
        /// Shared placeholder value for the hash dictionaries, which are used only as sets.
        /// </summary>
        private static object MarkerValue = new object();

        /// <summary>
        /// Static in a generic class, so each TState has its own counter. Every CostEstimator takes
        /// the next value as its tableId for log lines.
        /// </summary>
        private static int instanceCounter = 0;

        /// <summary>
        /// Adjusts the join block size from timing measurements. UpdateMetrics runs before
        /// ComputeBatchSize, BeginCycle starts timing a fill, and RecordRows stores the row count
        /// of the last fill.
        /// </summary>
        private sealed class CostEstimator
        {

            private float curvature;

            private int batchSize;

            private int cycle;

            private float GetTimePerRow()
            {
                float result = this.timePerRow[1];
                return result;
            }

            private float GetTrend()
            {
                float result = this.trend[1];
                return result;
            }

            private float GetCurvature()
            {
                float result = this.curvature;
                return result;
            }

            public void BeginCycle(int resultAtomicSize)
            {
                this.ticks[1] = System.DateTime.Now.Ticks;
                this.cycle++;
                this.batchSize = resultAtomicSize;
            }

            public void SetEstimate(int resultAtomicSize)
            {
                this.batchSize = resultAtomicSize;
            }

            public void UpdateMetrics()
            {
                this.ticks[0] = this.ticks[1];
                this.ticks[1] = System.DateTime.Now.Ticks;
                this.timePerRow[0] = this.timePerRow[1];
                // Time per row is the elapsed ticks divided by rows handled last time, with
                // 1,000,000 used when none were handled. The trend is the change in time per row
                // per row of change. The curvature is the trend change, with its sign flipped when
                // the row count fell.
                this.timePerRow[1] = (float)(this.ticks[1] - this.ticks[0]) / (float)((this.treatedRows == 0) ? 1000000 : this.treatedRows);
                this.trend[0] = this.trend[1];
                this.trend[1] = (this.timePerRow[1] - this.timePerRow[0]) / (float)((this.rowDelta == 0) ? 1000000 : this.rowDelta);
                this.curvature = (this.trend[1] - this.trend[0]) * (float)((this.rowDelta >= 0) ? 1 : -1);
            }

            public void RecordRows(int newrows)
            {
                this.rowDelta = newrows - this.treatedRows;
                this.treatedRows = newrows;
            }

            /// <summary>
            /// currVelocity holds the curvature and currAcceleration holds the trend. Negative
            /// curvature, or positive curvature with a falling trend, grows the block by twice
            /// step. Both positive shrinks it by step while it stays above step; for example, with
            /// step 2, a block of 5 becomes 3.
            /// </summary>
            public int ComputeBatchSize()
            {
                int result = this.batchSize;
                float currAcceleration = this.GetTrend();
                float currVelocity = this.GetCurvature();
                string moBegins;
                int rowsCountFuture;
                bool flag = currVelocity < 0f || (currVelocity > 0f && currAcceleration < 0f);
                if (flag)
                {
                    result += this.step * 2;
                }
                else
                {
                    bool flag2 = currVelocity > 0f && currAcceleration > 0f;
                    if (flag2)
                    {
                        bool flag3 = result > this.step;
                        if (flag3)
                        {
                            result -= this.step;
                        }
                    }
                }
                if (ExecutionContext2.IsLogging())
                {
                    moBegins = string.Format("[table:{0}; cycle:{1}] time_per_row={2}, treated_rows={3}, new_pages_per_block={4}", new object[]
                    {
                        this.tableId,
                        this.cycle,
                        this.GetTimePerRow(),
                        this.treatedRows,
                        result
                    });
                    ExecutionContext2.LogInfo("Joining:" + moBegins);
                }
                rowsCountFuture = result;
                return rowsCountFuture;
            }

            private long[] ticks = new long[2];

            private float[] timePerRow = new float[2];

            private float[] trend = new float[2];

            /// <summary>
            /// Step by which ComputeBatchSize grows or shrinks the block; it grows by twice this
            /// value.
            /// </summary>
            private int step = QueryExecutor<TState>.CostEstimator.DefaultStep;

            private int treatedRows = 0;

            private int rowDelta = 0;

            private int tableId = QueryExecutor<TState>.instanceCounter = QueryExecutor<TState>.instanceCounter + 1;

            public CostEstimator()
            {

            }

            private static int DefaultStep = 2;
        }
    }
}
