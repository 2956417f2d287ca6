/*
 * Keeps a static list of DataItem objects with at most one per runtime type, inserting each new
 * type at position 0. Peek hands back items.s(0), or a shared DefaultCache created in the static
 * constructor when items.M() is not above zero.
 */
using System;

internal sealed class ItemRegistry
{
	private static ConfigStore settings;
	private static RowList<DataItem> items;
	private static DefaultCache defaultItem;
	static ItemRegistry()
	{
		ItemRegistry.items = new RowList<DataItem>();
		ItemRegistry.settings = OperationRegistry.ConnectionSettings;
		ItemRegistry.defaultItem = new DefaultCache();
	}

	public static void PushUnique(DataItem item)
	{
		ColumnEnumerator<DataItem> enumerator = ItemRegistry.items.t();
		try
		{
			while (enumerator.MoveNext())
			{
				DataItem existing = enumerator.Current;
				// Exact type equality is used, so a subclass of an existing item's type still
				// counts as new; a match returns without inserting.
				bool sameType = item.GetType().Equals(existing.GetType());
				if (!sameType)
				{
					continue;
				}
				return;
			}
		}
		finally
		{
			bool noEnumerator = enumerator == null;
			if (!noEnumerator)
			{
				((IDisposable)enumerator).Dispose();
			}
		}
		ItemRegistry.items.Insert(0, item);
	}

	public static DataItem Peek()
	{
		DataItem result;
		bool hasItems = ItemRegistry.items.M() > 0;
		if (!hasItems)
		{
			result = ItemRegistry.defaultItem;
		}
		else
		{
			result = ItemRegistry.items.s(0);
		}
		return result;
	}
}
