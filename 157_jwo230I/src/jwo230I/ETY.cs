/*
 * Caches one catalog's schemas as ETv entries keyed by ETf.M of the schema name, along with the
 * catalog's EzE and a fill state d; it mirrors ETD one level down. p stores either a schema itself
 * or a deeper value, creating the ETv on first use. R reads back and returns null when d or a
 * schema entry cannot answer. The three-argument X invalidates, while J and the two-argument X
 * mark table or procedure states through SetState. The loops iterate GetSchemas, a snapshot taken
 * under the map's lock, instead of the live map.
 */
using System;
using System.Collections;
namespace jwo230I
{
  sealed internal class ETY
  {
    
    // Fields

    public ETE d;
    private ETw options;
    private EzE catalog;
    /// <summary>
    /// Removals replace this field with a copy rather than editing the map, so a snapshot already
    /// taken keeps the old map.
    /// </summary>
    private SyncOrderedMap schemas;

    // Constructors

    public ETY(EzE catalog, ETw options)
    {
      this.catalog = catalog;
      this.options = options;
      this.d = ETE.Empty;
      this.schemas = new SyncOrderedMap();
    }

    // Methods

    public EzE W()
    {
      EzE catalogSchema = this.catalog;
      return catalogSchema;
    }

    public void X(ETI feature, string schema, string name)
    {
      string key;
      SyncOrderedMap copy;
      ETv entry;
      if (feature == ETI.Schema)
      {
        // A null schema drops all schemas and resets d to Empty. A named schema is removed only if
        // it is cached, which sets d to Partial.
        if (schema == null)
        {
          schemas = new SyncOrderedMap();
          this.d = ETE.Empty;
        }
        else
        {
          key = ETf.M(schema);
          if (schemas.b(key))
          {
            copy = schemas.n();
            copy.H(key);
            schemas = copy;
            this.d = ETE.Partial;
          }
        }
      }
      else
      {
        // Other features go to the ETv entries: every cached schema when schema is null, otherwise
        // only the named one.
        if (schema == null)
        {
          Dfl<ETv> enumerator = GetSchemas().I();
          try
          {
            while (enumerator.MoveNext())
            {
              entry = enumerator.Current;
              entry.M(feature, name);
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
          // k returns null for an uncached schema, so invalidating one that is not cached is ignored.
          entry = k(schema);
          if (entry != null)
          {
            entry.M(feature, name);
          }
        }
      }
    }

    public ETv k(string schema)
    {
      ETv entry = null;
      string key = ETf.M(schema);
      if (this.schemas.b(key))
      {
        entry = (ETv)this.schemas.n(key);
      }
      return entry;
    }

    private Egx<ETv> GetSchemas()
    {
      SyncOrderedMap lockObject = null;
      bool lockTaken = false;
      Egx<ETv> collection = new Egx<ETv>();
      try
      {
        // lockObject keeps the instance that was locked, so Exit releases that instance even if
        // schemas is replaced meanwhile.
        System.Threading.Monitor.Enter(lockObject = this.schemas, ref lockTaken);
        IDictionaryEnumerator enumerator = this.schemas.b();
        while (enumerator.MoveNext())
        {
          collection.Add((ETv)enumerator.Value);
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

    /// <summary>
    /// Sets the table state for the given types in one schema, or in every cached schema when
    /// schema is null.
    /// </summary>
    public void J(string schema, string[] types, ETE state)
    {
      this.SetState(ETI.Table, state, schema, types);
    }

    public void X(string schema, ETE state)
    {
      this.SetState(ETI.Procedure, state, schema, null);
    }

    public void p(ETI feature, string schema, string name, object value)
    {
      string key;
      ETv entry;
      if (feature == ETI.Schema)
      {
        // For the schema feature the key comes from name, not from schema. The value must be an
        // fIf, which is wrapped in a new ETv.
        key = ETf.M(name);
        if (this.schemas.b(key))
        {
          this.schemas.H(key);
          this.schemas.y(key, new ETv((fIf)value, this.options));
        }
        else
        {
          this.schemas.y(key, new ETv((fIf)value, this.options));
        }
      }
      else
      {
        key = ETf.M(schema);
        if (this.schemas.b(key))
        {
          entry = (ETv)this.schemas.n(key);
          entry.U(feature, name, value);
        }
        else
        {
          // A deeper value for an uncached schema creates the entry with an fIf built from this
          // catalog's D() (null when there is no catalog) and the schema name.
          entry = new ETv(new fIf(this.catalog == null ? null : this.catalog.D(), schema, null), this.options);
          entry.U(feature, name, value);
          this.schemas.y(key, entry);
        }
      }
    }

    public Egx<object> R(ETI feature, string schema, string name, string[] types)
    {
      Egx<ETv> entries = new Egx<ETv>();
      ETv entry;
      Egx<object> objects;
      if (schema == null)
      {
        entries.O(GetSchemas());
      }
      else
      {
        entry = k(schema);
        if (entry != null)
        {
          entries.Add(entry);
        }
      }
      if (feature == ETI.Schema)
      {
        // Same rules as in ETD: a full listing needs d Complete, and a named miss gives null
        // unless d is Complete, in which case an empty list is returned.
        if (schema == null && d != ETE.Complete)
        {
          return null;
        }
        else if (entries.cE() == 0 && d != ETE.Complete)
        {
          return null;
        }
        objects = new Egx<object>();
        Dfl<ETv> enumerator1 = entries.I();
        try
        {
          while (enumerator1.MoveNext())
          {
            entry = enumerator1.Current;
            objects.Add(entry.p());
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
      // With options.t Complete, table lookups bypass these checks. Unlike ETD, an empty set of
      // schemas is still answered with an empty list here when d is Complete.
      if (!(this.options.t == ETE.Complete && feature == ETI.Table))
      {
        if (schema == null && d != ETE.Complete)
        {
          return null;
        }
        else if (entries.cE() == 0 && d != ETE.Complete)
        {
          return null;
        }
      }
      objects = new Egx<object>();
      Dfl<ETv> enumerator2 = entries.I();
      try
      {
        while (enumerator2.MoveNext())
        {
          entry = enumerator2.Current;
          Egx<object> items = entry.f(feature, name, types);
          // A null from any schema makes the whole answer null.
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

    private void SetState(ETI feature, ETE state, string schema, string[] types)
    {
      ETv entry;
      if (schema == null)
      {
        Dfl<ETv> enumerator = GetSchemas().I();
        try
        {
          while (enumerator.MoveNext())
          {
            entry = enumerator.Current;
            entry.y(feature, state, types);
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
        // An uncached schema is skipped, so no state is recorded for it.
        entry = k(schema);
        if (entry != null)
        {
          entry.y(feature, state, types);
        }
      }
    }
  }
}
