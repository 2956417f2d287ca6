/*
 * Keeps one process-wide map from GUID keys to CacheEntry objects, with at most one entry per
 * owning command. Every public method locks the map. Find locks it again, which C# allows because
 * a lock is re-entrant on the same thread. Lookups do nothing or return false for a null or
 * unknown key, and FindMatching returns clones so callers cannot change the stored entries.
 */
namespace QueryEngine {
internal class StatementCache
{
	private static AliasMap<string, CacheEntry> cache = new AliasMap<string, CacheEntry>();

	public static string GetOrAdd(CommandBase scp, DateTimeValue ccp)
	{
		// We use the singleton primarily to manage this map
		lock(cache)
		{
			// Reuses the entry scp already owns, so repeat calls return the same key and ccp is
			// only kept the first time.
			CacheEntry info = FindByOwner(scp);
			if (null == info)
			{
				info = new CacheEntry( scp, ccp);
				cache.j(info.Key, info);
			}
			return info.Key;
		}
	}

	public static CacheEntry[] FindMatching(string cat, string cName)
	{
		// We use the singleton primarily to manage this map
		lock(cache)
		{
			Off<CacheEntry> results = new Off<CacheEntry>();
			// When the StringHelper.Ev test on cName fails, only the entry keyed by cName is
			// considered; otherwise every entry is scanned against the cat and cName filters.
			if (false == StringHelper.Ev(cName))
			{
				CacheEntry info = Find(cName);
				if (null == info || (null != cat && false == StringHelper.mK(info.Name, cat)))
				{
					; // Found nothing
				}
				else
				{
					results.Add(info.Clone());
				}
			}
			else
			{
				IValueHolder iterator = cache.q();
				while(iterator.YK())
				{
					CacheEntry info = cache.U((string) iterator.Yg());
					if (null != cat && false == StringHelper.mK(cat,info.Name))
					{
						continue;
					}
					if (null != cName && false == StringHelper.mK(cName,info.Key))
					{
						continue;
					}
					results.Add(info.Clone());
				}
			}
			return results.p();
		}
	}

	public static bool GetFlag(string cName)
	{
		bool rt;
		if (null == cName)
		{
			rt = false;
		}
		else
		{
			// We use the singleton primarily to manage this map
			lock(cache)
			{
				CacheEntry info = Find(cName); 
				if (null == info)
				{
				   rt = false;   
				}
				else
				{
					rt = info.isLocked;
				}
			}
		}
		return rt;
	}

	public static void SetFlag(string cName, bool whom)
	{
		if (null != cName)
		{
			// We use the singleton primarily to manage this map
			lock(cache)
			{
				CacheEntry info = Find(cName); 
				if (null != info)
				{
					info.isLocked = whom;
				}
			}
		}
	}

	public static void IncrementCounter(string cName, long delta)
	{
		if (null != cName)
		{
			// We use the singleton primarily to manage this map
			lock(cache)
			{
				CacheEntry info = Find(cName); 
				if (null != info)
				{
					info.hits += delta;
				}
			}
		}
	}

	public static void Remove(string cName)
	{
		lock(cache)
		{
			if (cache.ContainsKey(cName))
			{
				cache.k(cName);
			}
		}

	}

	public static CacheEntry FindByOwner(IColumnInfo tT)
	{
		// Scans linearly and compares owners by reference; GetOrAdd calls it inside its lock.
		IValueHolder iterator = cache.q();
		while(iterator.YK())
		{
			CacheEntry info = cache.U((string) iterator.Yg());
			if (tT == info.GetOwner())
			{
				return info;
			}
		}
		return null;
	}

	private static CacheEntry Find(string name)
	{
		lock(cache)
		{
			return cache.ContainsKey(name) ? cache.U(name) : null;
		}
	}
}
}
