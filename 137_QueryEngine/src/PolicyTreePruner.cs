/*
 * Removes redundant IN-subquery tests from the condition that a node returns from fw(), then
 * stores the result with Kr. PruneCondition walks only AND nodes and rebuilds just the parts that
 * changed. IsRedundantSelfSubquery and IsSameTable decide which comparison leaves it drops. A null
 * result means every term was dropped.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine {
    internal sealed class PolicyTreePruner : NormalizerBase {
        public PolicyTreePruner(NormalizerBase parent, System.Collections.Generic.IList<System.Exception> errors) : base(parent, errors) {
        }

        public override void Prune(DbObject node, IConnectionSource source) {
            CaptureFilter condition = node.fw();
            CaptureFilter pruned = PruneCondition(condition, node.fu());
            // Pruning returns the same instance when nothing changed, so Kr runs only on a real
            // change, which includes a null result.
            if (!ReferenceEquals(pruned, condition)) {
                node.Kr(pruned);
            }
        }

        private CaptureFilter PruneCondition(CaptureFilter condition, TableInfo table) {
            BinaryNode binary = (object)condition as BinaryNode;
            if (binary != null) {
                // Only AND nodes are walked. A node with any other operator is kept whole,
                // including every subquery beneath it.
                if (binary.F() != LogicalOperator.And) {
                    return condition;
                }
                Expr left = binary.C();
                Expr right = binary.W();
                Expr newLeft = left;
                Expr newRight = right;
                if ((object)left is CaptureFilter) {
                    newLeft = PruneCondition((CaptureFilter)(object)left, table);
                }
                if ((object)right is CaptureFilter) {
                    newRight = PruneCondition((CaptureFilter)(object)right, table);
                }
                // Identity, not equality, detects change, so an untouched subtree reuses the
                // original node.
                bool changed = !ReferenceEquals(newLeft, left) || !ReferenceEquals(newRight, right);
                if (!changed) {
                    return condition;
                }
                // Example: for (A AND x IN sub), only the right side prunes to null, so A alone is
                // returned.
                if (newLeft == null && newRight == null) {
                    return null;
                }
                if (newLeft == null) {
                    return (CaptureFilter)(object)newRight;
                }
                if (newRight == null) {
                    return (CaptureFilter)(object)newLeft;
                }
                return new BinaryNode(newLeft, binary.F(), newRight);
            }

            ComparisonNode comparison = (object)condition as ComparisonNode;
            if (comparison != null && IsRedundantSelfSubquery(comparison, table)) {
                return null;
            }
            return condition;
        }

        private bool IsRedundantSelfSubquery(ComparisonNode comparison, TableInfo table) {
            // Only IN comparisons whose left side is a ColumnExpression and right side a
            // GroupingNode qualify.
            if (comparison == null || comparison.Q() != CompareOp.In) {
                return false;
            }
            ColumnExpression column = (object)comparison.H() as ColumnExpression;
            GroupingNode subquery = (object)comparison.I() as GroupingNode;
            if (column == null || subquery == null) {
                return false;
            }
            // The statement must have a null fw(), an empty or null ms(), zero L() and n(), and
            // exactly one item in fJ().
            ColumnSet statement = subquery.M();
            if (statement.fw() != null) {
                return false;
            }
            if (statement.ms() != null && statement.ms().fv() > 0) {
                return false;
            }
            if (statement.L() > 0) {
                return false;
            }
            if (statement.n() > 0) {
                return false;
            }
            NodeList<Expression> columns = statement.fJ();
            if (columns == null || columns.fv() != 1) {
                return false;
            }
            // That single item must share the compared column's e() under StringUtil.Ay.
            if (!StringUtil.Ay(column.e(), columns.A(0).e())) {
                return false;
            }
            return IsSameTable(table, statement.fu());
        }

        private bool IsSameTable(TableInfo first, TableInfo second) {
            // Both tables must be non-null, and their I(), V() and A() must all match under
            // StringUtil.Ay.
            if (first == null || second == null) {
                return false;
            }
            if (!StringUtil.Ay(first.I(), second.I())) {
                return false;
            }
            if (!StringUtil.Ay(first.V(), second.V())) {
                return false;
            }
            return StringUtil.Ay(first.A(), second.A());
        }
    }
}
