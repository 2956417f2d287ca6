/*
 * Replaces a NOW() call that has no operands with a vsC node built from node.x(), a GHm holding
 * the text CURRENT_TIMESTAMP and node.A(), rather than another function call; calls with operands
 * go to base.RM.
 */
namespace ruo240C
{
    internal sealed class KBU : KCP
    {
        private string functionName = "NOW";

        public KBU()
        {
            t = functionName;
        }

        public override vdB RM(vdd node)
        {
            vsl<vdB> operands = ((vds)node).f();
            vdB result;
            if (operands.H() == 0)
            {
                result = new vsC(node.x(), new GHm(default(GHJ), "CURRENT_TIMESTAMP"), node.A());
            }
            else
            {
                result = base.RM(node);
            }
            return result;
        }
    }
}
