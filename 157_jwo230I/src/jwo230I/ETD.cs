/*
 * Caches catalog entries (ETY) keyed by ETf.M of the catalog name, with a fill state K and the
 * time of the first store. The five-argument a writes: a catalog-level value replaces that
 * catalog's entry, and deeper features go to the entry's p, which creates the entry on first use.
 * Y reads back and returns null whenever K or an entry's state says the cache cannot answer, so
 * callers treat null as a miss. The four-argument a invalidates, O restarts the age clock, and f
 * reports whether the cache is older than a given delay.
 */
using System;
using System.Collections;
namespace jwo230I
{
  sealed internal class ETD
  {
    
    // Fields

    private long createdTime;
    /// <summary>
    /// Passed to every ETY this cache creates. When its t state is Complete, table lookups in Y
    /// skip the completeness checks.
    /// </summary>
    private ETw options;
    private SyncOrderedMap catalogs;
    public ETE K;

    // Constructors

    public ETD(ETw options)
    {
      this.K = ETE.Empty;
      this.options = options;
      this.createdTime = -1;
      this.catalogs = new SyncOrderedMap();
    }

    // Methods

    public void a(ETI feature, string catalog, string schema, string name)
    {
      string key;
      SyncOrderedMap copy;
      ETY entry;
      if (feature == ETI.Catalog)
      {
        if (catalog == null)
        {
          // Dropping all catalogs also resets every state in the shared options to Empty.
          options.J();
          this.catalogs = new SyncOrderedMap();
          this.K = ETE.Empty;
        }
        else
        {
          key = ETf.M(catalog);
          // Only a cached catalog is removed. The removal happens on a copy that then replaces the
          // field, and K drops to Partial.
          if (this.catalogs.b(key))
          {
            copy = this.catalogs.n();
            copy.H(key);
            this.catalogs = copy;
            K = ETE.Partial;
          }
        }
      }
      else
      {
        if (catalog == null)
        {
          // A null catalog sends the invalidation to every cached entry, iterating the snapshot
          // from Q.
          Dfl<ETY> enumerator = Q().I();
          try
          {
            while (enumerator.MoveNext())
            {
              entry = enumerator.Current;
              entry.X(feature, schema, name);
            }
          }
          finally
          {
            if (enumerator != null)
            {
              ((IDisposable)enumerator).Dispose();
            }
          }
        }
        else
        {
          entry = this.I(catalog);
          if (entry != null)
          {
            entry.X(feature, schema, name);
          }
        }
      }
    }

    public void O()
    {
      this.createdTime = -1;
    }

    public ETY I(string catalog)
    {
      ETY entry = null;
      string key = ETf.M(catalog);
      if (this.catalogs.b(key))
      {
        entry = (ETY)this.catalogs.n(key);
      }
      return entry;
    }

    public Egx<ETY> Q()
    {
      SyncOrderedMap lockObject = null;
      bool lockTaken = false;
      Egx<ETY> collection = new Egx<ETY>();
      try
      {
        // Keeping the entered instance in lockObject makes Exit release that same map even if the
        // field is swapped meanwhile.
        System.Threading.Monitor.Enter(lockObject = this.catalogs, ref lockTaken);
        IDictionaryEnumerator enumerator = this.catalogs.b();
        while (enumerator.MoveNext())
        {
          collection.Add((ETY)enumerator.Value);
        }
      }
      finally
      {
        if (lockTaken)
        {
          System.Threading.Monitor.Exit(lockObject);
        }
      }
      return collection;
    }

    public void a(ETI feature, string catalog, string schema, string name, object value)
    {
      ETY entry;
      string key = ETf.M(catalog);
      // The clock starts at the first store after construction or after O. Later stores do not
      // move it.
      if (this.createdTime < 0L)
      {
        this.createdTime = Dfw.U();
      }
      if (feature == ETI.Catalog)
      {
        // OrderedDictionary.Add throws on an existing key, so the old entry is removed first. The
        // replacement then sits at the end of the order.
        if (this.catalogs.b(key))
        {
          this.catalogs.H(key);
        }
        this.catalogs.y(key, (ETY)value);
      }
      else
      {
        if (this.catalogs.b(key))
        {
          entry = (ETY)this.catalogs.n(key);
          entry.p(feature, schema, name, value);
        }
        else
        {
          // The first value for an uncached catalog creates its entry, using an EzE built from the
          // catalog name and a null second argument.
          entry = new ETY(new EzE(catalog, null), this.options);
          entry.p(feature, schema, name, value);
          this.catalogs.y(key, entry);
        }
      }
    }

    public Egx<object> Y(ETI feature, string catalog, string schema, string name, string[] types)
    {
      Egx<ETY> entries = new Egx<ETY>();
      ETY entry;
      Egx<object> objects;
      if (catalog == null)
      {
        entries.O(Q());
      }
      else
      {
        entry = this.I(catalog);
        if (entry != null)
        {
          entries.Add(entry);
        }
      }
      if (feature == ETI.Catalog)
      {
        // A full listing (null catalog) needs K Complete. A named miss gives null unless K is
        // Complete, in which case an empty list comes back. Example: with K Partial and catalog
        // "X" cached, asking for "X" gives a one-item list holding X's W().
        if (catalog == null && K != ETE.Complete)
        {
          return null;
        }
        else if (entries.cE() == 0 && K != ETE.Complete)
        {
          return null;
        }
        objects = new Egx<object>();
        Dfl<ETY> enumerator1 = entries.I();
        try
        {
          while (enumerator1.MoveNext())
          {
            entry = enumerator1.Current;
            objects.Add(entry.W());
          }
        }
        finally
        {
          if (enumerator1 != null)
          {
            ((IDisposable)enumerator1).Dispose();
          }
        }
        return objects;
      }
      // When options.t is Complete, table lookups skip these checks and go straight to the
      // entries, giving an empty list if none were found. Otherwise a named miss is null whatever
      // K is.
      if (!(this.options.t == ETE.Complete && feature == ETI.Table))
      {
        if (catalog == null && K != ETE.Complete)
        {
          return null;
        }
        else if (entries.cE() == 0)
        {
          return null;
        }
      }
      objects = new Egx<object>();
      Dfl<ETY> enumerator2 = entries.I();
      try
      {
        while (enumerator2.MoveNext())
        {
          entry = enumerator2.Current;
          Egx<object> items = entry.R(feature, schema, name, types);
          // One entry that cannot answer makes the whole result null rather than partial.
          if (items == null)
          {
            return null;
          }
          objects.O(items);
        }
      }
      finally
      {
        if (enumerator2 != null)
        {
          ((IDisposable)enumerator2).Dispose();
        }
      }
      return objects;
    }

    public bool f(int delay)
    {
      bool flag;
      // A cache that was never stored to, or a negative delay, counts as not expired.
      if (this.createdTime < 0L || delay < 0)
      {
        flag = false;
      }
      else
      {
        long lapseTime = Dfw.U() - this.createdTime;
        // delay is scaled by 1000 before it is compared with the Dfw.U() difference. For example,
        // delay 5 expires once more than 5000 has elapsed.
        flag = lapseTime > delay * 1000;
      }
      return flag;
    }
  }
}
