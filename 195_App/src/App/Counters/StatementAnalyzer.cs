/*
 * Resolves the columns named in a parsed statement against table metadata and reports each match
 * to an IMetadataVisitor. GetTables lazily lists the tables of the statement's source and joins
 * with aliases resolved, and GetTableColumns/GetColumns fetch each table's columns through a
 * TableCache that child analyzers share. Derived tables and scalar subqueries are analysed by
 * children made with CreateChild, whose parent link lets FindTable look outward for a qualifier.
 * Tables, columns and cache entries are found with SearchableList.FindFirst, which tries a tr
 * match before a tw match unless PreferExactMatch is set. SetStatement resets all derived state,
 * so SetFlags has to follow it for exact matching to reach the new cache.
 */
namespace App.Counters {
    internal sealed class StatementAnalyzer {
        /// <summary>
        /// Also cast to ConnectionInfo and IDatastoreProvider in the code below, so the object
        /// passed in must implement both.
        /// </summary>
        private ConnectionSettings2 connection;
        /// <summary>
        /// When non-null, GetColumns asks it for table columns instead of the connection;
        /// CreateChild does not copy it.
        /// </summary>
        private TableResolver tableResolver;
        private SchemaSource statement;
        /// <summary>
        /// Bit set built from AnalysisOptions; it is copied to children and to every search list
        /// this analyzer creates.
        /// </summary>
        private int flags;
        private ColumnLookup columnLookup;
        private AnalyzerContextBase context;
        /// <summary>
        /// Set only on analyzers made by CreateChild; FindTable follows it to search enclosing
        /// statements.
        /// </summary>
        private StatementAnalyzer parent;
        /// <summary>
        /// Shared by reference with every child, so columns fetched while analysing a subquery are
        /// reused by the parent and the other way round.
        /// </summary>
        private TableCache tableCache;
        /// <summary>
        /// Built on first use by GetTables and cleared by SetStatement.
        /// </summary>
        private TableSearchList tables;

        public StatementAnalyzer(ConnectionSettings2 ds, SchemaSource sqlTableExprEx) {
            connection = ds;
            statement = sqlTableExprEx;
            tableCache = new TableCache();
            flags = 0;
        }

        /// <summary>
        /// Used only by CreateChild, which fills in connection, statement and flags itself.
        /// </summary>
        private StatementAnalyzer() {
            tableCache = new TableCache();
            flags = 0;
        }

        /// <summary>
        /// Only the PreferExactMatch bit is pushed into the cache; for example i = 5
        /// (PreferExactMatch | NormalizeNames) turns on exact matching and name normalisation in
        /// GetColumns. The cache chooses its match mode on its first Store, so this has to run
        /// before any columns are stored.
        /// </summary>
        public void SetFlags(int i) {
            flags = i;
            if ((flags & AnalysisOptions.PreferExactMatch) > 0) {
                tableCache.SetExactMatch(true);
            }
        }

        public SchemaSource GetStatement() {
            return statement;
        }

        /// <summary>
        /// Every derived piece of state is reset so nothing from the previous statement is reused,
        /// and the fresh cache starts with exact matching off.
        /// </summary>
        public void SetStatement(SchemaSource sqlTableExprEx) {
            statement = sqlTableExprEx;
            tableCache = new TableCache();
            tables = null;
            context = null;
            columnLookup = null;
        }

        /// <summary>
        /// Dispatches on the runtime type of the column and passes each resolved column to
        /// dRSResolver.Ow together with this analyzer's column lookup and the owning table, or null
        /// for computed columns. Unsupported types, unknown qualifiers and unresolved subqueries
        /// throw from ErrorFactory.g.
        /// </summary>
        public void AnalyzeColumn(ColumnRef sqlDeriveColumn, IMetadataVisitor dRSResolver) {
            TableReference tableName = sqlDeriveColumn.cf();
            if (sqlDeriveColumn is ColumnReference) {
                // With no qualifier, every column of every table in the source and joins is
                // reported, table by table in list order.
                if (tableName == null) {
                    TableSearchList columns = GetTables();
                    for (var t = 0 ; t < columns.GetCount2() ; t++) {
                        TableReference table = columns.GetAt(t);
                        ColumnList columnList = GetTableColumns(table, true);
                        foreach (ColumnDefinition column in columnList) {
                            dRSResolver.Ow(GetColumnLookup(), table, sqlDeriveColumn, column);
                        }
                    }
                }
                else {
                    TableSearchList columns = GetTables();
                    // A qualified reference is looked up only in this analyzer's own tables, not
                    // in enclosing ones, and an unknown qualifier throws.
                    TableReference table = columns.FindFirst(tableName.H());
                    if (table == null) throw ErrorFactory.g("StatementAnalyze", "Unable to find the table {0}.", tableName.H());
                    ColumnList columnList = GetTableColumns(table, true);
                    foreach (ColumnDefinition column in columnList) {
                        dRSResolver.Ow(GetColumnLookup(), table, sqlDeriveColumn, column);
                    }
                }
            }
            else if (sqlDeriveColumn is ColumnBinding) {
                // A qualified binding searches outward through parents, and an unqualified one
                // uses the statement's single source. When no table is found, an empty list forces
                // the not-found path below.
                TableReference table = FindTable(sqlDeriveColumn.cf() == null ? null : sqlDeriveColumn.cf().H());
                ColumnList columnList = table == null ? new ColumnList(flags) : GetTableColumns(table, false);

                ColumnDefinition column = columnList.FindFirst(((ColumnBinding) sqlDeriveColumn).y());
                if (column == null) {
                    // The visitor can set flagRef[0] to true to accept the missing column; while
                    // it stays false the error is thrown after the visitor returns.
                    bool[] flagRef = new bool[1] {false};
                    ComparisonException error = ErrorFactory.g("COLUMN_NOT_FOUND", "Unable to find the column '{0}' in the table '{1}'.", ((ColumnBinding) sqlDeriveColumn).y(), table != null ? (object) table.v() : (sqlDeriveColumn.cf() == null ? null : sqlDeriveColumn.cf().H()));
                    dRSResolver.e(GetColumnLookup(), table, sqlDeriveColumn, error, flagRef);
                    if (!flagRef[0]) throw error;
                }
                else {
                    dRSResolver.Ow(GetColumnLookup(), table, sqlDeriveColumn, column);
                }
            }
            else if (sqlDeriveColumn is ExpressionOperand || sqlDeriveColumn is ColumnAssignment || sqlDeriveColumn is CaseExpression) {
                // Expressions, assignments and CASE expressions are typed by evaluating their plan
                // against this analyzer's context. The result becomes a column with ordinal -1, no
                // catalog, schema or table, and the expression's own names, and it is reported
                // with a null table.
                ColumnPlan plan = ((ConnectionInfo) connection).hY().dl(sqlDeriveColumn);
                AnalyzerContextBase analyzerContext = GetContext();
                ExpressionTypeInfo typeInfo = plan.dJ(analyzerContext);
                ColumnDefinition column = new ColumnDefinition(-1, null, null, null, null, sqlDeriveColumn.y(), sqlDeriveColumn.N(), TypeNameResolver.k(typeInfo.l), -1, typeInfo.h, typeInfo.C, typeInfo.i, false, false, false, true, true, false, false, null, null, null);
                dRSResolver.Ow(GetColumnLookup(), null, sqlDeriveColumn, column);
            }
            else if (sqlDeriveColumn is SubqueryColumnExpression) {
                // A scalar subquery is analysed by a child whose statement is the subquery; it
                // must produce exactly one column, so zero columns, several columns or a null list
                // all throw.
                SubquerySource sqlSelectEx = (SubquerySource) ((SubqueryColumnExpression) sqlDeriveColumn).cV();
                StatementAnalyzer child = CreateChild();
                child.parent = this;
                child.statement = sqlSelectEx.y();
                ItemList<ColumnInfo3> childColumns = child.GetColumnLookup().o();
                ColumnDefinition column;
                if (childColumns != null && childColumns.GetCount() == 1) {
                    column = childColumns.ItemAt(0);
                }
                else {
                    throw ErrorFactory.g("StatementAnalyze", "Unable to find the sub query column '{0}' in the table.", sqlDeriveColumn.y());
                }
                dRSResolver.Ow(GetColumnLookup(), null, sqlDeriveColumn, column);
            }
            else {
                throw ErrorFactory.g("StatementAnalyze", "Not Support the column type.");
            }
        }

        /// <summary>
        /// Independent of this analyzer's state; the collector walks sqlTableExprEx and reports
        /// each table reference to sqlVisitor.
        /// </summary>
        public void CollectReferences(SchemaSource sqlTableExprEx, ITableListener sqlVisitor) {
            new TableReferenceCollector(sqlVisitor).Collect(sqlTableExprEx);
        }

        /// <summary>
        /// Returns null for null input, and returns sqlTableName unchanged when there is no alias
        /// list, when LK() or LF() is true, or when no alias matches. Otherwise the first alias
        /// whose u() matches S() under tw yields a new reference built from that alias's u() and
        /// B(), carrying the original H().
        /// </summary>
        private static TableReference ResolveAlias(ColumnCollection<AliasEntry> columnRelationIdentifier, TableReference sqlTableName) {
            if (sqlTableName == null) return null;
            if (columnRelationIdentifier != null && !(sqlTableName.LK() || sqlTableName.LF())) {
                for (var t = 0 ; t < columnRelationIdentifier.m() ; t++) {
                    AliasEntry alias = columnRelationIdentifier.I(t);
                    if (KeywordValidator.tw(sqlTableName.S(), alias.u())) {
                        return TableReference.A(alias.u()).y(alias.B()).L(sqlTableName.H()).N();
                    }
                }
            }
            return sqlTableName;
        }

        /// <summary>
        /// The list is built once per statement: wrapping AliasedSource layers are stripped, tables
        /// of a FromTableQuery are added with aliases resolved, and any other source throws. When
        /// cs() is true, the join tables follow in join order, read from the source as a
        /// FromClause, with aliases resolved and null join tables skipped.
        /// </summary>
        private TableSearchList GetTables() {
            if (tables == null) {
                tables = new TableSearchList(flags);
                SchemaSource sqlTableExprEx = statement;
                while (sqlTableExprEx is AliasedSource) sqlTableExprEx = ((AliasedSource) sqlTableExprEx).W();
                if (sqlTableExprEx is FromTableQuery) {
                    tables.AddRange(GetTableNames((FromTableQuery) sqlTableExprEx));
                }
                else {
                    throw ErrorFactory.g("StatementAnalyze", "Not Support.");
                }
                if (sqlTableExprEx.cs()) {
                    ColumnCollection<JoinClause> joins = ((FromClause) sqlTableExprEx).QJ();
                    for (var t = 0 ; t < joins.m() ; t++) {
                        TableReference sqlTableName = joins.I(t).j();
                        if (sqlTableName != null) {
                            tables.Add(ResolveAlias(sqlTableExprEx.C(), sqlTableName));
                        }
                    }
                }
            }
            return tables;
        }

        /// <summary>
        /// Aliases are resolved only when the query has at least one; otherwise the query's own
        /// collection is returned as is.
        /// </summary>
        private ColumnCollection<TableReference> GetTableNames(FromTableQuery sqlRelationEx) {
            ColumnCollection<TableReference> sqlTableNameList = sqlRelationEx.y();
            ColumnCollection<AliasEntry> columnRelationIdentifier = sqlRelationEx.C();
            if (columnRelationIdentifier != null && columnRelationIdentifier.m() > 0) {
                ColumnCollection<TableReference> resultTableNameList = new ColumnCollection<TableReference>(sqlTableNameList.m());
                for (var t = 0 ; t < sqlTableNameList.m() ; t++) {
                    resultTableNameList.Add(ResolveAlias(columnRelationIdentifier, sqlTableNameList.I(t)));
                }
                return resultTableNameList;
            }
            return sqlTableNameList;
        }

        /// <summary>
        /// The cache is checked first, keyed by the reference as given and not by normalised names.
        /// When isOrdinalPosition is true, the connection's IncludeDualTable setting (read by tG
        /// with false as fallback) is on and DataTypeMapper.k accepts the name, DataTypeMapper
        /// supplies the columns. Otherwise NormalizeNames passes schema and table, never catalog,
        /// through Ma unless DataTypeMapper.S(table), and the columns come from the resolver or
        /// from the connection with fixed options. The result is then stored.
        /// </summary>
        private ColumnDefinition[] GetColumns(TableReference sqlTableName, bool isOrdinalPosition) {
            ColumnDefinition[] cachedColumns = tableCache.Lookup(sqlTableName);
            if (cachedColumns == null) {
                if (isOrdinalPosition && KeywordValidator.tG(connection.hi("IncludeDualTable"), false) && DataTypeMapper.k(sqlTableName.L(), sqlTableName.F(), sqlTableName.S())) {
                    cachedColumns = DataTypeMapper.I(sqlTableName.L(), sqlTableName.F(), sqlTableName.S());
                }
                else {
                    string catalog = sqlTableName.L(), schema = sqlTableName.F(), table = sqlTableName.S();
                    if ((this.flags & AnalysisOptions.NormalizeNames) > 0 && !DataTypeMapper.S(table)) {
                        schema = KeywordValidator.Ma(schema);
                        table = KeywordValidator.Ma(table);
                    }
                    if (this.tableResolver != null) {
                        cachedColumns = this.tableResolver.PY(catalog, schema, table);
                    }
                    else {
                        ResolveOptions options = new ResolveOptions();
                        options.S = false;
                        options.j = true;
                        options.Y = true;
                        options.K = false;
                        options.A = true;
                        cachedColumns = ((ConnectionInfo) connection).r(catalog, schema, table, options);
                    }
                }
                tableCache.Store(sqlTableName, cachedColumns);
            }
            return cachedColumns;
        }

        /// <summary>
        /// Picks the column source in this order: a derived table (y() set) analysed by a child, a
        /// referenced table B(), a reference for which Li() is true built by
        /// ColumnDefinitionBuilder, or the table itself through GetColumns. isOrdinalPosition is
        /// not passed on in the derived-table case.
        /// </summary>
        private ColumnList GetTableColumns(TableReference sqlTableName, bool isOrdinalPosition) {
            ColumnList resultColumns = new ColumnList(flags);
            if (sqlTableName.y() != null) {
                FromClause sqlTableExprEx = (FromClause) sqlTableName.y();
                StatementAnalyzer child = CreateChild();
                child.parent = this;
                child.statement = sqlTableExprEx;
                ItemList<ColumnInfo3> childColumns = child.GetColumnLookup().o();
                // Child columns are copied with ordinal -1 and the reference's H() as their table
                // name, so later qualified lookups match the alias rather than the inner table.
                for (var t = 0 ; t < childColumns.Count ; t++) {
                    ColumnInfo3 column = childColumns[t];
                    resultColumns.Add(new ColumnInfo3(-1, column.C(), column.u(), sqlTableName.H(), column.Qs(), column.t(), column.A(), column.Z(), column.YO(), column.YY(), column.Yl(), column.YN(), column.Yi(), column.YP(), column.YJ(), false, column.YV(), column.YC(),
                        column.YG(), TypeCodeMapper.j(column)));
                }
                if (sqlTableName.LL() != null) {
                    this.ApplyPivot(sqlTableName.LL(), resultColumns);
                }
            }
            else if (sqlTableName.B() != null) {
                resultColumns.AddRange(this.GetColumns(sqlTableName.B(), isOrdinalPosition));
            }
            else if (sqlTableName.Li()) {
                resultColumns.AddRange(ColumnDefinitionBuilder.A(sqlTableName.r()).JV());
            }
            else {
                resultColumns.AddRange(this.GetColumns(sqlTableName, isOrdinalPosition));
            }
            return resultColumns;
        }

        /// <summary>
        /// For Pivot, the base column comes from E(): a binding is looked up among resultColumns,
        /// anything else is typed against them. Then one column per ColumnBinding in H() is
        /// appended with the base's type and the binding's name. For example, values A and B over a
        /// base column AMOUNT add columns A and B typed like AMOUNT. Non-binding values are
        /// skipped, and nothing is added when the base is not found.
        /// </summary>
        private void ApplyPivot(SelectClause pivotRelation, ColumnList resultColumns) {
            if (SxY.Pivot == pivotRelation.B()) {
                ColumnRef sqlOutputName = pivotRelation.E();
                ColumnDefinition baseColumn = null;
                if (sqlOutputName is ColumnBinding) {
                    ColumnBinding binding = (ColumnBinding) sqlOutputName;
                    binding.y();
                    baseColumn = resultColumns.FindFirst(binding.y());
                }
                else {
                    ColumnPlan plan = ((ConnectionInfo) connection).hY().dl(sqlOutputName);
                    AnalysisContext analysisContext = new AnalysisContext((ConnectionInfo) connection, null, resultColumns.ToArray());
                    ExpressionTypeInfo typeInfo = plan.dJ(analysisContext);
                    baseColumn = new ColumnDefinition(-1, null, null, null, null, sqlOutputName.y(), sqlOutputName.N(), TypeNameResolver.k(typeInfo.l), -1, typeInfo.h, typeInfo.C, typeInfo.i, false, false, false, true, true, false, false, null, null, null);
                }
                if (baseColumn != null) {
                    ColumnValue[] sqlIdentifiers = pivotRelation.H();
                    for (var t = 0 ; t < sqlIdentifiers.Length ; t++) {
                        ColumnValue sqlOutputToken = sqlIdentifiers[t];
                        if (sqlOutputToken is ColumnBinding) {
                            ColumnBinding binding = (ColumnBinding) sqlOutputToken;
                            resultColumns.Add(new ColumnDefinition(-1, baseColumn.C(), baseColumn.u(), baseColumn.F(), baseColumn.QQ(), binding.y(), binding.N(), baseColumn.t(), -1, baseColumn.Z(), baseColumn.YO(), baseColumn.YY(), false, false, false, true, true, false, false, null, null, null));
                        }
                    }
                }
            }
            else if (SxY.Unpivot == pivotRelation.B()) {
                // For Unpivot, the base column must be the first output and a binding found in
                // resultColumns, or the call throws. A column named by E() with the base's type is
                // appended, then one named by N() with fixed type attributes.
                ColumnDefinition baseColumn = null;
                ColumnValue[] outputs = pivotRelation.H();
                if (outputs != null && outputs.Length > 0) {
                    if (outputs[0] is ColumnBinding) {
                        baseColumn = resultColumns.FindFirst(((ColumnBinding) outputs[0]).y());
                    }
                }
                ColumnRef aggField = pivotRelation.E();
                if (baseColumn == null) throw ErrorFactory.g("StatementAnalyze", "Unable to find the unpivot column.");
                resultColumns.Add(new ColumnDefinition(-1, baseColumn.C(), baseColumn.u(), baseColumn.F(), baseColumn.QQ(), aggField.y(), aggField.N(), baseColumn.t(), -1, baseColumn.Z(), baseColumn.YO(), baseColumn.YY(), false, false, false, true, true, false, false, null, null, null));
                ColumnRef sqlTableName = pivotRelation.N();
                resultColumns.Add(new ColumnDefinition(-1, baseColumn.C(), baseColumn.u(), baseColumn.F(), baseColumn.QQ(), sqlTableName.y(), sqlTableName.N(), 16, -1, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null));
            }
        }

        /// <summary>
        /// A null alias means the statement's single source, resolved through its aliases when both
        /// exist. Otherwise this analyzer's tables are searched, then each parent's, stopping at
        /// the first hit; the outermost analyzer's result is returned even when it is null. For
        /// example, a subquery column qualified by an outer alias misses in the child and is found
        /// in the parent.
        /// </summary>
        private TableReference FindTable(string sqlTableAlias) {
            TableReference result;
            if (sqlTableAlias == null) {
                result = statement.cR();
                ColumnCollection<AliasEntry> aliases = statement.C();
                if (aliases != null && result != null) {
                    result = ResolveAlias(aliases, result);
                }
            }
            else {
                result = null;
                StatementAnalyzer analyzer = this;
                while (analyzer != null) {
                    TableReference found = analyzer.GetTables().FindFirst(sqlTableAlias);
                    if (found != null || analyzer.parent == null) {
                        result = found;
                        break;
                    }
                    analyzer = analyzer.parent;
                }
            }
            return result;
        }

        /// <summary>
        /// Created on first use, so expression typing in AnalyzeColumn reuses one context per
        /// statement until SetStatement clears it.
        /// </summary>
        private AnalyzerContextBase GetContext() {
            if (context == null) {
                context = new AnalyzerContext(this, (IDatastoreProvider) connection, statement);
            }
            return context;
        }

        /// <summary>
        /// Created on first use and handed this analyzer, so the lookup and
        /// AnalyzerContext.FindColumnInfo share it.
        /// </summary>
        private ColumnLookup GetColumnLookup() {
            if (columnLookup == null) {
                columnLookup = new ColumnLookup(this);
            }
            return columnLookup;
        }

        /// <summary>
        /// The child shares tableCache and copies connection, statement and flags, but gets no
        /// resolver, tables, context or parent; callers then set parent and replace statement
        /// before analysing.
        /// </summary>
        protected internal StatementAnalyzer CreateChild() {
            StatementAnalyzer copy = new StatementAnalyzer();
            copy.connection = connection;
            copy.statement = statement;
            copy.tableCache = tableCache;
            copy.flags = flags;
            return copy;
        }

        /// <summary>
        /// Bit values combined with |; IgnoreCase is also the mode TableCache gives its list when
        /// exact matching is off.
        /// </summary>
        public static class AnalysisOptions {
            public static readonly int PreferExactMatch = 1;
            public static readonly int IgnoreCase = 2;
            public static readonly int NormalizeNames = 4;
        }

        /// <summary>
        /// A linear list of table-to-columns entries whose match mode is fixed when its first entry
        /// is stored.
        /// </summary>
        internal sealed class TableCache {
            private CacheList entries;
            private bool exactMatch;

            public TableCache() {
                exactMatch = false;
            }

            public void SetExactMatch(bool b) {
                exactMatch = b;
            }

            /// <summary>
            /// Appends without checking for an existing entry, so a key stored twice keeps both
            /// entries and lookups return the earlier one.
            /// </summary>
            public void Store(TableReference sqlTableName, ColumnDefinition[] columns) {
                CacheEntry d = new CacheEntry();
                d.key = sqlTableName;
                d.columns = columns;
                if (entries == null) entries = new CacheList(exactMatch ? AnalysisOptions.PreferExactMatch : AnalysisOptions.IgnoreCase);
                entries.Add(d);
            }

            /// <summary>
            /// Returns null when nothing has been stored or no entry matches.
            /// </summary>
            public ColumnDefinition[] Lookup(TableReference sqlTableName) {
                if (entries == null) return null;
                CacheEntry b = entries.FindFirst(sqlTableName);
                if (b != null) return b.columns;
                return null;
            }
        }

        internal sealed class CacheEntry {
            public TableReference key;
            public ColumnDefinition[] columns;
        }

        /// <summary>
        /// Forwards every provider and subquery request to an inner AnalysisContext built for the
        /// statement; only column lookups go back to the owning analyzer.
        /// </summary>
        internal sealed class AnalyzerContext : AnalyzerContextBase {
            private StatementAnalyzer analyzer;
            private AnalysisContext inner;

            public AnalyzerContext(StatementAnalyzer sqlAnalyze, IDatastoreProvider databaseSession, SchemaSource sqlTableExprEx) {
                analyzer = sqlAnalyze;
                inner = new AnalysisContext(databaseSession, sqlTableExprEx, null);
            }

            public override ConnectionSettings2 GetConnection() {
                return inner.GetConnection();
            }

            public override MetadataProvider GetMetadataProvider() {
                return inner.GetMetadataProvider();
            }

            public override MetadataProvider GetSchemaProvider() {
                return inner.GetSchemaProvider();
            }

            public override FunctionProvider GetFunctionProvider() {
                return inner.GetFunctionProvider();
            }

            public override ParameterProvider GetParameterProvider() {
                return inner.GetParameterProvider();
            }

            /// <summary>
            /// Expression operands are never resolved as columns here and yield null.
            /// </summary>
            public override ColumnDefinition FindColumnInfo(ColumnRef sqlColumnExpr) {
                if (sqlColumnExpr is ExpressionOperand) return null;
                return analyzer.GetColumnLookup().B(sqlColumnExpr);
            }

            public override SubqueryResult GetSubqueryResult(ExpressionOperand sqlVariableConstExpr) {
                return inner.GetSubqueryResult(sqlVariableConstExpr);
            }

            public override bool IsCaseSensitive() {
                return bpg;
            }

            public override KeyValueMap<string, object> GetProperties() {
                return bpk;
            }
        }

        /// <summary>
        /// A list that finds its first matching item by the MatchItem rule of each subclass; flags
        /// decide how many passes are made.
        /// </summary>
        internal abstract class SearchableList<TItem, TKey> : ItemList<TItem> where TItem : class {
            protected ItemList<TItem> items;
            protected int flags;

            /// <summary>
            /// With PreferExactMatch only a pass with flag false (the tr comparison) is made;
            /// otherwise a full tr pass runs before a full tw pass. For example, with flags = 2 an
            /// item matching only under tw is returned only after no item matched under tr. Returns
            /// null when neither pass matches.
            /// </summary>
            public TItem FindFirst(TKey obj) {
                int t;
                if ((flags & AnalysisOptions.PreferExactMatch) > 0) {
                    for (t = 0 ; t < GetCount2() ; t++) {
                        TItem item = GetAt(t);
                        if (this.MatchItem(item, obj, false)) {
                            return item;
                        }
                    }
                }
                else {
                    for (t = 0 ; t < GetCount2() ; t++) {
                        TItem item = GetAt(t);
                        if (this.MatchItem(item, obj, false)) {
                            return item;
                        }
                    }
                    for (t = 0 ; t < GetCount2() ; t++) {
                        TItem item = GetAt(t);
                        if (this.MatchItem(item, obj, true)) {
                            return item;
                        }
                    }
                }
                return null;
            }

            protected abstract bool MatchItem(TItem obj, TKey meArg, bool flag);

            protected SearchableList(int i) {
                flags = i;
                items = new ItemList<TItem>();
            }

            /// <summary>
            /// A null array adds nothing; elements are appended in array order.
            /// </summary>
            public void AddRange(TItem[] os) {
                if (os != null) {
                    for (var t = 0 ; t < os.Length ; t++) {
                        Add(os[t]);
                    }
                }
            }

            public int GetCount2() {
                return this.Count;
            }

            public TItem GetAt(int i) {
                return this[i];
            }
        }

        internal sealed class TableSearchList : SearchableList<TableReference, string> {
            public TableSearchList(int i) : base(i) { }

            /// <summary>
            /// Compares against the referenced table's H() when B() is set, otherwise the
            /// reference's own H(); flag true uses tw, false uses tr.
            /// </summary>
            protected override bool MatchItem(TableReference table, string s, bool flag) {
                string s2;
                if (table.B() != null) {
                    s2 = table.B().H();
                }
                else {
                    s2 = table.H();
                }
                if (flag) {
                    return KeywordValidator.tw(s2, s);
                }
                return KeywordValidator.tr(s2, s);
            }
        }

        internal sealed class ColumnList : SearchableList<ColumnDefinition, string> {
            public ColumnList(int i) : base(i) { }

            /// <summary>
            /// Matches a column by its D() name, using tw when flag is true and tr otherwise.
            /// </summary>
            protected override bool MatchItem(ColumnDefinition column, string s, bool flag) {
                if (flag) {
                    return KeywordValidator.tw(column.D(), s);
                }
                return KeywordValidator.tr(column.D(), s);
            }
        }

        internal sealed class CacheList : SearchableList<CacheEntry, TableReference> {
            public CacheList(int i) : base(i) { }

            /// <summary>
            /// A stored key's catalog and schema are compared only when they are non-null, so a
            /// stored key without them matches any catalog or schema. The table part S() must
            /// always match; flag picks tw or tr for all three comparisons.
            /// </summary>
            protected override bool MatchItem(CacheEntry entry, TableReference table, bool flag) {
                if (flag) {
                    if (entry.key.L() != null && !KeywordValidator.tw(entry.key.L(), table.L())) {
                        return false;
                    }
                    if (entry.key.F() != null && !KeywordValidator.tw(entry.key.F(), table.F())) {
                        return false;
                    }
                    if (KeywordValidator.tw(entry.key.S(), table.S())) {
                        return true;
                    }
                }
                else {
                    if (entry.key.L() != null && !KeywordValidator.tr(entry.key.L(), table.L())) {
                        return false;
                    }
                    if (entry.key.F() != null && !KeywordValidator.tr(entry.key.F(), table.F())) {
                        return false;
                    }
                    if (KeywordValidator.tr(entry.key.S(), table.S())) {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
