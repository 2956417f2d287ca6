/*
 * Collects items into a list that callers can read in place with GetItems or detach with
 * TakeItems, which swaps in a fresh empty list so later adds go to the new one.
 */
namespace Archiving
{
	internal class BatchCollector : BatchBase
	{
		private ItemList2<IConfigSource> items = new ItemList2<IConfigSource>();
		private int count = 0;

		public void AddItem(IConfigSource item)
		{
			((BatchItemImpl)item).M(true);
			this.items.Add(item);
			this.count++;
		}

		public ItemList2<IConfigSource> GetItems()
		{
			ItemList2<IConfigSource> result = this.items;
			return result;
		}

		public ItemList2<IConfigSource> TakeItems()
		{
			ItemList2<IConfigSource> result = this.items;
			this.items = new ItemList2<IConfigSource>();
			return result;
		}
	}
}
