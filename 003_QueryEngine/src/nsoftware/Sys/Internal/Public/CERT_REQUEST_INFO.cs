/*
 * Certificate request body: version, encoded subject, subject public key, and cAttribute
 * attributes behind an untyped pointer.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CERT_REQUEST_INFO
	{
		public int dwVersion;

		public CRYPT_BLOB Subject;

		public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;

		public int cAttribute;

		public unsafe void* rgAttribute;
	}
}
