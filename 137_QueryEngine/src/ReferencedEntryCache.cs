/*
 * Keeps one shared LockedHandle per key with a reference count: GetOrAdd creates the handle on
 * first request and increments the count, and Release decrements it and removes the entry at zero.
 * Both lock the entries table, so lookup, count change and removal happen as one step; releasing
 * an unknown key does nothing, and each GetOrAdd needs one matching Release.
 */
namespace QueryEngine
{
	using System.Collections.Generic;
	using System.Threading;
	internal sealed class ReferencedEntryCache
	{
		public CountedHandle GetOrAdd(string key)
		{
			SyncHashtable<string, CountedHandle> obj = null;
			bool lockTaken = false;
			CountedHandle result;
			try
			{
				Monitor.Enter(obj = this.entries, ref lockTaken);
				if (!this.entries.ContainsKey(key))
				{
					this.entries.Put(key, new LockedHandle());
				}
				CountedHandle handle = this.entries.Get(key);
				handle.AddRef();
				result = handle;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj);
				}
			}
			return result;
		}
		public void Release(string key)
		{
			SyncHashtable<string, CountedHandle> obj = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(obj = this.entries, ref lockTaken);
				CountedHandle handle = this.entries.Get(key);
				if (handle != null && handle.ReleaseRef() == 0)
				{
					this.entries.Remove(key);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj);
				}
			}
		}
		private SyncHashtable<string, CountedHandle> entries = new SyncHashtable<string, CountedHandle>();
	}
}
