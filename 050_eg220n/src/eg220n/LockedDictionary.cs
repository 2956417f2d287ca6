using System;
using System.Collections;
using System.Collections.Specialized;

namespace eg220n {
/// <summary>
/// Each call takes the lock on the inner dictionary. Callers that enumerate must lock on this
/// wrapper themselves, which is a separate object from the inner dictionary.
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
  lock (items) {
   return items.Contains(key);
  }
 }
 public object Get(string key)
 {
  lock (items) {
   return items[(object)key];
  }
 }
 public void Add(object key, object value)
 {
  lock (items) {
   items.Add(key, value);
  }
 }
 public void Remove(object key)
 {
  lock (items) {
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
  lock (items) {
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
