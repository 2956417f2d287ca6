/*
 * A peU subtype with no members of its own, holding DigestInfo's value.
 */
namespace rno150J {
    internal sealed class Digest : peU {
    public Digest() {
    }
    }
}
