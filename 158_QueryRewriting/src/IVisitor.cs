/*
 * Visits a visitable node with an item and returns TResult.
 */
namespace QueryRewriting {
	internal interface IVisitor<TResult, T>
	{
		TResult Visit(IVisitable<T> node, T item);
	}
}
