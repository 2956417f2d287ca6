using System;
using System.Collections;
using System.Collections.Specialized;
namespace jwo230I
{
  /// <summary>
  /// OrderedDictionary wrapper. Single operations lock the wrapper itself, and removers
  /// replace the whole SyncOrderedMap instead of mutating one being enumerated.
  /// </summary>
  sealed internal class SyncOrderedMap
  {
    
    // Fields

    private OrderedDictionary collection;

    // Constructors

    public SyncOrderedMap()
    {
      collection = new OrderedDictionary();
    }

    public SyncOrderedMap(OrderedDictionary collection)
    {
      this.collection = collection;
    }

    // Methods

    public bool b(object key)
    {
      bool lockTaken = false;
      bool flag;
      try
      {
        System.Threading.Monitor.Enter(this, ref lockTaken);
        flag = this.collection.Contains(key);
      }
      finally
      {
        if (lockTaken)
        {
          System.Threading.Monitor.Exit(this);
        }
      }
      return flag;
    }

    public object n(string key)
    {
      bool lockTaken = false;
      object obj;
      try
      {
        System.Threading.Monitor.Enter(this, ref lockTaken);
        obj = this.collection[key];
      }
      finally
      {
        if (lockTaken)
        {
          System.Threading.Monitor.Exit(this);
        }
      }
      return obj;
    }

    public void y(object key, object value)
    {
      bool lockTaken = false;
      try
      {
        System.Threading.Monitor.Enter(this, ref lockTaken);
        // Add throws on a duplicate key, which is why callers remove an existing key first.
        this.collection.Add(key, value);
      }
      finally
      {
        if (lockTaken)
        {
          System.Threading.Monitor.Exit(this);
        }
      }
    }

    public void H(object key)
    {
      bool lockTaken = false;
      try
      {
        System.Threading.Monitor.Enter(this, ref lockTaken);
        this.collection.Remove(key);
      }
      finally
      {
        if (lockTaken)
        {
          System.Threading.Monitor.Exit(this);
        }
      }
    }

    /// <summary>
    /// Returns an unlocked enumerator. Callers must hold a lock on this SyncOrderedMap while iterating,
    /// the same lock that the other methods take.
    /// </summary>
    public IDictionaryEnumerator b()
    {
      return this.collection.GetEnumerator();
    }

    /// <summary>
    /// Shallow copy that keeps insertion order. Values are shared, not cloned, and the copy is
    /// taken under the lock.
    /// </summary>
    public SyncOrderedMap n()
    {
      lock (this)
      {
        OrderedDictionary collection = new OrderedDictionary(this.collection.Count);
        IDictionaryEnumerator enumerator = this.collection.GetEnumerator();
        while (enumerator.MoveNext())
        {
          collection.Add(enumerator.Key, enumerator.Value);
        }
        return new SyncOrderedMap(collection);
      }
    }
  }
}
