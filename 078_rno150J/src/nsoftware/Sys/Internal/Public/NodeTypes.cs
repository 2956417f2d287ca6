/*
 * Node type values, one bit each: 1, 2, 4 and 8.
 */
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum NodeTypes
	{
		BROADCAST_NODETYPE = 1,
		PEER_TO_PEER_NODETYPE = 2,
		MIXED_NODETYPE = 4,
		HYBRID_NODETYPE = 8
	}
}
