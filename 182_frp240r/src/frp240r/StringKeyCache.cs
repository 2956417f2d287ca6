/*
 * Lowercases keys with culture-sensitive ToLower, so "Users" and "users" share one entry. Null or
 * empty keys are ignored by Put and treated as absent.
 */
namespace frp240r {
using System;
internal class StringKeyCache<TValue> : BoundedCache<string, TValue> {
public StringKeyCache(int capacity) : base(capacity) {
}
protected internal override string NormalizeKey(string key) {
string normalized = key == null ? null : key.ToLower();
return normalized;
}
protected internal override bool IsValidKey(string key) {
bool valid = key != null && key.Length > 0;
return valid;
}
}
}
