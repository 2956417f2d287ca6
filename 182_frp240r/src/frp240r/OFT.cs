/*
 * Hands statement and options to OFd and makes Gp build each Ydu from the node, value and
 * statement; the index is unused.
 */
namespace frp240r
{
    internal class OFT : OFd<Ydu>
    {
        protected internal OFT(OSW statement, Ozz options)
            : base(statement, options)
        {
        }

        protected internal override Ydu Gp(int index, Obz node, OGV value, OSW statement)
        {
            Ydu result = new Ydu(node, value, statement);
            return result;
        }
    }
}
