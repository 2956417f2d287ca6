namespace ruo240C
{
    internal sealed class KCz : KCP
    {
        private string functionName = "LCASE";

        public KCz()
        {
            t = functionName;
        }

        public override vdB RM(vdd node)
        {
            vsl<vdB> operands = ((vds)node).f();
            vdB result;
            if (operands.H() == 1)
            {
                result = new vds("LOWER", node.x(), operands);
            }
            else
            {
                result = base.RM(node);
            }
            return result;
        }
    }
}
