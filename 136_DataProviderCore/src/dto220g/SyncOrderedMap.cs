using System;
using System.Collections;
using System.Collections.Specialized;

namespace dto220g
{
	/// <summary>
	/// Insertion-ordered map whose get, put, containsKey and removeKey all lock the map object
	/// itself.
	/// </summary>
	internal sealed class SyncOrderedMap
	{
		private OrderedDictionary entries;
		public SyncOrderedMap()
		{
			entries = new OrderedDictionary();
		}

		public SyncOrderedMap(OrderedDictionary entries)
		{
			this.entries = entries;
		}

		public bool containsKey(object key)
		{
			lock (this)
			{
				return entries.Contains(key);
			}
		}

		public object get(string key)
		{
			lock (this)
			{
				return entries[key];
			}
		}

		public void put(object key, object value)
		{
			lock (this)
			{
				// Add throws on a duplicate key, so callers remove an existing key before putting.
				entries.Add(key, value);
			}
		}

		public void removeKey(object key)
		{
			lock (this)
			{
				entries.Remove(key);
			}
		}

		public IDictionaryEnumerator getEnumerator()
		{
			// Takes no lock; callers lock this object themselves while enumerating.
			return entries.GetEnumerator();
		}

		public SyncOrderedMap copy()
		{
			// Shallow copy: values are shared, only the key set is new.
			lock (this)
			{
				OrderedDictionary newEntries = new OrderedDictionary(entries.Count);
				IDictionaryEnumerator iter = entries.GetEnumerator();
				while (iter.MoveNext())
				{
					newEntries.Add(iter.Key, iter.Value);
				}
				return new SyncOrderedMap(newEntries);
			}
		}
	}
}
