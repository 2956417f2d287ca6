/*
 * Extends Hashtable with typed access and keeps a synchronized wrapper around itself. GetItem
 * reads directly and yields default(TValue) for a missing or null value. Exchange reads the old
 * value directly but writes through the wrapper. Clone copies every entry into a new instance that
 * builds its own wrapper.
 */
using System.Collections;

namespace JiraConnector
{
	class SyncHashtable<TKey, TValue> : System.Collections.Hashtable
	{
		//' Fields ' 
		private readonly System.Collections.Hashtable synced;
		
		public SyncHashtable()
		{
			this.synced = System.Collections.Hashtable.Synchronized(this);
		}
		
		//' Public Methods ' 
		public TValue GetItem(TKey key)
		{
			object i = this[key];
			return (i != null ? (TValue)i : default(TValue));
		}
		/// <summary>
		/// Stores the value through the synchronized wrapper and returns the previous value.
		/// </summary>
		public virtual TValue Exchange(TKey key, TValue value)
		{
			object i = this[key];
			this.synced[key] = value;
			return (i != null ? (TValue)i : default(TValue));
		}
		//' Clone ' 
		public override object Clone()
		{
			SyncHashtable<TKey, TValue> i = new SyncHashtable<TKey, TValue>();
			System.Collections.IDictionaryEnumerator e = this.GetEnumerator();
			while (e.MoveNext())
			{
				i.Add(e.Key, e.Value);
			}
			return i;
		}
	}
}
