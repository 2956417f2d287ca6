/*
 * Records its creation time from Ieo.F() and reports expiry. P uses the lifetime given at
 * construction and b a caller-supplied number of seconds; -1 means never expired for both.
 */
using EvdeFen.Raldebex.SDK.CSV;
using EvdeFen.Raldebex.SDK.Core;

namespace rvp220H {
    internal class SoZ{
        private long created;

        private int lifetimeSeconds;

        public SoZ(int lifetimeSeconds) {
            this.created = Ieo.F();
            this.lifetimeSeconds = lifetimeSeconds;
        }

        public bool P() {
            if (this.lifetimeSeconds == -1) {
                return false;
            }
            long now = Ieo.F();
            // Elapsed clock units are compared with seconds times 1000: with a lifetime of 30, P
            // turns true once more than 30000 have passed.
            return now - this.created > this.lifetimeSeconds * 1000;
        }

        public bool b(int seconds) {
            if (seconds == -1) {
                return false;
            }
            long now = Ieo.F();
            return now - this.created > seconds * 1000;
        }

    }

}
