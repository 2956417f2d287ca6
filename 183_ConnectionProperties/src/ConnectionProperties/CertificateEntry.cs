/*
 * Holds one certificate with the local key id and friendly name taken from its bag attributes. Its
 * MD5, SHA-1 and SHA-256 thumbprint strings are computed on first request and cached. An empty
 * cache string means the value has not been computed yet. With no certificate, each thumbprint
 * method returns the empty string.
 */
namespace ConnectionProperties
{
	internal sealed class CertificateEntry
	{
		internal string LocalKeyId = "";

		internal string FriendlyName = "";

		internal string Md5Cache = "";

		internal string Sha1Cache = "";

		internal string Sha256Cache = "";

		internal CertNode Certificate = null;

		internal bool HasPrivateKey = false;

		public string Md5Thumbprint()
		{
			if (this.Md5Cache.Length == 0 && Certificate != null)
			{
				this.Md5Cache = CertificateChainValidator2.DecryptBytesToString("MD5", Certificate.a());
			}
			return this.Md5Cache;
		}

		public string Sha1Thumbprint()
		{
			if (Sha1Cache.Length == 0 && Certificate != null)
			{
				Sha1Cache = CertificateChainValidator2.DecryptBytesToString("SHA1", Certificate.a());
			}
			return Sha1Cache;
		}

		public string Sha256Thumbprint()
		{
			if (Sha256Cache.Length == 0 && Certificate != null)
			{
				Sha256Cache = CertificateChainValidator2.DecryptBytesToString("SHA256", Certificate.a());
			}
			return Sha256Cache;
		}
	}
}
