/*
 * SortedDictionary with helpers. Replace22 removes then adds, so an existing key is overwritten
 * instead of throwing. GetValue22 uses the indexer, which throws KeyNotFoundException for a
 * missing key.
 */
using System.Collections.Generic;

namespace QueryEngine
{
	internal class SortedMap<TKey, TValue> : SortedDictionary<TKey, TValue>
	{
		public SortedMap()
		{
		}

		
		public SortedMap(IComparer<TKey> comparer) : base(comparer)
		{
		}

		
		public void Replace22(TKey key, TValue value)
		{
			Remove(key);
			Add(key, value);
		}

		
		public TValue GetValue22(TKey key)
		{
			return this[key];
		}

		
		public int KeyCount()
		{
			return Keys.Count;
		}
	}
}
