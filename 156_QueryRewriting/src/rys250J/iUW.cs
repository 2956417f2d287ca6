/*
 * Lists function modules with FMODE 'R' from TFDIR, filtered by the StoredProcedureFilter setting.
 * It then looks up their short texts in TFTIT for the session language and sets ProcedureName and
 * Description once per name. The stage field tells CI whether a row carries a name or a
 * description, so all names are collected before the description reads start.
 */
using System;
using System.Linq;

namespace rys250J
{
  internal class iUW : iSU, AY, QiX
  {
    private string stage = "";

    private QiL<string> functionNames = new QiL<string>();

    private rkB<string, string> descriptions = new rkB<string, string>();

    public string xn()
    {
      string result = "";
      return result;
    }

    public void aY(iej context)
    {
      this.i(context);

      this.stage = "RetrieveName";
      
      string filter = this.R.tL("StoredProcedureFilter");
      // The default is "BAPI_C*", and "*" drops the name condition. Otherwise quotes are doubled
      // and '*' becomes '%', so "Z*" gives "FUNCNAME LIKE 'Z%'".
      if (tQ.nd(filter))
        filter = "BAPI_C*";
      if (filter.Equals("*"))
        filter = "FMODE = 'R'";
      else
        filter = "FMODE = 'R' AND FUNCNAME LIKE '" + filter.Replace("'", "''").Replace("*", "%") + "'";

      // Get the functions
      this.ebm.vB("Query", filter);
      this.ebm.vB("Table", "TFDIR");
      this.ebm.vB("Cols", "FUNCNAME");
      ((ieg)(object)context).wS(new iSF(), this.ebm, this);

      // Get their description
      this.stage = "RetrieveDesc";
      string language = this.Sv();

      int pageSize = this.R.uu("PageSize", 2000);
      iVA builder = new iVA();
      int offset = 0;
      // Names are read in pages of PageSize, default 2000, so 4500 names give pages of 2000, 2000
      // and 500.
      while (this.functionNames.to() - offset > 0)
      {
        pageSize = Math.Min(this.functionNames.to() - offset, pageSize);
        
        builder.i(0);
        for (int index = 0; index < pageSize; index++)
          AppendFunctionName(builder, this.functionNames.Co(index + offset), language);
        builder.pI(")");
        offset += pageSize;

        this.ebm.vB("Query", builder.ToString());
        this.ebm.vB("Table", "TFTIT");
        this.ebm.vB("Cols", "FUNCNAME, STEXT");
        ((ieg)(object)context).wS(new iSF(), this.ebm, this);
      }

      // Write all of the queued results
      WriteResults();
    }

    public new void CI(iXU row)
    {
      if (tQ.Eo(this.stage, "RetrieveName"))
      {
        this.functionNames.Add(row.pf("FUNCNAME").Trim());
      }
      else if (tQ.Eo(this.stage, "RetrieveDesc"))
      {
        this.descriptions.e(row.pf("FUNCNAME").Trim(), row.pf("STEXT"));
      }
    }

    private void AppendFunctionName(iVA builder, string name, string language)
    {
      if (tQ.nd(name))
        return;

      if (builder.l() == 0)
      {
        builder.pI("SPRAS = '").pI(language).pI("' AND FUNCNAME IN ('");
      }
      else
      {
        builder.pI(", '");
      }
      builder.pI(name).pI("'");
    }

    private void WriteResults()
    {
      foreach (string name in this.functionNames)
      {
        this.S.tH("ProcedureName", name);
        // Names without a TFTIT text get an empty Description.
        this.S.tH("Description", this.descriptions.ContainsKey(name) ? this.descriptions.l(name) : "");
        this.S.oC();
      }
    }
  }
}
