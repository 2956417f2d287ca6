using System;

namespace dlo150H {
	/// <summary>
	/// Internal LRU cache.
	/// </summary>
	/// <typeparam name="TKey">
	/// key type
	/// </typeparam>
	/// <typeparam name="TValue">
	/// value type
	/// </typeparam>
	internal class LruCache<TKey,TValue> {
		// LRU capacity
		private int capacity;

		/// <summary>
		/// Keys and values are kept as parallel lists, so the same index must always be removed
		/// from or inserted into both together.
		/// </summary>
		private AHH<TKey> keys;
		private AHH<TValue> values;

		/// <summary>
		/// With no capacity given, the cache holds 20 entries.
		/// </summary>
		public LruCache() : this(20) {}

		public LruCache(int capacity) {
			this.capacity = capacity;
			keys = new AHH<TKey>(capacity);
			values = new AHH<TValue>(capacity);
		}

		/// <summary>
		/// checks given key is already in cache.
		/// </summary>
		/// <param name="key">key</param>
		/// <returns>if yes, true</returns>
		public bool ContainsKey(TKey key) {
			bool result;
			// All access is guarded by one lock on the key list, which also covers the value list.
			lock(keys) {
				result = keys.Contains(key);
			}
			return result;
		}
		/// <summary>
		/// Returns value mapped to given key.
		/// 	It mean this key will be cached latestly, so that it will kept in the capacity of this LRUCache at
		/// 	least the capacity count of #Put(TKey,TValue) calls.
		/// </summary>
		/// <param name="key">Key object. it must be key which is given as first
		/// 	parameter #Put(TKey,TValue).
		/// </param>
		/// <returns>
		/// Object instance which is mapped to key. If not found it, AqH exception will be thrown.
		/// </returns>
		public TValue Get(TKey key) {
			int index;
			TValue value;
			lock(keys) {
				index = keys.IndexOf(key);
				if(index<0) {
					throw new AqH("LRUCache","Invalid key.");
				}
				value = values.Q(index);
				// Removing the entry and reinserting it at index 0 marks it as most recently used;
				// index 0 is always the newest entry.
				keys.h(index);
				values.h(index);
				keys.o(key,0);
				values.o(value,0);
			}
			return value;
		}
		/// <summary>
		/// Adds given key and value to LRUCache.
		/// </summary>
		/// <param name="key">Key object.</param>
		/// <param name="value">Value object.</param>
		public void Put(TKey key, TValue value) {
			int index;
			lock(keys) {
				index = keys.IndexOf(key);

				// An existing key is removed first so that it never appears twice.
				if(0<=index) {
					keys.h(index);
					values.h(index);
				}
				else if(keys.T()==capacity) {
					keys.h(keys.T()-1);
					values.h(values.T()-1);
				}

				keys.o(key, 0);
				values.o(value, 0);
			}
		}
	}
}
