/*
 * Completes table references and inlines derived-table columns. TableReferenceResolver walks a
 * query with TreeWalker, then gives base tables in its FROM tree and join chain a catalog and
 * schema found through the VisitContext. Tables are looked up before views, and the resolver also
 * descends into nested tables and into the queries of cast, enumerable and function statements.
 * ColumnMatcher and CountRewriter work as a pair on one derived table. ColumnMatcher swaps an
 * outer column for the matching subquery expression and runs CountRewriter over it. CountRewriter
 * calls back into ColumnMatcher when that expression is a call.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    internal class TableReferenceResolver : RewriterBase
    {
        /// <summary>
        /// Lowercased index names, built from the first statement visited and reused for every
        /// later visit on this instance, including nested ones.
        /// </summary>
        private HashSet<string> indexNames = null;

        public TableReferenceResolver(RewriterBase parent, CacheList<Exception> errors)
            : base(parent, errors)
        {
        }

        /// <summary>
        /// Query statements are walked first so their subqueries are resolved, then their table and
        /// each join target are resolved. Without a context, or for a missing or derived table,
        /// only the walk happens.
        /// </summary>
        public override void Visit(TableStatement statement, VisitContext context)
        {
            if (indexNames == null)
            {
                indexNames = CollectIndexNames(statement.GetIndexes());
            }

            if (statement is JobHandle)
            {
                if (statement is ColumnPair)
                {
                    Visit(((ColumnPair)statement).GetLeft(), context);
                    Visit(((ColumnPair)statement).GetRight(), context);
                    return;
                }

                Builder builder = (Builder)statement;
                TreeWalker walker = new TreeWalker(this, Errors, context);
                statement.Accept(walker);

                if (context == null)
                {
                    return;
                }

                SqlTable table = builder.GetTable();
                if (table == null)
                {
                    return;
                }
                if (table.IsDerived())
                {
                    return;
                }

                // ResolveTable returns the same instance when nothing changes, so the reference
                // comparison rebuilds only joins whose target changed. The loop follows the
                // resolved table's join, so a chain a JOIN b JOIN c is handled one link at a time.
                table = ResolveTable(table, context);
                SqlJoin join = table.GetJoin();
                while (join != null)
                {
                    SqlTable resolved = ResolveTable(join.GetTable(), context);
                    if (resolved != join.GetTable())
                    {
                        table = ExpressionRewriter.ReplaceJoinPredicate(table, join, new SqlJoin(join.GetJoinType(), resolved, join.GetCondition(), join.GetUsingColumns(), join.IsLateral()));
                    }
                    join = resolved.GetJoin();
                }
                builder.SetTable(table);
            }
            else if (statement is CastExpression || statement is EnumerableExpression || statement is FunctionRef)
            {
                // These statements carry one table and one query; the table is resolved only when
                // a context exists, while the query is visited either way.
                if (context != null)
                {
                    statement.SetTable(ResolveTable(statement.GetTable(), context));
                }

                JobHandle query;
                if (statement is CastExpression)
                {
                    query = ((CastExpression)statement).GetQuery();
                }
                else if (statement is EnumerableExpression)
                {
                    query = ((EnumerableExpression)statement).GetQuery();
                }
                else
                {
                    query = ((FunctionRef)statement).GetQuery();
                }

                if (query != null)
                {
                    Visit(query, context);
                }
            }
        }

        /// <summary>
        /// Nested tables go through Visit inside a temporary query with an empty select list. If
        /// that produced a different table, a new nested reference is built with the same name,
        /// alias and join and no subquery or source. Plain tables that lack catalog or schema and
        /// do not name an index get both from the lookup. Subqueries and fully qualified tables
        /// come back unchanged.
        /// </summary>
        private SqlTable ResolveTable(SqlTable table, VisitContext context)
        {
            if (table.IsNested())
            {
                Builder nestedQuery = new Builder((ConnectionOwner)null);
                nestedQuery.SetTable(table.GetNested());
                nestedQuery.SetColumns(new ItemList<ColumnReference2>());
                Visit(nestedQuery, context);
                if (table.GetNested() != nestedQuery.GetTable())
                {
                    table = SqlTable.FromQualifiedName(null, null, table.GetName())
                        .WithAlias(table.GetAlias())
                        .WithJoin(table.GetJoin())
                        .WithNested(nestedQuery.GetTable())
                        .WithSubquery(null)
                        .WithSource(null)
                        .Build();
                }
                return table;
            }

            if (!table.IsSubquery())
            {
                bool isIndex = IsIndexReference(table);
                if (!isIndex && !(table.GetCatalog() != null && table.GetSchema() != null))
                {
                    SearchResult found = LookupTable(table, context);
                    if (found != null)
                    {
                        // Both parts are copied from the match, so a partly qualified reference
                        // such as schema.orders also receives its catalog.
                        table = new SqlTable.TableBuilder(table).WithCatalog(found.GetCatalog()).WithSchema(found.GetSchema()).Build();
                    }
                    return table;
                }
            }
            return table;
        }

        /// <summary>
        /// Tables win over views: views are searched only when no single table matches. Example: no
        /// table named v and one view v gives the view's catalog and schema; two tables named v
        /// throw before views are checked.
        /// </summary>
        private static SearchResult LookupTable(SqlTable table, VisitContext context)
        {
            SearchResult[] tables = context.FindTables(table.GetCatalog(), table.GetSchema(), table.GetName());
            SearchResult found = SingleOrNull(table, tables);
            if (found != null)
            {
                return found;
            }

            SearchResult[] views = context.FindViews(table.GetCatalog(), table.GetSchema(), table.GetName());
            return SingleOrNull(table, views);
        }

        /// <summary>
        /// More than one candidate throws a table-ambiguity error, exactly one is returned, and
        /// none or null gives null.
        /// </summary>
        private static SearchResult SingleOrNull(SqlTable table, SearchResult[] candidates)
        {
            if (candidates != null && candidates.Length > 1)
            {
                throw ErrorFactory.Create("Table Ambiguous Exception", "Table '{0}' is ambiguous.", new object[] { table.GetDisplayName() });
            }
            if (candidates != null && candidates.Length == 1)
            {
                return candidates[0];
            }
            return null;
        }

        /// <summary>
        /// Names are lowercased so the membership test in IsIndexReference ignores case; a null
        /// list gives an empty set.
        /// </summary>
        private HashSet<string> CollectIndexNames(ItemList<ForeignKeyNode> nodes)
        {
            HashSet<string> names = new HashSet<string>();
            if (nodes != null)
            {
                for (int i = 0; i < nodes.GetCount(); i++)
                {
                    ForeignKeyNode node = nodes.GetItem(i);
                    names.Add(node.GetName().ToLower());
                }
            }
            return names;
        }

        /// <summary>
        /// Only a bare name with no catalog or schema can refer to an index.
        /// </summary>
        private bool IsIndexReference(SqlTable table)
        {
            return TableHelper.IsUnqualified(table) && table.GetCatalog() == null && table.GetSchema() == null && indexNames.Contains(table.GetName().ToLower());
        }
    }

    /// <summary>
    /// Matches outer column references against the select list of the derived table given here and
    /// replaces them with the inner expression.
    /// </summary>
    internal sealed class ColumnMatcher : BaseMapper
    {
        private readonly SqlTable table;

        public ColumnMatcher(SqlTable table)
        {
            this.table = table;
        }

        /// <summary>
        /// A column qualified by another alias is rejected; an unqualified one matches by name
        /// alone. The name is compared case-insensitively with each subquery column alias.
        /// </summary>
        public bool Matches(Expression expression, Expression parent)
        {
            if (!(expression is ColumnReference))
            {
                return false;
            }

            ColumnReference column = (ColumnReference)expression;
            if (column.GetTable() != null && !Compare.EqualsIgnoreCase(column.GetTable().GetAlias(), table.GetAlias()))
            {
                return false;
            }

            foreach (ColumnReference2 candidate in table.GetSubquery().GetColumns())
            {
                if (Compare.EqualsIgnoreCase(column.GetName(), candidate.GetAlias()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes the first subquery column whose alias equals the column name, rewrites it with a
        /// CountRewriter for the same derived table, and copies it with a new table source and
        /// alias; no match returns the input.
        /// </summary>
        public Expression Rewrite(Expression expression, Expression parent)
        {
            if (!(expression is ColumnReference))
            {
                return expression;
            }

            ColumnReference column = (ColumnReference)expression;
            ColumnReference2 match = null;
            JobHandle subquery = table.GetSubquery();
            foreach (ColumnReference2 candidate in subquery.GetColumns())
            {
                if (Compare.EqualsIgnoreCase(column.GetName(), candidate.GetAlias()))
                {
                    match = candidate;
                    break;
                }
            }

            if (match == null)
            {
                return expression;
            }

            ColumnReference2 rewritten = (ColumnReference2)ExpressionRewriter.RewriteExpression(match, null, new CountRewriter(table));
            SqlTable source;
            // With grouping, the inner column keeps its own table. Otherwise a qualified outer
            // column gets the subquery's table under the outer alias. Example: s.a over s =
            // (SELECT a FROM db.dbo.t) gets source db.dbo.t aliased s, while an unqualified column
            // gets no source.
            if (subquery.GetGroupBy().GetCount() > 0)
            {
                source = match.GetTable();
            }
            else
            {
                source = column.GetTable();
                if (source != null)
                {
                    SqlTable inner = subquery.GetTable();
                    source = SqlTable.FromQualifiedName(inner.GetCatalog(), inner.GetSchema(), inner.GetName()).WithAlias(source.GetAlias()).Build();
                }
            }

            // The outer alias is kept only for a top-level item; inside another expression
            // (non-null parent) it is dropped.
            string alias = parent != null ? null : column.GetAlias();
            return new ExpressionCopyBuilder().WithExpression(rewritten).WithTableSource(source).WithAlias(alias).Build();
        }
    }

    /// <summary>
    /// Rebinds column references inside an inlined expression to the derived table's alias.
    /// </summary>
    internal sealed class CountRewriter : BaseMapper
    {
        private readonly SqlTable table;
        /// <summary>
        /// Created on first need and reused for later calls.
        /// </summary>
        private ColumnMatcher columnMatcher;

        public CountRewriter(SqlTable table)
        {
            this.table = table;
        }

        /// <summary>
        /// Every column reference matches except the star argument of COUNT, so COUNT(*) keeps its
        /// star.
        /// </summary>
        public bool Matches(Expression expression, Expression parent)
        {
            if (expression is AllColumnsRef && parent is Call && Compare.EqualsIgnoreCase("COUNT", ((Call)parent).GetName()))
            {
                return false;
            }
            return expression is ColumnReference;
        }

        /// <summary>
        /// A grouped subquery leaves the expression untouched, and a column nested in another
        /// expression only gets a table named by the alias. A top-level column takes the subquery
        /// column with the same alias. If that column is a call it goes through ColumnMatcher;
        /// anything else is copied with the alias as its table. Example: alias s and top-level
        /// column c, where the subquery selects x AS c, gives x AS c bound to table s.
        /// </summary>
        public Expression Rewrite(Expression expression, Expression parent)
        {
            if (table.GetSubquery().GetGroupBy().GetCount() > 0)
            {
                return expression;
            }

            ColumnReference column = (ColumnReference)expression;
            string alias = table.GetAlias();
            if (parent != null)
            {
                return new ExpressionCopyBuilder().WithExpression(expression).WithTableSource(SqlTable.FromName(alias).Build()).Build();
            }

            foreach (ColumnReference2 candidate in table.GetSubquery().GetColumns())
            {
                if (Compare.EqualsIgnoreCase(column.GetAlias(), candidate.GetAlias()))
                {
                    if (candidate is Call)
                    {
                        if (columnMatcher == null)
                        {
                            columnMatcher = new ColumnMatcher(table);
                        }
                        return ExpressionRewriter.RewriteExpression(expression, parent, columnMatcher);
                    }
                    return new ExpressionCopyBuilder().WithExpression(candidate).WithTableSource(SqlTable.FromName(alias).Build()).Build();
                }
            }

            return new ExpressionCopyBuilder().WithExpression(expression).WithTableSource(SqlTable.FromName(alias).Build()).Build();
        }
    }
}
