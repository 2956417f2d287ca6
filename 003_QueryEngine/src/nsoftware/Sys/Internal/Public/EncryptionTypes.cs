/*
 * Encryption requirement levels numbered 0 to 3; the values are sequential, not bit flags.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum EncryptionTypes
	{
		ET_None = 0,
		ET_Require = 1,
		ET_RequireMax = 2,
		ET_Optional = 3
	}
}
