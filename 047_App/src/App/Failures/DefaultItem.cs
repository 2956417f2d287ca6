/*
 * Forwards three constructor forms (no arguments, id and name, or name only) to IdentifiedItem and
 * adds nothing else.
 */
namespace App.Failures
{
	internal class DefaultItem : IdentifiedItem
	{
		public DefaultItem()
			: base(0)
		{
		}

		public DefaultItem(int id, string name)
			: base(id, name)
		{
		}

		public DefaultItem(string name)
			: base(name)
		{
		}
	}
}
