/*
 * Reads a signed-data container and collects its embedded certificates; any other content type
 * throws code 271.
 */
namespace QueryRewriting
{
	using global::System;
	using global::System.IO;
	using global::System.Security;
	using global::System.Security.Cryptography;
	using global::System.Runtime.InteropServices;
	internal sealed class Pkcs7Loader
	{
		public ObjectList2 Certificates = new ObjectList2();
		public byte[] RawData = CryptoSettings.EmptyBytes;
		public CertificateEntry LeafCertificate = null;
		public Pkcs7Loader()
		{
		}
		public void Load(byte[] d)
		{
			global::ContentInfo e = new global::ContentInfo();
			e.Decode(d);
			bool f = !(e.Content.Value is SignedDataContent2);
			if (!f)
			{
				SignedDataContent2 g = (SignedDataContent2) e.Content.Value;
				for (int h = 0; h < g.Certificates.GetCount(); h++)
				{
					this.Certificates.Add(g.Certificates.GetItem(h));
				}
				// BuildChainOrder runs on the list first, and the last entry afterwards becomes
				// LeafCertificate. An empty certificate set leaves it null without error.
				KeyFormatter.BuildChainOrder(this.Certificates);
				this.RawData = d;
				this.LeafCertificate = ((this.Certificates.Count == 0) ? null : new CertificateEntry((PrivateKeyInfo) this.Certificates[this.Certificates.Count - 1]));
				return;
			}
			throw new PgpException(271, "Blob is not a correct PKCS7 structure.");
		}
	}
}
