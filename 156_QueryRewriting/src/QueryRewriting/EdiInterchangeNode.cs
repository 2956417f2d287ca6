namespace QueryRewriting
{

    /// <summary>
    /// EDIInterchangeNode encapsultes an EDI interchange node in a hierarchical tree of nodes that
    ///  facilitates recursive XPath-like lookups (called DX-Paths).
    /// The interchange node can wrap any number of group nodes and is not appplicable to any
    /// other node types.  The interchange node is always of the first depth and contains no attributes.
    /// </summary>
    internal sealed class EdiInterchangeNode : EdiContainerNode
    {
        private SegmentInstance interchange;

        public EdiInterchangeNode(SegmentInstance interchange)
        {
            this.interchange = interchange;
        }

        /// <summary>
        /// returns the node name of this node type.
        /// </summary>
        /// <returns></returns>
        public override string GetName()
        {
            return "IX";
        }

        /// <summary>
        /// returns the name of the interchange represented by this node
        /// </summary>
        /// <returns></returns>
        public override string GetValue()
        {
            return this.interchange.GetTag();
        }

        public override int GetNodeType()
        {
            return 3;
        }

        /// <summary>
        /// gets the EDI node of the interchange
        /// </summary>
        /// <returns></returns>
        public override SegmentInstance GetData()
        {
            return this.interchange;
        }

        public override SegmentInstance GetContext()
        {
            return this.interchange;
        }
    }//end EDIINterchangeNode

}
