/*
 * Lets the cache be addressed by JzM objects through name.Y(). A null name reads as default, is
 * never stored, and is never contained.
 */
namespace frp240r {
internal class NamedCache<TValue> : StringKeyCache<TValue> {
public NamedCache(int capacity) : base(capacity) {
}
public TValue GetFor(JzM name) {
if (name != null) {
return Get(name.Y());
}
return default(TValue);
}
public void PutFor(JzM name, TValue value) {
if (name != null) {
Put(name.Y(), value);
}
}
public bool ContainsFor(JzM name) {
bool found = name != null && Contains(name.Y());
return found;
}
}
}
