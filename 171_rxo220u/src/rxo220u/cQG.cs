namespace rxo220u
{
    /// <summary>
    /// Generic visitor host: vI accepts a cXS whose node type must match TNode.
    /// </summary>
    internal interface cQG<TNode>
    {
        void vI<TResult>(cXS<TResult, TNode> input);
        cQG<TNode> kQ();
    }
}
