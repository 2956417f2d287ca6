/*
 * Abstract base adding nullability, normalization and visitor acceptance to ExpressionBase; its
 * CopyFrom copies nothing.
 */
namespace QueryEngine
{
	internal abstract class Expression : ExpressionBase, IVisitable
	{
		public abstract bool IsNullable();
		public abstract void Normalize();
		public abstract void Accept(IVisitor visitor);
		protected override void CopyFrom(ExpressionBase other)
		{
		}
		protected Expression()
		{
		}
	}
}
