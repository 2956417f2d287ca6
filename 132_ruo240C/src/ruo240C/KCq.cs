/*
 * Rewrites a four-operand INSERT into a CONCAT of three parts: a SUBSTRING of v starting at 1, the
 * operand v4, and a second SUBSTRING of v; other operand counts go to base.RM.
 */
namespace ruo240C
{
    internal sealed class KCq : KCP
    {
        private string functionName = "INSERT";

        public KCq()
        {
            t = functionName;
        }

        public override vdB RM(vdd node)
        {
            vsl<vdB> operands = ((vds)node).f();
            vdB result;
            if (operands.H() == 4)
            {
                vdB v = operands.x(0);
                vdB v2 = operands.x(1);
                vdB v3 = operands.x(2);
                vdB v4 = operands.x(3);
                vsl<vdB> headArguments = new vsl<vdB>(3);
                headArguments.Add(v);
                headArguments.Add(new GHm(GHJ.kaK, "1"));
                // The head length is a vzN.dzK operator node over v2 and the literal 1, and this
                // inner call is built without node.x().
                headArguments.Add(new vzl(vzN.dzK, v2, new GHm(GHJ.kaK, "1")));
                vds sUBSTRING = new vds("SUBSTRING", headArguments);
                vsl<vdB> tailArguments = new vsl<vdB>(2);
                tailArguments.Add(v);
                // The tail start is a vzN.ywM operator node over v2 and v3; the same v node object
                // is placed in both SUBSTRING calls.
                tailArguments.Add(new vzl(vzN.ywM, v2, v3));
                vds sUBSTRING2 = new vds("SUBSTRING", tailArguments);
                vsl<vdB> concatArguments = new vsl<vdB>(3);
                concatArguments.Add(sUBSTRING);
                concatArguments.Add(v4);
                concatArguments.Add(sUBSTRING2);
                // Only the outer CONCAT carries node.x(); the replacement v4 sits between the head
                // and the tail.
                result = new vds("CONCAT", node.x(), concatArguments);
            }
            else
            {
                result = base.RM(node);
            }
            return result;
        }
    }
}
