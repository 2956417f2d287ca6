/*
 * Callback signature that receives a message, a connection state and an error code.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal delegate void RasDialFunc(int unMsg, int rasconnstate, int dwError);
}
