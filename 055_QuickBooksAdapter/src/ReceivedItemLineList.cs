/*
 * Collects received item lines, with list and item tag names passed in by the owner at
 * construction.
 */
#region

using System;

#endregion
namespace QuickBooksAdapter {

	internal sealed class ReceivedItemLineList : LineList {

		internal ReceivedItemLineList(System.Object owner, string listName, string listTag, string itemTag, string altItemTag, int usage, int addUsage, int modUsage)
			: base(owner, listName, listTag, itemTag, altItemTag, usage, addUsage, modUsage) {
		}

		public override void AddItem(string xml) {
			// Each new line is parsed from its XML. Then the list's item name, item tag, key name
			// and value tag are passed to the element that Items.W() returns.
			Items.Add(new ReceivedItemLine(xml));
			((ReceivedItemLine)Items.W()).l(ListItemName);
			((ReceivedItemLine)Items.W()).A(ListItemTag);
			((ReceivedItemLine)Items.W()).g(this.ListKeyName);
			((LineBase)(ReceivedItemLine)Items.W()).O(ListItemValueTag);
			return;
		}
	}
}
