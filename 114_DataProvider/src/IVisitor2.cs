/*
 * Generic visitor that receives an INode2 and its value and returns a TResult.
 */
namespace DataProvider
{
	internal interface IVisitor2<TResult, TNode>
	{
		TResult Visit(INode2<TNode> node, TNode value);
	}
}
