/*
 * Credential field bits: user name 1, password 2, domain 4.
 */
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum RASCREDMASK
	{
		RASCM_UserName = 0x00000001,
		RASCM_Password = 0x00000002,
		RASCM_Domain = 0x00000004
	}
}
