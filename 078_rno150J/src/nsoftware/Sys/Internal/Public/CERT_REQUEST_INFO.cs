/*
 * Sequential layout of a certificate request body: version, subject name blob, public key info,
 * and an attribute count with an untyped pointer to the attribute array.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
  [StructLayout(LayoutKind.Sequential)]
	internal unsafe struct CERT_REQUEST_INFO
	{
		public int dwVersion;
		public CRYPT_BLOB Subject;
		public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
		public int cAttribute;
		public void* rgAttribute; // CRYPT_ATTRIBUTE*
	}
}
