/*
 * Rewrites column references inside each plain select, so that a column qualified by a table alias
 * is rebuilt against the matching table from the select's source list. Visit recurses into the
 * branches of compound selects and runs a subtree walker. RewriteSelect then goes through the
 * select list, join chain, WHERE, HAVING, GROUP BY and ORDER BY in that order.
 * ColumnReferenceRewriter picks the nodes to replace and builds their replacements. Nested selects
 * in the select list, in derived join sources or as subquery values get their own rewriter, whose
 * table list starts with the inner tables.
 */
using System;
using System.Data;
using System.Data.Common;
namespace DataProvider {
    internal sealed class SubqueryRewriter : RewriteStage {
        /// <summary>
        /// Shared by Visit and ForNested, so outer and nested table lists are collected under the
        /// same naming rule.
        /// </summary>
        private static IRowComparer columnComparer = new NamePolicy(true);

        public SubqueryRewriter(RewriteStage parent, RecordList2<System.Exception> errors) : base(parent, errors) {
        }

        public override void Visit(ColumnSchemaRow node, ILookupProvider lookup) {
            if (!(node is SelectStatement)) {
                return;
            }
            if (node is CompoundSource) {
                Visit(((CompoundSource)node).GetLeft(), lookup);
                Visit(((CompoundSource)node).GetRight(), lookup);
                return;
            }
            DerivedTable select = (DerivedTable)node;
            SubtreeWalker walker = new SubtreeWalker(this, this.Errors, lookup);
            select.Accept(walker);
            // A select without a source table has no aliases to bind, so it is left unchanged.
            if (select.GetSourceTable() == null) {
                return;
            }
            // The table list and the select's own columns are fixed here; one rewriter is reused
            // for every clause below, and each nested select gets its own.
            ItemList2<QualifiedName> tables = SqlTypeMapper.CollectColumnsByRule(select, columnComparer);
            ColumnReferenceRewriter rewriter = new ColumnReferenceRewriter(tables, select.GetColumns(), this, lookup);
            RewriteSelect(select, rewriter, lookup);
        }

        /// <summary>
        /// Each call gets a fresh rewriter, from Visit or ForNested, whose scope starts at None.
        /// WithScope then switches that same instance to Having, GroupBy and OrderBy in sequence,
        /// so those clauses must stay after WHERE and the column list.
        /// </summary>
        private void RewriteSelect(DerivedTable select, ColumnReferenceRewriter rewriter, ILookupProvider lookup) {
            ItemList2<SqlNode> columns = select.GetColumns();
            ItemList2<SqlNode> rewrittenColumns = new ItemList2<SqlNode>();
            for (int i = 0; i < columns.GetCount(); i++) {
                SqlNode column = columns.GetAt(i);
                // A column wrapping a subquery is kept as it is, but the subquery itself is
                // rewritten in place when it has a source table.
                if (column is ColumnItem) {
                    SourceExpression source = (SourceExpression)((ColumnItem)column).GetItem();
                    SelectStatement subquery = source.GetSource();
                    if (subquery.GetSourceTable() != null) {
                        RewriteSelect((DerivedTable)subquery, rewriter.ForNested((DerivedTable)subquery), lookup);
                    }
                    rewrittenColumns.Add(column);
                }
                else {
                    // Other columns go through the matcher; the rebuilt list replaces the old one
                    // even if nothing changed.
                    SqlNode rewritten = (SqlNode)ExpressionTreeUtil.RewriteWithMatcher(column, null, rewriter);
                    rewrittenColumns.Add(rewritten);
                }
            }
            select.SetColumns(rewrittenColumns);

            QualifiedName from = select.GetSourceTable();
            Projection link = from.GetCondition();
            while (link != null) {
                Predicate condition = link.GetJoinCondition();
                QualifiedName table = link.GetTable();
                // A join source with a parent is wrapped in an empty select and visited like a
                // top-level select. Failures are added to Errors, so the rest of the chain is
                // still rewritten.
                if (table.HasParent()) {
                    DerivedTable wrapper = new DerivedTable((SqlDialect)null);
                    wrapper.SetColumns(new ItemList2<SqlNode>());
                    wrapper.SetSourceTable(table.GetParent());
                    try {
                        Visit(wrapper, lookup);
                    }
                    catch (System.Exception ex) {
                        this.Errors.Add(ex);
                    }
                    // If visiting replaced the wrapped source, the table is rebuilt around the new
                    // source, keeping its name, alias and join and clearing its query, filter,
                    // options and hints.
                    if (!ReferenceEquals(table.GetParent(), wrapper.GetSourceTable())) {
                        table = QualifiedName.BeginWithParts((string)null, (string)null, table.GetName()).WithAlias(table.GetAlias()).WithJoin(table.GetCondition()).WithParent(wrapper.GetSourceTable()).WithQuery(
                        null).WithFilter(null).WithOptions(null).WithHints(null).Build();
                    }
                }
                // The rebuilt table is spliced into the chain, and link now points at the new
                // link, so the condition splice below uses the rebuilt table.
                if (!ReferenceEquals(table, link.GetTable())) {
                    Projection replaced = new Projection(link.GetJoinType(), table, link.GetJoinCondition(), link.GetFlags(), link.GetHints());
                    from = ExpressionTreeUtil.ReplaceChainLink(from, link, replaced);
                    link = replaced;
                }
                // The join condition read before the splice is rewritten, and a new link is
                // spliced in only when the rewrite returned a different object.
                Predicate rewrittenCondition = (Predicate)ExpressionTreeUtil.RewriteWithMatcher(condition, null, rewriter);
                if (!ReferenceEquals(condition, rewrittenCondition)) {
                    from = ExpressionTreeUtil.ReplaceChainLink(from, link, new Projection(link.GetJoinType(), link.GetTable(), rewrittenCondition, link.GetFlags(), link.GetHints()));
                }
                // The next link hangs off the current table, so the walk ends when a table has no
                // further condition.
                link = table.GetCondition();
            }
            select.SetSourceTable(from);

            if (select.GetWhere() != null) {
                select.SetWhere((Predicate)ExpressionTreeUtil.RewriteWithMatcher(select.GetWhere(), null, rewriter));
            }
            // HAVING is rewritten under the Having scope, which stays set on this rewriter for the
            // later clauses.
            if (select.GetHaving() != null) {
                select.SetHaving((Predicate)ExpressionTreeUtil.RewriteWithMatcher(select.GetHaving(), null, rewriter.WithScope(RewriteMode.Having)));
            }

            // A GROUP BY item is replaced in place only when the rewrite returned a new object,
            // and the existing group-by flags are kept.
            ItemList2<Expression> groupBy = select.GetGroupBy();
            for (int i = 0; i < groupBy.GetCount(); i++) {
                Expression item = groupBy.GetAt(i);
                Expression rewritten = ExpressionTreeUtil.RewriteWithMatcher(item, null, rewriter.WithScope(RewriteMode.GroupBy));
                if (!ReferenceEquals(rewritten, item)) {
                    groupBy.SetAt(i, rewritten);
                }
            }
            select.SetGroupBy(groupBy, select.GetGroupByFlags());

            // ORDER BY items are rebuilt around the rewritten expression, keeping their alias,
            // alias flag and hidden flag.
            ItemList2<AliasedExpression> orderBy = select.GetAnnotations();
            for (int i = 0; i < orderBy.GetCount(); i++) {
                AliasedExpression item = orderBy.GetAt(i);
                Expression rewritten = ExpressionTreeUtil.RewriteWithMatcher(item.GetExpression(), null, rewriter.WithScope(RewriteMode.OrderBy));
                if (!ReferenceEquals(rewritten, item.GetExpression())) {
                    orderBy.SetAt(i, new AliasedExpression(rewritten, item.GetAlias(), item.HasAlias(), item.IsHidden()));
                }
            }
            select.SetAnnotations(orderBy);
        }

        /// <summary>
        /// Plugs into ExpressionTreeUtil.RewriteWithMatcher, using an ordered table list and the
        /// select's columns: ShouldReplace picks the nodes and ReplaceNode produces their
        /// replacements.
        /// </summary>
        internal sealed class ColumnReferenceRewriter : IOrderer {
            /// <summary>
            /// Ordered: the first table whose alias matches a column's qualifier wins, which is why
            /// nested rewriters put inner tables first.
            /// </summary>
            private readonly ItemList2<QualifiedName> tables;
            private readonly ItemList2<SqlNode> columns;
            private SubqueryRewriter owner;
            private ILookupProvider lookup;
            private RewriteMode mode = RewriteMode.None;

            public ColumnReferenceRewriter(ItemList2<QualifiedName> tables, ItemList2<SqlNode> columns, SubqueryRewriter owner, ILookupProvider lookup) {
                this.tables = tables;
                this.columns = columns;
                this.owner = owner;
                this.lookup = lookup;
            }

            /// <summary>
            /// Changes this rewriter's scope and returns the same instance, not a copy, so the
            /// scope persists for every later use.
            /// </summary>
            public SubqueryRewriter.ColumnReferenceRewriter WithScope(RewriteMode scope) {
                mode = scope;
                return this;
            }

            /// <summary>
            /// A rewriter for a nested select over its own tables followed by these tables, so
            /// inner aliases bind first and outer ones remain reachable.
            /// </summary>
            internal SubqueryRewriter.ColumnReferenceRewriter ForNested(DerivedTable sub) {
                ItemList2<QualifiedName> scoped = new ItemList2<QualifiedName>();
                foreach (QualifiedName table in SqlTypeMapper.CollectColumnsByRule(sub, SubqueryRewriter.columnComparer)) {
                    scoped.Add(table);
                }
                foreach (QualifiedName table in tables) {
                    scoped.Add(table);
                }
                return new ColumnReferenceRewriter(scoped, sub.GetColumns(), owner, this.lookup);
            }

            /// <summary>
            /// Subquery values are always handed to ReplaceNode. A column is only replaced if it
            /// has a table qualifier with no schema and no catalog, so s.t.x or an unqualified x is
            /// left alone.
            /// </summary>
            public bool ShouldReplace(Expression node, Expression parent) {
                if (node is ValuePredicate) {
                    return true;
                }
                if (!(node is ColumnExpression) || ((ColumnExpression)node).GetTable() == null) {
                    return false;
                }
                QualifiedName table = ((ColumnExpression)node).GetTable();
                if (table.GetSchema() != null || table.GetCatalog() != null) {
                    return false;
                }
                if (mode == RewriteMode.OrderBy || mode == RewriteMode.GroupBy || mode == RewriteMode.Having) {
                    bool matchesAlias = false;
                    ColumnExpression column = (ColumnExpression)node;
                    foreach (SqlNode item in columns) {
                        if (item.HasAlias() && StringUtil.EqualsIgnoreCase(item.GetAlias(), column.GetName()) && column.GetTable() == null) {
                            matchesAlias = true;
                            break;
                        }
                    }
                    if (matchesAlias) {
                        return false;
                    }
                }
                return true;
            }

            public Expression ReplaceNode(Expression node, Expression parent) {
                // The nested select is rewritten in place with its own rewriter over its own tables
                // followed by the outer ones, so inner aliases bind first, and the node itself is
                // returned.
                if (node is ValuePredicate) {
                    DerivedTable sub = (DerivedTable)((ValuePredicate)node).GetValue();
                    if (sub.GetSourceTable() != null) {
                        owner.RewriteSelect(sub, ForNested(sub), this.lookup);
                    }
                    return node;
                }
                // The qualifier's alias is matched against the tables case-insensitively, so o.id
                // binds to a table aliased O; with no match, the column is returned unchanged.
                ColumnExpression column = (ColumnExpression)node;
                QualifiedName match = null;
                foreach (QualifiedName table in tables) {
                    if (StringUtil.EqualsIgnoreCase(column.GetTable().GetAlias(), table.GetAlias())) {
                        match = table;
                        break;
                    }
                }
                if (match == null) {
                    return column;
                }
                // The replacement keeps the column's alias when it has one.
                if (column.HasAlias()) {
                    return new ExpressionBuilder().WithExpression(column).WithSource(match).WithAlias(column.GetAlias()).Build();
                }
                return new ExpressionBuilder().WithExpression(column).WithSource(match).Build();
            }
        }
    }
}
