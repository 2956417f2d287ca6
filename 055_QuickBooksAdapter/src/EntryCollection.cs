/*
 * Turns each XML fragment passed to AddItem into a SalesOrderLine and adds it through the
 * inherited f; everything else comes from ElementGroup.
 */
namespace QuickBooksAdapter
{
	internal sealed class EntryCollection : ElementGroup
	{
		internal EntryCollection(object owner, string name, string elementName, string retName, string tag, int access, int addAccess, int modAccess) : base(owner, name, elementName, retName, tag, access, addAccess, modAccess)
		{
		}

		public override void AddItem(string xml)
		{
			this.f.Add(new SalesOrderLine(xml));
		}
	}
}
