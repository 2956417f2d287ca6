/*
 * Concrete label over LabelBase; the parameterless constructor passes 0 to the base.
 */
namespace OfxStatements
{
	internal class DefaultLabel : LabelBase
	{
		public DefaultLabel() : base(0)
		{
		}

		public DefaultLabel(int id, string name) : base(id, name)
		{
		}

		public DefaultLabel(string name) : base(name)
		{
		}
	}
}
