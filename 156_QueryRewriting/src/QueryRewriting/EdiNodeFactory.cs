namespace QueryRewriting
{
    /// <summary>
    /// EDINodeFactory is a simple factory class that dynamically constructs
    /// an EDInode wrapper for a specifid EDI structure (interchange, transaction, group, loop, etc.).
    /// A node has a pathway name, element, and parent wrapper (EDI structure). The basic EDI structures
    /// in order of decreasing depth are: root, interchange, group transaction, loop, segment, element,
    /// component.
    /// The nodetype id used to instantiate child nodes are as follows:
    /// EDI_ROOT=ROOT_NODE, EDI_NODE=INTERCHANGE_NODE, EDI_GROUP, EDI_TRANSACTION,
    /// EDI_LOOP, EDI_SEGMENT=SEGMENT_NODE, EDI_ELEMENT=ELEMENT_NODE, EDI_COMPOSITE,
    /// EDI_REPEATING. Therefore, a node for each corresponding EDI structure in order of decreasing
    /// depth is appropriate.
    /// </summary>
    internal sealed class EdiNodeFactory : Asn1Base
    {

        /// <summary>
        /// returns an EDIINode with the integer node type id. 
        /// </summary>
        /// <param name="edi_node_type_id"></param>
        /// <returns></returns>
        public EdiNode CreateNode(int edi_node_type_id)
        {
            return CreateNode(edi_node_type_id, null, "");
        }

        /// <summary>
        /// constructs an EDINode with te corresponding node type.
        /// </summary>
        /// <param name="node_type"></param>
        /// <param name="name"></param>
        /// <returns></returns> 
        public EdiNode CreateNode(int node_type, string name)
        {
            return CreateNode(node_type, null, name);
        }

        /// <summary>
        /// constructs a parent EDINode referring to the same underlying EDI structure
        /// with the node type specified.
        /// </summary>
        /// <param name="wrap_node_type"></param>
        /// <param name="parent"></param>        
        /// <returns></returns>
        public EdiNode CreateNodeFor(int wrap_node_type, SegmentInstance parent)
        {
            return CreateNode(wrap_node_type, parent, "");
        }

        /// <summary>
        /// An EDINode constuction method to instantitate all of the varies types of nodes
        /// that can be present in an EDI Document
        /// </summary>
        /// <param name="node_type_id"></param>
        /// <param name="name"></param>
        /// <param name="edi_node"></param>
        /// <returns></returns>
        public EdiNode CreateNode(int node_type_id, SegmentInstance edi_node, string name)
        {
            if ((node_type_id == 0))
            {
                return new EdiContainerNode();

            }
            else if ((node_type_id == 1))
            {
                return new EdiSegmentNode(edi_node);

            }
            else if ((node_type_id == 6))
            {
                return new EdiRootNode();

            }
            else if ((node_type_id == 3))
            {
                return new EdiInterchangeNode(edi_node);

            }
            else if ((node_type_id == 4))
            {
                return new EdiGroupNode(edi_node);

            }
            else if ((node_type_id == 5))
            {
                return new EdiTransactionNode(edi_node);

            }
            else if ((node_type_id == 2))
            {
                return new EdiValueNode(name);
            }
            else
            {
                throw new PgpException(1099,
                        "Invalid EDINode type.");
            }

        }
    }

}
