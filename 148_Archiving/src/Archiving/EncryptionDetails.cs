/*
 * Plain holder that XmlEncryptionHandler fills with algorithm identifiers, key-derivation
 * parameters, an originator public key and a recipient issuer name and serial number. Strings
 * start as null and KeyLength as 0 until something assigns them.
 */
namespace Archiving
{
	internal sealed class EncryptionDetails
	{
		public string EncryptedKeyId = null;

		public string EncryptionAlgorithm = null;

		public string CipherValue = null;

		public string CipherReference = null;

		public string EncryptedType = null;

		public string KeyAgreementAlgorithm = null;

		public string KeyDerivationAlgorithm = null;

		public string DigestAlgorithm = null;

		public string PrfAlgorithm = null;

		public string Salt = null;

		public string Info = null;

		public int KeyLength = 0;

		public string NamedCurveUri = null;

		public string PublicKey = null;

		public string X509IssuerName = null;

		public string X509SerialNumber = null;
	}
}
