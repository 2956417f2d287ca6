using System.Collections.Generic;

namespace ConnectionProperties
{
	interface IItemCollector
	{
		List<ItemEntry> GetItems();
		void Reset();
    }
}
