namespace AmazonS3Metadata
{
    /// <summary>
    /// A value that wraps a single inner node.
    /// </summary>
    internal sealed class WrappedNode : ParameterValue
    {
        private readonly InnerNode inner;

        /// <summary>
        /// Create a <see cref="WrappedNode"/> instance.
        /// </summary>
        /// <param name="node"> The node to wrap. </param>
        public WrappedNode(InnerNode node)
        {
            inner = node;
        }

        /// <summary> Returns the wrapped node. </summary>
        /// <returns> The wrapped node. </returns>
        public InnerNode GetInner()
        {
            InnerNode result = inner;
            return result;
        }

        /// <inheritdoc />
        public override bool IsEmpty()
        {
            // A wrapper always holds a node, so it never reports empty, even when the node passed
            // in was null.
            bool result = false;
            return result;
        }

        /// <inheritdoc />
        public override Placeholder CreateEmpty()
        {
            // The empty value is a fresh Placeholder, not a WrappedNode.
            Placeholder result = Placeholder.Create();
            return result;
        }

        /// <inheritdoc />
        public override object Clone()
        {
            // Clone copies the held node, so the clone and the original never share one inner
            // node. The cast relies on InnerNode.Clone returning an InnerNode.
            object result = new WrappedNode((InnerNode)inner.Clone());
            return result;
        }

        /// <inheritdoc />
        protected override void CopyFrom(ParameterValue source)
        {
        }
    }
}
