/*
 * Pairs a certificate with the bare key LinkChains matched to it.
 */
namespace QueryRewriting {
    internal sealed class CertificateLink {
        public CertificateEntry LinkedCertificate = null;

        public AsymmetricKey LinkedKey = null;
    }
}
