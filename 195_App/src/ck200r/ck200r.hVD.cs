/*
 * Represents an hDM.AddConstraint table alteration that carries a constraint definition and an
 * optional hOX name.
 */
namespace ck200r
{
	internal sealed class AddConstraintAlteration : TableAlteration
	{
		private readonly hOX name;
		private readonly ConstraintDefinition constraint;
		public ConstraintDefinition GetConstraint()
		{
			ConstraintDefinition result = constraint;
			return result;
		}
		public hOX GetName()
		{
			hOX result = name;
			return result;
		}
		public AddConstraintAlteration(hOX name, ConstraintDefinition constraint) : base(hDM.AddConstraint)
		{
			this.name = name;
            this.constraint = constraint;
		}
		/// <summary>
		/// With this constructor the name stays null, so GetName returns null.
		/// </summary>
		public AddConstraintAlteration(ConstraintDefinition constraint) : this(null, constraint)
		{
			
		}
	}
}
