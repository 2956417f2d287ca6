namespace QueryRewriting
{
    /// <summary>
    /// EDIElementNode encapsultes an EDI element in a hierarchical tree of nodes that
    /// facilitates recursive XPath-like lookups (called DX-Paths).
    /// <p/>
    /// The element node may contain multiple components and exists within a segment
    /// or loop node.  The element node
    /// may be an instance of a repeating or composite element and manages that internally.
    /// </summary>
    internal sealed class EdiValueNode : EdiContainerNode
    {

        public string Value = "";

        public EdiValueNode(string name)
        {
            Value = name;
        }

        /// <summary>
        /// returns the node name of this node type.
        /// </summary>
        /// <returns></returns>
        public override string GetName()
        {
            return Value;
        }

        /// <summary>
        /// this node does not contain any type information and therefore returns
        /// an empty string.
        /// </summary>
        /// <returns></returns>
        public override string GetValue()
        {
            return "";
        }

        public override int GetNodeType()
        {
            return 2;
        }

        /// <summary>
        /// gets the element represented by this node.
        /// </summary>
        /// <returns></returns>
        public override SegmentInstance GetContext()
        {
            EdiSegmentNode anEDISegment = (EdiSegmentNode)GetFirstChild();

            SegmentInstance result = anEDISegment != null ? anEDISegment.GetData() : null;

            return result;
        }
    }

}
