/*
 * Rewrites a three-operand TIMESTAMPADD into DATEADD, replacing the first operand with its
 * MapIntervalUnit name, so SQL_TSI_MONTH becomes month, and keeping the other two operands in
 * order.
 */
namespace ruo240C
{
    internal sealed class KBs : KBd
    {
        private string functionName = "TIMESTAMPADD";

        public KBs()
        {
            t = functionName;
        }

        public override vdB RM(vdd node)
        {
            vsl<vdB> operands = ((vds)node).f();
            vdB result;
            if (operands.H() == 3)
            {
                // Operand 0 must be a vqP, otherwise this cast throws InvalidCastException.
                string unit = MapIntervalUnit((vqP)operands.x(0));
                vsl<vdB> arguments = new vsl<vdB>(3);
                arguments.Add(new GHm(default(GHJ), unit));
                arguments.Add(operands.x(1));
                arguments.Add(operands.x(2));
                result = new vds("DATEADD", node.x(), arguments);
            }
            else
            {
                result = base.RM(node);
            }
            return result;
        }
    }
}
