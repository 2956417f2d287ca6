/*
 * Rewrites a two-operand REPEAT call into REPLICATE with the same operands in the same order,
 * keeping node.x(); any other operand count is handed to base.RM unchanged.
 */
namespace ruo240C
{
    internal sealed class KBK : KCP
    {
        private string functionName = "REPEAT";

        public KBK()
        {
            t = functionName;
        }

        public override vdB RM(vdd node)
        {
            vsl<vdB> operands = ((vds)node).f();
            vdB result;
            if (operands.H() == 2)
            {
                result = new vds("REPLICATE", node.x(), operands);
            }
            else
            {
                result = base.RM(node);
            }
            return result;
        }
    }
}
