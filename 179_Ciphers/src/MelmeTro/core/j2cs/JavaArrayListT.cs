/*
 * Wraps a List<T> behind both the generic and non-generic list interfaces, adding index-first Add,
 * Get, Set, Size and AddAll methods that delegate to the wrapped list. The implicit conversions to
 * and from List<T> go through SetBaseList and GetBaseList and share the same list rather than
 * copying it, so changes made through either view show in the other. Enumeration uses
 * JavaArrayListEnum<T>, which walks the wrapper by index and caches the current element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;

using System.Security.Permissions;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace MelmeTro.core.j2cs
{
  public class JavaArrayList<T> : IList<T>, ICollection<T>, IEnumerable<T>, IList, ICollection,  IEnumerable
  {
    /// <summary>
    /// The single backing store that every member delegates to; SetBaseList can replace it with a
    /// list the caller still holds.
    /// </summary>
    List<T> items;

    #region  Constructor
    public JavaArrayList()
    {
      items = new List<T>();
    }
    public JavaArrayList(int capacity)
    {
      items = new List<T>(capacity);
    }
    #endregion

    #region  Implicit Operator
    public static implicit operator JavaArrayList<T>(List<T> x)
    {
      // A null List<T> converts to null rather than to an empty wrapper.
      if (x == null)
        return null;
      JavaArrayList<T> ret = new JavaArrayList<T>();
      ret.SetBaseList(x);
      return ret;
    }
    public static implicit operator List<T>(JavaArrayList<T> x)
    {
      // There is no null check in this direction, so converting a null wrapper throws
      // NullReferenceException.
      return x.GetBaseList();
    }

    #endregion

    #region  Wrapper
    // Capacity
    public void SetCapacity(int capacity)
    {
      items.Capacity = capacity;
    }
    //Add
    public void Add(T arg)
    {
      items.Add(arg);
    }
    //Add By Index
    public void Add(int i,T arg)
    {
      // List.Insert shifts later elements right; index may equal Size to append, and anything
      // beyond that throws ArgumentOutOfRangeException.
      items.Insert(i , arg);
    }
    //AddAll
    public void AddAll(ICollection<T> collection)
    {
      // Appends in the collection's enumeration order; List.AddRange throws ArgumentNullException
      // for a null collection.
      items.AddRange(collection);
    }
    //Get
    public T Get(int i)
    {
      return items[i];
    }
    //Set
    public void Set(int i, T arg)
    {
      items[i] = arg;
    }
    #endregion

    #region  Collection implementation

    // Non-generic IEnumerable interface (required from IEnumerable<T> impl.)
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    // Generic IEnumerable<T> interface, must return object of type JavaArrayListEnum<T>
    System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    // this method is the real GetEnumerator, which should be used internally
    public JavaArrayListEnum<T> GetEnumerator()
    {
      // A fresh enumerator per call, so each foreach starts before the first element.
      return new JavaArrayListEnum<T>(this);
    }
    #endregion


    #region Internal functions
    public void SetBaseList(List<T> mydata)
    {
      // Takes the reference without copying, so later changes to mydata show through this wrapper.
      this.items = mydata;
    }
    public List<T> GetBaseList()
    {
      return this.items;
    }

    #endregion

    #region Collection<T> interface

    public T this[int index]
    {
      get
      {
        return this.items[index];
      }
      set
      {
        this.items[index] = value;
      }
    }
    public int Size()
    {
      return items.Count;
    }

    public T[] ToArray()
    {
      return this.ToArray(typeof(T));
    }

    /// <summary>
    /// The type argument is ignored; the result is always a new T[] sized to the current count and
    /// filled by Get in index order.
    /// </summary>
    public T[] ToArray(Type type)
    {
      T[] retVal = new T[this.Size()];
      for (int i = 0; i < this.Size(); i++)
        retVal[i] = this.Get(i);
      return retVal;
    }

    public bool Contains(T item)
    {
       return items.Contains(item);
    }

    public virtual void Clear()
    {
      this.items.Clear();
    }

    public int IndexOf(T item)
    {
      return items.IndexOf(item);
    }

    public int Count
    {
      // Count and Size both read items.Count, so they always agree.
      get { return this.Size(); }
    }

    public void RemoveAt(int index)
    {
      items.RemoveAt(index);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
      items.CopyTo(array, arrayIndex);
    }

    #endregion

    #region IList
    Boolean IList.IsReadOnly
    {
      get
      {
        // The explicit non-generic members cast to IList so object-typed calls get List<T>'s own
        // type checks; e.g. adding a value not assignable to T throws ArgumentException.
        return ((IList)items).IsReadOnly;
      }
    }
    Boolean IList.IsFixedSize
    {
      get
      {
        return ((IList)items).IsFixedSize;
      }
    }
    Object IList.this[int index]
    {
      get
      {
        return ((IList)items)[index];
      }
      set
      {
        ((IList)items)[index] = value;
      }
    }
    void IList.Remove(Object item)
    {
      ((IList)items).Remove(item);
    }

    void IList.Insert(int index, Object item)
    {
      ((IList)items).Insert(index, item);
    }

    int IList.IndexOf(Object item)
    {
      return ((IList)items).IndexOf(item);
    }

    Boolean IList.Contains(Object item)
    {
      return ((IList)items).Contains(item);
    }

    int IList.Add(Object item)
    {
      // Returns the index the item was appended at, as IList.Add requires.
      return ((IList)items).Add(item);
    }
    #endregion

    #region ICollections
    void ICollection.CopyTo(Array array, int index)
    {
      ((ICollection)items).CopyTo(array, index);
    }

    Boolean ICollection.IsSynchronized
    {
      get
      {
        return ((ICollection)items).IsSynchronized;
      }
    }
    Object ICollection.SyncRoot
    {
      get
      {
        return ((ICollection)items).SyncRoot;
      }
    }
    #endregion
    #region Generic IList<T> interface

    Boolean ICollection<T>.IsReadOnly
    {
      get
      {
        return ((ICollection<T>)items).IsReadOnly;
      }
    }

    public void Insert(int index, T item)
    {
      items.Insert(index, item);
    }

    public Boolean Remove(T item)
    {
      return items.Remove(item);
    }

    #endregion

    #region Additional Functions
    public void Sort(Comparison<T> comparison)
    {
      // List.Sort is not stable, unlike InsertionSort on the non-generic list, so equal elements
      // may change order.
      items.Sort(comparison);
    }
    #endregion
  }







  /// <summary>
  /// Enumerates by index over the live wrapper rather than a snapshot, so items added or removed
  /// during a loop change what MoveNext sees; no such change is detected.
  /// </summary>
  public class JavaArrayListEnum<T> : System.Collections.Generic.IEnumerator<T>, IDisposable, System.Collections.IEnumerator
  {
      JavaArrayList<T> item;
      int index;
      /// <summary>
      /// Cached element at index, returned by Current; it is default(T) before the first MoveNext
      /// and keeps the last element after the end.
      /// </summary>
      T tlength;

      public JavaArrayListEnum(JavaArrayList<T> item)
      {
          this.item = item;
          this.index = -1;  // setting to -1 means that MoveNext has not yet be called
          this.tlength = default(T);
      }
      public Boolean MoveNext()
      {
          // Pre-increments from -1, so the first call reads index 0 and an empty list returns
          // false at once; past the end, index keeps growing on each call.
          if (++this.index >= item.Size())
              return false;
          this.tlength = item[index];
          return true;
      }

      public void Reset()
      {
          // Only rewinds the index; Current keeps returning the previously read element until the
          // next MoveNext.
          this.index = -1;
      }

      void IDisposable.Dispose()
      {
      }
      // Current - Generic and Non-Generic
      public T Current
      {
          get
          {
              return tlength;
          }
      }
      object System.Collections.IEnumerator.Current
      {
          get
          {
              return Current;
          }
      }

  }
}
