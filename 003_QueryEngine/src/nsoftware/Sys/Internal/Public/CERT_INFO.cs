/*
 * Parsed certificate fields in native order: version, serial number, signature algorithm, issuer,
 * a validity window as two MYFILETIME values, subject, subject public key info, two unique-id bit
 * strings, and a counted array of extensions.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CERT_INFO
	{
		public uint dwVersion;

		public CRYPT_BLOB SerialNumber;

		public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;

		public CRYPT_BLOB Issuer;

		public MYFILETIME NotBefore;

		public MYFILETIME NotAfter;

		public CRYPT_BLOB Subject;

		public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;

		public CRYPT_BIT_BLOB IssuerUniqueId;

		public CRYPT_BIT_BLOB SubjectUniqueId;

		/// <summary>
		/// Number of CERT_EXTENSION entries at the address held in rgExtension; when it is zero, no
		/// entries are read.
		/// </summary>
		public uint cExtension;

		public unsafe CERT_EXTENSION* rgExtension;
	}
}
