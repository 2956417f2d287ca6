/*
 * Generic node that accepts an IVisitor2 but returns void, so the visitor's TResult is not passed
 * back through Visit.
 */
namespace DataProvider
{
	internal interface INode2<TNode>
	{
		void Visit<TResult>(IVisitor2<TResult, TNode> visitor);
		INode2<TNode> GetInner();
	}
}
