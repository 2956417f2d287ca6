/*
 * Collects group lines parsed from XML; each fragment given to AddItem becomes an InvoiceLine.
 */
namespace QuickBooksAdapter
{
	using System.Runtime.CompilerServices;
    internal sealed class LineGroupCollection : ElementGroup
	{
		internal LineGroupCollection(object owner, string itemName, string groupName, string itemRetName, string groupRetName, int mode, int queryMode, int updateMode) : base(owner, itemName, groupName, itemRetName, groupRetName, mode, queryMode, updateMode)
		{
			return;
		}

		public override void AddItem(string xml)
		{
			// Items may still be null on the first add, so the list is created at that point.
			bool hasItems = !(Items == null);
			if (!hasItems)
			{
				Items = new ItemList();
			}
			Items.Add(new InvoiceLine(xml));
			return;
		}
	}
}
