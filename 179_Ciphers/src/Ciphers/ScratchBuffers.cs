/*
 * Buffer subclass that adds no behaviour of its own beyond registering the resource resolver once,
 * in its static constructor. It nests CertificateFields, a plain holder for a raw byte buffer, a
 * version number, certificate-related strings and a trust flag.
 */
namespace Ciphers
{
	internal sealed class ScratchBuffers : Buffer
	{
		internal sealed class CertificateFields
		{
			internal byte[] Buffer;
			internal int Version;
			internal string Subject;
			internal string Issuer;
			internal string Serial;
			internal string Algorithm;
			internal string Thumbprint;
			internal string Alias;
			internal string Label;
			internal string Password;
			internal string Email;
			internal string Country;
			internal string Organization;
			internal bool IsTrusted;
		}

		public ScratchBuffers()
		{
		}

		static ScratchBuffers()
		{
			ResourceProvider.RegisterResourceResolver();
		}
	}
}
