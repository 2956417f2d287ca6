/*
 * Rewrites a two-operand ATAN2 call into ATN2 with the operands in the same order, keeping
 * node.x(); any other operand count is handed to base.RM unchanged.
 */
namespace ruo240C
{
    internal sealed class KBR : KCP
    {
        private string functionName = "ATAN2";

        public KBR()
        {
            t = functionName;
        }

        public override vdB RM(vdd node)
        {
            vsl<vdB> operands = ((vds)node).f();
            vdB result;
            if (operands.H() == 2)
            {
                result = new vds("ATN2", node.x(), operands);
            }
            else
            {
                result = base.RM(node);
            }
            return result;
        }
    }
}
