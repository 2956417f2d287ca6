/*
 * Signing parameters: cbSize holds the struct size, followed by the signer certificate, the hash
 * algorithm, and counted arrays of certificates, CRLs, and authenticated and unauthenticated
 * attributes, with each count placed just before its pointer.
 */
using System.Windows.Forms;
using System.Management;

namespace nsoftware.Sys.Internal.Public
{
	internal struct CRYPT_SIGN_MESSAGE_PARA
	{
		public int cbSize;

		public int dwMsgEncodingType;

		public unsafe CERT_CONTEXT* pSigningCert;

		public CRYPT_ALGORITHM_IDENTIFIER HashAlgorithm;

		public unsafe void* pvHashAuxInfo;

		public int cMsgCert;

		public unsafe CERT_CONTEXT** rgpMsgCert;

		public int cMsgCrl;

		public unsafe void** rgpMsgCrl;

		public int cAuthAttr;

		public unsafe void* rgAuthAttr;

		public int cUnauthAttr;

		public unsafe void* rgUnauthAttr;

		public int dwFlags;

		public int dwInnerContentType;
	}
}
