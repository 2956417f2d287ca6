/*
 * Subclass of IdentifiedItem that can only be built from an id and a name.
 */
namespace App.Failures
{
	internal class TaggedItem : IdentifiedItem
	{
		public TaggedItem(int id, string name)
			: base(id, name)
		{
		}
	}
}
