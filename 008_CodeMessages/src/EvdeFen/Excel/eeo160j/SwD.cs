/*
 * Holds a binary operator node: an SwB operator code plus left and right SOV operands, and
 * evaluates it as a number. k maps six operator codes to their symbol text. yK is true only when
 * both operands exist and both report true. yz returns SQc.C() unless yK holds and neither operand
 * value is null or of SQR.STRING kind; otherwise it turns both operand texts into doubles and
 * applies the operator. yU builds a new node over the same operand objects.
 */
using EvdeFen.Excel.eh2vyj1c_yaf;
using EvdeFen.Excel.rdymg18b_kuo;
using EvdeFen.Excel.ob9ix76k_sEC;
namespace EvdeFen.Excel.eeo160j
{
    internal sealed class SwD : SOV
    {
        private readonly SwB operatorType;

        private readonly SOV left;

        private readonly SOV right;

        public SwD(SwB op, SOV operand1, SOV operand2)
        {
            operatorType = op;
            left = operand1;
            right = operand2;
        }

        public SwB J()
        {
            SwB result = operatorType;
            return result;
        }

        public string k()
        {
            // Any code other than the six listed falls through to null, so callers that render the
            // symbol must cope with a null result.
            if (SwB.ADD == operatorType)
            {
                return "+";
            }
            if (SwB.SUB == operatorType)
            {
                return "-";
            }
            if (SwB.MUL == operatorType)
            {
                return "*";
            }
            if (SwB.DIV == operatorType)
            {
                return "/";
            }
            if (SwB.MOD == operatorType)
            {
                return "%";
            }
            if (SwB.CONCAT == operatorType)
            {
                return "||";
            }
            return null;
        }

        public override bool yK()
        {
            if (left != null && right != null)
            {
                return (left.yK() && right.yK());
            }
            return false;
        }

        public override SQc yz()
        {
            if (yK())
            {
                // Both operand values are checked before any arithmetic; a STRING value on either
                // side gives SQc.C() instead of a number.
                SQc sQc = left.yz();
                if (sQc == null || SQR.STRING == sQc.w())
                {
                    return SQc.C();
                }

                SQc sQc2 = right.yz();
                if (sQc2 == null || SQR.STRING == sQc2.w())
                {
                    return SQc.C();
                }

                string text = left.yz().k(null);
                string text2 = right.yz().k(null);
                // Each operand text is passed with 0.0 to aT.P to get the doubles used below; with
                // MOD and operands 7 and 2 the result is 1, returned as "1".
                double leftValue = aT.P(text, 0.0);
                double rightValue = aT.P(text2, 0.0);
                double val;
                if (SwB.ADD == operatorType)
                {
                    val = leftValue + rightValue;
                }
                else if (SwB.SUB == operatorType)
                {
                    val = leftValue - rightValue;
                }
                else if (SwB.MOD == operatorType)
                {
                    // Modulo and division are plain double operations, so a zero right operand
                    // gives NaN or Infinity rather than an exception.
                    val = leftValue % rightValue;
                }
                else if (SwB.MUL == operatorType)
                {
                    val = leftValue * rightValue;
                }
                else if (SwB.DIV == operatorType)
                {
                    val = leftValue / rightValue;
                }
                else
                {
                    // CONCAT has no arithmetic branch and ends up here, giving 0.
                    val = 0d;
                }

                // string.Concat on a double formats with the current culture, so 3.5 can come out
                // as "3,5" under some cultures.
                return new SQc(SQR.FLOAT, string.Concat(val));
            }
            return SQc.C();
        }

        public SOV Y()
        {
            SOV result = left;
            return result;
        }

        public SOV Q()
        {
            SOV result = right;
            return result;
        }

        public override object yU()
        {
            object result = new SwD(operatorType, left, right);
            return result;
        }

        protected override void yK(SOV newValue)
        {
        }
    }
}
