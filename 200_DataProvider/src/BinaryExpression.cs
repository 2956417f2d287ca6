/*
 * Represents an arithmetic, concatenation or bitwise operation over two child expressions and
 * folds it to a single value when both sides are constant. Evaluate checks IsConstant, which
 * recurses into both children. Only then does it call the static Fold with the children's
 * evaluated values; otherwise it yields the SQL null value. Fold treats a null on either side as
 * null, joins strings directly and converts every other case through doubles.
 */
using System;

namespace DataProvider
{
    internal sealed class BinaryExpression : Expression
    {
        private readonly OperatorKind operatorKind;
        private readonly Expression left;
        private readonly Expression right;

        public BinaryExpression(OperatorKind operatorKind, Expression left, Expression right)
        {
            this.operatorKind = operatorKind;
            this.left = left;
            this.right = right;
        }

        public OperatorKind GetOperatorKind()
        {
            return operatorKind;
        }

        /// <summary>
        /// Maps the operator kind to its SQL spelling. Concat uses the two-character '||', and a
        /// kind not listed here returns null.
        /// </summary>
        public string OperatorSymbol()
        {
            string symbol;
            if (operatorKind == OperatorKind.Add)
            {
                symbol = "+";
            }
            else if (operatorKind == OperatorKind.Subtract)
            {
                symbol = "-";
            }
            else if (operatorKind == OperatorKind.Multiply)
            {
                symbol = "*";
            }
            else if (operatorKind == OperatorKind.Divide)
            {
                symbol = "/";
            }
            else if (operatorKind == OperatorKind.Modulo)
            {
                symbol = "%";
            }
            else if (operatorKind == OperatorKind.Concat)
            {
                symbol = "||";
            }
            else if (operatorKind == OperatorKind.BitwiseAnd)
            {
                symbol = "&";
            }
            else
            {
                symbol = null;
            }
            return symbol;
        }

        public override bool IsConstant()
        {
            // A missing child makes the node non-constant, which also keeps Evaluate from calling
            // Evaluate on a null child.
            if (left == null || right == null)
            {
                return false;
            }
            return left.IsConstant() && right.IsConstant();
        }

        public static SqlValue Fold(OperatorKind kind, SqlValue leftValue, SqlValue rightValue)
        {
            // Null propagation comes first: a missing value, or one of the Null literal kind, on
            // either side makes the result the null value whatever the operator is.
            if (leftValue == null || leftValue.GetKind() == LiteralKind.Null)
            {
                return SqlValue.GetNullValue();
            }
            if (rightValue == null || rightValue.GetKind() == LiteralKind.Null)
            {
                return SqlValue.GetNullValue();
            }
            string leftText = leftValue.FormatOrDefault(null);
            string rightText = rightValue.FormatOrDefault(null);
            // Concat always joins the formatted texts, so numeric operands are joined as text too.
            if (kind == OperatorKind.Concat)
            {
                return new SqlValue(LiteralKind.String, leftText + rightText);
            }
            // Add between two string values also concatenates, so 'ab' + 'cd' gives 'abcd'. If
            // either side is not a string, Add falls through to numeric addition.
            if (kind == OperatorKind.Add && leftValue.GetKind() == LiteralKind.String && rightValue.GetKind() == LiteralKind.String)
            {
                return new SqlValue(LiteralKind.String, leftText + rightText);
            }
            double leftNumber = 0d;
            // If the conversion throws, the exception is swallowed and the operand stays 0.
            try
            {
                leftNumber = StringUtil.ToDouble(leftText, 0d);
            }
            catch (Exception)
            {
            }
            double rightNumber = 0d;
            try
            {
                rightNumber = StringUtil.ToDouble(rightText, 0d);
            }
            catch (Exception)
            {
            }
            double result;
            if (kind == OperatorKind.Add)
            {
                result = leftNumber + rightNumber;
            }
            else if (kind == OperatorKind.Subtract)
            {
                result = leftNumber - rightNumber;
            }
            else if (kind == OperatorKind.Modulo)
            {
                result = leftNumber % rightNumber;
            }
            else if (kind == OperatorKind.Multiply)
            {
                result = leftNumber * rightNumber;
            }
            else if (kind == OperatorKind.Divide)
            {
                // Division and modulo run in double arithmetic, so a zero divisor does not throw:
                // 1 / 0 gives positive infinity and 5 % 0 gives NaN.
                result = leftNumber / rightNumber;
            }
            else if (kind == OperatorKind.BitwiseAnd)
            {
                // Both operands are truncated to long before the AND, so 6.9 & 3.2 becomes 6 & 3,
                // which is 2.
                result = (double)((long)leftNumber & (long)rightNumber);
            }
            else
            {
                // An operator kind without a case here folds to 0 rather than failing.
                result = 0d;
            }
            return new SqlValue(8, (object)result, (DateFormats)null);
        }

        public override SqlValue Evaluate()
        {
            SqlValue value;
            // IsConstant guarantees both children are non-null before they are evaluated.
            if (IsConstant())
            {
                value = Fold(operatorKind, left.Evaluate(), right.Evaluate());
            }
            else
            {
                value = SqlValue.GetNullValue();
            }
            return value;
        }

        public Expression GetLeft()
        {
            return left;
        }

        public Expression GetRight()
        {
            return right;
        }

        /// <summary>
        /// The clone reuses the same child expressions instead of copying them, and CopyFrom below
        /// adds nothing.
        /// </summary>
        public override object Clone()
        {
            return new BinaryExpression(operatorKind, left, right);
        }

        protected override void CopyFrom(Expression source)
        {
        }
    }
}
