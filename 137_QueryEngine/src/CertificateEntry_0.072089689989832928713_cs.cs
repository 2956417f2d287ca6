/*
 * Holds one loaded certificate item; CertificateStore checks its reference fields in a fixed order
 * and uses the first non-null one for the entry's certificate and key.
 */
namespace QueryEngine
{
	/// <summary>
	/// Provides certificate object.
	/// </summary>
	internal sealed class CertificateEntry
	{
		public KeyMaterial KeyMaterial = null;

		public CertificateData Certificate = null;

		public CertStore StoreEntry = null;

		public CertificateKeyPair KeyPair = null;

		public CertificateRecord SecondaryEntry = null;

		public DictionarySerializer Extension = null;

		public BcfksStore ReferenceEntry = null;

		/// <summary>
		/// Content data
		/// </summary>
		public byte[] RawData = SessionBase.EmptyBytes;
	}
}
