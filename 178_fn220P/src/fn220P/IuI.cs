/*
 * Builds a submit address from s and the ReportId input, runs k.m and x inside a try whose finally
 * always calls k.c, and writes Success=true through cte.Du once neither call has thrown.
 */
using System;
using System.Drawing.Design;
using System.Data.Common;

namespace fn220P {
  internal class IuI : Iye, Mj {
    public void Ao(EvdeFen.ODBCm.SAPConcur.kwM input) {
      this.hM(input, false, null);
      string reportId = input.fl("ReportId");
      string url = s + "expense/expensereport/v1.1/report/" + reportId + "/submit";
      ctc.LS(url);
      try {
        try {
          k.m();
          x();
        } catch (Exception ex) {
          throw new hb("", fc.PE(ex));
        }
      } finally {
        k.c();
      }
      cte.Du("Success", "true");
      cte.Nc();
    }
    public string yS() {
      string result = null;
      return result;
    }
  }
}
