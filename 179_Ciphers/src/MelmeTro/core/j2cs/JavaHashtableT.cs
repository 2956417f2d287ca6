/*
 * Derives from Hashtable and adds typed Get, Put and Remove that cast stored values to Tv, plus
 * helpers returning the keys as an enumeration or as typed collections. Put and Remove return the
 * previous value, and Clone builds a new table by re-putting every entry.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace MelmeTro.core.j2cs
{
  public class JavaHashtable<Tk, Tv> : Hashtable
  {

    public JavaHashtable() : base()
    {
    }

    public JavaHashtable(IEqualityComparer comparer)
      : base(comparer)
    {
    }

    public JavaHashtable(Hashtable h, IEqualityComparer comparer)
      : base(h, comparer)
    {
    }

    public Tv Get(Tk key)
    {
      // A missing key gives null from the indexer; the cast passes null through for reference
      // types but throws for a value-type Tv.
      Tv ret = (Tv) this[key];
      return ret;
    }

    public Tv Put(Tk key, Tv val)
    {
      Tv ret = default(Tv);
      Object oval = this[key];
      this[key] = val;
      // Checking for null before casting makes a missing key return default(Tv), e.g. 0 for int,
      // instead of throwing.
      if (oval != null)
        ret = (Tv) oval;
      return ret;
    }

    public Tv Remove(Tk key)
    {
      Tv ret;
      // Reads the value before removing it, with the same null cast behaviour as Get.
      ret = (Tv) this[key];
      base.Remove(key);
      return ret;
    }

    public int Size()
    {
      return this.Count;
    }

    public ICollection BaseKeys()
    {
      return (ICollection) base.Keys;
    }

    public JavaEnumeration Keys()
    {
      // Copies the keys into a new ArrayList, so later changes to the table don't affect that
      // list.
      return new JavaVectorEnumeration(new ArrayList(base.Keys)) as JavaEnumeration;
    }

    public ICollection<Tk> TKeys()
    {
      List<Tk> ret = new List<Tk>();
      foreach (Tk k in base.Keys)
      {
        ret.Add(k);
      }
      return ret as ICollection<Tk>;
    }

    public ICollection<Tv> TValues()
    {
      List<Tv> ret = new List<Tv>();
      foreach (Tv k in Values)
      {
        ret.Add(k);
      }
      return ret as ICollection<Tv>;
    }

    public override Object Clone()
    {
      // The copy uses the default comparer, not any comparer given to a constructor, and holds the
      // same key and value objects.
      JavaHashtable<Tk, Tv> ret = new JavaHashtable<Tk, Tv>();
      System.Collections.IDictionaryEnumerator i = ((IDictionary)this).GetEnumerator();
      while (i.MoveNext())
      {
        ret.Put((Tk)i.Key, (Tv)i.Value);
      }
      return ret as Object;
    }
  }
}
