namespace QueryEngine
{
	/// <summary>
	/// Pairs a certificate with its key.
	/// </summary>
	internal sealed class CertificateKeyPair
	{
		public CertificateData Certificate = null;

		public KeyMaterial Key = null;
	}
}
