/*
 * Abstract base for all expressions: a resolution check, evaluation to DataValue, cloning, and a
 * protected state copy.
 */
namespace QueryEngine
{
	internal abstract class SqlExpression : IValueHolder
	{
		public abstract bool IsResolved();

		public abstract DataValue Evaluate();

		public abstract object Clone();

		protected abstract void CopyFrom(SqlExpression source);
	}
}
