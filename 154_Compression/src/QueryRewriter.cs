/*
 * Rewrites SELECT statements before they are prepared: for each table referenced in the query it
 * looks up extra sources (through overridable lookup methods), turns them into additional
 * predicates, and injects those predicates into the statement's WHERE clause, or replaces the
 * table with a filtered subquery. Prepare triggers ExpandQueryReferences, which collects every
 * statement node and, per node, fills ResolvedColumns from the existing equality predicates
 * (CollectEqualities), selects and classifies sources (ResolveSources, LimitSources,
 * ClassifySource), then applies them through the nested visitor classes. ResolvedColumns,
 * AliasLimits and the filter* fields are instance state shared between these steps. That state is
 * only valid during one ExpandQueryReferences pass, which clears it at the end.
 */
using cd;
using cj;
using System;
using System.Data;
using System.Diagnostics;

namespace Compression
{
    internal partial class QueryRewriter : ForwardingLayer
    {
        /// <summary>
        /// The connection this layer was created with, cast once in the constructor; every visitor
        /// and helper that needs the connection receives this object.
        /// </summary>
        protected internal DriverConnection context = null;
        /// <summary>
        /// Columns that the current statement already constrains with = or IN, keyed by a qualified
        /// or lower-cased column name. It is replaced with an empty table for every statement node
        /// and again after the whole pass.
        /// </summary>
        protected internal LookupTable<string, kgf> ResolvedColumns = new LookupTable<string, kgf>();
        /// <summary>
        /// Per-table limits on how many unconstrained sources LimitSources may add, keyed by
        /// lower-cased table name; a table without an entry gets a limit of 1. It is cleared at the
        /// end of each expansion pass.
        /// </summary>
        protected internal LookupTable<string, int> AliasLimits = new LookupTable<string, int>();
        /// <summary>
        /// When true, CollectEqualities descends only into AND nodes, so equalities inside other
        /// logical operators are not recorded as existing constraints.
        /// </summary>
        public bool PreserveJoins = false;
        /// <summary>
        /// The cast assumes the service context is a DriverConnection; any other context type
        /// throws InvalidCastException here.
        /// </summary>
        public QueryRewriter(ServiceContext serviceContext, ConnectionHandle handle) : base(serviceContext, handle)
        {
            context = (DriverConnection)serviceContext;
        }
        /// <summary>
        /// Rewrites the statement options in place before delegating, so the base layer always
        /// prepares the expanded query.
        /// </summary>
        public override IResultReader Prepare(IStatement statement, ExecuteOptions options, int timeout)
        {
            // The primary table reference is read from the options' G().P() node; when that node
            // is null, table stays null and expansion still runs.
            IStatementOptions statementOptions = statement.CC();
            ColumnRef table = null;
            if (statementOptions.G().P() != null)
            {
                table = statementOptions.G().P().nR();
            }
            // Expansion is skipped when ConfigReader.Vi reports so for this statement, when the
            // table passes tm() and its G() name matches "NativeQuery", or when DummyNames.m
            // accepts the name. A null table only depends on the Vi check.
            if (!ConfigReader.Vi(context, statement) && (table == null || !(table.tm() && StringUtil.HV(table.G(), "NativeQuery")) && !DummyNames.m(table.G())))
            {
                this.ExpandQueryReferences(statementOptions);
            }
            // Runs after the rewrite on purpose: the base layer sees the modified options.
            IResultReader reader = base.Prepare(statement, options, timeout);
            return reader;
        }
        /// <summary>
        /// Only SELECT operations are rewritten; other operation kinds pass through untouched and
        /// leave the shared state as it was.
        /// </summary>
        public virtual void ExpandQueryReferences(IStatementOptions options)
        {
            if (options.G().j() == OperationKind.Select)
            {
                QueryRewriter.ReferenceCollector collector = new QueryRewriter.ReferenceCollector(options.G());
                // Yields every ExpressionNode in the query in visit order, outer nodes before the
                // nodes nested inside them, so each nested statement is handled on its own.
                ItemList<ExpressionNode> statements = collector.Collect();
                ItemEnumerator<ExpressionNode> enumerator = statements.i();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        ExpressionNode statement = enumerator.Current;
                        // A fresh table for each node keeps equalities from one statement from
                        // counting as constraints in another.
                        ResolvedColumns = new LookupTable<string, kgf>();
                        ColumnRef table;
                        // VALUES nodes and nodes without a table reference are skipped; the
                        // assignment inside the condition only runs once the ValuesNode test
                        // fails.
                        if ((object)statement is ValuesNode || (table = statement.nR()) == null)
                        {
                            continue;
                        }
                        // Plain table references get sources joined directly. References rejected
                        // by tW(), nodes where nb() holds, dummy names and table functions are
                        // skipped here; nb() nodes go to ResolveNestedReferences below instead.
                        if (!table.tW() && !statement.nb() && !DummyNames.m(table.G()) && !TableFunctionHelper.X(table))
                        {
                            this.ApplyJoins(statement, table.m(), table.e(), table.G(), table.h());
                        }
                        if (statement.nb())
                        {
                            this.ResolveNestedReferences(statement);
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                // Clears both lookup tables so nothing from this query carries over to the next
                // Prepare call on the same layer.
                ResolvedColumns = new LookupTable<string, kgf>();
                AliasLimits = new LookupTable<string, int>();
            }
        }
        /// <summary>
        /// Merges the statement's existing constraints on the source's ColumnNames into the
        /// source's own filter. The passed SourceInfo is changed in place. Sources without
        /// ColumnNames are left alone.
        /// </summary>
        public void AppendFilter(ExpressionNode statement, QueryRewriter.SourceInfo source)
        {
            if (source.ColumnNames != null && source.ColumnNames.Length > 0)
            {
                // Rebinding keeps only comparisons of those columns against literals, so a null
                // result means nothing usable was found and the source stays unchanged.
                Direction filter = this.RebindFilter((ExpressionNode2)statement.np(), source);
                if (filter != null)
                {
                    // Three cases: an existing Condition is ANDed with the new filter; a text
                    // WhereClause gets the rendered filter appended; otherwise the filter becomes
                    // the Condition.
                    if (source.Condition != null)
                    {
                        source.Condition = new LogicalExpression(source.Condition, LogicalOperator.And, filter);
                    }
                    else
                    {
                        // Example: WhereClause "WHERE status = 'A'" and a filter rendering as
                        // "ORDERS.ID = 5" become "WHERE status = 'A' AND (ORDERS.ID = 5)".
                        if (source.WhereClause != null)
                        {
                            try
                            {
                                // Rendering failures are rethrown as CodedException with the
                                // original exception attached.
                                source.WhereClause += " AND (" + HgO.j().z(filter) + ")";
                            }
                            catch (Exception ex)
                            {
                                throw new CodedException("", StringUtil.yF(ex), ex);
                            }
                        }
                        else
                        {
                            source.Condition = filter;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// ResolveSources decides which sources apply, and it may already change the statement.
        /// Each accepted source then gets a JoinBuilderVisitor pass that injects its filter into
        /// the WHERE clause of the statement.
        /// </summary>
        public virtual void ApplyJoins(ExpressionNode statement, string catalog, string schema, string table, string alias)
        {
            ItemList<QueryRewriter.SourceInfo> sources = this.ResolveSources(statement, catalog, schema, table, alias);
            ItemEnumerator<QueryRewriter.SourceInfo> enumerator = sources.i();
            try
            {
                while (enumerator.MoveNext())
                {
                    QueryRewriter.SourceInfo source = enumerator.Current;
                    // A new visitor per source, because the visitor keeps per-run state (generated
                    // nodes, skip flag) that must not leak between sources.
                    new QueryRewriter.JoinBuilderVisitor(context, catalog, schema, table, alias, source).Execute(statement);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }
        /// <summary>
        /// Returns only the sources that still need a JoinBuilderVisitor pass. Sources of kind Keys
        /// may instead be applied directly by JoinRemovalVisitor and are then left out.
        /// </summary>
        private ItemList<QueryRewriter.SourceInfo> ResolveSources(ExpressionNode statement, string catalog, string schema, string table, string alias)
        {
            // These fields are read later by MatchesSourceColumn during AppendFilter, so they must
            // be set before any AppendFilter call below.
            filterCatalog = catalog;
            filterSchema = schema;
            filterTable = table;
            filterAlias = alias;
            // Fills ResolvedColumns from the statement's np() expression before sources are
            // limited, because LimitSources and the Keys case both read it.
            if (statement.np() != null)
            {
                this.CollectEqualities(statement.np(), table, alias);
            }
            // Candidates come from the overridable LookupSources chain; FindSources returns null
            // in this class, so without an override the result is empty.
            ItemList<QueryRewriter.SourceInfo> candidates = LookupSources(statement, catalog, schema, table, alias);
            ItemList<QueryRewriter.SourceInfo> result = new ItemList<QueryRewriter.SourceInfo>();
            if (candidates != null && candidates.bC() > 0)
            {
                // Keeps at most the allowed number of unconstrained sources; see LimitSources.
                candidates = LimitSources(table, alias, candidates);
                // Counts Values and Column sources so only the first of them is applied; later
                // ones are classified but dropped.
                int singleCount = 0;
                ItemEnumerator<QueryRewriter.SourceInfo> enumerator = candidates.i();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        QueryRewriter.SourceInfo source = enumerator.Current;
                        // The kind is stored on the source because JoinBuilderVisitor.BuildQuery
                        // and RebindFilter branch on it later.
                        QueryRewriter.SourceKind kind = ClassifySource(source, context);
                        source.Kind = kind;
                        // Values and Column are applied once per call, Keys only when the query
                        // does not already constrain every key, None never, and Filter and Link
                        // (the default branch) always.
                        switch (kind)
                        {
                            // Example: with two Column sources, the first gets its filter and
                            // joins the result, and singleCount becomes 1; the second only raises
                            // singleCount to 2.
                            case QueryRewriter.SourceKind.Values:
                            case QueryRewriter.SourceKind.Column:
                                if (singleCount == 0)
                                {
                                    AppendFilter(statement, source);
                                    result.Add(source);
                                }
                                singleCount++;
                                break;
                            // Each key counts as matched if ResolvedColumns holds it either bare
                            // and lower-cased or qualified with the table alias.
                            case QueryRewriter.SourceKind.Keys:
                                {
                                    int matched = 0;
                                    string[] keys = source.Keys;
                                    int index = 0;
                                    while (index < keys.Length)
                                    {
                                        string key = keys[index];
                                        // Example: Keys {"Id","Region"} with ResolvedColumns
                                        // holding "id" gives matched = 1, which is below 2, so the
                                        // source is applied.
                                        if (ResolvedColumns.ContainsKey(key.ToLower()))
                                        {
                                            matched++;
                                        }
                                        else if (ResolvedColumns.ContainsKey(this.QualifyName(alias, key)))
                                        {
                                            matched++;
                                        }
                                        index++;
                                    }
                                    // When every key is already constrained the source is skipped
                                    // entirely. Otherwise the filter is merged, and the source is
                                    // returned only if JoinRemovalVisitor reports that it left the
                                    // statement for JoinBuilderVisitor to handle.
                                    if (matched < source.Keys.Length)
                                    {
                                        AppendFilter(statement, source);
                                        QueryRewriter.JoinRemovalVisitor remover = new QueryRewriter.JoinRemovalVisitor(context, source, source.ColumnNames, catalog, schema, table, alias);
                                        // JoinRemovalVisitor receives source.ColumnNames as its
                                        // key columns, not source.Keys.
                                        if (remover.Execute(statement))
                                        {
                                            result.Add(source);
                                        }
                                    }
                                    break;
                                }
                            // ClassifySource returns None when no field identifies a usable
                            // source; such sources are dropped.
                            case QueryRewriter.SourceKind.None:
                                break;
                            // Filter and Link sources land here and are always applied.
                            default:
                                AppendFilter(statement, source);
                                result.Add(source);
                                break;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            // Empty when there were no candidates, never null.
            return result;
        }
        /// <summary>
        /// Handles statements where nb() holds: sources are gathered for the main table and for
        /// every clause table, keyed by alias, and then the NestedQueryVisitor replaces each
        /// matching reference with a filtered subquery.
        /// </summary>
        public virtual void ResolveNestedReferences(ExpressionNode statement)
        {
            // Maps each table alias to the sources found for it; only aliases with at least one
            // source are stored.
            LookupTable<string, ItemList<QueryRewriter.SourceInfo>> sources = new LookupTable<string, ItemList<QueryRewriter.SourceInfo>>();
            this.CollectSources(statement, statement.nR(), sources);
            // ResolvedColumns is not reset between these tables, so equalities recorded for
            // earlier tables of this statement stay visible to later ResolveSources calls.
            ExpressionEnumerator<ClauseNode> enumerator = statement.JO().e();
            try
            {
                while (enumerator.MoveNext())
                {
                    ClauseNode clause = enumerator.Current;
                    this.CollectSources(statement, clause.s(), sources);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            // The visitor receives the whole statement and rewrites the table references whose
            // alias appears in sources.
            new QueryRewriter.NestedQueryVisitor(context, sources).Execute(statement);
        }
        /// <summary>
        /// References rejected by tW() are skipped. For the others, ResolveSources runs with the
        /// reference's catalog, schema, name and alias, and non-empty results are stored under the
        /// alias through T.
        /// </summary>
        private void CollectSources(ExpressionNode statement, ColumnRef table, LookupTable<string, ItemList<QueryRewriter.SourceInfo>> sources)
        {
            if (!table.tW())
            {
                string alias = table.h();
                ItemList<QueryRewriter.SourceInfo> found = this.ResolveSources(statement, table.m(), table.e(), table.G(), alias);
                if (table != null && found.bC() > 0)
                {
                    sources.T(alias, found);
                }
            }
        }
        /// <summary>
        /// Builds a filter for the source's table from the parts of expression that compare one of
        /// source.ColumnNames with a literal. AND nodes are split recursively. HRX nodes go to
        /// RebindCorrelated for Keys sources. Any other node yields null.
        /// </summary>
        private Direction RebindFilter(ExpressionNode2 expression, QueryRewriter.SourceInfo source)
        {
            // Only AND is split; an OR or other logical node falls through and returns null,
            // because a single branch of it cannot stand as a filter.
            if (expression is LogicalExpression && ((LogicalExpression)expression).N() == LogicalOperator.And)
            {
                LogicalExpression logical = (LogicalExpression)expression;
                Direction left = this.RebindFilter(logical.j(), source);
                Direction right = this.RebindFilter(logical.i(), source);
                // Branches with nothing to rebind drop out. Example: "t.id = 5 AND t.x > y" with
                // ColumnNames {"id"} yields just the rebound "id = 5", since the right branch
                // gives null.
                if (left != null && right != null)
                {
                    return new LogicalExpression(left, logical.N(), right);
                }
                else
                {
                    if (left != null)
                    {
                        return left;
                    }
                    else
                    {
                        return right;
                    }
                }
            }
            // For Keys sources, an HRX node is handed to RebindCorrelated, which keeps its
            // operator and right side.
            if (expression is HRX && source.Kind == QueryRewriter.SourceKind.Keys)
            {
                return this.RebindCorrelated(expression, source);
            }
            // Only the first column in ColumnNames that matches a usable side produces a result;
            // the loop returns as soon as one is rebuilt.
            if (expression is ComparisonExpression)
            {
                ComparisonExpression comparison = (ComparisonExpression)expression;
                string[] columns = source.ColumnNames;
                int index = 0;
                while (index < columns.Length)
                {
                    string column = columns[index];
                    ExpressionNode2 left = comparison.m();
                    ExpressionNode2 right = comparison.e();
                    // A qualified column must name the table being rewritten.
                    if (MatchesSourceColumn(left, column))
                    {
                        // The other side must be a ConstantExpression or TypedLiteral; a
                        // comparison between two columns is not moved.
                        if (right is ConstantExpression || right is TypedLiteral)
                        {
                            // The column name goes through the source's alias map, and the
                            // reference is rebuilt against source.TableName, keeping the
                            // comparison's other arguments (l, B, r) as they were.
                            string name = this.MapAlias(((EntityTypeMarker)left).i(), source.GetAliases());
                            EntityTypeMarker reference = new EntityTypeMarker(ColumnRef.i(source.TableName).D(), name);
                            ComparisonExpression rebound = new ComparisonExpression(reference, comparison.l(), comparison.B(), right, comparison.r());
                            return rebound;
                        }
                    }
                    else
                    {
                        if (MatchesSourceColumn(right, column))
                        {
                            if (left is ConstantExpression || left is TypedLiteral)
                            {
                                string name = this.MapAlias(((EntityTypeMarker)right).i(), source.GetAliases());
                                EntityTypeMarker reference = new EntityTypeMarker(ColumnRef.i(source.TableName).D(), name);
                                ComparisonExpression rebound = new ComparisonExpression(left, comparison.l(), comparison.B(), reference, comparison.r());
                                return rebound;
                            }
                        }
                    }
                    index++;
                }
            }
            // Reached for unsupported node types and for comparisons that involve none of the
            // ColumnNames.
            return null;
        }
        /// <summary>
        /// The table currently being resolved, set by ResolveSources and read by
        /// MatchesSourceColumn.
        /// </summary>
        private string filterCatalog, filterSchema, filterTable, filterAlias;
        /// <summary>
        /// True when the operand is a column whose i() name matches column through StringUtil.HV,
        /// and it is either unqualified or qualified with the table held in the filter fields.
        /// </summary>
        private bool MatchesSourceColumn(ExpressionNode2 operand, string column)
        {
            if (!(operand is EntityTypeMarker) || !StringUtil.HV(((EntityTypeMarker)operand).i(), column))
            {
                return false;
            }
            ColumnRef table = ((EntityTypeMarker)operand).nY();
            // An unqualified column, or no current filter table, counts as a match; a qualified
            // one must pass MatchesTable.
            return table == null || filterTable == null || MatchesTable(table, filterCatalog, filterSchema, filterTable, filterAlias);
        }
        /// <summary>
        /// Rewrites an HRX node whose left side is a column and whose right side is an
        /// ExpressionItem so that the column points at the source's table. Nodes of any other shape
        /// return null.
        /// </summary>
        public virtual Direction RebindCorrelated(ExpressionNode2 expression, QueryRewriter.SourceInfo source)
        {
            HRX subquery = (HRX)expression;
            // The HRX is read through ComparisonExpression casts, so its m() and e() are the two
            // sides compared here.
            if (!(((ComparisonExpression)subquery).m() is EntityTypeMarker && ((ComparisonExpression)subquery).e() is ExpressionItem))
            {
                return null;
            }
            string[] columns = source.ColumnNames;
            int index = 0;
            while (index < columns.Length)
            {
                string column = columns[index];
                // The match is against subquery.v(), not the column's own name; the replacement
                // column name still comes from the left side through MapAlias.
                if (StringUtil.HV(column, subquery.v()))
                {
                    string name = this.MapAlias(((EntityTypeMarker)((ComparisonExpression)subquery).m()).i(), source.GetAliases());
                    // The new HRX keeps the original m(), e() and l() arguments; only its first
                    // argument is replaced.
                    return new HRX(new EntityTypeMarker(ColumnRef.i(source.TableName).D(), name), subquery.m(), subquery.e(), subquery.l());
                }
                index++;
            }
            return null;
        }
        /// <summary>
        /// Convenience overload for a single column; see BuildColumnSql.
        /// </summary>
        public static string BuildColumnListFor(ColumnRef table, string column)
        {
            return QueryRewriter.BuildColumnSql(table, new string[] { column });
        }
        /// <summary>
        /// Produces the column-list text that is concatenated into "SELECT ... FROM ..." strings
        /// elsewhere in this file; failures are wrapped in CodedException.
        /// </summary>
        public static string BuildColumnSql(ColumnRef table, string[] columns)
        {
            try
            {
                IExpressionList<EntityProperty> list = QueryRewriter.CreateColumnList(table, columns);
                return HgO.j().Q(list);
            }
            catch (Exception ex)
            {
                throw new CodedException("", StringUtil.yF(ex), ex);
            }
        }
        /// <summary>
        /// Null or empty columns give null instead of an empty literal. BuildKeyFilter only calls
        /// this for Keys sources, whose Keys array is non-empty.
        /// </summary>
        public static TypedLiteral CreateColumnRefs(ColumnRef table, string[] columns)
        {
            if (columns == null || columns.Length == 0)
            {
                return null;
            }
            EntityTypeMarker[] references = new EntityTypeMarker[columns.Length];
            int index = 0;
            while (index < columns.Length)
            {
                references[index] = new EntityTypeMarker(table, columns[index]);
                index++;
            }
            return new TypedLiteral(references);
        }
        /// <summary>
        /// Single-column form of CreateColumnList, used for the inner select of Column sources.
        /// </summary>
        public static IExpressionList<EntityProperty> CreateColumnSet(ColumnRef table, string column)
        {
            return QueryRewriter.CreateColumnList(table, new string[] { column });
        }
        /// <summary>
        /// Builds one EntityTypeMarker per name, in the given order, all bound to the same table;
        /// columns must not be null.
        /// </summary>
        public static IExpressionList<EntityProperty> CreateColumnList(ColumnRef table, string[] columns)
        {
            IExpressionList<EntityProperty> list = new IExpressionList<EntityProperty>();
            int index = 0;
            while (index < columns.Length)
            {
                string column = columns[index];
                list.Add(new EntityTypeMarker(table, column));
                index++;
            }
            return list;
        }
        /// <summary>
        /// Produces the table text placed after FROM in the parsed fallback queries; failures are
        /// wrapped in CodedException.
        /// </summary>
        public static string BuildTableSql(ColumnRef table)
        {
            try
            {
                return HgO.j().PP(table);
            }
            catch (Exception ex)
            {
                throw new CodedException("", StringUtil.yF(ex), ex);
            }
        }
        /// <summary>
        /// Builds a select node over table with no dialect. Callers attach conditions through WI or
        /// WF afterwards.
        /// </summary>
        private static ExpandExpression CreateSelect(ColumnRef table, IExpressionList<EntityProperty> columns)
        {
            ExpandExpression select = new ExpandExpression((SqlDialect)null);
            // A null list means a single ComplexTypeMarker for the table is used as the column
            // list.
            if (columns == null)
            {
                columns = new IExpressionList<EntityProperty>();
                columns.Add(new ComplexTypeMarker(table));
            }
            select.WV(columns);
            select.WR(table);
            ExpandExpression result = select;
            return result;
        }
        /// <summary>
        /// Builds "SELECT ... FROM table WHERE (keys) IN (inner)", where inner selects the source's
        /// SelectColumns from source.TableName, filtered by its Condition or its WhereClause text.
        /// </summary>
        private static ExpandExpression BuildKeyFilter(QueryRewriter.SourceInfo source, ColumnRef table, string catalog, string schema)
        {
            // The key tuple is built on the target table, while the inner query uses the catalog
            // and schema of the target with the source's table name.
            TypedLiteral keys = QueryRewriter.CreateColumnRefs(table, source.Keys);
            ExpressionNode inner;
            ColumnRef sourceTable = ColumnRef.y(catalog, schema, source.TableName).D();
            if (source.Condition != null)
            {
                // A structured Condition takes priority; the WhereClause text is used only when
                // there is no Condition.
                inner = QueryRewriter.CreateSelect(sourceTable, QueryRewriter.CreateColumnList(sourceTable, source.SelectColumns));
                inner.WI(source.Condition);
            }
            else
            {
                QueryOperation query = null;
                // Text form: "SELECT <cols> FROM <table> " followed by the WhereClause text
                // (passed through StringUtil.Hn with ""). A parse error reported by k() is thrown,
                // wrapped in CodedException.
                query = QueryOperation.o("SELECT " + QueryRewriter.BuildColumnSql(sourceTable, source.SelectColumns) + " FROM " + QueryRewriter.BuildTableSql(sourceTable) + " " + StringUtil.Hn(source.WhereClause, ""));
                if (query.k() != null)
                {
                    Exception error = query.k();
                    throw new CodedException("", StringUtil.yF(error), error);
                }
                inner = query.N();
            }
            // The third argument is false and the operator is In, the same HRX form that
            // JoinBuilderVisitor builds for Column sources.
            HRX membership = new HRX(keys, inner, false, BinaryOperator.In);
            ExpandExpression select = QueryRewriter.CreateSelect(table, null);
            select.WI(membership);
            return select;
        }
        /// <summary>
        /// Translates a column name through the source's alias map, looked up by lower-cased name;
        /// an empty map or a missing key returns the name unchanged.
        /// </summary>
        private string MapAlias(string column, LookupTable<string, string> aliases)
        {
            // A SourceInfo created with the public constructor starts with an empty map, so names
            // pass through unchanged unless entries were added through GetAliases.
            if (aliases == null || aliases.w() == 0)
            {
                return column;
            }
            else
            {
                if (aliases.ContainsKey(column.ToLower()))
                {
                    return aliases.X(column.ToLower());
                }
            }
            return column;
        }
        /// <summary>
        /// Walks a predicate and records each column compared with = or IN (per IsJoinCandidate) in
        /// ResolvedColumns. It always returns false; its only effect is the recorded entries.
        /// </summary>
        public virtual bool CollectEqualities(ExpressionNode2 expression, string table, string alias)
        {
            if (expression is LogicalExpression)
            {
                LogicalExpression logical = (LogicalExpression)expression;
                // With PreserveJoins off, both sides of every logical node are walked whatever its
                // operator; with it on, only AND nodes are walked.
                if (!PreserveJoins || logical.N() == LogicalOperator.And)
                {
                    this.CollectEqualities(logical.j(), table, alias);
                    this.CollectEqualities(logical.i(), table, alias);
                }
            }
            else
            {
                // Nothing under a NOT is recorded, since a negated equality does not pin a
                // column's value.
                if (expression is NotExpression)
                {
                    return false;
                }
                // For HRX nodes, either the single left column or every column inside a left-hand
                // TypedLiteral tuple is registered against the same right side.
                if (expression is HRX)
                {
                    HRX subquery = (HRX)expression;
                    BinaryOperator op = subquery.l();
                    if (this.IsJoinCandidate(table, alias, subquery))
                    {
                        // Handled separately from the tuple case below, so "(a, b) IN (...)"
                        // registers both a and b.
                        if (((ComparisonExpression)subquery).m() is EntityTypeMarker)
                        {
                            EntityTypeMarker column = (EntityTypeMarker)((ComparisonExpression)subquery).m();
                            ExpressionNode2 value = ((ComparisonExpression)subquery).e();
                            this.RegisterColumn((ComparisonExpression)expression, op, column, value, alias);
                        }
                        else
                        {
                            // Tuple entries that are not columns are skipped.
                            if (((ComparisonExpression)subquery).m() is TypedLiteral)
                            {
                                TypedLiteral list = (TypedLiteral)((ComparisonExpression)subquery).m();
                                ExpressionNode2[] items = list.m();
                                int index = 0;
                                while (index < items.Length)
                                {
                                    ExpressionNode2 item = items[index];
                                    if (item is EntityTypeMarker)
                                    {
                                        this.RegisterColumn((ComparisonExpression)expression, op, (EntityTypeMarker)item, ((ComparisonExpression)subquery).e(), alias);
                                    }
                                    index++;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The column may be on either side; the left side is tried first. If neither
                    // side is a column, column stays null and RegisterColumn ignores the call.
                    if (expression is ComparisonExpression)
                    {
                        ComparisonExpression comparison = (ComparisonExpression)expression;
                        if (this.IsJoinCandidate(table, alias, comparison))
                        {
                            EntityTypeMarker column = null;
                            ExpressionNode2 value = null;
                            // Example: "5 = t.id" registers column t.id with value 5.
                            if (comparison.m() is EntityTypeMarker)
                            {
                                column = (EntityTypeMarker)comparison.m();
                                value = comparison.e();
                            }
                            else
                            {
                                if (comparison.e() is EntityTypeMarker)
                                {
                                    column = (EntityTypeMarker)comparison.e();
                                    value = comparison.m();
                                }
                            }
                            BinaryOperator op = comparison.l();
                            this.RegisterColumn(comparison, op, column, value, alias);
                        }
                    }
                }
            }
            // The return value carries no information; callers ignore it.
            return false;
        }
        /// <summary>
        /// Creates a kgf entry for column and stores it in ResolvedColumns. Nothing is stored
        /// unless column and value are present and value.nJ() is non-null.
        /// </summary>
        private void RegisterColumn(ComparisonExpression comparison, BinaryOperator op, EntityTypeMarker column, ExpressionNode2 value, string alias)
        {
            // A comparison against another column has no nJ() value, so column-to-column
            // conditions are not recorded as constraints.
            if (column != null && value != null && value.nJ() != null)
            {
                ColumnRef table = column.nY();
                kgf entry = new kgf();
                entry.X(column.i());
                // For IN, the entry gets the distinct constant texts from a right-hand
                // TypedLiteral list; non-constant items are skipped. A right side of any other
                // form leaves the list unset.
                if (op == BinaryOperator.In)
                {
                    // Reads comparison.e() itself, not value, so it inspects the right side even
                    // when the column was found on the left.
                    if (comparison.e() is TypedLiteral)
                    {
                        ExpressionNode2[] items = ((TypedLiteral)comparison.e()).m();
                        ItemList<string> values = new ItemList<string>();
                        int index = 0;
                        while (index < items.Length)
                        {
                            ExpressionNode2 item = items[index];
                            if (item is ConstantExpression)
                            {
                                string text = ((ConstantExpression)item).nJ().m((string)null);
                                // Duplicate texts are dropped. Example: IN ('A','B','A') stores
                                // ["A","B"].
                                if (!values.Contains(text))
                                {
                                    values.Add(text);
                                }
                            }
                            index++;
                        }
                        entry.u(values);
                    }
                }
                else
                {
                    // Non-IN operators store the single text of value.nJ() instead of a list.
                    entry.k(value.nJ().m((string)null));
                }
                entry.i(table);
                entry.P(op);
                // A qualified column is keyed by its table's alias, then its table name, then the
                // caller's alias, chained through StringUtil.Hn; an unqualified column is keyed by
                // its lower-cased name.
                if (table != null)
                {
                    // The alias parameter is overwritten here, so the key uses the column's own
                    // qualifier in place of the table being resolved.
                    alias = StringUtil.Hn(StringUtil.Hn(table.h(), table.G()), alias);
                    ResolvedColumns.T(this.QualifyName(alias, entry.a()), entry);
                }
                else
                {
                    // This bare key is the one ResolveSources checks first with key.ToLower().
                    ResolvedColumns.T(entry.a().ToLower(), entry);
                }
            }
        }
        /// <summary>
        /// The table and alias arguments are unused here; the decision rests only on the operator
        /// through IsJoinKindSupported.
        /// </summary>
        protected internal virtual bool IsJoinCandidate(string table, string alias, ComparisonExpression comparison)
        {
            bool supported = this.IsJoinKindSupported(comparison.l());
            return supported;
        }
        /// <summary>
        /// Only = and IN count; the other operators are never recorded as constraints.
        /// </summary>
        public virtual bool IsJoinKindSupported(BinaryOperator op)
        {
            bool supported = op == BinaryOperator.Equal || op == BinaryOperator.In;
            return supported;
        }
        /// <summary>
        /// Builds the ResolvedColumns key "alias.column", or just the column when
        /// StringUtil.Ts(alias) holds, and passes the result through StringUtil.Pa. A null column
        /// goes through StringUtil.Hn with "" first.
        /// </summary>
        protected internal virtual string QualifyName(string alias, string column)
        {
            column = StringUtil.Hn(column, "");
            string name = StringUtil.Pa(StringUtil.Ts(alias) ? column : alias + "." + column);
            return name;
        }
        /// <summary>
        /// Checks whether ResolvedColumns holds a constraint on column for this alias, optionally
        /// limited to the given operators.
        /// </summary>
        protected internal bool HasColumnOfKind(string alias, string column, params BinaryOperator[] operators)
        {
            // The column is lower-cased before the qualified lookup, and the bare lower-cased key
            // is tried as a fallback.
            column = StringUtil.Hn(column, "").ToLower();
            kgf entry = ResolvedColumns.X(this.QualifyName(alias, column));
            if (entry == null)
            {
                entry = ResolvedColumns.X(column);
            }
            if (entry == null)
            {
                return false;
            }
            // Rejects an entry whose k() value has an h() that does not match alias under
            // StringUtil.HV.
            if (entry.k() != null && !StringUtil.HV(entry.k().h(), alias))
            {
                return false;
            }
            // With no operators given, any recorded entry counts; LimitSources calls it this way.
            if (operators == null || operators.Length == 0)
            {
                return true;
            }
            // Otherwise the entry's stored operator c() must equal one of the operators passed in.
            BinaryOperator kind = entry.c();
            int index = 0;
            while (index < operators.Length)
            {
                BinaryOperator op = operators[index];
                if (op == kind)
                {
                    return true;
                }
                index++;
            }
            return false;
        }
        /// <summary>
        /// The statement, catalog, schema and alias are dropped along this delegation chain; each
        /// level can be overridden to use them.
        /// </summary>
        public virtual ItemList<QueryRewriter.SourceInfo> LookupSources(ExpressionNode statement, string catalog, string schema, string table, string alias)
        {
            ItemList<QueryRewriter.SourceInfo> sources = this.LookupSourcesByName(catalog, schema, table, alias);
            return sources;
        }
        public virtual ItemList<QueryRewriter.SourceInfo> LookupSourcesByName(string catalog, string schema, string table, string alias)
        {
            ItemList<QueryRewriter.SourceInfo> sources = this.LookupSourcesForTable(table, alias);
            return sources;
        }
        public virtual ItemList<QueryRewriter.SourceInfo> LookupSourcesForTable(string table, string alias)
        {
            ItemList<QueryRewriter.SourceInfo> sources = this.FindSources(table);
            return sources;
        }
        /// <summary>
        /// Returns null in this class; ResolveSources treats null like an empty list.
        /// </summary>
        public virtual ItemList<QueryRewriter.SourceInfo> FindSources(string table)
        {
            ItemList<QueryRewriter.SourceInfo> sources = null;
            return sources;
        }
        /// <summary>
        /// Chooses how a source is applied, checking fields in a fixed order: Keys, Filter, Link,
        /// Values, Column, then None. A source that fills several fields takes the first kind that
        /// matches.
        /// </summary>
        private static QueryRewriter.SourceKind ClassifySource(QueryRewriter.SourceInfo source, DriverConnection connection)
        {
            // Any non-empty Keys array wins, even if a WhereClause or KeyColumns is also set.
            if (source.Keys != null && source.Keys.Length > 0)
            {
                return QueryRewriter.SourceKind.Keys;
            }
            // Filter needs a WhereClause or a Condition and a TableName for which StringUtil.Ts
            // holds; its filter then applies to the target table itself.
            if (!(StringUtil.Ts(source.WhereClause) && source.Condition == null) && StringUtil.Ts(source.TableName))
            {
                return QueryRewriter.SourceKind.Filter;
            }
            // Link requires the connection's FI value for LinkColumn to pass the StringUtil.Ts
            // test negatively; a LinkColumn whose FI value fails that test falls through.
            if (source.LinkColumn != null && !StringUtil.Ts(connection.FI(source.LinkColumn)))
            {
                return QueryRewriter.SourceKind.Link;
            }
            // Values needs a non-empty KeyColumns array; JoinBuilderVisitor turns each entry into
            // a string constant in an IN list.
            if (source.KeyColumns != null && source.KeyColumns.Length > 0)
            {
                return QueryRewriter.SourceKind.Values;
            }
            // Column needs only the Column name; the IN subquery built later reads it from
            // source.TableName.
            if (!StringUtil.Ts(source.Column))
            {
                return QueryRewriter.SourceKind.Column;
            }
            return QueryRewriter.SourceKind.None;
        }
        /// <summary>
        /// Keeps unconstrained sources only while the number of sources already constrained plus
        /// those added stays below the table's limit, and only those whose policy resolves to
        /// AliasMode.Default.
        /// </summary>
        private ItemList<QueryRewriter.SourceInfo> LimitSources(string table, string alias, ItemList<QueryRewriter.SourceInfo> sources)
        {
            ItemList<QueryRewriter.SourceInfo> result = new ItemList<QueryRewriter.SourceInfo>();
            int count = 0;
            // The limit defaults to 1 when AliasLimits has no entry for the lower-cased table
            // name.
            int limit = AliasLimits.ContainsKey(table.ToLower()) ? AliasLimits.X(table.ToLower()) : 1;
            ItemEnumerator<QueryRewriter.SourceInfo> enumerator = sources.i();
            try
            {
                while (enumerator.MoveNext())
                {
                    QueryRewriter.SourceInfo source = enumerator.Current;
                    // First pass: sources whose Alias column is already constrained in the query
                    // count against the limit but are not returned.
                    if (this.HasColumnOfKind(alias, source.Alias))
                    {
                        count++;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            // Example with limit 1: two unconstrained sources leave count at 0, so the first is
            // added (count 1) and the second is refused. If one source was already constrained,
            // count starts at 1 and nothing is added.
            ItemEnumerator<QueryRewriter.SourceInfo> selector = sources.i();
            try
            {
                while (selector.MoveNext())
                {
                    QueryRewriter.SourceInfo source = selector.Current;
                    QueryRewriter.AliasMode mode = source.Policy.ResolvePolicy(context);
                    // Selection follows list order, so with a limit the earliest qualifying
                    // sources win.
                    if (!this.HasColumnOfKind(alias, source.Alias) && count < limit && mode == QueryRewriter.AliasMode.Default)
                    {
                        result.Add(source);
                        count++;
                    }
                }
            }
            finally
            {
                if (selector != null)
                {
                    ((IDisposable)selector).Dispose();
                }
            }
            return result;
        }
        /// <summary>
        /// Finds the first Huf handle in the connection's handle chain, reads ColumnInfo for every
        /// table in the query through it, and runs an HwE pass over the query with those per-table
        /// column filters.
        /// </summary>
        public static void ApplyColumnOverrides(DriverConnection connection, QueryOperation query)
        {
            ConnectionHandle handle = connection.FF();
            LookupTable<string, ColumnFilter> overrides = new LookupTable<string, ColumnFilter>();
            // Follows the chain from connection.FF() through KU() until the chain ends or a Huf
            // handle is found.
            for (; handle != null; handle = handle.KU())
            {
                // A new Huf reader is created from the connection; the Huf handle found in the
                // chain only marks that such a reader is used.
                if (handle is Huf)
                {
                    try
                    {
                        Huf reader = new Huf(connection, null);
                        IExpressionList<ColumnRef> tables = DummyNames.f(query.P());
                        ExpressionEnumerator<ColumnRef> enumerator = tables.e();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                // Tables for which the reader returns null get no entry; the rest
                                // are keyed by their G() name, so two tables with the same name
                                // share one entry.
                                ColumnRef table = enumerator.Current;
                                ColumnInfo[] columns = reader.n(table.m(), table.e(), table.G(), null);
                                if (columns != null)
                                {
                                    overrides.T(table.G(), new ColumnFilter(columns));
                                }
                            }
                        }
                        finally
                        {
                            if (enumerator != null)
                            {
                                ((IDisposable)enumerator).Dispose();
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Only the first Huf handle is used; an exception above ends the collection,
                    // and the overrides gathered up to that point are still applied.
                    break;
                }
            }
            // Runs even when no Huf handle exists, then with an empty overrides table.
            new HwE(connection, overrides).Ip(query);
        }
        /// <summary>
        /// A null reference never matches. Catalog, schema and alias are compared only when the
        /// reference carries them, so an unqualified reference matches on table name alone.
        /// </summary>
        private static bool MatchesTable(ColumnRef table, string catalog, string schema, string tableName, string alias)
        {
            if (table == null)
            {
                return false;
            }
            else
            {
                // Example: a reference with no catalog, schema "dbo" and no alias matches schema
                // "dbo", table "Orders" whatever catalog and alias are passed.
                if (!StringUtil.Ts(table.m()) && !StringUtil.HV(table.m(), catalog))
                {
                    return false;
                }
                else
                {
                    if (!StringUtil.Ts(table.e()) && !StringUtil.HV(table.e(), schema))
                    {
                        return false;
                    }
                    else
                    {
                        if (!StringUtil.Ts(table.h()) && !StringUtil.HV(table.h(), alias))
                        {
                            return false;
                        }
                    }
                }
            }
            // The name is compared last; every qualifier test above must have passed first.
            return StringUtil.HV(table.G(), tableName);
        }
        /// <summary>
        /// Describes one extra source for a table. Which fields are set decides its kind in
        /// ClassifySource, and AppendFilter adds to Condition or WhereClause while the query is
        /// expanded.
        /// </summary>
        public sealed class SourceInfo
        {
            public string Alias;
            public string[] Keys;
            public string TableName;
            public string Column;
            public string[] SelectColumns;
            public string LinkColumn;
            public Direction Condition;
            public string WhereClause;
            public string[] KeyColumns;
            public QueryRewriter.SourceKind Kind;
            public string[] ColumnNames;
            /// <summary>
            /// The public constructor sets only alias, table name and column; every array, the
            /// condition and the where text start null.
            /// </summary>
            public SourceInfo(string alias, string tableName, string column) : this(alias, (string[])null, tableName, column, (string[])null, (string[])null, (string)null, (Direction)null, (string)null)
            {
            }
            /// <summary>
            /// The alias map starts empty and GetAliases returns this same instance, so entries
            /// added by a caller are seen by MapAlias.
            /// </summary>
            private LookupTable<string, string> aliases = new LookupTable<string, string>();
            /// <summary>
            /// Every source starts with the shared default policy, which LimitSources accepts.
            /// </summary>
            public QueryRewriter.IAliasPolicy Policy = QueryRewriter.DefaultAliasPolicy.Instance;
            private SourceInfo(string alias, string[] keys, string tableName, string column, string[] selectColumns, string[] columnNames, string linkColumn, Direction condition, string whereClause)
            {
                this.Alias = alias;
                this.Keys = keys;
                this.TableName = tableName;
                this.Column = column;
                this.SelectColumns = selectColumns;
                this.ColumnNames = columnNames;
                this.LinkColumn = linkColumn;
                this.WhereClause = whereClause;
                this.Condition = condition;
            }
            /// <summary>
            /// Returns the live map rather than a copy.
            /// </summary>
            public LookupTable<string, string> GetAliases()
            {
                LookupTable<string, string> result = this.aliases;
                return result;
            }
        }
        /// <summary>
        /// Policy that always resolves to AliasMode.Default, so LimitSources never filters a source
        /// out on policy grounds.
        /// </summary>
        public sealed class DefaultAliasPolicy : QueryRewriter.IAliasPolicy
        {
            private DefaultAliasPolicy()
            {
            }
            /// <summary>
            /// The service context is ignored.
            /// </summary>
            public QueryRewriter.AliasMode ResolvePolicy(ServiceContext serviceContext)
            {
                QueryRewriter.AliasMode mode = QueryRewriter.AliasMode.Default;
                return mode;
            }
            /// <summary>
            /// Shared instance; the private constructor keeps this the only instance built in this
            /// file.
            /// </summary>
            public static QueryRewriter.IAliasPolicy Instance = new QueryRewriter.DefaultAliasPolicy();
        }
        /// <summary>
        /// Replaces table references whose alias has sources with a nested query over the same
        /// table that carries the sources' filters.
        /// </summary>
        private sealed class NestedQueryVisitor : NodeRewriter
        {
            private readonly DriverConnection connection;
            private readonly LookupTable<string, ItemList<QueryRewriter.SourceInfo>> sources;
            public NestedQueryVisitor(DriverConnection connection, LookupTable<string, ItemList<QueryRewriter.SourceInfo>> sources)
            {
                this.connection = connection;
                this.sources = sources;
            }
            public void Execute(IOperation node)
            {
                try
                {
                    base.Ip(node);
                }
                catch (Exception ex)
                {
                    throw new CodedException("", StringUtil.yF(ex));
                }
            }
            /// <summary>
            /// Null passes through unchanged; references whose alias has no entry in sources are
            /// returned after any base processing.
            /// </summary>
            protected override ColumnRef IU(ColumnRef table)
            {
                if (table == null)
                {
                    return table;
                }
                else
                {
                    // References that meet tW(), tt(), te() or have a B() value go through base
                    // processing first, and the result is used for the alias lookup below.
                    if (table.tW() || table.tt() || table.te() || table.B() != null)
                    {
                        table = base.IU(table);
                    }
                    // Looked up by h(), the key CollectSources stored the alias under.
                    if (!this.sources.ContainsKey(table.h()))
                    {
                        return table;
                    }
                    ItemList<QueryRewriter.SourceInfo> found = this.sources.X(table.h());
                    // The inner query selects from the same catalog, schema and table under the
                    // same alias, with the default column list from CreateSelect.
                    ExpandExpression select = QueryRewriter.CreateSelect(ColumnRef.y(table.m(), table.e(), table.G()).e(table.h()).D(), null);
                    QueryOperation query = new QueryOperation(select);
                    // When the connection's RewriteQueries option is on, the query is first passed
                    // through cb.j with a ResultSet built for it.
                    if (this.connection.VI(ColumnKind.RewriteQueries, false))
                    {
                        query = cb.j(query, new ResultSet().IM(this.connection, query));
                    }
                    // Overrides are applied before the source filters are injected, so the filters
                    // are added to an already adjusted statement.
                    QueryRewriter.ApplyColumnOverrides(this.connection, query);
                    ExpressionNode statement = query.N();
                    ItemEnumerator<QueryRewriter.SourceInfo> enumerator = found.i();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            QueryRewriter.SourceInfo source = enumerator.Current;
                            // Each source injects its own filter into the inner statement, one
                            // visitor per source.
                            new QueryRewriter.JoinBuilderVisitor(this.connection, table.m(), table.e(), table.G(), table.h(), source).Execute(statement);
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                    // The reference is rebuilt as "NESTED_QUERY" under the original alias, with
                    // the built statement passed to Q and the original reference's other values
                    // passed along through the builder calls.
                    return ColumnRef.y(table.m(), table.e(), "NESTED_QUERY").e(table.h()).o(table.v()).j(table.P()).Q(statement).h(table.B()).m(table.i()).u(table.z()).D();
                }
            }
        }
        /// <summary>
        /// Adds one source's filter to each statement that references the target table with the
        /// given alias. The filter is built as a standalone query on the target table and its
        /// predicate is ANDed into the WHERE position.
        /// </summary>
        private sealed class JoinBuilderVisitor : NodeRewriter
        {
            /// <summary>
            /// Guards against adding the filter twice to the same node; it is reset each time a
            /// node is entered.
            /// </summary>
            private bool filterApplied = false;
            private readonly string tableName;
            private readonly string schema;
            private readonly string catalog;
            private readonly DriverConnection connection;
            private readonly string alias;
            private readonly QueryRewriter.SourceInfo source;
            /// <summary>
            /// Set when a visited table reference meets tW(), so the next node entered is skipped
            /// once rather than rewritten.
            /// </summary>
            private bool skipNext = false;
            /// <summary>
            /// Table references seen since the current node was entered; HasTargetTable scans them.
            /// </summary>
            private ItemList<ColumnRef> visitedTables = new ItemList<ColumnRef>();
            /// <summary>
            /// Subquery nodes this visitor created itself; they are never entered, so an injected
            /// filter is not filtered again.
            /// </summary>
            private readonly ItemList<IOperation> generatedNodes = new ItemList<IOperation>();
            public JoinBuilderVisitor(DriverConnection connection, string catalog, string schema, string tableName, string alias, QueryRewriter.SourceInfo source)
            {
                this.connection = connection;
                this.tableName = tableName;
                this.schema = schema;
                this.catalog = catalog;
                this.alias = alias;
                this.source = source;
            }
            public void Execute(IOperation node)
            {
                try
                {
                    this.Ip(node);
                }
                catch (Exception ex)
                {
                    throw new CodedException("", StringUtil.yF(ex));
                }
            }
            /// <summary>
            /// Each entered node starts with a clean filter flag and table list, so a nested
            /// statement decides on its own whether it references the target.
            /// </summary>
            protected override bool Ip(IOperation node)
            {
                // The skip is consumed at once, so only the node right after a tW() reference is
                // passed over.
                if (this.skipNext)
                {
                    this.skipNext = false;
                    return false;
                }
                else
                {
                    this.filterApplied = false;
                    this.visitedTables = new ItemList<ColumnRef>();
                    // Stops descent into a subquery added by BuildFilter earlier in this pass.
                    if (this.generatedNodes.Contains(node))
                    {
                        return false;
                    }
                }
                return base.Ip(node);
            }
            /// <summary>
            /// Records the reference before base processing, so HasTargetTable sees it once the
            /// WHERE position is reached.
            /// </summary>
            protected override ColumnRef IU(ColumnRef table)
            {
                // tW() references are not recorded and arm the skip flag instead.
                this.skipNext = table.tW();
                if (!this.skipNext)
                {
                    this.visitedTables.Add(table);
                }
                ColumnRef result = base.IU(table);
                return result;
            }
            /// <summary>
            /// At the WHERE position (bas equals HAP.Where), the source filter is added once per
            /// node, and only if this node references the target table.
            /// </summary>
            protected override Direction IU(Direction predicate)
            {
                // The filtered WHERE predicate still goes through base processing afterwards.
                if (this.bas == HAP.Where && !this.filterApplied)
                {
                    if (this.HasTargetTable())
                    {
                        this.filterApplied = true;
                        Direction filter = this.BuildFilter();
                        if (filter is HRX)
                        {
                            this.generatedNodes.Add(((HRX)filter).m());
                        }
                        // With no existing predicate the filter stands alone; otherwise it is
                        // ANDed after the original, so the original conditions keep their place.
                        predicate = predicate == null ? filter : new LogicalExpression(predicate, LogicalOperator.And, filter);
                    }
                }
                Direction result = base.IU(predicate);
                return result;
            }
            /// <summary>
            /// True when any visited reference has both the target table name and the target alias
            /// under StringUtil.HV; a reference with the right name but another alias does not
            /// count.
            /// </summary>
            private bool HasTargetTable()
            {
                bool found = false;
                ItemEnumerator<ColumnRef> enumerator = this.visitedTables.i();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        ColumnRef table = enumerator.Current;
                        // The |= keeps scanning after a match; the result is the same as stopping
                        // early.
                        found |= StringUtil.HV(table.G(), this.tableName) && StringUtil.HV(table.h(), this.alias);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                return found;
            }
            /// <summary>
            /// Prepares the generated query with the "ResolveTableAlias" option, an HwO pass and
            /// the column overrides, then returns its np() expression as the filter. Returns null
            /// when BuildQuery has nothing for the source kind.
            /// </summary>
            private Direction BuildFilter()
            {
                QueryOperation query = this.BuildQuery();
                if (query == null)
                {
                    return null;
                }
                // The option is applied first so that the HwO pass and the overrides work on the
                // prepared query.
                query.FS(ICache.a(new[] { "ResolveTableAlias" }), this.connection);
                new HwO(this.connection).Ip(query);
                QueryRewriter.ApplyColumnOverrides(this.connection, query);
                // Only the np() expression of the prepared statement is kept; the rest of the
                // generated query is discarded.
                return query.N().np();
            }
            /// <summary>
            /// Builds a SELECT on the target table whose condition expresses the source, with one
            /// form per kind.
            /// </summary>
            private QueryOperation BuildQuery()
            {
                ColumnRef target = ColumnRef.y(this.catalog, this.schema, this.tableName).e(this.alias).D();
                // Filter sources constrain the target table itself, with their Condition, or by
                // parsing "SELECT * FROM <table> " followed by their WhereClause text.
                if (this.source.Kind == QueryRewriter.SourceKind.Filter)
                {
                    if (this.source.Condition != null)
                    {
                        ExpandExpression select = QueryRewriter.CreateSelect(target, null);
                        select.WI(this.source.Condition);
                        return new QueryOperation(select);
                    }
                    string tableSql = null;
                    tableSql = QueryRewriter.BuildTableSql(target);
                    // Example: WhereClause "WHERE Active = 1" produces "SELECT * FROM <target>
                    // WHERE Active = 1". The WhereClause must therefore carry its own WHERE
                    // keyword.
                    QueryOperation query = QueryOperation.o("SELECT * FROM " + tableSql + " " + StringUtil.Hn(this.source.WhereClause, ""));
                    if (query.k() != null)
                    {
                        Exception error = query.k();
                        throw new CodedException("", StringUtil.yF(error), error);
                    }
                    return query;
                }
                else
                {
                    // Link: the target's column named by source.Alias must equal the connection's
                    // FI value for LinkColumn, passed as a string constant.
                    if (this.source.Kind == QueryRewriter.SourceKind.Link)
                    {
                        EntityTypeMarker column = new EntityTypeMarker(target, this.source.Alias);
                        // The value is read from the connection each time the query is built, not
                        // when the source was classified.
                        ConstantExpression value = new ConstantExpression(new ValueSource(PXD.String, this.connection.FI(this.source.LinkColumn)));
                        ExpandExpression select = QueryRewriter.CreateSelect(target, null);
                        select.WF(new ComparisonExpression(column, BinaryOperator.Equal, value));
                        return new QueryOperation(select);
                    }
                    else
                    {
                        // Values: the target's column named by source.Alias must be IN the
                        // KeyColumns entries, each passed as a string constant.
                        if (this.source.Kind == QueryRewriter.SourceKind.Values)
                        {
                            ExpressionNode2[] values = new ExpressionNode2[this.source.KeyColumns.Length];
                            int index = 0;
                            while (index < this.source.KeyColumns.Length)
                            {
                                values[index] = new ConstantExpression(PXD.String, this.source.KeyColumns[index]);
                                index++;
                            }
                            EntityTypeMarker column = new EntityTypeMarker(target, this.source.Alias);
                            TypedLiteral list = new TypedLiteral(values);
                            ExpandExpression select = QueryRewriter.CreateSelect(target, null);
                            select.WF(new ComparisonExpression(column, BinaryOperator.In, list));
                            return new QueryOperation(select);
                        }
                        else
                        {
                            // Column: the target's column named by source.Alias must be IN a
                            // subquery selecting source.Column from source.TableName, using the
                            // same catalog and schema as the target.
                            if (this.source.Kind == QueryRewriter.SourceKind.Column)
                            {
                                EntityTypeMarker column = new EntityTypeMarker(target, this.source.Alias);
                                ColumnRef sourceTable = ColumnRef.y(this.catalog, this.schema, this.source.TableName).D();
                                ExpressionNode inner;
                                if (this.source.Condition != null)
                                {
                                    inner = QueryRewriter.CreateSelect(sourceTable, QueryRewriter.CreateColumnSet(sourceTable, this.source.Column));
                                    inner.WI(this.source.Condition);
                                }
                                else
                                {
                                    // Used when there is no Condition; a parse error reported by
                                    // k() is thrown, wrapped in CodedException.
                                    QueryOperation query = QueryOperation.o("SELECT " + QueryRewriter.BuildColumnListFor(sourceTable, this.source.Column) + " FROM " + QueryRewriter.BuildTableSql(sourceTable) + " " + StringUtil.Hn(this.source.WhereClause, ""));
                                    if (query.k() != null)
                                    {
                                        Exception error = query.k();
                                        throw new CodedException("", StringUtil.yF(error), error);
                                    }
                                    inner = query.N();
                                }
                                // The same HRX form as in BuildKeyFilter, but for a single column.
                                HRX membership = new HRX(column, inner, false, BinaryOperator.In);
                                ExpandExpression select = QueryRewriter.CreateSelect(target, null);
                                select.WI(membership);
                                return new QueryOperation(select);
                            }
                            else
                            {
                                // Keys: a tuple IN subquery built by BuildKeyFilter.
                                if (this.source.Kind == QueryRewriter.SourceKind.Keys)
                                {
                                    return new QueryOperation(QueryRewriter.BuildKeyFilter(this.source, target, this.catalog, this.schema));
                                }
                            }
                        }
                    }
                }
                // None and any unlisted kind give null, which BuildFilter passes on.
                return null;
            }
        }
        /// <summary>
        /// Collects every ExpressionNode reachable from the query, including nested ones, for
        /// ExpandQueryReferences to handle one by one.
        /// </summary>
        private sealed class ReferenceCollector : NodeRewriter
        {
            private readonly QueryOperation query;
            private readonly ItemList<ExpressionNode> statements = new ItemList<ExpressionNode>();
            public ReferenceCollector(QueryOperation query)
            {
                this.query = query;
            }
            /// <summary>
            /// A node is added before its children are visited, so outer statements come before the
            /// ones nested inside them.
            /// </summary>
            protected override bool Ip(IOperation node)
            {
                if (node is ExpressionNode)
                {
                    this.statements.Add((ExpressionNode)node);
                }
                bool result = base.Ip(node);
                return result;
            }
            /// <summary>
            /// Visitor errors are rethrown as CodedException built from StringUtil.yF(ex) alone;
            /// the original exception is not attached.
            /// </summary>
            public ItemList<ExpressionNode> Collect()
            {
                try
                {
                    this.Ip(this.query);
                }
                catch (Exception ex)
                {
                    throw new CodedException("", StringUtil.yF(ex));
                }
                return this.statements;
            }
        }
        /// <summary>
        /// Removes WHERE comparisons on the source's key columns of the target table when the
        /// predicate is a plain AND of comparisons. Otherwise it replaces the target table with a
        /// key-filtered subquery.
        /// </summary>
        public sealed class JoinRemovalVisitor : NodeRewriter
        {
            private readonly string[] keyColumns;
            private readonly QueryRewriter.SourceInfo source;
            private readonly string catalog;
            private readonly string schema;
            private readonly string table;
            private readonly string alias;
            private readonly DriverConnection connection;
            /// <summary>
            /// Turns false on any OR-type node, NOT, or tuple HRX at the WHERE position; once
            /// false, no further comparisons are removed.
            /// </summary>
            private bool canRemove = true;
            public JoinRemovalVisitor(DriverConnection connection, QueryRewriter.SourceInfo source, string[] keyColumns, string catalog, string schema, string table, string alias)
            {
                this.keyColumns = keyColumns;
                this.source = source;
                this.catalog = catalog;
                this.schema = schema;
                this.table = table;
                this.alias = alias;
                this.connection = connection;
            }
            /// <summary>
            /// Returns true when the statement was left for JoinBuilderVisitor to filter. Returns
            /// false when the target table was replaced here and the source needs no further pass.
            /// </summary>
            public bool Execute(ExpressionNode statement)
            {
                try
                {
                    this.Ip(statement);
                    // Reached after the whole statement was visited, so a single unsupported
                    // predicate anywhere in WHERE leads to the replacement path.
                    if (!this.canRemove)
                    {
                        ColumnRef target = ColumnRef.y(this.catalog, this.schema, this.table).e(this.alias).D();
                        ExpandExpression select = QueryRewriter.BuildKeyFilter(this.source, target, this.catalog, this.schema);
                        if (this.connection.VI(ColumnKind.RewriteQueries, false))
                        {
                            QueryOperation rewritten = new QueryOperation(select);
                            // With RewriteQueries on, the key-filter select goes through cb.j with
                            // a ResultSet, and the resulting P() select replaces it.
                            select = (ExpandExpression)cb.j(rewritten, new ResultSet().IM(this.connection, rewritten)).P();
                        }
                        // Every reference to the target table in the statement has the key-filter
                        // select attached by ColumnRewriter.
                        new QueryRewriter.ColumnRewriter(select, this.catalog, this.schema, this.table, this.alias).Process(statement);
                        QueryOperation query = new QueryOperation(statement);
                        query.FS(ICache.a(new[] { "ResolveTableAlias" }), this.connection);
                        QueryRewriter.ApplyColumnOverrides(this.connection, query);
                        // After the replacement, the statement is prepared with
                        // "ResolveTableAlias" and the column overrides, and false tells
                        // ResolveSources not to add this source to its result.
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    throw new CodedException("", StringUtil.yF(ex));
                }
                // The comparisons nulled during the visit are the only change in this case.
                return true;
            }
            /// <summary>
            /// Inspects predicates at the WHERE position: unsupported shapes clear canRemove, and
            /// comparisons on a key column of the target table are replaced by null.
            /// </summary>
            protected override Direction IU(Direction predicate)
            {
                if (this.bas == HAP.Where)
                {
                    if (predicate is LogicalExpression)
                    {
                        LogicalExpression logical = (LogicalExpression)predicate;
                        // Any logical operator other than AND makes dropping single comparisons
                        // unsafe, so removal is turned off.
                        if (logical.N() != LogicalOperator.And)
                        {
                            this.canRemove = false;
                        }
                    }
                    else
                    {
                        // Negations and tuple comparisons also turn removal off.
                        if (predicate is NotExpression || (predicate is HRX && ((ComparisonExpression)(HRX)predicate).m() is TypedLiteral))
                        {
                            this.canRemove = false;
                        }
                        else
                        {
                            // The column may be on either side of the comparison; the left side is
                            // checked first.
                            if (this.canRemove && predicate is ComparisonExpression)
                            {
                                ComparisonExpression comparison = (ComparisonExpression)predicate;
                                EntityTypeMarker column = null;
                                if (comparison.m() is EntityTypeMarker)
                                {
                                    column = (EntityTypeMarker)comparison.m();
                                }
                                else
                                {
                                    if (comparison.e() is EntityTypeMarker)
                                    {
                                        column = (EntityTypeMarker)comparison.e();
                                    }
                                }
                                if (column != null)
                                {
                                    string[] columns = this.keyColumns;
                                    int index = 0;
                                    while (index < columns.Length)
                                    {
                                        string name = columns[index];
                                        // The first matching key column removes the predicate; the
                                        // others are not checked.
                                        if (this.MatchesColumn(column, this.catalog, this.schema, this.table, this.alias, name))
                                        {
                                            predicate = null;
                                            break;
                                        }
                                        index++;
                                    }
                                }
                            }
                        }
                    }
                }
                Direction result = base.IU(predicate);
                return result;
            }
            /// <summary>
            /// Matches an unqualified column, or one qualified with the target table, by i() name;
            /// a null column never matches.
            /// </summary>
            private bool MatchesColumn(EntityProperty column, string catalog, string schema, string table, string alias, string name)
            {
                if (column == null)
                {
                    return false;
                }
                else
                {
                    // Unlike MatchesSourceColumn, a null qualifier always passes here; only a
                    // qualifier that names another table rejects the column.
                    if (!(column.nY() == null || QueryRewriter.MatchesTable(column.nY(), catalog, schema, table, alias)))
                    {
                        return false;
                    }
                }
                return StringUtil.HV(column.i(), name);
            }
        }
        /// <summary>
        /// Attaches a given select to every table reference that matches the target catalog,
        /// schema, table and alias; all other references are visited normally.
        /// </summary>
        public sealed class ColumnRewriter : NodeRewriter
        {
            private readonly string catalog;
            private readonly string schema;
            private readonly string table;
            private readonly string alias;
            private readonly ExpandExpression replacement;
            public ColumnRewriter(ExpandExpression replacement, string catalog, string schema, string table, string alias)
            {
                this.catalog = catalog;
                this.schema = schema;
                this.table = table;
                this.alias = alias;
                this.replacement = replacement;
            }
            public void Process(IOperation node)
            {
                this.Ip(node);
            }
            /// <summary>
            /// Matching references are rebuilt from the original through ColumnRef.a with the
            /// replacement passed to Q, and their children are not visited further.
            /// </summary>
            protected override ColumnRef IU(ColumnRef reference)
            {
                // MatchesTable returns false for null, so null references go to base processing.
                if (QueryRewriter.MatchesTable(reference, this.catalog, this.schema, this.table, this.alias))
                {
                    return ColumnRef.a(reference).Q(this.replacement).D();
                }
                else
                {
                    return base.IU(reference);
                }
            }
        }
        /// <summary>
        /// Decides per connection context whether LimitSources may use a source; only
        /// AliasMode.Default admits it.
        /// </summary>
        public interface IAliasPolicy
        {
            QueryRewriter.AliasMode ResolvePolicy(ServiceContext serviceContext);
        }
    }
}
