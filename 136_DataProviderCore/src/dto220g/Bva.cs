using System;
using System.Collections;
using System.Collections.Specialized;

namespace dto220g
{
	/// <summary>
	/// Insertion-ordered map whose get, put, containsKey and removeKey all lock the inner
	/// dictionary.
	/// </summary>
	internal sealed class Bva
	{
		private OrderedDictionary entries;
		public Bva()
		{
			entries = new OrderedDictionary();
		}

		public Bva(OrderedDictionary entries)
		{
			this.entries = entries;
		}

		public bool containsKey(object key)
		{
			lock (entries)
			{
				return entries.Contains(key);
			}
		}

		public object get(string key)
		{
			lock (entries)
			{
				return entries[(object)key];
			}
		}

		public void put(object key, object value)
		{
			lock (entries)
			{
				// Add throws on a duplicate key, so callers remove an existing key before putting.
				entries.Add(key, value);
			}
		}

		public void removeKey(object key)
		{
			lock (entries)
			{
				entries.Remove(key);
			}
		}

		public IDictionaryEnumerator getEnumerator()
		{
			// Takes no lock; callers lock this object's map themselves while enumerating.
			IDictionaryEnumerator result = entries.GetEnumerator();
			return result;
		}

		public Bva copy()
		{
			// Shallow copy: values are shared, only the key set is new.
			lock (entries)
			{
				OrderedDictionary newEntries = new OrderedDictionary(entries.Count);
				IDictionaryEnumerator iter = entries.GetEnumerator();
				while (iter.MoveNext())
				{
					newEntries.Add(iter.Key, iter.Value);
				}
				return new Bva(newEntries);
			}
		}
	}
}
