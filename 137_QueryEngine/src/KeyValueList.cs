/*
 * Holds one output row as parallel lists of names, values and levels, with each name passing
 * through an optional map on the way in.
 */
namespace QueryEngine
{
	class KeyValueList
	{
		private readonly ItemList<string> names = new ItemList<string>();
		private readonly ItemList<string> values = new ItemList<string>();
		private readonly ItemList<int> levels = new ItemList<int>();
		private ConnectionContext3 nameMap;

		public ItemList<string> GetNames()
		{
			ItemList<string> a = names;
			return a;
		}

		public ItemList<string> GetValues()
		{
			ItemList<string> a = values;
			return a;
		}

		public void SetMap(ConnectionContext3 a)
		{
			nameMap = a;
		}

		public void AddName(string a)
		{
			// A mapped name replaces the incoming path, so the row keeps the mapped column name.
			if (nameMap != null && nameMap.ContainsKey(a))
			{
				names.Add((string) nameMap.U(a));
			}
			else
			{
				names.Add(a);
			}
		}

		public void AddValue(string a)
		{
			values.Add(a);
		}

		public void AddIndex(int a)
		{
			levels.Add(a);
		}

		public void Reset()
		{
			names.Clear();
			values.Clear();
		}

		public KeyValueList Clone()
		{
			KeyValueList a = new KeyValueList();

			// Names are added before the map is set on the copy, so names that were already mapped
			// are not mapped a second time.
			for (int b = 0; b < names.CountItems(); b++)
			{
				a.AddName(names.GetAt(b));
				a.AddValue(values.GetAt(b));
			}

			if (nameMap != null)
			{
				a.SetMap((ConnectionContext3) nameMap.Clone());
			}

			return a;
		}
	}
}
