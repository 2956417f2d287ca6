/*
 * A peU subtype with no members of its own, built by CertBag for its value.
 */
namespace rno150J {
    internal sealed class X509CertificateValue : peU {
    public X509CertificateValue() {
    }

    }
}
