/*
 * Sequential layout of message-signing parameters: encoding type, signing certificate, hash
 * algorithm, then counted arrays of certificates, CRLs, authenticated and unauthenticated
 * attributes, each count placed just before its pointer, ending with flags and inner content type.
 */
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct CRYPT_SIGN_MESSAGE_PARA
	{
		/// <summary>
		/// cbSize holds the byte size of this structure, which the native API reads to tell which
		/// layout it was given.
		/// </summary>
		public int cbSize;
		public int dwMsgEncodingType;
		public CERT_CONTEXT* pSigningCert; // PCCERT_CONTEXT pointer
		public CRYPT_ALGORITHM_IDENTIFIER HashAlgorithm;
		public void* pvHashAuxInfo; // void* pointer
		public int cMsgCert;
		public CERT_CONTEXT** rgpMsgCert; // PCCERT_CONTEXT* array of pointers
		public int cMsgCrl;
		public void** rgpMsgCrl;
		public int cAuthAttr;
		public void* rgAuthAttr; //CRYPT_ATTRIBUTE* pointer
		public int cUnauthAttr;
		public void* rgUnauthAttr; //CRYPT_ATTRIBUTE* pointer
		public int dwFlags;
		public int dwInnerContentType;
	}
}
