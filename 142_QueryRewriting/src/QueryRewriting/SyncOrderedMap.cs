using System;
using System.Collections.Specialized;
using System.Collections;
using System.Collections.Generic;

namespace QueryRewriting
{
	/// <summary>
	/// An OrderedDictionary wrapper that keeps insertion order and locks on itself for each single
	/// operation.
	/// </summary>
	internal sealed class SyncOrderedMap
	{
		private OrderedDictionary map;

		public SyncOrderedMap()
		{
			this.map = new OrderedDictionary();
		}

		public SyncOrderedMap(OrderedDictionary map)
		{
			this.map = map;
		}

		public bool ContainsKey(object key)
		{
			bool contains;
			lock (this)
			{
				contains = map.Contains(key);
			}
			return contains;
		}

		public object Get(string name)
		{
			object value;
			lock (this)
			{
				value = map[name];
			}
			return value;
		}

		public void Add(object key, object value)
		{
			lock (this)
			{
				map.Add(key, value);
			}
		}

		public void Remove(object key)
		{
			lock (this)
			{
				map.Remove(key);
			}
		}

		/// <summary>
		/// Nothing is locked here, so callers lock this wrapper while enumerating. That excludes Add
		/// and Remove, which lock the wrapper too.
		/// </summary>
		public IDictionaryEnumerator GetEnumerator()
		{
			return map.GetEnumerator();
		}

		/// <summary>
		/// The copy is made under the lock, and callers swap in the clone rather than changing a
		/// map another thread is reading.
		/// </summary>
		public SyncOrderedMap Clone()
		{
			lock (this)
			{
				OrderedDictionary newMap = new OrderedDictionary(map.Count);
				IDictionaryEnumerator en = map.GetEnumerator();
				while (en.MoveNext())
				{
					newMap.Add(en.Key, en.Value);
				}

				return new SyncOrderedMap(newMap);
			}
		}
	}
}
