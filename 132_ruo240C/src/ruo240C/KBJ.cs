/*
 * Rewrites a one-operand DAYOFMONTH call into DATEPART(day, operand), keeping node.x(); a call
 * with any other operand count is handed to base.RM unchanged.
 */
namespace ruo240C
{
    internal sealed class KBJ : KCP
    {
        private string functionName = "DAYOFMONTH";

        public KBJ()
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
                // DATEPART expects.
                vsl<vdB> arguments = new vsl<vdB>(2);
                arguments.Add(new GHm(default(GHJ), "day"));
                arguments.Add(operands.x(0));
                result = new vds("DATEPART", node.x(), arguments);
            }
            else
            {
                result = base.RM(node);
            }
            return result;
        }
    }
}
