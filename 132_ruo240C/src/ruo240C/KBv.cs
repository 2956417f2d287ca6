/*
 * Rewrites a one-operand LENGTH call into LEN over the same operand list, keeping node.x(); any
 * other operand count is handed to base.RM.
 */
namespace ruo240C
{
    internal sealed class KBv : KCP
    {
        private string functionName = "LENGTH";

        public KBv()
        {
            t = functionName;
        }

        public override vdB RM(vdd node)
        {
            vsl<vdB> operands = ((vds)node).f();
            vdB result;
            if (operands.H() == 1)
            {
                // In SQL Server, LEN does not count trailing blanks.
                result = new vds("LEN", node.x(), operands);
            }
            else
            {
                result = base.RM(node);
            }
            return result;
        }
    }
}
