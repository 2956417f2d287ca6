/*
 * A typed layer over Hashtable that sends writes and removals through a synchronized wrapper of
 * itself, while reads go straight to the base table. A missing key and a stored null both come
 * back as default(TValue).
 */
using System.Collections;
using System.Collections.Generic;
namespace QueryEngine
{
	class SyncHashtable<TKey, TValue> : Hashtable
	{
		private readonly Hashtable synchronizedTable;

        public SyncHashtable()
		{
			// Hashtable.Synchronized wraps this same instance, so both views share one set of
			// entries.
			synchronizedTable = Hashtable.Synchronized(this);
		}

        public TValue Get(TKey key)
		{
			object stored = this[key];
			TValue value = stored == null ? default(TValue) : (TValue)stored;
			return value;
		}

		public virtual TValue Put(TKey key, TValue value)
		{
			// The previous value is read before the write, so Put returns what the key held
			// before, or default when the key was absent.
			object previous = base[key];
            synchronizedTable[key] = value;
            TValue result = previous == null ? default(TValue) : (TValue)previous;
            return result;
		}

        public TValue Remove(TKey key)
		{
			object previous = base[key];
			synchronizedTable.Remove(key);
			TValue result = previous == null ? default(TValue) : (TValue)previous;
			return result;
		}

        public int GetCount()
		{
			int result;
			result = base.Count;
			return result;
		}

        public System.Collections.ICollection GetKeyCollection()
		{
			System.Collections.ICollection result;
			result = base.Keys;
			return result;
		}

        public KeyEnumerator GetKeySnapshot()
		{
			// The keys are copied into a new ArrayList, so the snapshot stays the same when the
			// table changes later.
			KeyEnumerator snapshot = new EnumerableWrapper(new System.Collections.ArrayList(base.Keys));
			KeyEnumerator result = snapshot;
			return result;
		}

		public System.Collections.Generic.ICollection<TKey> GetKeys()
		{
            List<TKey> keys = new List<TKey>();
			foreach (TKey key in base.Keys)
			{
				keys.Add(key);
			}
			var result = keys;
			return result;
		}

        public System.Collections.Generic.ICollection<TValue> GetValues()
		{
			List<TValue> values = new List<TValue>();
			// The foreach casts each stored value to TValue.
			foreach ( TValue value in base.Values)
			{
				values.Add(value);
			}
			var result = values;
			return result;
		}

        public override object Clone()
		{
			// Entries go into a new instance with its own synchronized wrapper; the keys and
			// values themselves are shared, not copied.
			SyncHashtable<TKey, TValue> copy = new SyncHashtable<TKey, TValue>();
			IDictionaryEnumerator enumerator = GetEnumerator();
			while (enumerator.MoveNext())
			{
				copy.Add(enumerator.Key, enumerator.Value);
			}
			object result = copy;
			return result;
		}
	}
}
