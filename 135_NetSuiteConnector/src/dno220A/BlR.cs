/*
 * Lists active custom transaction types with one Boo query and writes the internal id, script id
 * and name of each returned row through context, calling context.Fx once per row. Rows arrive
 * through gc into dhu, which is cleared just before the query.
 */
using System.Data.Common;
using EvdeFen.ODBCm.NetSuite;
using NetSuite;
using NetSuite.Services;

namespace dno220A {
  class BlR : BMq, Wl, Gi {

    public string gS() // TestConnection
    {
      string result = "";
      return result;
    }

    public void Yq(UJv context) // GetCustomTransactionType
    {
      A(context);

      this.l.tg("customizationtype", "customTransactionType");
      this.l.tg("includeinactives", "false");
      dhu.Clear();
      X(new Boo(), context, this.l, this);
      this.l.Ja("basereftype");
      this.l.Ja("type");
      this.l.Ja("internalid");
      this.l.Ja("scriptid");
      for (int i = 0; i < dhu.E(); ++i) {
        UHE row = dhu.K(i);
        context.ne("internalid", row.JD("customizationref_internalid"));
        context.ne("scriptid", row.JD("customizationref_scriptid"));
        context.ne("name", row.JD("name"));
        context.Fx();
      }
    } // GetCustomTransactionType

    public void gc(UHE row) {
      dhu.Add(row);
    }

  } // BlR
} // dno
