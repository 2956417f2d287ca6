/*
 * A peU subtype that adds no members or behavior of its own.
 */
namespace rno150J {
    internal sealed class AuxiliaryOctetString : peU {
    public AuxiliaryOctetString() {
    }
    }
}
