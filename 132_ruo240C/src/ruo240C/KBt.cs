/*
 * Rewrites a CURDATE call with no operands into a CAST whose arguments are a GETDATE() call and
 * the type name date; a call with operands is handed to base.RM unchanged.
 */
namespace ruo240C
{
    internal sealed class KBt : KCP
    {
        private string functionName = "CURDATE";

        public KBt()
        {
            t = functionName;
        }

        public override vdB RM(vdd node)
        {
            vsl<vdB> operands = ((vds)node).f();
            vdB result;
            if (operands.H() == 0)
            {
                vsl<vdB> arguments = new vsl<vdB>(2);
                // The empty operands list itself becomes the argument list of the GETDATE call.
                arguments.Add(new vds("GETDATE", operands));
                arguments.Add(new GHm(default(GHJ), "date"));
                result = new vds("CAST", node.x(), arguments);
            }
            else
            {
                result = base.RM(node);
            }
            return result;
        }
    }
}
