/*
 * Factory that, for each session given to En, builds a new uhB from the stored uNQ info.
 */
using dgp200P;

namespace dgp200P
{
    internal sealed class uIB : urM
    {
        public uIB(uNQ info)
        {
            this.e = info;
        }

        internal override uSz En(uhu session)
        {
            uSz u = new uhB(this.e, session);
            return u;
        }
    }
}
