/*
 * One item of a loaded store. Pkcs12Collection reads its fields in fixed priority orders, so when
 * several are set, the earlier one wins.
 */
namespace DataProvider {
  internal sealed class StoreEntry {
    public KeyStore Key = null;
    public CertificateHandle Certificate = null;
    public CertificateBundle CertBundle = null;
    public KeyLink KeyLink = null;
    public CertificateChain Chain = null;
    public Descriptor Attributes = null;
    public BagSet Extra = null;
    public byte[] Data = ByteConstants.DefaultKey;
  }
}
