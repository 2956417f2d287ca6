/*
 * Hands out shared cache entries by key with reference counting. GetOrCreateEntry creates a
 * DefaultCacheEntry on first use and adds a reference. ReleaseEntry drops one reference and
 * removes the entry once its count reaches zero. Both methods lock the same store, and each
 * GetOrCreateEntry should be matched by one ReleaseEntry for the key.
 */
using System.Collections.Generic;

namespace Archiving
{
	internal sealed class CacheRegistry
	{

    public CacheEntry GetOrCreateEntry(string key)
    {
      CacheEntry result = null;
      bool lockTaken = false;

      KeyedStore<string, CacheEntry> store = default;
      try
      {
        // The store local records which object was locked so that finally exits the same monitor,
        // and lockTaken makes Exit run only if Enter succeeded.
        System.Threading.Monitor.Enter((object)(store = this.entries), ref lockTaken);
        bool exists = this.entries.ContainsKey(key);
        if (!exists)
        {
          this.entries.Add(key, new DefaultCacheEntry());
        }
        result = this.entries.Get(key);
        // Counting inside the lock keeps a concurrent ReleaseEntry from removing the entry between
        // the lookup and the increment.
        result.AddReference();
      }
      finally
      {
        if (lockTaken)
        {
          System.Threading.Monitor.Exit((object)store);
        }
      }
      return result;
    }

    public void ReleaseEntry ( string key )
    {
      bool lockTaken = false;
      KeyedStore<string, CacheEntry> store = default;
      try
      {
        System.Threading.Monitor.Enter((object)(store = this.entries), ref lockTaken);
        CacheEntry entry = this.entries.Get(key);
        bool found = ( entry != null );
        if ( found )
        {
          // Example: two GetOrCreateEntry calls give a count of 2; the first release leaves 1 and
          // keeps the entry, and the second reaches 0 and removes it.
          bool stillUsed = !( entry.RemoveReference() == 0 );
          if ( !stillUsed )
          {
            this.entries.Remove(key);
          }
        }
      }
      finally
      {
        if ( lockTaken )
        {
          System.Threading.Monitor.Exit((object)store);
        }
      }
    }

    /// <summary>
    /// Holds the entries and is also the object both methods lock on.
    /// </summary>
    private KeyedStore<string, CacheEntry> entries = new KeyedStore<string, CacheEntry>();
  }
}
