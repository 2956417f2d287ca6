/*
 * A peO subtype with no members of its own, used for serial numbers.
 */
namespace rno150J {
    internal sealed class CertificateSerialNumber : peO {
    public CertificateSerialNumber() {
    }
    }
}
