/*
 * Certificate context: encoding type, the encoded bytes and their length, a pointer to the parsed
 * CERT_INFO, and a store handle.
 */
using System.Runtime.CompilerServices;

namespace nsoftware.Sys.Internal.Public
{
	internal struct CERT_CONTEXT
	{
		public int dwCertEncodingType;

		public unsafe byte* pbCertEncoded;

		public uint cbCertEncoded;

		public unsafe CERT_INFO* pCertInfo;

		public unsafe void* hCertStore;
	}
}
