namespace QueryRewriting
{

    /// <summary>
    /// EDISegmentNode encapsultes an EDI segment in a hierarchical tree of nodes that
    ///  facilitates recursive XPath-like lookups (called DX-Paths).
    ///  Segments are contained within transactions and loops.  Segments wrap elements.
    /// </summary>
    internal sealed class EdiSegmentNode : EdiNode
    {
        private SegmentInstance segment;

        public EdiSegmentNode(SegmentInstance segment)
        {
            this.segment = segment;
        }

        public override string GetName()
        {
            return this.segment.GetDisplayName();
        }

        /// <summary>
        /// returns the name of the segment represented by this node
        /// </summary>
        /// <returns></returns>
        public override string GetValue()
        {
            return this.segment.GetTag();
        }

        public override int GetNodeType()
        {
            return 1;
        }

        /// <summary>
        /// returns the enclosing segment
        /// </summary>
        /// <returns></returns>
        public override SegmentInstance GetData()
        {
            return this.segment;
        }

        public override SegmentInstance GetContext()
        {
            return this.segment;
        }
    }

}
