namespace DataProvider {
	using System.Collections;
	using System.Collections.Generic;
	
	/// <summary>
	/// Represents a sorted dictionary whose entries can be replaced in place.
	/// </summary>
	internal class SortedMap<TKey, TValue>: SortedDictionary<TKey, TValue>{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the SortedMap class.
		/// </summary>
		public SortedMap() {
		}
		
		/// <summary>
		/// Initializes a new instance of the SortedMap class with the given key comparer.
		/// </summary>
		/// <param name="comparer">The key comparer.</param>
		public SortedMap(IComparer<TKey> comparer) : base(comparer) {
		}
		#endregion

		/// <summary>
		/// Removes first so an existing key is replaced instead of making Add throw.
		/// </summary>
		public void Put22(TKey key, TValue value) {
			Remove(key);
			Add(key, value);
		}

		/// <summary>
		/// The indexer throws KeyNotFoundException for a missing key.
		/// </summary>
		public TValue Get22(TKey key) {
			return this[key];
		}

		public int KeyCount() {
			return Keys.Count;
		}
	}
}
