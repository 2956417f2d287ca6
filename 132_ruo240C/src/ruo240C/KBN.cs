/*
 * Rewrites TRUNCATE with one or two operands into the three-argument ROUND form, whose nonzero
 * third argument makes SQL Server truncate rather than round; other operand counts go to base.RM.
 */
namespace ruo240C
{
    internal sealed class KBN : KCP
    {
        private string functionName = "TRUNCATE";

        public KBN()
        {
            t = functionName;
        }

        public override vdB RM(vdd node)
        {
            vsl<vdB> operands = ((vds)node).f();
            vdB result;
            if (operands.H() == 1 || operands.H() == 2)
            {
                vsl<vdB> arguments = new vsl<vdB>(operands.H());
                arguments.Add(operands.x(0));
                // Example: TRUNCATE(2.79, 1) becomes ROUND(2.79, 1, 1), giving 2.70;
                // TRUNCATE(2.79) gets the literal 0 and becomes ROUND(2.79, 0, 1), giving 2.00.
                if (operands.H() == 1)
                {
                    arguments.Add(new GHm(GHJ.kaK, "0"));
                }
                else
                {
                    arguments.Add(operands.x(1));
                }
                arguments.Add(new GHm(GHJ.kaK, "1"));
                result = new vds("ROUND", node.x(), arguments);
            }
            else
            {
                result = base.RM(node);
            }
            return result;
        }
    }
}
