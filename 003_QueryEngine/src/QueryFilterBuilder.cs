/*
 * Turns a query's filter, grouping and paging expressions into per-table SQL text and per-table
 * column conditions, with the support types those steps use. The QueryFilterBuilder constructor
 * runs CollectConditions and then BuildClauses once each. CollectConditions routes comparisons
 * into a ConditionTable keyed by table and column. BuildClauses folds each fixed expression into a
 * three-valued SqlCondition per level-0 table, stores ORDER BY text, and keeps LIMIT/OFFSET only
 * if every expression can be pushed down. Public getters then read these maps, so they reflect
 * state fixed at construction. CastColumn evaluates cast expressions through a ValueConverter2,
 * and ResultSetFilter picks one row item per column name for a table alias.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;

namespace QueryEngine
{
    class QueryFilterBuilder
    {
        /// <summary>
        /// Tables grouped by level; BuildClauses reads level 0, and AddConditions reads whatever
        /// level it is given (CollectConditions passes 0).
        /// </summary>
        TypedHashtable<int, ResultList<TableReference2>> tablesByLevel;
        /// <summary>
        /// Limit and offset stay as given only while paging can be pushed to the table;
        /// BuildClauses sets both to -1 otherwise, and BuildWhereClause emits each only when it is
        /// zero or more.
        /// </summary>
        int limit;
        int offset;
        /// <summary>
        /// Passed to ComparisonFilter.ToSqlClause and queried for the Condition group, whose
        /// members IsApplicable treats as excluded sources.
        /// </summary>
        ExpressionClassifier classifier;

        /// <summary>
        /// Per-table column conditions gathered by CollectConditions and read back through
        /// GetConditionSet.
        /// </summary>
        IRecordBuffer conditions = new ConditionTable();
        /// <summary>
        /// Holds only conditions with SQL text or constant-false ones; a later fixed expression for
        /// the same table replaces the stored entry, since Set overwrites.
        /// </summary>
        TypedHashtable<TableReference2, SqlCondition> whereClauses = new TypedHashtable<TableReference2, SqlCondition>();
        TypedHashtable<TableReference2, String> orderByClauses = new TypedHashtable<TableReference2, String>();
        /// <summary>
        /// These two flags make CollectConditions and BuildClauses run their work at most once
        /// each.
        /// </summary>
        bool conditionsCollected = false;
        bool clausesBuilt = false;
        /// <summary>
        /// Filled as a side effect of IsApplicable, keyed by the upper-cased table alias so
        /// GetColumnValues can look it up case-insensitively.
        /// </summary>
        TypedHashtable<String, ResultList<QueryParameter>> parametersByTable = new TypedHashtable<String, ResultList<QueryParameter>>();

        public QueryFilterBuilder(TypedHashtable<int, ResultList<TableReference2>> tables,
            ResultList<INodeBase> expressions, int limit, int offset, ExpressionClassifier classifier)
        {
            tablesByLevel = tables;
            this.limit = limit;
            this.offset = offset;
            this.classifier = classifier;
            // Both passes run here, so every public getter sees completed maps and the final limit
            // and offset.
            this.CollectConditions(expressions);
            this.BuildClauses(expressions);
        }

        /// <summary>
        /// AddConditions uses this to mark any comparison other than Equal as inexact.
        /// </summary>
        bool IsEqualOperator(ToggleFlag op)
        {
            bool result = op.Equals(ToggleFlag.Equal);
            return result;
        }

        /// <summary>
        /// Any logical operator other than And marks the conditions beneath it as inexact in
        /// AddConditions.
        /// </summary>
        bool IsAndOperator(LogicalOperator op)
        {
            bool result = op.Equals(LogicalOperator.And);
            return result;
        }

        void BuildClauses(ResultList<INodeBase> expressions)
        {
            IDialect dialect;
            ResultList<TableReference2> tables;
            bool pushPaging;
            String orderBy;
            SqlCondition condition;

            if (clausesBuilt)
                return;

            // The dialect object is created here and used only to render ORDER BY items.
            dialect = IDialect.r();
            tables = tablesByLevel.Get(0);
            // Paging starts as pushable only when h() on the level-0 list returns 1; any
            // expression below can still turn it off.
            pushPaging = tables.h() == 1;

            foreach (INodeBase node in expressions)
            {
                // An expression for which Ju, JK, HasAlias or IsFlagged holds disables paging and
                // is not turned into SQL.
                if (node.Ju() || node.JK() || node.HasAlias() || node.IsFlagged())
                    pushPaging = false;
                else if (node.JO())
                {
                    foreach (TableReference2 table in tables)
                    {
                        // A null ORDER BY for any table disables paging; applying LIMIT/OFFSET
                        // without the matching ordering could select different rows.
                        orderBy = this.BuildOrderBy(node, table, dialect);
                        if (orderBy != null)
                            this.orderByClauses.Set(table, orderBy);
                        else
                            pushPaging = false;
                    }
                }
                else if (node.IsFixed())
                {
                    foreach (TableReference2 table in tables)
                    {
                        condition = this.BuildCondition(node, table, dialect);
                        // Equals compares only the constant part, so matching Unknown means any
                        // non-constant condition; requiring SQL text keeps those that can become a
                        // WHERE. Constant-true results are not stored: for example, `a = 1 OR c =
                        // 2` where c is on another table makes the OR side AlwaysTrue and the
                        // whole condition AlwaysTrue, so no restriction is added.
                        if (condition.Equals(SqlCondition.Unknown) && condition.GetSql() != null)
                            this.whereClauses.Set(table, condition);
                        else if (condition.Equals(SqlCondition.AlwaysFalse))
                            this.whereClauses.Set(table, condition);
                    }
                }
            }

            if (!pushPaging)
            {
                // Minus one is the marker BuildWhereClause checks to leave LIMIT and OFFSET out.
                this.limit = -1;
                this.offset = -1;
            }
            this.clausesBuilt = true;
        }


        void CollectConditions(ResultList<INodeBase> expressions)
        {
            if (conditionsCollected)
                return;

            foreach (INodeBase node in expressions)
            {
                // Only fixed, unflagged expressions that are neither JK nor JO are scanned for
                // column conditions.
                if (!node.JK() && !node.JO() && node.IsFixed() && !node.IsFlagged())
                {
                    // A top-level expression that is neither a comparison nor a logical filter
                    // makes AddConditions return false; the whole collected table is then cleared
                    // and scanning stops, so no partial set of conditions is kept.
                    if (!this.AddConditions(node, 0, false))
                    {
                        this.conditions.Clear();
                        break;
                    }
                }
            }
            conditionsCollected = true;
        }

        /// <summary>
        /// Builds text like " ORDER BY " + WH(x) + "," + WH(y) + " DESC" for items x ascending and
        /// y descending, with a leading space so it can follow a WHERE. It returns null for
        /// non-GroupNode input, when the group is not applicable to the table with pseudo-columns
        /// required, or when there are no items.
        /// </summary>
        String BuildOrderBy(INodeBase node, TableReference2 table, IDialect dialect)
        {
            SqlBuilder builder;
            ExpressionList<IOrderItem> items;
            bool hasPrevious;
            String result;
            if (node is GroupNode)
            {
                if (this.IsApplicable(node, table, true, null))
                {
                    builder = new SqlBuilder();
                    items = ((GroupNode)node).GetOrderItems();

                    if (items == null || items.r() == 0)
                        result = null;
                    else
                    {
                        builder.eW(" ORDER BY ");
                        hasPrevious = false;
                        foreach (IOrderItem item in items)
                        {
                            if (hasPrevious)
                                builder.eW(",");

                            builder.eW(dialect.WH(item.j()));
                            if (item.v().Equals(ExpressionKind.Descending))
                                builder.eW(" DESC");

                            hasPrevious = true;
                        }
                        result = builder.ToString();
                    }
                }
                else
                    result = null;
            }
            else
                result = null;
            return result;
        }

        /// <summary>
        /// Recursively folds a filter tree into a SqlCondition for one table. A comparison that
        /// does not apply to the table becomes AlwaysTrue, the neutral value for AND: for `a = 1
        /// AND b = 2` with b on another table, the right side is AlwaysTrue and Combine returns the
        /// left side alone. Logical nodes combine the results for We and Wc, and NOT negates the
        /// result for its child.
        /// </summary>
        SqlCondition BuildCondition(INodeBase node, TableReference2 table, IDialect dialect)
        {
            LogicalFilter logical;
            SqlCondition left, right;
            NotNode negation;
            SqlCondition inner, result;

            if (node is ComparisonFilter)
                result = this.IsApplicable(node, table,
                    false, this.GetExpressions(ExpressionClassifier.mZ.Condition)) ? ((ComparisonFilter)node).ToSqlClause(classifier) :
                        SqlCondition.AlwaysTrue;
            else if (node is LogicalFilter)
            {
                logical = (LogicalFilter)node;
                left = this.BuildCondition(logical.We(), table, dialect);
                right = this.BuildCondition(logical.Wc(), table, dialect);
                result = left.Combine(right, logical.GetOperator());
            }
            else if (node is NotNode)
            {
                negation = (NotNode)node;
                inner = this.BuildCondition(negation.GetChildren().Ru(0), table, dialect);
                result = inner.Negate();
            }
            else
            {
                // Node kinds other than comparison, logical and NOT give Unknown.
                result = SqlCondition.Unknown;
            }
            return result;
        }

        ResultList<Object> GetExpressions(ExpressionClassifier.mZ group)
        {
            // Returns null when no expression was classified into the requested group.
            ResultList<Object> expressions = classifier.GetGroup(group);
            return expressions;
        }

        /// <summary>
        /// Decides whether a node can be evaluated against one table. Nodes with children qualify
        /// only if every child does. A leaf qualifies when HasSource holds, or when it is a row
        /// item whose table alias matches case-insensitively and, if requirePseudoColumn is set, is
        /// a pseudo-column. Any node matching an excluded source is rejected first.
        /// </summary>
        bool IsApplicable(INodeBase node, TableReference2 table, bool requirePseudoColumn, ResultList<Object> excluded)
        {
            ResultList<IContainerNode> children;
            ColumnDefinition2 column;
            QueryParameter parameter;
            ResultList<QueryParameter> parameters;
            String key;

            if (((IItemMatcher)node).MatchesAnySource(excluded))
                return false;

            children = node.GetChildren();
            if (children != null)
            {
                foreach (INodeBase child in children)
                {
                    if (!this.IsApplicable(child, table, requirePseudoColumn, excluded))
                        return false;
                }
                return true;
            }

            // Row items for which IsNull holds register a QueryParameter under the table being
            // checked before the leaf's result is decided, so this happens even when the node is
            // rejected, and once per call for each table and expression visited.
            if ((node is IRowItem) && ((IRowItem)node).IsNull())
            {
                column = (ColumnDefinition2)((IRowItem)node).GetValue();
                parameter = new QueryParameter(column.y(), column.o(), column.E());
                key = table.GetAlias().ToUpper();
                if (parametersByTable.ContainsKey(key))
                    parameters = parametersByTable.Get(key);
                else
                {
                    parameters = new ResultList<QueryParameter>();
                    parametersByTable.Set(key, parameters);
                }
                parameters.Add(parameter);
            }

            return node.HasSource() || (node is IRowItem && StringUtil.EqualsIgnoreCase(((IRowItem)node).GetPosition().GetAlias(),
                table.GetAlias()) && (!requirePseudoColumn || ((IRowItem)node).IsPseudoColumn()));
        }

        /// <summary>
        /// Records conditions for the tables at one level. The inexact flag is passed down and only
        /// ever turns on: any non-equal comparison, or any non-And logical ancestor, marks the
        /// conditions as inexact. Child results of a logical node are ignored, so only a top-level
        /// node of another kind makes this return false.
        /// </summary>
        bool AddConditions(INodeBase node, int level, bool inexact)
        {
            ResultList<TableReference2> tables;
            ResultList<TableReference2> visited;
            bool result;
            if (node is ComparisonFilter)
            {
                inexact = inexact || !IsEqualOperator(((ComparisonFilter)node).GetOperatorType());
                tables = tablesByLevel.Get(level);
                visited = new ResultList<TableReference2>();
                // Each table sees only the tables before it as allowed references. With tables [A,
                // B] and `A.x = B.y`: for A the operand B.y is not in the empty list, so nothing
                // is stored; for B the list is [A], B.y becomes the column and A.x its operand.
                foreach (TableReference2 table in tables)
                {
                    this.AddRelation((ComparisonFilter)node, table, visited, inexact);
                    visited.Add(table);
                }
                result = true;
            }
            else if (node is LogicalFilter)
            {
                inexact = inexact || !this.IsAndOperator(((LogicalFilter)node).GetOperator());
                foreach (INodeBase child in node.GetChildren())
                {
                    this.AddConditions(child, level, inexact);
                }
                result = true;
            }
            else
                result = false;
            return result;
        }

        /// <summary>
        /// Stores one comparison as a condition on the operand belonging to this table. All other
        /// operands must refer only to previousTables or have a source, otherwise nothing is
        /// stored. When several operands belong to the table, the last one becomes the column.
        /// </summary>
        void AddRelation(ComparisonFilter filter, TableReference2 table, ResultList<TableReference2> previousTables, bool inexact)
        {
            // The state is created with the exact flag, the inverse of inexact.
            FlagState operands = new FlagState(!inexact);
            IRowItem column = null;

            foreach (IContainerNode operand in filter.GetChildren())
            {
                if (operand is IRowItem)
                {
                    if (StringUtil.EqualsIgnoreCase(((ResultColumn)operand).GetPosition().GetAlias(), table.GetAlias()))
                    {
                        column = (IRowItem)operand;
                        continue;
                    }
                }
                if (!this.ReferencesOnly(operand, previousTables))
                    return;
                operands.Add(operand);
            }

            if (column == null)
                return;

            // HasAlias on the filter selects the primary table when true and the secondary table
            // when false.
            conditions.AddCondition(table, column, operands, filter.HasAlias());
        }

        /// <summary>
        /// A leaf passes if HasSource holds or it is a ResultColumn whose alias matches one of the
        /// tables case-insensitively; with an empty table list only sourced leaves pass. Inner
        /// nodes pass only if all children do.
        /// </summary>
        bool ReferencesOnly(INodeBase node, ResultList<TableReference2> tables)
        {
            ResultList<IContainerNode> children = node.GetChildren();
            TableReference2 position;
            if (children == null || children.h() == 0)
            {
                if (node.HasSource())
                    return true;

                if (!(node is ResultColumn))
                    return false;

                position = ((ResultColumn)node).GetPosition();

                foreach (TableReference2 table in tables)
                {
                    if (StringUtil.EqualsIgnoreCase(position.GetAlias(), table.GetAlias()))
                        return true;
                }
                return false;
            }

            foreach (INodeBase child in children)
            {
                if (!this.ReferencesOnly(child, tables))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the merged primary and secondary conditions for the table, with column indexes
        /// lowered by indexOffset; null when neither holds anything for it.
        /// </summary>
        public SortedMap<IRowItem, FlagState> GetConditionSet(TableReference2 table, int indexOffset)
        {
            SortedMap<IRowItem, FlagState> result = conditions.GetMergedConditions(table, indexOffset);
            return result;
        }

        /// <summary>
        /// Assembles WHERE, ORDER BY, LIMIT and OFFSET in that order. For example, stored SQL "(a =
        /// 1 AND b = 2)", ORDER BY " ORDER BY c", limit 10 and offset -1 give "WHERE (a = 1 AND b =
        /// 2) ORDER BY c LIMIT 10". With nothing stored and no paging the result is empty.
        /// </summary>
        public String BuildWhereClause(TableReference2 table)
        {
            SqlBuilder builder = new SqlBuilder();
            SqlCondition condition = whereClauses.ContainsKey(table) ? whereClauses.Get(table) : null;

            String where = condition == null || condition.GetSql() == null ? "" : condition.GetSql();
            if (where.Length > 0)
                builder.eW("WHERE ").eW(where);

            String orderBy;
            orderBy = orderByClauses.ContainsKey(table) ? orderByClauses.Get(table)
                : "";
            if (orderBy.Length > 0)
                builder.eW(orderBy);

            if (limit >= 0)
                builder.eW(" LIMIT ").eW(limit.ToString());

            if (offset >= 0)
                builder.eW(" OFFSET ").eW(offset.ToString());

            String result;
            result = builder.ToString();
            return result;
        }

        public ResultList<QueryParameter> GetColumnValues(TableReference2 table)
        {
            // Uses the same upper-cased alias key that IsApplicable writes with; null when no
            // parameter was recorded for the table.
            String key = table.GetAlias().ToUpper();
            ResultList<QueryParameter> parameters = parametersByTable.ContainsKey(key) ? parametersByTable.Get(key) : null;
            return parameters;
        }

        public bool IsAlwaysFalse(TableReference2 table)
        {
            SqlCondition condition = whereClauses.ContainsKey(table) ? whereClauses.Get(table) : null;

            bool result;
            // A stored condition with SQL text but a false constant, as produced by negating
            // AlwaysTrue, also counts because Equals compares only the constant part.
            result = condition != null && condition.Equals(SqlCondition.AlwaysFalse);
            return result;
        }
    }

    /// <summary>
    /// Typed accessors over a non-generic Hashtable; each method casts the stored objects to the
    /// key or value type.
    /// </summary>
    class TypedHashtable<TKey, TValue> : Hashtable
    {
        public TValue Get(TKey key)
        {
            // A missing key yields null from the indexer, so the callers here check ContainsKey
            // first.
            TValue value = (TValue)this[key];
            return value;
        }

        /// <summary>
        /// Overwrites any existing entry and returns the value it replaced, or default(TValue) if
        /// there was none.
        /// </summary>
        public TValue Set(TKey key, TValue value)
        {
            Object previous;
            TValue result, previousValue;

            previous = this[key];
            this[key] = value;

            if (previous != null)
                previousValue = (TValue)previous;
            else
            {
                TValue empty;
                empty = default(TValue);
                previousValue = empty;
            }
            result = previousValue;
            return result;
        }

        public TValue Remove(TKey key)
        {
            TValue value = (TValue)this[key];
            base.Remove(key);
            TValue result = value;
            return result;
        }

        public int GetCount()
        {
            int count = this.Count;
            return count;
        }

        public ConnectionStringEntries GetKeyList()
        {
            // The keys are copied into a new ArrayList before wrapping, so later changes to the
            // table do not alter the list.
            ConnectionStringEntries entries = new ConnectionStringEntries(new ArrayList(this.Keys));
            ConnectionStringEntries result = entries;
            return result;
        }

        public ICollection<TKey> GetKeyCollection()
        {
            // Builds a new list, so the result is a snapshot of the keys at the time of the call.
            List<TKey> keys = new List<TKey>();
            Object key;
            ICollection<TKey> result;

            foreach (object item in this.Keys)
            {
                key = item;
                keys.Add((TKey)key);
            }

            result = keys;
            return result;
        }

        public ICollection<TValue> GetValueCollection()
        {
            // Builds a new list, so the result is a snapshot of the values at the time of the
            // call.
            List<TValue> values = new List<TValue>();
            Object value;
            ICollection<TValue> result;

            foreach (object item in this.Values)
            {
                value = item;
                values.Add((TValue)value);
            }
            result = values;
            return result;
        }

        public override object Clone()
        {
            // The copy is a ColumnOptions filled by calling Add for each key and value pair of
            // this table.
            ColumnOptions copy = new ColumnOptions();

            IDictionaryEnumerator entries = this.GetEnumerator();
            while (entries.MoveNext())
                copy.Add(entries.Key, entries.Value);

            return copy;
        }
    }

    /// <summary>
    /// Maps each table to a sorted map of column conditions. Conditions stored with primary false
    /// go into a lazily created secondary ConditionTable, and GetMergedConditions joins the two
    /// views when they are read.
    /// </summary>
    class ConditionTable : TypedHashtable<TableReference2, SortedMap<IRowItem, FlagState>>, IRecordBuffer
    {

        /// <summary>
        /// Created on the first non-primary AddCondition; it stays null until then.
        /// </summary>
        ConditionTable secondary = null;

        /// <summary>
        /// Joins one table's primary and secondary maps. A primary entry is kept when D() holds on
        /// its state; otherwise it survives only if the secondary map has the same column, and
        /// takes the secondary state. Secondary-only columns are kept when D() holds on their
        /// state. Each kept column is produced by WithFunction and has its index lowered by
        /// indexOffset, so index 5 with offset 2 becomes 3. An empty result is returned as null.
        /// </summary>
        SortedMap<IRowItem, FlagState> Merge(SortedMap<IRowItem, FlagState> primary, SortedMap<IRowItem, FlagState> other, int indexOffset)
        {
            SortedMap<IRowItem, FlagState> merged;
            FlagState primaryState, state;
            IRowItem column;
            FlagState otherState;
            SortedMap<IRowItem, FlagState> result;

            if (primary == null && other == null) {
                result = null;
            }
            else {
                merged = new SortedMap<IRowItem, FlagState>(new ConditionKeyComparer());
                if (primary != null) {
                    foreach (IRowItem key in primary.Keys) {
                        primaryState = primary.Lookup(key);
                        state = primaryState;
                        if (!primaryState.D())
                        {
                            if (other == null || !other.ContainsKey(key))
                            {
                                continue;
                            }
                            state = other.Lookup(key);
                        }
                        column = key.WithFunction(key.GetFlags(), key.GetFunction());
                        column.SetIndex2(column.GetIndex2() - indexOffset);
                        merged.Replace(column, state);
                        // When the primary state was kept, the secondary operands for that column
                        // are added into it; this adds to the state object held in the primary map
                        // itself.
                        if (other != null && state == primaryState && other.ContainsKey(key)) {
                            otherState = other.Lookup(key);
                            if (otherState.D()) {
                                foreach (INodeBase operand in otherState) {
                                    state.Add(operand);
                                }
                            }
                        }
                    }
                }

                if (other != null)
                {
                    foreach (IRowItem key in other.Keys)
                    {
                        if (primary == null || !primary.ContainsKey(key))
                        {
                            otherState = other.Lookup(key);

                            if (otherState.D())
                            {
                                column = key.WithFunction(key.GetFlags(), key.GetFunction());
                                column.SetIndex2(column.GetIndex2() - indexOffset);
                                merged.Replace(column, otherState);
                            }
                        }
                    }
                }

                result = merged.GetKeyCount() > 0 ? merged : null;
            }
            return result;
        }

        public void AddCondition(TableReference2 table, IRowItem column, FlagState operands, bool primary)
        {
            SortedMap<IRowItem, FlagState> columns;
            FlagState existing;

            // A primary condition for a known column adds its operands to the stored state and
            // calls j() on it when D() does not hold on the new operands; an unknown column or
            // table gets the new state as is.
            if (primary) {
                if (ContainsKey(table))
                {
                    columns = Get(table);

                    if (!columns.ContainsKey(column))
                    {
                        columns.Replace(column, operands);
                    }
                    else
                    {
                        existing = columns.Lookup(column);

                        foreach (INodeBase operand in operands)
                        {
                            existing.Add(operand);
                        }

                        if (!operands.D())
                            existing.j();
                    }
                }
                else
                {
                    columns = new SortedMap<IRowItem, FlagState>(new ConditionKeyComparer());
                    columns.Replace(column, operands);
                    Set(table, columns);
                }
            }
            else {
                if (secondary == null)
                    secondary = new ConditionTable();

                // The secondary table is always called with primary true, so it never creates a
                // further secondary level.
                secondary.AddCondition(table, column, operands, true);
            }
        }

        public SortedMap<IRowItem, FlagState> GetMergedConditions(TableReference2 table, int indexOffset)
        {
            SortedMap<IRowItem, FlagState> primary = ContainsKey(table) ? Get(table) : null;
            SortedMap<IRowItem, FlagState> other = secondary == null ? null : secondary.ContainsKey(table) ? secondary.Get(table) :
                null;
            SortedMap<IRowItem, FlagState> result = Merge(primary, other, indexOffset);
            return result;
        }

        /// <summary>
        /// Orders columns by name and then by table alias, both case-insensitively, so `X` on table
        /// `t` and `x` on `T` are the same map key.
        /// </summary>
        class ConditionKeyComparer : IComparer<IRowItem>
        {
            public int Compare(IRowItem x, IRowItem y)
            {
                int byName, byTable, result;
                // The reference check lets an item match itself without reading its name or alias.
                if (x == y) {
                    result = 0;
                }
                else {
                    byName = StringUtil.CompareIgnoreCase(x.GetName(), y.GetName());
                    if (byName != 0) {
                        result = byName;
                    }
                    else {
                        byTable = StringUtil.CompareIgnoreCase(x.GetPosition().GetAlias(), y.GetPosition().GetAlias());
                        result = byTable;
                    }
                }
                return result;
            }
        }
    }

    class CastColumn : QueryColumnBase
    {

        private ResultList<IContainerNode> children;
        private ValueConverter2 converter;
        private INodeItem lastValue;
        private bool isNullable;
        private ColumnInfo columnInfo;

        internal CastColumn(FunctionCall2 call, String name, INodeBase source, IInvoker function) : base(name, source)
        {
            // When StringUtil2.n(name, "CAST") holds, a VarcharCastConverter is used, and it
            // evaluates through its own CastFunction instead of the given function.
            converter = StringUtil2.n(name, "CAST") ? new VarcharCastConverter(function) : new ValueConverter2(function);
            isNullable = function.IsNullable();
            this.AttachSource(call);
        }

        protected ColumnInfo BuildColumnInfo()
        {
            // The converter decides the length from the bound children, and SchemaHelper2 derives
            // the size from it.
            int length = converter.GetMaxLength(this.GetChildren());
            ColumnInfo info = new ColumnInfo(this.GetDisplayName(), this.GetAlias2(), length,
                    SchemaHelper2.GetDefaultSize(length));
            return info;
        }

        protected override ColumnInfo WS()
        {
            // Before Bind has run, columnInfo is null and a basic info without length is returned.
            ColumnInfo info = columnInfo != null ? columnInfo : new ColumnInfo(this.GetDisplayName(), this.GetAlias2());
            return info;
        }

        /// <summary>
        /// A null oldChild appends newChild; otherwise only the first child that is the same
        /// reference as oldChild is replaced, and with no such child nothing changes.
        /// </summary>
        public override void Bind(IContainerNode oldChild, IContainerNode newChild)
        {
            ResultList<IContainerNode> nodes = this.GetChildren();

            if (oldChild == null)
                nodes.Add(newChild);
            else
            {
                for (int index = 0; index < nodes.h(); index++)
                {
                    IContainerNode current = nodes.Ru(index);

                    if (current == oldChild)
                    {
                        nodes.M(index, newChild);
                        break;
                    }
                }
            }
        }

        public override ResultList<IContainerNode> GetChildren()
        {
            ResultList<IContainerNode> result;

            // Created lazily, so callers get an empty list instead of null.
            if (this.children == null)
                this.children = new ResultList<IContainerNode>();
            result = this.children;
            return result;
        }

        public override bool HasSource()
        {
            // Holds only when every child has a source; a cast with no children counts as sourced.
            foreach (INodeBase child in this.GetChildren())
            {
                if (!child.HasSource())
                    return false;
            }
            return true;
        }

        public override void Bind(IResultBatch batch)
        {
            foreach (IContainerNode child in this.GetChildren())
            {
                // Children are bound before the column info is built, because the length
                // calculation reads them.
                child.Bind(batch);
            }
            columnInfo = this.BuildColumnInfo();
        }

        public override INodeItem GetValue(INodeList row)
        {
            ResultList<Object> arguments;
            Object argument;
            INodeItem result;
            // A nullable function yields NullMarker.A without evaluating any child.
            if (isNullable)
            {
                lastValue = NullMarker.A;
                result = lastValue;
            }
            else
            {
                arguments = new ResultList<Object>();

                foreach (IContainerNode child in this.GetChildren())
                {
                    argument = child.GetValue(row).JX();

                    // DateTime arguments are wrapped in DateTimeValue before conversion; other
                    // values are passed unchanged.
                    if (argument != null && argument is DateTime)
                        argument = new DateTimeValue((DateTime)argument);

                    arguments.Add(argument);
                }

                // The converted value is wrapped in NullValue and also kept in lastValue.
                lastValue = new NullValue(converter.Convert(arguments.M(typeof(Object))));
                result = lastValue;
            }
            return result;
        }

        public override INodeItem GetOtherValue(INodeList row)
        {
            ResultList<Object> arguments;
            INodeItem item;
            Object argument;
            INodeItem result;
            if (isNullable)
            {
                lastValue = NullMarker.A;
                result = lastValue;
            }
            else
            {
                arguments = new ResultList<Object>();

                foreach (IContainerNode child in GetChildren())
                {
                    item = child.GetOtherValue(row);

                    // Unlike GetValue, a child returning no item contributes a null argument
                    // instead of being dereferenced.
                    if (item != null)
                    {
                        argument = item.JX();
                        if (argument != null && argument is DateTime)
                            argument = new DateTimeValue((DateTime)argument);

                        arguments.Add(argument);
                    }
                    else
                        arguments.Add(null);
                }

                lastValue = new NullValue(converter.Convert(arguments.M(typeof(Object))));
                result = lastValue;
            }
            return result;
        }

        public override bool IsPseudoColumn()
        {
            // A cast over a nullable function reports itself as a pseudo-column, which matters
            // where IsApplicable requires pseudo-columns and in ResultSetFilter.
            bool result = isNullable;
            return result;
        }
    }

    class ValueConverter2
    {
        protected IInvoker converterSource;

        public ValueConverter2(IInvoker function)
        {
            converterSource = function;
        }

        public Object Convert(Object[] arguments)
        {
            // The arguments are passed straight to the wrapped invoker.
            Object result = converterSource.Invoke(arguments);
            return result;
        }

        public virtual int GetMaxLength(ResultList<IContainerNode> arguments)
        {
            // The base length is whatever GetCode returns on the wrapped invoker.
            int length = converterSource.GetCode();
            return length;
        }
    }

    sealed class VarcharCastConverter : ValueConverter2
    {
        static ValueConverter textConverter;
        static TypeCache typeCache;

        static VarcharCastConverter()
        {
            // Runs once per type: clones the Default converter and turns off strict parsing on the
            // clone.
            textConverter = ValueConverter.Default.Clone();
            typeCache = new TypeCache();
            textConverter.SetStrictParsing(false);
        }

        public VarcharCastConverter(IInvoker function)
            : base(new CastFunction())
        {
        }

        int ParseLength(String typeName)
        {
            int length = CastFunction.ParseTypeCode(typeName);
            return length;
        }

        public override int GetMaxLength(ResultList<IContainerNode> arguments)
        {
            // The type argument is taken from Ru(1) of the arguments; its length is parsed only
            // when it has a source, is a row item, and its value is resolved. Any other case
            // returns -1.
            INodeBase typeArgument = arguments.Ru(1);
            SqlExpression value;

            if (typeArgument.HasSource() && (typeArgument is IRowItem)) {

                value = ((IRowItem)typeArgument).GetValue();

                if (value.IsResolved()) {
                    return this.ParseLength(value.Evaluate().C("varchar"));
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// A condition that is either a known constant (true or false) or unknown, optionally with SQL
    /// text. The three shared instances carry no SQL; negation can produce constants that keep SQL
    /// text.
    /// </summary>
    class SqlCondition
    {
        String sql;
        bool? constantValue;

        public SqlCondition(String sql) : this(sql, null)
        {
        }

        public SqlCondition(String sql, bool? constantValue)
        {
            this.sql = sql;
            this.constantValue = constantValue;
        }

        public String GetSql()
        {
            String result = sql;
            return result;
        }

        /// <summary>
        /// Folds constants before building text. For And, AlwaysTrue is the identity and
        /// AlwaysFalse absorbs; for other operators the roles swap. Since Equals compares only the
        /// constant, a constant with SQL text folds the same way. Otherwise two SQL texts are
        /// joined, for example "a = 1" and "b = 2" with Or give "(a = 1 OR b = 2)"; if either side
        /// has no SQL the result is Unknown.
        /// </summary>
        public SqlCondition Combine(SqlCondition other, LogicalOperator op)
        {
            String keyword;

            if (op == LogicalOperator.And)
            {
                if (this.Equals(AlwaysTrue))
                    return other;

                if (other.Equals(AlwaysTrue))
                    return this;

                if (this.Equals(AlwaysFalse) || other.Equals(AlwaysFalse))
                    return AlwaysFalse;
            }
            else
            {
                if (this.Equals(AlwaysFalse))
                    return other;

                if (other.Equals(AlwaysFalse))
                    return this;

                if (this.Equals(AlwaysTrue) || other.Equals(AlwaysTrue))
                    return AlwaysTrue;
            }

            if (sql != null && other.sql != null)
            {
                keyword = (op == LogicalOperator.Or) ? "OR" : "AND";
                string[] parts = new string[7] { "(", sql, " ", keyword, " ", other.sql, ")" };
                return new SqlCondition(String.Concat(parts));
            }
            return Unknown;
        }

        public SqlCondition Negate()
        {
            // Constants keep their SQL when it exists but flip their value. For example,
            // AlwaysTrue with text "x" becomes false with "NOT (x)", while bare AlwaysTrue becomes
            // AlwaysFalse. A non-constant without SQL stays Unknown.
            String negated = (sql != null) ? "NOT (" + sql + ")" : null;
            SqlCondition result;

            if (Equals(AlwaysTrue))
            {
                result = (negated == null) ? AlwaysFalse : new SqlCondition(negated, false);
            }
            else if (Equals(AlwaysFalse))
            {
                result = (negated == null) ? AlwaysTrue : new SqlCondition(negated, true);
            }
            else {
                result = (sql != null) ? new SqlCondition(negated) : Unknown;
            }
            return result;
        }

        /// <summary>
        /// Two conditions are equal when their constant parts match, nullness included; SQL text is
        /// not compared, so all non-constant conditions are equal to Unknown.
        /// </summary>
        public override bool Equals(Object obj)
        {
            bool result, same;
            if (obj is SqlCondition) {
                bool? mine = constantValue;
                bool? theirs = ((SqlCondition)obj).constantValue;
                same = mine.GetValueOrDefault() == theirs.GetValueOrDefault() &&
                mine.HasValue == theirs.HasValue;
            }
            else {
                same = false;
            }
            result = same;
            return result;
        }

        public static SqlCondition AlwaysTrue = new SqlCondition(null, true);
        public static SqlCondition AlwaysFalse = new SqlCondition(null, false);
        public static SqlCondition Unknown = new SqlCondition(null, null);
    }

    partial class ExpressionClassifier
    {
        ISqlExpression source;
        ISqlExpression current;
        /// <summary>
        /// Tracks the smallest group seen by the enum's CompareTo, starting from Other.
        /// </summary>
        ExpressionClassifier.mZ lowestGroup = ExpressionClassifier.mZ.Other;
        TypedHashtable<ExpressionClassifier.mZ, ResultList<Object>> groups = new TypedHashtable<ExpressionClassifier.mZ, ResultList<Object>>();

        public ExpressionClassifier(ISqlExpression source)
        {
            this.source = source;
            this.current = source;
        }

        /// <summary>
        /// When a context is given, current is replaced by the value from its GetContext().T();
        /// otherwise it stays the source given to the constructor.
        /// </summary>
        internal void Initialize(ResultList<Object> expressions, ExpressionContext context)
        {
            this.AddExpressions(expressions);

            if (context != null)
                this.current = context.GetContext().T();
        }

        void AddExpressions(ResultList<Object> expressions)
        {
            ExpressionClassifier.mZ group;
            ResultList<Object> members;

            // A null list adds nothing.
            if (expressions == null)
                return;

            foreach (Object expression in expressions)
            {
                group = this.Classify(expression);

                members = this.GetGroup(group);
                if (members == null)
                {
                    members = new ResultList<Object>();

                    this.groups.Set(group, members);
                }
                members.Add(expression);

                if (this.lowestGroup.CompareTo(group) > 0)
                    this.lowestGroup = group;
            }
        }

        ExpressionClassifier.mZ Classify(Object expression)
        {
            ExpressionClassifier.mZ group;
            // Checks run in this order and the first match decides the group; anything unmatched
            // falls into Other.
            if ((expression is ComparisonCondition) || (expression is LogicalCondition))
                group = ExpressionClassifier.mZ.Condition;
            else if (expression is FunctionCall2)
                group = ExpressionClassifier.mZ.Function;
            else if (expression is AliasRef)
                group = ExpressionClassifier.mZ.Alias;
            else if (expression is IOrderItem)
                group = ExpressionClassifier.mZ.OrderBy;
            else
                group = ExpressionClassifier.mZ.Other;
            return group;
        }

        public ResultList<Object> GetGroup(ExpressionClassifier.mZ group)
        {
            // Returns null for a group that received no expressions.
            ResultList<Object> members = this.groups.ContainsKey(group) ? this.groups.Get(group) :
                null;
            return members;
        }
    }

    class ResultSetFilter : IResultBatch
    {
        ResultList<QueryParameter> parameters;
        ResultList<IRowItem> items;
        ExpressionClassifier classifier;

        public ResultSetFilter(ResultList<QueryParameter> parameters, ExpressionClassifier classifier)
        {
            this.classifier = classifier;
            this.parameters = parameters;
        }

        public ExpressionClassifier GetStatus()
        {
            ExpressionClassifier result = this.classifier;
            return result;
        }

        public ResultList<QueryParameter> GetRows()
        {
            ResultList<QueryParameter> result = this.parameters;
            return result;
        }

        /// <summary>
        /// Collects the row items of one table alias, keeping the first item for each upper-cased
        /// name. SetRows must be called first, since iterating a null list throws. The result
        /// follows Hashtable value order, not input order.
        /// </summary>
        public ResultList<IRowItem> GetRowsByName(String tableAlias)
        {
            TypedHashtable<String, IRowItem> byName = new TypedHashtable<String, IRowItem>();
            String name;
            ResultList<IRowItem> collected;
            ResultList<IRowItem> result;

            foreach (IRowItem item in items)
            {
                END.RequireTrue(item.GetPosition() != null);

                if (StringUtil.EqualsIgnoreCase(item.GetPosition().GetAlias(), tableAlias))
                {
                    name = item.GetName();

                    if (name != null)
                        name = name.ToUpper();

                    // Fixed, unflagged pseudo-columns are skipped. One for which HasAlias, Ju, JO,
                    // JK or IsFlagged holds stops the query with an exception, because its value
                    // cannot be supplied.
                    if (item.IsPseudoColumn())
                    {
                        if (item.IsFixed() && !item.IsFlagged())
                        {
                            continue;
                        }
                        else if (item.HasAlias() || item.Ju() ||
                            item.JO() || item.JK() || item.IsFlagged())
                        {
                            throw new Exception("Query cannot be executed since" +
                                " there are no results for server function or " +
                                "pseudo-column value: " + item.GetDisplayName());
                        }
                    }

                    if (!byName.ContainsKey(name))
                        byName.Set(name, item);
                }
            }

            collected = new ResultList<IRowItem>();
            foreach (IRowItem item in byName.Values)
                collected.Add(item);

            result = collected;
            return result;
        }

        public void SetRows(ResultList<IRowItem> items)
        {
            this.items = items;
        }
    }
}
