/*
 * Table alteration of kind hDM.DropConstraint, holding the constraint's hOX name.
 */
namespace ck200r
{
	internal class DropConstraintAlteration : TableAlteration
	{
		private readonly hOX name;
		public hOX GetName()
		{
			hOX result = this.name;
			return result;
		}
		public DropConstraintAlteration(hOX name) : base(hDM.DropConstraint)
		{
			this.name = name;
		}
	}
}
