/*
 * Resolves the columns an expression refers to within a query source and reports each one to an
 * IColumnVisitor. EmitColumn picks a branch by expression type. It finds tables through GetTables
 * or FindTable, then builds column lists with BuildColumns, which either analyzes a subquery
 * through a cloned child analyzer or loads table columns through LoadColumns. Loaded columns are
 * kept in a ResultCache that clones share. The table list, resolver and parameter reader are built
 * lazily per analyzer and dropped by SetSource. The flags bits choose strict-only or
 * strict-then-loose name matching, and whether names are transformed before columns are loaded.
 */
using System;
namespace QueryEngine
{
    internal sealed class ColumnAnalyzer 
    {
        /// <summary>
        /// Supplies table columns and options. EmitColumn also casts it to DataConnection and
        /// GetResolver casts it to ISessionContext, so those paths throw InvalidCastException if it
        /// is not that type.
        /// </summary>
        private IResultSource connection;
        /// <summary>
        /// When non-null, LoadColumns reads columns from this in place of connection; Clone does
        /// not copy it.
        /// </summary>
        private IConnectionSource connectionSource;
        private DbObject source;
        /// <summary>
        /// Bit set built from AnalyzeFlags and tested with &amp; &gt; 0; it is passed to every
        /// TableMatcher and ColumnMatcher this analyzer creates.
        /// </summary>
        private int flags;
        private ProcedureParameterReader parameterReader;
        private ParameterSet resolver;
        /// <summary>
        /// Enclosing analyzer during a nested subquery analysis; FindTable walks up this chain to
        /// resolve qualifiers that the nested source does not know.
        /// </summary>
        private ColumnAnalyzer parent;
        /// <summary>
        /// Column arrays keyed by TableInfo; shared by reference with clones, so nested analyses
        /// reuse columns already loaded.
        /// </summary>
        private ResultCache cache;
        /// <summary>
        /// Built lazily by GetTables and reset to null by SetSource.
        /// </summary>
        private TableMatcher tables;
        public ColumnAnalyzer(IResultSource connection, DbObject source)
        {
            this.connection = connection;
            this.source = source;
            this.cache=new ResultCache();
            this.flags = 0;
        }

        /// <summary>
        /// Used only by Clone, which fills in connection, source, cache and flags afterwards.
        /// </summary>
        private ColumnAnalyzer()
        {
            this.cache = new ResultCache();
            this.flags = 0;
        }
        
        public void SetFlags(int value)
        {
            this.flags = value;
            // The Deferred bit also switches the cache to strict-only matching, but only if set
            // before the cache's first Store, because ResultCache fixes its matcher flags when it
            // creates its entries. Calling SetFlags later without the bit does not turn deferred
            // off again.
            if ((this.flags & ColumnAnalyzer.AnalyzeFlags.Deferred)>0)
            {
                this.cache.SetDeferred(true);
            }
        }

        
        public DbObject GetSource()
        {
            DbObject result = this.source;
            return result;
        }

        /// <summary>
        /// Changing the source discards all derived state: a fresh ResultCache with deferred off
        /// until SetFlags is called again, and a table list, resolver and parameter reader that are
        /// rebuilt on next use.
        /// </summary>
        public void SetSource(DbObject value)
        {
            this.source = value;
            this.cache = new ResultCache();
            this.tables = null;
            this.resolver = null;
            this.parameterReader = null;
        }

        /// <summary>
        /// Reports the column or columns that expression denotes to visitor through AddColumn,
        /// passing this analyzer's parameter reader each time. The branch taken depends on the
        /// runtime type, and any type not handled below throws.
        /// </summary>
        public void EmitColumn(Expression expression, IColumnVisitor visitor)
        {

            // Projection case: when fv() returns null, every table of the source contributes all
            // of its columns; otherwise only the table whose name matches fv().C() contributes.
            if (expression is ProjectionClause)
            {
                TableInfo tableRef = expression.fv();

                if (tableRef == null)
                {
                    TableMatcher allTables = GetTables();

                    for (int index = 0; index < allTables.GetCount(); index++)
                    {
                        TableInfo table=allTables.GetItem(index);

                        // allowDual is true on this path, so the IncludeDualTable branch in
                        // LoadColumns can apply.
                        ColumnMatcher columns = BuildColumns(table, true);
                        ColumnEnumerator<IColumnInfo> enumerator = columns.CreateEnumerator();
                        // The finally block disposes the enumerator even if the visitor throws
                        // partway through the columns.
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                visitor.AddColumn(GetParameterReader(), table, expression, enumerator.Current);
                            }
                        }
                        finally
                        {
                            if (enumerator != null)
                            {
                                enumerator.Dispose();
                            }
                        }
                    }
                }
                else
                {
                    TableMatcher allTables = GetTables();
                    // Lookup runs the matcher's strict pass and, unless the Deferred bit is set, a
                    // loose pass as well.
                    TableInfo table=allTables.SetCapacity(tableRef.C());
                    if (table == null)
                    {
                        throw ErrorFactory2.g("StatementAnalyze", "Unable to find the table {0}.", new object[] { tableRef.C() });
                    }

                    ColumnMatcher columns = BuildColumns(table, true);
                    ColumnEnumerator<IColumnInfo> enumerator = columns.CreateEnumerator();
                    try
                    {
                    while (enumerator.MoveNext())
                    {
                        visitor.AddColumn(GetParameterReader(), table, expression, enumerator.Current);
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            enumerator.Dispose();
                        }
                    }
                }
            }
            else if (expression is ColumnExpression)
            {
                ColumnExpression columnExpression = (ColumnExpression)expression;
                TableInfo table;
                // Unqualified columns use the source's primary table from FindTable(null);
                // qualified ones search this analyzer and then its parents.
                if (columnExpression.fv() == null)
                {
                    table = FindTable(null);
                }
                else
                {
                    table = FindTable(columnExpression.fv().C());
                }

                // With no table found, an empty ColumnMatcher makes the lookup below fail so the
                // not-found path runs; allowDual is false on this path.
                ColumnMatcher columns = table == null ? new ColumnMatcher(this.flags) : BuildColumns(table, false);
                IColumnInfo column = columns.SetCapacity(columnExpression.e());
                if (column == null)
                {
                    // Single-element array serves as an out flag that the visitor may set to true
                    // to suppress the throw.
                    bool[] handled = new bool[1];
                    handled[0] = false;
                    // The table name in the message falls back from table.g() to the qualifier
                    // text, and is null when the column was unqualified and no table was found.
                    CdcException error = ErrorFactory2.g("COLUMN_NOT_FOUND", "Unable to find the column '{0}' in the table '{1}'.", new object[] { columnExpression.e(), table != null ? (object)table.g() : (columnExpression.fv() == null ? null : columnExpression.fv().C()) });
                    visitor.OnColumnVisited(GetParameterReader(), table, columnExpression, error, handled);
                    if (!handled[0])
                    {
                        throw error;
                    }
                }
                // Also reached after a miss that the visitor marked handled, in which case column
                // is null.
                visitor.AddColumn(GetParameterReader(), table, columnExpression, column);
            }
            else if (expression is AggregateTerm || expression is ColumnExpr || expression is AliasExpr)
            {
                // Computed expressions are passed through GetEmptyLocale().qX and then qP with the
                // lazily built SourceResolver. The resulting column has position -1 and no table.
                ConvertedNode converted = ((DataConnection)(this.connection)).GetEmptyLocale().qX(expression);
                ParameterSet parameters = GetResolver();
                ColumnDescriptor descriptor = converted.qP(parameters);
                // Apart from e(), n() and the descriptor fields, every argument is -1, null or a
                // fixed boolean.
                IColumnInfo column = new IColumnInfo(-1, null, null, null, null, expression.e(), expression.n(), descriptor.eqf, -1, descriptor.x, descriptor.r, descriptor.m, false, false, false, true, true, false, false, null, null, null);
                visitor.AddColumn(GetParameterReader(), null, expression, column);
            }
            else
            {
                if (expression is ColumnReference)
                {
                    // A column reference is treated as a subquery. fZ() must be a GroupingNode,
                    // otherwise the cast throws, and its M() is analyzed by a clone whose parent
                    // is this analyzer.
                    GroupingNode grouping = (GroupingNode)((ColumnReference)expression).fZ();
                    ColumnAnalyzer nested = Clone();
                    nested.parent = this;
                    nested.source = grouping.M();
                    ItemList<ColumnDefinition3> definitions = nested.GetParameterReader().GetParameters();
                    IColumnInfo column;
                    // Exactly one definition is required, and a null list or any other count
                    // throws. Example: a subquery yielding two definitions fails here.
                    if (definitions != null && definitions.CountItems() == 1)
                    {
                        column = definitions.GetAt(0);
                    }
                    else
                    {
                        throw ErrorFactory2.g("StatementAnalyze",  "Unable to find the sub query column '{0}' in the table.", new object[] { expression.e() });
                    }
                    visitor.AddColumn(GetParameterReader(), null, expression, column);
                }
                else
                {
                    throw ErrorFactory2.g("StatementAnalyze", "Not Support the column type.", new object[0]);
                }
            }
        }
        

        /// <summary>
        /// Runs ColumnTracker over node so that verifier checks each table it visits; it uses none
        /// of this analyzer's state.
        /// </summary>
        public void Analyze(DbObject node, GWh verifier)
        {
            new ColumnTracker(verifier).Track(node);
        }


        /// <summary>
        /// Returns an aliased copy when IN() and IV() are both false and an alias's W() matches
        /// table.A() through StringUtil.Ay. The copy is built from the alias's O() and W() plus
        /// table.C(), and the first matching alias wins. Otherwise the original table is returned,
        /// and a null table stays null.
        /// </summary>
        private static TableInfo ResolveAlias(NodeList<ColumnSpan> aliases, TableInfo table)
        {
            TableInfo result;
            if (table==null)
            {
                result = null;
            }
            else
            {
                if (aliases!=null && !table.IN() && !table.IV())
                {
                    
                    for (int index = 0; index < aliases.fv(); index++)
                    {
                        ColumnSpan alias=aliases.A(index);
                        if (StringUtil.Ay(table.A(), alias.W()))
                        {
                            return new TableInfo(alias.O(), alias.W(), table.C());
                        }
                    }
                }
                result=table;
            }

            return result;
        }


        /// <summary>
        /// Built once per source. It unwraps any chain of IAliasedSource, requires a JoinStatement,
        /// and adds that statement's tables with aliases applied. When fK() is true it also adds
        /// the non-null U() tables of the projection items.
        /// </summary>
        private TableMatcher GetTables()
        {
            if (this.tables == null)
            {
                this.tables=new TableMatcher(this.flags);
                DbObject current = this.source;

                while (current is IAliasedSource)
                {
                    current = ((IAliasedSource)current).I();
                }

                if (current is JoinStatement)
                {
                    this.tables.AddAll(ResolveTables((JoinStatement)current));
                }
                else
                {
                    throw ErrorFactory2.g("StatementAnalyze", "Not Support.", new object[0]);
                }

                if (current.fK())
                {
                    // The cast assumes the node is also a ColumnSet; if not, an
                    // InvalidCastException is thrown.
                    NodeList<ProjectionItem> items=((ColumnSet)current).ms();

                    for (int index=0; index < items.fv(); index++)
                    {
                        TableInfo table=items.A(index).U();
                        if (table!=null)
                        {
                            this.tables.Add(ResolveAlias(current.F(), table));
                        }
                    }
                }
            }

            return this.tables;
        }

        

        /// <summary>
        /// With no aliases, the statement's own H() list is returned rather than a new one.
        /// Otherwise each table is mapped through ResolveAlias into a new list of the same length.
        /// </summary>
        private NodeList<TableInfo> ResolveTables(JoinStatement statement)
        {

            NodeList<TableInfo> tableList=statement.H();
            NodeList<ColumnSpan> aliases=statement.F();
            NodeList<TableInfo> result;
            if (aliases!=null && aliases.fv()>0)
            {
                result=new NodeList<TableInfo>(tableList.fv());
                for (int index = 0; index < tableList.fv(); index++)
                {
                    result.Add(ResolveAlias(aliases, tableList.A(index)));
                }
            }
            else
            {
                result=tableList;
            }



            return result;
        }


        /// <summary>
        /// Cache first: a hit returns the cached array without touching the connection. A miss
        /// loads the columns and stores them under the table object as passed, not under any
        /// transformed names.
        /// </summary>
        private IColumnInfo[] LoadColumns(TableInfo table, bool allowDual)
        {
            IColumnInfo[] columns = this.cache.Find(table);
            if (columns==null)
            {
                // MetaHelper.T supplies the columns only when allowDual is true, the
                // IncludeDualTable option read through StringUtil.Ax (default false) holds, and
                // MetaHelper.Q holds for the table's I(), V() and A().
                if (allowDual && StringUtil.Ax(this.connection.GetOptionString("IncludeDualTable"), false) && MetaHelper.Q(table.I(), table.V(), table.A()))
                {
                    columns=MetaHelper.T(table.I(), table.V(), table.A());
                } else
                {
                    string schemaName = table.V();
                    string tableName = table.A();
                    // When the CaseInsensitive bit (4) is set and MetaHelper.z(tableName) is
                    // false, the schema and table names pass through StringUtil.jH; I() is passed
                    // unchanged. Example: flags 6 has bit 4 set, flags 3 does not.
                    if ((this.flags & ColumnAnalyzer.AnalyzeFlags.CaseInsensitive) > 0 && !MetaHelper.z(tableName))
                    {
                        schemaName = StringUtil.jH(schemaName);
                        tableName = StringUtil.jH(tableName);
                    }

                    if (this.connectionSource != null)
                    {
                        columns = this.connectionSource.GetTableRows(table.I(), schemaName, tableName);
                    }
                    else
                    {
                        columns = this.connection.GetTableColumns(table.I(), schemaName, tableName);
                    }
                }
                // Store appends a new entry; it does not replace an earlier one.
                this.cache.Store(table, columns);
            }

            return columns;
        }

        /// <summary>
        /// Builds a fresh ColumnMatcher on every call. Only LoadColumns results are cached, so
        /// subquery tables are analyzed again each time.
        /// </summary>
        private ColumnMatcher BuildColumns(TableInfo table, bool allowDual)
        {
            ColumnMatcher result = new ColumnMatcher(this.flags);
            DbObject subQuery = table.L();
            // Subquery tables: L() is cast to ColumnSet and analyzed by a child analyzer, and each
            // definition becomes an IColumnInfo that carries table.C().
            if (subQuery != null)
            {
                ColumnSet columnSet = (ColumnSet)table.L();
                ColumnAnalyzer nested = Clone();
                nested.parent = this;
                nested.source = columnSet;
                ItemList<ColumnDefinition3> definitions = nested.GetParameterReader().GetParameters();

                for (int index = 0; index < definitions.Count; index++)
                {
                    ColumnDefinition3 definition = definitions[index];
                    result.Add(new IColumnInfo(-1, null, null, table.C(), definition.mu(), definition.mm(), definition.mX(), definition.mr(), definition.mv(), definition.mG(), false, false, false, true, true, false, false, definition.Xs(), definition.Xh(), ColumnMetadata.O(definition)));
                }
            }
            else
            {
                // Otherwise the column source is chosen in this order: H() when non-null, then
                // ResultSetReader2 for tables where IA() is true, then the table itself.
                if (table.H()!=null)
                {
                    result.AddRange(LoadColumns(table.H(), allowDual));
                }
                else if (table.IA())
                {
                    result.AddRange(ResultSetReader2.Create(table.B()).GetColumns());
                }
                else
                {
                    result.AddRange(LoadColumns(table, allowDual));
                }
            }

            return result;
        }

        /// <summary>
        /// A qualified lookup returns the first match found walking from this analyzer up through
        /// parent, or null if none matches. Example: inside a subquery, a qualifier known only to
        /// the outer query is found among the parent's tables.
        /// </summary>
        private TableInfo FindTable(String alias)
        {
            TableInfo result;
            if (alias==null)
            {
                // Unqualified: the source's fu() table is used, with the aliases from F() applied
                // when both are present.
                TableInfo primary=this.source.fu();
                NodeList<ColumnSpan> aliases = this.source.F();
                if (aliases!=null && primary!=null)
                {
                    result=ResolveAlias(aliases, primary);
                }
                else
                {
                    result=primary;
                }
            }
            else
            {
                ColumnAnalyzer current=this;
                while (current!=null)
                {
                    TableInfo found = current.GetTables().SetCapacity(alias);
                    if (found==null && current.parent!=null)
                    {
                        current=current.parent;
                    }
                    else
                    {
                        return found;
                    }
                }
                result=null;
            }

            return result;
        }

        /// <summary>
        /// Created once per analyzer; the connection must also be an ISessionContext.
        /// </summary>
        private ParameterSet GetResolver()
        {
            if (this.resolver==null)
            {
                this.resolver=new SourceResolver(this, (ISessionContext)this.connection, this.source);
            }

            return this.resolver;
        }

        /// <summary>
        /// Created lazily, one per analyzer; a clone gets its own because Clone leaves this field
        /// unset.
        /// </summary>
        private ProcedureParameterReader GetParameterReader()
        {
            if (this.parameterReader==null)
            {
                this.parameterReader=new ProcedureParameterReader(this);
            }

            return this.parameterReader;
        }

        /// <summary>
        /// Copies connection, source, cache and flags only. The cache is shared by reference, so
        /// columns loaded by a child are visible to the parent. Tables, resolver, reader, parent
        /// and connectionSource start unset, and callers set parent and source afterwards, as
        /// EmitColumn and BuildColumns do.
        /// </summary>
        protected internal ColumnAnalyzer Clone()
        {
            ColumnAnalyzer copy = new ColumnAnalyzer();
            copy.connection = this.connection;
            copy.source = this.source;
            copy.cache = this.cache;
            copy.flags = this.flags;
            return copy;
        }

        /// <summary>
        /// Bit values combined into flags; each is tested with &amp; &gt; 0.
        /// </summary>
        public static class AnalyzeFlags
        {
            /// <summary>
            /// Limits matchers to their strict pass and, through SetFlags, makes ResultCache use
            /// strict matching too.
            /// </summary>
            public static readonly int Deferred = 1;
            /// <summary>
            /// Used by ResultCache when it is not deferred. Since 2 &amp; 1 is 0, that matcher runs
            /// both passes.
            /// </summary>
            public static readonly int Immediate = 2;
            public static readonly int CaseInsensitive = 4;

        }

        /// <summary>
        /// Holds loaded column arrays per TableInfo in insertion order. The matcher is created on
        /// the first Store, which fixes the matching mode at that moment.
        /// </summary>
        internal sealed class ResultCache 
        {
            private ReferenceMatcher entries;
            private bool deferred;

            public ResultCache()
            {
                this.deferred= false;
            }
            public void SetDeferred(bool value)
            {
                this.deferred=value;
            }

            
            public void Store(TableInfo table, IColumnInfo[] columns)
            {
                if (this.entries==null)
                {
                    this.entries=new ReferenceMatcher(this.deferred ? ColumnAnalyzer.AnalyzeFlags.Deferred : ColumnAnalyzer.AnalyzeFlags.Immediate);
                }

                CacheEntry entry=new CacheEntry();
                entry.Reference=table;
                entry.Columns=columns;            
                // Appends without checking for an existing entry, so Find returns the earliest
                // matching entry.
                this.entries.Add(entry);
            }
            
            
            
            /// <summary>
            /// Returns null when nothing is stored or no entry matches. Unless deferred, a strict
            /// match on any entry wins over a loose match on an earlier one.
            /// </summary>
            public IColumnInfo[] Find(TableInfo table)
            {
                if (this.entries==null)
                {
                    return null;
                }
                else
                {
                    CacheEntry entry = this.entries.SetCapacity(table);
                    if (entry != null)
                    {
                        return entry.Columns;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            
            
        }

        internal sealed class CacheEntry
        {
            public TableInfo Reference;
            public IColumnInfo[] Columns;
        }
        
        /// <summary>
        /// ParameterSet that forwards provider, function, aggregate, schema and table-function
        /// lookups to a ConversionState for the session and source, but resolves columns through
        /// the owning analyzer's parameter reader.
        /// </summary>
        internal sealed class SourceResolver : ParameterSet
        {
            private ColumnAnalyzer analyzer;
            private ConversionState inner;
            public SourceResolver(ColumnAnalyzer analyzer, ISessionContext session, DbObject source)
            {
                this.analyzer = analyzer;
                inner=new ConversionState(session, source, null);
            }
            public override IResultSource GetProvider()
            {
                IResultSource result = inner.GetProvider();
                return result;
            }

            public override IValueConverter2 GetFunctions()
            {
                IValueConverter2 result = inner.GetFunctions();
                return result;
            }
            public override IValueConverter2 GetAggregates()
            {
                IValueConverter2 result = inner.GetAggregates();
                return result;
            }
            
            public override IEqualityChecker GetSchema()
            {
                IEqualityChecker result = inner.GetSchema();
                return result;
            }
            
            
            /// <summary>
            /// Aggregate terms never resolve to a column here; other expressions are resolved by
            /// the analyzer that created this resolver.
            /// </summary>
            public override IColumnInfo FindColumn(Expression column)
            {
                if (column is AggregateTerm)
                {
                    return null;
                }
                else
                {
                    return this.analyzer.GetParameterReader().ResolveValueParameter(column);
                }
            }
            public override FunctionResult ResolveTable(AggregateTerm function)
            {
                FunctionResult result = inner.ResolveTable(function);
                return result;
            }
            /// <summary>
            /// These two overrides return inherited state (eec and l) rather than values from
            /// inner.
            /// </summary>
            public override bool IsEnabled()
            {
                bool result = eec;
                return result;
            }
            public override SyncHashtable<string, object> GetContext()
            {
                SyncHashtable<string, object> result = this.l;
                return result;
            }
        }
        
        
        /// <summary>
        /// List searched by key with a match test, defined by each subclass, that has a strict and
        /// a loose form; flags decide whether the loose pass runs.
        /// </summary>
        internal abstract class MatchableList<TItem, TKey> : ItemList<TItem> where TItem:class
        {
            protected ItemList<TItem> items;
            protected int flags;

            protected abstract bool Matches(TItem item, TKey key, bool loose);

            protected MatchableList(int flags)
            {
                this.flags=flags;
                this.items=new ItemList<TItem>();
            }

            /// <summary>
            /// Returns the first item that matches key strictly. Without the Deferred bit it then
            /// falls back to the first loose match, and it returns null when neither pass finds
            /// one. Example: flags 4 runs both passes, flags 5 only the strict one.
            /// </summary>
            public TItem SetCapacity(TKey key)
            {
                if ((this.flags & ColumnAnalyzer.AnalyzeFlags.Deferred)>0)
                {
                    for (int index = 0; index < this.GetCount(); index++)
                    {
                        TItem item=this.GetItem(index);
                        if (this.Matches(item, key, false))
                        {
                            return item;
                        }
                    }
                }
                else
                {
                    for (int index = 0; index < this.GetCount(); index++)
                    {
                        TItem item=this.GetItem(index);
                        if (this.Matches(item, key, false))
                        {
                            return item;
                        }
                    }

                    for (int index = 0; index < this.GetCount(); index++)
                    {
                        TItem item=this.GetItem(index);
                        if (this.Matches(item, key, true))
                        {
                            return item;
                        }
                    }
                }



                return default(TItem);
            }
            
            /// <summary>
            /// A null array adds nothing; each element goes through Add, so any override of Add
            /// applies.
            /// </summary>
            public void AddRange(TItem[] values)
            {
                if (values!=null)
                {
                    for (int index = 0; index < values.Length; index++)
                    {
                        this.Add(values[index]);
                    }
                }
            }
            
            
            
            public int GetCount()
            {
                return this.Count;
            }
            
            public TItem GetItem(int index)
            {
                return this[index];
            }
        }
        
        /// <summary>
        /// Matches a table by H().C() when H() is set, otherwise by its own C(); the strict pass
        /// compares with StringUtil.Ar and the loose pass with StringUtil.Ay.
        /// </summary>
        internal sealed class TableMatcher : ColumnAnalyzer.MatchableList<TableInfo, string>
        {
            public TableMatcher(int flags) : base(flags)
            {
            }
            protected override bool Matches(TableInfo table, string name, bool loose)
            {
                string tableName;
                if (table.H()!=null)
                {
                    tableName=table.H().C();
                }
                else
                {
                    tableName=table.C();
                }

                if (loose)
                {
                    return StringUtil.Ay(tableName, name);
                }
                else
                {
                    return StringUtil.Ar(tableName, name);
                }
            }
        }
        
        /// <summary>
        /// Matches columns by mf(), using StringUtil.Ar for the strict pass and StringUtil.Ay for
        /// the loose pass.
        /// </summary>
        internal sealed class ColumnMatcher : ColumnAnalyzer.MatchableList<IColumnInfo, string>
        {
            public ColumnMatcher(int flags) : base(flags)
            {
            }

            protected override bool Matches(IColumnInfo column, string name, bool loose)
            {
                if (loose)
                {
                    return StringUtil.Ay(column.mf(), name);
                }
                else
                {
                    return StringUtil.Ar(column.mf(), name);
                }

            }
        }
        
        /// <summary>
        /// An entry matches when its I() and V() agree with the table's, each checked only when the
        /// entry's value is non-null, and its A() agrees too. So an entry stored with a null I()
        /// matches a probe with any I().
        /// </summary>
        internal sealed class ReferenceMatcher : ColumnAnalyzer.MatchableList<ColumnAnalyzer.CacheEntry, TableInfo>
        {
            public ReferenceMatcher(int flags) : base(flags)
            {
            }
            protected override bool Matches(ColumnAnalyzer.CacheEntry entry, TableInfo table, bool loose)
            {
                if (loose)
                {
                    if (entry.Reference.I()!=null && !StringUtil.Ay(entry.Reference.I(), table.I()))
                    {
                        return false;
                    }

                    if (entry.Reference.V()!=null && !StringUtil.Ay(entry.Reference.V(), table.V()))
                    {
                        return false;
                    }

                    if (StringUtil.Ay(entry.Reference.A(), table.A()))
                    {
                        return true;
                    }
                    
                }
                else
                {
                    if (entry.Reference.I()!=null && !StringUtil.Ar(entry.Reference.I(), table.I()))
                    {
                        return false;
                    }

                    if (entry.Reference.V()!=null && !StringUtil.Ar(entry.Reference.V(), table.V()))
                    {
                        return false;
                    }

                    if (StringUtil.Ar(entry.Reference.A(), table.A()))
                    {
                        return true;
                    }
                }



                return false;
            }
        }
        
    }
}
