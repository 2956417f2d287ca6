/*
 * Pairs a certificate handle with the key store that ReorderKeyLinks found matching it.
 */
namespace DataProvider {
  internal sealed class KeyLink {
    public CertificateHandle Certificate = null;
    public KeyStore Key = null;
  }
}
