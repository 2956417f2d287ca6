/*
 * Pairs a text label with an ItemList. GetPending returns the list object itself and there is no
 * setter, so callers add to or clear the same list this instance holds.
 */
using System.Data.Common;

namespace App.DateFormatting
{
    internal sealed class PendingOperation
    {
        private ItemList pending = new ItemList();
        private TextBuffer label = new TextBuffer();

        public PendingOperation()
        {
        }

        public string GetLabel()
        {
            string value = this.label.c();
            return value;
        }

        public void SetLabel(string value)
        {
            this.label.D(value);
        }

        public ItemList GetPending()
        {
            ItemList value = this.pending;
            return value;
        }
    }
}
