/*
 * Rewrite passes over a query tree, each a RewriteVisitor built with the next pass and a shared
 * error list: wildcard expansion, resolution of bare table names through ExecutionState metadata,
 * removal of equality filters that compare a column with a one-column subquery over the same
 * table, and a rebuild of the condition and where parts. NestedQueryVisitor hands each nested
 * query it meets back to its pass through WriteResult, collecting failures in the error list
 * rather than throwing. OutputColumnRewriter and CountAwareRewriter are IPairComparer callbacks
 * that map column references onto a derived table's output list, and IdentifierTransformer
 * rebuilds a table reference according to a RewriteMode.
 */
using System;
using System.Collections.Generic;
namespace DataProviders
{
    /// <summary>
    /// Replaces wildcard items in a select list with explicit column references, working per simple
    /// query and recursing into both halves of a compound query.
    /// </summary>
    internal sealed class ExpandingColumnRewriter : RewriteVisitor
    {
        /// <summary>
        /// When true, a wildcard over a plain table is expanded from the column list ExecutionState
        /// reports, and the query's tables are collected before the select list is walked.
        /// </summary>
        private readonly bool resolveFromMetadata;
        /// <summary>
        /// Holds the qualifier list of the last query that had a non-empty one; a query with none
        /// leaves the previous list in place, so it persists across RewriteQuery calls on this
        /// instance.
        /// </summary>
        private ExprList<ColumnQualifier> qualifiers;
        /// <summary>
        /// Builds the pass with metadata lookup switched off, so plain-table wildcards stay
        /// unexpanded.
        /// </summary>
        public ExpandingColumnRewriter(RewriteVisitor next, ItemList<Exception> errorList)
            : this(next, errorList, false)
        {
        }
        public ExpandingColumnRewriter(RewriteVisitor next, ItemList<Exception> errorList, bool resolveFromMetadata)
            : base(next, errorList)
        {
            this.resolveFromMetadata = resolveFromMetadata;
        }
        //--------------------------------------------------------------------------------
        private void ExpandColumn(PseudoColumnNode column, ExprList<ExprNode> target, ExecutionState state, ExprList<TableReference> tables)
        {
            // A wildcard with no table adds nothing to target, so it disappears from the rebuilt
            // list.
            if (null == column.GetTable())
            {
                return;
            }
            // The else branch handles a table backed by a subquery whose own select list has no
            // wildcard; every other table goes through the first branch.
            if (!(column.GetTable().HasSource()	&& !column.GetTable().GetSource().HasWildcard()))
            {
                // Metadata expansion needs all three: a simple table, a non-null state and the
                // flag; otherwise the wildcard is kept as written.
                if (column.GetTable().IsSimple() && null != state && resolveFromMetadata)
                {
                    TableReference table = column.GetTable();
                    // A null tables list gives zero iterations. Matching is on the schema name,
                    // the value these builders store as the alias, so a wildcard like t.* picks
                    // the collected table carrying t and the lookup below uses that table's name
                    // parts.
                    for (int index = 0 ; index < (null == tables ? 0 : tables.GetCount()) ; index++)
                    {
                        TableReference candidate = tables.GetItem(index);
                        if (KeywordValidator.EqualsIgnoreCase(table.GetSchemaName(), candidate.GetSchemaName()))
                        {
                            table = candidate;
                            break;
                        }
                    }
                    // Each reported column becomes a ColumnRef qualified by the wildcard's own
                    // table, not by the matched candidate, so the output keeps the qualifier the
                    // query used.
                    ColumnInfo[] columns = state.GetColumns(table.GetRawText(), table.GetAliasName(), table.GetTableName());
                    for (int position = 0 ; position < columns.Length ; position++)
                    {
                        // Columns flagged IsPseudoColumn are left out; a missing or unparseable
                        // flag counts as false, so the column is included.
                        if(KeywordValidator.ToBoolean(columns[position].GetProperty(@"IsPseudoColumn"), false))
                        {
                        }
                        else
                        {
                            target.Add(new ColumnRef(column.GetTable(), columns[position].GetName()));
                        }
                    }
                }
                else
                {
                    // Kept as the unexpanded wildcard item.
                    target.Add(column);
                }
            }
            else
            {
                // For a derived table the expansion is the subquery's output names, each
                // re-qualified by the wildcard's table.
                ExprList<ExprNode> sourceColumns = column.GetTable().GetSource().GetSources();
                ExprList<ExprNode> duplicates = new ExprList<ExprNode>();
                // The checker marks a name seen before, so duplicates collects repeats of the
                // output names.
                FunctionNames.Collect<ExprNode>(sourceColumns, duplicates, new DistinctColumnChecker<ExprNode>());
                if (duplicates.GetCount() > 0)
                {
                    // The first repeat is reported; for a subquery listing id, name, id the
                    // message is "Column 'id' is ambiguous." and nothing is added to target.
                    throw ErrorFactory2.Create(@"Column Ambiguous Exception", @"Column '{0}' is ambiguous.", new object[] { duplicates.GetItem(0).GetName() });
                }
                for (int position = 0 ; position < sourceColumns.GetCount() ; position++)
                {
                    ExprNode item = sourceColumns.GetItem(position);
                    target.Add(new ColumnRef(column.GetTable(), item.GetName()));
                }
            }
        }
        /// <summary>
        /// Rewrites the select list of a query in place; compound queries are split so each simple
        /// part is expanded on its own, inner before outer.
        /// </summary>
        public override void RewriteQuery(CommandParameters query, ExecutionState state)
        {
            if (query is CompoundQuery)
            {
                RewriteQuery(((CompoundQuery)query).GetInner(), state);
                RewriteQuery(((CompoundQuery)query).GetOuter(), state);
            }
            else
            {
                // Only a non-empty qualifier list replaces the stored one.
                if(null != query.GetQualifiers() && query.GetQualifiers().GetCount() > 0)
                {
                    this.qualifiers = query.GetQualifiers();
                }
                // Nested queries reached from this query are passed to this pass through
                // WriteResult first; their exceptions are added to errors rather than stopping the
                // outer rewrite.
                NestedQueryVisitor visitor = new NestedQueryVisitor(this, errors, state);
                query.Accept(visitor);
                QueryScope scope = (QueryScope)query;

                // A primary table carrying an ordering leaves the select list untouched.
                if (null != query.GetPrimaryItem() && null != query.GetPrimaryItem().GetOrdering())
                {
                    return;
                }
                if (!scope.HasWildcard())
                {
                    return;
                }
                
                // With metadata on, tables are collected once for qualified wildcards; otherwise
                // they are collected only when a bare wildcard first needs them.
                ExprList<TableReference> tables = null;
                if (resolveFromMetadata)
                {
                    tables = FunctionNames.CollectTables(query, defaultMatcher);
                }
                ExprList<ExprNode> items = query.GetSources();
                int count = items.GetCount();
                ExprList<ExprNode> expanded = new ExprList<ExprNode>();
                // The index is advanced inside each branch, one item per pass, and items keep
                // their relative order in expanded.
                for (int index = 0 ; index < count ; )
                {
                    ExprNode item = items.GetItem(index);
                    if (!(item is PseudoColumnNode))
                    {
                        index++;
                        expanded.Add(item);
                        continue;
                    }
                    // A bare wildcard is expanded once per collected table in collection order:
                    // for FROM a JOIN b it becomes a's columns followed by b's columns. With no
                    // tables it is kept as is.
                    if (null == ((PseudoColumnNode)item).GetTable())
                    {
                        if (null == tables)
                        {
                            tables = FunctionNames.CollectTables(query, defaultMatcher);
                        }
                        if (0 == tables.GetCount())
                        {
                            expanded.Add(item);
                        }
                        for (int position = 0 ; position < tables.GetCount() ; position++)
                        {
                            TableReference table = tables.GetItem(position);
                            // Passing null tables skips the schema-name matching in ExpandColumn,
                            // since each table here already comes from the collected list.
                            ExpandColumn(new PseudoColumnNode(table), expanded, state, null);
                        }
                        index++;
                    }
                    else if (IsQualifierName(((PseudoColumnNode)item).GetQualifier()))
                    {
                        // A qualifier that names an entry of the stored qualifier list is kept
                        // unexpanded.
                        index++;
                        expanded.Add(item);
                    }
                    else
                    {
                        ExpandColumn((PseudoColumnNode)item, expanded, state, tables);
                        index++;
                    }
                }
                // The select list is replaced even when no item changed.
                scope.SetSources(expanded);
            }
        }
        //--------------------------------------------------------------------------------
        private bool IsQualifierName(string name)
        {
            // False when there is no stored list or the name is null or empty; otherwise the
            // comparison ignores case.
            if (null == qualifiers || qualifiers.GetCount() == 0 || KeywordValidator.IsNullOrEmpty(name))
            {
                return false;
            }
            for (int index = 0 ; index < qualifiers.GetCount() ; index++)
            {
                if (KeywordValidator.EqualsIgnoreCase(name, qualifiers.GetItem(index).GetName()))
                {
                    return true;
                }
            }
            return false;
        }
        //--------------------------------------------------------------------------------
        private static IEntryMatcher defaultMatcher = new IdentifierTransformer(false);

        /// <summary>
        /// Duplicate test used by FunctionNames.Collect: it remembers each name and flags later
        /// occurrences. One instance is created per ExpandColumn call, so names never carry over
        /// between wildcards.
        /// </summary>
        internal sealed class DistinctColumnChecker<T> : IDistinctChecker<T> where T : ExprNode
        {
            private TypeMap<string, string> seen = new TypeMap<string, string>();
            /// <summary>
            /// Returns 0 for a name already seen and -1 otherwise; null nodes and null names give
            /// -1 and are not remembered. For names a, b, a the calls return -1, -1, 0.
            /// </summary>
            public int CountVisits2(T node)
            {
                if (null == node)
                {
                    return -1;
                }
                else if (null == node.GetName())
                {
                    return -1;
                }
                else if (seen.ContainsKey(node.GetName()))
                {
                    return 0;
                }
                else
                {
                    seen.Put(node.GetName(), node.GetName());
                    return -1;
                }
            }
        }
    }
    /// <summary>
    /// Walks the parts of a query that can hold nested queries and sends each one to writer with
    /// the stored state; exceptions from those calls are added to errors instead of propagating.
    /// </summary>
    internal sealed class NestedQueryVisitor : IVisitorSink
    {
        private readonly IResultWriter writer;
        private readonly ItemList<Exception> errors;
        private readonly ExecutionState state;
        public NestedQueryVisitor(IResultWriter writer, ItemList<Exception> errors, ExecutionState state)
        {
            this.writer = writer;
            this.errors = errors;
            this.state = state;
        }
        /// <summary>
        /// Visits a table's subquery, then its parent table recursively, then every table along its
        /// join chain.
        /// </summary>
        public void VisitMid(TableReference table)
        {
            if (table.HasSource())
            {
                try
                {
                    writer.WriteResult(table.GetSource(), state);
                }
                catch (Exception ex)
                {
                    this.errors.Add(ex);
                }
            }
            // The recursive call on the parent has its own try, so a failure there is recorded and
            // the join chain below is still walked.
            if (table.HasParent())
            {
                try
                {
                    this.VisitMid(table.GetParent());
                }
                catch (Exception ex)
                {
                    this.errors.Add(ex);
                }
            }
            // table is moved along the chain, so for a JOIN b JOIN c the loop visits b, then c,
            // and stops at the first table without arguments.
            while (table.HasArguments())
            {
                JoinNode join = table.GetArguments();
                this.VisitMid(join.GetTable());
                table = join.GetTable();
            }
        }
        /// <summary>
        /// Intentionally does nothing for this sink.
        /// </summary>
        public void VisitWriter(CommandParameters query)
        {
        }
        /// <summary>
        /// Only a NamedReference is handled; its target is cast to ScopeLink and that scope is
        /// written, and any exception, including a failed cast, is added to errors.
        /// </summary>
        public void VisitFileMark(ExprNode node)
        {
            if (node is NamedReference)
            {
                try
                {
                    writer.WriteResult(((ScopeLink)((NamedReference)node).GetTarget()).GetScope(), state);
                }
                catch (Exception ex)
                {
                    this.errors.Add(ex);
                }
            }
        }
        /// <summary>
        /// Union and case nodes pass their query to writer; a binary expression has each side
        /// written when that side is a ScopeLink.
        /// </summary>
        public void VisitFormat(ValueExpr condition)
        {
            if (condition is UnionNode)
            {
                try
                {
                    writer.WriteResult(((UnionNode)condition).GetQuery(), state);
                }
                catch (Exception ex)
                {
                    this.errors.Add(ex);
                }
            }
            else if (condition is CaseNode)
            {
                try
                {
                    writer.WriteResult(((CaseNode)condition).GetQuery(), state);
                }
                catch (Exception ex)
                {
                    this.errors.Add(ex);
                }
            }
            else if (condition is BinaryExpr)
            {
                BinaryExpr binary = (BinaryExpr)condition;
                if (binary.GetLeft() is ScopeLink)
                {
                    // Exceptions from either side of a binary expression are discarded, not added
                    // to errors.
                    try
                    {
                        writer.WriteResult(((ScopeLink)binary.GetLeft()).GetScope(), state);
                    }
                    catch (Exception)
                    {
                    }
                }
                if (binary.GetRight() is ScopeLink)
                {
                    try
                    {
                        writer.WriteResult(((ScopeLink)binary.GetRight()).GetScope(), state);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Wraps the qualifier's query in a nested-query table aliased with the qualifier's name
        /// and visits it like any other table.
        /// </summary>
        public void VisitStream(ColumnQualifier qualifier)
        {
            VisitMid(TableReference.ForNestedQuery(qualifier.GetQuery()).WithAlias(qualifier.GetName()).Build());
        }
    }
    /// <summary>
    /// Comparer that replaces a column reference naming an output of the derived table result with
    /// that output's expression. IsLess selects the nodes and Min supplies the replacement.
    /// </summary>
    internal sealed class OutputColumnRewriter : IPairComparer
    {
        private readonly TableReference result;
        public OutputColumnRewriter(TableReference result)
        {
            this.result = result;
        }
        /// <summary>
        /// True only for a ColumnRef whose name matches an output name of result's subquery,
        /// ignoring case.
        /// </summary>
        public bool IsLess(SqlExpr expr, SqlExpr parent)
        {
            if (!(expr is ColumnRef))
            {
                return false;
            }
            ColumnRef column = (ColumnRef)expr;
            // A column without a table is accepted; one with a table must carry result's schema
            // name as its qualifier.
            if (null != column.GetTable() && !KeywordValidator.EqualsIgnoreCase(column.GetTable().GetSchemaName(), result.GetSchemaName()))
            {
                return false;
            }
            foreach (ExprNode item in result.GetSource().GetSources())
            {
                if (KeywordValidator.EqualsIgnoreCase(column.GetColumnName(), item.GetName()))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns expr unchanged when it is not a ColumnRef or no output name matches; otherwise
        /// builds a new expression from the first matching output.
        /// </summary>
        public SqlExpr Min(SqlExpr expr, SqlExpr parent)
        {
            if (!(expr is ColumnRef))
            {
                return expr;
            }
            ColumnRef column = (ColumnRef)expr;
            ExprNode match = null;
            QueryNode source = result.GetSource();
            foreach (ExprNode item in source.GetSources())
            {
                if (KeywordValidator.EqualsIgnoreCase(column.GetColumnName(), item.GetName()))
                {
                    match = item;
                    break;
                }
            }
            if (null == match)
            {
                return expr;
            }
            // The matched output is itself rewritten with CountAwareRewriter before it is placed,
            // so its own column references are qualified against result.
            ExprNode rewritten = (ExprNode)ConditionBuilder.Rewrite(match, null, new CountAwareRewriter(result));
            TableReference table;
            // With a non-empty index list on the subquery, the table comes from the matched
            // output; otherwise it is rebuilt from the subquery's primary table, aliased with the
            // original column's qualifier.
            if(null != source.GetIndexes() && source.GetIndexes().GetCount() > 0)
            {
                table = match.GetTable();
            }
            else
            {
                table = ((ColumnRef)expr).GetTable();
                if(null != table)
                {
                    TableReference primary = source.GetPrimaryItem();
                    table = TableReference.ForQualified(primary.GetRawText(), primary.GetAliasName(), primary.GetTableName()).WithAlias(table.GetSchemaName()).Build();
                }
            }
            // Only a top-level replacement (null parent) keeps the column's name as its quoted
            // output name; nested ones get none.
            string name = null == parent ? column.GetName() : null;
            return new ExpressionBuilder().WithExpression(rewritten).WithTable(table).WithQuotedName(name).Build();
        }
    }
    /// <summary>
    /// Comparer used on an output expression of result: qualifies its column references with
    /// result's schema name, and routes a name that matches an aggregate output through
    /// OutputColumnRewriter.
    /// </summary>
    internal sealed class CountAwareRewriter : IPairComparer
    {
        private readonly TableReference result;
        /// <summary>
        /// Created on first use and reused for later aggregate matches.
        /// </summary>
        private OutputColumnRewriter outputRewriter;
        public CountAwareRewriter(TableReference result)
        {
            this.result = result;
        }
        /// <summary>
        /// A pseudo-column directly inside COUNT, as in COUNT(*), is never selected; otherwise only
        /// ColumnRef nodes are.
        /// </summary>
        public bool IsLess(SqlExpr expr, SqlExpr parent)
        {
            if(expr is PseudoColumnNode && parent is FuncCall && KeywordValidator.EqualsIgnoreCase("COUNT",((FuncCall)parent).GetFunctionName()))
            {
                return false;
            }
            return expr is ColumnRef;
        }
        public SqlExpr Min(SqlExpr expr, SqlExpr parent)
        {
            // A subquery with a non-empty index list leaves every reference as it is.
            if (null != result.GetSource().GetIndexes() && result.GetSource().GetIndexes().GetCount() > 0)
            {
                return expr;
            }
            
            // The cast holds because IsLess selects only ColumnRef nodes.
            ColumnRef column = (ColumnRef)expr;
            string alias = result.GetSchemaName();
            // A reference inside a larger expression is qualified with result's alias without
            // looking at the output list.
            if (null != parent)
            {
                return new ExpressionBuilder().WithExpression(expr).WithTable(TableReference.ForName(alias).Build()).Build();
            }
            foreach (ExprNode item in result.GetSource().GetSources())
            {
                if (KeywordValidator.EqualsIgnoreCase(column.GetName(), item.GetName()))
                {
                    // When the matching output is a function call the reference is rewritten again
                    // through OutputColumnRewriter, which substitutes that output expression.
                    if (item is FuncCall)
                    {
                        if (null == this.outputRewriter)
                        {
                            this.outputRewriter = new OutputColumnRewriter(result);
                        }
                        return ConditionBuilder.Rewrite(expr, parent, this.outputRewriter);
                    }                    
                    return new ExpressionBuilder().WithExpression(item).WithTable(TableReference.ForName(alias).Build()).Build();
                }
            }
            // No matching output: the reference itself is qualified with result's alias.
            return new ExpressionBuilder().WithExpression(expr).WithTable(TableReference.ForName(alias).Build()).Build();
        }
    }
    /// <summary>
    /// IEntryMatcher that rebuilds table references and decides which to descend into or skip; each
    /// rebuilt reference keeps the original schema name as its alias.
    /// </summary>
    internal sealed class IdentifierTransformer : IEntryMatcher
    {
        /// <summary>
        /// When true, a CataLog-mode table carrying a non-blank schema name is skipped and not
        /// descended into.
        /// </summary>
        private bool checkAlias = false;
        public IdentifierTransformer(bool checkAlias)
        {
            this.checkAlias = checkAlias;
        }

        //--------------------------------------------------------------------------------
        public TableReference TransformIdentifier(TableReference table, RewriteMode mode)
        {
            // ContainerName and Table modes both keep the raw text, alias name and table name;
            // CataLog keeps the parent join and SchemaName keeps the subquery. Any other mode
            // falls through to a table-name-only reference.
            if (RewriteMode.ContainerName == mode)
            {
                return TableReference.ForQualified(table.GetRawText(), table.GetAliasName(), table.GetTableName()).WithAlias(table.GetSchemaName()).Build();
            }
            if (RewriteMode.CataLog == mode)
            {
                return TableReference.ForJoin(table.GetParent()).WithAlias(table.GetSchemaName()).Build();
            }
            if (RewriteMode.SchemaName == mode)
            {
                return TableReference.ForNestedQuery(table.GetSource()).WithAlias(table.GetSchemaName()).Build();
            }
            if (RewriteMode.Table == mode)
            {
                return TableReference.ForQualified(table.GetRawText(), table.GetAliasName(), table.GetTableName()).WithAlias(table.GetSchemaName()).Build();
            }
            return TableReference.ForName(table.GetTableName()).WithAlias(table.GetSchemaName()).Build();
        }
        //--------------------------------------------------------------------------------
        public bool ShouldVisitChildren(TableReference table, RewriteMode mode)
        {
            // Descends only into tables that have a join spec and are not renamed, and never in
            // Function mode.
            if (RewriteMode.CataLog == mode && checkAlias && HasText(table.GetSchemaName()))
            {
                return false;
            }
            if (RewriteMode.Function == mode)
            {
                return false;
            }
            if (!table.HasJoinSpec() || table.IsRenamed())
            {
                return false;
            }
            return true;
        }
        //--------------------------------------------------------------------------------
        public bool ShouldSkip(TableReference table, RewriteMode mode)
        {
            // Skips only in CataLog mode with checkAlias set and a non-blank schema name; with
            // checkAlias false, as for the shared default matcher, this returns false.
            if (RewriteMode.CataLog == mode && checkAlias && HasText(table.GetSchemaName()))
            {
                return true;
            }
            return false;
        }
        private static bool HasText(string value)
        {
            return !ConditionUtil.IsBlank(value);
        }
    }
    /// <summary>
    /// Fills in schema and table names for bare table references by looking them up in
    /// ExecutionState, recursing through compound queries, parent tables, joins and statement
    /// subqueries.
    /// </summary>
    internal class TableAliasResolver : RewriteVisitor
    {
        /// <summary>
        /// Built from the qualifiers of the first query this instance sees and reused for every
        /// later call, compared in lower case.
        /// </summary>
        private System.Collections.Generic.HashSet<string> qualifierNames = null;
        public TableAliasResolver(RewriteVisitor next, ItemList<Exception> errorList)
            : base(next, errorList)
        {

        }
        /// <summary>
        /// Query nodes have their primary table and every joined table resolved; extended sources,
        /// join clauses and delete statements have their primary table resolved and their subquery
        /// rewritten.
        /// </summary>
        public override void RewriteTables(CommandParameters query, ExecutionState state)
        {
            if(null == qualifierNames)
            {
                qualifierNames = CollectNames(query.GetQualifiers());
            }
            if (query is QueryNode)
            {
                if (query is CompoundQuery)
                {
                    RewriteTables(((CompoundQuery)query).GetInner(), state);
                    RewriteTables(((CompoundQuery)query).GetOuter(), state);
                }
                else
                {
                    QueryScope scope = (QueryScope)query;
                    NestedQueryVisitor visitor = new NestedQueryVisitor(this, errors, state);
                    query.Accept(visitor);
                    // Without a state nothing can be looked up, but nested queries have already
                    // been visited.
                    if (null == state)
                    {
                        return;
                    }
                    TableReference table = scope.GetPrimaryItem();
                    if (null == table)
                    {
                        return;
                    }
                    // A primary table with a join spec is left entirely as written.
                    if (table.HasJoinSpec())
                    {
                        return;
                    }
                    table = this.ResolveTable(table, state);
                    JoinNode join = table.GetArguments();
                    // Each joined table is resolved, and the next join is read from the resolved
                    // table, so the chain is followed through any rebuilt node.
                    while (null != join)
                    {
                        TableReference joined = this.ResolveTable(join.GetTable(), state);
                        if (joined != join.GetTable())
                        {
                            // Only a changed join is replaced, keeping its kind, condition, using
                            // list and hint.
                            table = ConditionBuilder.ReplaceJoin(table, join, new JoinNode(join.GetKind(), joined, join.GetCondition(), join.GetUsing(), join.GetHint()));
                        }
                        join = joined.GetArguments();
                    }
                    scope.SetPrimaryItem(table);
                }
            }
            else if (query is ExtendedSource || query is JoinClause || query is DeleteStatement)
            {
                // Resolution needs a state; the subquery is rewritten either way.
                if (null != state)
                {
                    query.SetPrimaryItem(this.ResolveTable(query.GetPrimaryItem(), state));
                }
                QueryNode subquery;
                if (query is ExtendedSource)
                {
                    subquery = ((ExtendedSource)query).GetSubquery();
                }
                else if (query is JoinClause)
                {
                    subquery = ((JoinClause)query).GetSubquery();
                }
                else
                {
                    subquery = ((DeleteStatement)query).GetSubquery();
                }
                if (null != subquery)
                {
                    this.RewriteTables(subquery, state);
                }
            }
        }
        /// <summary>
        /// Returns the same reference when nothing is resolved, so callers can test for change by
        /// reference equality.
        /// </summary>
        private TableReference ResolveTable(TableReference table, ExecutionState state)
        {
            // A parent table is resolved by wrapping it as the primary item of a temporary scope
            // with an empty select list and running RewriteTables on that scope.
            if (table.HasParent())
            {
                QueryScope scope = new QueryScope((SqlDialect)null);
                scope.SetPrimaryItem(table.GetParent());
                scope.SetSources(new ExprList<ExprNode>());
                this.RewriteTables(scope, state);
                if (table.GetParent() != scope.GetPrimaryItem())
                {
                    // The rebuilt reference keeps the table name, alias and join arguments but
                    // drops raw text, alias name, subquery and join spec, pointing at the resolved
                    // parent.
                    table = TableReference.ForQualified((string)null, (string)null, table.GetTableName()).WithAlias(table.GetSchemaName()).WithArguments(table.GetArguments()).WithParent(scope.GetPrimaryItem()).WithSource(null).WithJoinSpec(null).Build();
                }
                return table;
            }
            if (!table.HasSource())
            {
                bool known = IsQualifierTable(table);
                // Names matching a stored qualifier, and references that already carry both raw
                // text and an alias name, are left without a lookup.
                if (known || (null != table.GetRawText() && null != table.GetAliasName()))
                {
                    //No need to find a real table
                }
                else
                {
                    // When no single table or view is found the reference is returned unchanged.
                    TableInfo info = FindTable(table, state);
                    if (null != info)
                    {
                        table = new TableReference.Builder(table).WithSchema(info.GetSchemaName()).WithTable(info.GetTableName()).Build();
                    }
                    return table;
                }
            }
            return table;
        }
        //Find the real table from multi-source
        private static TableInfo FindTable(TableReference table, ExecutionState state)
        {
            // Tables are searched first; views are consulted only when no table matches, so one
            // matching table hides any view of the same name.
            TableInfo[] tables = state.GetTables(table.GetRawText(), table.GetAliasName(), table.GetTableName());
            TableInfo found = PickSingle(table, tables);
            if(null != found)
            {
                return found;
            }
            TableInfo[] views = state.GetViews(table.GetRawText(), table.GetAliasName(), table.GetTableName());
            found = PickSingle(table, views);
            return found;
        }
        /// <summary>
        /// More than one candidate throws "Table ... is ambiguous."; exactly one is returned; null
        /// or zero candidates give null.
        /// </summary>
        private static TableInfo PickSingle(TableReference table, TableInfo[] candidates)
        {
            if (null != candidates && candidates.Length > 1)
            {
                throw ErrorFactory2.Create(@"Table Ambiguous Exception", @"Table '{0}' is ambiguous.", new object[] { table.Render() });
            }
            if(null != candidates && candidates.Length == 1)
            {
                return candidates[0];
            }
            return null;
        }
        /// <summary>
        /// Returns an empty set for a null list; names are lower-cased so lookups ignore case.
        /// </summary>
        private System.Collections.Generic.HashSet<string> CollectNames(ExprList<ColumnQualifier> list)
        {
            System.Collections.Generic.HashSet<string> names = new System.Collections.Generic.HashSet<string>();
            if (list != null)
            {
                for (int index = 0 ; index < list.GetCount() ; index++)
                {
                    ColumnQualifier qualifier = list.GetItem(index);
                    names.Add(qualifier.GetName().ToLower());
                }
            }
            return names;
        }
        /// <summary>
        /// True only for a plain table with no raw text or alias name whose table name,
        /// lower-cased, is among the stored qualifier names.
        /// </summary>
        private bool IsQualifierTable(TableReference table)
        {
            bool known = FunctionNames.IsPlainTable(table) && table.GetRawText() == null && table.GetAliasName() == null && qualifierNames.Contains(table.GetTableName().ToLower());
            return known;
        }
    }
    /// <summary>
    /// Removes an equality filter that compares a column with a one-column subquery reading the
    /// same column from the same table the query reads.
    /// </summary>
    internal sealed class SubqueryFlattener : RewriteVisitor
    {
        public SubqueryFlattener(RewriteVisitor next, ItemList<Exception> errorList)
            : base(next, errorList)
        {
        }
        public override void RewriteSelectExpression(CommandParameters query, ExecutionState state)
        {
            // In a joined query a column may belong to another table, so nothing is removed.
            if (null != query.GetPrimaryItem() && null != query.GetPrimaryItem().GetArguments())
            {
                return;
            }
            ValueExpr condition = query.GetCondition();
            // A reduced condition is stored only when it differs from the original, which can set
            // it to null when the whole condition was one removable filter.
            ValueExpr reduced = RemoveRedundant(condition, query.GetPrimaryItem());
            if (reduced != condition)
            {
                query.SetCondition(reduced);
            }
        }
        /// <summary>
        /// Returns the condition itself when nothing is removed, a smaller condition when part is
        /// removed, and null when all of it is removed.
        /// </summary>
        private ValueExpr RemoveRedundant(ValueExpr condition, TableReference table)
        {
            if (condition is CaseExpr)
            {
                CaseExpr combined = (CaseExpr)condition;
                // Only AND combinations are reduced; any other operator returns the condition
                // unchanged.
                if (combined.GetOperator() == LogicalOperator.and_also)
                {
                    SqlExpr left = combined.GetLeft();
                    SqlExpr right = combined.GetRight();
                    SqlExpr newLeft = left;
                    SqlExpr newRight = right;
                    if (left is ValueExpr)
                    {
                        newLeft = RemoveRedundant((ValueExpr)left, table);
                    }
                    if (right is ValueExpr)
                    {
                        newRight = RemoveRedundant((ValueExpr)right, table);
                    }
                    bool changed = false;
                    if (newLeft != left)
                    {
                        changed = true;
                    }
                    if (newRight != right)
                    {
                        changed = true;
                    }
                    if (changed)
                    {
                        // With one side removed, the other side replaces the combination; with
                        // both removed, the result is null.
                        if (newLeft == null && newRight == null)
                        {
                            return null;
                        }
                        else if (newLeft == null)
                        {
                            return (ValueExpr)newRight;
                        }
                        else if (newRight == null)
                        {
                            return (ValueExpr)newLeft;
                        }
                        else
                        {
                            return new CaseExpr(newLeft, combined.GetOperator(), newRight);
                        }
                    }
                }
            }
            else if (condition is BinaryExpr)
            {
                if (this.IsRedundantFilter((BinaryExpr)condition, table))
                {
                    return null;
                }
            }
            return condition;
        }
        /// <summary>
        /// For a query on t, a filter like a = (SELECT a FROM t) qualifies when the subquery has no
        /// condition, no index list, no limit, no offset and exactly one output.
        /// </summary>
        private bool IsRedundantFilter(BinaryExpr filter, TableReference table)
        {
            if (null == filter || filter.GetKind() != ColumnKind.equal)
            {
                return false;
            }
            // Only column-on-the-left, subquery-on-the-right comparisons are considered; the
            // reversed form returns false.
            if (filter.GetLeft() is ColumnRef && filter.GetRight() is ScopeLink)
            {
                ColumnRef column = (ColumnRef)filter.GetLeft();
                ScopeLink link = (ScopeLink)filter.GetRight();
                QueryNode subquery = link.GetScope();
                if (subquery.GetCondition() != null)
                {
                    return false;
                }
                if (subquery.GetIndexes() != null && subquery.GetIndexes().GetCount() > 0)
                {
                    return false;
                }
                if (subquery.GetLimit() > 0)
                {
                    return false;
                }
                if (subquery.GetOffset() > 0)
                {
                    return false;
                }
                ExprList<ExprNode> items = subquery.GetSources();
                if (null == items || items.GetCount() != 1)
                {
                    return false;
                }

                // Matching is on column names only, ignoring case and any qualifier.
                if (!KeywordValidator.EqualsIgnoreCase(column.GetColumnName(), items.GetItem(0).GetColumnName()))
                {
                    return false;
                }
                if (this.IsSameTable(table, subquery.GetPrimaryItem()))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Compares raw text, alias name and table name ignoring case; either reference being null
        /// gives false.
        /// </summary>
        private bool IsSameTable(TableReference first, TableReference second)
        {
            if (null == first || null == second)
            {
                return false;
            }
            if(!KeywordValidator.EqualsIgnoreCase(first.GetRawText(), second.GetRawText()))
            {
                return false;
            }
            if (!KeywordValidator.EqualsIgnoreCase(first.GetAliasName(), second.GetAliasName()))
            {
                return false;
            }
            if (!KeywordValidator.EqualsIgnoreCase(first.GetTableName(), second.GetTableName()))
            {
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Rebuilds the condition and where parts of each simple query after its nested queries have
    /// been passed through this pass.
    /// </summary>
    internal sealed class ReferenceSyncer : RewriteVisitor
    {
        public ReferenceSyncer(RewriteVisitor next, ItemList<Exception> errorList)
            : base(next, errorList)
        {
        }
        /// <summary>
        /// Inputs that are not query nodes are left unchanged.
        /// </summary>
        public override void RewriteBoundColumns(CommandParameters query, ExecutionState state)
        {
            if (query is QueryNode)
            {
                if (query is CompoundQuery)
                {
                    RewriteBoundColumns(((CompoundQuery)query).GetInner(), state);
                    RewriteBoundColumns(((CompoundQuery)query).GetOuter(), state);
                }
                else
                {
                    QueryScope scope = (QueryScope)query;
                    NestedQueryVisitor visitor = new NestedQueryVisitor(this, errors, state);
                    scope.Accept(visitor);
                    // One builder serves both parts; its source is set again before each Build,
                    // and only non-null parts are replaced.
                    NodeBuilder builder = new NodeBuilder();
                    ValueExpr condition = scope.GetCondition();
                    if (null != condition)
                    {
                        builder.SetSource(condition);
                        scope.SetCondition((ValueExpr)builder.Build());
                    }
                    ValueExpr where = scope.GetWhere();
                    if (null != where)
                    {
                        builder.SetSource(where);
                        scope.SetWhere((ValueExpr)builder.Build());
                    }
                }
            }
        }
    }
}
