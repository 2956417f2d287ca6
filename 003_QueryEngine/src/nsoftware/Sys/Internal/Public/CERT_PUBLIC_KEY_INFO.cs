/*
 * Public key record that pairs its algorithm identifier with the key bits held in a
 * CRYPT_BIT_BLOB.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CERT_PUBLIC_KEY_INFO
	{
		public CRYPT_ALGORITHM_IDENTIFIER Algorithm;

		public CRYPT_BIT_BLOB PublicKey;
	}
}
