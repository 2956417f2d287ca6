/*
 * Verification parameters that include a managed callback delegate used to find the signer
 * certificate; that delegate must stay referenced for as long as native code may call it.
 */
using System;
using System.Windows.Forms;

namespace nsoftware.Sys.Internal.Public
{
	internal struct CRYPT_VERIFY_MESSAGE_PARA
	{
		public int cbSize;

		public int dwMsgAndCertEncodingType;

		public IntPtr hCryptProv;

		public SystemCrypto.CryptGetSignerCertificateCallbackDelegate pfnGetSignerCertificate;

		public IntPtr pvGetArg;
	}
}
