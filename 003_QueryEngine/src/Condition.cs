/*
 * Abstract base that adds a boolean-type check, a Prepare pass and visitor dispatch to
 * SqlExpression; its CopyFrom copies nothing.
 */
namespace QueryEngine
{
	internal abstract class Condition : SqlExpression, IDescriptorWriter
	{

		public abstract bool IsBoolean();

		public abstract void Prepare();

		public abstract void Accept(IVisitor visitor);

		protected override void CopyFrom(SqlExpression source)
		{
		}
	}
}
