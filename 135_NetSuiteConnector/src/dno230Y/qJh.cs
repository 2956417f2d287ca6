/*
 * Lists every table returned by N.iP when it is called with three null arguments. Each table's
 * base attributes and its "other:" entries are passed to this.c.NB under fixed keys, followed by
 * one p.yK call per table. Three keys fall back to "false" when wn.sT accepts the stored value.
 */
using System;
using System.Data.SqlTypes;

namespace dno230Y
{
    /// <summary>
    /// Handler class for table information.
    /// </summary>
    internal class qJh : qmf , Vc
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
      hem[] list=null;
      try {
      list = N.iP(null, null, null);
      }catch(System.Exception){throw;}
      // The null test in the loop condition makes a null list from N.iP write nothing.
      for(int i=0; list != null && i < list.Length; i++)
      {
        this.c.NB("catalogname", list[i].W());
        this.c.NB("schemaname", list[i].b());
        this.c.NB("tablename", list[i].u());
        this.c.NB("tabletype", list[i].O());
        this.c.NB("description", list[i].r());
        // Joining the boolean with an empty string turns it into text, like every other value
        // here.
        this.c.NB("ishidden", list[i].I()+"");
        this.c.NB("internalid", list[i].hL("other:internalid"));
        this.c.NB("scriptid", list[i].hL("other:scriptid"));
        // If wn.sT accepts the stored value, the literal "false" is written, so "iscustomtable" is
        // always present.
        if(!(wn.sT(list[i].hL("other:iscustomtable"))))
        {
          this.c.NB("iscustomtable", list[i].hL("other:iscustomtable"));
        }
        else
        {
          this.c.NB("iscustomtable", "false");
        }

        this.c.NB("schemafile", list[i].hL("other:schemafile"));
        this.c.NB("namespaceuri", list[i].hL("other:namespaceuri"));
        this.c.NB("searchtype", list[i].hL("other:searchtype"));
        this.c.NB("searchname", list[i].hL("other:searchname"));
        this.c.NB("listname", list[i].hL("other:listname"));
        this.c.NB("subtype", list[i].hL("other:subtype"));
        this.c.NB("costingmethod", list[i].hL("other:costingmethod"));
        this.c.NB("joincolumnnames", list[i].hL("other:joincolumnnames"));
        this.c.NB("joincolumntypes", list[i].hL("other:joincolumntypes"));
        this.c.NB("joincriterianames", list[i].hL("other:joincriterianames"));
        this.c.NB("joincriteriatypes", list[i].hL("other:joincriteriatypes"));
        // The value is read from "supportgetdeleted" but written under "supportsgetdeleted", with
        // "false" as the fallback.
        if(!(wn.sT(list[i].hL("supportgetdeleted"))))
        {
          this.c.NB("supportsgetdeleted", list[i].hL("supportgetdeleted"));
        }
        else
        {
          this.c.NB("supportsgetdeleted", "false");
        }
        p.yK();              
      }//for
    }
  }//Handler class
}
