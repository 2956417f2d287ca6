/*
 * Concrete label that must be built with both an id and name.
 */
namespace OfxStatements
{
	internal class IndexedLabel : LabelBase
	{
		public IndexedLabel(int id, string name) : base(id, name)
		{
		}
	}
}
