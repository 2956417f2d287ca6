/*
 * A record with a mode and an item list, built on SefRecordBase's index and label.
 */
namespace DataProvider
{
	internal sealed class SefRecord : SefRecordBase
	{

		/// <summary>
		/// Starts in mode 1, and Reset(1) leaves the index at 0.
		/// </summary>
		public SefRecord()
		{
			this.mode = 1;
			this.Reset(1);
		}

		public int GetMode()
		{
			int value = this.mode;
			return value;
		}

		public void SetMode(int value)
		{
			this.mode = value;
		}

		public ItemList GetItems()
		{
			ItemList obj = this.items;
			return obj;
		}

		/// <summary>
		/// Acts only when there are two or more items and the first is a SefRecordEntry. It then
		/// marks that entry primary and copies its label onto the record if the record's label is
		/// empty.
		/// </summary>
		public void ApplyFirstItem()
		{
			if (this.items.Count > 1)
			{
				object first = this.items[0];
				if (first is SefRecordEntry)
				{
					((SefRecordEntry)first).SetPrimary(true);
					if (this.GetLabel().Length == 0)
					{
						this.SetLabel(((SefRecordEntry)first).GetLabel());
					}
				}
			}
		}

		private int mode;

		private ItemList items = new ItemList();
	}
}
