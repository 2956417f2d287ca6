/*
 * Adds leaf and value checks to the element and node interfaces.
 */
namespace BigQueryConnector
{
    internal interface ILeafNode : IElementNode, IObjectHolder, INode
    {
        bool IsLeaf();
        bool IsValue();
    }
}
