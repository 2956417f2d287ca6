/*
 * Passes an optional key comparer straight through to SortedMap and adds no behaviour of its own.
 */
using System.Collections.Generic;

namespace QueryEngine
{
	internal class ComparableSortedMap<TKey, TValue> : SortedMap<TKey, TValue>
	{
		public ComparableSortedMap()
		{
		}

		
		public ComparableSortedMap(IComparer<TKey> comparer) : base(comparer)
		{
		}
	}
}
