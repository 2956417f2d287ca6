/*
 * Encryption requirement levels, numbered 0 to 3 from none to optional.
 */
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum EncryptionTypes
	{
		ET_None=0,
		ET_Require,
		ET_RequireMax,
		ET_Optional
	}
}
