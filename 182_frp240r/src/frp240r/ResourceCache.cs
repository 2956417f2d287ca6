/*
 * Calls k() on an Ozz item when it is evicted. When the cache is cleared, it calls k() on each
 * item from items.Y().
 */
namespace frp240r {
internal class ResourceCache : NamedCache<Ozz> {
public ResourceCache(int capacity) : base(capacity) {
}
protected internal override void OnEvict(string key) {
Ozz item = Get(key);
if (item != null) {
item.k();
}
}
protected internal override void OnClear(TNV<string, Ozz> items) {
foreach (Ozz item in items.Y()) {
item.k();
}
}
}
}
