/*
 * Caches provider metadata in a two-level tree: a CatalogEntry holds SchemaEntry objects, and each
 * of those holds procedures plus one TableTypeEntry per table type the provider reports. Every
 * level has an EPb state, and every Get returns null rather than an empty list unless that level
 * is Complete, or unless the lookup is by name and finds something. Invalidate either drops a
 * whole level (state Empty) or removes one key (state Partial). Single-key removal copies the
 * dictionary, removes the key from the copy and swaps the reference in. Writes go through Put,
 * which creates missing schema entries on the way down.
 */
using System;
using System.Collections;

namespace eg220n {
/// <summary>
/// The states object passed in is handed unchanged to every SchemaEntry and TableTypeEntry created
/// below this catalog.
/// </summary>
internal sealed class CatalogEntry {
 public EPb State;
 private CacheStates states;
 private EyS catalog;
 private cqP provider;
 private LockedDictionary schemas;
 public CatalogEntry(EyS catalog, cqP provider, CacheStates states)
 {
  this.catalog = catalog;
  this.states = states;
  this.provider = provider;
  State = EPb.Empty;
  schemas = new LockedDictionary();
 }
 public EyS GetCatalog()
 {
  return catalog;
 }
 /// <summary>
 /// Kind Schemas acts on this catalog's schema map; every other kind is passed down to one schema,
 /// or to all of them when schema is null.
 /// </summary>
 public void Invalidate(EPE kind, string schema, string name)
 {
  if (kind == EPE.Schemas) {
   if (schema == null) {
    schemas = new LockedDictionary();
    State = EPb.Empty;
   }
   else {
    string key = EPa.w(schema);
    if (schemas.Contains(key)) {
     // The removal happens on a copy, so a caller enumerating the old map under its lock never
     // sees it change.
     LockedDictionary copy = schemas.Clone();
     copy.Remove(key);
     schemas = copy;
     State = EPb.Partial;
    }
   }
  }
  else if (schema == null) {
   // GetSchemas returns a snapshot list, so the children are invalidated outside this catalog's
   // lock.
   using (bZl<SchemaEntry> entries = GetSchemas().R()) {
    while (entries.MoveNext()) {
     entries.Current.Invalidate(kind, name);
    }
   }
  }
  else {
   SchemaEntry entry = GetSchema(schema);
   if (entry != null) {
    entry.Invalidate(kind, name);
   }
  }
 }
 public SchemaEntry GetSchema(string schema)
 {
  string key = EPa.w(schema);
  if (schemas.Contains(key)) {
   return (SchemaEntry)schemas.Get(key);
  }
  return null;
 }
 private EDh<SchemaEntry> GetSchemas()
 {
  EDh<SchemaEntry> result = new EDh<SchemaEntry>();
  lock (schemas) {
   IDictionaryEnumerator enumerator = schemas.GetEnumerator();
   while (enumerator.MoveNext()) {
    result.Add((SchemaEntry)enumerator.Value);
   }
  }
  return result;
 }
 public void SetTableState(string schema, string[] tableTypes, EPb state)
 {
  SetState(EPE.Tables, state, schema, tableTypes);
 }
 public void SetProcedureState(string schema, EPb state)
 {
  SetState(EPE.Procedures, state, schema, null);
 }
 /// <summary>
 /// For Schemas, name is the schema name and value the EGh, and an existing SchemaEntry is replaced
 /// together with everything cached under it.
 /// </summary>
 public void Put(EPE kind, string schema, string name, object value)
 {
  if (kind == EPE.Schemas) {
   string key = EPa.w(name);
   if (schemas.Contains(key)) {
    schemas.Remove(key);
   }
   schemas.Add(key, new SchemaEntry((EGh)value, provider, states));
  }
  else {
   SchemaEntry entry;
   string key = EPa.w(schema);
   if (schemas.Contains(key)) {
    entry = (SchemaEntry)schemas.Get(key);
   }
   else {
    // Writing an object into a schema not yet seen creates its entry first, with an EGh built from
    // this catalog's U() or null when there is no catalog.
    entry = new SchemaEntry(new EGh(catalog == null ? null : catalog.U(), schema, null), provider, states);
    schemas.Add(key, entry);
   }
   entry.Put(kind, name, value);
  }
 }
 /// <summary>
 /// Collects the matching schema entries first (all of them for a null schema), then either lists
 /// their EGh objects or merges each entry's own Get result.
 /// </summary>
 public EDh<object> Get(EPE kind, string schema, string name, string[] tableTypes)
 {
  EDh<SchemaEntry> matches = new EDh<SchemaEntry>();
  if (schema == null) {
   matches.e(GetSchemas());
  }
  else {
   SchemaEntry entry = GetSchema(schema);
   if (entry != null) {
    matches.Add(entry);
   }
  }
  if (kind == EPE.Schemas) {
   // Listing every schema, or finding no match, only counts as an answer when this catalog's
   // schema list is Complete.
   if (schema == null && State != EPb.Complete) {
    return null;
   }
   if (matches.Xb() == 0 && State != EPb.Complete) {
    return null;
   }
   EDh<object> schemaList = new EDh<object>();
   using (bZl<SchemaEntry> entries = matches.R()) {
    while (entries.MoveNext()) {
     schemaList.Add(entries.Current.GetSchema());
    }
   }
   return schemaList;
  }
  // When the shared TableState is Complete, a table lookup skips these checks and goes straight to
  // the schemas; every other case applies them.
  if (!(states.TableState == EPb.Complete && kind == EPE.Tables)) {
   if (schema == null && State != EPb.Complete) {
    return null;
   }
   if (matches.Xb() == 0 && State != EPb.Complete) {
    return null;
   }
  }
  EDh<object> result = new EDh<object>();
  using (bZl<SchemaEntry> entries = matches.R()) {
   while (entries.MoveNext()) {
    // One schema that cannot answer makes the whole result null, so a partial merge is never
    // returned.
    EDh<object> items = entries.Current.Get(kind, name, tableTypes);
    if (items == null) {
     return null;
    }
    result.e(items);
   }
  }
  return result;
 }
 /// <summary>
 /// With a null schema the state is pushed into every known schema; a schema with no entry yet is
 /// left alone.
 /// </summary>
 private void SetState(EPE kind, EPb state, string schema, string[] tableTypes)
 {
  if (schema == null) {
   using (bZl<SchemaEntry> entries = GetSchemas().R()) {
    while (entries.MoveNext()) {
     entries.Current.SetState(kind, state, tableTypes);
    }
   }
  }
  else {
   SchemaEntry entry = GetSchema(schema);
   if (entry != null) {
    entry.SetState(kind, state, tableTypes);
   }
  }
 }
}
/// <summary>
/// Procedures are keyed by EPa.w(name); table type buckets are keyed by upper-cased type name.
/// </summary>
internal sealed class SchemaEntry {
 private EPb procedureState;
 private EGh schema;
 private CacheStates states;
 private LockedDictionary procedures;
 private LockedDictionary tableTypes;
 private cqP provider;
 internal SchemaEntry(EGh schema, cqP provider, CacheStates states)
 {
  this.schema = schema;
  this.states = states;
  procedureState = EPb.Empty;
  procedures = new LockedDictionary();
  tableTypes = new LockedDictionary();
  this.provider = provider;
  // The buckets are built once, from the two type arrays of provider.FK(), so Put can only store
  // tables whose type appears there.
  EDR metadata = provider.FK();
  string[] types = metadata.Xd();
  for (int index = 0; index < types.Length; index++) {
   // Keys are upper-cased, so the same type reported twice, or in two casings, collides in Add.
   tableTypes.Add(types[index].ToUpper(), new TableTypeEntry(types[index], states));
  }
  types = metadata.Xr();
  for (int index = 0; index < types.Length; index++) {
   tableTypes.Add(types[index].ToUpper(), new TableTypeEntry(types[index], states));
  }
 }
 /// <summary>
 /// Shared by procedure lookups: a null name lists all items, otherwise one key is looked up.
 /// Example: state Partial and name "P" with no stored entry gives null, while the same miss with
 /// state Complete gives an empty list.
 /// </summary>
 private static EDh<object> Lookup(EPb state, string name, LockedDictionary items)
 {
  EDh<object> found = new EDh<object>();
  if (name == null) {
   lock (items) {
    IDictionaryEnumerator enumerator = items.GetEnumerator();
    while (enumerator.MoveNext()) {
     found.Add(enumerator.Value);
    }
   }
  }
  else {
   string key = EPa.w(name);
   if (items.Contains(key)) {
    found.Add(items.Get(key));
   }
  }
  if (name == null && state != EPb.Complete) {
   return null;
  }
  if (found.Xb() == 0 && state != EPb.Complete) {
   return null;
  }
  return found;
 }
 public EGh GetSchema()
 {
  return schema;
 }
 public void Invalidate(EPE kind, string name)
 {
  // Only the TABLE bucket is cleared for Tables and only the VIEW bucket for Views; buckets of any
  // other type keep their contents.
  if (kind == EPE.Tables) {
   if (tableTypes.Contains("TABLE")) {
    TableTypeEntry entry = (TableTypeEntry)tableTypes.Get("TABLE");
    entry.Invalidate(name);
   }
  }
  else if (kind == EPE.Views) {
   if (tableTypes.Contains("VIEW")) {
    TableTypeEntry entry = (TableTypeEntry)tableTypes.Get("VIEW");
    entry.Invalidate(name);
   }
  }
  else if (kind == EPE.Procedures) {
   if (name != null) {
    string key = EPa.w(name);
    // The same copy-and-swap as in CatalogEntry.Invalidate, which also marks the procedure list
    // Partial.
    LockedDictionary copy = procedures.Clone();
    copy.Remove(key);
    procedures = copy;
    procedureState = EPb.Partial;
   }
   else {
    procedures = new LockedDictionary();
    procedureState = EPb.Empty;
   }
  }
 }
 /// <summary>
 /// A Complete state is never overwritten here, so it only drops again through Invalidate.
 /// </summary>
 public void SetState(EPE kind, EPb state, string[] types)
 {
  if (kind == EPE.Tables) {
   using (bZl<TableTypeEntry> entries = GetTableTypes(types).R()) {
    while (entries.MoveNext()) {
     TableTypeEntry entry = entries.Current;
     if (entry.State != EPb.Complete) {
      entry.State = state;
     }
    }
   }
  }
  else if (kind == EPE.Procedures) {
   if (procedureState != EPb.Complete) {
    procedureState = state;
   }
  }
 }
 public void Put(EPE kind, string name, object value)
 {
  if (kind == EPE.Tables) {
   TableTypeEntry entry = null;
   // The type comes from the stored EGR's O(); a null type files the table under TABLE.
   string type = ((EGR)value).O();
   if (type == null) {
    type = "TABLE";
   }
   else {
    type = type.ToUpper();
   }
   if (tableTypes.Contains(type)) {
    entry = (TableTypeEntry)tableTypes.Get(type);
   }
   else {
    // A type the provider did not report is rejected rather than given a bucket.
    throw new ArgumentException("The table type '" + type + "' is not supported!");
   }
   entry.Put(name, value);
  }
  else if (kind == EPE.Procedures) {
   string key = EPa.w(name);
   // The current dictionary is captured once, so the lock and both writes hit the same object even
   // if Invalidate swaps the field meanwhile.
   LockedDictionary locked = procedures;
   lock (locked) {
    if (locked.Contains(key)) {
     locked.Remove(key);
    }
    locked.Add(key, value);
   }
  }
 }
 public EDh<object> Get(EPE kind, string name, string[] types)
 {
  if (kind == EPE.Procedures) {
   return GetProcedures(name);
  }
  if (kind == EPE.Tables) {
   return GetTables(name, types);
  }
  return null;
 }
 /// <summary>
 /// Requested types are upper-cased and looked up one by one, keeping the caller's order and
 /// skipping unknown types.
 /// </summary>
 private EDh<TableTypeEntry> GetTableTypes(string[] types)
 {
  EDh<TableTypeEntry> result = new EDh<TableTypeEntry>();
  if (!(types != null && types[0] != null)) {
   lock (tableTypes) {
    IDictionaryEnumerator enumerator = tableTypes.GetEnumerator();
    while (enumerator.MoveNext()) {
     result.Add((TableTypeEntry)enumerator.Value);
    }
   }
  }
  else {
   for (int index = 0; index < types.Length; index++) {
    string key = types[index].ToUpper();
    if (tableTypes.Contains(key)) {
     result.Add((TableTypeEntry)tableTypes.Get(key));
    }
   }
  }
  return result;
 }
 private EDh<object> GetProcedures(string name)
 {
  return Lookup(procedureState, name, procedures);
 }
 private EDh<object> GetTables(string name, string[] types)
 {
  EDh<object> result = new EDh<object>();
  EDh<string> keys = new EDh<string>();
  // As in GetTableTypes, a null array or one whose first element is null selects every type;
  // unknown types are skipped silently.
  if (types == null || (types.Length > 0 && types[0] == null)) {
   lock (tableTypes) {
    IDictionaryEnumerator enumerator = tableTypes.GetEnumerator();
    while (enumerator.MoveNext()) {
     keys.Add((string)enumerator.Key);
    }
   }
  }
  else {
   for (int index = 0; index < types.Length; index++) {
    keys.Add(types[index].ToUpper());
   }
  }
  // Example: types {"table", "view"} give keys TABLE and VIEW; if VIEW is still Empty and name is
  // null, its Get returns null and so does this whole call.
  for (int index = 0; index < keys.Xb(); index++) {
   string key = keys.Wb(index);
   if (tableTypes.Contains(key)) {
    TableTypeEntry entry = (TableTypeEntry)tableTypes.Get(key);
    EDh<object> tables = entry.Get(name);
    if (tables == null) {
     return null;
    }
    result.e(tables);
   }
  }
  return result;
 }
}
/// <summary>
/// One table type's table objects, keyed by EPa.w(table), with State recording whether the list is
/// known to be complete.
/// </summary>
internal sealed class TableTypeEntry {
 public EPb State;
 private string name;
 private CacheStates states;
 private LockedDictionary tables;
 public TableTypeEntry(string name, CacheStates states)
 {
  this.name = name;
  tables = new LockedDictionary();
  this.states = states;
  State = EPb.Empty;
 }
 public void Put(string table, object value)
 {
  string key = EPa.w(table);
  // Captured for the same reason as in SchemaEntry.Put: the lock and both writes stay on one
  // dictionary across a concurrent swap.
  LockedDictionary locked = tables;
  lock (locked) {
   if (locked.Contains(key)) {
    locked.Remove(key);
   }
   locked.Add(key, value);
  }
 }
 public EDh<object> Get(string table)
 {
  EDh<object> found = new EDh<object>();
  if (table == null) {
   lock (tables) {
    IDictionaryEnumerator enumerator = tables.GetEnumerator();
    while (enumerator.MoveNext()) {
     found.Add(enumerator.Value);
    }
   }
  }
  else {
   string key = EPa.w(table);
   if (tables.Contains(key)) {
    found.Add(tables.Get(key));
   }
  }
  // These are the same rules as SchemaEntry.Lookup, applied to this bucket's own State.
  if (table == null && State != EPb.Complete) {
   return null;
  }
  if (found.Xb() == 0 && State != EPb.Complete) {
   return null;
  }
  return found;
 }
 public void Invalidate(string table)
 {
  if (table == null) {
   tables = new LockedDictionary();
   State = EPb.Empty;
  }
  else {
   string key = EPa.w(table);
   // Copy-and-swap removal; the bucket becomes Partial even if the table was not cached.
   LockedDictionary copy = tables.Clone();
   copy.Remove(key);
   tables = copy;
   State = EPb.Partial;
  }
 }
}
}
