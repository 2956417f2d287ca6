/*
 * Resolves a query's expression nodes against a table catalog and column settings, then emits
 * SELECT text and planned statements for each table source. GetNodes builds and caches the sorted
 * root list in allNodes on first call, fills leftNodes, rightNodes and groupedNodes, and rebuilds
 * resultColumns; most other members call it first, so SetTableCatalog must come before it.
 * ProcessNodes binds those nodes to column settings and expands "*" in place. CompileSelect maps
 * result columns to tables, BuildSelect writes the SELECT list and FROM clause, and BuildPlan
 * turns planner output into parsed statements. InitializePlanner must run before any member that
 * uses planner.
 */
using System;
using System.Collections;

namespace DataProvider{
    internal class QueryCompiler : IEmitContext {
        /// <summary>
        /// Key that MarkImplicit puts, with the value "yes", into the option map of each column
        /// GetPivotColumns creates.
        /// </summary>
        public static String ImplicitItemName = "implicit_item";

        /// <summary>
        /// Written only by SetDeferredFlag and read only by HasErrors; no other code in this class
        /// changes it.
        /// </summary>
        private bool hasErrors = false;

        /// <summary>
        /// GetNodes sets this to the number of roots that are not nullable, static or constant.
        /// BindNodes adds the net count of nodes each expansion inserts, and CollectOverrides
        /// treats allNodes entries with an index below it as the "seen" set.
        /// </summary>
        private int depth = 0;

        /// <summary>
        /// Symbol tables whose symbols GetNodes climbs to find roots; only the values are read, and
        /// GetNodes dereferences this, so SetTableCatalog has to run first.
        /// </summary>
        private OrderedMap<String, ISymbolTable> tables;

        // all columns on FROM clause level (for SELECT *)
        private RecordList2<IExpression> allNodes = null;
        /// <summary>
        /// Replaced by GetNodes with the assignment root at index 0 followed by its flattened
        /// subtree; code that uses it reads only element 0.
        /// </summary>
        private RecordList2<IExpression> leftNodes = new RecordList2<IExpression>();
        /// <summary>
        /// Same layout as leftNodes, built from the static root that GetNodes picks when
        /// staticRootsEnabled is set.
        /// </summary>
        private RecordList2<IExpression> rightNodes = new RecordList2<IExpression>();
        /// <summary>
        /// One input list per sealed node, in priority order; GetNodes only appends to it, and no
        /// code here clears it.
        /// </summary>
        private RecordList2<RecordList2<IExpression>> groupedNodes = new RecordList2<RecordList2<IExpression>>();

        /// <summary>
        /// When false, static roots are not split off and stay in the ordinary root set.
        /// </summary>
        private bool staticRootsEnabled;

        /// <summary>
        /// Table lists keyed by block index; block 0 is the one InitializePlanner and CheckJoinKeys
        /// pass to the planner.
        /// </summary>
        private ConnectionProperties<int, RecordList2<QualifiedName>> tableBlocks = new ConnectionProperties<int, RecordList2<QualifiedName>>();

        private ICompilationContext context;

        /// <summary>
        /// Created once by InitializePlanner; CanFilter, SetFilter, IsPlanned, PlanFor, CountRows,
        /// RefreshTable and the compile path all dereference it.
        /// </summary>
        private SqlQueryPlanner planner;

        /// <summary>
        /// Flat list of column nodes from the allNodes subtrees, then those under leftNodes[0] and
        /// rightNodes[0], rebuilt each time CollectOverrides runs.
        /// </summary>
        private RecordList2<ITypeNode> resultColumns = null;

        /// <summary>
        /// Column node to the name it has after normalization, filled by MapRenamedColumns;
        /// ExpandColumns looks here before building a lookup key.
        /// </summary>
        private ConnectionProperties<ITypeNode, String> renamedColumns = new ConnectionProperties<ITypeNode, String>();

        // pivot virtual columns
        private ItemList2<SqlNode> pivotColumns;

        /// <summary>
        /// Extra items that InitializePlanner appends after the root nodes when it initializes the
        /// planner.
        /// </summary>
        private RecordList2<IEntrySet> extraItems;

        /// <summary>
        /// Execution state per nested SELECT; BindNodes also binds the q() nodes of every
        /// registered state.
        /// </summary>
        private ConnectionProperties<SelectStatement, ExecutionState2> sourceStates = new ConnectionProperties<SelectStatement, ExecutionState2>();

        /// <summary>
        /// maxDepth and limit are only stored and returned by their accessors.
        /// </summary>
        private int maxDepth = 0;
        private int limit = 0;

        /// <summary>
        /// Read from the options by LoadServerFlag and ORed into the plan's flag in BuildPlan, so
        /// when it is true every plan built is flagged.
        /// </summary>
        private bool serverFlag;

        public QueryCompiler(ICompilationContext compilationContext) {
            context = compilationContext;
        }

        /// <summary>
        /// Rebuilds resultColumns from allNodes plus the left and right roots. With
        /// trackDuplicates, it builds lowercase ids from owner name plus column name (owner
        /// "Orders", column "Id" gives "ordersid") for SqlNode-backed columns of the first depth
        /// roots. It then calls tR(true) on columns of later roots whose provider maps to
        /// PivotDefaults.Instance when their id was not seen.
        /// </summary>
        private void CollectOverrides(bool trackDuplicates) {
            RecordList2<ITypeNode> columns = new RecordList2<ITypeNode>();

            // Allocated only when tracking, and every use below sits behind the same flag.
            System.Collections.Generic.HashSet<String> seenIds = trackDuplicates ? new System.Collections.Generic.HashSet<String>() : null;

            int i = 0;

            foreach (IExpression node in allNodes) {
                RecordList2<ITypeNode> nodeColumns = CollectResultColumns(node);
                columns.AddAll(nodeColumns);

                if (trackDuplicates)
                    foreach (ITypeNode column in nodeColumns)
                        if (column.MZ() is SqlNode) {
                            String columnId = column.GetOwner().GetName() + column.GetName();
                            columnId = columnId.ToLower();
                            // Roots are visited in allNodes order, so ids are gathered from the
                            // indexes below depth before the later roots are checked against them.
                            if (i < depth)
                                seenIds.Add(columnId);
                            else if (context.GetTypes().m((IProvider) column.MZ()) == PivotDefaults.Instance)
                                if (!seenIds.Contains(columnId))
                                    column.tR(true); // suppress the original column
                        }
                i++;
            }

            RecordList2<ITypeNode> extraColumns = new RecordList2<ITypeNode>();

            // Only the root at index 0 is walked; CollectResultColumns descends into its subtree,
            // which covers the flattened entries that follow it.
            if (leftNodes.Length() > 0) extraColumns.AddAll(CollectResultColumns(leftNodes.GetAt(0)));

            if (rightNodes.Length() > 0) extraColumns.AddAll(CollectResultColumns(rightNodes.GetAt(0)));

            foreach (ITypeNode column in extraColumns) columns.Add(column);

            // Prepare runs on every literal column other than subquery operators each time this
            // method runs, which is once from GetNodes and again after each BindNodes.
            foreach (ITypeNode column in columns)
                if (column.IsLiteral() && !(column is SubQueryOperatorBase))
                    column.Prepare(context);

            resultColumns = columns;
        }

        public void SetDeferredFlag(bool value) {
            hasErrors = value;
        }

        public bool HasErrors() {
            bool b = hasErrors;
            return b;
        }

        /// <summary>
        /// Must be called before GetNodes, which reads both values while building the cached root
        /// list.
        /// </summary>
        public void SetTableCatalog(OrderedMap<String, ISymbolTable> tableMap, bool staticRoots) {
            tables = tableMap;
            staticRootsEnabled = staticRoots;
        }

        /// <summary>
        /// Flattens the subtrees of the given nodes; function nodes and leaves are kept as they are.
        /// </summary>
        private RecordList2<IExpression> ExpandNodes(RecordList2<IBaseNode> nodes) {
            // Walks depth-first and keeps children in order; a function node is kept whole even
            // when it has children. Example: A with children B (a function) and C, where C has
            // child D, gives [B, D].
            RecordList2<IExpression> columns = new RecordList2<IExpression>();
            foreach (IExpression node in nodes) {
                if (node is IFunctionNode) columns.Add(node);
                else {
                    RecordList2<IBaseNode> children = node.GetSubtree();
                    // A node with a null or empty subtree is a leaf and is kept as it is.
                    if (children == null || children.Length() == 0)
                        columns.Add(node);
                    else
                        columns.AddAll(ExpandNodes(children));
                }
            }

            return columns;
        }

        /// <summary>
        /// Determines if the root of the specified node is a scalar subquery.
        /// </summary>
        private bool IsScalarSubQueryRoot(IExpression node) {
            // Climbs parent links to the topmost expression, so the check is made on the root, not
            // on the node itself.
            for (; node.GetParentExpression() != null; node = node.GetParentExpression()) { }

            return node is ScalarSubQueryOperator;
        }

        private bool IsPivotColumn(String name) {
            // Case-insensitive comparison against l() of each entry; returns false when
            // SetSelectExpressions has not supplied a list.
            if (pivotColumns != null)
                foreach (SqlNode pivotColumn in pivotColumns)
                    if (StringHelper2.EqualsIgnoreCase(name, pivotColumn.l()))
                        return true;
            return false;
        }

        /// <summary>
        /// Binds column nodes under node to the settings of one table, visiting children before the
        /// node. A child's expansion is linked into its parent with Link rather than returned, so
        /// only a "*" column at this node yields a non-null list. Returns null for non-column
        /// nodes, for columns of another table and for ordinary resolved columns. Throws when a
        /// non-leaf column matches nothing.
        /// </summary>
        private RecordList2<ITypeNode> ExpandColumns(bool adjustSettings, bool byTable, ConnectionProperties<String, RecordList2<ConnectionSettings5>> settingsById, ConnectionSettings5[] settings, IExpression node, QualifiedName table, int offset) {
            RecordList2<IBaseNode> children = node.GetSubtree();
            RecordList2<ITypeNode> expanded = null;
            if (children != null) {
                foreach (IBaseNode child in children) {
                    expanded = ExpandColumns(adjustSettings, byTable, settingsById, settings, child, table, offset);
                    if (expanded != null) {
                        foreach (ITypeNode columnImplicit in expanded)
                            node.Link(child, columnImplicit);
                        // Cleared so that a child's expansion is never returned as this node's
                        // result.
                        expanded = null;
                    }
                }
            }

            if (node is ITypeNode column) {
                // Under a scalar subquery root, owner and table are compared by name; elsewhere
                // they are compared by alias.
                bool tableFlag = this.IsScalarSubQueryRoot(node);

                String tn1 = tableFlag ? column.GetOwner().GetName() : column.GetOwner().GetAlias();
                String tn2 = tableFlag ? table.GetName() : table.GetAlias();

                // A column owned by another table is skipped here and gets bound when BindNodes
                // calls again with that table.
                if (!StringHelper2.EqualsIgnoreCase(tn1, tn2))
                    return null;
                
                bool resolved = false;
                if (StringHelper2.EqualsIgnoreCase(column.GetName(), "*")) { // SELECT *
                    expanded = new RecordList2<ITypeNode>();
                    resolved = true;

                    // When option d() is set, settings repeating the same unit name plus display
                    // name are dropped after their first occurrence.
                    bool distinctColumns = GetContext().GetOptions().d();
                    System.Collections.Generic.HashSet<String> columnIds = distinctColumns ? new System.Collections.Generic.HashSet<String>() : null;
 
                    foreach (ConnectionSettings5 setting in settings) {
                        // In byTable mode only settings whose display name equals the table alias
                        // expand the star.
                        if (byTable && !StringHelper2.EqualsIgnoreCase(setting.GetDisplayName(), table.GetAlias())) continue;

                        // Names registered as pivot columns are left out of the star expansion.
                        if (IsPivotColumn(setting.GetUnitName())) continue;

                        if (distinctColumns) {
                            String columnId = setting.GetUnitName() + setting.GetDisplayName();
                            columnId = columnId.ToLower();
                            if (columnIds.Contains(columnId)) continue;
                            columnIds.Add(columnId);
                        }

                        // Each kept setting gets a new node from ke(), and its ordinal is offset
                        // plus the setting id; with offset 10 and id 3, wP receives 13.
                        ITypeNode columnImplicit = column.ke();
                        expanded.Add(columnImplicit);

                        int columnOrd = offset + setting.GetId();
                        columnImplicit.wP(columnOrd, AdjustColumnSettings(adjustSettings, setting, table.GetAlias()));
                    }
                }
                else {
                    ConnectionSettings5 match = null;
                    // Terminal columns first try to match their label against setting unit names,
                    // and the first match wins.
                    if (column.IsTerminal()) {
                        foreach (ConnectionSettings5 setting in settings) {
                            if (StringHelper2.EqualsIgnoreCase(setting.GetUnitName(), column.GetLabel())) {
                                match = setting;
                                break;
                            }
                        }
                    }
                    if (match == null) {
                        // The lookup key is the renamed name when one exists, otherwise the column
                        // name, with "::" and the owner alias added in byTable mode, all
                        // lowercased. Column "Price" owned by alias "o" gives "price::o".
                        String columnName = renamedColumns.ContainsKey(column) ? renamedColumns.j(column) : column.GetName();
                        String columnId = byTable ? columnName + "::" + column.GetOwner().GetAlias() : columnName;
                        columnId = columnId.ToLower();
                        if (settingsById.ContainsKey(columnId)) {
                            RecordList2<ConnectionSettings5> matches = settingsById.j(columnId);
                            // More than one candidate for the key goes to ThrowAmbiguousColumn;
                            // the first candidate is used after that call.
                            if (matches.Length() > 1) {
                                SelectClauseBuilder.ThrowAmbiguousColumn(matches.GetAt(0).GetUnitName(), null);
                            }
                            match = matches.GetAt(0);
                        }
                    }
                    if (match != null) {
                        resolved = true;
                        int columnOrd = offset + match.GetId();
                        column.wP(columnOrd, AdjustColumnSettings(adjustSettings, match, table.GetAlias()));
                    }
                }
                // Unresolved leaf columns pass silently. Others throw with kind-qualified text:
                // kind "dbo" and text "f" give "dbo.f".
                if (!resolved && !column.IsLeaf()) {
                    String tn = node.GetKind();
                    tn = StringHelper2.IsNullOrEmpty(tn) ? node.GetText() : tn + "." + node.GetText();

                    throw new Exception("Column or function '" + tn + "' is not recognized");
                }
            }
            return expanded;
        }

        /// <summary>
        /// Returns settings unchanged when adjust is false or the alias starts with the fixed
        /// prefix checked below. Otherwise it builds an ExtendedSettings copying each field and
        /// putting tableAlias among the copied values. A name/value list goes along only when
        /// InternalTableName resolves to a non-empty value.
        /// </summary>
        private ConnectionSettings5 AdjustColumnSettings(bool adjust, ConnectionSettings5 settings, String tableAlias) {
            bool step1 = adjust;
            if (!step1) return settings;
        
            step1 = tableAlias == null || !tableAlias.StartsWith("mq1234567890");
            if (!step1) return settings;

            String h = settings.ResolveName("InternalTableName");

            // Stays null, so no list is passed, unless InternalTableName has a value.
            RecordList2<String> pCs = null;
            // The list is flattened as name, value pairs, followed by InternalTableName with an
            // empty value. Names [A, B] give [A, valueA, B, valueB, InternalTableName, ""].
            if (h != null && h.Length > 0) {
                pCs = new RecordList2<String>();
                foreach (String param in settings.GetNames()) {
                    pCs.Add(param);
                    pCs.Add(settings.ResolveName(param));
                }

                pCs.Add("InternalTableName");
                pCs.Add("");
            }

            return new ExtendedSettings(settings.GetId(), settings.GetHost(), settings.GetDatabase(), settings.GetUsername(), tableAlias, settings.GetPassword(), settings.GetUnitName(), settings.GetPort(),
                settings.GetTimeout(), settings.GetRetryCount(), settings.GetRetryDelay(), settings.GetPoolSize(), settings.AllowNulls(), settings.IsPooled(), settings.UseCache(), settings.TrackChanges(),
                settings.ForceEncryption(), settings.AllowBatch(), settings.LogQueries(), settings.GetCharset(), settings.GetCollation(), pCs);
        }

        /// <summary>
        /// Splits the result columns by table and fills tableList in the same order as the map. A
        /// source without a parent is one table whose columns are filtered by its alias. Otherwise,
        /// each part of the split takes the columns whose kind StringSlicer.I matches to the part's
        /// alias. A column is moved to the first matching part, and a column no part matches is
        /// dropped.
        /// </summary>
        private ConnectionProperties<QualifiedName, RecordList2<ITypeNode>> MapColumnsToTables(QualifiedName source, RecordList2<QualifiedName> tableList) {
            ConnectionProperties<QualifiedName, RecordList2<ITypeNode>> columnsByTable = new ConnectionProperties<QualifiedName, RecordList2<ITypeNode>>();

            if (!source.HasParent()) {
                RecordList2<ITypeNode> columns = FilterResultColumns(source.GetAlias());
                columnsByTable.I(source, columns);
                tableList.Add(source);
            }
            else {
                RecordList2<ITypeNode> columns = FilterResultColumns(null);
                RecordList2<QualifiedName> parts = SelectClauseBuilder.SplitExpression(source);
                foreach (QualifiedName part in parts) {
                    String tableName = part.GetAlias();

                    RecordList2<ITypeNode> partColumns = new RecordList2<ITypeNode>();

                    columnsByTable.I(part, partColumns);
                    tableList.Add(part);
                    // The index is not advanced after a removal because the next column shifts
                    // into position i.
                    for (int i = 0; i < columns.Length();) {
                        ITypeNode columnImplicit = columns.GetAt(i);
                        if (StringSlicer.I(tableName, columnImplicit.GetKind())) {
                            columns.RemoveAt(i);
                            partColumns.Add(columnImplicit);
                        }
                        else
                            i++;
                    }
                }
            }
            return columnsByTable;
        }

        /// <summary>
        /// Replaces each node in nodes with its expansion for every table, in place. With [a, *,
        /// b], where * expands to three columns, the list becomes [a, c1, c2, c3, b], and both
        /// index and depth grow by 2. An empty expansion gives added = -1, so index steps back onto
        /// the node that shifted into place.
        /// </summary>
        private void BindNodes(RecordList2<IExpression> nodes, bool adjustSettings, bool byTable, RecordList2<QualifiedName> tableList,
            ConnectionProperties<String, RecordList2<ConnectionSettings5>> settingsById, ConnectionSettings5[] settings, int offset) {
            for (int index = 0; index < nodes.Length(); index++) {
                IExpression node = nodes.GetAt(index);
                foreach (QualifiedName table in tableList) {
                    RecordList2<ITypeNode> expanded = ExpandColumns(adjustSettings, byTable, settingsById, settings, node, table, offset);
                    if (expanded == null) continue;

                    nodes.RemoveAt(index);
                    int position = index;
                    foreach (ITypeNode column in expanded)
                        nodes.InsertAt(position++, column);

                    int added = expanded.Length() - 1;
                    index += added;
                    depth += added;
                }
            }

            // The left and right roots and registered source nodes are bound too, but their
            // returned lists are discarded, so a "*" there only links its children.
            foreach (QualifiedName table in tableList) {
                if (leftNodes.Length() > 0)
                    ExpandColumns(adjustSettings, byTable, settingsById, settings, leftNodes.GetAt(0), table, offset);

                if (rightNodes.Length() > 0)
                    ExpandColumns(adjustSettings, byTable, settingsById, settings, rightNodes.GetAt(0), table, offset);

                foreach (ExecutionState2 state in sourceStates.Values)
                    foreach (IBaseNode source in state.q())
                        ExpandColumns(adjustSettings, byTable, settingsById, settings, source, table, offset);
            }

            // resultColumns is rebuilt after binding without the pivot override tracking.
            CollectOverrides(false);
        }

        /// <summary>
        /// Calls Reset on every cached node but keeps the lists, so GetNodes still returns the same
        /// allNodes afterwards.
        /// </summary>
        public void ReleaseNodes() {
            if (allNodes != null)
                foreach (IExpression node in allNodes)
                    node.Reset();

            if (leftNodes != null)
                foreach (IExpression node in leftNodes)
                    node.Reset();

            if (rightNodes != null)
                foreach (IExpression node in rightNodes)
                    node.Reset();
        }

        /// <summary>
        /// GetNodes builds the cached list if needed, and BindNodes then changes that same list in
        /// place.
        /// </summary>
        public void ProcessNodes(bool adjustSettings, bool byTable, RecordList2<QualifiedName> tableList, ConnectionProperties<String, RecordList2<ConnectionSettings5>> settingsById,
            ConnectionSettings5[] settings, int offset) {
            BindNodes(GetNodes(), adjustSettings, byTable, tableList, settingsById, settings, offset);
        }

        public ICompilationContext GetContext() {
            ICompilationContext a = context;
            return a;
        }

        /// <summary>
        /// The option is read once; later changes to options are not seen until this is called
        /// again.
        /// </summary>
        public void LoadServerFlag() {
            serverFlag = GetContext().GetOptions().oo();
        }

        /// <summary>
        /// Collects the column nodes of the given node and of its whole subtree.
        /// </summary>
        public static RecordList2<ITypeNode> CollectResultColumns(IExpression node) {
            // Children are added before the node itself, post-order: column X with child column Y
            // gives [Y, X].
            RecordList2<ITypeNode> columns = new RecordList2<ITypeNode>();
            RecordList2<IBaseNode> children = node.GetSubtree();
            if (children != null)
                foreach (IBaseNode child in children)
                    columns.AddAll(CollectResultColumns(child));
            if (node is ITypeNode) columns.Add((ITypeNode)node);
            return columns;
        }

        /// <summary>
        /// Joins catalog, schema and name with dots between the parts that are present, each
        /// written through NodeBase.K. Schema "dbo", name "T" and alias "t" yield dbo.T AS t, as
        /// formatted by K.
        /// </summary>
        private SqlBuilder AppendTableReference(SqlBuilder builder, QualifiedName table) {
            bool g = false;
            if (table.GetCatalog() != null) {
                builder = NodeBase.K(builder, table.GetCatalog());
                g = true;
            }
            if (table.GetSchema() != null) {
                if (g) builder.NM(".");
                builder = NodeBase.K(builder, table.GetSchema());
                g = true;
            }
            if (table.GetName() != null) {
                if (g) builder.NM(".");
                builder = NodeBase.K(builder, table.GetName());
            }
            String b = table.GetAlias();
            if (!StringHelper2.IsNullOrEmpty(b)) {
                builder.NM(" AS ");
                builder = NodeBase.K(builder, b);
            }
            // The ordering text from the formatter is appended directly, with no separator added
            // here.
            CsvDialect ordering = table.GetOrdering();
            if (ordering != null) {
                IdentifierFormatter formatter = IdentifierFormatter.I();
                builder.NM(formatter.Ac(ordering));
            }
            return builder;
        }

        /// <summary>
        /// Holds the parsed statements, the flag and the planner offset that CompileSelect returns;
        /// the fields are only read after construction.
        /// </summary>
        private class PlanResult : IChunkList {
            private ParsedStatement[] commands;
            private bool flag;
            private int offset;

            public PlanResult(ParsedStatement[] commandList, bool cacheable, int startOffset) {
                commands = commandList;
                flag = cacheable;
                offset = startOffset;
            }

            public ParsedStatement[] GetCommands() {
                ParsedStatement[] a = commands;
                return a;
            }

            public bool GetFlag() {
                bool b = flag;
                return b;
            }

            public int GetOffset() {
                int b = offset;
                return b;
            }
        }

        /// <summary>
        /// Asks the planner for one string per statement and appends each, after a space, to the
        /// SELECT text before parsing it. "SELECT a FROM T" and "WHERE x = 1" give "SELECT a FROM T
        /// WHERE x = 1". The returned flag is the planner's cacheable result ORed with serverFlag.
        /// </summary>
        private PlanResult BuildPlan(SqlBuilder select, RecordList2<QualifiedName> tableList, String rawClause, bool paged, IDatabaseEx database) {
            SqlQueryPlanner.PlannedQuery plannedQuery = planner.BuildPagedStatements(GetNodes(), tableList, rawClause, paged);

            String[] temporaryTableNames = plannedQuery.GetStatements();

            ParsedStatement[] cursors = new ParsedStatement[temporaryTableNames.Length];
            int j = 0;
            foreach (String temporaryTableName in temporaryTableNames) {
                // A fresh builder for each string keeps earlier suffixes out of later statements.
                SqlBuilder k = new SqlBuilder(select.ToString());
                k.NM(" ").NM(temporaryTableName);

                ParsedStatement cursorSpecification = ParsedStatement.ParseSingle(k.ToString());

                // Parameters are bound only when handles exist and E() on them is positive.
                if (context.GetHandles() != null && context.GetHandles().E() > 0)
                    ConnectionHelper.BindParameters(cursorSpecification, context.GetHandles(), database.GetTypeInfo());

                // Each such statement clears and refills renamedColumns, so the map holds whatever
                // the last one produced.
                if (cursorSpecification.GetNode().GX() != null) MapRenamedColumns(database, cursorSpecification); // group by processing

                cursors[j] = cursorSpecification;
                j++;
            }

            PlanResult result = new PlanResult(cursors, plannedQuery.IsCacheable() || serverFlag, plannedQuery.GetOffset());
            return result;
        }

        /// <summary>
        /// Compares the select items before and after NormalizeAndLog by position. Where an item's
        /// l() changed, result columns with the original name and the same owner alias as the
        /// item's Gk() are mapped to the new name. The loop runs over the count of the original
        /// list.
        /// </summary>
        private void MapRenamedColumns(IDatabaseEx database, ParsedStatement statement) {
            renamedColumns.Clear();
            // Cloned before the call so the comparison sees the items as they were before
            // normalization.
            ItemList2<SqlNode> originalColumns = (ItemList2<SqlNode>) statement.AsSelect().Ga().Clone2();
            ParsedStatement.NormalizeAndLog(statement, database, database.GetRowReader());
            ItemList2<SqlNode> modifiedColumns = (ItemList2<SqlNode>) statement.AsSelect().Ga().Clone2();

            for (int i = 0; i < originalColumns.GetCount(); i++) {
                SqlNode columnExternal = originalColumns.GetAt(i);
                SqlNode columnInternal = modifiedColumns.GetAt(i);
                if (!StringHelper2.EqualsIgnoreCase(columnExternal.l(), columnInternal.l()))
                    foreach (ITypeNode columnImplicit in resultColumns) {
                        if (StringHelper2.EqualsIgnoreCase(columnImplicit.GetName(), columnExternal.l())) {
                            // Items without a Gk() value cannot be tied to an owner and are
                            // skipped.
                            if (columnExternal.Gk() is null)
                                continue;
                            // A column without an owner is compared as the empty alias.
                            String columnTableName = columnImplicit.GetOwner() == null ? "" : columnImplicit.GetOwner().GetAlias();
                            if (StringHelper2.EqualsIgnoreCase(columnTableName, columnExternal.Gk().GetAlias()))
                                renamedColumns.I(columnImplicit, columnInternal.l());
                        }
                    }
            }
        }

        /// <summary>
        /// Writes SELECT [DISTINCT], then the items of each table in tableList order, then any
        /// pivot call and the FROM clause. A table with no columns, or with a "*" among them, gets
        /// a wildcard. When no table has columns and the planner has no filter for source, the
        /// wildcard is swapped for the columns GetPivotColumns returns. Explicit columns are
        /// written through Rewrite.
        /// </summary>
        private SqlBuilder BuildSelect(QualifiedName source, RecordList2<QualifiedName> tableList, ConnectionProperties<QualifiedName, RecordList2<ITypeNode>> columnsByTable, bool distinct, IDatabaseEx database) {
            SqlBuilder b = new SqlBuilder();
            b.NM("SELECT ");
            if (distinct) b.NM("DISTINCT ");

            // True only when every table's column list is empty.
            bool noColumns = true;
            foreach (QualifiedName table in tableList)
                if (columnsByTable.j(table).Length() > 0) {
                    noColumns = false;
                    break;
                }

            bool comma = false;

            foreach (QualifiedName table in tableList) {
                RecordList2<ITypeNode> ns = columnsByTable.j(table);
                // columnRequired marks a table with no columns; step3 marks a "*" label among its
                // columns.
                bool columnRequired = ns.Length() == 0;

                bool ss = false, step3 = false;
                foreach (ITypeNode n in ns) {
                    step3 = step3 || StringHelper2.EqualsIgnoreCase(n.GetLabel(), "*");
                    ss = ss || n.IsLeaf() || n.IsTerminal();
                }

                // With option d() set, a table that has columns never uses the wildcard path.
                if (GetContext().GetOptions().d() && ns.Length() > 0)
                    step3 = false;

                if (columnRequired || step3) {
                    IdentifierFormatter formatter = IdentifierFormatter.I();
                    ItemList2<SqlNode> selectItems = new ItemList2<SqlNode>();
                    // The wildcard is qualified by the table only when F() on the map is positive.
                    if (ns.Length() > 0 || noColumns) selectItems.Add(new WildcardSource(columnsByTable.F() > 0 ? table : null));

                    if (noColumns && ns.Length() == 0 && !CanFilter(source)) {
                        ItemList2<SqlNode> pivotItems = GetPivotColumns(database, table);
                        if (pivotItems != null) {
                            selectItems.Clear();
                            selectItems.AddRange(pivotItems);
                        }
                    }

                    if (selectItems.GetCount() > 0) {
                        if (comma) b.NM(", ");
                        b.NM(formatter.AV(selectItems));
                        comma = true;
                    }
                    // Once the first wildcard is emitted, later tables with no columns add
                    // nothing: for tables A and B without columns, only A gets "*".
                    noColumns = false;
                }
                // When a star is present, only leaf or terminal columns are written after the
                // wildcard; [*, x] with a leaf x gives the wildcard and then x.
                if (!step3 || ss) {
                    foreach (ITypeNode n in ns) {
                        if (step3 && !(n.IsLeaf() || n.IsTerminal())) continue;
                        b = n.Rewrite(comma ? b.NM(", ") : b);
                        comma = true;
                    }
                }
                if (table.GetHint() != null) {
                    QueryDescriptor chg = table.GetHint();
                    ItemList2<Expression> arguments = new ItemList2<Expression>();
                    arguments.Add(chg.GetHead());
                    // Statement kind 1 also passes the tail; kind 0 is written with the PIVOT name
                    // below and kind 1 with UNPIVOT.
                    if ((int)chg.GetStatement() == 1)
                        arguments.Add(chg.GetTail());
                    foreach (Expression val in chg.GetArguments())
                        if (val is SqlNode)
                            arguments.Add(this.Requalify((SqlNode) val, table));

                    String temporaryFunctionName = (int)chg.GetStatement() == 0 ? "_@@@PIVOT@@@_" : "_@@@UNPIVOT@@@_";
                    String tn = table.GetAlias();

                    FunctionCall a1 = StringHelper2.IsNullOrEmpty(tn)
                        ? new FunctionCall(temporaryFunctionName, arguments)
                        : new FunctionCall(temporaryFunctionName, tn, arguments);
                    ItemList2<SqlNode> pivotCall = new ItemList2<SqlNode>();
                    pivotCall.Add(a1);

                    b.NM(", ").NM(IdentifierFormatter.I().AV(pivotCall));
                }
            }

            // The final else belongs to the nearest if, HasOptions. A hash-prefixed source name
            // therefore gets no FROM at all. Otherwise the FROM comes from the parent, the
            // options, or AppendTableReference, checked in that order.
            if (!SqlTypeMapper.IsHashPrefixed(source.GetName()))
                if (source.HasParent())
                    b.NM(" FROM " + IdentifierFormatter.I().Al(source.GetParent()));
                else if (source.HasOptions())
                    b.NM(" FROM " + IdentifierFormatter.I().AE(source.GetOptions()));

            else
                b = AppendTableReference(b.NM(" FROM "), source);

            return b;
        }

        /// <summary>
        /// Column settings come from DummyRowSet for hash-prefixed names and from
        /// database.GetIndexes otherwise. There are three tiers: every setting where AllowBatch is
        /// true; else the first setting whose IsPseudoColumn value is not "true"; else the first
        /// setting. Each column is named from GetPassword() and marked by MarkImplicit.
        /// </summary>
        public static ItemList2<SqlNode> GetPivotColumns(IDatabaseEx database, QualifiedName table) {
            ConnectionSettings5[] settingsArray = SqlTypeMapper.IsHashPrefixed(table.GetName()) ? DummyRowSet.CreateDefault().GetColumns() : database.GetIndexes(table.GetCatalog(), table.GetSchema(), table.GetName());

            // An empty settings array gives null, which BuildSelect treats as "keep the wildcard".
            if (settingsArray.Length == 0) return null;

            ItemList2<SqlNode> columns = new ItemList2<SqlNode>();

            foreach (ConnectionSettings5 settings in settingsArray) 
                if (settings.AllowBatch())
                    columns.Add(MarkImplicit(new ColumnExpression(table, settings.GetPassword()), settings));
 

            if (columns.GetCount() == 0)
                foreach (ConnectionSettings5 settings in settingsArray)
                    if (!StringHelper2.EqualsIgnoreCase(settings.ResolveName("IsPseudoColumn"), "true")) {
                        columns.Add(MarkImplicit(new ColumnExpression(table, settings.GetPassword()), settings));
                        break;
                    }

            if (columns.GetCount() == 0)
                columns.Add(MarkImplicit(new ColumnExpression(table, settingsArray[0].GetPassword()), settingsArray[0]));

            return columns;
        }

        /// <summary>
        /// Attaches a copy of the settings whose options add ImplicitItemName = "yes" to the
        /// column, then returns the same column.
        /// </summary>
        private static SqlNode MarkImplicit(ColumnExpression column, ConnectionSettings5 settings) {
            ConnectionProperties<String, String> map = new ConnectionProperties<String, String>();
            map.I(ImplicitItemName, "yes");

            column.U(new ColumnSourceHolder(ConnectionSettings5.CopyWithOptions(settings, map)));
            return column;
        }

        /// <summary>
        /// Passes the planner a one-table list with false as the third argument, using the cached
        /// nodes.
        /// </summary>
        public void RefreshTable(QualifiedName table) {
            RecordList2<QualifiedName> tableList = new RecordList2<QualifiedName>();
            tableList.Add(table);
            planner.BuildTextFilters(GetNodes(), tableList, false);
        }

        /// <summary>
        /// Returns the cached list after the first call. Each symbol is climbed to its root. The
        /// last assignment root found becomes the source of leftNodes, and the last static
        /// non-nullable root becomes the source of rightNodes when enabled. Other roots are
        /// deduplicated, sorted by priority, counted into depth and cached before CollectOverrides
        /// and RegisterNodes run.
        /// </summary>
        public RecordList2<IExpression> GetNodes() {
            if (allNodes != null) return allNodes;

            IExpression assignmentRoot = null;
            IExpression staticRoot = null;

            System.Collections.Generic.HashSet<IExpression> sealedNodes = null;
            System.Collections.Generic.HashSet<IExpression> rootNodes = new System.Collections.Generic.HashSet<IExpression>();

            foreach (ISymbolTable table in tables.Values)
                foreach (IExpression symbol in table.GetSymbols()) {
                    // climb to the root, collecting sealed nodes below unsealed parents
                    IExpression root = symbol;
                    // A node is collected when it is sealed and its parent is not. In the chain
                    // leaf (sealed), p (sealed), q (unsealed), root, only p is added.
                    for (; root.GetParentExpression() != null; root = root.GetParentExpression())
                        if (root.IsSealedExpression() && !root.GetParentExpression().IsSealedExpression()) {
                            if (sealedNodes == null) sealedNodes = new System.Collections.Generic.HashSet<IExpression>();
                            sealedNodes.Add(root);
                        }

                    // An assignment or qualifying static root is kept out of rootNodes, and only
                    // the last one found of each survives.
                    if (root.IsAssignment()) assignmentRoot = root;
                    else if (staticRootsEnabled && root.IsStatic() && !root.IsNullable()) staticRoot = root;
                    else {
                        // The climb stops before testing the root itself, so a sealed root is
                        // added here.
                        if (root.IsSealedExpression()) {
                            if (sealedNodes == null) sealedNodes = new System.Collections.Generic.HashSet<IExpression>();
                            sealedNodes.Add(root);
                        }
                        // A root reached from several symbols is kept once.
                        if (rootNodes.Contains(root)) continue;
                        rootNodes.Add(root);
                    }
                }

            if (assignmentRoot != null) {
                leftNodes = this.ExpandNodes(assignmentRoot.GetSubtree());
                leftNodes.Insert(0, assignmentRoot);
            }

            if (staticRoot != null) {
                rightNodes = this.ExpandNodes(staticRoot.GetSubtree());
                rightNodes.Insert(0, staticRoot);
            }

            if (sealedNodes != null) {
                RecordList2<IExpression> sealedList = new RecordList2<IExpression>();
                foreach (IExpression node in sealedNodes)
                    sealedList.Add(node);

                // Hash set order is unspecified, so the list is sorted by priority; Array.Sort is
                // not stable, so equal priorities may come out in either order.
                IExpression[] sealedArray = sealedList.ToTypedArray(typeof(IExpression));
                Array.Sort(sealedArray, new NodeOrderComparer());

                foreach (IExpression node in sealedArray) {
                    RecordList2<IExpression> inputs = this.ExpandNodes(node.GetSubtree());
                    // Each sealed node is cast to INodeMatcher, so it must implement that
                    // interface.
                    inputs = ((INodeMatcher) node).CollectInputs(inputs);
                    groupedNodes.Add(inputs);
                }
            }

            RecordList2<IExpression> rootList = new RecordList2<IExpression>();
            foreach (IExpression node in rootNodes)
                rootList.Add(node);

            IExpression[] sortedRoots = rootList.ToTypedArray(typeof(IExpression));
            Array.Sort(sortedRoots, new NodeOrderComparer());
            // Counts only roots that are not nullable, static or constant; BindNodes adjusts this
            // count later.
            depth = 0;
            foreach (IExpression node in sortedRoots) {
                if (node.IsNullable() || node.IsStatic() || node.IsConstant())
                    continue;
                
                depth++;

            }

            rootList.Clear();
            rootList.AddAll(sortedRoots);
            // The cache is set before CollectOverrides, which iterates allNodes.
            allNodes = rootList;

            CollectOverrides(true);
            // The sorted list is also handed to the execution state from the context, when one
            // exists.
            this.RegisterNodes(rootList);
            return rootList;
        }

        public int GetDepth() {
            int c = this.depth;
            return c;
        }

        public int GetMaxDepth() {
            int a = maxDepth;
            return a;
        }

        public void SetMaxDepth(int value) {
            maxDepth = value;
        }

        public int GetLimit() {
            int l = this.limit;
            return l;
        }

        public void SetLimit(int value) {
            limit = value;
        }

        public RecordList2<IExpression> GetLeftNodes() {
            RecordList2<IExpression> a = leftNodes;
            return a;
        }

        public RecordList2<IExpression> GetRightNodes() {
            RecordList2<IExpression> a = rightNodes;
             
            return a;
        }

        public RecordList2<RecordList2<IExpression>> GetGroupedNodes() {
            RecordList2<RecordList2<IExpression>> a = groupedNodes;
            return a;
        }

        /// <summary>
        /// Returns the list stored under index by SetTableRefs, read through j().
        /// </summary>
        public RecordList2<QualifiedName> GetBlock(int index) {
            RecordList2<QualifiedName> block = tableBlocks.j(index);
            return block;
        }

        /// <summary>
        /// Block 0 must be set before InitializePlanner, which reads it.
        /// </summary>
        public void SetTableRefs(int index, RecordList2<QualifiedName> tableList) {
            if (tableBlocks == null)
                tableBlocks = new ConnectionProperties<int, RecordList2<QualifiedName>>();
            tableBlocks.I(index, tableList);
        }

        /// <summary>
        /// Only the first call has effect. Extra items go into a copy after the roots, leaving
        /// allNodes unchanged. Validation and CheckJoinKeys follow, so a join-key hint aborts
        /// initialization with an exception after planner has been assigned.
        /// </summary>
        public void InitializePlanner(int first, int second) {
            if (planner is null) {
                planner = new SqlQueryPlanner(first, second, context);
                if (extraItems != null) {
                    RecordList2<IExpression> nodes = new RecordList2<IExpression>();
                    foreach (IExpression columnImplicit in GetNodes())
                        nodes.Add(columnImplicit);
                    foreach (IEntrySet item in extraItems)
                        nodes.Add(item);
                    
                    planner.Initialize(nodes, tableBlocks.j(0), null);
                }
                else planner.Initialize(GetNodes(), tableBlocks.j(0), null);

                planner.ValidateJoinPlan(this.GetBlock(0), GetNodes());
                CheckJoinKeys();
            }
        }

        private void RegisterNodes(RecordList2<IExpression> nodes) {
            ExecutionState2 b = context.GetContext();
            if (b != null) b.j(nodes);
        }

        private void CheckJoinKeys() {
            JoinKeyPair keys = planner.TryGetCursorHint(this.GetBlock(0), GetNodes());
            // A non-null pair throws a QueryRewriteException of kind 0 carrying the keys.
            if (keys != null)
                throw new QueryRewriteException((QueryRewriteException.ErrorKind) 0, keys);
        }

        /// <summary>
        /// CanFilter, SetFilter, IsPlanned and PlanFor forward to the planner, so InitializePlanner
        /// must come first.
        /// </summary>
        public bool CanFilter(QualifiedName table) {
            bool b = planner.HasFilter(table);
            return b;
        }

        public void SetFilter(QualifiedName table, String filter) {
            planner.SetRawClause(table, filter);
        }

        public bool IsPlanned(QualifiedName table) {
            bool b = planner.RemoveRawClause(table);
            return b;
        }

        public IntervalSet PlanFor(QualifiedName table, int index) {
            IntervalSet b = planner.GetPlan(table, index, null);
            return b;
        }

        /// <summary>
        /// When source is a native query call and option l() is set, the one primary item must
        /// carry a value of kind 2. Its formatted text becomes a single raw statement with flag
        /// false and offset -1. Otherwise columns are mapped to tables, the SELECT is built, and
        /// the planner's raw clause for source goes to BuildPlan.
        /// </summary>
        public IChunkList CompileSelect(bool distinct, bool paged, QualifiedName source) {
            if (SelectClauseBuilder.IsNativeQueryCall(source) && GetContext().GetOptions().l()) {
                AliasedItems options = source.GetOptions();
                ItemList2<Expression> items = options.GetPrimaryItems();
                // Zero items or more than one item is rejected before any text is built.
                if (items == null || items.GetCount() != 1)
                    throw new Exception("The native query cannot be spotted from the SELECT statement with table-valued function");
                SqlBuilder b = new SqlBuilder();
                SqlValue a1 = items.GetAt(0).GM();
                if (a1 == null || a1.GetKind() != (LiteralKind) 2)
                    throw new Exception("Cannot extract the native query");
                b.NM(a1.FormatOrDefault("Unknown native query"));

                String b1 = b.ToString();
                RawStatement bZ = new RawStatement(new TokenStream(b1), null);

                return new PlanResult(new ParsedStatement[] {new ParsedStatement(b1, bZ, (CommandKind) 0)}, false, -1);
            }
            // Filled by MapColumnsToTables and then shared by BuildSelect and BuildPlan, so all
            // three see the tables in the same order.
            RecordList2<QualifiedName> tableList = new RecordList2<QualifiedName>();

            ConnectionProperties<QualifiedName, RecordList2<ITypeNode>> columnsByTable = MapColumnsToTables(source, tableList);

            IDatabaseEx database = GetContext().GetLogger();

            SqlBuilder select = BuildSelect(source, tableList, columnsByTable, distinct, database);

            return BuildPlan(select, tableList, planner.GetRawClause(source), paged, database);
        }

        /// <summary>
        /// Rebinds a column expression to table: a wildcard becomes a new wildcard for table, and
        /// other columns keep q(), l(), GL() and m(). Any other node is returned unchanged.
        /// </summary>
        private Expression Requalify(SqlNode node, QualifiedName table) {
            if (node is ColumnExpression) {
                if (node is WildcardSource)
                    node = new WildcardSource(table);
                else
                    node = new ColumnExpression(table, node.q(), node.l(), node.GL(), node.m());
            }
            return node;
        }

        /// <summary>
        /// With a null alias, takes every column that is not an AliasedOperator; otherwise takes
        /// columns whose owner alias matches. Duplicates are dropped by an upper-cased key of name,
        /// "-&gt;" owner alias when unfiltered, and "-&gt;" label for terminals. Name "id", owner
        /// "o" and label "x" give "ID-&gt;O-&gt;X".
        /// </summary>
        public RecordList2<ITypeNode> FilterResultColumns(String tableAlias) {
            // Called for its side effect of building allNodes and resultColumns.
            GetNodes();
            
            System.Collections.Generic.HashSet<String> distinctCheck = new System.Collections.Generic.HashSet<String>();
            RecordList2<ITypeNode> columnsImplicit = new RecordList2<ITypeNode>();

            foreach (ITypeNode column in resultColumns) {
                Assertions.q(!(column.GetOwner() is null));
                // && binds tighter than ||, so the AliasedOperator test applies only in the
                // null-alias branch.
                if (tableAlias == null && !(column is AliasedOperator) || StringHelper2.EqualsIgnoreCase(column.GetOwner().GetAlias(), tableAlias)) {
                    if (column.IsLeaf()) {
                        // Leaf constants are skipped unless they are also assignments, which throw
                        // below.
                        if (column.IsConstant() && !column.IsAssignment()) continue;
                        if (column.IsReturn() || column.IsSimple() || column.IsStatic() || column.IsNullable() || column.IsAssignment())
                            throw new Exception("Query cannot be executed since there are no results for server function or pseudo-column value: " + column.GetText());
                    }
                    String dstKey = column.GetName();
                    if (dstKey != null) {
                        String ownerAlias = column.GetOwner().GetAlias();
                        if (tableAlias is null && ownerAlias != null) dstKey = dstKey + "->" + ownerAlias;
                        dstKey = dstKey.ToUpper();
                    }
                    if (column.IsTerminal()) {
                        String label = column.GetLabel();
                        if (label != null) {
                            label = label.ToUpper();
                            if (dstKey != null)
                                dstKey = dstKey + "->" + label;
                            else
                                dstKey = label;
                        }
                    }
                    // A column with neither name nor label gets a null key, and the set keeps the
                    // first such column.
                    if (!distinctCheck.Contains(dstKey)) {
                        distinctCheck.Add(dstKey);
                        columnsImplicit.Add(column);
                    }
                }
            }

            return columnsImplicit;
        }
        
        /// <summary>
        /// Modifies SELECT statement to process the pivot clause.  
        /// </summary>
        /// <param name="statement">select statement</param>
        /// <param name="view">table carrying the pivot clause</param>
        /// <param name="mandatoryFunctionNames">columns that must be kept in the select list</param>
        /// <returns>modified select statement</returns>
        public SelectStatement ApplyPivot(SelectStatement statement, QualifiedName view, String[] mandatoryFunctionNames) {
            // Returns null unless the view has a hint and statement is a DerivedTable. It prepends
            // mandatory columns that the pivot does not already consume, then filters the select
            // list. For kind 0 it nests two derived tables, an inner projection and an outer
            // aggregation, as the new source. The result is wrapped in an AliasScope of mode 2.
            QueryDescriptor chg = view.GetHint();
            if (chg is null || statement is null || !(statement is DerivedTable)) return null;

            // A null or empty alias becomes "", and the new columns and nested queries are aliased
            // with it.
            String tableName = StringHelper2.IsNullOrEmpty(view.GetAlias())? "" : view.GetAlias();

            // Kind 0 requires the head to be a FunctionCall naming an aggregate.
            if (chg.GetStatement() == 0 && !(chg.GetHead() is FunctionCall && SelectClauseBuilder.IsAggregateFunction(chg.GetHead().q()))) throw new Exception("Wrong pivot column specified.");

            ItemList2<SqlNode> columnsInternal = new ItemList2<SqlNode>();
            if (mandatoryFunctionNames != null) {
                // Kind 1 compares against the SqlNode arguments; kind 0 compares against every
                // column argument of the aggregate head, collected recursively.
                ItemList2<SqlNode> chgColumnsExternal = (int)chg.GetStatement() == 1 ? CollectNodes(chg.GetArguments()) : CollectAggregateArguments(chg.GetHead(), null);
                foreach (String functionName in mandatoryFunctionNames) {
                    // pivot function may itself be mandatory
                    if (chg.GetStatement() == 0 && StringHelper2.EqualsIgnoreCase(functionName, chg.GetTail().q())) continue;

                    bool found = false;
                    foreach (SqlNode chgColumnsExternal1 in chgColumnsExternal)
                        if (StringHelper2.EqualsIgnoreCase(functionName, chgColumnsExternal1.q())) {
                            found = true;
                            break;
                        }

                    
                    // Names not consumed by the pivot become plain columns of the alias, named
                    // after themselves.
                    if (!found) {
                        QualifiedName src = QualifiedName.Begin(tableName).U();
                        columnsInternal.Add(new ColumnExpression(src, functionName, functionName));
                    }
                }
            }

            // Kind 0 drops items named like a hint argument or a mandatory column; kind 1 drops
            // items named like the tail or head. Wildcards and "*" are always dropped.
            ItemList2<SqlNode> unpivotColumns = chg.GetStatement() == 0 ? CollectNodes(chg.GetArguments()) : null;
            ItemList2<SqlNode> step5 = new ItemList2<SqlNode>();
            foreach (SqlNode columnExternal in statement.Ga()) {
                if (columnExternal is WildcardSource || StringHelper2.EqualsIgnoreCase(columnExternal.q(), "*")) continue;
               
                if (unpivotColumns != null) {
                    bool step5a = false;
                    foreach (SqlNode chgColumn in unpivotColumns)
                        if (HaveSameName(columnExternal, chgColumn)) {
                            step5a = true;
                            break;
                        }

                    foreach (SqlNode mandatoryFunctionColumn in columnsInternal)
                        if (HaveSameName(columnExternal, mandatoryFunctionColumn)) {
                            step5a = true;
                            break;
                        }
                    if (step5a) continue;
                    step5.Add(columnExternal);
                }
                else {
                    if (HaveSameName(columnExternal, chg.GetTail()) || HaveSameName(columnExternal, chg.GetHead())) continue;
                    step5.Add(columnExternal);
                }
            }

            // Walking backwards with InsertAt(0) keeps the mandatory columns in their original
            // order: [m1, m2] before [x] gives [m1, m2, x].
            for (int i = columnsInternal.GetCount() - 1; i >= 0; i--)
                step5.InsertAt(0, columnsInternal.GetAt(i));

            statement.ac(step5);

            // Copy of the view with its name parts, alias, condition, parent, source, options and
            // ordering, and l(null).
            QualifiedName selectedTableImplicit = QualifiedName.BeginWithParts(view.GetCatalog(), view.GetSchema(), view.GetName()).U(tableName).o(view.GetCondition())
                .E(view.GetParent()).H(view.GetSource()).r(view.GetOptions()).F(view.GetOrdering()).l(null).U();

            if (chg.GetStatement() == 0) {
                ItemList2<SqlNode> resultColumn = new ItemList2<SqlNode>();

                ItemList2<Expression> argumentColumn = new ItemList2<Expression>();
                // Every item but the last goes into the inner query. resultColumn keeps their
                // order and argumentColumn receives them reversed: [a, b, p] gives [a, b] and [b,
                // a].
                for (int i = step5.GetCount() - 2; i >= 0; i--) {
                    SqlNode xColumn = step5.GetAt(i);
                    resultColumn.InsertAt(0, xColumn);
                    argumentColumn.Add(xColumn);
                }

                argumentColumn.Add(chg.GetTail());
                resultColumn.Add(chg.GetTail());
                resultColumn.Add(chg.GetHead());

                // The inner query selects the kept columns, tail and head from the copied view,
                // then becomes the source of the outer query.
                DerivedTable a1 = new DerivedTable(((ColumnSchemaRow) statement).d());
                a1.ac(resultColumn);
                a1.yu(selectedTableImplicit);
                a1.j(argumentColumn, false);
                selectedTableImplicit = QualifiedName.BeginNestedQuery(a1).U(tableName).tV();

                // add project expressions to SELECT kernel
                ItemList2<SqlNode> select = new ItemList2<SqlNode>();
                ItemList2<Expression> query = new ItemList2<Expression>();

                // The outer query projects Gh() of the same items, still excluding the last one.
                for (int i = 0; i < step5.GetCount() - 1; i++) {
                    SqlNode xColumn = (SqlNode) (step5.GetAt(i)).Gh();
                    select.Add(xColumn);
                    query.Add(xColumn);
                }

                String temporaryFunctionName = "_@@@PIVOT_AGGREGATION@@@_";
                // A count head switches to the count-specific function name.
                bool isCount = StringHelper2.EqualsIgnoreCase(chg.GetHead().q(), AggregateFunction3.CountName);
                String functionName = isCount ? "_@@@PIVOT_COUNT_AGGREGATION@@@_" : "_@@@PIVOT_AGGREGATION@@@_";
                ItemList2<Expression> step10b = new ItemList2<Expression>();
                String argumentName = chg.GetHead().l();
                step10b.Add(chg.GetTail());
                step10b.Add(new ColumnExpression(argumentName));
                // Row value of the tail and a column named after the head's l(), passed to the
                // aggregation function call.
                FunctionCall step10c = new FunctionCall(RowValueExpr.KindName, step10b);

                ItemList2<Expression> step10d = new ItemList2<Expression>();
                step10d.Add(step10c);
                FunctionCall step10e = new FunctionCall(temporaryFunctionName, functionName, step10d);

                select.Add(step10e);

                DerivedTable a2 = new DerivedTable(((ColumnSchemaRow) statement).d());
                a2.ac(select);
                a2.yu(selectedTableImplicit);
                a2.j(query, false);
                a2 = new AliasScope(a2, false, (AliasScope.AliasMode) 2);
                selectedTableImplicit = QualifiedName.BeginNestedQuery(a2).U(tableName).tV();

                // The last item of the filtered list is cast to FunctionCall, and its first
                // argument is replaced by a column named after the chosen aggregation function.
                ItemList2<Expression> step13 = ((FunctionCall) step5.GetAt(step5.GetCount() - 1)).GP();
                step13.SetAt(0, new ColumnExpression(functionName));
            } 
            // Kind 0 points statement at the outer nested query; kind 1 points it at the copied
            // view.
            statement.yu(selectedTableImplicit);

            return new AliasScope((DerivedTable) statement, false, (AliasScope.AliasMode) 2);
        }

        /// <summary>
        /// Keeps only the SqlNode entries, in order.
        /// </summary>
        private ItemList2<SqlNode> CollectNodes(Expression[] expressions) {
            ItemList2<SqlNode> nodes = new ItemList2<SqlNode>();
            foreach (Expression expression in expressions)
                if (expression is SqlNode)
                    nodes.Add((SqlNode)expression);
            return nodes;
        }

        /// <summary>
        /// Collects column arguments depth-first into the given list. Nested function calls must
        /// also be aggregates, because the recursion checks each call: SUM(a) gives [a], and a
        /// non-aggregate nested call throws.
        /// </summary>
        private ItemList2<SqlNode> CollectAggregateArguments(SqlNode function, ItemList2<SqlNode> arguments) {
            String t = function.q();
            if (!(function is FunctionCall && SelectClauseBuilder.IsAggregateFunction(t)))
                throw new Exception("Incorrect column " + t + ". Aggregate function expected.");

            if (arguments is null) arguments = new ItemList2<SqlNode>();
            foreach (Expression argument in ((FunctionCall) function).GP()) {
                if (argument is ColumnExpression)
                    arguments.Add((ColumnExpression) argument);
                else if (argument is FunctionCall)
                    arguments = CollectAggregateArguments(((FunctionCall) argument), arguments);
            }
            return arguments;
        }

        /// <summary>
        /// Names are compared case-insensitively through q().
        /// </summary>
        private bool HaveSameName(SqlNode first, SqlNode second) {
            bool b = StringHelper2.EqualsIgnoreCase(first.q(), second.q());
            return b;
        }

        /// <summary>
        /// Sets the list IsPivotColumn checks, which keeps those names out of star expansion.
        /// </summary>
        public void SetSelectExpressions(ItemList2<SqlNode> columns) {
            pivotColumns = columns;
        }

        public void SetExtraItems(RecordList2<IEntrySet> items) {
            extraItems = items;
        }

        /// <summary>
        /// Registered states feed BindNodes, which expands each state's q() nodes.
        /// </summary>
        public void RegisterSource(SelectStatement statement, ExecutionState2 state) {
            sourceStates.I(statement, state);
        }

        public ExecutionState2 GetSourceInfo(SelectStatement statement) {
            ExecutionState2 f = sourceStates.j(statement);
            return f;
        }

        public int CountRows(ColumnKind kind) {
            int b = planner.GetEffectiveLimit(kind);
            return b;
        }

        /// <summary>
        /// Picks ResultBuffer2 when the factory's current statement is an AliasScope containing the
        /// table, or when connection option "emTestMergeJoining" is non-empty. Otherwise it picks
        /// NullRowSource. Only the ResultBuffer2 choice is reported.
        /// </summary>
        public IRegionAnalyzer SelectJoinStrategy(QualifiedName table) {
            IRegionAnalyzer strategy = null;

            if (context.GetFactory().ww() != null && context.GetFactory().ww().r() != null) {
                SelectStatement columnExternal = context.GetFactory().ww().r().d();
                if (columnExternal is AliasScope && ((AliasScope) columnExternal).ContainsAlias(table))
                    strategy = new ResultBuffer2();
            }

            if (strategy is null) {
                String b = context.GetLogger().GetConnectionOption("emTestMergeJoining");
                if (b != null && b.Length > 0)
                    strategy = new ResultBuffer2();
                else
                    strategy = new NullRowSource();
            }
            
            if (strategy is ResultBuffer2)
                QueryExecModel.m(GetContext().GetFactory()).ReportNamed("Merge join will be utilized.", 0);

            return strategy;
        }

        public sealed class NodeOrderComparer :System.Collections.Generic.IComparer<IExpression> {
            /// <summary>
            /// Orders by ascending priority: priorities 3 and 5 give -2, so the priority-3 node
            /// sorts first.
            /// </summary>
            public int Compare(IExpression first, IExpression second) {
                int g = first.GetPriority() - second.GetPriority();
                return g;
            }
        }
    }
}
