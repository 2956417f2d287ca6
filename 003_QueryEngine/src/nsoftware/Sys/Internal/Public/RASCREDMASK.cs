/*
 * Credential mask bits: user name 1, password 2, domain 4.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum RASCREDMASK
	{
		RASCM_UserName = 1,
		RASCM_Password = 2,
		RASCM_Domain = 4
	}
}
