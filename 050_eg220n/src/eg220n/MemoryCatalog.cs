/*
 * Keeps one in-memory string store per key, created on first request and reused after. Au returns
 * what oJ stored, or null; oF and Ay do nothing.
 */
namespace eg220n {
internal sealed class MemoryCatalog : EKh {
 public static MemoryCatalog GetInstance(string key)
 {
  // The unlocked check serves the common hit; the second check under the lock stops two racing
  // callers from both creating an instance.
  if (instances.ContainsKey(key)) {
   return instances.D(key);
  }
  lock (sync) {
   if (instances.ContainsKey(key)) {
    return instances.D(key);
   }
   MemoryCatalog catalog = new MemoryCatalog();
   instances.K(key, catalog);
   return catalog;
  }
 }
 public bool Aq(string name)
 {
  return true;
 }
 public string Au(string name)
 {
  if (values.ContainsKey(name)) {
   return values.D(name);
  }
  return null;
 }
 public void oF(string name, int value)
 {
 }
 public void oJ(string name, string value)
 {
  values.K(name, value);
 }
 public void Ay(string name)
 {
 }
 private bhw<string, string> values;
 public MemoryCatalog()
 {
  values = new bhw<string, string>();
 }
 private static object sync = new object();
 private static bhw<string, MemoryCatalog> instances = new bhw<string, MemoryCatalog>();
}
}
