/*
 * RSA public key header: a magic value, the key length in bits, and the public exponent.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct RSAPUBKEY
	{
		public int magic;
		public int bitlen;
		public int pubexp;
	}
}
