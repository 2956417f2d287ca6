/*
 * Implements EXPR in three ways. With three arguments, the first is read as an operator symbol and
 * applied to the other two through BinaryExpression2. Otherwise, a string first argument is either
 * returned as is, when NameUtil.qp accepts it, or parsed and evaluated with ExpressionParser; a
 * parse failure is reported with a caret under the failing position. Any other first argument is
 * returned unchanged. IsAggregate reports true for this function.
 */
using System;

namespace DataProvider
{
    class ExprFunction : FunctionBase
    {
        public ExprFunction()
            : base("EXPR", -99, 1, 3)
        {
        }

        /// <summary>
        /// Matches six exact symbols with case-sensitive Equals, where "||" means concatenation.
        /// Any other text, including the empty string produced for a null operator, raises the
        /// invalid-syntax error with that text.
        /// </summary>
        public static Operator ParseOperator(string b)
        {
            if (b.Equals("||")) {
                return Operator.Concat;
            } else if (b.Equals("+")) {
                return Operator.Add;
            } else if (b.Equals("-")) {
                return Operator.Subtract;
            } else if (b.Equals("*")) {
                return Operator.Multiply;
            } else if (b.Equals("/")) {
                return Operator.Divide;
            } else if (b.Equals("%")) {
                return Operator.Modulo;
            }
            throw SqlErrors.r("Function", SqlErrors.W("Invalid expression syntax {0}.", new object[] {
                            b
                        }));
        }

        public override bool IsAggregate() {
            return true;
        }
        
        public override object Evaluate(object[] b) {
            ValidateParameters(b);
            if (b.Length == 3) {
                // A null operator becomes "", which ParseOperator then rejects.
                string operatorText = (b[0] != null) ? b[0].ToString() : "";
                Operator op = ExprFunction.ParseOperator(operatorText);

                SqlValue left;
                // Null arguments become Null-kind values. Every other argument is turned into text
                // with ToString and marked as String kind, so numbers reach BinaryExpression2 as
                // text.
                if (b[1] == null) {
                    left = new SqlValue(ValueKind.Null, null);
                } else {
                    left = new SqlValue(ValueKind.String, b[1].ToString());
                }
                SqlValue right;
                if (b[2] == null) {
                    right = new SqlValue(ValueKind.Null, null);
                } else {
                    right = new SqlValue(ValueKind.String, b[2].ToString());
                }
                SqlValue result = new BinaryExpression2(op, new BindingExpression(left), new BindingExpression(right)).im();
                // A Null-kind result is returned as a C# null, not as the SqlValue.
                if (result.GetValueKind() == ValueKind.Null) {
                    return null;
                }
                return result.GetRawValue();
            } else if (b[0] is String) {
                string k = (string)b[0];
                if (NameUtil.qp(k)) {
                    return k;
                }
                try {
                    return ExpressionParser.C(k).f(null);
                } catch (ParseException2 ex) {
                    string message = "";
                    // Builds the caret message from the expression between two copies of
                    // NameUtil.ans, then j() - 1 spaces and a "^". For example, j() of 3 gives two
                    // spaces before the caret. When j() is 0 or less, the message is empty.
                    if (ex.j() > 0) {
                        message = message + NameUtil.ans + k + NameUtil.ans;
                        for (int z = 0; z < ex.j() - 1; z++) {
                            message += " ";
                        }
                        message += "^";
                    }
                    throw SqlErrors.r("Function", SqlErrors.W("Invalid expression syntax {0}.", new object[]{
                                message
                            }));
                }
            } else {
                return b[0];
            }
        }
    }
}
