/*
 * Visitor contract: Visit takes a visitable node and a value and returns a result of the visitor's
 * type.
 */
namespace eo160w
{
	internal interface IVisitor<TResult, TValue>
	{
		TResult Visit(IVisitable<TValue> node, TValue value);
	}
}
