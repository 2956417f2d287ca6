/*
 * A peU subtype with no members of its own, holding SignerInfo's digest value.
 */
namespace rno150J {
    internal sealed class EncryptedDigest : peU {
    public EncryptedDigest() {
    }
    }
}
