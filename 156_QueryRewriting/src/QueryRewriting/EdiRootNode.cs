namespace QueryRewriting
{

    /// <summary>
    /// EDIRootNode represents the top most node of a hierarchical tree of nodes that
    /// facilitates recursive XPath-like lookups (called DX-Paths).
    /// <p/>
    /// The root node does not contain an element from within the document.  Instead, it
    /// provides easy upward navigation to all child node trees. This node manages the
    /// ability for multiple trees to be referenced by the root node.  The root node is always of the zero
    /// depth and contains no attributes.
    /// </summary>
    internal sealed class EdiRootNode : EdiContainerNode
    {
        /// <summary>
        /// gets the node name of this node
        /// </summary>
        /// <returns></returns>
        public override string GetName()
        {
            return "";
        }

        /// <summary>
        /// returns an empty string always since this is the top candidate node for x-paths.
        /// </summary>
        /// <returns></returns>
        public override string GetValue()
        {
            return "";
        }

        public override int GetNodeType()
        {
            return 6;
        }

        /// <summary>
        /// gets the EDI node or null
        /// </summary>
        /// <returns></returns>
        public override SegmentInstance GetData()
        {
            return null;
        }

        /// <summary>
        /// restricted sibling search if the supplied api_name equals the string "root", otherwise
        /// a restricted sibling search is performed.
        /// </summary>
        /// <param name="api_name"></param>
        /// <returns></returns>
        public override bool MatchesName(string api_name)
        {
            return "root".Equals(api_name);
        }
    }//end EDIRootNode

}
