/*
 * Exposes ScanSettings entries for procedure parameters through indexed getters, each reading one
 * property of the entry. Entries are named, sorted and found by their unit value. GetNameFor maps
 * restriction names such as CatalogName or ColumnName onto entry properties. Failed lookups throw
 * SinkException with messages that name the procedure, taken from the first entry's kind.
 */
using System;
using QueryEngine;

namespace QueryEngine {
  class ParameterCollection : ColumnCollection<ScanSettings> {
    public ParameterCollection() : base(new ScanSettings[0]) {
    }

    public ParameterCollection(ScanSettings[] b) : base(b) {
    }

    public ScanSettings GetAt(int b) {
      ScanSettings c = base.GetItem(b);
      return c;
    }

    public string GetTypeName(int b) {
      string c = base.GetItem(b).GetName();
      return c;
    }

    public string GetCatalog(int b) {
      string c = base.GetItem(b).GetText();
      return c;
    }

    public string GetItem(int b) {
      string c = base.GetItem(b).GetTitle();
      return c;
    }

    public string GetProcedure(int b) {
      string c = base.GetItem(b).GetKind();
      return c;
    }

    public string GetColumn(int b) {
      string c = base.GetItem(b).GetUnit();
      return c;
    }

    public int GetPrecision(int b) {
      int c = base.GetItem(b).GetHeight();
      return c;
    }

    public int GetScale(int b) {
      int c = base.GetItem(b).GetDepth();
      return c;
    }

    public int Remove(int b) {
      int c = base.GetItem(b).GetWidth();
      return c;
    }

    public int GetMaxLength(int b) {
      int c = base.GetItem(b).GetMode();
      return c;
    }

    public override string GetExtraInfo(int b, string c) {
      string d = base.GetItem(b).LookupValue(c);
      return d;
    }

    public override string GetExtraInfo(string b, string c) {
      string d = GetByName(b).LookupValue(c);
      return d;
    }

    /// <summary>
    /// Returns the entry's key array whatever c holds.
    /// </summary>
    public override string[] GetExtraInfoArray(int b, string c) {
      string[] d = base.GetItem(b).GetKeyArray();
      return d;
    }

    public override string[] GetExtraInfoArrayByName(string b) {
      string[] c = GetByName(b).GetKeyArray();
      return c;
    }

    /// <summary>
    /// If either entry is null, the two are treated as equal.
    /// </summary>
    public override int CompareItems(ScanSettings b, ScanSettings c) {
      if(b!=null&&c!=null) {
        return b.GetUnit().CompareTo(c.GetUnit());
      }
      else {
        return 0;
      }
    }

    /// <summary>
    /// Direction yields the width as text, and unknown restriction names fall back to the kind.
    /// </summary>
    protected internal override string GetNameFor(ScanSettings b, string c) {
      if(StringUtil.Qn("CatalogName", c))
        return b.GetText();
      else if(StringUtil.Qn("SchemaName", c))
        return b.GetTitle();
      else if(StringUtil.Qn("ProcedureName", c))
        return b.GetKind();
      else if(StringUtil.Qn("ColumnName", c))
        return b.GetUnit();
      else if(StringUtil.Qn("Direction", c))
        return "" + b.GetWidth();
      else
        return b.GetKind();
    }

    public int IndexOfName(string b) {
      return IndexOfRestriction(null, b);
    }

    /// <summary>
    /// Unless StringUtil.yv(b) holds, entries whose kind does not match b under StringUtil2.k are
    /// skipped. The first remaining entry whose unit matches c is returned. A null c, no match or
    /// any exception during the scan gives -1. IndexOfName passes null for b.
    /// </summary>
    public int IndexOfRestriction(string b, string c) {
      try {
        for(int d = 0; d < this.Count(); d++) {
          ScanSettings e = base.GetItem(d);

          if(!StringUtil.yv(b)) {
            if(!StringUtil2.k(b, e.GetKind())) {
            continue;
            }
          }

          if(c!=null&&StringUtil2.k(c, e.GetUnit())) {
            return d; }
        }
      }
      catch(System.Exception) {
      }

      return -1;
    }



    public ScanSettings[] ToArray() {
      ScanSettings[] b = Items.ToArray();

      return b;
    }

    protected internal override string GetName(ScanSettings b) {
      string c = b.GetUnit();
      return c;
    }

    /// <summary>
    /// The procedure name comes from the first entry, so an empty collection gets the shorter
    /// message.
    /// </summary>
    protected internal override void ThrowIndexOutOfRange(int b) {
      if(this.Count() > 0)
        throw new SinkException("SqlException", ErrorFactory.R("Invalid parameter index [{0}] for procedure '{1}'.", b, GetProcedure(0)));
      else
        throw new SinkException("SqlException", ErrorFactory.R("Invalid parameter index [{0}].", b));
    }

    protected internal override void ThrowKeyNotFound(string b) {
      if(this.Count() > 0)
        throw new SinkException("SqlException", ErrorFactory.R("Invalid parameter name '{0}' for procedure '{1}'", b, GetProcedure(0)));
      else
        throw new SinkException("SqlException", ErrorFactory.R("Invalid parameter name '{0}'.", b));
    }
  }
}
