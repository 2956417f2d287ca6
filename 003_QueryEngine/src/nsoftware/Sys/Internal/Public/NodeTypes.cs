/*
 * Node type flags 1, 2, 4 and 8; PEER_TO_PEER takes 2 implicitly.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum NodeTypes
	{
		BROADCAST_NODETYPE = 1,
		PEER_TO_PEER_NODETYPE,
		MIXED_NODETYPE = 4,
		HYBRID_NODETYPE = 8
	}
}
