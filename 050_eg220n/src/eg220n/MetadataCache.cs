/*
 * Top of the metadata cache, keyed by EPa.w(catalog) and holding one CatalogEntry per catalog. Put
 * creates catalog entries on demand and records the load time at the first write. Get and
 * Invalidate narrow to one catalog, or fan out to every catalog for a null catalog, then defer to
 * CatalogEntry. IsExpired compares the time elapsed since that first write against a limit.
 */
using System;
using System.Collections;

namespace eg220n {
internal sealed class MetadataCache {
 private long loadedAt;
 private CacheStates states;
 private cqP provider;
 private LockedDictionary catalogs;
 public EPb CatalogState;
 public MetadataCache(cqP provider, CacheStates states)
 {
  CatalogState = EPb.Empty;
  this.states = states;
  this.provider = provider;
  loadedAt = -1L;
  catalogs = new LockedDictionary();
 }
 public void Invalidate(EPE kind, string catalog, string schema, string name)
 {
  if (kind == EPE.Catalogs) {
   if (catalog == null) {
    // Dropping all catalogs also replaces the shared states object, so entries created by later
    // Puts get fresh Empty flags.
    states = new CacheStates();
    catalogs = new LockedDictionary();
    CatalogState = EPb.Empty;
   }
   else {
    string key = EPa.w(catalog);
    if (catalogs.Contains(key)) {
     // Copy-and-swap removal, so an enumeration already holding the old map is left undisturbed.
     LockedDictionary copy = catalogs.Clone();
     copy.Remove(key);
     catalogs = copy;
     CatalogState = EPb.Partial;
    }
   }
  }
  else if (catalog == null) {
   using (bZl<CatalogEntry> entries = GetCatalogs().R()) {
    while (entries.MoveNext()) {
     entries.Current.Invalidate(kind, schema, name);
    }
   }
  }
  else {
   CatalogEntry entry = GetCatalog(catalog);
   if (entry != null) {
    entry.Invalidate(kind, schema, name);
   }
  }
 }
 public void ResetTimestamp()
 {
  loadedAt = -1L;
 }
 public CatalogEntry GetCatalog(string catalog)
 {
  string key = EPa.w(catalog);
  if (catalogs.Contains(key)) {
   return (CatalogEntry)catalogs.Get(key);
  }
  return null;
 }
 public EDh<CatalogEntry> GetCatalogs()
 {
  EDh<CatalogEntry> result = new EDh<CatalogEntry>();
  lock (catalogs) {
   IDictionaryEnumerator enumerator = catalogs.GetEnumerator();
   while (enumerator.MoveNext()) {
    result.Add((CatalogEntry)enumerator.Value);
   }
  }
  return result;
 }
 public void Put(EPE kind, string catalog, string schema, string name, object value)
 {
  string key = EPa.w(catalog);
  // Only the first Put after construction or ResetTimestamp sets loadedAt; later writes do not
  // move it.
  if (loadedAt < 0L) {
   loadedAt = bZf.H();
  }
  if (kind == EPE.Catalogs) {
   if (catalogs.Contains(key)) {
    catalogs.Remove(key);
   }
   // Writing a catalog again replaces its entry and discards every schema and table cached beneath
   // it.
   catalogs.Add(key, new CatalogEntry(new EyS(catalog, null), provider, states));
  }
  else {
   CatalogEntry entry;
   if (catalogs.Contains(key)) {
    entry = (CatalogEntry)catalogs.Get(key);
   }
   else {
    entry = new CatalogEntry(new EyS(catalog, null), provider, states);
    catalogs.Add(key, entry);
   }
   entry.Put(kind, schema, name, value);
  }
 }
 public EDh<object> Get(EPE kind, string catalog, string schema, string name, string[] tableTypes)
 {
  EDh<CatalogEntry> matches = new EDh<CatalogEntry>();
  if (catalog == null) {
   matches.e(GetCatalogs());
  }
  else {
   CatalogEntry entry = GetCatalog(catalog);
   if (entry != null) {
    matches.Add(entry);
   }
  }
  // Catalog listing needs CatalogState Complete both for a null catalog and for a named miss; a
  // named hit is returned regardless.
  if (kind == EPE.Catalogs) {
   if (catalog == null && CatalogState != EPb.Complete) {
    return null;
   }
   if (matches.Xb() == 0 && CatalogState != EPb.Complete) {
    return null;
   }
   EDh<object> catalogList = new EDh<object>();
   using (bZl<CatalogEntry> entries = matches.R()) {
    while (entries.MoveNext()) {
     catalogList.Add(entries.Current.GetCatalog());
    }
   }
   return catalogList;
  }
  if (!(states.TableState == EPb.Complete && kind == EPE.Tables)) {
   if (catalog == null && CatalogState != EPb.Complete) {
    return null;
   }
   // Unlike the catalog-listing rule, an unknown named catalog gives null here whatever
   // CatalogState is.
   if (matches.Xb() == 0) {
    return null;
   }
  }
  EDh<object> result = new EDh<object>();
  using (bZl<CatalogEntry> entries = matches.R()) {
   while (entries.MoveNext()) {
    EDh<object> items = entries.Current.Get(kind, schema, name, tableTypes);
    if (items == null) {
     // Any catalog that cannot answer makes the whole merged result null.
     return null;
    }
    result.e(items);
   }
  }
  return result;
 }
 public bool IsExpired(int seconds)
 {
  if (loadedAt < 0L) {
   return false;
  }
  long elapsed = bZf.H() - loadedAt;
  // Example: with seconds 30, the difference between bZf.H() and loadedAt must exceed 30000;
  // before any Put this always returns false.
  return elapsed > seconds * 1000;
 }
}
}
