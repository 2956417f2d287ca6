/*
 * Windows NetBIOS node types, one bit each (1, 2, 4 and 8), so each value tests with a bitwise
 * AND.
 */
namespace nsoftware.Sys.Internal.Public {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal enum NodeTypes {
        
        BROADCAST_NODETYPE = 1,
        
        PEER_TO_PEER_NODETYPE = 2,
        
        MIXED_NODETYPE = 4,
        
        HYBRID_NODETYPE = 8,
    }
}
