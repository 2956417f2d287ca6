/*
 * Holds NamedDescriptor entries, named by description for lookups and sorted by name, then
 * description. A CatalogName restriction maps to the name and SchemaName to the description; any
 * other restriction name gives an empty string.
 */
using System;


using QueryEngine;

namespace QueryEngine {
  class TableCollection : ColumnCollection<NamedDescriptor> {
    public TableCollection(NamedDescriptor[] b) : base(b) {
    }

    public TableCollection() : base(new NamedDescriptor[0]) {
    }

    public NamedDescriptor GetAt(int b) {
      NamedDescriptor c = GetItem(b);

      return c;
    }

    public NamedDescriptor[] ToArray() {
      NamedDescriptor[] b = Items.ToArray();

      return b;
    }

    /// <summary>
    /// Returns the first index whose name matches b and whose description matches c under
    /// StringUtil.Qn. An entry that throws is skipped, and -1 means none matched.
    /// </summary>
    public int FindIndex(string b, string c) {
      int d = Count();

      for(int e = 0; e < d; e++) {
        try {
          NamedDescriptor f = GetAt(e);

          if(StringUtil.Qn(b, f.GetName()) && StringUtil.Qn(c, f.GetDescription()))
            return e;

        }
        catch(Exception) {
        }
      }

      return -1;
    }


    public override int CompareItems(NamedDescriptor b, NamedDescriptor c) {
      if(b!=null&&c!=null) {

        int f = this.CompareNames(b.GetName(), c.GetName());

        if(f!=0) {
          return f; }
        else {
          return this.CompareNames(b.GetDescription(), c.GetDescription());
        }
      }
      else {
        return 0;
      }
    }

    protected internal override string GetName(NamedDescriptor b) {
      string f = b.GetDescription();
      return f;
    }

    protected internal override string GetNameFor(NamedDescriptor b, string c) {
      if(StringUtil.Qn("CatalogName", c))
        return b.GetName();
      else if(StringUtil.Qn("SchemaName", c))
        return b.GetDescription();
      else
        return "";
    }
  }
}
