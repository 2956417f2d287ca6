/*
 * Gathers a record's field names, each paired with its first string value, into a flat list laid
 * out as name, value, name, value. List items are walked by hashtable key, and other records by
 * field name. The internal list is reused across calls; a new list is returned, or null when
 * nothing qualified.
 */
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine {
  sealed class NameCollector  {
    List<string> names;
    string[] excluded;

    public NameCollector(string[] b) {
      this.excluded = b;
    }

    public List<string> CollectNames(ColumnSpec2 b) {
      if(this.names==null) {
        this.names = ((List<string>)new TypedList<string>(30)); } else {
        this.names.Clear();
      }
      if(b.IsListItem()) {
        Hashtable c = b.GetHashtable();
        foreach(object d in c.Keys) {
          AddIfPresent((TypedList<string>)this.names, b, ((string)d), this.excluded);
        }
      }
      else {
        string[] e = b.GetFieldNames();
        for(int f = 0; f < e.Length; f++) {
          AddIfPresent((TypedList<string>)this.names, b, e[f], this.excluded);
        }
      }

      if(this.names.Count > 0) {
        return new List<string>(this.names.ToArray()); }
      else {
        return null;
      }

    }

    static void AddIfPresent(TypedList<string> b, ColumnSpec2 c, string d, string[] e) {

      // A field is added only if StringUtil.yv rejects neither its name nor its value, and
      // StringUtil.QI(excluded, name) is false.
      if(!StringUtil.yv(d)&&!StringUtil.QI(e, d)) {
        string f = c.GetStringAt(d, 0);
        if(!StringUtil.yv(f)) {
          b.Add(d); b.Add(f); }
      }
    }
  }
}
