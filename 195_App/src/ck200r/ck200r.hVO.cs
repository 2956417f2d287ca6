/*
 * Base for constraint definitions, pairing an hOz kind with its column list. Subclasses fix the
 * kind, and CheckConstraint passes null columns.
 */
namespace ck200r
{
	internal abstract class ConstraintDefinition
	{
		private readonly hOz constraintKind;
		private readonly hDQ<hDy> columns;
		public hOz GetConstraintKind()
		{
			hOz result = constraintKind;
			return result;
		}
		public hDQ<hDy> GetColumns()
		{
			hDQ<hDy> result = columns;
			return result;
		}
		protected ConstraintDefinition(hOz constraintKind, hDQ<hDy> columns)
		{
			this.constraintKind = constraintKind;
			this.columns = columns;
		}
	}
}
