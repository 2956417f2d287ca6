/*
 * Keeps a process-wide static registry of CacheEntry3 objects keyed by entry name. Statements get
 * or create one entry each, matched by owner reference. Callers can list cloned entries by schema
 * and name, switch an entry's enabled flag, add to its hit count or remove it. The public
 * operations lock the shared table. FindEntry locks it again while already held, which Monitor
 * allows because its locks are reentrant on the same thread.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace QueryEngine
{
	internal class EntryRegistry
	{
		/// <summary>
		/// Maps CacheEntry3.Name to the entry, and serves as the lock object for the operations
		/// below.
		/// </summary>
		private static TypedHashtable<string, CacheEntry3> entries = new TypedHashtable<string, CacheEntry3>();

		/// <summary>
		/// Looking up by owner and inserting happen under one lock, so two threads cannot add two
		/// entries for the same statement. When an entry exists, its name is returned and the
		/// options passed in are ignored.
		/// </summary>
		public static string GetOrCreateEntry(QueryStatement owner, DateTimeValue options)
		{
			TypedHashtable<string, CacheEntry3> obj;
			Monitor.Enter(obj = EntryRegistry.entries);
			string result;
			try
			{
				CacheEntry3 entry = EntryRegistry.FindByOwner(owner);
				if (entry == null)
				{
					entry = new CacheEntry3(owner, options);
					EntryRegistry.entries.Set(entry.Name, entry);
				}
				result = entry.Name;
			}
			finally
			{
				Monitor.Exit(obj);
			}
			return result;
		}

		/// <summary>
		/// Returns clones, so changing IsEnabled or HitCount on a result leaves the stored entry as
		/// it was.
		/// </summary>
		public static CacheEntry3[] FindEntries(string schema, string name)
		{
			TypedHashtable<string, CacheEntry3> obj;
			Monitor.Enter(obj = EntryRegistry.entries);
			CacheEntry3[] result;
			try
			{
				ResultList<CacheEntry3> list = new ResultList<CacheEntry3>();
				// When MetadataHelper.Hs(name) holds, every entry is scanned. Otherwise the name
				// is looked up directly.
				if (MetadataHelper.Hs(name))
				{
					ConnectionStringEntries keys = EntryRegistry.entries.GetKeyList();
					while (keys.cS())
					{
						CacheEntry3 entry = EntryRegistry.entries.Get((string)keys.cY());
						// A null schema or null name matches any entry, and a non-null one is
						// compared with MetadataHelper.HX.
						if (schema == null || MetadataHelper.HX(schema, entry.Schema))
						{
							if (name == null || MetadataHelper.HX(name, entry.Name))
							{
								list.Add(entry.Clone());
							}
						}
					}
				}
				else
				{
					CacheEntry3 namedEntry = EntryRegistry.FindEntry(name);
					if (namedEntry != null && (schema == null || MetadataHelper.HX(namedEntry.Schema, schema)))
					{
						list.Add(namedEntry.Clone());
					}
				}
				result = list.f();
			}
			finally
			{
				Monitor.Exit(obj);
			}
			return result;
		}

		/// <summary>
		/// Returns false for a null name or a name not in the registry.
		/// </summary>
		public static bool IsEnabled(string name)
		{
			if (name != null)
			{
				TypedHashtable<string, CacheEntry3> obj;
				Monitor.Enter(obj = EntryRegistry.entries);
				try
				{
					// FindEntry takes the same lock again, and this does not block because the
					// thread already holds it.
					CacheEntry3 entry = EntryRegistry.FindEntry(name);
					if (entry != null)
					{
						bool enabled = entry.IsEnabled;
						return enabled;
					}
				}
				finally
				{
					Monitor.Exit(obj);
				}
			}
			return false;
		}

		/// <summary>
		/// Does nothing for a null name or an unknown name.
		/// </summary>
		public static void SetEnabled(string name, bool enabled)
		{
			if (name != null)
			{
				TypedHashtable<string, CacheEntry3> obj;
				Monitor.Enter(obj = EntryRegistry.entries);
				try
				{
					CacheEntry3 entry = EntryRegistry.FindEntry(name);
					if (entry != null)
					{
						entry.IsEnabled = enabled;
					}
				}
				finally
				{
					Monitor.Exit(obj);
				}
			}
		}

		/// <summary>
		/// Adds count to the stored counter under the lock, so a negative count lowers it.
		/// </summary>
		public static void IncrementHitCount(string name, long count)
		{
			if (name != null)
			{
				TypedHashtable<string, CacheEntry3> obj;
				Monitor.Enter(obj = EntryRegistry.entries);
				try
				{
					CacheEntry3 entry = EntryRegistry.FindEntry(name);
					if (entry != null)
					{
						entry.HitCount += count;
					}
				}
				finally
				{
					Monitor.Exit(obj);
				}
			}
		}

		/// <summary>
		/// Removing a name that is not present changes nothing.
		/// </summary>
		public static void RemoveEntry(string name)
		{
			TypedHashtable<string, CacheEntry3> obj;
			Monitor.Enter(obj = EntryRegistry.entries);
			try
			{
				if (EntryRegistry.entries.ContainsKey(name))
				{
					EntryRegistry.entries.Remove(name);
				}
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		/// <summary>
		/// Compares owners by reference and returns the first match in key order, or null. It takes
		/// no lock itself; GetOrCreateEntry calls it while holding the lock.
		/// </summary>
		public static CacheEntry3 FindByOwner(IRowSource2 owner)
		{
			ConnectionStringEntries keys = EntryRegistry.entries.GetKeyList();
			CacheEntry3 result;
			while (keys.cS())
			{
				CacheEntry3 entry = EntryRegistry.entries.Get((string)keys.cY());
				if (owner == entry.GetOwner())
				{
					result = entry;
					return result;
				}
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Returns null when no entry has this name.
		/// </summary>
		private static CacheEntry3 FindEntry(string name)
		{
			TypedHashtable<string, CacheEntry3> obj;
			Monitor.Enter(obj = EntryRegistry.entries);
			CacheEntry3 result;
			try
			{
				if (EntryRegistry.entries.ContainsKey(name))
				{
					result = EntryRegistry.entries.Get(name);
				}
				else
				{
					result = null;
				}
			}
			finally
			{
				Monitor.Exit(obj);
			}
			return result;
		}
	}
}
