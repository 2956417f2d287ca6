/*
 * Sorted key-value map built on SortedDictionary, adding helpers that overwrite an entry by
 * removing and re-adding it, fetch by key, and count keys.
 */
using System.Collections.Generic;

namespace rfo230H
{
	class SortedMap<TKey, TValue> : SortedDictionary<TKey, TValue>
	{
		public SortedMap() : base()
		{
		}

		public SortedMap(IComparer<TKey> pComparer)
			: base(pComparer)
		{
		}

		public void PJ(TKey pKey, TValue pValue)
		{
			Remove(pKey);
			Add(pKey, pValue);
		}

		public TValue rN(TKey pKey)
		{
			return this[pKey];
		}

		public int S()
		{
			return this.Keys.Count;
		}
	}
}
