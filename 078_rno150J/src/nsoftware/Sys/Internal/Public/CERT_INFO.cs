/*
 * Native layout of a decoded certificate body, the structure CERT_CONTEXT.pCertInfo points at:
 * version, serial number, signature algorithm, issuer and subject name blobs, validity window,
 * public key info, optional unique IDs and an extension array.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct CERT_INFO 
	{
		public uint dwVersion; // DWORD (unsigned integer)
		public CRYPT_BLOB SerialNumber;
		public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;
		public CRYPT_BLOB Issuer;
		public MYFILETIME NotBefore; //FILETIME (dwLowDateTime,dwHighDateTime->UInt32,UInt32)
		public MYFILETIME NotAfter; //FILETIME (dwLowDateTime,dwHighDateTime->UInt32,UInt32)
		public CRYPT_BLOB Subject;
		public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
		public CRYPT_BIT_BLOB IssuerUniqueId;
		public CRYPT_BIT_BLOB SubjectUniqueId;
		/// <summary>
		/// cExtension is the number of CERT_EXTENSION entries rgExtension points to; zero means no
		/// extensions.
		/// </summary>
		public uint cExtension;
		public CERT_EXTENSION* rgExtension; // CERT_EXTENSION* pointer
	}
}
