/*
 * Keeps up to capacity keys and evicts keys in the order they were first inserted once that limit
 * is passed. Subclasses shape the cache through hooks. NormalizeKey and IsValidKey run first on
 * every Put, Get and Contains call. OnEvict and OnClear let a subclass act on entries as they
 * leave.
 */
namespace frp240r {
using System.Collections.Generic;
internal class BoundedCache<TKey, TValue> {
public BoundedCache(int capacity) {
this.entries = new TNV<TKey, TValue>();
order = new System.Collections.Generic.Queue<TKey>();
this.capacity = capacity;
}
protected internal virtual TKey NormalizeKey(TKey key) {
return key;
}
protected internal virtual bool IsValidKey(TKey key) {
return key != null;
}
private void Evict(TKey key) {
// OnEvict is called before entries.q(key); ResourceCache's override calls Get(key) inside it.
OnEvict(key);
this.entries.q(key);
}
protected internal virtual void OnEvict(TKey key) {
}
protected internal virtual void OnClear(TNV<TKey, TValue> items) {
}
public void Put(TKey key, TValue value) {
key = NormalizeKey(key);
if (!IsValidKey(key)) {
return;
}
int before = this.entries.f();
this.entries.u(key, value);
// A key is queued only when entries.f() grows after u, so putting an existing key again keeps its
// original queue position.
if (before < this.entries.f()) {
order.Enqueue(key);
}
// Example: with capacity 2, Put a, b, c queues three keys, so a is dequeued and evicted. With
// capacity 0, each new key is evicted right after it is added.
if (order.Count > capacity) {
TKey oldest = order.Dequeue();
Evict(oldest);
}
}
public TValue Get(TKey key) {
key = NormalizeKey(key);
if (!IsValidKey(key) || !this.entries.ContainsKey(key)) {
return default(TValue);
}
return this.entries.t(key);
}
public bool Contains(TKey key) {
key = NormalizeKey(key);
return IsValidKey(key) && this.entries.ContainsKey(key);
}
public void Clear() {
OnClear(this.entries);
this.entries.Clear();
order.Clear();
}
private TNV<TKey, TValue> entries;
private System.Collections.Generic.Queue<TKey> order;
private int capacity;
}
}
