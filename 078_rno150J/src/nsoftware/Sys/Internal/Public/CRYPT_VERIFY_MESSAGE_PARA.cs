/*
 * Verification parameters whose signer-certificate callback is a managed delegate; the marshaler
 * passes it as a function pointer, so the delegate must stay reachable for the call.
 */
using System;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct CRYPT_VERIFY_MESSAGE_PARA
	{
		public int cbSize;
		public int dwMsgAndCertEncodingType;
    public IntPtr hCryptProv;
		public SystemCrypto.CryptGetSignerCertificateCallbackDelegate pfnGetSignerCertificate;
    public IntPtr pvGetArg; // void* pointer
	}
}
