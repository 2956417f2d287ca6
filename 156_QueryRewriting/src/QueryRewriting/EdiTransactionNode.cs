namespace QueryRewriting
{

    /// <summary>
    /// EDITransactionNode encapsultes an EDI transaction node in a hierarchical tree of nodes that
    /// facilitates recursive XPath-like lookups (called DX-Paths).
    /// <p/>
    /// The transaction node can wrap any number of loop and segment nodes and is not appplicable to any
    /// other node types.
    /// </summary>
    internal sealed class EdiTransactionNode : EdiContainerNode
    {
        private SegmentInstance transaction;

        public EdiTransactionNode(SegmentInstance trans)
        {
            this.transaction = trans;
        }

        public override string GetName()
        {
            return "TX";
        }

        /// <summary>
        /// returns the name of the transaction represented by this node
        /// </summary>
        /// <returns></returns>
        public override string GetValue()
        {
            return this.transaction.GetTag();
        }

        public override int GetNodeType()
        {
            return 5;
        }

        public override SegmentInstance GetData()
        {
            return this.transaction;
        }

        /// <summary>
        /// gets the EDI node of the transaction
        /// </summary>
        /// <returns></returns>
        public override SegmentInstance GetContext()
        {
            return this.transaction;
        }
    }

}
