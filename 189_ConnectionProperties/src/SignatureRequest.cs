/*
 * Plain data holder pairing a signer certificate and content bytes with descriptive text fields.
 */
namespace ConnectionProperties {
	internal sealed class SignatureRequest{
		public CertificateEntry Signer = null;
		public byte[] Content = EmptyBytes.f;
		public string Reason="";
		public string Location="";
		public string ContactInfo="";
		public string Name="";
	}
}
