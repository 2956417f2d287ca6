/*
 * SortedMap subclass that only forwards its constructors, with or without a key comparer.
 */
namespace DataProvider {
	using System.Collections.Generic;
	
	internal class OrderedMap<TKey, TValue>: SortedMap<TKey, TValue> {
		public OrderedMap(): base() {
		}
		
		public OrderedMap(IComparer<TKey> comparer) : base(comparer) {
		}
	}
}
