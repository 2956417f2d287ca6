using System;
using System.ComponentModel.Design;

namespace DataProviders
{
    /// <summary>
    /// Emulates a FULL OUTER join as a UNION of the same query built with LEFT and RIGHT outer
    /// joins, then wraps that union as the new FROM source.
    /// </summary>
    internal sealed class AliasWrapper : RewriteVisitor
    {
        private int aliasCounter = 0;

        public AliasWrapper(RewriteVisitor parent, ItemList<System.Exception> errors) : base(parent, errors) { }

        public override void Visit(CommandParameters node, ExecutionState state)
        {
            if (node is Mix)
            {
                Mix setOperation = (Mix)node;
                this.Visit(setOperation.GetInner(), state);
                this.Visit(setOperation.GetOuter(), state);
                return;
            }
            QueryScope scope = node as QueryScope;
            if (scope == null || scope.GetPrimaryItem() == null)
            {
                return;
            }
            scope.Accept(new NestedQueryVisitor(this, b, state));
            if (!scope.GetPrimaryItem().HasArguments() || scope.GetPrimaryItem().GetArguments().e() != MergeMode.FullOuter)
            {
                return;
            }
            ExprList<JoinNode> joins = scope.GetIndexes();
            Mid leftJoined = BuildJoinedTable(scope.GetPrimaryItem(), joins, MergeMode.LeftOuter);
            Mid rightJoined = BuildJoinedTable(scope.GetPrimaryItem(), joins, MergeMode.RightOuter);
            Mix union = new Mix(CreateScope(leftJoined, scope), node.l());
            union.SetMode(JoinFlag.Union);
            union.SetInner(CreateScope(rightJoined, scope));
            // The counter gives each wrapped union a distinct alias, such as q0 and then q1,
            // within the lifetime of this visitor.
            Mid wrapped = Mid.ForNestedQuery(union).WithAlias("q" + aliasCounter++).Build();
            string alias = wrapped.GetSchemaName();
            // The outer query selects one pseudo column for the alias. Filters and grouping are
            // cleared because both branches already apply them; order, limit and offset stay so
            // they apply once to the whole union.
            PseudoColumnNode column = new PseudoColumnNode(Mid.ForName(alias).i());
            ExprList<ExprNode> sources = new ExprList<ExprNode>();
            sources.Add(column);
            scope.SetSources(sources);
            scope.SetPrimaryItem(wrapped);
            scope.SetWhere(null);
            scope.SetFilters(new ExprList<SqlExpr>(), false);
            scope.SetCondition(null);
        }

        private Mid BuildJoinedTable(Mid table, ExprList<JoinNode> joins, MergeMode mode)
        {
            Mid result = Mid.ForName(table.GetTableName()).s(table.GetParts()).i(table.GetSchemaName()).N(null).B(table.GetParent()).K(table.GetSource()).Y(table.GetJoinSpec()).U(table.GetWindow()).G(table.GetOrdering()).i();
            foreach (JoinNode join in joins)
            {
                // Full outer joins in the list are rebuilt with the given mode, either LEFT or
                // RIGHT outer; other joins keep their mode.
                result = ConditionBuilder.M(result, join.h(), join.e() == MergeMode.FullOuter ? mode : join.e(),
                    join.i(), join.U(), join.j());
            }
            return result;
        }

        private QueryScope CreateScope(Mid table, QueryScope template)
        {
            QueryScope scope = new QueryScope((SqlDialect)null);
            scope.SetSources(template.GetSources());
            scope.SetPrimaryItem(table);
            scope.SetWhere(template.GetWhere());
            scope.SetFilters(template.GetFilters(), template.IsGrouped());
            scope.SetCondition(template.GetCondition());
            // Each branch shares the template's filters and grouping by reference; order, limit
            // and offset stay empty, since the outer query applies them once.
            scope.X(null);
            scope.O(null);
            scope.SetJoins(new ExprList<OrderItem>());
            return scope;
        }
    }
}
