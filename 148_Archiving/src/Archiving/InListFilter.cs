/*
 * Evaluates an IN-list subquery and turns its single result column into a de-duplicated key set.
 * Callers render that set either as an "IN (...)" SQL fragment or as one-value parameter rows.
 * MaterializeResult reads the cursor through TryPrepare, ShouldContinueFetch and SetInner. When a
 * fetch limit stops the loop early, the still-open cursor is kept in pendingResult, and
 * RunSubquery hands it back so the next materialization continues where reading stopped. Keys come
 * out in comparer order, unless the subquery's table matches the configured native-order table;
 * then the arrival order kept in orderedKeys is used. GetContext() closes any pending cursor
 * before resetting.
 */
namespace Archiving {
    using System.Collections.Generic;

    
    
    internal class InListFilter : SubqueryExpression {
        
        /// <summary>
        /// Upper bound on rows read per materialization, taken from the exec model. When that value
        /// is -2, UpdateFetchLimit replaces it on the first read. Zero or negative means no bound.
        /// </summary>
        private int fetchLimit;
        
        /// <summary>
        /// While this is true, ShouldContinueFetch ignores fetchLimit. Only DisableLimit sets it
        /// false.
        /// </summary>
        private bool unlimited;
        
        /// <summary>
        /// Cursor left open with unread rows after a limited materialization. While it is non-null,
        /// RunSubquery reuses it instead of running the subquery again.
        /// </summary>
        private CacheReader pendingResult;
        
        /// <summary>
        /// Set after each materialization and cleared by Restart; while set, ShouldRefresh refuses
        /// a refresh.
        /// </summary>
        private bool materialized;
        
        /// <summary>
        /// True only when the whole result was read in one pass with no pending cursor; it also
        /// blocks refresh.
        /// </summary>
        private bool complete;
        
        /// <summary>
        /// True when the subquery's table matches the TableWithNativeOrderForSlicingKeys setting;
        /// it makes BuildRows use arrival order.
        /// </summary>
        private bool nativeOrder;
        
        /// <summary>
        /// Keys in the order they were first seen. Filled only under nativeOrder and cleared after
        /// each GetRows call.
        /// </summary>
        private ItemList2<IValue> orderedKeys = new ItemList2<IValue>();
        
        /// <summary>
        /// Slice count from a sliced MergeJoinNode, or -1. It acts as a floor for the computed
        /// fetch limit.
        /// </summary>
        private int sliceCount = -1;
        
        internal InListFilter(ColumnInfoSource source, string name, IOperatorNode node, bool flag, BaseExecModel execModel, QueryContext context) : 
                base(source, name, node, flag, true, execModel, context) {
            // Registration with the context happens only when every table reference with Eg()
            // false names the same table.
            string tableName = this.FindTableName(node);
            if((tableName != null)) {
                context.gC(tableName, source, this);
            }
            this.fetchLimit = execModel.Cv().Z();
            this.sliceCount = this.GetSliceCount(node);
            this.unlimited = true;
        }
        
        /// <summary>
        /// Returns the one table name shared by all table references whose Eg() is false, comparing
        /// names with NameUtil.O. The result is null for a null node, for no references, for two
        /// differing names, or when every reference is skipped.
        /// </summary>
        private string FindTableName(IOperatorNode node) {
            string result;
            if((node == null)) {
                result = null;
            }
            else {
                ItemList2<TableRef> tables = KeyBuilder.K(node);
                if((tables.GetLength() == 0)) {
                    result = null;
                }
                else {
                    string tableName = null;
                    ItemEnumerator<TableRef> enumerator = tables.GetEnumerator();
                    try {
                        while(enumerator.MoveNext()) {
                            TableRef table = enumerator.Current;
                            if(!table.Eg()) {
                                if((tableName == null)) {
                                    tableName = table.uz().X();
                                }
                                else {
                                    if(!NameUtil.O(tableName, table.uz().X())) {
                                        return null;
                                    }
                                }
                            }
                        }
                    }
                    finally {
                        if((enumerator != null)) {
                            ((System.IDisposable)(enumerator)).Dispose();
                        }
                    }
                    return tableName;
                }
            }
		return result;
        }
        
        /// <summary>
        /// Only a MergeJoinNode can yield a count: its up() column key is looked up in the context,
        /// and the count is used when the mode found is a sliced SlicingMode. Every other case
        /// gives -1.
        /// </summary>
        private int GetSliceCount(IOperatorNode node) {
            object mode;
            int count;
            if((node is MergeJoinNode)) {
                mode = base.GetContext().JF().P(((ColumnKey)(((MergeJoinNode)(node)).up())));
            }
            else {
                mode = null;
            }
            count = -1;
            if(((mode is SlicingMode) 
                        && ((SlicingMode)(mode)).IsSliced())) {
                count = ((SlicingMode)(mode)).GetCount();
            }
            int result = count;
            return result;
        }
        
        /// <summary>
        /// Runs on the first row of a fresh cursor. When fetchLimit is -2, it becomes the larger of
        /// the key count and sliceCount: 20 keys with sliceCount 50 give 50, 80 keys give 80, and
        /// no countable keys give -1. Returns true so TryPrepare can chain it after Advance.
        /// </summary>
        private bool UpdateFetchLimit(CacheReader result) {
            if((this.fetchLimit == -2)) {
                int keyCount = CountKeys(result);
                if((keyCount <= 0)) {
                    this.fetchLimit = -1;
                }
                else {
                    this.fetchLimit = ((keyCount < this.sliceCount) 
                                ? (this.sliceCount) : (keyCount));
                }
            }
            bool updated = true;
            return updated;
        }
        
        public override void SetContext(QueryContext context) {
            base.SetContext(context);
        }
        
        protected override FilterBase CreateOperator(ColumnInfoSource source, string name, IOperatorNode node, bool flag, BaseExecModel execModel, QueryContext context) {
            FilterBase filter = new InListFilter(source, name, node, flag, execModel, context);
            return filter;
        }
        
        /// <summary>
        /// The reader's status must be 1; the grouped subclass compares it with its column count
        /// instead.
        /// </summary>
        protected override bool IsValidResult(CacheReader result) {
            bool valid = (result.GetStatus() == 1);
            return valid;
        }
        
        /// <summary>
        /// A requested refresh is honoured only before the first materialization and while rows may
        /// still be pending.
        /// </summary>
        protected override bool ShouldRefresh(bool refresh) {
            bool should = (refresh && (!this.materialized && !this.complete));
            return should;
        }
        
        /// <summary>
        /// After the base run, nativeOrder is assigned only when both the setting and the tree's
        /// table name are present; otherwise it keeps its previous value.
        /// </summary>
        protected override QueryTree ExecuteSubquery(QueryBlock block, PlanContext planContext) {
            QueryTree tree = base.ExecuteSubquery(block, planContext);
            string orderedTable = base.GetContext().JJ().Su("TableWithNativeOrderForSlicingKeys");
            if(NameUtil.e(orderedTable)) {
                return tree;
            }
            ObjectName table = tree.kk().O().H().NN();
            if((table == null)) {
                return tree;
            }
            this.nativeOrder = NameUtil.O(orderedTable, table.w());
            return tree;
        }
        
        /// <summary>
        /// Returning the pending cursor makes the next materialization resume reading it instead of
        /// starting the subquery again.
        /// </summary>
        protected override CacheReader RunSubquery(bool refresh, int limit) {
            CacheReader result;
            if((this.pendingResult != null)) {
                result = this.pendingResult;
            }
            else {
                result = base.RunSubquery(refresh, limit);
            }
		return result;
        }
        
        /// <summary>
        /// With a pending cursor, the current row has not been consumed yet, so no Advance is done.
        /// Otherwise the cursor moves to its first row and the fetch limit is computed. False means
        /// there are no rows.
        /// </summary>
        protected bool TryPrepare(CacheReader result) {
            bool prepared = ((this.pendingResult != null) 
                        || (result.Advance() && this.UpdateFetchLimit(result)));
            return prepared;
        }
        
        /// <summary>
        /// Example: with unlimited false and fetchLimit 50, the read loop stops after 50 rows even
        /// if more exist.
        /// </summary>
        protected bool ShouldContinueFetch(int count) {
            bool more = ((this.unlimited 
                        || (this.fetchLimit <= 0)) 
                        || (count < this.fetchLimit));
            return more;
        }
        
        /// <summary>
        /// Must run after the read loop. complete is decided from the old pendingResult before it
        /// is replaced, so a resumed cursor that runs out is not marked complete.
        /// </summary>
        protected void SetInner(bool hasMore, CacheReader result) {
            this.complete = ((this.pendingResult == null) 
                        && (!hasMore));
            this.pendingResult = ((hasMore ? (result) : (null)));
            this.materialized = true;
        }
        
        /// <summary>
        /// Reads column 0 into a SortedKeySet typed by that column's precision. count includes null
        /// values and duplicates, so the fetch limit bounds rows read, not distinct keys. Null
        /// values are skipped, and a null cursor yields a null key set.
        /// </summary>
        protected override IValue MaterializeResult(CacheReader result) {
            IValue keys;
            if((result == null)) {
                keys = null;
            }
            else {
                ColumnDefinition[] columns = result.GetColumns();
                int dataType = columns[0].Precision();
                SortedKeySet set = new SortedKeySet(dataType, base.GetContext());
                int count = 0;
                bool hasRow = this.TryPrepare(result);
                while((hasRow && this.ShouldContinueFetch(count))) {
                    count = (count + 1);
                    object value = result.GetValue(0);
                    if((value != null)) {
                        IValue key = new ConstantValue(value, dataType, base.GetContext().xm());
                        // TryAdd returns false for duplicates, so orderedKeys receives each key
                        // once, in first-seen order.
                        if((set.TryAdd(key) && this.nativeOrder)) {
                            this.orderedKeys.Add(key);
                        }
                    }
                    hasRow = result.Advance();
                }
                keys = set;
                // hasRow is still true here when the limit stopped the loop, which keeps the
                // cursor as pending.
                this.SetInner(hasRow, result);
            }
		return keys;
        }
        
        /// <summary>
        /// A pending cursor is still open, so the result has to be closed.
        /// </summary>
        public override bool ShouldCloseResult() {
            bool pending = (this.pendingResult != null);
            return pending;
        }
        
        /// <summary>
        /// Clears the materialized flag so the next request may refresh. With reset, the pending
        /// cursor is dropped without closing and true is returned. Otherwise the return value tells
        /// whether a cursor is still pending.
        /// </summary>
        public bool Restart(bool reset) {
            bool restarted;
            this.materialized = false;
            if(reset) {
                this.pendingResult = null;
                restarted = true;
            }
            else {
                restarted = this.ShouldCloseResult();
            }
		return restarted;
        }
        
        public string BuildInClause(bool refresh) {
            string clause = this.BuildInText(refresh);
            return clause;
        }

        /// <summary>
        /// Returns null when there are no keys. orderedKeys is cleared in every case, so the next
        /// batch starts empty.
        /// </summary>
        public ItemList2<ItemList2<Expression>> GetRows(bool refresh) {
            try {
                SortedKeySet set = ((SortedKeySet)(this.GetResult(refresh)));
                if(((set == null) 
                            || (set.Cl() == 0))) {
                    return null;
                }
                
                return this.BuildRows(set);
            }
            finally {
                this.orderedKeys.Clear();
            }
        }
        
        /// <summary>
        /// Builds one single-column row per non-null key. Each value is converted to text by the
        /// context formatter Ya(false).BC and wrapped as a string parameter. Comparer order is used
        /// unless nativeOrder selects orderedKeys.
        /// </summary>
        protected virtual ItemList2<ItemList2<Expression>> BuildRows(IValue keys) {
            ItemList2<ItemList2<Expression>> rows = new ItemList2<ItemList2<Expression>>();
            SortedKeySet set = ((SortedKeySet)(keys));
            System.Collections.Generic.ICollection<IValue> source;
            if(!this.nativeOrder) {
                source = set.Keys;
            }
            else {
                source = this.orderedKeys;
            }
            using(System.Collections.Generic.IEnumerator<IValue> enumerator = source.GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    IValue key = enumerator.Current;
                    if(key.IsNull()) {
                    }
                    else {
                        string text = base.GetContext().Ya(false).BC(key.GetRawValue());
                        ItemList2<Expression> row = new ItemList2<Expression>();
                        row.Add(new ParameterExpression(new AggregateCall(ValueKind.String, text)));
                        rows.Add(row);
                    }
                }
            }
            ItemList2<ItemList2<Expression>> result = rows;
            return result;
        }

        /// <summary>
        /// Builds a quoted literal list in comparer order, doubling embedded single quotes. For
        /// example, the keys abc and it's appear as 'abc' and 'it''s'. Returns null when the set is
        /// empty or holds only null keys.
        /// </summary>
        protected virtual string BuildInText(bool refresh) {
            SortedKeySet set = ((SortedKeySet)(this.GetResult(refresh)));
            if(((set == null) 
                        || (set.Cl() == 0))) {
                return null;
            }
            HtmlWriter writer = new HtmlWriter();
            writer.pF("IN (");
            bool written = false;
            using(System.Collections.Generic.SortedDictionary<IValue, object>.KeyCollection.Enumerator enumerator = set.Keys.GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    IValue key = enumerator.Current;
                    if(key.IsNull()) {
                        continue;
                    }
                    if(written) {
                        writer.pF(", ");
                    }
                    string text = base.GetContext().Ya(false).BC(key.GetRawValue());
                    if((text != null)) {
                        writer.pF("'").pF(text.Replace("'", "''")).pF("'");
                    }
                    written = true;
                }
            }
            if(!written) {
                return null;
            }
            writer.pF(")");
            string clause = writer.ToString();
            return clause;
        }
        
        /// <summary>
        /// Matches when target is this operator's CW() itself or, if CW() is a ColumnInfoSource,
        /// its G() value.
        /// </summary>
        public override bool IsSameTarget(object target) {
            bool same = ((this.CW() == target) 
                        || ((this.CW() is ColumnInfoSource) 
                            && (((ColumnInfoSource)(this.CW())).G() == target)));
            return same;
        }
        
        /// <summary>
        /// Sets unlimited back to true, so ShouldContinueFetch ignores fetchLimit again.
        /// </summary>
        public void GetDisplayName() {
            this.unlimited = true;
        }
        
        /// <summary>
        /// From here on, the read loop honours fetchLimit.
        /// </summary>
        public void DisableLimit() {
            this.unlimited = false;
        }
        
        /// <summary>
        /// Skipped while a cursor is pending, so the partially read result survives. GetContext()
        /// closes the cursor first, after which the reset goes through.
        /// </summary>
        public override void ResetResult() {
            if((this.pendingResult != null)) {
                return;
            }
            base.ResetResult();
        }
        
        /// <summary>
        /// Closes the pending cursor, ignoring any failure while closing, then resets. Clearing
        /// pendingResult first lets ResetResult reach the base reset.
        /// </summary>
        public void GetContext() {
            if((this.pendingResult != null)) {
                try {
                    this.pendingResult.Close();
                }
                catch(System.Exception) {
                }
                this.pendingResult = null;
            }
            this.ResetResult();
        }
        
        /// <summary>
        /// Gives the row count of a buffered reader, or of the row buffer inside a FilterWrapper,
        /// or else the position cursor's RF() value. Any other reader gives 0, which makes
        /// UpdateFetchLimit choose -1.
        /// </summary>
        public static int CountKeys(CacheReader result) {
            int count;
            if((result is IRowBuffer)) {
                count = ((IRowBuffer)(result)).GetRowCount();
            }
            else {
                if((result is IPositionCursor)) {
                    if(((result is FilterWrapper) 
                                && (((FilterWrapper)(result)).Td() is IRowBuffer))) {
                        count = CountKeys(((FilterWrapper)(result)).Td());
                    }
                    else {
                        count = ((IPositionCursor)(result)).RF();
                    }
                }
                else {
                    count = 0;
                }
            }
		return count;
        }
    }
}
