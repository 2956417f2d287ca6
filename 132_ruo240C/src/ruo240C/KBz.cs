/*
 * Rewrites a two- or three-operand TRIM whose first operand is a BOTH, LEADING or TRAILING keyword
 * into TRIM, LTRIM or RTRIM; any other keyword throws, and other operand counts go to base.RM.
 */
using System;

namespace ruo240C
{
    internal sealed class KBz : KCP
    {
        private string functionName = "TRIM";

        public KBz()
        {
            t = functionName;
        }

        public override vdB RM(vdd node)
        {
            vsl<vdB> operands = ((vds)node).f();
            vdB result;
            if (operands.H() == 2 || operands.H() == 3)
            {
                // Operand 0 must be a GHm or the cast throws; its S() text is upper-cased so the
                // keyword matches in any letter case.
                GHm trimKeyword = (GHm)operands.x(0);
                string text = ((string)trimKeyword.S()).ToUpper();
                string operatorStr;
                if (text.Equals("BOTH"))
                {
                    operatorStr = "TRIM";
                }
                else if (text.Equals("LEADING"))
                {
                    operatorStr = "LTRIM";
                }
                else
                {
                    if (!text.Equals("TRAILING"))
                    {
                        throw new System.Exception("Unsupported trim type: " + text);
                    }
                    operatorStr = "RTRIM";
                }
                // Only TRIM takes a character operand here, so LEADING or TRAILING with a non-null
                // operand 1 in the three-operand form is left whole to base.RM.
                if (!operatorStr.Equals("TRIM") && operands.H() == 3 && operands.x(1) != null)
                {
                    result = base.RM(node);
                }
                else
                {
                    vsl<vdB> arguments = new vsl<vdB>(2);
                    // Example: operands [LEADING, null, s] give LTRIM(s), while [BOTH, 'x', s]
                    // give TRIM with arguments 'x' then s.
                    if (operands.H() == 3)
                    {
                        if (operands.x(1) != null)
                        {
                            arguments.Add(operands.x(1));
                        }
                        arguments.Add(operands.x(2));
                    }
                    else
                    {
                        arguments.Add(operands.x(1));
                    }
                    result = new vds(operatorStr, node.x(), arguments);
                }
            }
            else
            {
                result = base.RM(node);
            }
            return result;
        }
    }
}
