/*
 * Plain data holder pairing a certificate and content bytes with four text fields that start
 * empty.
 */
namespace Archiving
{
	internal sealed class SignatureDetails
	{
		public KeyMaterial Certificate = null;
		public byte[] Content = AuthenticatorBase.d;
		public string DisplayName = "";
		public string ContactInfo = "";
		public string Remarks = "";
		public string Label = "";

		public SignatureDetails()
		{
		}
	}
}
