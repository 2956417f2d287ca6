/*
 * Wraps a List<Caa> and exposes it through the generic and non-generic list interfaces, forwarding
 * each member to the inner list. Several helpers duplicate standard members: lO, m, N, U and WM
 * match the indexer, Insert, RemoveAt and Count. Enumeration for both interfaces goes through x,
 * which builds an IIx over this wrapper. Clone gives a one-level copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace ljo230d {
 public class Car<Caa>  : System.Collections.Generic.IList<Caa>, System.Collections.Generic.ICollection<Caa>, System.Collections.Generic.IEnumerable<Caa>, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable, ICloneable {
  private List<Caa> items;
  public Car() {
   items=new List<Caa>();
  }
  public Car(int capacity) {
   items=new List<Caa>(capacity);
  }
  public Car(IEnumerable<Caa> source) {
   items=new List<Caa>(source);
  }
  /// <summary>
  /// A null List converts to null; any other list is wrapped as is, not copied.
  /// </summary>
  public static implicit operator Car<Caa>(List<Caa> list) {
   Car<Caa> result;
   if (list==null) {
    result=null;
   } else {
    Car<Caa> wrapper;
    wrapper=new Car<Caa>();
    wrapper.w(list);
    result=wrapper;
   }
   return result;
  }
  /// <summary>
  /// Returns the wrapper's own inner list, so changes through either side show in both.
  /// </summary>
  public static implicit operator List<Caa>(Car<Caa> list) {
   List<Caa> result;
   result=list.J();
   return result;
  }
  /// <summary>
  /// List&lt;T&gt;.Capacity throws ArgumentOutOfRangeException when set below the current count.
  /// </summary>
  public void V(int capacity) {
   items.Capacity=capacity;
  }
  public virtual void Add(Caa item) {
   items.Add(item);
  }
  public void N(int index,Caa item) {
   items.Insert(index,item);
  }
  public void e(ICollection<Caa> source) {
   items.AddRange(source);
  }
  public Caa lO(int index) {
   Caa item;
   item=this[index];
   return item;
  }
  public void m(int index,Caa item) {
   this[index]=item;
  }
  IEnumerator IEnumerable.GetEnumerator() {
   IEnumerator enumerator;
   enumerator=x();
   return enumerator;
  }
  System.Collections.Generic.IEnumerator<Caa>  System.Collections.Generic.IEnumerable<Caa> .GetEnumerator() {
   System.Collections.Generic.IEnumerator<Caa> enumerator;
   enumerator=x();
   return enumerator;
  }
  public IIx<Caa> x() {
   IIx<Caa> enumerator;
   enumerator=new IIx<Caa>(this);
   return enumerator;
  }
  /// <summary>
  /// Replaces the inner list with the given one without copying; later changes to either are seen
  /// by both.
  /// </summary>
  public void w(List<Caa> list) {
   items=list;
  }
  public List<Caa> J() {
   List<Caa> list;
   list=items;
   return list;
  }
  public Caa this[int index] {
   get {
    Caa item;
    item=items[index];
    return item;
   }
   set {
    items[index]=value;
   }
  }
  public int WM() {
   int count;
   count=items.Count;
   return count;
  }
  /// <summary>
  /// Copies the items into a new array in list order; an empty list gives an empty array.
  /// </summary>
  public Caa[] o() {
   Caa[] result;
   result=g(typeof(Caa));
   return result;
  }
  public Caa[] g(System.Type type) {
   Caa[] result;
   result=new Caa[WM()];
   for (int index=0; index<WM(); index++) {
    result[index]=lO(index);
   }
   return result;
  }
  public bool Contains(Caa item) {
   bool result;
   result=items.Contains(item);
   return result;
  }
  public virtual void Clear() {
   items.Clear();
  }
  public int IndexOf(Caa item) {
   int result;
   result=items.IndexOf(item);
   return result;
  }
  public int Count {
   get {
    int count;
    count=WM();
    return count;
   }
  }
  public void RemoveAt(int index) {
   items.RemoveAt(index);
  }
  public void CopyTo(Caa[] array,int index) {
   items.CopyTo(array,index);
  }
  /// <summary>
  /// Non-generic members act on the inner list's IList view. There, List&lt;T&gt; throws
  /// ArgumentException when Add, Insert or the indexer setter gets a value that is not a Caa.
  /// </summary>
  bool System.Collections.IList.IsReadOnly {
   get {
    bool result;
    result=((System.Collections.IList)items).IsReadOnly;
    return result;
   }
  }
  bool System.Collections.IList.IsFixedSize {
   get {
    bool result;
    result=((System.Collections.IList)items).IsFixedSize;
    return result;
   }
  }
  Object System.Collections.IList.this[int index] {
   get {
    Object item;
    item=((System.Collections.IList)items)[index];
    return item;
   }
   set {
    ((System.Collections.IList)items)[index]=value;
   }
  }
  void System.Collections.IList.Remove(Object item) {
   ((System.Collections.IList)items).Remove(item);
  }
  void System.Collections.IList.Insert(int index,Object item) {
   ((System.Collections.IList)items).Insert(index,item);
  }
  int System.Collections.IList.IndexOf(Object item) {
   int result;
   result=((System.Collections.IList)items).IndexOf(item);
   return result;
  }
  bool System.Collections.IList.Contains(Object item) {
   bool result;
   result=((System.Collections.IList)items).Contains(item);
   return result;
  }
  int System.Collections.IList.Add(Object item) {
   int result;
   result=((System.Collections.IList)items).Add(item);
   return result;
  }
  void System.Collections.ICollection.CopyTo(System.Array array,int index) {
   ((System.Collections.ICollection)items).CopyTo(array,index);
  }
  bool System.Collections.ICollection.IsSynchronized {
   get {
    bool result;
    result=((System.Collections.ICollection)items).IsSynchronized;
    return result;
   }
  }
  Object System.Collections.ICollection.SyncRoot {
   get {
    Object result;
    result=((System.Collections.ICollection)items).SyncRoot;
    return result;
   }
  }
  bool System.Collections.Generic.ICollection<Caa> .IsReadOnly {
   get {
    bool result;
    result=((System.Collections.Generic.ICollection<Caa>)items).IsReadOnly;
    return result;
   }
  }
  public void Insert(int index,Caa item) {
   items.Insert(index,item);
  }
  public bool Remove(Caa item) {
   bool result;
   result=items.Remove(item);
   return result;
  }
  public void U(int index) {
   items.RemoveAt(index);
  }
  /// <summary>
  /// Sorts the inner list in place; List&lt;T&gt;.Sort is not stable, so equal items may change
  /// order.
  /// </summary>
  public void o(System.Comparison<Caa> comparison) {
   items.Sort(comparison);
  }
  /// <summary>
  /// Copies one level. Items that implement ICloneable are replaced by their Clone result, and
  /// others are shared. For example, a list of two strings gives a new list holding the same two
  /// instances, since String.Clone returns the string itself.
  /// </summary>
  public Object Clone() {
   Car<Caa> copy;
   copy=new Car<Caa>(WM());
   for (int index=0; index<WM(); index++) {
    Caa item;
    item=lO(index);
    if (item is ICloneable) {
     copy.Add((Caa)((ICloneable)item).Clone());
    } else {
     copy.Add(item);
    }
   }
   return copy;
  }
 }
}
