/*
 * A peU subtype with no members of its own, holding RecipientInfo's key value.
 */
namespace rno150J {
    internal sealed class EncryptedKey : peU {
    public EncryptedKey() {
    }
    }
}
