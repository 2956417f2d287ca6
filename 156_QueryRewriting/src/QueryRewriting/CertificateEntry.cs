/*
 * Wraps one decoded certificate and imports the public key from its subject public key info into
 * an AsymmetricKey on construction. It accepts either an already decoded object or encoded bytes
 * that it decodes first.
 */
namespace QueryRewriting
{
	using global::System;
	using global::System.IO;
	using global::System.Security;
	using global::System.Security.Cryptography;
	using global::System.Runtime.InteropServices;
	internal sealed class CertificateEntry
	{
		public PrivateKeyInfo Certificate = null;
		public AsymmetricKey Store = null;
		public CertificateEntry(PrivateKeyInfo e)
		{
			this.Certificate = e;
			this.Store = new AsymmetricKey();
			KeyFormatter.ImportPublicKey(this.Store, this.Certificate.TbsCertificate.SubjectPublicKeyInfo.KeyData);
		}
		public CertificateEntry(byte[] e)
		{
			this.Certificate = new PrivateKeyInfo();
			this.Store = new AsymmetricKey();
			this.Certificate.Decode(e);
			KeyFormatter.ImportPublicKey(this.Store, this.Certificate.TbsCertificate.SubjectPublicKeyInfo.KeyData);
		}
		public byte[] GetEncoded()
		{
			// Returns the shared empty byte array when no certificate is held.
			byte[] e = (this.Certificate == null) ? CryptoSettings.EmptyBytes : this.Certificate.GetEncoded();
			return e;
		}
	}
}
