/*
 * Accepts visitors for its item type and copies itself.
 */
namespace QueryRewriting {
	internal interface IVisitable<T>
	{
		void Accept<TResult>(IVisitor<TResult, T> visitor);

		IVisitable<T> Copy();
	}
}
