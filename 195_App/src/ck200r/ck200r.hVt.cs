/*
 * Check constraint holding an hDL expression, with kind hOz.Check and null columns.
 */
namespace ck200r
{
	internal class CheckConstraint : ConstraintDefinition
	{
		private hDL expression;
		public hDL GetExpression()
		{
			hDL result = expression;
			return result;
		}
		public CheckConstraint(hDL expression) : base(hOz.Check, null)
		{
			this.expression = expression;
		}
	}
}
