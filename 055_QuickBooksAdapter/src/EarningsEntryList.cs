/*
 * Serves as PayrollInfo's Earnings list: AddItem turns each XML item into a new PayrollEarnings
 * entry.
 */
namespace QuickBooksAdapter
{
	internal sealed class EarningsEntryList : LineList
	{
		internal EarningsEntryList(object owner, string listName, string itemName, string xmlListName, string xmlItemName, int addMode, int modMode, int retMode) : base(owner, listName, itemName, xmlListName, xmlItemName, addMode, modMode, retMode)
		{
		}

		public override void AddItem(string xml)
		{
			Items.Add(new PayrollEarnings(xml));
		}
	}
}
