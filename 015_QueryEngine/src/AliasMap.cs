/*
 * Wraps a non-generic Hashtable with typed accessors that cast stored objects to TKey and TValue,
 * and builds a lock-guarded cache on top of it. AliasMap adds get, replace-and-return-old,
 * remove-and-return and key or value snapshot methods. IRecordLoader uses it with string keys made
 * from an element node's qualified and column names, so Find and Store callers work with nodes
 * rather than keys. Both cache methods take one static lock shared by every IRecordLoader
 * instance.
 */
using System;
using System.Collections;
using System.Threading;
using System.Security.Cryptography;
using System.Web;
using System.Collections.Generic;

namespace QueryEngine {
  internal class AliasMap<TKey,TValue> : Hashtable {
    public AliasMap() : base() {
    }
    public TValue Get(TKey a) {
      TValue c=(TValue)((TValue)base[a]);
      return c;
    }
    /// <summary>
    /// Returns the value that was under the key before the write, or default(TValue) when there was
    /// none, so callers can tell an insert from an overwrite.
    /// </summary>
    public TValue Replace(TKey a,TValue c) {
      object d=base[a];
      base[a]=c;
      TValue e=d != null ? (TValue)((TValue)d) : default(TValue);
      return e;
    }
    public TValue Remove(TKey a) {
      TValue c=(TValue)((TValue)base[a]);
      base.Remove(a);
      TValue d=c;
      return d;
    }
    public int GetCount() {
      int a=base.Count;
      return a;
    }
    /// <summary>
    /// The keys are copied into a new ArrayList, so the returned list does not follow later changes
    /// to the map.
    /// </summary>
    public IValueHolder GetKeyList() {
      IValueHolder a=new KeyList(new ArrayList(base.Keys));
      IValueHolder c=a;
      return c;
    }
    public ICollection<TKey> GetKeys() {
      List<TKey> a=new List<TKey>();
      foreach (object c in base.Keys) {
        a.Add((TKey)((TKey)c));
      }
      ICollection<TKey> d=a;
      return d;
    }
    public ICollection<TValue> GetValues() {
      List<TValue> a=new List<TValue>();
      foreach (object c in base.Values) {
        a.Add((TValue)((TValue)c));
      }
      ICollection<TValue> d=a;
      return d;
    }
    /// <summary>
    /// Copies the entries one by one into a new AliasMap, so the clone keeps the derived type and
    /// its typed accessors.
    /// </summary>
    public override object Clone() {
      AliasMap<TKey,TValue> a=new AliasMap<TKey,TValue>();
      IDictionaryEnumerator c=this.GetEnumerator();
      while (c.MoveNext()) {
        a.Add(c.Key,c.Value);
      }
      object d=a;
      return d;
    }
  }
  internal class IRecordLoader : AliasMap<string,CacheEntry2> {
    private static object cacheLock=new object();
    /// <summary>
    /// Lower-cases the key, so lookups ignore case: qualified name Sales.Orders with column Total
    /// gives sales.orders-&gt;total.
    /// </summary>
    private static string GetCacheKey(IElementNode a) {
      string c=a.GetQualifiedName() + "->" + a.GetColumnName();
      string d=c.ToLower();
      return d;
    }
    public CacheEntry2 Find(IElementNode a) {
      if (a == null) {
        return null;
      }
      string c=IRecordLoader.GetCacheKey(a);
      bool d=false;
      CacheEntry2 e;
      try {
        // Passing the ref flag to Monitor.Enter lets the finally block release the lock only if it
        // was actually taken.
        Monitor.Enter(IRecordLoader.cacheLock,ref d);
        e=this.ContainsKey(c) ? (CacheEntry2)((CacheEntry2)this.Get(c)) : null;
      }
      finally {
        if (d) Monitor.Exit(IRecordLoader.cacheLock);
      }
      return e;
    }
    public void Store(IElementNode a,CacheEntry2 c) {
      if (a == null) {
        return;
      }
      string d=IRecordLoader.GetCacheKey(a);
      bool e=false;
      try {
        Monitor.Enter(IRecordLoader.cacheLock,ref e);
        this.Replace(d,c);
      }
      finally {
        if (e) Monitor.Exit(IRecordLoader.cacheLock);
      }
    }
    public bool HasEntries() {
      bool a=this.GetCount() > 0;
      return a;
    }
  }
}
