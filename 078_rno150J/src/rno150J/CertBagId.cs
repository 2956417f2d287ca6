/*
 * A peT subtype with no members of its own, holding CertBag's identifier.
 */
namespace rno150J {
    internal sealed class CertBagId : peT {
    public CertBagId() {
    }

    }
}
