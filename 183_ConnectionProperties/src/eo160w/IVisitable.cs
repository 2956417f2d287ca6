/*
 * Visitor-pattern node. Accept takes a visitor over the same value type with any result type, and
 * Copy returns another IVisitable of that value type.
 */
namespace eo160w
{
	internal interface IVisitable<TValue>
	{
		void Accept<TResult>(IVisitor<TResult, TValue> visitor);

		IVisitable<TValue> Copy();
	}
}
