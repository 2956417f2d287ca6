/*
 * Callback signature that receives a message value, a connection state and an error code.
 */
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal delegate void RasDialFunc(int unMsg, int rasconnstate, int dwError);
}
