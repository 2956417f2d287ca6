/*
 * Pairs a label, kept in a TextBuffer, with an ObjectList of items.
 */
namespace Azure.Storage
{
	internal sealed class ItemCollection
	{
		private ObjectList items = new ObjectList();

		private TextBuffer label = new TextBuffer();

		public ItemCollection()
		{
		}

		public string GetLabel()
		{
			string result = this.label.d();
			return result;
		}

		public void SetLabel(string a)
		{
			this.label.J(a);
		}

		/// <summary>
		/// Returns the field itself, so callers change this instance's list in place.
		/// </summary>
		public ObjectList GetItems()
		{
			ObjectList result = this.items;
			return result;
		}
	}
}
