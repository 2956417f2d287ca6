/*
 * Carries two public, mutable integers, both zero until a caller sets them.
 */
namespace DriverInternals {
  internal sealed class IntegerPair {
    public int First;

    public int Second;

    public IntegerPair() {
    }
  }
}
