/*
 * A line list of sales-tax holders whose output is only their full names, joined with no separator
 * or enclosing tag; an empty list yields an empty string.
 */
namespace QuickBooksAdapter
{
	internal sealed class TextList : LineList
	{
		internal TextList(object owner, string itemTag, string groupTag, string itemReturnTag, string groupReturnTag, int addMode, int modifyMode, int queryMode) : base(owner, itemTag, groupTag, itemReturnTag, groupReturnTag, addMode, modifyMode, queryMode)
		{
		}

		public override void AddItem(string value)
		{
			this.Items.Add(new ItemSalesTaxHolder(value));
		}

		internal override string BuildXml()
		{
			string text = "";
			int i = 0;
			while (i < this.Items.v())
			{
				text += ((ItemSalesTaxHolder)this.Items.q(i)).GetItemSalesTaxFullName();
				i++;
			}
			return text;
		}
	}
}
