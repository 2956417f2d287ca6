/*
 * Provides a list type that forwards storage to an inner List<T> and exposes it through both the
 * generic and the non-generic list interfaces, plus index-based helpers and a Clone2 copy.
 * ItemListEnumerator walks an ItemList2 by position, reading the list's indexer on each MoveNext.
 * It is what foreach and the using-with-MoveNext loops in these files obtain from GetEnumerator.
 */
namespace DataProvider {
  using System;
  using System.Collections;
  using System.Collections.Generic;

public class ItemList2<T> : IList<T>, IList, IProvider {
  private List<T> items;
  public ItemList2() {
    items = new List<T>();
  }
  public ItemList2(int capacity) {
    items = new List<T>(capacity);
  }
  public void Add(T item) {
    items.Add(item);
  }
  public void InsertAt(int index, T item) {
    // Forwards to List<T>.Insert, so the index may equal the count to append; any index beyond
    // that throws ArgumentOutOfRangeException.
    items.Insert(index, item);
  }
  public void AddRange(ICollection<T> collection) {
    items.AddRange(collection);
  }
  public T GetAt(int index) {
    var result = this[index];
    return result;
  }
  public void SetAt(int index, T item) {
    this[index] = item;
  }
  public virtual object Clone2() {
    // Elements implementing IProvider are replaced by their own Clone2 result, cast back to T; all
    // other elements, including null, are shared with the copy.
    var copy = new ItemList2<T>(GetCount());
    using (var enumerator = GetEnumerator()) {
      for (;
        enumerator.MoveNext();
      ) {
        var item = enumerator.Current;
        var value = (object) item;
        if (value is IProvider) {
          copy.Add(
            (T) ((IProvider) value).Clone2()
          );
        } else {
          copy.Add(item);
        }
      }
    }
    var result = copy;
    return result;
  }
  IEnumerator IEnumerable.GetEnumerator() {
    var enumerator = GetEnumerator();
    return enumerator;
  }
  IEnumerator<T> IEnumerable<T>.GetEnumerator() {
    var enumerator = GetEnumerator();
    return enumerator;
  }
  /// <summary>
  /// Returns the concrete enumerator type, which the explicit interface versions also hand out.
  /// </summary>
  public ItemListEnumerator<T> GetEnumerator() {
    ItemListEnumerator<T> enumerator = new ItemListEnumerator<T>(this);
    return enumerator;
  }
  public T this[int index] {
    get {
      var result = items[index];
      return result;
    }
    set {
      items[index] = value;
    }
  }
  public int GetCount() {
    var count = items.Count;
    return count;
  }

  public T[] ToArray(Type type) {
    var result = new T[GetCount()];
    // Copies the elements by index into a new array sized to the current count.
    for (var index = 0; index < GetCount(); index++) {
      result[index] = GetAt(index);
    }
    var array = result;
    return array;
  }
  public bool Contains(T item) {
    var result = items.Contains(item);
    return result;
  }
  public virtual void Clear() {
    items.Clear();
  }
  public int IndexOf(T item) {
    var result = items.IndexOf(item);
    return result;
  }
  public int Count {
    get {
      var count = GetCount();
      return count;
    }
  }

  public void RemoveAt(int index) {
    items.RemoveAt(index);
  }
  public void CopyTo(T[] array, int index) {
    items.CopyTo(array, index);
  }

  bool IList.IsReadOnly {
    get {
      var result = ((IList) items).IsReadOnly;
      return result;
    }
  }
  bool IList.IsFixedSize {
    get {
      var result = ((IList) items).IsFixedSize;
      return result;
    }
  }
  object IList.this[int index] {
    get {
      var result = ((IList) items)[index];
      return result;
    }
    set {
      ((IList) items)[index] = value;
    }
  }
  void IList.Remove(object item) {
    ((IList) items).Remove(item);
  }
  void IList.Insert(int index, object item) {
    ((IList) items).Insert(index, item);
  }
  int IList.IndexOf(object item) {
    var result = ((IList) items).IndexOf(item);
    return result;
  }
  bool IList.Contains(object item) {
    var result = ((IList) items).Contains(item);
    return result;
  }
  int IList.Add(object item) {
    // Like the other non-generic members, this relies on List<T> to reject values that are not of
    // type T.
    var result = ((IList) items).Add(item);
    return result;
  }
  void ICollection.CopyTo(Array array, int index) {
    ((ICollection) items).CopyTo(array, index);
  }
  bool ICollection.IsSynchronized {
    get {
      var result = ((ICollection) items).IsSynchronized;
      return result;
    }
  }
  object ICollection.SyncRoot {
    get {
      var result = ((ICollection) items).SyncRoot;
      return result;
    }
  }
  bool ICollection<T>.IsReadOnly {
    get {
      var result = ((ICollection<T>) items).IsReadOnly;
      return result;
    }
  }
  public void Insert(int index, T item) {
    items.Insert(index, item);
  }
  public bool Remove(T item) {
    var result = items.Remove(item);
    return result;
  }
}

public class ItemListEnumerator<T> : IEnumerator<T> {
  /// <summary>
  /// Holds the list itself, not a snapshot, so changes made during iteration show up at the next
  /// MoveNext and are not reported.
  /// </summary>
  private ItemList2<T> list;
  private int position;
  private T current;
  public ItemListEnumerator(ItemList2<T> list) {
    this.list = list;
    position = -1;
    // Before the first MoveNext, Current is default(T).
    current = default(T);
  }
  public bool MoveNext() {
    bool result;
    // Increments on every call, even past the end; once it reaches the count, MoveNext returns
    // false and Current keeps the last item read.
    var next = ++position;
    if (next >= list.GetCount()) {
      result = false;
    } else {
      this.current = list[position];
      result = true;
    }
    return result;
  }
  public void Reset() {
    // Rewinds the position without clearing the cached current item.
    position = -1;
  }
  /// <summary>
  /// Holds nothing to release, so wrapping it in a using block is harmless.
  /// </summary>
  void IDisposable.Dispose() {
  }
  public T Current {
    get {
      var result = current;
      return result;
    }
  }
  object IEnumerator.Current {
    get {
      var result = Current;
      return result;
    }
  }
}
}
