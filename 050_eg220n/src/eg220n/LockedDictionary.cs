using System;
using System.Collections;
using System.Collections.Specialized;

namespace eg220n {
/// <summary>
/// Each call takes the lock on this wrapper. Callers that enumerate must lock on this wrapper
/// themselves, the same object that each call locks.
/// </summary>
internal sealed class LockedDictionary {
 private OrderedDictionary items;
 public LockedDictionary()
 {
  items = new OrderedDictionary();
 }
 public LockedDictionary(OrderedDictionary source)
 {
  items = source;
 }
 public bool Contains(object key)
 {
  lock (this) {
   return items.Contains(key);
  }
 }
 public object Get(string key)
 {
  lock (this) {
   return items[key];
  }
 }
 public void Add(object key, object value)
 {
  lock (this) {
   items.Add(key, value);
  }
 }
 public void Remove(object key)
 {
  lock (this) {
   items.Remove(key);
  }
 }
 public IDictionaryEnumerator GetEnumerator()
 {
  return items.GetEnumerator();
 }
 /// <summary>
 /// The copy is made under the lock, so a concurrent Add or Remove cannot interfere with it.
 /// </summary>
 public LockedDictionary Clone()
 {
  lock (this) {
   OrderedDictionary copy = new OrderedDictionary(items.Count);
   IDictionaryEnumerator enumerator = items.GetEnumerator();
   while (enumerator.MoveNext()) {
    copy.Add(enumerator.Key, enumerator.Value);
   }
   // The clone keeps insertion order, since it is built from an OrderedDictionary enumerated in
   // order.
   return new LockedDictionary(copy);
  }
 }
}
}
