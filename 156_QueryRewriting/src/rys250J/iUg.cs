/*
 * Routes a table read by the table's other:saptabletype: an empty value or "SAPTable" goes to
 * iUn.P, and any other value to iUk.A.
 */
using System;

namespace rys250J
{
  internal class iUg : iSU, AY
  {
    public string xn()
    {
      string result = "";
      return result;
    }

    public void aY(iej context)
    {
      this.i(context);
      rek table = LX.Da(context, context.RC("tablename"), true);
      string tableType = table.gE("other:saptabletype");
      if (tQ.nd(tableType) || "SAPTable".Equals(table.gE("other:saptabletype")))
      {
        new iUn().P(context);
      }
      else
      {
        new iUk().A(context);
      }
    }
  }
}
