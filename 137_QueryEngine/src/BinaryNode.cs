/*
 * Combines two expressions with a logical AND or OR, and folds the pair to a constant boolean when
 * the known operands already decide the outcome. HasValue decides whether such a constant exists
 * and GetValue produces it. Both read operand values through IsTrue and IsFalse, which treat
 * non-boolean values and read failures as neither true nor false. Accept flattens nested nodes so
 * the visitor sees only leaf filters, and Clone deep-copies filter children.
 */
using System;
using System.Web;
using System.Security.Cryptography;
namespace QueryEngine {
    internal
    sealed class BinaryNode: CaptureFilter {
        private readonly LogicalOperator op;

        private readonly Expr left;

        private readonly Expr right;

        public BinaryNode(Expr left, LogicalOperator op, Expr right) {
            this.left = left;
            this.op = op;
            this.right = right;
        }

        /// <summary>
        /// Both operands must exist. A result is known when both operands have values, or when one
        /// does and settles the outcome alone: a false operand under AND, a true operand under OR.
        /// For example, AND with an unknown left and a FALSE right gives true here, while AND with
        /// an unknown left and a TRUE right gives false.
        /// </summary>
        public override bool HasValue() {
            if ((left == null) || (right == null)) {
                return false;
            }
            if (right.HasValue() && left.HasValue()) {
                return true;
            }
            if (right.HasValue()) {
                if (LogicalOperator.And == Operator()) {
                    return IsFalse(right);
                }
                if (LogicalOperator.Or == Operator()) {
                    return IsTrue(right);
                }
            } else {
                if (left.HasValue()) {
                    if (LogicalOperator.And == Operator()) {
                        return IsFalse(left);
                    }
                    if (LogicalOperator.Or == Operator()) {
                        return IsTrue(left);
                    }
                }
            }
            // Any other operator with only one known operand has no value.
            return false;
        }

        public override MarkerStyle GetValue() {
            MarkerStyle trueValue, falseValue, nullValue;

            // Without a known value the node yields the null marker. When both operands are known
            // but one is not a boolean, the AND branch also falls through to null.
            if (this.HasValue()) {
                trueValue = new MarkerStyle(DataKind.Boolean, "TRUE");
                falseValue = new MarkerStyle(DataKind.Boolean, "FALSE");
                // Under AND, one known FALSE operand is enough, while TRUE needs both operands
                // known and true.
                if (op == LogicalOperator.And) {
                    if ((left.HasValue() && IsFalse(left)) || (right.HasValue() && IsFalse(right))) {
                        return falseValue;
                    }
                    if (left.HasValue() && IsTrue(left) && right.HasValue() && IsTrue(right)) {
                        return trueValue;
                    }
                } else {
                    // Under OR, one known TRUE operand gives TRUE; otherwise, since HasValue
                    // passed, the result is FALSE. Any other operator also yields FALSE here.
                    if (op == LogicalOperator.Or) {
                        if ((left.HasValue() && IsTrue(left)) || (right.HasValue() && IsTrue(right))) {
                            return trueValue;
                        }
                        return falseValue;
                    }
                    return falseValue;
                }
            }
            nullValue = MarkerStyle.GetNull();
            return nullValue;
        }

        public override bool IsRowFiltered() {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Only filter children are resolved; other expression kinds are left untouched.
        /// </summary>
        public override void ResolveChildren() {
            if (left is CaptureFilter) {
                ((CaptureFilter)left).ResolveChildren();
            }
            if (right is CaptureFilter) {
                ((CaptureFilter)right).ResolveChildren();
            }
        }

        public Expr Left() {
            Expr result = left;
            return result;
        }

        public Expr Right() {
            Expr result = right;
            return result;
        }

        public LogicalOperator Operator() {
            LogicalOperator result = op;
            return result;
        }

        /// <summary>
        /// A nested BinaryNode is itself a CaptureFilter, so it is checked first and recursed into
        /// instead of being handed to Traverse. Other filter children go to the visitor, and
        /// non-filter children are skipped. The node never passes itself to the visitor.
        /// </summary>
        public override void Accept(IVisitor visitor) {
            Expr leftNode = this.Left();
            Expr rightNode = Right();
            if (leftNode is BinaryNode) {
                ((BinaryNode)leftNode).Accept(visitor);
            } else {
                if (leftNode is CaptureFilter) {
                    visitor.Traverse((CaptureFilter)leftNode);
                }
            }
            if (rightNode is BinaryNode) {
                ((BinaryNode)rightNode).Accept(visitor);
            } else {
                if (rightNode is CaptureFilter) {
                    visitor.Traverse((CaptureFilter)rightNode);
                }
            }
        }

        /// <summary>
        /// Filter children are cloned, while any other child expression is shared by the original
        /// and the copy.
        /// </summary>
        public override object Clone() {
            Expr leftNode = this.Left();
            Expr rightNode = Right();
            object result;

            if (leftNode is CaptureFilter) {
                leftNode = (Expr)((CaptureFilter)leftNode).Clone();
            }
            if (rightNode is CaptureFilter) {
                rightNode = (Expr)((CaptureFilter)rightNode).Clone();
            }
            result = new BinaryNode(leftNode, Operator(), rightNode);
            return result;
        }
        /// <summary>
        /// Reports true only when the value is a boolean read as false. A null value, another type
        /// or an exception while reading all give false.
        /// </summary>
        private static bool IsFalse(Expr expression) {
            bool isFalse = false;
            MarkerStyle value;
            bool result;

            try {
                value = expression.GetValue();
                if (value != null) {
                    if (DataKind.Boolean == value.GetValueType()) {
                        isFalse = !(value.GetBool(true));
                    }
                }
            } catch (System.Exception) {
            }
            result = isFalse;
            return result;
        }

        /// <summary>
        /// Mirror of IsFalse: true only for a boolean value read as true, and false for null,
        /// non-boolean or failing reads.
        /// </summary>
        private static bool IsTrue(Expr expression) {
            bool isTrue = false;
            MarkerStyle value;
            bool result;

            try {
                value = expression.GetValue();
                if (value != null) {
                    if (DataKind.Boolean == value.GetValueType()) {
                        isTrue = value.GetBool(false);
                    }
                }
            } catch (System.Exception) {
            }
            result = isTrue;
            return result;
        }
    }
}
