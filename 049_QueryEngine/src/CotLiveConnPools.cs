/*
 * Keeps a process-wide registry of statement objects, each given a GUID key on first registration,
 * together with an enabled flag and a counter. All public methods except FindByOwner lock the
 * shared table through Monitor before reading or changing it. FindByKey takes the same lock again,
 * which Monitor allows because it is reentrant, while FindByOwner takes none and relies on
 * GetOrAddKey holding it. Callers get a key from GetOrAddKey, then use that key to read or set the
 * flag, adjust the count, list entries or remove them. FindEntries hands out copies made by
 * RegistryEntry.Clone, so changes to those copies do not reach the registry.
 */
using System;
using System.Threading;
using System.Security.Principal;

namespace QueryEngine {
  /// <summary>
  /// Keeps track of active connections.
  /// </summary>
  internal class EntryRegistry {

    /// <summary>
    /// Shared table of entries by key.
    /// </summary>
    private static SynchronizedTable<string, RegistryEntry> entries = new SynchronizedTable<string, RegistryEntry>();

    /// <summary>
    /// Returns the key of the entry for the connection, registering the connection when it is not known yet.
    /// </summary>
    public static string GetOrAddKey(StatementBase pConn, DateTimeValue pLocation) {

      bool lockTaken = false;
      SynchronizedTable<string, RegistryEntry> inst_tbl = null;
      try {

        // Assigning inside the call records exactly which object was locked, and lockTaken lets
        // the finally block exit only when Enter succeeded; the other methods repeat this pattern.
        System.Threading.Monitor.Enter(inst_tbl = entries, ref lockTaken);

        // Owners are matched by reference, so a second call with the same statement returns its
        // existing key instead of adding a duplicate entry.
        RegistryEntry iMC = FindByOwner(pConn);
        if (iMC == null) {
          iMC = new RegistryEntry(pConn, pLocation);
          entries.Swap(iMC.Key, iMC);
        }

        return iMC.Key;
      }
      finally {
        if (lockTaken == true) {
          System.Threading.Monitor.Exit(inst_tbl);
        }
      }

    }

    public static RegistryEntry[] FindEntries(string pCatalog, string pSchema) {

      bool lockTaken = false;
      SynchronizedTable<string, RegistryEntry> inst_tbl = null;
      try {

        System.Threading.Monitor.Enter(inst_tbl = entries, ref lockTaken);

        TypedList<RegistryEntry> rows = new TypedList<RegistryEntry>();

        // When StringUtil.yv reports true for pSchema the whole table is scanned; otherwise
        // pSchema is used as a key and looked up directly.
        if (true == StringUtil.yv(pSchema))
        {
          AttributeEnumerator it = entries.GetKeyList();
          while (it.UK())
          {
            RegistryEntry cInfo = entries.GetItem((String)it.UH());

            // A null catalog or schema matches every entry; otherwise the catalog must match Label
            // and the schema must match Key through StringUtil.Qn.
            if (pCatalog != null)
            {
              if (!StringUtil.Qn(pCatalog, cInfo.Label))
              {
                continue;
              }
            }

            if (pSchema != null)
            {
              if (!StringUtil.Qn(pSchema, cInfo.Key))
              {
                continue;
              }
            }

            // Copies are returned, so callers cannot change Enabled or Count on the registered
            // entry.
            rows.Add(cInfo.Clone());
          }
        }
        else
        {
          RegistryEntry cInfo;
          cInfo = FindByKey(pSchema);
          // In the direct lookup a null catalog accepts the entry, and an unknown key yields an
          // empty array.
          if ((cInfo != null) && ((pCatalog == null) || StringUtil.Qn(cInfo.Label, pCatalog)))
          {
            rows.Add(cInfo.Clone());
          }
        }

        return rows.ToArray();
      }
      finally {
        if (lockTaken == true) {
          System.Threading.Monitor.Exit(inst_tbl);
        }
      }
    }

    /// <summary>
    /// Test to see whether the connection has been opened.
    /// </summary>
    public static bool GetFlag(string pKey) {

      // A null key and a key not in the table both read as false.
      if (null == pKey) {
        return false;
      }
      bool lockTaken = false;
      SynchronizedTable<string, RegistryEntry> inst_tbl = null;
      try {

        System.Threading.Monitor.Enter(inst_tbl = entries, ref lockTaken);

        RegistryEntry iMC = FindByKey(pKey);
        if (iMC != null) {
          return iMC.Enabled;
        }
      }
      finally {
        if (lockTaken == true) {
          System.Threading.Monitor.Exit(inst_tbl);
        }
      }

      return false;
    }

    /// <summary>
    /// Sets whether the connection has been opened.
    /// </summary>
    public static void  SetFlag(string pKey, bool pValue) {

      if (null == pKey) {
        return;
      }

      bool lockTaken = false;
      SynchronizedTable<string, RegistryEntry> inst_tbl = null;
      try {

        System.Threading.Monitor.Enter(inst_tbl = entries, ref lockTaken);

        // An unknown key leaves the table unchanged and raises no error.
        RegistryEntry iMC = FindByKey(pKey);
        if (iMC != null) {
          iMC.Enabled= pValue;
          return;
        }
      }
      finally {
        if (lockTaken == true) {
          System.Threading.Monitor.Exit(inst_tbl);
        }
      }
    }

    /// <summary>
    /// Updates the count of active instances.
    /// </summary>
    /// <param name="pKey"></param>
    /// <param name="pLong"></param>
    public static void IncrementCount(string pKey, long pLong) {
      if (null == pKey) {
        return;
      }
      
      bool lockTaken = false;
      SynchronizedTable<string, RegistryEntry> inst_tbl = null;
      try {

        System.Threading.Monitor.Enter(inst_tbl = entries, ref lockTaken);

        RegistryEntry iMC = FindByKey(pKey);

        if (iMC != null) {
          // pLong may be negative to count down: a Count of 2 with pLong of -1 becomes 1.
          iMC.Count += pLong;
          return;
        }
      }
      finally {
        if (lockTaken == true) {
          System.Threading.Monitor.Exit(inst_tbl);
        }
      }
    }

    /// <summary>
    /// Remove connection from pool.
    /// </summary>
    /// <param name="pKey"></param>
    public static void Remove(string pKey) {

      bool lockTaken = false;
      SynchronizedTable<string, RegistryEntry> inst_tbl = null;
      try {

        System.Threading.Monitor.Enter(inst_tbl = entries, ref lockTaken);

        // Removing a key that is not present does nothing.
        if (entries.ContainsKey(pKey) == true) {
          // removing connection with key 
          entries.RemoveItem(pKey);
        }
      }
      finally {
        if (lockTaken == true) {
          System.Threading.Monitor.Exit(inst_tbl);
        }
      }
    
    }

    /// <summary>
    /// Returns the entry owned by the specified connection.
    /// </summary>
    /// <param name="pConn"></param>
    /// <returns></returns>
    public static RegistryEntry FindByOwner(StatementBase pConn) {
      // Takes no lock of its own, and GetOrAddKey calls it while holding the table lock; it
      // returns the first entry whose owner is the same object as pConn, or null.
      AttributeEnumerator it = entries.GetKeyList();

      while (it.UK() == true) {
        RegistryEntry cInfo = entries.GetItem((String)it.UH());
        if (pConn == cInfo.GetTarget()) {
          return cInfo;
        }
      }
      return null;
    }
    private static RegistryEntry FindByKey(string pKey) {

      bool lockTaken = false;
      SynchronizedTable<string, RegistryEntry> inst_tbl = null;
      try {

        // Re-entering is allowed because Monitor is reentrant, so GetFlag, SetFlag and
        // IncrementCount can call this while already holding the lock.
        System.Threading.Monitor.Enter(inst_tbl = entries, ref lockTaken);

        if (entries.ContainsKey(pKey) == true) {
          return entries.GetItem(pKey);
        }
        return null;
      }
      finally {
        if (lockTaken == true) {
          System.Threading.Monitor.Exit(inst_tbl);
        }
      }
    }
  }

  /// <summary>
  /// Holds one registered statement with its key, two names read from it, a DateTimeValue, an
  /// enabled flag and a counter. Key, the names and Source are fixed at creation; Enabled and Count
  /// are changed in place by EntryRegistry under its lock.
  /// </summary>
  internal class RegistryEntry {

    /// <summary>
    /// key
    /// </summary>
    public readonly string Key;

    /// <summary>
    /// Database Name.
    /// </summary>
    public readonly string Label;

    public readonly string Location;

    public readonly DateTimeValue Source;

    /// <summary>
    /// flag to see if internal connection has been opened,
    /// and thus should be removed when closing the last
    /// active connection.
    /// </summary>
    public bool Enabled;

    /// <summary>
    /// number of active connections instances.
    /// </summary>
    public long Count;

    // owner connection object.
    private readonly object owner;

    /// <summary>
    /// New entries take Label from pConn.k().t() and Location from pConn.F.g(), get a fresh GUID
    /// key, and start disabled with a count of zero.
    /// </summary>
    public RegistryEntry(StatementBase pConn, DateTimeValue pLocation) : this(pConn, pConn.k().t(), pConn.F.g(), NewKey(), pLocation, false, 0L ) {

    }

    /// <summary>
    /// Shared by the public constructor and Clone, which passes every stored value through so that
    /// the copy keeps the original key and owner.
    /// </summary>
    private RegistryEntry(object pConn, string inCat, string inSch, string pKey, DateTimeValue pLocation, bool pOpened, long pCount) {

      this.owner = pConn;
      Key = pKey;
      Source = pLocation;
      Enabled = pOpened;
      Count = pCount;
      Label = inCat;
      Location = inSch;
    }

    /// <summary>
    /// Owner reference.
    /// </summary>
    /// <returns></returns>
    public object GetTarget() {
      return owner;
    }


    public RegistryEntry Clone() {
      RegistryEntry rslt = new RegistryEntry(owner, Label, Location, Key, Source, Enabled, Count);
      return rslt;
    }

    /// <summary>
    /// A GUID string makes keys unique without consulting the table.
    /// </summary>
    private static string NewKey() {
      string rslt = System.Guid.NewGuid().ToString();
      return rslt;
    }
  }

}
