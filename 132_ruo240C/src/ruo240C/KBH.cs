/*
 * Rewrites a one-operand UCASE call into UPPER over the same operand list, keeping node.x(); a
 * call with any other operand count is handed to base.RM unchanged.
 */
namespace ruo240C
{
    internal sealed class KBH : KCP
    {
        private string functionName = "UCASE";

        public KBH()
        {
            t = functionName;
        }

        public override vdB RM(vdd node)
        {
            vsl<vdB> operands = ((vds)node).f();
            vdB result;
            if (operands.H() == 1)
            {
                result = new vds("UPPER", node.x(), operands);
            }
            else
            {
                result = base.RM(node);
            }
            return result;
        }
    }
}
