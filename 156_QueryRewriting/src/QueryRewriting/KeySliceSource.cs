/*
 * Collects the distinct key values returned by a subquery and turns them into forms the rewriter
 * can splice into an outer query: an IN or IS [NOT] DISTINCT FROM list, literal tuples, or
 * generated single-column rows. CollectKeys reads rows through TryAdvance, IsWithinLimit and
 * SetCursor. It can stop early and keep the half-read cursor in pendingCursor, so a later fetch
 * resumes on the row where it stopped. The row cap applies only after BlockFetch, and it can be
 * derived from the first batch size (the -2 state). The nested SliceEligibility decides whether
 * the outer query's LIMIT and OFFSET can be copied into the key subquery.
 */
using System;
using System.Collections.Generic;
namespace QueryRewriting
{
    internal class KeySliceSource : SubqueryConditionBase
    {
        /// <summary>
        /// Row cap for key collection. -1 means no cap, -2 means UpdateRowLimit derives it from the
        /// first batch, and a positive value stops CollectKeys once reached while fetching is
        /// blocked.
        /// </summary>
        private int rowLimit;
        /// <summary>
        /// When true, IsWithinLimit ignores rowLimit; AllowFetch and BlockFetch toggle it.
        /// </summary>
        private bool fetchAllowed;
        /// <summary>
        /// Cursor left positioned on an unread row when CollectKeys stopped at the cap.
        /// ResolveCursor and TryAdvance reuse it instead of opening or advancing a new one.
        /// </summary>
        private IItemCollection pendingCursor;
        /// <summary>
        /// Set by SetCursor and cleared by Rewind; while set, CanSkipFetch returns false.
        /// </summary>
        private bool cursorSet;
        /// <summary>
        /// True once a collection ended with no cursor pending and no rows left.
        /// </summary>
        private bool exhausted;
        private bool useNativeOrder;
        private bool nullSafe;
        private readonly KeySliceSource.SliceEligibility eligibility;
        /// <summary>
        /// Keys in first-seen fetch order, filled only when useNativeOrder is set; cleared after
        /// each GetKeyTuples.
        /// </summary>
        private ResultList<IObjectHolder2> orderedKeys = new ResultList<IObjectHolder2>();
        /// <summary>
        /// Limit bound to the predicate's parameter, or -1; a derived rowLimit is never set below
        /// it.
        /// </summary>
        private int minimumLimit = -1;
        internal KeySliceSource(ProcedureCall call, string name, FilterPredicate2 predicate, bool negated, IJsonSession session, IWriterCursor writer, KeySliceSource.SliceEligibility eligibility)
            : base(call, name, predicate, negated, true, session, writer)
        {
            this.eligibility = eligibility;
            // Registers this source under the alias shared by the predicate's non-root columns;
            // when there is no single shared alias, nothing is registered.
            string alias = this.GetCommonAlias(predicate);
            bool hasAlias = alias != null;
            if (hasAlias)
            {
                writer.RegisterHandler(alias, call, this);
            }
            this.rowLimit = session.GetScope().GetRowLimit();
            bool unlimited = this.rowLimit == -1;
            if (!unlimited)
            {
                // Any NotOperator2 met while following successive Copy() results from the
                // predicate removes the cap (-1).
                ITreeNode parent = predicate.Copy();
                while (parent != null)
                {
                    if (parent is NotOperator2)
                    {
                        this.rowLimit = -1;
                        break;
                    }
                    parent = parent.Copy();
                }
            }
            this.minimumLimit = this.GetBoundLimit(predicate);
            this.fetchAllowed = true;
            ConditionOperator kind = predicate.GetKind();
            // Only IS DISTINCT FROM and IS NOT DISTINCT FROM keep null keys; CollectKeys drops
            // nulls for every other kind.
            this.nullSafe = kind.Equals(ConditionOperator.IsDistinctFrom) || kind.Equals(ConditionOperator.IsNotDistinctFrom);
        }
        /// <summary>
        /// Returns the alias shared by every non-root column, ignoring root columns. It returns
        /// null when the node is null, has no columns, has only root columns, or two aliases
        /// differ. For example, columns t.a and t.b give t, while t.a and u.b give null.
        /// </summary>
        private string GetCommonAlias(ITreeNode node)
        {
            if (node == null)
            {
                return null;
            }
            ResultList<ColumnExpression2> columns = ColumnCollector.Collect(node);
            if (columns.GetCount() == 0)
            {
                return null;
            }
            string alias = null;
            using (RowEnumerator<ColumnExpression2> enumerator = columns.Enumerate())
            {
                while (enumerator.MoveNext())
                {
                    ColumnExpression2 column = enumerator.Current;
                    bool isRoot = column.IsRoot();
                    if (!isRoot)
                    {
                        bool noAlias = alias == null;
                        if (noAlias)
                        {
                            alias = column.GetNodeOwner().GetAlias();
                        }
                        else
                        {
                            bool same = StringUtil.NamesEqual(alias, column.GetNodeOwner().GetAlias());
                            if (!same)
                            {
                                return null;
                            }
                        }
                    }
                }
            }
            return alias;
        }
        private int GetBoundLimit(ITreeNode node)
        {
            // Only a FilterPredicate2 has a bound parameter, looked up from its first source;
            // anything else yields no binding and -1.
            object binding = node is FilterPredicate2 ? this.GetContext().GetPath().GetParameter((IResultHolder)((FilterPredicate2)node).GetSourceA()) : null;
            int limit = -1;
            bool noLimit = !(binding is BindingInfo) || !((BindingInfo)binding).HasLimit();
            if (!noLimit)
            {
                limit = ((BindingInfo)binding).GetLimit();
            }
            return limit;
        }
        private bool UpdateRowLimit(IItemCollection rows)
        {
            // Acts only in the -2 state, replacing it with a concrete value. For example, a first
            // batch of 5 rows with minimumLimit 10 gives 10, 20 rows give 20, and an empty batch
            // gives -1 (no cap). It returns true either way so it can sit inside TryAdvance's
            // condition.
            bool pending = this.rowLimit == -2;
            if (pending)
            {
                int count = KeySliceSource.CountRows(rows);
                bool positive = count > 0;
                if (!positive)
                {
                    this.rowLimit = -1;
                }
                else
                {
                    this.rowLimit = count < this.minimumLimit ? this.minimumLimit : count;
                }
            }
            bool result = true;
            return result;
        }
        protected bool IsNullSafe()
        {
            bool result = this.nullSafe;
            return result;
        }
        protected KeySliceSource.SliceEligibility GetEligibility()
        {
            KeySliceSource.SliceEligibility result = this.eligibility;
            return result;
        }
        public override void Attach(IWriterCursor writer)
        {
            base.Attach(writer);
        }
        protected override ColumnRef2 CreateChild(ProcedureCall call, string name, ITreeNode node, bool negated, IJsonSession session, IWriterCursor writer)
        {
            ColumnRef2 child = new KeySliceSource(call, name, (FilterPredicate2)(object)node, negated, session, writer, this.eligibility);
            return child;
        }
        protected override bool HasSingleColumn(IItemCollection rows)
        {
            bool result = rows.GetItemCount() == 1;
            return result;
        }
        /// <summary>
        /// Fetching may be skipped only when requested and there is no cursor state: nothing
        /// collected since the last Rewind and the source not exhausted.
        /// </summary>
        protected override bool CanSkipFetch(bool requested)
        {
            bool result = requested && (!this.cursorSet && !this.exhausted);
            return result;
        }
        protected override IStateNode BuildTableSource(ColumnSetNode node, WriterOptions options)
        {
            IStateNode state = base.BuildTableSource(node, options);
            this.eligibility.AppendOffset(state);
            // Native order is used only when this workspace setting names exactly the table
            // rendered by the main select; otherwise useNativeOrder keeps its current value.
            object setting = this.GetContext().GetRoot().GetWorkspaceLayout().GetProperty("TableWithNativeOrderForSlicingKeys");
            string tableName = setting is string ? (string)setting : null;
            bool hasTable = !StringUtil.IsNullOrEmpty(tableName);
            if (hasTable)
            {
                SelectQuery table = state.GetWorkspaceOptions().GetQuery().GetMainSelect().GetTable();
                bool hasQuery = !(table == null);
                if (hasQuery)
                {
                    this.useNativeOrder = StringUtil.NamesEqual(tableName, table.Render());
                }
            }
            return state;
        }
        protected override IItemCollection ResolveCursor(bool refetch, int limit)
        {
            // A pending cursor from an interrupted collection takes precedence, so the next
            // collection continues where the last one stopped.
            IItemCollection result = this.pendingCursor != null ? this.pendingCursor : base.ResolveCursor(refetch, limit);
            return result;
        }
        protected bool TryAdvance(IItemCollection rows)
        {
            bool result;
            try
            {
                // With a pending cursor, the current row has not been read yet, so no advance
                // happens. Otherwise IsReadOnly moves to the next row and, on success,
                // UpdateRowLimit may settle a -2 cap from the batch size.
                result = this.pendingCursor != null || (rows.IsReadOnly() && this.UpdateRowLimit(rows));
            }
            finally
            {
                // Runs even if advancing throws, passing rowLimit through the context's GetAt.
                this.rowLimit = this.GetContext().GetAt(this.rowLimit);
            }
            return result;
        }
        protected bool IsWithinLimit(int count)
        {
            // Example: rowLimit 3 with fetching blocked admits counts 0, 1 and 2 and stops at 3.
            // With fetching allowed, or with rowLimit 0 or -1, there is no stop.
            bool result = this.fetchAllowed || this.rowLimit <= 0 || count < this.rowLimit;
            return result;
        }
        protected void SetCursor(bool more, IItemCollection rows)
        {
            // exhausted must be computed before pendingCursor is replaced: it is true only when no
            // cursor was pending and no rows remain.
            this.exhausted = this.pendingCursor == null && !more;
            this.pendingCursor = more ? rows : null;
            this.cursorSet = true;
        }
        protected override IObjectHolder2 CollectKeys(IItemCollection rows)
        {
            IObjectHolder2 result;
            bool hasRows = rows != null;
            if (!hasRows)
            {
                result = null;
            }
            else
            {
                ColumnInfo2[] columns = rows.GetAllItems();
                // All keys take the first column's data type, and only column 0 is read from each
                // row.
                int dataType = columns[0].GetDataType();
                ExpressionSet keys = new ExpressionSet(dataType, this.GetContext());
                int count = 0;
                bool more = this.TryAdvance(rows);
                while (more && this.IsWithinLimit(count))
                {
                    // The count includes rows later skipped as null, so skipped rows also use up
                    // the cap.
                    count++;
                    object value = rows.GetItemAt(0);
                    bool skip = value == null && !this.IsNullSafe();
                    if (!skip)
                    {
                        IObjectHolder2 key = new ValueNode2(value, dataType, this.GetContext().IsEmpty());
                        // TryAdd runs for every key before the native-order test. A duplicate is
                        // rejected and never reaches orderedKeys, so that list keeps first
                        // occurrences in fetch order.
                        bool notOrdered = !keys.TryAdd(key) || !this.useNativeOrder;
                        if (!notOrdered)
                        {
                            this.orderedKeys.Add(key);
                        }
                    }
                    // Advancing after the read means a loop that stops at the cap leaves the
                    // cursor on an unread row, which SetCursor stores as pending.
                    more = rows.IsReadOnly();
                }
                this.SetCursor(more, rows);
                result = keys;
            }
            return result;
        }
        public override bool HasCursor()
        {
            bool result = this.pendingCursor != null;
            return result;
        }
        public bool Rewind(bool reset)
        {
            // With reset, any pending cursor is dropped and the result is true; otherwise the
            // result says whether a pending cursor remains to resume.
            this.cursorSet = false;
            bool result;
            if (reset)
            {
                this.pendingCursor = null;
                result = true;
            }
            else
            {
                result = this.HasCursor();
            }
            return result;
        }
        public string GetInClause(bool refetch)
        {
            string result = this.BuildInClause(refetch);
            return result;
        }
        public ResultList<ColumnExpression2[]> GetSlices(bool refetch)
        {
            ResultList<ColumnExpression2[]> result = this.BuildSliceRows(refetch);
            return result;
        }
        public ResultList<Expression[]> GetKeyTuples(bool refetch)
        {
            try
            {
                ExpressionSet keys = (ExpressionSet)(object)this.FetchKeys(refetch);
                bool empty = keys == null || keys.GetCount() == 0;
                ResultList<Expression[]> tuples = empty ? null : this.BuildKeyTuples(keys);
                return tuples;
            }
            finally
            {
                // Cleared even when fetching or building fails, so ordered keys from one fetch
                // never carry into the next.
                this.orderedKeys.Clear();
            }
        }
        protected virtual ResultList<Expression[]> BuildKeyTuples(IObjectHolder2 holder)
        {
            ResultList<Expression[]> tuples = new ResultList<Expression[]>();
            ExpressionSet keys = (ExpressionSet)(object)holder;
            ICollection<IObjectHolder2> source;
            // Without native order, tuples follow the key set's sorted order; with it, they follow
            // fetch order from orderedKeys.
            if (!this.useNativeOrder)
            {
                source = keys.Keys;
            }
            else
            {
                source = this.orderedKeys;
            }
            using (IEnumerator<IObjectHolder2> enumerator = source.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    IObjectHolder2 key = enumerator.Current;
                    // Null keys become tuples only for null-safe predicates.
                    bool include = !key.IsHeldObjectEmpty() || this.IsNullSafe();
                    if (include)
                    {
                        string text = this.GetContext().Push(false).FormatValue(key.GetHeldObject());
                        Expression[] tuple = new Expression[] {
                            new VariableExpression(new SqlValue(ValueKind.String, text))
                        };
                        tuples.Add(tuple);
                    }
                }
            }
            return tuples;
        }
        protected virtual string BuildInClause(bool refetch)
        {
            ExpressionSet keys = (ExpressionSet)(object)this.FetchKeys(refetch);
            bool empty = keys == null || keys.GetCount() == 0;
            string clause;
            if (empty)
            {
                clause = null;
            }
            else
            {
                // Any kind other than IN and IS NOT DISTINCT FROM is written as IS DISTINCT FROM.
                ConditionOperator kind = ((FilterPredicate2)(object)this.Copy()).GetKind();
                string prefix = kind.Equals(ConditionOperator.In) ? "IN (" : kind.Equals(ConditionOperator.IsNotDistinctFrom) ? "IS NOT DISTINCT FROM (" : "IS DISTINCT FROM (";
                TextBuilder builder = new TextBuilder();
                builder.Append(prefix);
                // start marks the end of the prefix, so an empty value list is detected and
                // returned as null instead of an empty 'IN ('.
                int start = builder.GetLength();
                bool separator = false;
                using (SortedDictionary<IObjectHolder2, object>.KeyCollection.Enumerator enumerator = keys.Keys.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        IObjectHolder2 key = enumerator.Current;
                        bool isNull = key.IsHeldObjectEmpty();
                        if (isNull)
                        {
                            if (this.IsNullSafe())
                            {
                                builder.Append(separator ? ",NULL" : "NULL");
                                separator = true;
                            }
                        }
                        else
                        {
                            // Values are formatted through a pushed context; a key that formats to
                            // null is left out of the list.
                            string text = this.GetContext().Push(false).FormatValue(key.GetHeldObject());
                            bool hasText = text != null;
                            if (hasText)
                            {
                                // Embedded single quotes are doubled: keys it's and abc, in that
                                // order, give IN ('it''s','abc').
                                builder.Append(separator ? ",'" : "'").Append(text.Replace("'", "''")).Append("'");
                                separator = true;
                            }
                        }
                    }
                }
                bool nothingAdded = builder.GetLength() == start;
                if (nothingAdded)
                {
                    clause = null;
                }
                else
                {
                    builder.Append(")");
                    clause = builder.ToString();
                }
            }
            return clause;
        }
        protected virtual ResultList<ColumnExpression2[]> BuildSliceRows(bool refetch)
        {
            ExpressionSet keys = (ExpressionSet)(object)this.FetchKeys(refetch);
            bool empty = keys == null || keys.GetCount() == 0;
            ResultList<ColumnExpression2[]> rows;
            if (empty)
            {
                rows = null;
            }
            else
            {
                ResultList<ColumnExpression2[]> list = new ResultList<ColumnExpression2[]>();
                // Null keys are always dropped here, whatever the predicate kind; each other key
                // becomes a one-column row.
                using (SortedDictionary<IObjectHolder2, object>.KeyCollection.Enumerator enumerator = keys.Keys.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        IObjectHolder2 key = enumerator.Current;
                        bool isNull = key.IsHeldObjectEmpty();
                        if (!isNull)
                        {
                            string text = this.GetContext().Push(false).FormatValue(key.GetHeldObject());
                            VariableExpression literal = new VariableExpression(new SqlValue(ValueKind.String, text));
                            // Each literal is wrapped in a GeneratedColumn tied to a copy of this
                            // predicate and its text, then attached to the context before use.
                            GeneratedColumn column = new GeneratedColumn(literal, this.Copy(), this.GetNodeText());
                            column.Attach(this.GetContext());
                            ColumnExpression2[] row = new ColumnExpression2[] {
                                column
                            };
                            list.Add(row);
                        }
                    }
                }
                // A key set holding only a null key gives an empty list, which is reported as null
                // like an empty key set.
                rows = list.IsEmpty() ? null : list;
            }
            return rows;
        }
        public override bool IsSameSource(object source)
        {
            // Matches when the second node is the source itself, or is a ProcedureCall whose
            // target is the source.
            bool result = ((object)this.GetNodeB() == source) || ((this.GetNodeB() is ProcedureCall) && (object)((ProcedureCall)(object)this.GetNodeB()).GetTarget() == source);
            return result;
        }
        public void AllowFetch()
        {
            this.fetchAllowed = true;
        }
        public void BlockFetch()
        {
            this.fetchAllowed = false;
        }
        public override void CloseIfIdle()
        {
            // A pending cursor keeps the source open, since it still holds rows to resume.
            bool idle = this.pendingCursor == null;
            if (idle)
            {
                base.CloseIfIdle();
            }
        }
        public void ReleaseCursor()
        {
            bool hasCursor = this.pendingCursor != null;
            if (hasCursor)
            {
                try
                {
                    // Exceptions from clearing are discarded, so the reference is still dropped
                    // and CloseIfIdle still runs.
                    this.pendingCursor.ClearItems();
                }
                catch (Exception)
                {
                }
                this.pendingCursor = null;
            }
            this.CloseIfIdle();
        }
        /// <summary>
        /// Counts rows through whichever counter interface the collection offers. IRevisionCounter
        /// is checked first (ResultCursor reports its current batch size). Next comes an ICounter
        /// that is a ScriptBase wrapping an IRevisionCounter, counted through the inner collection,
        /// then any other ICounter's value. Anything else counts as 0.
        /// </summary>
        public static int CountRows(IItemCollection rows)
        {
            int count;
            bool isCounter = rows is IRevisionCounter;
            if (isCounter)
            {
                count = ((IRevisionCounter)rows).GetRevisionNumber();
            }
            else
            {
                bool hasValue = rows is ICounter;
                if (!hasValue)
                {
                    count = 0;
                }
                else
                {
                    bool wrapsCounter = (object)rows is ScriptBase && ((ScriptBase)(object)rows).GetInner() is IRevisionCounter;
                    if (wrapsCounter)
                    {
                        count = KeySliceSource.CountRows(((ScriptBase)(object)rows).GetInner());
                    }
                    else
                    {
                        count = ((ICounter)rows).GetValue();
                    }
                }
            }
            return count;
        }
        /// <summary>
        /// Decides whether the outer query's LIMIT, plus any OFFSET, can be copied onto a key
        /// subquery that reads the same table.
        /// </summary>
        public sealed class SliceEligibility
        {
            private ColumnSetNode rootNode;
            /// <summary>
            /// Key column metadata, loaded on first need and kept for the instance's lifetime; null
            /// until then.
            /// </summary>
            private ColumnInfo2[] columns = null;
            private IConnectionHost host;
            private ResultList<SelectQuery> tables;
            public SliceEligibility(CacheRequest request, ResultList<SelectQuery> tables)
            {
                this.rootNode = request.GetWorkspaceOptions().GetQuery().GetRootNode();
                this.host = request.GetWorkspaceHandle();
                this.tables = tables;
            }
            /// <summary>
            /// Returns true when the expression prevents copying the limit. With checkColumns, each
            /// column reference must name a key column of its table, and an unqualified column
            /// resolves only when exactly one table is listed. Aggregate calls always disqualify.
            /// Operators, conditions, argument lists and call arguments are checked recursively.
            /// Any other node passes, as do column references when checkColumns is false.
            /// </summary>
            private bool IsDisqualifying(Expression node, bool checkColumns)
            {
                if (node is ColumnReference && checkColumns)
                {
                    SelectQuery table = ((ColumnReference)(object)node).GetTable();
                    if (table == null)
                    {
                        if (this.tables.GetCount() != 1)
                        {
                            return true;
                        }
                        table = this.tables.GetAt(0);
                    }
                    if (this.columns == null)
                    {
                        this.columns = this.host.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                        if (this.columns == null)
                        {
                            return true;
                        }
                    }
                    // Matches on table name and column name with StringUtil.NamesEqual; only a
                    // column flagged as a key qualifies.
                    foreach (ColumnInfo2 column in this.columns)
                    {
                        bool isKey = column.IsKey() && StringUtil.NamesEqual(column.GetTableName(), table.GetName()) && StringUtil.NamesEqual(column.GetColumnName(), ((ColumnReference)(object)node).GetName());
                        if (isKey)
                        {
                            return false;
                        }
                    }
                    return true;
                }
                if (node is ArgumentHolder)
                {
                    Expression[] items = ((ArgumentHolder)(object)node).GetItems();
                    foreach (Expression item in items)
                    {
                        if (this.IsDisqualifying(item, checkColumns))
                        {
                            return true;
                        }
                    }
                    return false;
                }
                if (node is BinaryOperator)
                {
                    return this.IsDisqualifying(((BinaryOperator)(object)node).GetLeft(), checkColumns) || this.IsDisqualifying(((BinaryOperator)(object)node).GetRight(), checkColumns);
                }
                if (node is AliasedColumn)
                {
                    if (SelectBinder.IsAggregateFunction(((Expression2)(object)node).GetFunctionName()))
                    {
                        return true;
                    }
                    using (ListEnumerator<Expression> arguments = ((AliasedColumn)(object)node).GetArguments().Enumerate())
                    {
                        while (arguments.MoveNext())
                        {
                            if (this.IsDisqualifying(arguments.Current, checkColumns))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
                if (node is LogicalCondition)
                {
                    return this.IsDisqualifying(((LogicalCondition)(object)node).GetLeft(), checkColumns) || this.IsDisqualifying(((LogicalCondition)(object)node).GetRight(), checkColumns);
                }
                if (node is BinaryExpression)
                {
                    return this.IsDisqualifying(((BinaryExpression)(object)node).GetLeft(), checkColumns) || this.IsDisqualifying(((BinaryExpression)(object)node).GetRight(), checkColumns);
                }
                return false;
            }
            /// <summary>
            /// A simple select is a SelectNode with no DISTINCT, aggregation, grouping or filter,
            /// and exactly one source table. Its select and ORDER BY items must be free of
            /// disqualifying expressions, and ORDER BY items skip the key-column check.
            /// </summary>
            private bool IsSimpleSelect(ColumnSetNode node, bool checkColumns)
            {
                bool isSelect = node != null && (object)node is SelectNode;
                if (!isSelect)
                {
                    return false;
                }
                if (node.IsDistinct() || node.IsAggregated())
                {
                    return false;
                }
                bool noGrouping = node.GetGroupBy() == null || node.GetGroupBy().IsEmpty();
                if (!noGrouping)
                {
                    return false;
                }
                if (((SelectNode)(object)node).GetFilter() != null)
                {
                    return false;
                }
                using (ListEnumerator<Expression2> items = node.GetSelectItems().Enumerate())
                {
                    while (items.MoveNext())
                    {
                        if (this.IsDisqualifying(items.Current, checkColumns))
                        {
                            return false;
                        }
                    }
                }
                using (ListEnumerator<OrderItem> orderItems = node.GetOrderBy().Enumerate())
                {
                    while (orderItems.MoveNext())
                    {
                        if (this.IsDisqualifying(orderItems.Current.GetExpression(), false))
                        {
                            return false;
                        }
                    }
                }
                ExpressionList<SelectQuery> sources = ((SelectNode)(object)node).GetTables();
                bool singleSource = sources != null && sources.GetCount() == 1;
                return singleSource;
            }
            public void AppendOffset(IStateNode state)
            {
                ColumnSetNode node = state.GetWorkspaceOptions().GetQuery().GetRootNode();
                // The subquery must not already carry a LIMIT or OFFSET; a null node also stops
                // here.
                bool unlimited = node != null && node.GetLimitNode() == null && node.GetOffsetNode() == null;
                if (!unlimited)
                {
                    return;
                }
                if (this.rootNode.GetLimitNode() == null)
                {
                    return;
                }
                // The outer query must have a LIMIT and no ORDER BY. Both queries must be simple
                // selects over the same table name and schema, with the key-column check applied
                // only to the subquery.
                if (!this.rootNode.GetOrderBy().IsEmpty())
                {
                    return;
                }
                if (!(this.IsSimpleSelect(this.rootNode, false) && this.IsSimpleSelect(node, true)))
                {
                    return;
                }
                bool sameTable = StringUtil.NamesEqual(this.rootNode.GetTable().GetName(), node.GetTable().GetName()) && StringUtil.NamesEqual(this.rootNode.GetTable().GetSchema(), node.GetTable().GetSchema());
                if (!sameTable)
                {
                    return;
                }
                PredicateNode predicate = this.rootNode.GetWhereNode();
                if (predicate == null)
                {
                    return;
                }
                // The outer WHERE must be a single term whose subquery is this exact node, and the
                // term's expression must use only key columns.
                bool isSubquery = (object)predicate is AbstractTerm && (object)((AbstractTerm)(object)predicate).GetSubquery() == (object)node;
                if (!isSubquery)
                {
                    return;
                }
                if (this.IsDisqualifying(((AbstractTerm)(object)predicate).GetExpression(), true))
                {
                    return;
                }
                // Example: outer LIMIT 10 OFFSET 20 gives the subquery LIMIT 30. A negative limit
                // value stops here, and an offset of 0 adds nothing.
                int limit = this.rootNode.GetLimitValue();
                if (limit < 0)
                {
                    return;
                }
                int offset = this.rootNode.GetOffsetValue();
                if (offset > 0)
                {
                    limit += offset;
                }
                Expression limitNode = new VariableExpression(new SqlValue(ValueKind.Number, System.Convert.ToString(limit)));
                node.SetLimit(limitNode);
            }
        }
    }
}
