/*
 * Sealed yLo subclass that produces a fresh BtV on each Ndc call.
 */
using System.Data.Common;
using rfo230H;

namespace rfo230H {
    sealed class Bty : yLo {
        /// <summary>
        /// The first base argument is always null.
        /// </summary>
        public Bty(object owner) : base(null, owner) {
        }
        protected internal override yfJ Ndc() {
            yfJ mx = new BtV(false, this);
            return mx;
        }
    }
}
