/*
 * Keeps an ordered list of result fields with two lookups by name: the exact spelling and its
 * lower-case form both map to the field's position, and indexMap holds the lower-case form only.
 * The three Add methods follow the same steps; they differ only in where the name and the Eyh come
 * from. Expressions are kept in a separate list. When no field was ever added, GetFields derives
 * the field names from the first expression.
 */
using System;

namespace eg220n {
internal class FieldCatalog {
 private ERZ source;
 private cVG fields;
 private EDh<string> names;
 private EDh<byX> expressions;
 private bZR indexMap;
 private bhw<string, int> positions;
 public FieldCatalog(ERZ source, EDh<Eyh> initialFields)
 {
  this.source = source;
  positions = new bhw<string, int>();
  expressions = new EDh<byX>();
  if (initialFields != null) {
   using (bZl<Eyh> entries = initialFields.R()) {
    while (entries.MoveNext()) {
     AddField(entries.Current);
    }
   }
  }
 }
 public int GetIndexCount()
 {
  return indexMap == null ? 0 : indexMap.s();
 }
 public bool AddField(Eyh field)
 {
  string name = field.B();
  if (positions.ContainsKey(name)) {
   return false;
  }
  string lower = name.ToLower();
  if (positions.ContainsKey(lower)) {
   return false;
  }
  // The position comes from fields.i() before the new field is appended, or 0 for the first field;
  // fields and indexMap are created on first use.
  int position = fields == null ? 0 : fields.i();
  // Example: AddName("Id") maps both "Id" and "id" to 0; a later AddName("ID") is refused because
  // "id" is taken, and IndexOf("iD") finds 0 through the lower-case key.
  positions.K(name, position);
  positions.K(lower, position);
  if (indexMap == null) {
   indexMap = new bZR();
  }
  if (fields == null) {
   fields = new cVG();
  }
  indexMap.U(lower, (object)position);
  fields.s(field);
  fields.L();
  return true;
 }
 public bool AddColumn(EIJ column)
 {
  string name = column.K();
  if (positions.ContainsKey(name)) {
   return false;
  }
  string lower = name.ToLower();
  if (positions.ContainsKey(lower)) {
   return false;
  }
  int position = fields == null ? 0 : fields.i();
  positions.K(name, position);
  positions.K(lower, position);
  if (indexMap == null) {
   indexMap = new bZR();
  }
  if (fields == null) {
   fields = new cVG();
  }
  indexMap.U(lower, (object)position);
  fields.s(new Eyh(name, name));
  fields.L();
  return true;
 }
 public bool AddName(string name)
 {
  if (positions.ContainsKey(name)) {
   return false;
  }
  string lower = name.ToLower();
  if (positions.ContainsKey(lower)) {
   return false;
  }
  int position = fields == null ? 0 : fields.i();
  positions.K(name, position);
  positions.K(lower, position);
  if (indexMap == null) {
   indexMap = new bZR();
  }
  if (fields == null) {
   fields = new cVG();
  }
  indexMap.U(lower, (object)position);
  fields.s(new Eyh(name, name));
  fields.L();
  return true;
 }
 public int IndexOf(string name)
 {
  if (positions.ContainsKey(name)) {
   return positions.D(name);
  }
  // An exact match wins over the lower-case key; -1 means neither form is known.
  string lower = name.ToLower();
  if (positions.ContainsKey(lower)) {
   return positions.D(lower);
  }
  return -1;
 }
 public bZR GetIndexMap()
 {
  return indexMap;
 }
 public void SetNames(EDh<string> value)
 {
  names = value;
 }
 public EDh<string> GetNames()
 {
  return names;
 }
 public ERZ GetSource()
 {
  return source;
 }
 public Eyh[] GetFields()
 {
  if (fields != null) {
   return fields.B();
  }
  EDh<Eyh> result = new EDh<Eyh>();
  // Only the first expression's Sl() names are used, each becoming an Eyh whose two names match.
  if (expressions.Xb() > 0) {
   string[] fieldNames = expressions.Wb(0).Sl();
   for (int index = 0; index < fieldNames.Length; index++) {
    string name = fieldNames[index];
    result.Add(new Eyh(name, name));
   }
  }
  return result.R(typeof(Eyh));
 }
 public EDh<byX> GetExpressions()
 {
  // Returns a new list, so callers can add or remove expressions without changing this catalog's
  // own list.
  EDh<byX> result = new EDh<byX>();
  using (bZl<byX> entries = expressions.R()) {
   while (entries.MoveNext()) {
    result.Add(entries.Current);
   }
  }
  return result;
 }
 public void AddExpression(byX expression)
 {
  expressions.Add(expression);
 }
 public void AddIndexExpression(bZw value)
 {
  // The current indexMap object goes into the expression, and later Add calls keep adding to that
  // same map.
  byX expression = new byT(new bul("", new byP(false, indexMap, value, (bZw)null)), true);
  AddExpression(expression);
 }
 public void ClearExpressions()
 {
  expressions.Clear();
 }
}
}
