/*
 * Rewrites a two-operand POSITION call into CHARINDEX with the operands in their existing order,
 * keeping node.x(); any other operand count is handed to base.RM unchanged.
 */
namespace ruo240C
{
    internal sealed class KBG : KCP
    {
        private string functionName = "POSITION";

        public KBG()
        {
            t = functionName;
        }

        public override vdB RM(vdd node)
        {
            vsl<vdB> operands = ((vds)node).f();
            vdB result;
            if (operands.H() == 2)
            {
                result = new vds("CHARINDEX", node.x(), operands);
            }
            else
            {
                result = base.RM(node);
            }
            return result;
        }
    }
}
