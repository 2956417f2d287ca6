using System;

namespace QueryRewriting
{
    /// <summary>
    /// Walks a parsed query and records each column, table, join, filter, group, order or having
    /// part the cache cannot evaluate, then merges that with the result of the wrapped context.
    /// </summary>
    internal class CacheTableCollector : IQueryContext
    {
        private Connection connection;
        private readonly IQueryContext inner;
        private ColumnSetNode currentQuery;

        private StateContext state;
        private ResultList<object> items;
        private PropertyDictionary<ContextKey, ResultList<object>> itemsByKey;
        private readonly ItemStack<PropertyDictionary<string, ColumnList2>> tableColumnsStack;

        private readonly object syncRoot = new object();

        /// <summary>
        /// The inner context may be null; each path that reads it checks for null, except
        /// GetCurrentState.
        /// </summary>
        public CacheTableCollector(IQueryContext innerContext)
        {
            inner = innerContext;
            tableColumnsStack = new ItemStack<PropertyDictionary<string, ColumnList2>>();
        }

        /// <summary>
        /// The host is passed to the inner context first. It is kept as the connection only if it
        /// is a Connection, so any other host leaves the previous connection in place.
        /// </summary>
        public void SetCurrentState(IConnectionHost host)
        {
            var skip = inner == null;
            if (!skip)
            {
                inner.SetCurrentState(host);
            }

            skip = !(host is Connection);
            if (!skip)
            {
                connection = (Connection) host;
            }
        }

        /// <summary>
        /// Wraps the source in a request bound to the connection stored by SetCurrentState.
        /// </summary>
        public virtual IKeyStoreSource GetItem2(ConnectionSource source)
        {
            var result = GetItemByRef(new ConnectedCacheRequest(connection, source));
            return result;
        }

        /// <summary>
        /// The lock covers a full visit because items, itemsByKey and state are reset here and
        /// shared by every helper. Two requests running at once would mix their unsupported lists.
        /// </summary>
        public virtual IKeyStoreSource GetItemByRef(CacheRequest request)
        {
            lock (syncRoot)
            {
                var source = request.GetWorkspaceOptions();
                items = new ResultList<object>();
                itemsByKey = new PropertyDictionary<ContextKey, ResultList<object>>();
                state = new StateContext(ResultKind.None);

                // Only a source whose W() is 1 is analysed. Every other source goes straight to
                // the inner context, and that path assumes inner is not null.
                var skip = source.W() != 1;
                if (!skip)
                {
                    var command = source.q();
                    skip = command.l() == null;
                    if (!skip)
                    {
                        CollectQuery(command.l());
                    }

                    // The local scan runs before the inner call so BuildResult can merge the inner
                    // items into lists that are already filled.
                    IKeyStoreSource innerResult = null;
                    skip = inner == null;
                    if (!skip)
                    {
                        innerResult = inner.GetItemByRef(request);
                    }

                    var result = BuildResult(innerResult);
                    return result;
                }

                // Reached only when W() is not 1. There is no null check on inner here.
                return inner.GetItemByRef(request);
            }
        }

        /// <summary>
        /// With no inner context this reports ResultKind.None instead of throwing.
        /// </summary>
        public virtual IKeyStoreSource FindItem(ConnectionSource source)
        {
            IKeyStoreSource result;
            var skip = inner == null;
            if (!skip)
            {
                result = inner.FindItem(source);
            }
            else
            {
                result = new StateContext(ResultKind.None);
            }

            return result;
        }

        /// <summary>
        /// Unlike the other members this has no null guard, so it throws when no inner context was
        /// given.
        /// </summary>
        public virtual IConnectionHost GetCurrentState()
        {
            var host = inner.GetCurrentState();
            return host;
        }

        /// <summary>
        /// Merges the inner result into the local lists. The inner result kind is adopted only
        /// while the local state is still None, so a Partial found locally is never overwritten.
        /// </summary>
        private IKeyStoreSource BuildResult(IKeyStoreSource source)
        {
            // A null inner result, or one of kind None, adds nothing, but the local state is still
            // checked below.
            var skip = source == null || source.GetKeyInfo() == ResultKind.None;

            if (!skip)
            {
                var certificates = source.GetCertificates();
                skip = certificates == null || certificates.ra() <= 0;
                if (!skip)
                {
                    var enumerator = certificates.c();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            var item = enumerator.Current;
                            AddItem(item);
                        }
                    }
                    finally
                    {
                        skip = enumerator == null;
                        if (!skip)
                        {
                            ((IDisposable) enumerator).Dispose();
                        }
                    }
                }

                var chains = source.GetChains();
                skip = chains == null || chains.Y() <= 0;
                if (!skip)
                {
                    var cursor = chains.G();
                    while (cursor.xi())
                    {
                        var key = (ContextKey) cursor.xC();

                        // When a key appears in both results, the inner list is appended to the
                        // existing one rather than replacing it.
                        skip = itemsByKey.ContainsKey(key);
                        if (!skip)
                        {
                            itemsByKey.W(key, chains.Y(key));
                        }
                        else
                        {
                            var existing = itemsByKey.Y(key);
                            existing.c(chains.Y(key));
                        }
                    }
                }

                skip = state.GetKeyInfo() != ResultKind.None;
                if (!skip)
                {
                    state.SetState(source.GetKeyInfo());
                }
            }

            // Item and binding lists are attached only for Partial or Complete. Any other kind is
            // returned without them.
            skip = state.GetKeyInfo() != ResultKind.Partial && state.GetKeyInfo() != ResultKind.Complete;
            if (!skip)
            {
                state.SetResultSet(items);
                state.SetBindings(itemsByKey);
            }

            var result = state;
            return result;
        }

        /// <summary>
        /// Each nested query gets its own stack frame, pushed as null so the column map is loaded
        /// lazily. The finally block pops it even if the visit throws, which keeps the stack
        /// balanced. currentQuery is not restored after a nested query returns.
        /// </summary>
        private void CollectQuery(ColumnSetNode query)
        {
            currentQuery = query;
            tableColumnsStack.R(null);

            try
            {
                VisitQuery(query);
            }
            finally
            {
                tableColumnsStack.D();
            }
        }

        private void VisitQuery(ColumnSetNode query)
        {
            // Both sides of a join are visited as separate queries before the checks on this node
            // run.
            var check = query is JoinNode;
            if (check)
            {
                var join = (JoinNode) query;
                CollectQuery(join.t());
                CollectQuery(join.E());
            }

            // Selected columns are checked first. Plain column references always pass here.
            var columns = query.Th().c();
            try
            {
                while (columns.MoveNext())
                {
                    var column = columns.Current;
                    check = CanEvaluateColumn(column);
                    if (!check)
                    {
                        state.SetState(ResultKind.Partial);
                        AddUnsupported(column, ContextKey.Columns);
                    }
                }
            }
            finally
            {
                check = columns == null;
                if (!check)
                {
                    ((IDisposable) columns).Dispose();
                }
            }

            // When p() is true the select list is scanned again. CanEvaluate is negated in the
            // test, so an item is marked only when it evaluates.
            check = query.p();
            if (check)
            {
                columns = query.Th().c();
                try
                {
                    while (columns.MoveNext())
                    {
                        var selected = columns.Current;
                        check = !CanEvaluate(selected);
                        if (!check)
                        {
                            state.SetState(ResultKind.Partial);
                            AddUnsupported(selected, ContextKey.Columns);
                        }
                    }
                }
                finally
                {
                    check = columns == null;
                    if (!check)
                    {
                        ((IDisposable) columns).Dispose();
                    }
                }
            }

            // A SelectNode checks every table in its list. Any other node checks only its main
            // table.
            check = query is SelectNode;
            if (check)
            {
                var tables = ((SelectNode) query).k().c();
                try
                {
                    while (tables.MoveNext())
                    {
                        var table = tables.Current;
                        check = CanEvaluateTable(table);
                        if (!check)
                        {
                            state.SetState(ResultKind.Partial);
                            AddUnsupported(table, ContextKey.Tables);
                        }
                    }
                }
                finally
                {
                    check = tables == null;
                    if (!check)
                    {
                        ((IDisposable) tables).Dispose();
                    }
                }
            }
            else
            {
                check = CanEvaluateTable(query.Tv());
                if (!check)
                {
                    state.SetState(ResultKind.Partial);
                    AddUnsupported(query.Tv(), ContextKey.Tables);
                }
            }

            var joins = query.Lr();
            check = joins != null;
            if (check)
            {
                var joinEnumerator = joins.c();
                try
                {
                    while (joinEnumerator.MoveNext())
                    {
                        var joinSource = joinEnumerator.Current;
                        check = CanEvaluateJoin(joinSource);
                        if (!check)
                        {
                            state.SetState(ResultKind.Partial);
                            AddUnsupported(joinSource, ContextKey.Joins);
                        }
                    }
                }
                finally
                {
                    check = joinEnumerator == null;
                    if (!check)
                    {
                        ((IDisposable) joinEnumerator).Dispose();
                    }
                }
            }

            var filter = query.Tf();
            check = filter != null;
            if (check)
            {
                check = CanEvaluateCondition(filter, ContextKey.Where);
                if (!check)
                {
                    state.SetState(ResultKind.Partial);
                    AddUnsupported(filter, ContextKey.Where);
                }
            }

            var groupBy = query.Ls();
            check = groupBy != null;
            if (check)
            {
                var groupEnumerator = groupBy.c();
                try
                {
                    while (groupEnumerator.MoveNext())
                    {
                        var groupItem = groupEnumerator.Current;
                        check = CanEvaluateGroupItem(groupItem);
                        if (!check)
                        {
                            state.SetState(ResultKind.Partial);
                            AddUnsupported(groupItem, ContextKey.GroupBy);
                        }
                    }
                }
                finally
                {
                    check = groupEnumerator == null;
                    if (!check)
                    {
                        ((IDisposable) groupEnumerator).Dispose();
                    }
                }
            }

            var orderBy = query.Lg();
            check = orderBy != null;
            if (check)
            {
                var orderEnumerator = orderBy.c();
                try
                {
                    while (orderEnumerator.MoveNext())
                    {
                        var orderItem = orderEnumerator.Current;
                        check = CanEvaluateOrderItem(orderItem);
                        if (!check)
                        {
                            state.SetState(ResultKind.Partial);
                            AddUnsupported(orderItem, ContextKey.OrderBy);
                        }
                    }
                }
                finally
                {
                    check = orderEnumerator == null;
                    if (!check)
                    {
                        ((IDisposable) orderEnumerator).Dispose();
                    }
                }
            }

            // HAVING is read only from SelectNode. A failure is recorded under Having with a null
            // item, which creates the key but adds no entry.
            check = query is SelectNode;
            if (check)
            {
                var select = (SelectNode) query;

                check = select.N() != null;
                if (check)
                {
                    check = CanEvaluateHaving(select.N());
                    if (!check)
                    {
                        state.SetState(ResultKind.Partial);
                        AddUnsupported(null, ContextKey.Having);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when a column's data type is 16 or 23. An aggregate with a wildcard
        /// argument checks every column of its table. Procedure calls are visited as nested queries
        /// and count as evaluable.
        /// </summary>
        private bool CanEvaluate(Expression2 expression)
        {
            var check = expression is AliasedColumn;
            if (check)
            {
                var function = (AliasedColumn) expression;
                check = IsAggregateFunction(function);
                if (check)
                {
                    var arguments = function.U();
                    var enumerator = arguments.c();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            var argument = enumerator.Current;
                            check = argument is WildcardExpression;
                            if (check)
                            {
                                var table = expression.TB();
                                check = table == null;
                                if (check)
                                {
                                    table = currentQuery.Tv();
                                }

                                var tableColumns = GetTableColumns(table);
                                check = tableColumns != null;
                                if (check)
                                {
                                    var index = 0;
                                    while (index < tableColumns.t())
                                    {
                                        check = IsUnsupportedType(tableColumns.GetOrdinal(index));
                                        if (check)
                                        {
                                            return false;
                                        }

                                        index++;
                                    }
                                }
                            }
                            else
                            {
                                check = argument is Expression2;
                                if (check)
                                {
                                    // This returns on the first non-wildcard argument, so later
                                    // arguments are not checked.
                                    var nested = CanEvaluate((Expression2) argument);
                                    return nested;
                                }
                            }
                        }
                    }
                    finally
                    {
                        check = enumerator == null;
                        if (!check)
                        {
                            ((IDisposable) enumerator).Dispose();
                        }
                    }
                }
            }
            else
            {
                check = expression is ProcedureCallNode;
                if (check)
                {
                    var target = expression.Ld();
                    check = target is ProcedureCall;
                    if (check)
                    {
                        var call = (ProcedureCall) target;
                        CollectQuery(call.N());
                    }
                }
                else
                {
                    check = expression is ColumnReference;
                    if (check)
                    {
                        var column = GetColumnInfo(expression);
                        // A column not found in the cached map counts as evaluable.
                        var result = column == null || !IsUnsupportedType(column.m());
                        return result;
                    }
                }
            }

            return true;
        }

        private bool CanEvaluateColumn(Expression2 column)
        {
            bool result;
            var isReference = column is ColumnReference;
            if (isReference)
            {
                result = true;
            }
            else
            {
                result = CanEvaluate(column);
            }

            return result;
        }

        /// <summary>
        /// A null table passes. A nested source is visited first. A table with a parent is judged
        /// by its condition, with failures recorded under Joins.
        /// </summary>
        private bool CanEvaluateTable(SelectQuery table)
        {
            var check = table != null;
            if (check)
            {
                check = table.GetNestedSource() != null;
                if (check)
                {
                    var nested = table.GetNestedSource();
                    CollectQuery(nested);
                }

                check = table.GetParent() != null;
                if (check)
                {
                    var source = table.GetWhere();
                    var condition = source.N();
                    var result = CanEvaluateCondition(condition, ContextKey.Joins);
                    return result;
                }
            }

            return true;
        }

        private bool CanEvaluateJoin(TableSource join)
        {
            bool result;
            var check = join != null;
            if (check)
            {
                var condition = join.N();
                result = CanEvaluateCondition(condition, ContextKey.Joins);
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// With AND, the whole passes if either side passes, so the cache can still filter on that
        /// side. With any other operator both sides must pass. Failing comparisons are recorded
        /// under the given key.
        /// </summary>
        private bool CanEvaluateCondition(Expression condition, ContextKey key)
        {
            var check = condition is LogicalCondition;
            if (check)
            {
                var logical = (LogicalCondition) condition;
                var left = CanEvaluateCondition(logical.GetLeft(), key);
                var right = CanEvaluateCondition(logical.GetRight(), key);
                check = left && right;
                bool result;
                if (check)
                {
                    result = true;
                }
                else
                {
                    result = logical.GetKind() == LogicalOperator.And && (left || right);
                }

                return result;
            }

            check = condition is WrapperNode;
            if (check)
            {
                var wrapped = CanEvaluateCondition(((WrapperNode) condition).E(), key);
                return wrapped;
            }

            check = condition is TerminalCondition;
            if (check)
            {
                var terminal = (TerminalCondition) condition;
                CollectQuery(terminal.GetSource());
            }
            else
            {
                check = condition is AbstractTerm;
                if (check)
                {
                    var term = (AbstractTerm) condition;
                    CollectQuery(term.A());
                }
                else
                {
                    check = condition is BinaryExpression;
                    if (check)
                    {
                        var binary = (BinaryExpression) condition;
                        var leftOk = CanEvaluateOperand(binary.U());
                        var rightOk = CanEvaluateOperand(binary.N());
                        check = leftOk && rightOk;
                        if (check)
                        {
                            return true;
                        }

                        state.SetState(ResultKind.Partial);
                        AddUnsupported(binary, key);
                        return false;
                    }
                }
            }

            return true;
        }

        private bool CanEvaluateOperand(Expression operand)
        {
            bool result;
            var check = operand is Expression2;
            if (check)
            {
                result = CanEvaluate((Expression2) operand);
            }
            else
            {
                check = operand is ProcedureCall;
                if (check)
                {
                    CollectQuery(((ProcedureCall) operand).N());
                }

                result = true;
            }

            return result;
        }

        private bool CanEvaluateHaving(PredicateNode having)
        {
            bool result;
            var check = having != null;
            if (!check)
            {
                result = true;
            }
            else
            {
                check = !CanEvaluateCondition(having, ContextKey.Having);
                if (check)
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }

            return result;
        }

        private bool CanEvaluateOrderItem(OrderItem item)
        {
            bool result;
            var check = item != null;
            if (!check)
            {
                result = true;
            }
            else
            {
                var expression = item.X();
                check = expression is Expression2;
                if (check)
                {
                    check = CanEvaluate((Expression2) expression);
                    if (!check)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
                else
                {
                    result = true;
                }
            }

            return result;
        }

        private bool CanEvaluateGroupItem(Expression item)
        {
            bool result;
            var check = item != null;
            if (!check)
            {
                result = true;
            }
            else
            {
                check = item is Expression2;
                if (check)
                {
                    check = CanEvaluate((Expression2) item);
                    if (!check)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
                else
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Loads the column map for the current query on first use and replaces the null
        /// placeholder on top of the stack. Lookups use the lower-cased display name, so the map is
        /// keyed in lower case.
        /// </summary>
        private ColumnList2 GetTableColumns(SelectQuery table)
        {
            var tables = tableColumnsStack.A();
            var check = tables == null;
            if (check)
            {
                // This uses connection, which stays null if SetCurrentState never got a
                // Connection.
                tables = connection.GetResultSets(currentQuery);
                tableColumnsStack.D();
                tableColumnsStack.R(tables);
            }

            check = table == null;
            if (check)
            {
                table = currentQuery.Tv();
            }

            check = tables.ContainsKey(table.GetDisplayName().ToLower());
            ColumnList2 result;
            if (check)
            {
                result = tables.Y(table.GetDisplayName().ToLower());
            }
            else
            {
                result = null;
            }

            return result;
        }

        private ColumnInfo2 GetColumnInfo(Expression2 column)
        {
            var tables = tableColumnsStack.A();
            var check = tables == null;
            if (check)
            {
                tables = connection.GetResultSets(currentQuery);
                tableColumnsStack.D();
                tableColumnsStack.R(tables);
            }

            ColumnInfo2 result = null;
            var table = column.TB();
            check = table == null;
            if (check)
            {
                table = currentQuery.Tv();
            }

            check = tables.ContainsKey(table.GetDisplayName().ToLower());
            if (check)
            {
                var tableColumns = tables.Y(table.GetDisplayName().ToLower());
                result = tableColumns.ColumnByName(column.F());
            }

            return result;
        }

        /// <summary>
        /// Compares names against AggregateFunctions with StringUtil2.uQ.
        /// </summary>
        private bool IsAggregateFunction(Expression2 function)
        {
            var check = function != null;
            if (check)
            {
                var name = function.F();
                var functions = AggregateFunctions;
                var index = 0;
                while (index < functions.Length)
                {
                    var candidate = functions[index];
                    check = StringUtil2.uQ(name, candidate);
                    if (check)
                    {
                        return true;
                    }

                    index++;
                }
            }

            return false;
        }

        private bool IsUnsupportedType(int dataType)
        {
            var result = dataType == 16 || dataType == 23;
            return result;
        }

        /// <summary>
        /// Null items and duplicates are not added, but the key's list is still created. An item
        /// added here also goes into the flat items list.
        /// </summary>
        private void AddUnsupported(object item, ContextKey key)
        {
            var check = itemsByKey.ContainsKey(key);
            ResultList<object> list;
            if (!check)
            {
                list = new ResultList<object>();
                itemsByKey.W(key, list);
            }
            else
            {
                list = itemsByKey.Y(key);
            }

            check = item != null && !list.Contains(item);
            if (check)
            {
                list.Add(item);
                AddItem(item);
            }
        }

        /// <summary>
        /// The items list is recreated if it is missing. Duplicates are skipped by Contains, which
        /// is a linear scan.
        /// </summary>
        private void AddItem(object item)
        {
            var check = items == null;
            if (check)
            {
                items = new ResultList<object>();
            }

            check = !items.Contains(item);
            if (check)
            {
                items.Add(item);
            }
        }

        private static string[] AggregateFunctions = {"COUNT", "COUNT_BIG", "COUNT_DISTINCT", "CASE"};
    }
}
