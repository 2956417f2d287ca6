/*
 * Pairs a fixed laK column array r with a growable lST n of YQB rows, which uII reads by position.
 */
using dgp200P;

namespace dgp200P
{
    internal sealed class uIE
    {
        public readonly laK[] r;
        public lST<YQB> n = new lST<YQB>();

        protected internal uIE(laK[] meta)
        {
            this.r = meta;
        }
    }
}
