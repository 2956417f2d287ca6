/*
 * Rewrites parsed statements so that ProjectionClause items in select lists become explicit column
 * references. ApplyRootFilter runs SubqueryRewriter, which asks a ColumnAnalyzer for each clause's
 * columns; RewriteQuery takes column names from a DataReader; RewriteQueryWithOptions takes them
 * from per-table metadata, where ExpandTable collects each table's columns before ExpandStatement
 * walks the select list. NeedsRewrite and its helpers first check a select, its join chain, its
 * derived tables, subqueries in its filters and both branches of a union. RewriteQuery and
 * RewriteQueryWithOptions return the given statement object when nothing needs work.
 */
namespace QueryEngine {
internal sealed class QueryTreeRewriter2 {
    /// <summary>
    /// A null command returns the statement as given. Otherwise the rewriter runs on the object
    /// fq() returns, not on statement, and returns that object. The connection's
    /// CaseInsensitiveColumnLookup option makes the analyzer match case-insensitively.
    /// </summary>
    public static CommandParameter ApplyRootFilter(CommandParameter statement, QueryCommandBase command) {
        if (command == null) {
            return statement;
        }
        ColumnAnalyzer analyzer = new ColumnAnalyzer((IResultSource) command.Connection, null);
        if (command.Connection.GetOptionBool(ConnectionOption.CaseInsensitiveColumnLookup, false)) {
            analyzer.SetFlags(ColumnAnalyzer.AnalyzeFlags.CaseInsensitive);
        }
        SubqueryRewriter rewriter = new SubqueryRewriter(analyzer);
        CommandParameter copy = (CommandParameter) statement.fq();
        rewriter.VisitNode(copy);
        return copy;
    }

    public static CommandParameter RewriteQuery(CommandParameter statement, DataReader reader) {
        ColumnSet expanded = ExpandWildcards(statement.S(), reader);
        // ExpandWildcards returns its input object when it rewrites nothing, so reference equality
        // finds the no-op. Otherwise the new CommandParameter uses OperationType.Select, whatever
        // type the original had.
        if (ReferenceEquals(expanded, statement.S())) {
            return statement;
        }
        return new CommandParameter(statement.M(), expanded, OperationType.Select);
    }

    /// <summary>
    /// Expands each wildcard projection inline using the columns the reader reports. For a union,
    /// both branches are expanded and combined again.
    /// </summary>
    private static ColumnSet ExpandWildcards(ColumnSet source, DataReader reader) {
        // A null set, or one with nothing to rewrite, comes back as the same object, which
        // RewriteQuery relies on.
        if (source == null || !NeedsRewrite(source)) {
            return source;
        }
        // A union's branches are expanded separately and recombined with the original C() and A()
        // values, the right branch joined through e().
        IAliasedSource union = source as IAliasedSource;
        if (union != null) {
            ColumnSet left = ExpandWildcards(union.I(), reader);
            ColumnSet right = ExpandWildcards(union.U(), reader);
            IAliasedSource combined = new IAliasedSource(left, union.C());
            combined.g(union.A());
            combined.e(right);
            return combined;
        }
        JoinStatement select = (JoinStatement) source;
        // Items are copied into a fresh list. count is kept by hand as items are removed and
        // inserted.
        NodeList<Expression> items = new NodeList<Expression>();
        using (IExpressionEnumerator<Expression> enumerator = select.fJ().fr()) {
            while (enumerator.MoveNext()) {
                items.Add(enumerator.Current);
            }
        }
        int count = items.fv();
        int index = 0;
        while (index < count) {
            Expression item = items.A(index);
            if (!(item is ProjectionClause)) {
                index++;
                continue;
            }
            TableInfo table = item.fv();
            // An unqualified clause becomes one qualified ProjectionClause per table that
            // IdentifierValidator.C finds using ColumnMapping. index does not move, so the next
            // passes expand those new clauses through the qualified branch; if no table is found
            // the clause just disappears.
            if (table == null) {
                NodeList<TableInfo> tables = IdentifierValidator.C(select, new ColumnMapping());
                items.RemoveAt(index);
                count--;
                for (int offset = 0; offset < tables.fv(); offset++) {
                    items.I(index + offset, new ProjectionClause(tables.A(offset)));
                    count++;
                }
            } else {
                // Gathers the reader's columns whose table name, mq() or else mc(), matches the
                // clause's C() under StringUtil.Ay, keeping the first column for each name, mu()
                // or else mf().
                ItemList<IColumnInfo> matches = new ItemList<IColumnInfo>();
                foreach (IColumnInfo column in reader.GetColumns()) {
                    string tableName = column.mq() != null ? column.mq() : column.mc();
                    if (!StringUtil.Ay(table.C(), tableName)) {
                        continue;
                    }
                    bool duplicate = false;
                    using (ColumnEnumerator<IColumnInfo> existing = matches.CreateEnumerator()) {
                        while (existing.MoveNext()) {
                            IColumnInfo known = existing.Current;
                            string knownName = known.mu() != null ? known.mu() : known.mf();
                            string columnName = column.mu() != null ? column.mu() : column.mf();
                            if (StringUtil.Ay(knownName, columnName)) {
                                duplicate = true;
                                break;
                            }
                        }
                    }
                    if (!duplicate) {
                        matches.Add(column);
                    }
                }
                // With no match the clause stays and is skipped. Otherwise it becomes one
                // ColumnExpression per match and index jumps past them: items t-clause and x with
                // reader columns t.a, t.b, t.a and u.c become t.a, t.b, x, and index goes from 0
                // to 2.
                if (matches.CountItems() == 0) {
                    index++;
                } else {
                    items.RemoveAt(index);
                    count--;
                    for (int offset = 0; offset < matches.CountItems(); offset++) {
                        IColumnInfo match = matches.GetAt(offset);
                        items.I(index + offset, new ColumnExpression(table, match.mu() != null ? match.mu() : match.mf()));
                        count++;
                    }
                    index += matches.CountItems();
                }
            }
        }
        // Only the select list changes; every other part is passed on, and the Y() value of the
        // original, seen as a ColumnSet, is copied over with S().
        JoinStatement rewritten = new JoinStatement(items, select.Y(), select.fw(), select.my(), select.mh(), select.mt(), select.H(), select.Q(), select.mi(), select.O(), select.U(), select.e(), select.C());
        rewritten.S(((ColumnSet) select).Y());
        return rewritten;
    }

    public static CommandParameter RewriteQueryWithFilter(CommandParameter statement, SyncHashtable<string, ColumnMetadataCollection> metadata, QueryCommandBase command) {
        return RewriteQueryWithOptions(statement, metadata, command, true);
    }

    /// <summary>
    /// Unlike RewriteQuery, the result keeps the original p() value. RewriteQueryWithFilter calls
    /// this with skipPseudoColumns set to true.
    /// </summary>
    public static CommandParameter RewriteQueryWithOptions(CommandParameter statement, SyncHashtable<string, ColumnMetadataCollection> metadata, QueryCommandBase command, bool skipPseudoColumns) {
        if (statement.S() == null || !NeedsRewrite(statement.S())) {
            return statement;
        }
        ColumnSet rewritten = ExpandStatement(statement.S(), metadata, command, skipPseudoColumns);
        return new CommandParameter(statement.M(), rewritten, statement.p());
    }

    /// <summary>
    /// Only JoinStatement selects and IAliasedSource unions can need a rewrite; any other statement
    /// type gives false.
    /// </summary>
    private static bool NeedsRewrite(ColumnSet statement) {
        JoinStatement select = statement as JoinStatement;
        if (select != null) {
            return SelectNeedsRewrite(select);
        }
        IAliasedSource union = statement as IAliasedSource;
        if (union != null) {
            return NeedsRewrite(union.I()) || NeedsRewrite(union.U());
        }
        return false;
    }

    /// <summary>
    /// A select needs work when V() holds, when its fu() table or any table joined to it does, or
    /// when either filter wraps a subquery that does.
    /// </summary>
    private static bool SelectNeedsRewrite(JoinStatement select) {
        return select.V()
            || TableNeedsRewrite(select.fu())
            || ConditionNeedsRewrite(select.fw())
            || ConditionNeedsRewrite(select.Y());
    }

    private static bool TableNeedsRewrite(TableInfo table) {
        if (table == null) {
            return false;
        }
        // A derived table, IN(), needs work when its inner statement does; then each table along
        // the join chain, reached through R().U(), is checked.
        if (table.IN() && NeedsRewrite(table.L())) {
            return true;
        }
        while (table.ID()) {
            TableInfo joined = table.R().U();
            if (TableNeedsRewrite(joined)) {
                return true;
            }
            table = joined;
        }
        return false;
    }

    /// <summary>
    /// Only LiteralNode and CastNode2 filters carry a nested statement; other filters never cause a
    /// rewrite.
    /// </summary>
    private static bool ConditionNeedsRewrite(CaptureFilter condition) {
        LiteralNode literal = condition as LiteralNode;
        if (literal != null) {
            return NeedsRewrite(literal.L());
        }
        CastNode2 cast = condition as CastNode2;
        if (cast != null) {
            return NeedsRewrite(cast.C());
        }
        return false;
    }

    /// <summary>
    /// Stores the columns of table and of every table joined to it in tableColumns under an
    /// mU-normalized key, and appends each key to tableOrder so unqualified clauses keep table
    /// order. It returns table itself or a rebuilt copy carrying the expanded subquery and join.
    /// </summary>
    private static TableInfo ExpandTable(TableInfo table, SyncHashtable<string, ColumnMetadataCollection> metadata, QueryCommandBase command, SyncHashtable<string, NodeList<Expression>> tableColumns, ItemList<string> tableOrder, bool skipPseudoColumns) {
        TableInfo result = table;
        // A derived table gives one column per item of its expanded inner statement, named by n()
        // and owned by the derived table's C() name.
        if (table.IN()) {
            ColumnSet subquery = ExpandStatement(table.L(), metadata, command, skipPseudoColumns);
            string alias = StringUtil.mU(table.C());
            NodeList<Expression> columns = new NodeList<Expression>();
            using (IExpressionEnumerator<Expression> enumerator = subquery.fJ().fr()) {
                while (enumerator.MoveNext()) {
                    TableInfo owner = new TableInfo(result.C());
                    columns.Add(new ColumnExpression(owner, enumerator.Current.n()));
                }
            }
            tableOrder.Add(alias);
            tableColumns.Put(alias, columns);
            result = new TableInfo((string) null, (string) null, table.A(), table.C(), table.R(), table.H(), subquery, table.B(), table.Iw(), table.II());
        } else if (table.IV()) {
            ExpandTable(table.H(), metadata, command, tableColumns, tableOrder, skipPseudoColumns);
        } else {
            // A plain table is looked up under mU of its A() name; a table not in the metadata
            // stores no columns.
            string name = StringUtil.mU(table.A());
            if (metadata == null && command != null) {
                metadata = command.GetColumnDefinitions();
            }
            if (metadata != null && metadata.ContainsKey(name)) {
                ColumnMetadataCollection tableMetadata = metadata.Get(name);
                NodeList<Expression> columns = new NodeList<Expression>();
                for (int i = 0; i < tableMetadata.g(); i++) {
                    // The owner is the InternalTableName property, else GetTableName(i); an owner
                    // other than the looked-up name falls back to A(), and when Iy() holds C()
                    // replaces it.
                    string internalName = tableMetadata.GetProperty(i, "InternalTableName");
                    // With skipPseudoColumns set, columns whose IsPseudoColumn property matches
                    // "true" are left out.
                    if (skipPseudoColumns && StringUtil.Ay(tableMetadata.GetProperty(i, "IsPseudoColumn"), "true")) {
                        continue;
                    }
                    if (StringUtil.wF(internalName)) {
                        internalName = tableMetadata.GetTableName(i);
                    }
                    if (!StringUtil.Ay(internalName, name)) {
                        internalName = table.A();
                    }
                    if (table.Iy()) {
                        internalName = table.C();
                    }
                    columns.Add(new ColumnExpression(new TableInfo(internalName), tableMetadata.GetColumnName(i)));
                }
                // Routine columns are stored after the table's own, under their own keys.
                tableOrder.Add(StringUtil.mU(table.C()));
                tableColumns.Put(StringUtil.mU(table.C()), columns);
                AddRoutineColumns(table, tableColumns, tableOrder);
            }
        }
        // The joined table is expanded into separate maps, then merged in joinedOrder order; a key
        // already stored keeps its first columns, so the left side wins when aliases clash.
        if (table.ID()) {
            ProjectionItem join = table.R();
            SyncHashtable<string, NodeList<Expression>> joinedColumns = new SyncHashtable<string, NodeList<Expression>>();
            ItemList<string> joinedOrder = new ItemList<string>();
            TableInfo joined = ExpandTable(join.U(), metadata, command, joinedColumns, joinedOrder, skipPseudoColumns);
            join = new ProjectionItem(join.O(), joined, join.S(), join.F(), join.B());
            result = new TableInfo(result.I(), result.V(), result.A(), result.C(), join, result.H(), result.L(), result.B(), result.Iw(), result.II());
            if (joinedColumns.GetCount() > 0) {
                using (ColumnEnumerator<string> keys = joinedOrder.CreateEnumerator()) {
                    while (keys.MoveNext()) {
                        string key = keys.Current;
                        NodeList<Expression> columns = joinedColumns.Get(key);
                        if (!tableColumns.ContainsKey(key)) {
                            tableColumns.Put(key, columns);
                            tableOrder.Add(key);
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Walks the routines from Iw() through Y() until null and stores each one's columns.
    /// </summary>
    private static void AddRoutineColumns(TableInfo table, SyncHashtable<string, NodeList<Expression>> tableColumns, ItemList<string> tableOrder) {
        for (RoutineDef routine = table.Iw(); routine != null; routine = routine.Y()) {
            AddRoutineColumnSet(routine, tableColumns, tableOrder);
        }
    }

    /// <summary>
    /// Each Q() entry becomes a column owned by routine.T() and named by its Y; the list is stored
    /// under mU of p().
    /// </summary>
    private static void AddRoutineColumnSet(RoutineDef routine, SyncHashtable<string, NodeList<Expression>> tableColumns, ItemList<string> tableOrder) {
        TableInfo table = routine.T();
        NodeList<Expression> columns = new NodeList<Expression>();
        using (IExpressionEnumerator<ColumnDefinition> enumerator = routine.Q().fr()) {
            while (enumerator.MoveNext()) {
                Expression column = new ColumnExpression(table, enumerator.Current.Y);
                columns.Add(column);
            }
        }
        tableOrder.Add(StringUtil.mU(routine.p()));
        tableColumns.Put(StringUtil.mU(routine.p()), columns);
    }

    /// <summary>
    /// Works like ExpandWildcards but takes columns from table metadata instead of a reader, and
    /// also expands subqueries in derived tables and in both filters.
    /// </summary>
    private static ColumnSet ExpandStatement(ColumnSet statement, SyncHashtable<string, ColumnMetadataCollection> metadata, QueryCommandBase command, bool skipPseudoColumns) {
        JoinStatement select = statement as JoinStatement;
        if (select != null && NeedsRewrite(statement)) {
            NodeList<Expression> items = select.fJ();
            CaptureFilter primaryFilter = select.Y();
            CaptureFilter secondaryFilter = select.fw();
            NodeList<OrderItem> orderItems = select.my();
            NodeList<Expr> groupItems = select.mh();
            NodeList<TableInfo> tables = select.H();
            NodeList<BoolConstant> parameters = select.Q();
            bool distinct = select.mi();
            Expr limit = select.O();
            Expr offset = select.U();
            NodeList<Expression> expandedItems = new NodeList<Expression>();
            NodeList<TableInfo> expandedTables = new NodeList<TableInfo>();
            SyncHashtable<string, NodeList<Expression>> tableColumns = new SyncHashtable<string, NodeList<Expression>>();
            ItemList<string> tableOrder = new ItemList<string>();
            LiteralNode literal;
            CastNode2 cast;
            // Metadata falls back to the command's column definitions; if none are found the
            // statement, nested parts included, is returned unchanged.
            if (metadata == null && command != null) {
                metadata = command.GetColumnDefinitions();
            }
            if (metadata == null || metadata.GetCount() <= 0) {
                return statement;
            }
            // Tables are expanded first so that tableColumns and tableOrder are complete before
            // the select list is walked.
            using (IExpressionEnumerator<TableInfo> enumerator = tables.fr()) {
                while (enumerator.MoveNext()) {
                    TableInfo expanded = ExpandTable(enumerator.Current, metadata, command, tableColumns, tableOrder, skipPseudoColumns);
                    expandedTables.Add(expanded);
                }
            }
            for (int index = 0; index < items.fv(); index++) {
                Expression item = items.A(index);
                if (!(item is ProjectionClause)) {
                    expandedItems.Add(item);
                    continue;
                }
                TableInfo table = item.fv();
                // A qualified clause looks up its table's key, else the key of the table
                // statement.KG resolves for that name. If neither is stored, the clause adds
                // nothing and drops out of the list.
                if (table != null) {
                    string key = StringUtil.mU(table.C());
                    if (!tableColumns.ContainsKey(key)) {
                        key = StringUtil.mU(statement.KG(key).C());
                    }
                    if (tableColumns.ContainsKey(key)) {
                        using (IExpressionEnumerator<Expression> columns = tableColumns.Get(key).fr()) {
                            while (columns.MoveNext()) {
                                expandedItems.Add(columns.Current);
                            }
                        }
                    }
                } else if (tableColumns.GetCount() > 0) {
                    // An unqualified clause expands to every stored table's columns in the order
                    // they were stored; with no stored tables neither branch adds anything, so it
                    // is dropped.
                    using (ColumnEnumerator<string> keys = tableOrder.CreateEnumerator()) {
                        while (keys.MoveNext()) {
                            using (IExpressionEnumerator<Expression> columns = tableColumns.Get(keys.Current).fr()) {
                                while (columns.MoveNext()) {
                                    expandedItems.Add(columns.Current);
                                }
                            }
                        }
                    }
                }
            }
            // Subqueries in both filters are expanded with the same metadata; other filter kinds
            // pass through.
            literal = secondaryFilter as LiteralNode;
            if (literal != null) {
                secondaryFilter = new LiteralNode(ExpandStatement(literal.L(), metadata, command, skipPseudoColumns));
            } else {
                cast = secondaryFilter as CastNode2;
                if (cast != null) {
                    secondaryFilter = new CastNode2(cast.H(), ExpandStatement(cast.C(), metadata, command, skipPseudoColumns), cast.W(), cast.Q());
                }
            }
            literal = primaryFilter as LiteralNode;
            if (literal != null) {
                primaryFilter = new LiteralNode(ExpandStatement(literal.L(), metadata, command, skipPseudoColumns));
            } else {
                cast = primaryFilter as CastNode2;
                if (cast != null) {
                    primaryFilter = new CastNode2(cast.H(), ExpandStatement(cast.C(), metadata, command, skipPseudoColumns), cast.W(), cast.Q());
                }
            }
            // The rebuilt select keeps the order, group, parameter, distinct, limit and offset
            // parts, plus e() and C(), and copies Y() over with S().
            JoinStatement rewritten = new JoinStatement(expandedItems, primaryFilter, secondaryFilter, orderItems, groupItems, select.mt(), expandedTables, parameters, distinct, limit, offset, statement.e(), statement.C());
            rewritten.S(((ColumnSet) select).Y());
            return rewritten;
        }
        IAliasedSource union = statement as IAliasedSource;
        // A union that needs work has both branches expanded and recombined as in ExpandWildcards.
        if (union != null && NeedsRewrite(statement)) {
            ColumnSet left = ExpandStatement(union.I(), metadata, command, skipPseudoColumns);
            ColumnSet right = ExpandStatement(union.U(), metadata, command, skipPseudoColumns);
            IAliasedSource combined = new IAliasedSource(left, union.C());
            combined.g(union.A());
            combined.e(right);
            return combined;
        }
        return statement;
    }

    /// <summary>
    /// Passed to IdentifierValidator.C when an unqualified clause is split per table.
    /// ReshapeReference builds a new TableInfo from different parts of the reference by kind, with
    /// Table's shape as default; CanEliminate is false only for Function, and CanRetain is always
    /// false.
    /// </summary>
    private sealed class ColumnMapping : IColumnMapper {
        public TableInfo ReshapeReference(TableInfo table, ExpressionKind kind) {
            switch (kind) {
                case ExpressionKind.Table:
                    return new TableInfo(table.A(), table.C());
                case ExpressionKind.Join:
                    return new TableInfo(table.C(), table.H());
                case ExpressionKind.Subquery:
                    return new TableInfo(table.L(), table.C());
                default:
                    return new TableInfo(table.A(), table.C());
            }
        }

        public bool CanEliminate(TableInfo table, ExpressionKind kind) {
            return kind != ExpressionKind.Function;
        }

        public bool CanRetain(TableInfo table, ExpressionKind kind) {
            return false;
        }
    }

    /// <summary>
    /// Visitor used by ApplyRootFilter. It keeps one ColumnAnalyzer as the current source and swaps
    /// in a clone with a narrower source inside a column reference's grouping or a derived table,
    /// restoring the saved one afterwards.
    /// </summary>
    private sealed class SubqueryRewriter : QueryTreeRewriter {
        private ColumnAnalyzer analyzer;
        private ColumnCollector collector;

        public SubqueryRewriter(ColumnAnalyzer analyzer) {
            this.analyzer = analyzer;
            collector = new ColumnCollector();
        }

        /// <summary>
        /// Each ProjectionClause is replaced by the columns the analyzer emits into the collector;
        /// other items are kept in rewritten form, and a null rewrite is dropped. The original list
        /// is returned when no item changed and no clause was found.
        /// </summary>
        protected override NodeList<T> Rewrite<T>(NodeList<T> list) {
            NodeList<T> result = new NodeList<T>();
            bool changed = false;
            using (IExpressionEnumerator<T> enumerator = list.fr()) {
                while (enumerator.MoveNext()) {
                    T item = enumerator.Current;
                    T rewritten = RewriteAny<T>(item);
                    if (!ReferenceEquals(item, rewritten)) {
                        changed = true;
                    }
                    if (item is ProjectionClause) {
                        changed = true;
                        analyzer.EmitColumn((Expression) (object) item, collector);
                        // TakeColumns returns the collector's live list, so its columns must be
                        // copied into result before Reset clears it for the next clause.
                        using (IExpressionEnumerator<Expression> columns = collector.TakeColumns().fr()) {
                            while (columns.MoveNext()) {
                                result.Add((T) (object) columns.Current);
                            }
                        }
                        collector.Reset();
                    } else if (rewritten != null) {
                        result.Add(rewritten);
                    }
                }
            }
            return changed ? result : list;
        }

        protected override Expression Rewrite(Expression expression) {
            ColumnReference reference = expression as ColumnReference;
            if (reference == null) {
                return base.Rewrite(expression);
            }
            GroupingNode grouping = (GroupingNode) reference.fZ();
            ColumnAnalyzer saved = analyzer;
            // The clone takes grouping.M() as source so the nested rewrite resolves against it;
            // the saved analyzer is put back afterwards.
            analyzer = analyzer.Clone();
            analyzer.SetSource(grouping.M());
            Expression result = base.Rewrite(expression);
            analyzer = saved;
            return result;
        }

        /// <summary>
        /// Only derived tables, IN(), switch the source to their inner statement L() for the nested
        /// rewrite.
        /// </summary>
        protected override TableInfo Rewrite(TableInfo table) {
            if (!table.IN()) {
                return base.Rewrite(table);
            }
            ColumnAnalyzer saved = analyzer;
            analyzer = analyzer.Clone();
            analyzer.SetSource(table.L());
            TableInfo result = base.Rewrite(table);
            analyzer = saved;
            return result;
        }

        /// <summary>
        /// Each visited node becomes the analyzer's source before the base visit, which sets the
        /// source for the root statement.
        /// </summary>
        protected override bool VisitNode(DbObject node) {
            analyzer.SetSource(node);
            return base.VisitNode(node);
        }
    }

    /// <summary>
    /// Buffers columns added through AddColumn; SubqueryRewriter passes it to EmitColumn, then
    /// takes and clears the buffer after each clause.
    /// </summary>
    private sealed class ColumnCollector : IColumnVisitor {
        private NodeList<Expression> columns;

        public ColumnCollector() {
            columns = new NodeList<Expression>();
        }

        public void Reset() {
            columns.Clear();
        }

        public NodeList<Expression> TakeColumns() {
            return columns;
        }

        /// <summary>
        /// Columns whose IsPseudoColumn property matches "true", and columns where Xa() holds, are
        /// left out; the rest are stored as columns named by mf() and owned by table.
        /// </summary>
        public void AddColumn(ProcedureParameterReader reader, TableInfo table, Expression expression, IColumnInfo column) {
            if (StringUtil.Ay(column.cD("IsPseudoColumn"), "true") || column.Xa()) {
                return;
            }
            columns.Add(new ColumnExpression(table, column.mf()));
        }

        /// <summary>
        /// Visit notices, errors and the handled flags are ignored.
        /// </summary>
        public void OnColumnVisited(ProcedureParameterReader reader, TableInfo table, Expression expression, CdcException error, bool[] handled) {
        }
    }
}
}
