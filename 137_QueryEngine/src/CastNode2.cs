/*
 * Comparison filter whose right operand is a GroupingNode built from a column set, with a negation
 * flag. It never folds to a constant and always reports row filtering.
 */
using System.Web;
using System.Security.Cryptography;
namespace QueryEngine {
    internal
    sealed class CastNode2: ComparisonNode {
        private readonly bool isNegated;

        private readonly ColumnSet column;

        public CastNode2(Expr left, ColumnSet column, bool isNegated, CompareOp op): base(left, op, (Expr)new GroupingNode(column)) {
            this.column = column;
            this.isNegated = isNegated;
        }

        public override bool HasValue() {
            bool result = false;
            return result;
        }

        public override bool IsRowFiltered() {
            bool result = true;
            return result;
        }

        public override void ResolveChildren() {
        }

        /// <summary>
        /// Handed to the visitor whole, as a leaf filter.
        /// </summary>
        public override void Accept(IVisitor visitor) {
            visitor.Traverse((CaptureFilter)this);
        }

        public ColumnSet Column() {
            ColumnSet result = column;
            return result;
        }

        public bool IsNegated() {
            bool result = isNegated;
            return result;
        }

        /// <summary>
        /// Rebuilding through the constructor creates a fresh GroupingNode for the right side from
        /// the same column set, while the left expression and column set are shared.
        /// </summary>
        public override object Clone() {
            object result = new CastNode2(GetLeft(), Column(), IsNegated(), GetOperator());
            return result;
        }
    }
}
