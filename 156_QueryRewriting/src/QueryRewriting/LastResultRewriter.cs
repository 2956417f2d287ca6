/*
 * Rewrites a SQL tree so that a table source whose name passes NameNormalizer.Y is rebuilt under
 * the name TypeMapper.m gives it. Column references and wildcards that point at such a table are
 * rebuilt to point at the new one. When the mapped name matches "LastResultInfo" under
 * StringUtil2.uQ, the connection's table cache is first asked to create the results table if it
 * does not have it yet.
 */
using System.Data.Common;

namespace QueryRewriting
{
    internal sealed class LastResultRewriter : SqlTreeRewriter
    {
        readonly Connection connection;

        internal LastResultRewriter(Connection connection)
        {
            this.connection = connection;
        }

        protected override SelectQuery RewriteTableSource(SelectQuery query)
        {
            // The source is resolved before the base rewrite, so the base recursion works on the
            // renamed query and not on the original.
            SelectQuery result = base.RewriteTableSource(ResolveLastResult(query));
            return result;
        }

        protected override Expression2 RewriteExpression(Expression2 expression)
        {
            SelectQuery table = expression.TB();
            SelectQuery rewritten;
            Expression2 result;
            bool keep = !(expression is ColumnReference) || table == null;
            if (!keep)
            {
                rewritten = RewriteTableSource(table);
                // The identity comparison tells whether the table source was replaced; an
                // unchanged table falls through to the ordinary base rewrite.
                keep = ReferenceEquals(rewritten, table);
                if (!keep)
                {
                    // A replaced table yields a fresh wildcard or column reference bound to it,
                    // copying the old reference's other parts, and the base rewrite is not applied
                    // to it.
                    keep = !(expression is WildcardExpression);
                    if (!keep) result = new WildcardExpression(rewritten);
                    else result = new ColumnReference(rewritten, expression.F(), expression.t(), expression.Ld(), expression.A());
                }
                else result = base.RewriteExpression(expression);
            }
            else result = base.RewriteExpression(expression);
            return result;
        }

        internal SelectQuery ResolveLastResult(SelectQuery query)
        {
            string name = query.GetName();
            bool skip = !NameNormalizer.Y(name);
            BulkRowsManager tables;
            SelectQuery.QueryBuilder builder;
            SelectQuery result;
            if (!skip)
            {
                string mappedName = TypeMapper.m(name);
                // Table creation is only considered for a "LastResultInfo" match, but the rebuild
                // below happens for every name that passes Y.
                skip = !StringUtil2.uQ("LastResultInfo", mappedName);
                if (!skip)
                {
                    tables = connection.GetTableCache();
                    skip = tables.HasTable("LastResultInfo");
                    if (!skip) tables.CreateResultsTable();
                }
                builder = SelectQuery.BuilderFrom(query).WithName(mappedName);
                // An existing distinct alias is kept; only a query without one gets the mapped
                // name as its alias as well.
                skip = query.HasDistinctAlias();
                if (!skip) builder.WithAlias(mappedName);
                result = builder.Build();
            }
            else result = query;
            return result;
        }
    }
}
