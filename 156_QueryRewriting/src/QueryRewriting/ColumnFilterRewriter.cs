/*
 * Removes WHERE-clause uses of the given column names, matched case-insensitively, and prunes the
 * conditions that contained them. RewriteOperand turns a matching ColumnReference into null only
 * while clauseKind is Where. RewriteCondition then rebuilds binary and logical conditions from
 * their rewritten sides, using reference comparison to tell whether anything changed.
 */
namespace QueryRewriting {
    internal class ColumnFilterRewriter: SqlTreeRewriter {
        /// <summary>
        /// Column names to strip, compared case-insensitively with each WHERE column reference.
        /// </summary>
        private string[] excludedColumns;

        public ColumnFilterRewriter(string[] columns) {
            excludedColumns = columns;
        }

        protected override Expression RewriteOperand(Expression operand) {
            string columnName;
            if (clauseKind == ResolveMode.Where && operand is ColumnReference) {
                columnName = ((ColumnReference)operand).GetColumnName();
                foreach (string excluded in excludedColumns) {
                    if (StringUtil2.EqualsIgnoreCase(excluded, columnName)) {
                        return null;
                    }
                }
            }
            return base.RewriteOperand(operand);
        }

        protected override PredicateNode RewriteCondition(PredicateNode condition) {
            LogicalCondition logical;
            Expression left;
            Expression right;
            PredicateNode result;
            BinaryExpression binary;

            // If one side of a logical condition disappears, the other side stands alone, so A AND
            // B with A removed becomes B. If both sides disappear, the condition becomes null.
            if (condition is LogicalCondition) {
                logical = (LogicalCondition)condition;
                left = RewriteOperand(logical.GetLeft());
                right = RewriteOperand(logical.GetRight());

                if (left != logical.GetLeft() || right != logical.GetRight()) {
                    if (left != null && right != null) {
                        result = new LogicalCondition(left, logical.GetKind(), right);
                    } else if (left != null) {
                        result = (PredicateNode)left;
                    } else if (right != null) {
                        result = (PredicateNode)right;
                    } else {
                        result = null;
                    }
                } else {
                    result = logical;
                }
            } else if (condition is BinaryExpression) {
                binary = (BinaryExpression)condition;
                left = RewriteOperand(binary.GetLeft());
                right = RewriteOperand(binary.GetRight());

                // A comparison that loses either operand is dropped entirely rather than kept with
                // one side.
                if (left != binary.GetLeft() || right != binary.GetRight()) {
                    if (left != null && right != null) {
                        result = new BinaryExpression(left, binary.GetOperator(), right);
                    } else {
                        result = null;
                    }
                } else {
                    result = binary;
                }
            } else {
                // Other condition kinds are left to the base rewriter.
                result = base.RewriteCondition(condition);
            }

            return result;
        }
    }
}
