/*
 * Sorted map that hands an optional key comparer to SortedMap.
 */
using System.Collections.Generic;

namespace rfo230H
{
	class Acu<TKey, TValue> : SortedMap<TKey, TValue>
	{
		public Acu() : base()
		{
		}
		public Acu(IComparer<TKey> pComparer)
			: base(pComparer)
		{
		}
	}
}
