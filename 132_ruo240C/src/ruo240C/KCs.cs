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
            // Only the one-argument form becomes DATALENGTH. Any other argument count is left to
            // the base rewrite unchanged.
            if (operands.H() == 1)
            {
                result = new vds("DATALENGTH", node.x(), operands);
            }
            else
            {
                result = base.RM(node);
            }
            return result;
        }
    }
}
