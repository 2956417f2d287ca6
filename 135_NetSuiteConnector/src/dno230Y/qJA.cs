/*
 * Answers a request for extra column information on one table. The table name is read from the
 * operation context, and the columns come from yX.f. For each column, in array order, a fixed set
 * of named string values is passed to p.NB, followed by one p.yK call. A missing table name raises
 * an error before any lookup.
 */
using System.Data.SqlTypes;

namespace dno230Y
{
    /// <summary>
    /// Handler class for extra column information.
    /// </summary>
    internal class qJA : qmf , Vc
    {
    public string GD()
    {
        string result = "";
        return result;
    }

    /// <summary>
    /// Default handler for this logical operation.
    /// </summary>
    /// <Param name="p">The operation context.</Param>
    public void FE(hKf p)
    {
      J(p);
      string tname = p.wm("tablename");
      if(wn.sT(tname))
      {
        // The message shows that this branch covers a table name that was not given, so no column
        // values are written at all.
        throw new DD("500", "A tablename must be specified to retrieve extra column information.");
      }
      else
      {
        AZb[] list = yX.f(p, tname);
        // The null test sits in the loop condition, so a null result from yX.f behaves like an
        // empty array and writes nothing.
        for(int i=0; list != null && i < list.Length; i++)
        {
          p.NB("catalogname", list[i].t());
          p.NB("schemaname", list[i].d());
          p.NB("tablename", list[i].O());
          p.NB("columnname", list[i].X());
          p.NB("datatypename", list[i].VS());
          // Numeric and boolean members are joined with an empty string, so every value passed to
          // NB is a string.
          p.NB("datatype", list[i].b()+"");
          p.NB("length", list[i].p()+"");
          p.NB("numericprecision", list[i].Y()+"");
          p.NB("numericscale", list[i].f()+"");
          p.NB("isnullable", list[i].Va()+"");
          p.NB("description", list[i].VO());
          p.NB("ordinal", list[i].a() + "");
          p.NB("isautoincrement", list[i].Vd()+"");
          p.NB("isdbgenerated",list[i].VV()+"");
          p.NB("isreadonly", list[i].Vt()+"");
          p.NB("iskey", list[i].Vm()+"");
          p.NB("ishidden", list[i].VE()+"");
          p.NB("internalcolumnname", list[i].hL("other:internalcolumnname"));
          p.NB("internaltype", list[i].hL("other:internaltype"));
          p.NB("customfieldlistname", list[i].hL("other:customfieldlistname"));
          p.NB("searchcolumn", list[i].hL("other:searchcolumn"));
          p.NB("selecttype", list[i].hL("other:selecttype"));
          p.NB("internalid", list[i].hL("other:internalid"));
          p.NB("scriptid", list[i].hL("other:scriptid"));
          p.NB("criteriatype", list[i].hL("other:criteriatype"));
          p.NB("values", list[i].hL("other:values"));
          // If wn.sT accepts the stored "other:iscustom" value, the literal "false" is written
          // instead, so the key is always present. The "islist" key below follows the same rule.
          if(!(wn.sT(list[i].hL("other:iscustom"))))
          {
            p.NB("iscustom", list[i].hL("other:iscustom"));
          }
          else
          {
            p.NB("iscustom", "false");
          }
          p.NB("criteriacolumnname", list[i].hL("other:criteriacolumnname"));
          p.NB("maxoccurance", list[i].hL("other:maxoccurance"));
          if(!(wn.sT(list[i].hL("other:islist"))))
          {
            p.NB("islist", list[i].hL("other:islist"));
          }
          else
          {
            p.NB("islist", "false");
          }
          p.NB("childtable", list[i].hL("other:childtable"));
          
          // Called once per column, after all of that column's values have been passed to NB.
          p.yK();
        }//for
      }//else
    }
  }//Handler class
}
