/*
 * Holds a signer, content bytes and four text fields, with no behavior of its own.
 */
using DataProvider;

namespace DataProvider
{
	internal sealed class SigningRequest
	{
		public CertStoreSettings Signer = null;
		public byte[] content = ByteConstants.DefaultKey;
		public string description = "", reason = "", location = "", contactInfo = "";

		public SigningRequest()
		{
		}
	}
}
