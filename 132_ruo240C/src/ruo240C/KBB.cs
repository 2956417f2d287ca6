/*
 * Rewrites a one-operand DAYNAME call into DATENAME(weekday, operand), keeping node.x(); a call
 * with any other operand count is handed to base.RM unchanged.
 */
namespace ruo240C
{
    internal sealed class KBB : KCP
    {
        private string functionName = "DAYNAME";

        public KBB()
        {
            t = functionName;
        }

        public override vdB RM(vdd node)
        {
            vsl<vdB> operands = ((vds)node).f();
            vdB result;
            if (operands.H() == 1)
            {
                // The unit keyword goes first and the date operand second, the argument order
                // DATENAME expects.
                vsl<vdB> arguments = new vsl<vdB>(2);
                arguments.Add(new GHm(default(GHJ), "weekday"));
                arguments.Add(operands.x(0));
                result = new vds("DATENAME", node.x(), arguments);
            }
            else
            {
                result = base.RM(node);
            }
            return result;
        }
    }
}
