/*
 * Caches the objects of one table type, keyed by ETf.M of their names, with a fill state s. U
 * stores or replaces a value, H reads one value or all of them, and a invalidates one name or the
 * whole set.
 */
using System.Collections;
namespace jwo230I
{
  sealed internal class ETT
  {
    
    // Fields

    public ETE s;
    private string name;
    private ETw options;
    private SyncOrderedMap collection;

    // Constructors

    public ETT(string name, ETw options)
    {
      this.name = name;
      this.collection = new SyncOrderedMap();
      this.options = options;
      this.s = ETE.Empty;
    }

    // Methods

    public void U(string name, object value)
    {
      string key = ETf.M(name);
      SyncOrderedMap querySchema = this.collection;
      lock (querySchema)
      {
        if (querySchema.b(key))
        {
          // An existing key must be removed before Add, which throws on duplicates.
          querySchema.H(key);
          querySchema.y(key, value);
        }
        else
        {
          querySchema.y(key, value);
        }
      }
    }

    public Egx<object> H(string name)
    {
      Egx<object> collection = new Egx<object>();
      SyncOrderedMap querySchema = null;
      bool lockTaken = false;
      if (name == null)
      {
        try
        {
          // A full listing copies every value while holding the map's lock.
          System.Threading.Monitor.Enter(querySchema = this.collection, ref lockTaken);
          IDictionaryEnumerator enumerator = this.collection.b();
          while (enumerator.MoveNext())
          {
            collection.Add(enumerator.Value);
          }
        }
        finally
        {
          if (lockTaken)
          {
            System.Threading.Monitor.Exit(querySchema);
          }
        }
      }
      else
      {
        string key = ETf.M(name);
        if (this.collection.b(key))
        {
          collection.Add(this.collection.n(key));
        }
      }
      // Null means the cache cannot answer. A full listing needs s Complete, and a named miss is
      // null unless s is Complete, in which case an empty list is returned.
      if (name == null && s != ETE.Complete)
      {
        return null;
      }
      else if (collection.cE() == 0 && s != ETE.Complete)
      {
        return null;
      }
      else
      {
        return collection;
      }
    }

    public void a(string others)
    {
      string key;
      SyncOrderedMap querySchema;
      if (others == null)
      {
        // Clearing everything resets s to Empty. Removing one name works on a copy and sets s to
        // Partial, even if the name was not cached.
        collection = new SyncOrderedMap();
        s = ETE.Empty;
      }
      else
      {
        key = ETf.M(others);
        querySchema = collection.n();
        querySchema.H(key);
        collection = querySchema;
        s = ETE.Partial;
      }
    }
  }
}
