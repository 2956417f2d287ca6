/*
 * Turns a scope whose joins are all inner or cross into a chain of explicit inner joins whose
 * conditions come from the scope's condition. Set operations are visited branch by branch, and
 * nested queries are visited first. ConditionBuilder.r splits the condition into binary pairs and
 * other parts. Each table after the first is joined on its own join condition combined with the
 * first pair that links it to an earlier table. Every unused pair and every other part is ANDed
 * back into the condition.
 */
using System;
using System.ComponentModel.Design;

namespace DataProviders
{
    internal class JoinMerger : RewriteVisitor
    {
        public JoinMerger(RewriteVisitor parent, ItemList<System.Exception> errors) : base(parent, errors) { }

        public override void Visit(CommandParameters node, ExecutionState state)
        {
            if (node is Mix)
            {
                Mix setOperation = (Mix)node;
                this.Visit(setOperation.GetInner(), state);
                this.Visit(setOperation.GetOuter(), state);
                return;
            }
            QueryScope scope = (QueryScope)node;
            if (scope.GetPrimaryItem() == null)
            {
                return;
            }
            scope.Accept(new NestedQueryVisitor(this, b, state));
            bool mergeable = true;
            ExprList<JoinNode> joins = scope.GetIndexes();
            ExprList<Mid> tables = new ExprList<Mid>();
            Mid primary = scope.GetPrimaryItem();
            tables.Add(Mid.ForQualified(primary.GetRawText(), primary.GetAliasName(), primary.GetTableName()).i(primary.GetSchemaName()).N(null).B(null).K(primary.GetSource()).Y(primary.GetJoinSpec()).U(primary.GetWindow()).G(primary.GetOrdering()).i());
            ExprList<ValueExpr> joinConditions = new ExprList<ValueExpr>();
            foreach (JoinNode join in joins)
            {
                // An outer join, or a joined table that still has a parent, stops the rewrite and
                // leaves the scope untouched.
                if (!((join.e() == MergeMode.Inner || join.e() == MergeMode.Cross) && !join.h().HasParent()))
                {
                    mergeable = false;
                    break;
                }
                Mid table = join.h();
                tables.Add(Mid.ForQualified(table.GetRawText(), table.GetAliasName(), table.GetTableName()).i(table.GetSchemaName()).N(null).B(null).K(table.GetSource()).Y(table.GetJoinSpec()).U(table.GetWindow()).G(table.GetOrdering()).i());
                joinConditions.Add(join.j());
            }
            if (!mergeable)
            {
                return;
            }
            ExprList<BinaryExpr> pairs = new ExprList<BinaryExpr>();
            ExprList<ValueExpr> remaining = new ExprList<ValueExpr>();
            ConditionBuilder.r(node.GetCondition(), pairs, remaining);
            // With one table or no binary pairs there is nothing to move into join conditions.
            if (tables.j() < 2 || pairs.j() == 0)
            {
                return;
            }
            Mid merged = tables.P(0);
            // Example: tables A, B, C with pairs [A.x=B.x, C.y=A.y]. At u=0 the pair between A and
            // B, A.x=B.x, is taken. At u=1, A and then B are tried against C, and C.y=A.y is
            // taken, matched in reversed order. joinConditions[u] belongs to the join that brought
            // in table u+1.
            for (int u = 0; u < tables.j() - 1; u++)
            {
                ValueExpr joinCondition = joinConditions.P(u);
                ValueExpr condition = FindCondition(pairs, 0, u, u + 1, tables);
                condition = (ValueExpr)ConditionBuilder.e(joinCondition, condition);
                Mid next = tables.P(u + 1);
                merged = ConditionBuilder.M(merged, next, MergeMode.Inner, false, false, condition);
            }
            ValueExpr where = null;
            foreach (BinaryExpr pair in pairs)
            {
                remaining.Add(pair);
            }
            // Leftover pairs join the other parts and are folded left to right with AND. When
            // nothing is left, where stays null and the scope ends with no condition.
            foreach (ValueExpr part in remaining)
            {
                if (where == null)
                {
                    where = part;
                }
                else
                {
                    where = new CaseExpr(where, LogicalOperator.And, part);
                }
            }
            node.SetPrimaryItem(merged);
            node.SetCondition(where);
        }

        private BinaryExpr FindCondition(ExprList<BinaryExpr> conditions, int from, int to, int targetIndex, ExprList<Mid> tables)
        {
            Mid target = tables.P(targetIndex);
            // Earlier tables are tried in order from index from through to, so a pair with the
            // lowest-indexed earlier table is preferred.
            for (int k = from; k <= to; k++)
            {
                BinaryExpr condition = TakeCondition(conditions, tables.P(k), target);
                if (condition != null)
                {
                    return condition;
                }
            }
            return null;
        }

        private BinaryExpr TakeCondition(ExprList<BinaryExpr> conditions, Mid left, Mid right)
        {
            int found = -1;
            // Both sides of each pair must be ColumnRef, or the casts throw. Schema names are
            // compared with KeywordValidator.QO, and the first pair joining the two tables in
            // either direction is removed from the list so it is used only once.
            for (int g = 0; g < conditions.j(); g++)
            {
                ColumnRef leftColumn = (ColumnRef)conditions.P(g).VJ();
                Mid leftTable = leftColumn.Mw();
                ColumnRef rightColumn = (ColumnRef)conditions.P(g).Vn();
                Mid rightTable = rightColumn.Mw();
                if (KeywordValidator.QO(leftTable.GetSchemaName(), left.GetSchemaName()) && KeywordValidator.QO(rightTable.GetSchemaName(), right.GetSchemaName()))
                {
                    found = g;
                    break;
                }
                if (KeywordValidator.QO(leftTable.GetSchemaName(), right.GetSchemaName()) && KeywordValidator.QO(rightTable.GetSchemaName(), left.GetSchemaName()))
                {
                    found = g;
                    break;
                }
            }
            BinaryExpr result = null;
            if (found != -1)
            {
                result = conditions.P(found);
                conditions.RemoveAt(found);
            }
            return result;
        }
    }
}
