/*
 * Models a two-operand expression and evaluates it as a number. Evaluate first calls IsResolved,
 * which needs both operands present and resolved. It then reads each operand's text, turns both
 * into doubles, applies the operator and wraps the result as a Number value. A missing, unresolved
 * or null-text operand gives the null value instead. GetOperatorSymbol gives the printable symbol
 * for the stored operator.
 */
namespace QueryEngine
{
    // An arithmetic operation in an SQL statement
    // Two value operands
    // An operator (+ - * / % ||)
    internal sealed class BinaryExpression : SqlExpression
    {
        private readonly BinaryOperator op;
        private readonly SqlExpression left;
        private readonly SqlExpression right;

        public BinaryExpression(BinaryOperator b, SqlExpression c, SqlExpression d)
        {
            this.op = b;
            this.left = c;
            this.right = d;
        }

        public BinaryOperator GetOperator()
        {
            BinaryOperator b = this.op;
            return b;
        }

        /// <summary>
        /// Returns the SQL symbol for the operator; for example, Concat gives "||". An operator
        /// outside the six listed here gives null.
        /// </summary>
        public string GetOperatorSymbol()
        {
            string b;
            if (BinaryOperator.Add == this.op)
            {
                b = "+";
            }
            else
            {
                if (BinaryOperator.Subtract == this.op)
                {
                    b = "-";
                }
                else
                {
                    if (BinaryOperator.Multiply == this.op)
                    {
                        b = "*";
                    }
                    else
                    {
                        if (BinaryOperator.Divide == this.op)
                        {
                            b = "/";
                        }
                        else
                        {
                            if (BinaryOperator.Modulo == this.op)
                            {
                                b = "%";
                            }
                            else
                            {
                                if (BinaryOperator.Concat == this.op)
                                {
                                    b = "||";
                                }
                                else
                                {
                                    b = null;
                                }
                            }
                        }
                    }
                }
            }
            return b;
        }

        public override bool IsResolved()
        {
            bool b;
            // Both operands are null-checked before they are asked, so a missing side makes the
            // whole expression unresolved instead of throwing.
            if (left != null && this.right != null)
            {
                b = (left.IsResolved() && this.right.IsResolved());
            }
            else
            {
                b = false;
            }
            return b;
        }

        public override DataValue Evaluate()
        {
            double b;
            double c;
            double d;
            DataValue h;
            if (IsResolved())
            {
                // A null text on the left is treated as an SQL NULL: the result is the null value,
                // and the right operand is never evaluated.
                string e = left.Evaluate().GetText(null);
                if (e == null)
                {
                    h = DataValue.GetNullValue();
                }
                else
                {
                    string f = this.right.Evaluate().GetText(null);
                    if (f == null)
                    {
                        h = DataValue.GetNullValue();
                    }
                    else
                    {
                        // The two texts go to MetadataHelper.U with 0d, and the operator chain
                        // below works on the doubles it returns. For example, with b = 7 and c =
                        // 2, Modulo gives 1 and Divide gives 3.5.
                        b = MetadataHelper.U(e, 0d);
                        c = MetadataHelper.U(f, 0d);
                        if (BinaryOperator.Add == this.op)
                        {
                            d = b + c;
                        }
                        else
                        {
                            if (BinaryOperator.Subtract == this.op)
                            {
                                d = b - c;
                            }
                            else
                            {
                                if (BinaryOperator.Modulo == this.op)
                                {
                                    d = b % c;
                                }
                                else
                                {
                                    if (BinaryOperator.Multiply == this.op)
                                    {
                                        d = b * c;
                                    }
                                    else
                                    {
                                        if (BinaryOperator.Divide == this.op)
                                        {
                                            // This is double arithmetic, so a zero right operand
                                            // gives infinity or NaN rather than an exception.
                                            d = b / c;
                                        }
                                        else
                                        {
                                            d = 0d;
                                        }
                                    }
                                }
                            }
                        }
                        // string.Concat formats the double with the current culture's number
                        // format before it is stored as a Number value.
                        h = new DataValue(ParameterDirection2.Number, string.Concat(d));
                    }
                }
            }
            else
            {
                h = DataValue.GetNullValue();
            }
            return h;
        }

        public SqlExpression GetLeft()
        {
            SqlExpression b = this.left;
            return b;
        }

        public SqlExpression GetRight()
        {
            SqlExpression b = this.right;
            return b;
        }

        public override object Clone()
        {
            // The new node reuses the same operand objects; they are not cloned.
            object b = new BinaryExpression(this.op, this.left, this.right);
            return b;
        }

        protected override void CopyFrom(SqlExpression b)
        {
        }
    }
}
