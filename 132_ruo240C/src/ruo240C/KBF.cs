/*
 * Rewrites a one-operand DAYOFWEEK call into DATEPART(weekday, operand), keeping node.x(); a call
 * with any other operand count is handed to base.RM unchanged.
 */
namespace ruo240C
{
    internal sealed class KBF : KCP
    {
        private string functionName = "DAYOFWEEK";

        public KBF()
        {
            t = functionName;
        }

        public override vdB RM(vdd node)
        {
            vsl<vdB> operands = ((vds)node).f();
            vdB result;
            if (operands.H() == 1)
            {
                // In SQL Server the number DATEPART returns for weekday depends on the session's
                // DATEFIRST setting.
                vsl<vdB> arguments = new vsl<vdB>(2);
                arguments.Add(new GHm(default(GHJ), "weekday"));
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
