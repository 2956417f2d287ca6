/*
 * Exposes one static check, A, which returns false regardless of any state.
 */
using System.Runtime.CompilerServices;

namespace fi220i {
    internal static class BGU {
        public static bool A() {
            return false;
        }
    }
}
