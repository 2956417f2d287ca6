namespace ruo240C
{
    internal sealed class KCs : KCP
    {
        private string functionName = "CHARACTER_LENGTH";

        public KCs()
        {
            t = functionName;
        }

        public override vdB RM(vdd node)
        {
            vsl<vdB> operands = ((vds)node).f();
            vdB result;
            // Only the one-argument form becomes LEN of the text with each blank replaced, so
            // trailing blanks count and double-byte strings report their character count. Any
            // other argument count is left to the base rewrite unchanged.
            if (operands.H() == 1)
            {
                vsl<vdB> replaceOperands = new vsl<vdB>(3);
                replaceOperands.Add(operands.x(0));
                replaceOperands.Add(new GHm(GHJ.kA, " "));
                replaceOperands.Add(new GHm(GHJ.kA, "_"));
                vsl<vdB> lengthOperands = new vsl<vdB>(1);
                lengthOperands.Add(new vds("REPLACE", replaceOperands));
                result = new vds("LEN", node.x(), lengthOperands);
            }
            else
            {
                result = base.RM(node);
            }
            return result;
        }
    }
}
