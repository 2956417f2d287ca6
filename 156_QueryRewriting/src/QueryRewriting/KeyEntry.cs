/*
 * One record of CertificateKeyStore, each slot holding one kind of key material. The store's
 * lookups take the first filled slot in their own fixed order.
 */
namespace QueryRewriting {
    internal sealed class KeyEntry {
        public AsymmetricKey Key = null;
        public CertificateEntry Certificate = null;
        public Pkcs12Loader PrimaryEntry = null;
        public CertificateLink Link = null;
        public Pkcs7Loader SecondaryEntry = null;
        public SecurityKeyContainer TrustEntry = null;
        public BcfksStoreLoader LeafEntry = null;

        public byte[] PublicKeyBytes = CryptoSettings.a;
    }
}
