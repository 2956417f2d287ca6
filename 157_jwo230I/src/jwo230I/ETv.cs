/*
 * Caches one schema's contents: procedures in a map with their own state, and tables split across
 * ETT caches, one per table type. The table types come from the shared options when the entry is
 * built and are keyed by the uppercased type name, so later lookups uppercase their input. M
 * invalidates, y sets states without ever downgrading Complete, U stores, and f reads through
 * GetProcedures or GetTables. f answers features other than table and procedure with null.
 */
using System;
using System.Collections;
namespace jwo230I
{
  sealed internal class ETv
  {
    
    // Fields

    private ETE procedureState;
    private fIf schema;
    private ETw options;
    private SyncOrderedMap procedures;
    private SyncOrderedMap tableTypes;

    // Constructors

    internal ETv(fIf schema, ETw options)
    {
      this.schema = schema;
      this.options = options;
      this.procedureState = ETE.Empty;
      this.procedures = new SyncOrderedMap();
      this.tableTypes = new SyncOrderedMap();
      Egl typeNames = this.options.s;
      // Names from co() and cB() share one map, and OrderedDictionary.Add throws if two names are
      // equal once uppercased.
      string[] names = typeNames.co();
      for (int i = 0; i < names.Length; i++)
      {
        this.tableTypes.y(names[i].ToUpper(), new ETT(names[i], this.options));
      }
      names = typeNames.cB();
      for (int i = 0; i < names.Length; i++)
      {
        this.tableTypes.y(names[i].ToUpper(), new ETT(names[i], this.options));
      }
    }

    // Methods

    private static Egx<object> Select(ETE state, string name, SyncOrderedMap items)
    {
      SyncOrderedMap lockObject = null;
      Egx<object> collection = new Egx<object>();
      // Same rule as ETT.H: a null name lists everything under the map's lock and needs state
      // Complete, and a named miss is null unless state is Complete.
      if (name == null)
      {
        bool lockTaken = false;
        try
        {
          System.Threading.Monitor.Enter(lockObject = items, ref lockTaken);
          IDictionaryEnumerator enumerator = items.b();
          while (enumerator.MoveNext())
          {
            collection.Add(enumerator.Value);
          }
        }
        finally
        {
          if (lockTaken)
          {
            System.Threading.Monitor.Exit(lockObject);
          }
        }
      }
      else
      {
        string key = ETf.M(name);
        if (items.b(key))
        {
          collection.Add(items.n(key));
        }
      }
      if (name == null && state != ETE.Complete)
      {
        return null;
      }
      else if (collection.cE() == 0 && state != ETE.Complete)
      {
        return null;
      }
      else
      {
        return collection;
      }
    }

    public fIf p()
    {
      fIf schemaInfo = this.schema;
      return schemaInfo;
    }

    public void M(ETI feature, string name)
    {
      ETT tableType;
      string key;
      SyncOrderedMap copy;
      if (feature == ETI.Table)
      {
        // Table and view invalidation reach only the "TABLE" and "VIEW" caches and do nothing if
        // those types were not configured. A null name clears that type's whole cache.
        if (tableTypes.b("TABLE"))
        {
          tableType = (ETT)tableTypes.n("TABLE");
          tableType.a(name);
        }
      }
      else if (feature == ETI.View)
      {
        if (tableTypes.b("VIEW"))
        {
          tableType = (ETT)tableTypes.n("VIEW");
          tableType.a(name);
        }
      }
      else if (feature == ETI.Procedure)
      {
        // A named procedure is removed from a copy that replaces the map, leaving the state
        // Partial. A null name clears all procedures and sets the state to Empty.
        if (name != null)
        {
          key = ETf.M(name);
          copy = procedures.n();
          copy.H(key);
          procedures = copy;
          procedureState = ETE.Partial;
        }
        else
        {
          procedures = new SyncOrderedMap();
          procedureState = ETE.Empty;
        }
      }
    }

    public void y(ETI feature, ETE state, string[] types)
    {
      ETT tableType;
      if (feature == ETI.Table)
      {
        Dfl<ETT> enumerator = this.GetTableTypes(types).I();
        try
        {
          while (enumerator.MoveNext())
          {
            tableType = enumerator.Current;
            // A Complete state is never overwritten, so marking Partial or Empty after a full load
            // has no effect. Example: with TABLE Complete and VIEW Empty, setting both to Partial
            // leaves TABLE Complete and VIEW Partial.
            if (tableType.s != ETE.Complete)
            {
              tableType.s = state;
            }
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
      else if (feature == ETI.Procedure)
      {
        if (procedureState != ETE.Complete)
        {
          procedureState = state;
        }
      }
    }

    public void U(ETI feature, string name, object value)
    {
      ETT tableType;
      string type, key;
      if (feature == ETI.Table)
      {
        tableType = null;
        // The type is read from the fIq value. A null type counts as TABLE, and other types are
        // uppercased to match the keys.
        type = ((fIq)value).I();
        if (type == null)
        {
          type = "TABLE";
        }
        else
        {
          type = type.ToUpper();
        }
        if (tableTypes.b(type))
        {
          tableType = (ETT)tableTypes.n(type);
        }
        else
        {
          // A type not configured at construction cannot be stored and throws ArgumentException.
          throw new ArgumentException("The table type '" + type + "' is not supported!");
        }
        tableType.U(name, value);
      }
      else if (feature == ETI.Procedure)
      {
        key = ETf.M(name);
        // The procedures map is locked so that the remove and re-add happen together on that
        // instance.
        SyncOrderedMap locked = procedures;
        lock (locked)
        {
          if (locked.b(key))
          {
            locked.H(key);
            locked.y(key, value);
          }
          else
          {
            locked.y(key, value);
          }
        }
      }
    }

    public Egx<object> f(ETI feature, string name, string[] types)
    {
      Egx<object> collection;
      if (feature == ETI.Procedure)
      {
        collection = GetProcedures(name);
      }
      else if (feature == ETI.Table)
      {
        collection = GetTables(name, types);
      }
      else
      {
        // Other features return null, which R reads as a cache miss and turns into a null result.
        collection = null;
      }
      return collection;
    }

    private Egx<ETT> GetTableTypes(string[] types)
    {
      SyncOrderedMap lockObject = null;
      Egx<ETT> collection = new Egx<ETT>();
      // A null array, or one whose first element is null, means all types. Otherwise each named
      // type is uppercased, and unknown types are skipped.
      if (types == null || types[0] == null)
      {
        bool lockTaken = false;
        try
        {
          System.Threading.Monitor.Enter(lockObject = tableTypes, ref lockTaken);
          IDictionaryEnumerator enumerator = tableTypes.b();
          while (enumerator.MoveNext())
          {
            collection.Add((ETT)enumerator.Value);
          }
        }
        finally
        {
          if (lockTaken)
          {
            System.Threading.Monitor.Exit(lockObject);
          }
        }
      }
      else
      {
        for (int i = 0; i < types.Length; i++)
        {
          string key = types[i].ToUpper();
          if (tableTypes.b(key))
          {
            collection.Add((ETT)tableTypes.n(key));
          }
        }
      }
      return collection;
    }

    private Egx<object> GetProcedures(string name)
    {
      Egx<object> collection = Select(procedureState, name, procedures);
      return collection;
    }

    private Egx<object> GetTables(string name, string[] types)
    {
      SyncOrderedMap lockObject = null;
      Egx<object> collection = new Egx<object>();
      Egx<string> keys = new Egx<string>();
      // As in GetTableTypes, a types array starting with a null element is treated as all
      // types.
      if (types == null || (types.Length > 0 && types[0] == null))
      {
        bool lockTaken = false;
        try
        {
          System.Threading.Monitor.Enter(lockObject = tableTypes, ref lockTaken);
          IDictionaryEnumerator enumerator = tableTypes.b();
          while (enumerator.MoveNext())
          {
            keys.Add((string)enumerator.Key);
          }
        }
        finally
        {
          if (lockTaken)
          {
            System.Threading.Monitor.Exit(lockObject);
          }
        }
      }
      else
      {
        for (int i = 0; i < types.Length; i++)
        {
          keys.Add(types[i].ToUpper());
        }
      }
      // Every configured type asked for must answer, and a null from any ETT makes the whole
      // result null; unconfigured types add nothing. Example: types {"table","view"} with a null
      // name, TABLE Complete and VIEW Partial, gives null because VIEW cannot list everything.
      for (int i = 0; i < keys.cE(); i++)
      {
        string key = keys.vw(i);
        if (tableTypes.b(key))
        {
          ETT tableType = (ETT)tableTypes.n(key);
          Egx<object> items = tableType.H(name);
          if (items == null)
          {
            return null;
          }
          collection.O(items);
        }
      }
      return collection;
    }
  }
}
