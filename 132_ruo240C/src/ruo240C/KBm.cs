/*
 * Rewrites a two-operand EXTRACT call into DATEPART, copying the G() text of operand 0 into a new
 * unit GHm and passing operand 1 as the date; other operand counts go to base.RM.
 */
namespace ruo240C
{
    internal sealed class KBm : KCP
    {
        private string functionName = "EXTRACT";

        public KBm()
        {
            t = functionName;
        }

        public override vdB RM(vdd node)
        {
            vsl<vdB> operands = ((vds)node).f();
            vdB result;
            if (operands.H() == 2)
            {
                vsl<vdB> arguments = new vsl<vdB>(2);
                // Operand 0 must be a GHm, otherwise this cast throws InvalidCastException.
                string value = ((GHm)operands.x(0)).G();
                arguments.Add(new GHm(default(GHJ), value));
                arguments.Add(operands.x(1));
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
