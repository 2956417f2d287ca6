/*
 * Generic over result and node types; yL takes a cQG of the node type and a node, and returns
 * TResult.
 */
namespace rxo220u
{
    internal interface cXS<TResult, TNode>
    {
        TResult yL(cQG<TNode> visitor, TNode node);
    }
}
