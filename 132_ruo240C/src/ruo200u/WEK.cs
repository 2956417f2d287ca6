/*
 * Declares WEK, a pF subclass whose public constructor adds nothing.
 */
using cKD;

namespace ruo200u {
    internal class WEK : pF {
        public WEK() {
        }
    }
}
