/*
 * Holds the lines of a journal entry and is registered for both the credit and debit item tags.
 * Each item's XML becomes a JournalLine, which works out its own type.
 */
#region

using System;

#endregion

namespace QuickBooksAdapter {
	internal sealed class JournalLineList : LineList {

		internal JournalLineList(System.Object owner, int usage, int addUsage, int modUsage)
			: base(owner, "", "", "JournalCreditLine", "JournalDebitLine", usage, addUsage, modUsage) {
		}

		public override void AddItem(string xml) {
			LineBase line = (LineBase)(new JournalLine(xml));
			Items.Add(line);
			return;
		}

		public ItemList GetLines() {
			// Returns the live Items list, so changes the caller makes show in this list.
			ItemList lines = Items;
			return lines;
		}
	}
}
