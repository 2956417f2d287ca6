/*
 * Rewrites each table item of a query into a flat chain of joins with no parent links.
 * Non-QueryNode nodes are ignored, set operations are visited branch by branch, and nested queries
 * are visited before the scope's own items. Items with a parent are flattened first, and a
 * single-table reference must then be join-mergeable, in which case it is flattened again, or the
 * visit throws. Flatten recurses up the parent chain, then re-attaches the table's joins through
 * ConditionBuilder.M.
 */
using System;
using System.ComponentModel.Design;

namespace DataProviders
{
    internal sealed class ExpressionNormalizer : RewriteVisitor
    {
        public ExpressionNormalizer(RewriteVisitor parent, ItemList<System.Exception> errors) : base(parent, errors) { }

        public override void Visit(CommandParameters node, ExecutionState state)
        {
            if (!(node is QueryNode))
            {
                return;
            }
            if (node is Mix)
            {
                Mix setOperation = (Mix)node;
                this.Visit(setOperation.GetInner(), state);
                this.Visit(setOperation.GetOuter(), state);
                return;
            }
            QueryScope scope = (QueryScope)node;
            scope.Accept(new NestedQueryVisitor(this, b, state));
            ExprList<Mid> items = scope.GetItems();
            bool changed = false;
            for (int i = 0; i < items.j(); i++)
            {
                Mid item = items.P(i);
                if (item.HasParent())
                {
                    Mid flattened = Flatten(item);
                    items.m(i, flattened);
                    changed = true;
                    // The checks below look at the flattened item, not the original one.
                    item = flattened;
                }
                if (!ExpressionAnalyzer.IsSingleTableReference(item))
                {
                    continue;
                }
                if (ExpressionAnalyzer.IsJoinMergeable(item))
                {
                    Mid flattened = Flatten(item);
                    items.m(i, flattened);
                    changed = true;
                }
                else
                {
                    // A single-table reference that is not join-mergeable cannot be normalized;
                    // the error carries the query text from scope.ToString().
                    throw ErrorFactory2.Y("Normalization No Support Exception", "Normalization is not supported for the SQL statement \'{0}\'.", new object[] { scope.ToString() });
                }
            }
            // The list is written back through SetItems only when some item was replaced.
            if (changed)
            {
                scope.SetItems(items);
            }
        }

        private static Mid Flatten(Mid table)
        {
            Mid result = table;
            if (table.HasParent())
            {
                Mid parent = table.GetParent();
                result = Flatten(parent);
                // When the table is renamed, the flattened parent is copied with this table's
                // schema name; otherwise the flattened parent is used as it is.
                if (table.IsRenamed())
                {
                    result = Mid.ForQualified(result.GetRawText(), result.GetAliasName(), result.GetTableName()).i(table.GetSchemaName()).N(result.GetArguments()).B(result.GetParent()).K(result.GetSource()).Y(result.GetJoinSpec()).U(result.GetWindow()).G(result.GetOrdering()).i();
                }
            }
            else
            {
                // A root table is copied with null in the N and B slots, which the renamed copy
                // fills from GetArguments and GetParent. The copy therefore carries no join or
                // parent of its own.
                result = Mid.ForQualified(table.GetRawText(), table.GetAliasName(), table.GetTableName()).i(table.GetSchemaName()).N(null).B(null).K(table.GetSource()).Y(table.GetJoinSpec()).U(table.GetWindow()).G(table.GetOrdering()).i();
            }
            bool mergeable = ExpressionAnalyzer.IsJoinMergeable(table);
            if (mergeable)
            {
                ExprList<JoinNode> joins = new ExprList<JoinNode>();
                if (table.HasArguments())
                {
                    joins.Add(table.GetArguments());
                    // The table's own join starts the list before ConditionUtil.eb is called with
                    // it. Every entry is then applied in list order.
                    ConditionUtil.eb(joins, table.GetArguments().h());
                }
                for (int h = 0; h < joins.j(); h++)
                {
                    JoinNode join = joins.P(h);
                    Mid joinedTable = join.h();
                    // Each joined table is walked up to its root ancestor and copied without
                    // parent links before joining, so the result holds no parent chain.
                    while (joinedTable.HasParent())
                    {
                        joinedTable = joinedTable.GetParent();
                    }
                    Mid copy = Mid.ForQualified(joinedTable.GetRawText(), joinedTable.GetAliasName(), joinedTable.GetTableName()).i(joinedTable.GetSchemaName()).N(null).B(null).K(joinedTable.GetSource()).Y(joinedTable.GetJoinSpec()).U(joinedTable.GetWindow()).G(joinedTable.GetOrdering()).i();
                    result = ConditionBuilder.M(result, copy, join.e(), join.i(), join.U(), join.j());
                }
            }
            else
            {
                JoinNode join = table.GetArguments();
                if (join == null)
                {
                    // A table that is neither mergeable nor joined returns just its flattened
                    // copy.
                    return result;
                }
                Mid joinedTable = join.h();
                if (joinedTable != null && joinedTable.HasParent())
                {
                    joinedTable = Flatten(joinedTable);
                }
                result = ConditionBuilder.M(result, joinedTable, join.e(), join.i(), join.U(), join.j());
            }
            return result;
        }
    }
}
