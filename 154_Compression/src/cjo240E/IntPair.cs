/*
 * Holds two public, mutable integers, both zero until a caller assigns them.
 */
namespace cjo240E {
    internal sealed class IntPair {
        public int First;
        public int Second;
        public IntPair() : base() {
        }
    }
}
