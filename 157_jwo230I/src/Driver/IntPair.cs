/*
 * Holds two public mutable integers, both zero until assigned, with no behavior.
 */
namespace Driver {
  internal sealed class IntPair {
    public int First;
    public int Second;
    public IntPair() {
    }
  }
}
