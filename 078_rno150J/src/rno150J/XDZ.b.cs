/*
 * Runs a named operation and sends its results to the output: ht builds the ccb parameter record
 * from the request and resolves operationname through XDD.w.r. It passes both to aF with this
 * object as the row callback. he converts each returned XCW to an XeC and queues it in cca. o()
 * then writes each queued value into the record from P.Be() and calls BL once per item.
 */
using System;

using EvdeFen.Sqlite;

namespace rno150J {
  internal class XDZ : XDD, vb, Dp {
    public void ht(XqY a) {
      this.P = a;
      this.ccb = a.BB();
      XDY.l(a, this.ccb);

      // These writes come after XDY.l, so both keys end up empty whatever that call placed in ccb.
      this.ccb.en("token", "");
      this.ccb.en("secret_key", "");

      XUG.VV(a.Bn(), this.ccb, false);

      String cc = a.Bg("operationname");
      this.cca.Clear();
      ((XqM)a).aF(XDD.w.r(cc), this.ccb, this);
      this.o();
    }

    public void o() {
      for (int i = 0; i < this.cca.c(); i++) {
        XeC d = ((XeC)cca.K(i));
        XeC b = ((XCX)this.P.Be()).K();
        b.i(d.v());
        this.P.BL();
      }
    }

    public String ea() {
      XOW oa = new XOW();
      oa.CB("<rsb:info                     desc='Executes a stored procedure.'>");
      oa.CB("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
      oa.CB("<input name='*'               desc='Inputs may vary for various operations.' />");
      oa.CB("<output name='id'             desc='Id of the returned entity.' />");
      oa.CB("<output name='*'              desc='Entities may be returned with many values.' />");
      oa.CB("</rsb:info>");
      String Gj = oa.ToString();
      return Gj;
    }

    public void he(XCW a) {
      XeC d = ((XCX)a).K();
      this.cca.Add(d);
    }
  }
}
