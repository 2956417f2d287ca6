/*
 * Represents a two-operand arithmetic or concatenation node over EntityLink operands, maps its
 * operator to a symbol and computes results through the static Evaluate. GetValue passes the
 * operands' values to Evaluate when IsNull holds and otherwise returns a null value. Evaluate
 * returns a null result when either side is null, a String for concatenation and for adding two
 * strings, and a Double for every other operator after both sides are parsed as numbers. Clone
 * builds a new node that shares the same operand objects.
 */
namespace DataProviderSettings
{
    using System;
    internal sealed class BinaryExpression : EntityLink
    {
        private readonly ArithmeticOperator op;

        private readonly EntityLink left;

        private readonly EntityLink right;

        public BinaryExpression(ArithmeticOperator op, EntityLink left, EntityLink right)
        {
            this.op = op;
            this.left = left;
            this.right = right;
        }
        public ArithmeticOperator GetOperator()
        {
            ArithmeticOperator result = this.op;
            return result;
        }
        /// <summary>
        /// Any operator not listed below yields null rather than a symbol, so code building text
        /// from this node must handle a null result.
        /// </summary>
        public string GetOperatorSymbol()
        {
            string result;
            if (ArithmeticOperator.Add == this.op)
            {
                result = "+";
            }
            else
            {
                if (ArithmeticOperator.Subtract == this.op)
                {
                    result = "-";
                }
                else
                {
                    if (ArithmeticOperator.Multiply == this.op)
                    {
                        result = "*";
                    }
                    else
                    {
                        if (ArithmeticOperator.Divide == this.op)
                        {
                            result = "/";
                        }
                        else
                        {
                            if (ArithmeticOperator.Modulo == this.op)
                            {
                                result = "%";
                            }
                            else
                            {
                                if (ArithmeticOperator.Concat == this.op)
                                {
                                    result = "||";
                                }
                                else
                                {
                                    if (ArithmeticOperator.BitwiseAnd == this.op)
                                    {
                                        result = "&";
                                    }
                                    else
                                    {
                                        result = null;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        public override bool IsNull()
        {
            bool result;
            // Both operands must be present; with either one missing the node reports false, so
            // the result is true only when both sides exist and both report IsNull themselves.
            if (this.left != null && this.right != null)
            {
                result = (this.left.IsNull() && this.right.IsNull());
            }
            else
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Works on values that are already resolved, so it needs no node instance and can be
        /// called with any operator and pair of values.
        /// </summary>
        public static ColumnMapping Evaluate(ArithmeticOperator op, ColumnMapping leftValue, ColumnMapping rightValue)
        {
            ColumnMapping result;
            // A missing value and a value of kind Null are treated alike: either side being null
            // makes the whole result null before any text conversion is attempted.
            if (leftValue == null || FieldKind.Null == leftValue.GetKind())
            {
                result = ColumnMapping.CreateNull();
            }
            else
            {
                if (rightValue == null || FieldKind.Null == rightValue.GetKind())
                {
                    result = ColumnMapping.CreateNull();
                }
                else
                {
                    // Both sides are rendered as text first; concatenation uses this text directly
                    // and the numeric path parses it back into numbers.
                    string leftText = leftValue.ToText(null);
                    string rightText = rightValue.ToText(null);
                    if (ArithmeticOperator.Concat == op)
                    {
                        result = new ColumnMapping(FieldKind.String, leftText + rightText);
                    }
                    else
                    {
                        // Add between two String values concatenates, e.g. 'ab' and 'cd' give
                        // String 'abcd'; if only one side is a String, Add falls to the numeric
                        // path, so with both texts parsing as numbers '2' plus 3 gives Double 5.0.
                        if (ArithmeticOperator.Add == op && FieldKind.String == leftValue.GetKind() && FieldKind.String == rightValue.GetKind())
                        {
                            result = new ColumnMapping(FieldKind.String, leftText + rightText);
                        }
                        else
                        {
                            // An exception from the conversion is swallowed and leaves the operand
                            // at 0.0, so the arithmetic below still runs.
                            double leftNumber = 0.0;
                            try
                            {
                                leftNumber = KeywordHelper.ToDouble(leftText, 0.0);
                            }
                            catch (Exception)
                            {
                            }
                            double rightNumber = 0.0;
                            try
                            {
                                rightNumber = KeywordHelper.ToDouble(rightText, 0.0);
                            }
                            catch (Exception)
                            {
                            }
                            double number;
                            if (ArithmeticOperator.Add == op)
                            {
                                number = leftNumber + rightNumber;
                            }
                            else
                            {
                                if (ArithmeticOperator.Subtract == op)
                                {
                                    number = leftNumber - rightNumber;
                                }
                                else
                                {
                                    if (ArithmeticOperator.Modulo == op)
                                    {
                                        number = leftNumber % rightNumber;
                                    }
                                    else
                                    {
                                        if (ArithmeticOperator.Multiply == op)
                                        {
                                            number = leftNumber * rightNumber;
                                        }
                                        else
                                        {
                                            if (ArithmeticOperator.Divide == op)
                                            {
                                                // Division by zero follows double rules instead of
                                                // throwing: 1 / 0 gives positive infinity and 0 / 0
                                                // gives NaN, and the modulo case above gives NaN for
                                                // a zero divisor.
                                                number = leftNumber / rightNumber;
                                            }
                                            else if (ArithmeticOperator.BitwiseAnd == op)
                                            {
                                                // Both operands are truncated toward zero into long
                                                // first, so 6.9 and 3.2 become 6 and 3, and 6 & 3 =
                                                // 2 is returned as 2.0.
                                                number = (double)((long)leftNumber & (long)rightNumber);
                                            }
                                            else
                                            {
                                                // Operators without an arithmetic case here
                                                // evaluate to 0.0.
                                                number = 0.0;
                                            }
                                        }
                                    }
                                }
                            }
                            // Every numeric outcome is stored as a Double, even when both inputs
                            // were integer values.
                            result = new ColumnMapping(FieldKind.Double, number, null);
                        }
                    }
                }
            }
            return result;
        }
        public override ColumnMapping GetValue()
        {
            ColumnMapping result;
            // The operands are read and evaluated only when IsNull reports true; otherwise a null
            // value is returned without touching them.
            if (this.IsNull())
            {
                result = BinaryExpression.Evaluate(this.op, this.left.GetValue(), this.right.GetValue());
            }
            else
            {
                result = ColumnMapping.CreateNull();
            }
            return result;
        }
        public EntityLink GetLeft()
        {
            EntityLink result = this.left;
            return result;
        }
        public EntityLink GetRight()
        {
            EntityLink result = this.right;
            return result;
        }
        public override object Clone()
        {
            // The copy shares the left and right operand objects with this node instead of cloning
            // them, so a change made to an operand is seen through both nodes.
            object copy = new BinaryExpression(this.op, this.left, this.right);
            return copy;
        }
        /// <summary>
        /// Copies nothing, because all state is set through the constructor and held in readonly
        /// fields.
        /// </summary>
        protected override void CopyFrom(EntityLink source)
        {
        }
    }
}
