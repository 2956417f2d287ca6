namespace QueryRewriting
{

    /// <summary>
    /// EDIGroupNode encapsultes an EDI function group node in a hierarchical tree of nodes that
    /// facilitates recursive XPath-like lookups (called DX-Paths).
    /// <p/>
    /// The group node can wrap any number of transaction nodes and is not appplicable to any
    /// other node types.
    /// </summary>
    internal sealed class EdiGroupNode : EdiContainerNode
    {
        private SegmentInstance group;

        public EdiGroupNode(SegmentInstance group)
        {
            this.group = group;
        }

        /// <summary>
        /// returns the node name of this node type.
        /// </summary>
        /// <returns></returns>
        public override string GetName()
        {
            return "FG";
        }

        /// <summary>
        /// returns the name of the function group represented by this node
        /// </summary>
        /// <returns></returns>
        public override string GetValue()
        {
            return this.group.GetTag();
        }

        public override int GetNodeType()
        {
            return 4;
        }


        /// <summary>
        /// gets the EDI node of the function group
        /// </summary>
        /// <returns></returns>
        public override SegmentInstance GetData()
        {
            return this.group;
        }

        public override SegmentInstance GetContext()
        {
            return this.group;
        }
    }

}
