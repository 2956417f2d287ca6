/*
 * Evaluates one binary operator node of an expression tree. Both child nodes are evaluated with
 * the same parameters. The operator code then picks a numeric case when both results are numeric,
 * or a string case when either is not and formatting is on. Comparisons and logical operators
 * return 1 or 0, and arithmetic returns a double or an int. A code with no case in the chosen path
 * gives the text "#Error!". The node reports the right operand's position as its own.
 */
using System;
using System.Text.RegularExpressions;
using System.Data.Common;

namespace QueryRewriting {
    internal sealed class BinaryExpression : ExpressionNode {
        /// <summary>
        /// Selects the case in both EvaluateNumbers and EvaluateStrings. A code handled in only one
        /// of them, such as 42, yields "#Error!" when the other path is taken.
        /// </summary>
        private int operatorCode;
        private ExpressionNode left;
        private ExpressionNode right;

        /// <summary>
        /// Position() below reports the right operand's position rather than the value passed to
        /// the base here.
        /// </summary>
        public BinaryExpression(int code, ExpressionNode leftNode, ExpressionNode rightNode, int position)
            : base(position) {
            left = leftNode;
            right = rightNode;
            operatorCode = code;
        }

        protected internal override Object Evaluate(string[] parameters) {
            object obj1, obj2;
            object obj3;
            // For codes 63 and 64, the LIKE and MATCHES cases of EvaluateStrings, bit 2 is set on
            // both operands' Options before they are evaluated. The bits stay set on the child
            // nodes for any later evaluation.
            if ((operatorCode == 63) || (operatorCode == 64)) {
                left.Options |= 2;
                right.Options |= 2;
            }
            obj1 = left.Evaluate(parameters);
            obj2 = right.Evaluate(parameters);
            // Numeric work runs only when both values are numeric. If either is not, the result is
            // "#Error!" unless IsFormatted() holds. In that case numeric sides become text through
            // StringUtil.uM and other sides through ToString().
            if (!(ExpressionNode.IsNumeric(obj1) && ExpressionNode.IsNumeric(obj2))) {
                if (!IsFormatted()) {
                    obj3 = "#Error!";
                } else {
                    obj3 = EvaluateStrings((ExpressionNode.IsNumeric(obj1) ? StringUtil.uM(ExpressionNode.ToNumber(obj1)) : obj1.ToString()),
                        (ExpressionNode.IsNumeric(obj2) ? StringUtil.uM(ExpressionNode.ToNumber(obj2)) : obj2.ToString()));
                }
            } else {
                obj3 = EvaluateNumbers(ExpressionNode.ToNumber(obj1), ExpressionNode.ToNumber(obj2));
            }
            return obj3;
        }

        /// <summary>
        /// Each case evaluates second against first and returns 1 or 0 for tests. The relational
        /// cases use String.CompareTo, which compares by the current culture. The = and != cases
        /// use Equals, an ordinal, case-sensitive test.
        /// </summary>
        private Object EvaluateStrings(string first, string second) {
            Object obj;
            switch (operatorCode) {
                case 41: { // +
                    obj = (second + first);
                    break;

                }
                case 51: { // <
                    obj = ((second.CompareTo(first) < 0) ? 1 : 0);
                    break;
                }
                case 52: { // <=
                    obj = ((second.CompareTo(first) <= 0) ? 1 : 0);
                    break;
                }
                case 53: { // >=
                    obj = ((second.CompareTo(first) >= 0) ? 1 : 0);
                    break;
                } 
                case 54: { // >
                    obj = ((second.CompareTo(first) > 0) ? 1 : 0);
                    break;                    
                }
                case 61: { // =
                    obj = (second.Equals(first) ? 1 : 0);
                    break;
                }
                case 62: { // !=
                    obj = (second.Equals(first) ? 0 : 1);
                    break;
                }
                case 63: { // LIKE
                    // The LIKE test is handed to Oe.x with second and then first; its result only
                    // picks 1 or 0.
                    obj = (Oe.x(second, first) ? 1 : 0);
                    break;
                }
                case 64: { // MATCHES
                    // first is compiled as a .NET regular expression and searched for anywhere in
                    // second, so the pattern a.c matches xxabcxx. An invalid pattern throws
                    // ArgumentException from the Regex constructor, and nothing here catches it.
                    obj = (new Regex(first).Match(second).Success ? 1 : 0);
                    break;
                }
                case 101: { // &&
                    try {
                        // The AND test is judged by StringUtil.nw on both strings. When nw throws,
                        // the catch decides with StringUtil.uu instead, giving 0 if either side
                        // passes that test and 1 otherwise.
                        obj = (StringUtil.nw(second, false) && StringUtil.nw(first, false) ? 1 : 0);
                    } catch (Exception e) {
                        obj = ((StringUtil.uu(second) || StringUtil.uu(first)) ? 0 : 1);
                    }
                    break;
                }
                case 111: { // ||
                    try {
                        // Same scheme as the AND case, except that the fallback gives 0 only when
                        // both sides pass the uu test.
                        obj = (StringUtil.nw(second, false) || StringUtil.nw(first, false) ? 1 : 0);
                    } catch (Exception e) {
                        obj = ((StringUtil.uu(second) && StringUtil.uu(first)) ? 0 : 1);
                    }
                    break;
                }
                default: {
                    obj = "#Error!";
                    break;
                }
            }
            return obj;
        }

        /// <summary>
        /// Arithmetic cases return a double, while integer division and the bitwise cases return an
        /// int. Comparisons and logic return the int 1 or 0, and each case computes second op
        /// first.
        /// </summary>
        private Object EvaluateNumbers(double first, double second) {
            Object obj;
            int a1, b1;
            switch (operatorCode) {
                case 21: { // ^
                    obj = (Math.Pow(second, first));
                    break;
                }
                case 31: { // *
                    obj = (second * first);
                    break;
                }
                case 32: { // /
                    obj = (second / first);
                    break;
                }
                case 33: { // %
                    obj = (second % first);
                    break;
                }
                case 34: { // \    integer divide(non-fractional)
                    // The cast truncates the double quotient toward zero. With second 7 and first
                    // 2 the quotient 3.5 becomes 3, and with second -7 and first 2 it becomes -3.
                    obj = ((int) (second / first));
                    break;
                }
                case 41: { // +
                    obj = (second + first);
                    break;
                }
                case 42: { // -
                    obj = (second - first);
                    break;
                }
                case 51: { // <
                    obj = ((second < first) ? 1 : 0);
                    break;
                }
                case 52: { // <= 
                    obj = ((second <= first) ? 1 : 0);
                    break;
                }
                case 53: { // >=
                    obj = ((second >= first) ? 1 : 0);
                    break;
                }
                case 54: { // >
                    obj = ((second > first) ? 1 : 0);
                    break;
                }
                case 61: { // =
                    obj = ((second == first) ? 1 : 0);
                    break;
                }
                case 62: { // !=
                    obj = ((second == first) ? 0 : 1);
                    break;
                }
                case 71: { // &
                    // The bitwise cases first cast both doubles to int, dropping fractions. So 5.9
                    // & 3 works as 5 & 3 and gives 1.
                    a1 = (int) first;
                    b1 = (int) second;
                    obj = (b1 & a1);
                    break;
                }
                case 81: { // ^
                    a1 = (int) first;
                    b1 = (int) second;
                    obj = (b1 ^ a1);
                    break;
                }
                case 91: { // |
                    a1 = (int) first;
                    b1 = (int) second;
                    obj = (b1 | a1);
                    break;
                }
                case 101: { // &&
                    // Only values above zero count as true, so -1 && 1 gives 0.
                    obj = ((second > 0 && first > 0) ? 1 : 0);
                    break;
                }
                case 111: { // ||
                    obj = ((second > 0 || first > 0) ? 1 : 0);
                    break;
                }
                default: {
                    obj = "#Error!";
                    break;
                }
            }
            return obj;
        }

        public override int Position() {
            int b;
            b = right.Position();
            return b;
        }
    }
}
