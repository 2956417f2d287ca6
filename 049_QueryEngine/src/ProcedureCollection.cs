/*
 * Holds ModuleDescriptor entries for procedures, with getters for catalog, schema and procedure
 * name. Entries are named by category and sorted by name, then title, then category, each compared
 * through CompareNames. Restriction code 1001 keeps only entries that are not hidden, and other
 * codes go to the base check. Failed lookups throw SinkException.
 */
using QueryEngine;

namespace QueryEngine {
  class ProcedureCollection : ColumnCollection<ModuleDescriptor> {
    public ProcedureCollection(ModuleDescriptor[] b) : base(b) {
    }

    public ProcedureCollection() : base(new ModuleDescriptor[0]) {
    }

    public string GetCatalog(int b) {
      string c = GetItem(b).GetName();
      return c;
    }

    public string GetSchema(int b) {
      string c = GetItem(b).GetTitle();
      return c;
    }

    public string GetProcedure(int b) {
      string c = GetItem(b).GetCategory();
      return c;
    }

    public ModuleDescriptor[] ToArray() {
      ModuleDescriptor[] b = Items.ToArray();

      return b;
    }

    public override string GetExtraInfo(int b, string c) {
      string d = GetItem(b).LookupValue(c);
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
      string[] d = GetItem(b).GetKeyArray();
      return d;
    }

    public override string[] GetExtraInfoArrayByName(string b) {
      string[] c = GetByName(b).GetKeyArray();
      return c;
    }

    /// <summary>
    /// ProcedureType maps to the owner, and unknown restriction names fall back to the category.
    /// </summary>
    protected internal override string GetNameFor(ModuleDescriptor b, string c) {
      if(StringUtil.Qn("CatalogName", c))
        return b.GetName();
      else if(StringUtil.Qn("SchemaName", c))
        return b.GetTitle();
      else if(StringUtil.Qn("ProcedureName", c))
        return b.GetCategory();
      else if(StringUtil.Qn("ProcedureType", c))
        return b.GetOwner();
      else
        return b.GetCategory();
    }

    /// <summary>
    /// Null entries compare as equal; otherwise the first field that differs decides the order.
    /// </summary>
    public override int CompareItems(ModuleDescriptor b, ModuleDescriptor c) {
      if(b!=null&&c!=null) {

        int e = CompareNames(b.GetName(), c.GetName());

        if(e!=0) {
          return e; }
        else {
          e = CompareNames(b.GetTitle(), c.GetTitle());
          if(e!=0) {
            return e; }
          else {
            return CompareNames(b.GetCategory(), c.GetCategory());
          }
        }
      }
      else {
        return 0;
      }
    }


    protected internal override string GetName(ModuleDescriptor b) {
      string c = b.GetCategory();

      return c;
    }

    protected internal override void ThrowIndexOutOfRange(int b) {
      throw new SinkException("SqlException", ErrorFactory.R("Invalid procedure index [{0}].", b)); 
    }

    protected internal override void ThrowKeyNotFound(string b) {
      throw new SinkException("SqlException", ErrorFactory.R("Invalid procedure name '{0}'", b)); 
    }

    protected internal override bool MatchesRestriction(ModuleDescriptor b, int c, string d, string e) {
      if(c==1001)
        return !b.IsHidden();
      else
        return base.MatchesRestriction(b, c, d, e);
    }
  }
}
