/*
 * Plans which filters, sort keys, LIMIT and OFFSET of a query can be turned into per-table SQL
 * text. Analyze offers each leaf filter to every table to fill a ConditionMerger, then builds a
 * ConditionPropagator whose column equivalences later let a filter be tied to partner columns on
 * other tables, and it rejects excluded outer joins whose filters reject nulls. BuildPushdownSql
 * calls BuildColumnSqlMap, which runs _CollectPushableConditions to fill _tableFilters and the
 * ORDER BY map. It then cross-merges the per-table clauses into one or more WHERE tails and adds
 * ORDER BY, LIMIT and OFFSET. Shared state: _limit and _offset are reset by each collection run,
 * _tableFilters is cleared on each build, and _pushedColumns is built once from the join chain.
 * GetPushedFilters, TryBuildPartialOrder and ValidatePushdownOrder dereference _propagator, so
 * Analyze must run before them.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    internal class SqlPushdownPlanner
    {
        /// <summary>
        /// Working limit used when the SQL is built. _CollectPushableConditions sets it, and
        /// _offset, to -1 when not everything was pushed, and restores it from _origLimit
        /// otherwise, so its value depends on the last collection run.
        /// </summary>
        private int _limit;
        /// <summary>
        /// Limit as passed to the constructor and never changed afterwards. It lets the working
        /// value be restored, and TryBuildPartialOrder derives its join-push limit from it rather
        /// than from the last run.
        /// </summary>
        private int _origLimit;
        /// <summary>
        /// Working offset, reset and restored together with _limit.
        /// </summary>
        private int _offset;
        private int _origOffset;
        private DatabaseSession _session;
        private IExecutionContext _context;
        private ConditionPropagator _propagator;
        /// <summary>
        /// Created on the first collection run that sees join conditions and kept afterwards. For
        /// each column key it records whether every join that registered the column marked it as
        /// preserved, and which join condition last did not.
        /// </summary>
        private PushedColumnMap _pushedColumns;
        /// <summary>
        /// Tables of the join chain that filters may be pushed into together with the chain's first
        /// table. It is filled by _InitializePushedColumns and passed to ColumnExpression.l when
        /// predicate sets are built.
        /// </summary>
        private HashSet<MappingSpec> _filterPreservingTables;
        /// <summary>
        /// Set by _SetJoinPush. A table that is this same reference and also has a registered
        /// column alias counts as fully pushed in _CollectPushableConditions.
        /// </summary>
        private MappingSpec _joinPushTable;
        /// <summary>
        /// Zero whenever _joinPushTable is null; otherwise holds the positive limit chosen in
        /// TryBuildPartialOrder.
        /// </summary>
        private int _joinPushLimit;
        /// <summary>
        /// Cached set of sort-key index strings read from the statement property. It stays null
        /// until a read finds at least one item.
        /// </summary>
        private HashSet<string> _partiallyPushedOrderByItems;
        private ConditionMerger _conditionMerger = new ConditionMerger();
        /// <summary>
        /// Makes Analyze merge its conditions only once. It is set only after outer-join validation
        /// has passed.
        /// </summary>
        private bool _analyzed = false;
        /// <summary>
        /// Per-table predicate sets from the last BuildColumnSqlMap run. It is cleared at the start
        /// of each run and read by BuildPushdownSql and IsColumnFullyPushed.
        /// </summary>
        private LookupTable<MappingSpec, PredicateSet> _tableFilters = new LookupTable<MappingSpec, PredicateSet>();
        /// <summary>
        /// Aliases registered by callers; this class only checks whether one is present, through
        /// _HasJoinPushAlias.
        /// </summary>
        private LookupTable<MappingSpec, string> _columnAliases = new LookupTable<MappingSpec, string>();

        /// <summary>
        /// Working and original limit and offset both start from the arguments. The session is
        /// fetched once from the context, and every later planning call reads it.
        /// </summary>
        public SqlPushdownPlanner(int limit, int offset, IExecutionContext context)
        {
            _limit = _origLimit = limit;
            _offset = _origOffset = offset;
            _context = context;
            _session = context.GetContext();
        }

        private bool _IsEqualityOperator(ComparisonOp op)
        {
            return op == ComparisonOp.Equal;
        }

        private bool _IsAndOperator(LogicalOperator op)
        {
            return op == LogicalOperator.And;
        }

        /// <summary>
        /// A list for which lK() is at most 1 counts as all inner. Otherwise only tables reporting
        /// wp() are checked, and one whose binding kind is not Inner makes the result false. The
        /// caller uses this to decide whether equivalences may be applied.
        /// </summary>
        private bool _AreAllInnerJoins(ValueList<MappingSpec> tables)
        {
            if (tables.lK() <= 1)
                return true;
            foreach (MappingSpec table in tables)
            {
                if (table.wp() && table.q().r() != JoinKind.Inner)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Sorts each condition into join condition, ORDER BY candidate or leaf filter. It stores
        /// in tableFilters the predicate sets that collapse to true or false, and tracks in
        /// fullyPushed whether everything was handled. That flag decides whether the limit and
        /// offset survive. Join conditions (HasValue()) are handled after the loop by
        /// _AddJoinDerivedFilters.
        /// </summary>
        private void _CollectPushableConditions(ValueList<IFieldSet> conditions, ValueList<MappingSpec> tables,
            MappingSpec target, LookupTable<MappingSpec, PredicateSet> tableFilters,
            LookupTable<MappingSpec, string> orderByClauses, ValueList<IFieldSet> orderParts, bool strict)
        {
            CodeContext formatter = CodeContext.N();
            bool ordered = _session != null && _session.F() == ResultCode.Ordered;
            bool singleTable = tables.lK() == 1;
            // Starts true only for a single table that is in the Ordered state or is the join-push
            // table with an alias. Each later branch can only turn it false.
            bool fullyPushed = singleTable && (ordered || _HasJoinPushAlias(tables.RX(0)));
            // Once any table's predicate set reports HasMultiple, later ORDER BY candidates are
            // not built. BuildColumnSqlMap appends the ORDER BY item after all filters, so every
            // filter has been seen by the time it is reached.
            bool hasMultiple = false;
            // Must run before the loop. On the first run that has join conditions it builds
            // _pushedColumns and _filterPreservingTables, which _BuildPredicateSet uses below.
            ValueList<IFileEntry> joinConditions = _InitializePushedColumns(conditions);
            for (int i = 0; i < conditions.lK(); i++)
            {
                IFieldSet condition = conditions.RX(i);
                if (condition.HasValue())
                {
                    // A join condition keeps the flag only when the first table is the join-push
                    // table with an alias.
                    fullyPushed = fullyPushed && _HasJoinPushAlias(tables.RX(0));
                }
                else if (condition.IsOrdered() || condition.IT() || condition.HasSideEffects())
                {
                    // Ordered, IT() or side-effecting conditions are not pushed here and block the
                    // limit.
                    fullyPushed = false;
                }
                else if (condition.IV())
                {
                    string orderBy = null;
                    // Tried only when the session is Ordered or partial ORDER BY items were
                    // supplied, and no earlier filter produced multiple predicates.
                    if ((ordered || _GetPartiallyPushedOrderByItems() != null) && !hasMultiple)
                    {
                        orderBy = _BuildOrderByClause(condition, tables, orderParts, formatter);
                        if (orderBy != null)
                        {
                            // A full clause is stored as it is. The partial marker returned by
                            // _BuildOrderByClause lacks "ORDER BY", so an empty string is stored
                            // instead, which still gives the target an entry in the map.
                            orderByClauses.j(target, orderBy.Contains("ORDER BY") ? orderBy : "");
                            // The handled condition is removed and the index stepped back, so the
                            // element that moves into slot i is not skipped.
                            conditions.RemoveAt(i--);
                        }
                    }
                    // An ORDER BY candidate that is not turned into a clause clears the flag.
                    fullyPushed = fullyPushed && orderBy != null;
                }
                else if (condition.IsLeaf())
                {
                    // When _session.i() is false, every leaf filter clears the flag, and predicate
                    // sets that collapse to true are not stored.
                    bool allowEmpty = _session.i();
                    if (!allowEmpty)
                        fullyPushed = false;
                    bool allInner = _AreAllInnerJoins(tables);
                    // Partner-column equivalences are used only when a propagator exists and every
                    // join is inner.
                    ColumnEquivalenceSets equivalences = _propagator == null || !allInner ? null : _propagator.GetEquivalences();
                    foreach (MappingSpec table in tables)
                    {
                        ResultCollector collector = new ResultCollector();
                        // Null means the condition has a node type _BuildPredicateSet does not
                        // handle. This table then gets no filter from it, and the limit is
                        // dropped.
                        PredicateSet predicates = _BuildPredicateSet(condition, table, equivalences, collector, strict, false);
                        if (predicates == null)
                        {
                            fullyPushed = false;
                            continue;
                        }
                        // Collapse runs before the checks. Only a set that then reports IsTrue or
                        // IsFalse is stored; anything else clears the flag.
                        predicates.Collapse();
                        if (predicates.HasMultiple())
                            hasMultiple = true;
                        if (predicates.IsTrue())
                        {
                            if (allowEmpty)
                                tableFilters.j(table, predicates);
                        }
                        else if (predicates.IsFalse())
                            tableFilters.j(table, predicates);
                        else
                            fullyPushed = false;
                    }
                }
            }
            // Example: with limit 10 and offset 5, one leaf filter that does not collapse sets
            // both to -1, so BuildPushdownSql emits no LIMIT or OFFSET. A later fully pushed run
            // restores 10 and 5.
            if (!fullyPushed)
            {
                _limit = -1;
                _offset = -1;
            }
            else
            {
                _limit = _origLimit;
                _offset = _origOffset;
            }
            // Runs after the loop, so join-derived filters are merged with whatever the leaf
            // filters already stored.
            _AddJoinDerivedFilters(joinConditions, tables, tableFilters, formatter);
        }

        /// <summary>
        /// Returns the conditions reporting HasValue(), or null when there are none. On the first
        /// call that has any, it also walks the join chain to fill _filterPreservingTables and
        /// _pushedColumns, which later calls reuse.
        /// </summary>
        private ValueList<IFileEntry> _InitializePushedColumns(ValueList<IFieldSet> conditions)
        {
            ValueList<IFileEntry> joinConditions = null;
            for (int i = 0; i < conditions.lK(); i++)
            {
                IFieldSet condition = conditions.RX(i);
                if (condition.HasValue())
                {
                    if (joinConditions == null)
                        joinConditions = new ValueList<IFileEntry>();
                    joinConditions.Add((IFileEntry)condition);
                }
            }
            if (joinConditions == null)
                return null;
            // Maps built by an earlier call are kept even if this call's join conditions differ.
            if (_pushedColumns != null)
                return joinConditions;

            _pushedColumns = new PushedColumnMap();
            _filterPreservingTables = new HashSet<MappingSpec>();
            // The walk starts at the statement's first table and follows q().E() while wp() holds.
            MappingSpec table = _context.GetContext().G().Rn();
            _filterPreservingTables.Add(table);
            ValueList<MappingSpec> leftTables = new ValueList<MappingSpec>();
            bool afterLeftJoin = false;
            bool afterFullJoin = false;
            // Example for A JOIN B RIGHT JOIN C: the set starts as {A}, the inner join adds B to
            // give {A, B}, and the right join clears it before C is added, giving {C}. After any
            // left or full join, no further tables are added.
            while (table.wp())
            {
                leftTables.Add(table);
                Binding binding = table.q();
                JoinKind kind = binding.r();
                if (kind == JoinKind.Right)
                    _filterPreservingTables.Clear();
                else if (kind == JoinKind.Full)
                {
                    afterFullJoin = true;
                    _filterPreservingTables.Clear();
                }
                else if (kind == JoinKind.Left)
                    afterLeftJoin = true;
                table = binding.E();
                if (!afterLeftJoin && !afterFullJoin)
                    _filterPreservingTables.Add(table);

                // The join condition belonging to this binding is the one whose GetCallNode() is
                // the same reference.
                IFileEntry joinCondition = null;
                foreach (IFileEntry entry in joinConditions)
                {
                    if (ReferenceEquals(binding, entry.GetCallNode()))
                    {
                        joinCondition = entry;
                        break;
                    }
                }
                if (joinCondition != null)
                {
                    ValueList<ITableRow> leftColumns = new ValueList<ITableRow>();
                    ValueList<ITableRow> rightColumns = new ValueList<ITableRow>();
                    // Columns are split by table name into those of the tables walked so far and
                    // those of the newly joined table.
                    _SplitJoinColumns((IFieldSet)joinCondition, leftColumns, leftTables, rightColumns, table);
                    foreach (ITableRow column in leftColumns)
                        _pushedColumns.RegisterColumn(column, kind != JoinKind.Inner && kind != JoinKind.Right, joinCondition);
                    foreach (ITableRow column in rightColumns)
                        _pushedColumns.RegisterColumn(column, kind != JoinKind.Inner && kind != JoinKind.Left, joinCondition);
                }
            }
            return joinConditions;
        }

        /// <summary>
        /// For each table, adds an IS NOT NULL filter for each column of that table that comes from
        /// a null-rejecting join condition, when _pushedColumns allows the column and the buffer
        /// policy's z() holds. In the single-table case, the join condition itself may instead
        /// become the table's filter.
        /// </summary>
        private void _AddJoinDerivedFilters(ValueList<IFileEntry> joinConditions, ValueList<MappingSpec> tables,
            LookupTable<MappingSpec, PredicateSet> tableFilters, CodeContext formatter)
        {
            // No work is done without join conditions, or when JO() on the column map returns 0.
            if (joinConditions == null || joinConditions.lK() == 0)
                return;
            if (_pushedColumns.JO() == 0)
                return;
            TextBuilder text = new TextBuilder();
            foreach (MappingSpec table in tables)
            {
                PredicateSet filter = null;
                foreach (IFileEntry joinCondition in joinConditions)
                {
                    ValueList<ITableRow> columns = new ValueList<ITableRow>();
                    // Skips join conditions that have no non-constant column, are not IFileEntry,
                    // or fail _IsNullRejecting.
                    if (!_CollectJoinColumns((IFieldSet)joinCondition, columns))
                        continue;
                    foreach (ITableRow column in columns)
                    {
                        // Columns that were never registered, or were registered only as
                        // preserved, get no derived filter.
                        if (!_pushedColumns.IsAllowed(column))
                            continue;
                        MappingSpec columnTable = column.bm();
                        if (!IdentifierUtils.C(table.v(), columnTable.v()))
                            continue;
                        // With one table, the join condition recorded for this column is turned
                        // into a predicate set checked against the excluded-joins list. If it
                        // collapses to true or false, it becomes the table's filter and the IS NOT
                        // NULL step is skipped; only the first such filter per table is kept.
                        if (tables.lK() == 1 && _pushedColumns.MatchesFilter(column, joinCondition))
                        {
                            if (filter != null)
                                continue;
                            PredicateSet predicates = _BuildPredicateSet((IFieldSet)joinCondition, table, null,
                                new ResultCollector(), false, true);
                            if (predicates != null)
                            {
                                predicates.Collapse();
                                if (predicates.IsTrue() || predicates.IsFalse())
                                {
                                    filter = predicates;
                                    continue;
                                }
                            }
                        }
                        if (!_context.GetBufferPolicy().z())
                            continue;
                        // A bound null literal serves as the right operand of the IsNotNull
                        // comparison.
                        ITableRow nullLiteral = new ColumnBinding(new RowMatch(LiteralValue.k()), (IFieldSet)null, (string)null);
                        ((IFieldSet)nullLiteral).Bind(_context);
                        // The builder is shared across columns, and C(0) is called on it before
                        // each filter text is written.
                        text.C(0);
                        text.ZT(formatter.bJ(column.bX()));
                        text.ZT(" IS NOT NULL");
                        // A column whose bX() is formatted as x gives the text "x IS NOT NULL".
                        PredicateSet notNull = new PredicateSet(true, text.ToString(), (bool?)null,
                            ColumnExpression.n(column.JT(), nullLiteral, null, _context, ComparisonOp.IsNotNull, null),
                            true, _context);
                        // Each IS NOT NULL set is merged at once, while the join-condition filter
                        // is merged once per table after all its columns.
                        _MergeTableFilter(table, notNull, tableFilters);
                    }
                }
                _MergeTableFilter(table, filter, tableFilters);
            }
        }

        /// <summary>
        /// Combines a new filter with any set already stored for the table by calling Multiply.
        /// Only results that collapse to true or false are stored; otherwise v(table) is called on
        /// the map instead. A null filter leaves the map unchanged.
        /// </summary>
        private void _MergeTableFilter(MappingSpec table, PredicateSet filter, LookupTable<MappingSpec, PredicateSet> tableFilters)
        {
            if (filter == null)
                return;
            PredicateSet merged = tableFilters.ContainsKey(table) ? tableFilters.t(table).Multiply(filter) : filter;
            merged.Collapse();
            if (merged.IsTrue() || merged.IsFalse())
                tableFilters.j(table, merged);
            else
                tableFilters.v(table);
        }

        /// <summary>
        /// Accepts the condition only if it has at least one non-constant column, is an IFileEntry
        /// and passes _IsNullRejecting. The columns list is filled even when false is returned.
        /// </summary>
        private bool _CollectJoinColumns(IFieldSet condition, ValueList<ITableRow> columns)
        {
            _CollectColumns(condition, columns);
            if (columns.lK() == 0)
                return false;
            if (!(condition is IFileEntry))
                return false;
            return _IsNullRejecting((IFileEntry)condition);
        }

        /// <summary>
        /// Depth-first collection: non-constant ITableRow nodes are added without descending into
        /// them, constant ones are ignored, and other nodes recurse through GetChildren2().
        /// </summary>
        private void _CollectColumns(IFieldSet node, ValueList<ITableRow> columns)
        {
            if (node == null)
                return;
            if (node is ITableRow)
            {
                if (!node.IsConstant())
                    columns.Add((ITableRow)node);
                return;
            }
            ValueList<IFieldValue> children = node.GetChildren2();
            if (children == null)
                return;
            foreach (IFieldValue child in children)
                _CollectColumns((IFieldSet)child, columns);
        }

        /// <summary>
        /// A JoinSource target needs both its D() term and its q() source to reject nulls. Other
        /// targets go through the check that includes IN lists. A missing target gives false.
        /// </summary>
        private bool _IsNullRejecting(IFileEntry condition)
        {
            TableRef target = condition.GetTarget();
            if (target == null)
                return false;
            JoinSource source = target as JoinSource;
            if (source != null)
                return _IsNullRejectingTerm(source.D()) && _IsNullRejectingSource(source.q());
            return _IsNullRejectingCondition(target);
        }

        /// <summary>
        /// Term checks skip IN-list evaluation; _IsNullRejectingCondition includes it.
        /// </summary>
        private bool _IsNullRejectingTerm(SchemaNode node)
        {
            return node != null && _RejectsNulls(node, false);
        }

        private bool _IsNullRejectingCondition(TableRef node)
        {
            return node != null && _RejectsNulls((SchemaNode)node, true);
        }

        /// <summary>
        /// Evaluates IN or NOT IN against an ArrayExpression list with three-valued results: 1 for
        /// true, 0 for false, -1 for unknown, and -2 when the node is not such a comparison.
        /// Example: for IN with no equal item but one item resolving to null, the result is -1;
        /// with no such item it is 0. NOT IN swaps 1 and 0.
        /// </summary>
        private int _EvaluateInList(SchemaNode node, bool caseSensitive)
        {
            ComparisonExpression comparison = node as ComparisonExpression;
            if (comparison == null)
                return -2;
            ComparisonOp op = comparison.W();
            if (op != ComparisonOp.In && op != ComparisonOp.NotIn)
                return -2;
            SchemaNode right = comparison.L();
            if (!(right is ArrayExpression))
                return -2;
            LiteralValue left = SqlHelpers.ResolveTerm(comparison.D(), caseSensitive);
            // If the left side cannot be resolved, the whole comparison is unknown.
            if (left == null || left.E())
                return -1;

            SchemaNode[] items = ((ArrayExpression)right).GetItems();
            bool hasUnknown = false;
            bool matched = false;
            if (items != null)
            {
                foreach (SchemaNode item in items)
                {
                    LiteralValue value = SqlHelpers.ResolveTerm(item, caseSensitive);
                    if (value == null || value.E())
                    {
                        hasUnknown = true;
                    }
                    else
                    {
                        // Each resolvable item is compared through a newly built Equal comparison.
                        // Only a Boolean result whose x(false) holds counts as a match, and the
                        // first match ends the scan.
                        LiteralValue result = new ComparisonExpression(comparison.D(), ComparisonOp.Equal, item).bd(caseSensitive);
                        if (result != null && result.r() == LiteralKind.Boolean && result.x(false))
                        {
                            matched = true;
                            break;
                        }
                    }
                }
            }
            if (op == ComparisonOp.In)
                return matched ? 1 : (hasUnknown ? -1 : 0);
            return matched ? 0 : (hasUnknown ? -1 : 1);
        }

        /// <summary>
        /// Works on a rewritten clone, so the original node is untouched: NamedExpression nodes
        /// become RowMatch.W(), then a scoped rewrite using the context's case setting follows.
        /// With checkInLists, a known IN-list result decides directly, so an IN that is false or
        /// unknown counts as rejecting. Otherwise ResolveFlag must hold. Then an unresolved value,
        /// a non-Boolean value, or a Boolean whose x(false) is false all count as rejecting. Any
        /// exception gives false.
        /// </summary>
        private bool _RejectsNulls(SchemaNode node, bool checkInLists)
        {
            try
            {
                SchemaNode rewritten = new ExpressionRewriter().Rewrite2((SchemaNode)node.Clone());
                bool caseSensitive = !_context.IsCaseInsensitive();
                rewritten = new ScopedExpressionRewriter(caseSensitive).ApplyRewrite(rewritten);
                if (checkInLists)
                {
                    int inListResult = _EvaluateInList(rewritten, caseSensitive);
                    if (inListResult != -2)
                        return inListResult != 1;
                }
                if (!SqlHelpers.ResolveFlag(rewritten, caseSensitive))
                    return false;
                LiteralValue value = SqlHelpers.ResolveTerm(rewritten, caseSensitive);
                if (value == null || value.E())
                    return true;
                if (value.r() == LiteralKind.Boolean)
                    return !value.x(false);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// SelectStatement2 sources are checked through Ry(). BinaryOperatorNode sources need both
        /// their A() and G() sides to reject nulls. Any other kind gives false.
        /// </summary>
        private bool _IsNullRejectingSource(SourceItem source)
        {
            if (source == null)
                return false;
            if (source is SelectStatement2)
                return _IsNullRejectingCondition(source.Ry());
            if (source is BinaryOperatorNode)
            {
                BinaryOperatorNode binary = (BinaryOperatorNode)source;
                return _IsNullRejectingSource(binary.A()) && _IsNullRejectingSource(binary.G());
            }
            return false;
        }

        /// <summary>
        /// Recursively sorts the non-constant column references below a node. Those of rightTable
        /// go to rightColumns and those of any leftTables entry go to leftColumns, matched by name
        /// with IdentifierUtils.C. Columns of neither are dropped, and the node passed in is never
        /// added itself.
        /// </summary>
        private void _SplitJoinColumns(IFieldSet node, ValueList<ITableRow> leftColumns, ValueList<MappingSpec> leftTables,
            ValueList<ITableRow> rightColumns, MappingSpec rightTable)
        {
            ValueList<IFieldValue> children = node.GetChildren2();
            if (children == null)
                return;
            foreach (IFieldValue child in children)
            {
                if (!(child is ITableRow))
                {
                    _SplitJoinColumns((IFieldSet)child, leftColumns, leftTables, rightColumns, rightTable);
                    continue;
                }
                if (child.IsConstant())
                    continue;
                MappingSpec table = ((ITableRow)child).bm();
                if (IdentifierUtils.C(rightTable.v(), table.v()))
                {
                    rightColumns.Add((ITableRow)child);
                }
                else
                {
                    foreach (MappingSpec leftTable in leftTables)
                    {
                        if (IdentifierUtils.C(leftTable.v(), table.v()))
                        {
                            leftColumns.Add((ITableRow)child);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads a comma-separated list of sort-key indexes from the statement property, caches it,
        /// and resets the property to an empty string so it is consumed once. Example: "0,1" gives
        /// {"0", "1"}, which lets the first two sort keys be pushed. When nothing is found, null is
        /// kept, so the next call reads the property again.
        /// </summary>
        private HashSet<string> _GetPartiallyPushedOrderByItems()
        {
            if (_partiallyPushedOrderByItems != null)
                return _partiallyPushedOrderByItems;
            object obj = _context.GetStatement().pJ().E("__partially_pushed_order_by_items__");
            string orderByItems = obj is string ? (string)obj : null;
            string[] arr = StringUtil.au(orderByItems, true, ",");
            HashSet<string> retVal = null;
            if (arr != null && arr.Length > 0)
            {
                retVal = new HashSet<string>();
                for (int i = 0; i < arr.Length; ++i)
                    retVal.Add(arr[i]);
                _context.GetStatement().pJ().i("__partially_pushed_order_by_items__", "");
            }
            _partiallyPushedOrderByItems = retVal;
            return _partiallyPushedOrderByItems;
        }

        /// <summary>
        /// Creates the list on first use. In partial mode, an item whose expression is a
        /// RoutineReference with GetArguments().j() equal to 1 is rebuilt around N(0) of those
        /// arguments, keeping the item's u(), G() and D() values.
        /// </summary>
        private ColumnCollection<OrderItem> _AddOrderItem(bool partial, ColumnCollection<OrderItem> list, OrderItem item)
        {
            if (list == null)
                list = new ColumnCollection<OrderItem>();
            if (partial)
            {
                if (item.C() is RoutineReference && ((RoutineReference)item.C()).GetArguments().j() == 1)
                    item = new OrderItem(((RoutineReference)item.C()).GetArguments().N(0), item.u(), item.G(), item.D());
            }
            list.Add(item);
            return list;
        }

        /// <summary>
        /// Returns a " ORDER BY ..." clause for the pushable leading sort keys, the partial marker
        /// in partial mode, or null when nothing can be pushed. The pushed part is a prefix: once a
        /// key fails, pushable stays false and every later key goes to the remaining list.
        /// </summary>
        private string _BuildOrderByClause(IFieldSet condition, ValueList<MappingSpec> tables,
            ValueList<IFieldSet> orderParts, CodeContext formatter)
        {
            if (!(condition is WindowSortSpec))
                return null;
            // A split already stored in orderParts blocks another build.
            if (orderParts.lK() > 0)
                return null;
            HashSet<string> partialItems = _GetPartiallyPushedOrderByItems();
            bool partial = partialItems != null;
            // Non-partial pushing also needs _session.L(true).
            if (!_session.L(true) && !partial)
                return null;
            ValueList<object> excludedItems = _GetQueryItems(QueryItem.ExcludedOrderItems);
            WindowSortSpec sortSpec = (WindowSortSpec)condition;
            ValueList<IFieldValue> keys = sortSpec.ToItemList();
            if (keys == null || keys.lK() == 0)
                return null;

            ColumnCollection<OrderItem> pushedItems = null;
            ColumnCollection<OrderItem> remainingItems = null;
            int pushedCount = 0;
            bool pushable = true;
            for (int i = 0; i < keys.lK(); i++)
            {
                IFieldValue key = keys.RX(i);
                OrderItem item = sortSpec.GetKey(key);
                // A key without an OrderItem stops the scan; that key and all later ones end up in
                // neither list.
                if (item == null)
                    break;
                if (partial)
                {
                    // Partial mode pushes key i only if its index string was listed; for example,
                    // the set {"0"} pushes just the first key.
                    pushable = pushable && partialItems.Contains(i.ToString());
                }
                else
                {
                    // A key that refers to other tables ends the build with null if nothing was
                    // pushed yet. After a pushed prefix, it starts the remaining part.
                    pushable = pushable && _ReferencesOnlyTables(key, tables);
                    if (!pushable)
                    {
                        if (pushedItems == null)
                            return null;
                        remainingItems = _AddOrderItem(partial, remainingItems, item);
                        continue;
                    }
                    if (excludedItems != null)
                    {
                        foreach (object excluded in excludedItems)
                        {
                            // Excluded items are matched by reference against the session's
                            // ExcludedOrderItems list.
                            if (ReferenceEquals(excluded, item))
                            {
                                pushable = false;
                                break;
                            }
                        }
                    }
                }
                if (pushable)
                {
                    pushedItems = _AddOrderItem(partial, pushedItems, item);
                    pushedCount++;
                }
                else
                    remainingItems = _AddOrderItem(partial, remainingItems, item);
            }

            if (pushedItems == null)
                return null;
            // When only a prefix is pushed, two WindowSortSpecs are appended to orderParts: one
            // built from the pushed expressions and one from the remaining items, each given its
            // keys through ReplaceOperand. Example: keys a, b and c with c failing give
            // pushedCount 2, so keys 0 and 1 go to the first spec and key 2 to the second.
            if (remainingItems != null)
            {
                ColumnCollection<SchemaNode> pushedExpressions = new ColumnCollection<SchemaNode>();
                foreach (OrderItem pushedItem in pushedItems)
                    pushedExpressions.Add(pushedItem.C());
                WindowSortSpec pushedSpec = new WindowSortSpec(pushedExpressions, null, null);
                for (int i = 0; i < pushedCount; i++)
                    pushedSpec.ReplaceOperand(null, keys.RX(i));
                IFieldSet remainingSpec = new WindowSortSpec(null, remainingItems, null);
                for (int i = pushedCount; i < keys.lK(); i++)
                    remainingSpec.ReplaceOperand(null, keys.RX(i));
                ExecutionModel.GetStatementState((ISqlContext)_context.GetStatement()).yp(
                    TraceMessage.CreatePlain("ORDER BY will be pushed with partial list : " + CodeContext.N().bc(pushedItems)),
                    TraceSeverity.Info);
                orderParts.Add(pushedSpec);
                orderParts.Add(remainingSpec);
            }
            // The marker is returned even when every key was pushed, and no clause text is built
            // in that case.
            if (partial)
                return "__partially_pushed_order_by_items__";
            TextBuilder text = new TextBuilder();
            text.ZT(" ORDER BY ").ZT(formatter.bc(pushedItems));
            return text.ToString();
        }

        /// <summary>
        /// Recursively turns a condition into a PredicateSet for one table. A ColumnExpression is
        /// checked for pushability, against excluded joins for join conditions and excluded filters
        /// otherwise, then converted by its l method. AND combines child sets with Multiply and OR
        /// with Simplify. A negation applies Normalize to its child's set. Any other node, or a
        /// null child result, gives null.
        /// </summary>
        private PredicateSet _BuildPredicateSet(IFieldSet condition, MappingSpec table, ColumnEquivalenceSets equivalences,
            ResultCollector collector, bool strict, bool joinCondition)
        {
            if (condition is ColumnExpression)
            {
                // A replacement map exists only when equivalences are given, which
                // _IsPushableForTable relies on when it records partner columns.
                ScopedMap replacements = equivalences == null ? null : new ScopedMap();
                bool pushable = _IsPushableForTable(condition, table,
                    joinCondition ? _GetQueryItems(QueryItem.ExcludedJoins) : _GetQueryItems(QueryItem.ExcludedFilters),
                    equivalences, replacements, collector);
                return ((ColumnExpression)condition).l(pushable, table, replacements, collector, _context, strict,
                    _filterPreservingTables);
            }
            if (condition is LogicalExpression2)
            {
                LogicalExpression2 logical = (LogicalExpression2)condition;
                PredicateSet left = _BuildPredicateSet(logical.r(), table, equivalences, collector, strict, joinCondition);
                if (left == null)
                    return null;
                PredicateSet right = _BuildPredicateSet(logical.u(), table, equivalences, collector, strict, joinCondition);
                if (right == null)
                    return null;
                return logical.k() == LogicalOperator.And ? left.Multiply(right) : left.Simplify(right);
            }
            if (condition is NegatedExpression)
            {
                NegatedExpression negated = (NegatedExpression)condition;
                PredicateSet inner = _BuildPredicateSet((IFieldSet)negated.GetChildren2().RX(0), table, equivalences,
                    collector, strict, joinCondition);
                if (inner == null)
                    return null;
                return inner.Normalize();
            }
            return null;
        }

        private ValueList<object> _GetQueryItems(QueryItem key)
        {
            return _session.v(key);
        }

        /// <summary>
        /// True when every column in the subtree belongs to one of the tables by name. Constants
        /// pass, while a non-constant, non-column node passes only through its children, so one
        /// with no children fails. Children are checked before the node itself.
        /// </summary>
        private bool _ReferencesOnlyTables(IFieldValue node, ValueList<MappingSpec> tables)
        {
            ValueList<IFieldValue> children = node.GetChildren2();
            if (children != null)
            {
                foreach (IFieldValue child in children)
                {
                    if (!_ReferencesOnlyTables(child, tables))
                        return false;
                }
            }
            if (node.IsConstant())
                return true;
            if (!(node is ITableRow))
                return children != null && children.lK() > 0;
            ITableRow column = (ITableRow)node;
            foreach (MappingSpec table in tables)
            {
                if (IdentifierUtils.C(column.bm().v(), table.v()))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks whether a node can be evaluated on one table while gathering side data. An
        /// excluded node is added to the collector when it is a CollectableNode; otherwise the
        /// replacements are cleared. With a collector or replacement map, all children are visited
        /// even after a failure; with neither, the first failure returns. A column of another table
        /// fails, but any partner FindPartner returns on this table is recorded in replacements.
        /// </summary>
        private bool _IsPushableForTable(IFieldSet node, MappingSpec table, ValueList<object> excludedItems,
            ColumnEquivalenceSets equivalences, ScopedMap replacements, ResultCollector collector)
        {
            if (((IValueHolder)node).ba(excludedItems))
            {
                if (node is CollectableNode && collector != null)
                    collector.Add((CollectableNode)node);
                else if (replacements != null)
                    replacements.Clear();
                return false;
            }
            ValueList<IFieldValue> children = node.GetChildren2();
            if (children != null)
            {
                bool result = true;
                foreach (IFieldValue child in children)
                {
                    if (!_IsPushableForTable((IFieldSet)child, table, excludedItems, equivalences, replacements, collector))
                    {
                        if (replacements == null && collector == null)
                            return false;
                        result = false;
                    }
                }
                return result;
            }
            if (node.IsConstant())
                return true;
            // A non-constant leaf that is not a column cannot be replaced, so the recorded
            // replacements are cleared.
            if (!(node is ITableRow))
            {
                if (replacements != null)
                    replacements.Clear();
                return false;
            }
            ITableRow column = (ITableRow)node;
            if (IdentifierUtils.C(column.bm().v(), table.v()))
                return true;
            if (equivalences == null)
                return false;
            ITableRow partner = equivalences.FindPartner(column, table);
            if (partner != null)
                replacements.N(column, partner);
            return false;
        }

        /// <summary>
        /// Builds a ConditionGroup for one table from a filter tree, carrying a MergeMode. OR
        /// children are capped at Partial by enum order, so Full becomes Partial; AND keeps the
        /// incoming mode. AND results are combined by ConditionMerger.W and OR results by
        /// ConditionMerger.j. Other node types give null.
        /// </summary>
        private ConditionGroup _BuildConditionGroup(IFieldSet condition, MappingSpec table, ValueList<MappingSpec> previousTables,
            bool hasJoin, bool innerJoin, MergeMode mode, MemberResolver resolver)
        {
            if (condition is ColumnExpression)
                return _BuildComparisonGroup((ColumnExpression)condition, table, previousTables, hasJoin, innerJoin, mode);
            if (condition is LogicalExpression2)
            {
                LogicalExpression2 logical = (LogicalExpression2)condition;
                MergeMode childMode = mode;
                if (!_IsAndOperator(logical.k()))
                {
                    childMode = MergeMode.Partial;
                    if (childMode > mode)
                        childMode = mode;
                }
                ConditionGroup left = _BuildConditionGroup(logical.r(), table, previousTables, hasJoin, innerJoin, childMode, resolver);
                ConditionGroup right = _BuildConditionGroup(logical.u(), table, previousTables, hasJoin, innerJoin, childMode, resolver);
                return logical.k() == LogicalOperator.And
                    ? ConditionMerger.W(left, right, childMode, resolver)
                    : ConditionMerger.j(left, right, childMode, resolver);
            }
            return null;
        }

        /// <summary>
        /// Builds a group binding a column of this table to columns of earlier tables. Every
        /// operand must be an ITableRow that does not report Ie(); otherwise the result is null.
        /// The mode is None when F() holds, the incoming mode for Equal, and at most Partial
        /// otherwise. If several operands belong to the table, the last one is kept. Null is
        /// returned unless there is both a column of this table and a candidate.
        /// </summary>
        private ConditionGroup _BuildComparisonGroup(ColumnExpression comparison, MappingSpec table,
            ValueList<MappingSpec> previousTables, bool hasJoin, bool innerJoin, MergeMode mode)
        {
            CandidateList candidates = null;
            ITableRow tableColumn = null;
            MergeMode columnMode;
            if (comparison.F())
                columnMode = MergeMode.None;
            else if (_IsEqualityOperator(comparison.v()))
                columnMode = mode;
            else
            {
                columnMode = MergeMode.Partial;
                if (columnMode > mode)
                    columnMode = mode;
            }

            foreach (IFieldValue operand in comparison.GetChildren2())
            {
                if (!(operand is ITableRow))
                    return null;
                if (operand.Ie())
                    return null;
                if (IdentifierUtils.C(((BoundColumnNode)operand).bm().v(), table.v()))
                {
                    tableColumn = (ITableRow)operand;
                }
                else
                {
                    if (!_ReferencesTables((IFieldSet)operand, previousTables))
                        return null;
                    // Under a non-inner join, a Partial mode drops to None unless the operand is
                    // constant and the comparison's D() holds.
                    if (columnMode == MergeMode.Partial && hasJoin && !innerJoin)
                    {
                        if (!(operand.IsConstant() && comparison.D()))
                            columnMode = MergeMode.None;
                    }
                    if (candidates == null)
                        candidates = new CandidateList();
                    candidates.Add(new CandidateEntry(new ColumnRef((ITableRow)operand, _context.GetEvaluator()),
                        comparison.v(), columnMode));
                }
            }
            if (tableColumn == null || candidates == null)
                return null;
            ColumnRef columnRef = new ColumnRef(tableColumn, _context.GetEvaluator());
            return new ConditionGroup(columnRef, new ColumnGroup(columnRef, candidates), _context);
        }

        /// <summary>
        /// Like _ReferencesOnlyTables, but checks BoundColumnNode, and a node whose children all
        /// pass is accepted without looking at the node itself. A non-constant leaf that is not a
        /// column fails.
        /// </summary>
        private bool _ReferencesTables(IFieldSet node, ValueList<MappingSpec> tables)
        {
            ValueList<IFieldValue> children = node.GetChildren2();
            if (children != null && children.lK() != 0)
            {
                foreach (IFieldValue child in children)
                {
                    if (!_ReferencesTables((IFieldSet)child, tables))
                        return false;
                }
                return true;
            }
            if (node.IsConstant())
                return true;
            if (!(node is BoundColumnNode))
                return false;
            MappingSpec columnTable = ((BoundColumnNode)node).bm();
            foreach (MappingSpec table in tables)
            {
                if (IdentifierUtils.C(columnTable.v(), table.v()))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// When the table reports ww(), its o() part is processed first, and then o().q().E() is
        /// used as the table. The built group goes to the merger and the table is added to
        /// previousTables, so tables visited later may pair their columns with this one's.
        /// </summary>
        private void _AddConditionForTable(IFileEntry condition, MappingSpec table, ValueList<MappingSpec> previousTables,
            bool hasJoin, bool innerJoin, MemberResolver resolver)
        {
            if (table.ww())
            {
                table = table.o();
                _AddConditionForTable(condition, table, previousTables, hasJoin, innerJoin, resolver);
                table = table.q().E();
            }
            ConditionGroup group = _BuildConditionGroup((IFieldSet)condition, table, previousTables, hasJoin, innerJoin,
                MergeMode.Full, resolver);
            _conditionMerger.M(table, group, resolver);
            previousTables.Add(table);
        }

        /// <summary>
        /// Runs once per planner. Each leaf, side-effect-free IFileEntry condition that reports
        /// neither IT() nor IV() is offered to every table in order, with a fresh previousTables
        /// list for each condition. The propagator is then created and outer-join filters are
        /// validated. If validation throws, _analyzed stays false and a later call merges again.
        /// </summary>
        public void Analyze(ValueList<IFieldSet> conditions, ValueList<MappingSpec> tables, MemberResolver resolver)
        {
            if (_analyzed)
                return;
            foreach (IFieldSet condition in conditions)
            {
                if (condition.IT() || condition.IV())
                    continue;
                if (!condition.IsLeaf() || condition.HasSideEffects())
                    continue;
                if (!(condition is IFileEntry))
                    continue;
                IFileEntry entry = (IFileEntry)condition;
                Binding binding = entry.GetCallNode();
                // hasJoin and innerJoin describe the condition's own binding from GetCallNode(),
                // not the table being visited.
                bool hasJoin = binding != null;
                bool innerJoin = hasJoin && binding.r() == JoinKind.Inner;
                ValueList<MappingSpec> previousTables = new ValueList<MappingSpec>();
                foreach (MappingSpec table in tables)
                    _AddConditionForTable(entry, table, previousTables, hasJoin, innerJoin, resolver);
            }
            _EnsurePropagator(tables, resolver);
            _ValidateOuterJoinFilters(conditions, tables);
            _analyzed = true;
        }

        /// <summary>
        /// Collects the leaf non-join filters and walks the join chain from the session's first
        /// table. Excluded outer joins whose filters reject nulls contribute name paths. If
        /// excluded.B() is false afterwards, a QueryModificationException with OuterJoinFilter is
        /// thrown.
        /// </summary>
        private void _ValidateOuterJoinFilters(ValueList<IFieldSet> conditions, ValueList<MappingSpec> tables)
        {
            if (tables == null || tables.lK() == 0)
                return;
            ValueList<IFileEntry> filters = new ValueList<IFileEntry>();
            foreach (IFieldSet condition in conditions)
            {
                if (!condition.HasValue() && condition.IsLeaf() && condition is IFileEntry)
                    filters.Add((IFileEntry)condition);
            }
            if (filters.lK() == 0)
                return;
            MappingSpec firstTable = _session.G().Rn();
            if (firstTable == null)
                return;
            ExcludedNames excluded = new ExcludedNames();
            _CollectExcludedNames(firstTable, new ValueList<string>(), filters, excluded);
            if (!excluded.B())
                throw new QueryModificationException(PushdownErrorCode.OuterJoinFilter, excluded);
        }

        /// <summary>
        /// Nested tables (ww()) are walked first with their name appended to a copied path, so the
        /// outer path is left unchanged. The table's own binding is then checked, and the walk
        /// moves on to the joined table with the original path.
        /// </summary>
        private void _CollectExcludedNames(MappingSpec table, ValueList<string> path, ValueList<IFileEntry> filters,
            ExcludedNames excluded)
        {
            if (table == null)
                return;
            if (table.ww())
            {
                ValueList<string> innerPath = _CopyNames(path);
                _AppendName(innerPath, table.v());
                _CollectExcludedNames(table.o(), innerPath, filters, excluded);
            }
            Binding binding = table.q();
            if (binding == null)
                return;
            if (_IsOuterJoinNullRejected(table, binding, filters))
            {
                string[] names = _BuildNamePath(path, table);
                if (names.Length > 0)
                    excluded.u(names);
            }
            _CollectExcludedNames(binding.E(), path, filters, excluded);
        }

        /// <summary>
        /// Only Left, Right and Full joins found by reference in ExcludedJoins qualify. A Left join
        /// needs a filter that rejects nulls on the joined table, a Right join one on this table,
        /// and a Full join on both.
        /// </summary>
        private bool _IsOuterJoinNullRejected(MappingSpec table, Binding binding, ValueList<IFileEntry> filters)
        {
            if (binding == null)
                return false;
            JoinKind kind = binding.r();
            if (kind != JoinKind.Left && kind != JoinKind.Right && kind != JoinKind.Full)
                return false;
            if (!_IsExcludedJoin(binding))
                return false;
            MappingSpec joinedTable = binding.E();
            if (kind == JoinKind.Left)
                return _AnyRejectsNulls(filters, joinedTable);
            if (kind == JoinKind.Right)
                return _AnyRejectsNulls(filters, table);
            return _AnyRejectsNulls(filters, table) && _AnyRejectsNulls(filters, joinedTable);
        }

        private bool _IsExcludedJoin(Binding binding)
        {
            ValueList<object> excludedJoins = _GetQueryItems(QueryItem.ExcludedJoins);
            if (excludedJoins == null || excludedJoins.lK() == 0)
                return false;
            foreach (object item in excludedJoins)
            {
                if (ReferenceEquals(item, binding))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True if any single filter rejects nulls for the table; a null table gives false.
        /// </summary>
        private bool _AnyRejectsNulls(ValueList<IFileEntry> filters, MappingSpec table)
        {
            if (table == null)
                return false;
            for (int i = 0; i < filters.lK(); i++)
            {
                if (_RejectsNullsFor(filters.RX(i), table))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Searches AND trees for a part that rejects nulls for the table; an OR at any level gives
        /// false. A ColumnExpression qualifies only if it has a column, every column belongs to the
        /// table or a nested part of it, and _IsNullRejecting confirms.
        /// </summary>
        private bool _RejectsNullsFor(IFileEntry condition, MappingSpec table)
        {
            if (condition is LogicalExpression2)
            {
                LogicalExpression2 logical = (LogicalExpression2)condition;
                if (logical.k() != LogicalOperator.And)
                    return false;
                IFieldSet left = logical.r();
                IFieldSet right = logical.u();
                if (left is IFileEntry && _RejectsNullsFor((IFileEntry)left, table))
                    return true;
                return right is IFileEntry && _RejectsNullsFor((IFileEntry)right, table);
            }
            if (!(condition is ColumnExpression))
                return false;
            return _ReferencesOnlyTable((IFieldSet)condition, table) && _IsNullRejecting(condition);
        }

        private string[] _BuildNamePath(ValueList<string> path, MappingSpec table)
        {
            ValueList<string> names = _CopyNames(path);
            _AppendName(names, _GetTableName(table));
            return names.D(typeof(string));
        }

        private ValueList<string> _CopyNames(ValueList<string> names)
        {
            ValueList<string> copy = new ValueList<string>();
            if (names == null)
                return copy;
            for (int i = 0; i < names.lK(); i++)
                copy.Add(names.RX(i));
            return copy;
        }

        /// <summary>
        /// Skips a name for which IdentifierUtils.j holds, and a name equal by IdentifierUtils.C to
        /// the last entry. Example: path ["a"] plus "a" stays ["a"].
        /// </summary>
        private void _AppendName(ValueList<string> names, string name)
        {
            if (names == null || IdentifierUtils.j(name))
                return;
            if (names.lK() > 0 && IdentifierUtils.C(names.RX(names.lK() - 1), name))
                return;
            names.Add(name);
        }

        /// <summary>
        /// Uses the table's own v() unless IdentifierUtils.j holds for it, in which case a nested
        /// table's name is taken through o(); without a nested part, v() is returned as it is.
        /// </summary>
        private string _GetTableName(MappingSpec table)
        {
            if (table == null)
                return null;
            if (!IdentifierUtils.j(table.v()))
                return table.v();
            if (table.ww())
                return _GetTableName(table.o());
            return table.v();
        }

        /// <summary>
        /// True only when the node has at least one non-constant column and each such column
        /// belongs to the table or one of its nested parts.
        /// </summary>
        private bool _ReferencesOnlyTable(IFieldSet node, MappingSpec table)
        {
            ReferenceScanState state = new ReferenceScanState();
            _ScanReferences(node, table, state);
            return state.hasColumnRef && state.allMatch;
        }

        private void _ScanReferences(IFieldSet node, MappingSpec table, ReferenceScanState state)
        {
            // Descent stops once a mismatch has been found.
            if (node == null || state == null || !state.allMatch)
                return;
            if (node is ITableRow)
            {
                if (node.IsConstant())
                    return;
                state.hasColumnRef = true;
                MappingSpec columnTable = ((ITableRow)node).bm();
                if (!_IsSameOrNested(columnTable, table))
                    state.allMatch = false;
                return;
            }
            ValueList<IFieldValue> children = node.GetChildren2();
            if (children == null)
                return;
            foreach (IFieldValue child in children)
                _ScanReferences((IFieldSet)child, table, state);
        }

        /// <summary>
        /// Matches by name against the table, then against o() repeatedly while ww() holds. A
        /// column name for which IdentifierUtils.j holds never matches directly.
        /// </summary>
        private bool _IsSameOrNested(MappingSpec columnTable, MappingSpec table)
        {
            if (columnTable == null || table == null)
                return false;
            string name = columnTable.v();
            if (!IdentifierUtils.j(name) && IdentifierUtils.C(name, table.v()))
                return true;
            return table.ww() && _IsSameOrNested(columnTable, table.o());
        }

        /// <summary>
        /// Created once, with the tables, merger and resolver of the first call; later calls keep
        /// it.
        /// </summary>
        private void _EnsurePropagator(ValueList<MappingSpec> tables, MemberResolver resolver)
        {
            if (_propagator == null)
                _propagator = new ConditionPropagator(tables, _conditionMerger, resolver,
                    ExecutionModel.GetStatementState((ISqlContext)_context.GetStatement()));
        }

        /// <summary>
        /// Needs Analyze to have run, since _propagator is dereferenced without a check.
        /// </summary>
        public ValueList<ITableRow> GetPushedFilters(ValueList<MappingSpec> tables)
        {
            return _propagator.GetEquivalences().CollectColumns(tables);
        }

        /// <summary>
        /// Reads the merger filled by Analyze for the given table and index, in Full mode.
        /// </summary>
        public ConditionGroup GetPlanForColumn(MappingSpec table, int index, MemberResolver resolver)
        {
            return _conditionMerger.F(table, index, MergeMode.Full, resolver);
        }

        /// <summary>
        /// Every pair of left and right clauses is passed to MergeInto, which adds to result; for
        /// example, 2 clauses and 3 clauses give 6 calls.
        /// </summary>
        private ValueList<FilterClause> _CrossMerge(ValueList<FilterClause> first, ValueList<FilterClause> second)
        {
            ValueList<FilterClause> result = new ValueList<FilterClause>();
            foreach (FilterClause left in first)
            {
                foreach (FilterClause right in second)
                    left.MergeInto(right, result, _context);
            }
            return result;
        }

        /// <summary>
        /// Clears the per-table filters, then runs the collection on a copy of the conditions with
        /// the first ORDER BY item placed last. If an ORDER BY entry was recorded for the target,
        /// the caller's orderBy list is cleared. Without ORDER BY, the caller's own conditions list
        /// is passed in and may have items removed.
        /// </summary>
        public LookupTable<MappingSpec, string> BuildColumnSqlMap(ValueList<IFieldSet> conditions, ValueList<IFieldSet> orderBy,
            ValueList<MappingSpec> tables, MappingSpec target, ValueList<IFieldSet> orderParts, bool strict)
        {
            _tableFilters.Clear();
            LookupTable<MappingSpec, string> orderByClauses = new LookupTable<MappingSpec, string>();
            bool hasOrderBy = orderBy != null && orderBy.lK() > 0;
            if (hasOrderBy)
            {
                ValueList<IFieldSet> allConditions = new ValueList<IFieldSet>((IEnumerable<IFieldSet>)conditions);
                allConditions.Add(orderBy.RX(0));
                conditions = allConditions;
            }
            _CollectPushableConditions(conditions, tables, target, _tableFilters, orderByClauses, orderParts, strict);
            if (hasOrderBy && orderByClauses.ContainsKey(target))
                orderBy.Clear();
            return orderByClauses;
        }

        /// <summary>
        /// Builds SQL tails, one per merged filter clause, and returns them with flags. A where
        /// clause equal to "(0=1)" short-circuits to a single empty query marked unbounded.
        /// Otherwise each table's stored set contributes its clauses, and the lists of different
        /// tables are cross-merged.
        /// </summary>
        public PushdownSqlResult BuildPushdownSql(ValueList<IFieldSet> conditions, ValueList<IFieldSet> orderBy,
            ValueList<MappingSpec> tables, MappingSpec target, ValueList<IFieldSet> orderParts, string whereClause, bool strict)
        {
            if (IdentifierUtils.C(whereClause, "(0=1)"))
                return new PushdownSqlResult(new string[] { "" }, false, -1, true);

            LookupTable<MappingSpec, string> orderByClauses = BuildColumnSqlMap(conditions, orderBy, tables, target,
                orderParts, strict);
            ValueList<FilterClause> filters = new ValueList<FilterClause>();
            bool hasRows = false;
            foreach (MappingSpec table in tables)
            {
                PredicateSet predicates = _tableFilters.ContainsKey(table) ? _tableFilters.t(table) : null;
                if (predicates == null)
                    continue;
                // hasRows becomes true once any table's set reports IsDisjunction, and it is
                // passed on in the result.
                if (predicates.IsDisjunction())
                    hasRows = true;
                // In strict mode, a set reporting IsFalse ends the build with an empty query
                // array.
                if (strict && predicates.IsFalse())
                    return new PushdownSqlResult(new string[0], hasRows, -1);
                ValueList<FilterClause> tableFilters = predicates.GetPredicates();
                filters = filters.lK() > 0 ? _CrossMerge(filters, tableFilters) : tableFilters;
            }

            // At least one query is produced, using the where clause alone when there are no
            // filter clauses.
            string[] queries = new string[filters.lK() > 0 ? filters.lK() : 1];
            bool offsetSupported = _session.o(_offset);
            // OFFSET is pushed only when there is a single query and the session's k() holds.
            bool pushOffset = queries.Length == 1 && _session.k();
            int limit = -1;
            // Example: limit 10 and offset 5 with o(_offset) true give "LIMIT 10 OFFSET 5" when
            // OFFSET is pushed, and "LIMIT 15" when it is not, so the rows to be skipped are
            // included. A limit of -1 from an incomplete collection gives neither.
            if (_limit >= 0 && offsetSupported)
            {
                limit = _limit;
                if (_offset > 0 && !pushOffset)
                    limit += _offset;
            }
            int offset = -1;
            if (_offset > 0 && pushOffset)
                offset = _offset;
            string orderByClause = null;
            // ORDER BY is appended only for a single query; with several queries, orderByClause
            // stays null.
            if (queries.Length == 1)
                orderByClause = orderByClauses.ContainsKey(target) ? orderByClauses.t(target) : "";

            TextBuilder text = new TextBuilder();
            for (int i = 0; i < queries.Length; i++)
            {
                // Clause i's GetCondition() text comes before the where clause; for example, a=1
                // and b=2 give "WHERE a=1 AND b=2".
                string condition = i < filters.lK() ? filters.RX(i).GetCondition() : null;
                text.C(0);
                if (!IdentifierUtils.j(whereClause) && !IdentifierUtils.j(condition))
                    text.ZT("WHERE ").ZT(condition).ZT(" AND ").ZT(whereClause);
                else if (!IdentifierUtils.j(condition))
                    text.ZT("WHERE ").ZT(condition);
                else if (!IdentifierUtils.j(whereClause))
                    text.ZT("WHERE ").ZT(whereClause);
                if (!IdentifierUtils.j(orderByClause))
                    text.ZT(orderByClause);
                if (limit >= 0)
                    text.ZT(" LIMIT ").ZT((object)limit);
                if (offset > 0)
                    text.ZT(" OFFSET ").ZT((object)offset);
                queries[i] = text.ToString();
            }
            // The returned offset is the pushed one, or -1 when OFFSET was not pushed.
            return new PushdownSqlResult(queries, hasRows, offset);
        }

        /// <summary>
        /// True only when the last build stored a set for the table that reports IsFalse.
        /// </summary>
        public bool IsColumnFullyPushed(MappingSpec table)
        {
            PredicateSet predicates = _tableFilters.ContainsKey(table) ? _tableFilters.t(table) : null;
            return predicates != null && predicates.IsFalse();
        }

        /// <summary>
        /// Matches each column's ba() against each descriptor's native type name. Each match sets
        /// found to that descriptor's IsSigned(), and an unsigned match ends the scan for that
        /// column only. The result therefore follows the last match: c1 matching a signed
        /// descriptor and c2 an unsigned one give false. No match at all gives false.
        /// </summary>
        private bool _CoversUniqueColumns(ColumnDescriptor[] descriptors, ValueList<ITableRow> columns)
        {
            bool found = false;
            foreach (ITableRow column in columns)
            {
                foreach (ColumnDescriptor descriptor in descriptors)
                {
                    if (IdentifierUtils.C(column.ba(), descriptor.GetNativeTypeName()))
                    {
                        found = descriptor.IsSigned();
                        if (!found)
                            break;
                    }
                }
            }
            return found;
        }

        private bool _ContainsJoinKind(JoinKind kind, ValueList<JoinKind> kinds)
        {
            if (kinds != null)
            {
                foreach (JoinKind candidate in kinds)
                {
                    if (kind == candidate)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Records the join-push table and limit; a limit of 0 or less clears both. A pair is
        /// returned only when a positive limit was kept and found is true; otherwise null is
        /// returned even if the table was recorded.
        /// </summary>
        private JoinPair _SetJoinPush(MappingSpec first, MappingSpec second, int limit, bool found)
        {
            _joinPushTable = limit <= 0 ? null : second;
            _joinPushLimit = _joinPushTable == null ? 0 : limit;
            return _joinPushLimit > 0 && found ? new JoinPair(first, second) : null;
        }

        private JoinPair _ClearJoinPush()
        {
            return _SetJoinPush(null, null, 0, false);
        }

        private bool _HasJoinPushAlias(MappingSpec table)
        {
            return ReferenceEquals(_joinPushTable, table) && _columnAliases.ContainsKey(table);
        }

        /// <summary>
        /// A null alias is ignored.
        /// </summary>
        public void RegisterColumnAlias(MappingSpec table, string alias)
        {
            if (alias != null)
                _columnAliases.j(table, alias);
        }

        public bool RemoveColumnAlias(MappingSpec table)
        {
            if (!_columnAliases.ContainsKey(table))
                return false;
            _columnAliases.v(table);
            return true;
        }

        public string GetColumnAlias(MappingSpec table)
        {
            return _columnAliases.ContainsKey(table) ? _columnAliases.t(table) : null;
        }

        /// <summary>
        /// With tracing on, the join kind listed in the options and a positive max depth, the
        /// smaller positive value is used. Example: push limit 10 and depth 50 give 10, push limit
        /// 100 gives 50, and no push limit gives 50. Otherwise the push limit is returned, which is
        /// 0 when none is set.
        /// </summary>
        public int GetEffectiveLimit(JoinKind kind)
        {
            PlannerOptions options = _session.wL();
            if (options.IsTraced() && _ContainsJoinKind(kind, options.GetJoinTypes()) && options.GetMaxDepth() > 0)
            {
                int maxDepth = options.GetMaxDepth();
                return _joinPushLimit > 0 && maxDepth >= _joinPushLimit ? _joinPushLimit : maxDepth;
            }
            return _joinPushLimit;
        }

        /// <summary>
        /// Tries to choose one of exactly two tables, joined by a single Inner, Left or Right join
        /// condition, as the join-push table with a row limit. It returns null at once when a table
        /// is already set, and every other failure clears the state. It needs Analyze first,
        /// because it uses the propagator.
        /// </summary>
        internal JoinPair TryBuildPartialOrder(ValueList<MappingSpec> tables, ValueList<IFieldSet> conditions)
        {
            if (_joinPushTable != null)
                return null;
            PlannerOptions options = _session.wL();
            if (!options.IsMergeAllowed() && !options.IsTraced())
                return _ClearJoinPush();

            IFieldSet joinCondition = null;
            foreach (IFieldSet condition in conditions)
            {
                if (condition.HasValue())
                {
                    // A second join condition clears the state.
                    if (joinCondition != null)
                        return _ClearJoinPush();
                    joinCondition = condition;
                }
            }
            if (!(joinCondition is IFileEntry))
                return _ClearJoinPush();
            JoinKind kind = ((IFileEntry)joinCondition).GetCallNode().r();
            if (kind != JoinKind.Inner && kind != JoinKind.Left && kind != JoinKind.Right)
                return _ClearJoinPush();
            if (tables.lK() != 2)
                return _ClearJoinPush();
            ColumnEquivalenceSets equivalences = _propagator.GetEquivalences();
            if (equivalences == null)
                return _ClearJoinPush();

            int limit;
            // The limit comes from the original limit and offset: limit 10 with offset 5 gives 15
            // unless the session's k() holds. When the limit cannot be used, the traced max depth
            // is taken instead, and without a positive one nothing is pushed.
            if (_origLimit >= 0 && _context.GetContext().o(_offset))
            {
                limit = _origLimit;
                if (_origOffset > 0 && !_context.GetContext().k())
                    limit += _origOffset;
            }
            else
            {
                int maxDepth = options.IsTraced() ? options.GetMaxDepth() : 0;
                if (maxDepth <= 0)
                    return _ClearJoinPush();
                limit = maxDepth;
            }

            ValueList<ITableRow> leftColumns = new ValueList<ITableRow>();
            ValueList<ITableRow> rightColumns = new ValueList<ITableRow>();
            ValueList<MappingSpec> leftTables = new ValueList<MappingSpec>();
            leftTables.Add(tables.RX(0));
            _SplitJoinColumns(joinCondition, leftColumns, leftTables, rightColumns, tables.RX(1));
            bool found = false;
            // Tables are checked in the order 1, then 0. A table whose matched columns pass
            // _CoversUniqueColumns decides the outcome, while one that fails sets found and moves
            // on. A pair is returned only when table 1 fails and table 0 passes. When table 1
            // passes, table 0 may still be recorded as the push table, but null is returned.
            for (int i = 1; i >= 0; i--)
            {
                MappingSpec table = tables.RX(i);
                // Tables reporting wc() or wj(), or whose M() starts with a hash, stop the
                // attempt.
                if (table.wc() || table.wj() || SqlHelpers.StartsWithHash(table.M()))
                    return _ClearJoinPush();
                ValueList<ITableRow> matching = equivalences.FindMatching(table);
                if (matching == null)
                    return _ClearJoinPush();
                // Descriptors come from the settings for the table's j(), L() and M() values; an
                // empty result stops the attempt.
                ColumnDescriptor[] descriptors = _context.GetSettings().Kd(table.j(), table.L(), table.M());
                if (descriptors.Length == 0)
                    return _ClearJoinPush();
                if (_CoversUniqueColumns(descriptors, matching))
                {
                    // The join columns of the table being tested are checked against the same
                    // descriptors: left columns for table 0, right ones for table 1.
                    bool joinColumnsUnique = _CoversUniqueColumns(descriptors, i == 0 ? leftColumns : rightColumns);
                    MappingSpec first = null;
                    MappingSpec second = null;
                    if (joinColumnsUnique)
                    {
                        // With i at 0, first is table 0 and second is table 1. Non-unique join
                        // columns leave both null, which clears the limit too.
                        first = tables.RX(i % 2);
                        second = tables.RX((i + 1) % 2);
                    }
                    return _SetJoinPush(first, second, limit, found);
                }
                found = true;
            }
            return _ClearJoinPush();
        }

        /// <summary>
        /// Throws JoinColumnFilter when a comparison found by _FindComparison in the first leaf
        /// non-join condition targets a JoinSource, has ba() true for ExcludedFilters and no
        /// _session.z entry for that source, and its r() operand is a column that FindPartner maps
        /// onto one of the tables. The check is skipped with fewer than two tables or without
        /// equivalences.
        /// </summary>
        public void ValidatePushdownOrder(ValueList<MappingSpec> tables, ValueList<IFieldSet> conditions)
        {
            if (tables.lK() < 2)
                return;
            ColumnEquivalenceSets equivalences = _propagator.GetEquivalences();
            if (equivalences == null)
                return;
            ColumnExpression comparison = null;
            foreach (IFieldSet condition in conditions)
            {
                if (!condition.HasValue() && condition.IsLeaf())
                {
                    comparison = _FindComparison(condition);
                    // Only the first qualifying condition is examined.
                    break;
                }
            }
            if (comparison == null)
                return;
            JoinSource source = comparison.GetTarget() as JoinSource;
            if (source == null)
                return;
            bool notExcluded = !comparison.ba(_session.v(QueryItem.ExcludedFilters));
            if (_session.z((ColumnTarget)source) != null || notExcluded)
                return;
            for (int i = 0; i < tables.lK(); i++)
            {
                MappingSpec table = tables.RX(i);
                IFieldValue operand = comparison.r();
                if (operand is ITableRow)
                {
                    ITableRow partner = equivalences.FindPartner((ITableRow)operand, table);
                    if (partner != null)
                        throw new QueryModificationException(PushdownErrorCode.JoinColumnFilter,
                            new ErrorDetail2(_context.GetCollection(false), source));
                }
            }
        }

        /// <summary>
        /// Depth-first search of AND trees for the first ColumnExpression whose F() holds, left
        /// side before right; OR nodes are not searched.
        /// </summary>
        private ColumnExpression _FindComparison(IFieldSet condition)
        {
            if (condition is ColumnExpression)
            {
                if (((ColumnExpression)condition).F())
                    return (ColumnExpression)condition;
            }
            else if (condition is LogicalExpression2)
            {
                LogicalExpression2 logical = (LogicalExpression2)condition;
                if (logical.k() == LogicalOperator.And)
                {
                    ColumnExpression found = _FindComparison(logical.r());
                    if (found != null)
                        return found;
                    return _FindComparison(logical.u());
                }
            }
            return null;
        }

        /// <summary>
        /// Result of BuildPushdownSql: the query tails, whether any table's set reported
        /// IsDisjunction, the pushed offset or -1, and an unbounded flag that only the "(0=1)"
        /// shortcut sets.
        /// </summary>
        public sealed class PushdownSqlResult
        {
            private readonly string[] _queries;
            private readonly bool _hasRows;
            private readonly int _rowOffset;
            private readonly bool _unbounded;

            public PushdownSqlResult(string[] queries, bool hasRows, int rowOffset, bool unbounded)
            {
                _queries = queries;
                _hasRows = hasRows;
                _rowOffset = rowOffset;
                _unbounded = unbounded;
            }

            public PushdownSqlResult(string[] queries, bool hasRows, int rowOffset)
                : this(queries, hasRows, rowOffset, false)
            {
            }

            public string[] GetQueries()
            {
                return _queries;
            }

            public bool HasRows()
            {
                return _hasRows;
            }

            public int GetRowOffset()
            {
                return _rowOffset;
            }

            public bool IsUnbounded()
            {
                return _unbounded;
            }
        }

        /// <summary>
        /// Per-column join state, keyed by the lower-cased IU() and alias joined with a colon, so
        /// the same column registered by several joins shares one entry.
        /// </summary>
        internal sealed class PushedColumnMap : LookupTable<string, PushedColumnMap.PushedColumnState>
        {
            private string _GetKey(ITableRow column)
            {
                return (column.IU() + ":" + column.GetAlias()).ToLower();
            }

            /// <summary>
            /// The first registration creates the state, and each repeat accumulates into it.
            /// </summary>
            public void RegisterColumn(ITableRow column, bool preserved, IFileEntry joinCondition)
            {
                string key = _GetKey(column);
                if (ContainsKey(key))
                    t(key).Accumulate(preserved, joinCondition);
                else
                    j(key, new PushedColumnState(preserved, joinCondition));
            }

            /// <summary>
            /// True only for a registered column that at least one registration marked as not
            /// preserved.
            /// </summary>
            public bool IsAllowed(ITableRow column)
            {
                string key = _GetKey(column);
                return ContainsKey(key) && !t(key).HasNoRestriction();
            }

            /// <summary>
            /// True when the given join condition is the same reference as the one last recorded as
            /// not preserving the column.
            /// </summary>
            public bool MatchesFilter(ITableRow column, IFileEntry joinCondition)
            {
                string key = _GetKey(column);
                return ContainsKey(key) && t(key).IsSameFilter(joinCondition);
            }

            /// <summary>
            /// Example: registered as preserved by J1, then as not preserved by J2, gives
            /// _preserved false and _filter J2. A later preserved registration changes neither.
            /// </summary>
            internal sealed class PushedColumnState
            {
                private bool _preserved;
                private IFileEntry _filter;

                public PushedColumnState(bool preserved, IFileEntry joinCondition)
                {
                    _preserved = preserved;
                    _Track(preserved, joinCondition);
                }

                /// <summary>
                /// Only registrations that do not preserve the column replace the recorded
                /// condition.
                /// </summary>
                private void _Track(bool preserved, IFileEntry joinCondition)
                {
                    if (!preserved)
                        _filter = joinCondition;
                }

                public void Accumulate(bool preserved, IFileEntry joinCondition)
                {
                    _preserved = _preserved && preserved;
                    _Track(preserved, joinCondition);
                }

                public bool HasNoRestriction()
                {
                    return _preserved;
                }

                public bool IsSameFilter(IFileEntry joinCondition)
                {
                    return ReferenceEquals(_filter, joinCondition);
                }
            }
        }

        /// <summary>
        /// NamedExpression nodes passed to Rewrite become RowMatch.W() before null rejection is
        /// evaluated; other nodes go through the base rewriter.
        /// </summary>
        private sealed class ExpressionRewriter : BaseRewriter
        {
            public SchemaNode Rewrite2(SchemaNode node)
            {
                return Rewrite(node);
            }

            protected override SchemaNode Rewrite(SchemaNode node)
            {
                if (node is NamedExpression)
                    return RowMatch.W();
                return base.Rewrite(node);
            }
        }

        /// <summary>
        /// Exposes the protected Rewrite of the scoped base with the chosen case sensitivity.
        /// </summary>
        private sealed class ScopedExpressionRewriter : ScopedRewriterBase
        {
            public ScopedExpressionRewriter(bool caseSensitive)
                : base(caseSensitive)
            {
            }

            public SchemaNode ApplyRewrite(SchemaNode node)
            {
                return Rewrite(node);
            }
        }

        /// <summary>
        /// Scan state for _ReferencesOnlyTable: it starts with no column seen and all matching, and
        /// one mismatch stops the scan.
        /// </summary>
        private sealed class ReferenceScanState
        {
            public bool hasColumnRef;
            public bool allMatch = true;
        }
    }
}
