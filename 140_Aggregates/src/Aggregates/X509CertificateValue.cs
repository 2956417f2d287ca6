/*
 * OctetStringElement with no added members; CertBag decodes certificate values into it.
 */
namespace Aggregates
{
    internal sealed class X509CertificateValue : OctetStringElement
    {
        public X509CertificateValue() {}
    }
}
