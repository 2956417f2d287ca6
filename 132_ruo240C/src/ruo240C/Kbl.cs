/*
 * Rewrites a two-operand MOD call into a vzR node wrapping a vzN.w1z operator over both operands,
 * keeping node.x() and node.A(); other operand counts go to base.RM.
 */
namespace ruo240C
{
    internal sealed class KBl : Gvt
    {
        private string functionName = "MOD";

        public override vdB wT(vdd node, GvO context)
        {
            vsl<vdB> operands = ((vds)node).f();
            vdB result;
            if (operands.H() == 2)
            {
                vzl operator2 = new vzl(vzN.w1z, operands.x(0), operands.x(1));
                result = new vzR(node.x(), operator2, node.A());
            }
            else
            {
                result = base.RM(node);
            }
            return result;
        }

        /// <summary>
        /// Accepts only vds nodes whose I() text UK.Xd matches against "MOD"; every other node
        /// yields false.
        /// </summary>
        public override bool wB(vdd node, GvO context)
        {
            bool result;
            if (node is vds)
            {
                result = UK.Xd(node.I(), functionName);
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
