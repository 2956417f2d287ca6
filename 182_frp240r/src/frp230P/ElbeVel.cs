/*
 * Adapts column type names and identifier quoting for a target dialect. PW rewrites a column's
 * type through typeMap before the base formatting runs. Db doubles embedded double quotes to match
 * the '"' quote that PZ returns. PE picks TpZ.t over TpZ.X once Pj has seen p.h or N has been
 * called.
 */
using System.Data.CData.Client;

namespace frp230P
{
class ElbeVel : xSy
{
  private bool alternateMode = false;

  private static Idc<string, string> typeMap;

  private static Idc<string, string> booleanTypes;

  static ElbeVel()
  {
    typeMap = new Idc<string, string>();
    booleanTypes = new Idc<string, string>();

    typeMap.Kq("DOUBLE", " DOUBLE PRECISION");
    typeMap.Kq("FLOAT", " REAL");
    typeMap.Kq("DATETIME", " TIMESTAMP");

    // THH.N decides which one of two mappings is added: BIT becomes BOOLEAN, or TINYINT becomes
    // BIT.
    if (!THH.N)
    {
      typeMap.Kq("BIT", " BOOLEAN");
    }
    else
    {
      typeMap.Kq("TINYINT", " BIT");
    }

    booleanTypes.Kq("BOOLEAN", "");
    
    booleanTypes.Kq("BOOL", "");
  }

  public override string PW(xSL column)
  {
    // Mapped names keep a leading space, so the boolean lookup trims the mapped value.
    if (column.p != null)
    {
      string typeName = column.p.ToUpper();
      if (typeMap.ContainsKey(typeName))
      {
        // Example: "float" becomes " REAL". With THH.N false, "bit" becomes " BOOLEAN", and its
        // trimmed form is found in booleanTypes.
        column.p = typeMap.l(typeName);
        typeName = column.p;
      }

      if (booleanTypes.ContainsKey(typeName.Trim()))
      {
        column.A = booleanTypes.l(typeName.Trim());
      }
    }

    string result = base.PW(column);
    return result;
  }

  public override string Db(string value, string str, string path)
  {
    // Example: a"b is returned as a""b.
    string escaped = NW.CL(value) ? value : value.Replace("\"", "\"\"");
    return escaped;
  }

  public override string Pj(xpM p)
  {
    if (p.h)
    {
      
      alternateMode = true;
    }
    string result = base.Pj(p);
    return result;
  }

  public override char PZ()
  {
    const char quote = '"';
    return quote;
  }


  public override xSx PE()
  {
    xSx mode = alternateMode ? TpZ.t : TpZ.X;
    return mode;
  }

  public void N()
  {
    alternateMode = true;
  }
}
}
