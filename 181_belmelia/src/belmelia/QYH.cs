/*
 * Specializes the batch writer for insert-style requests, with a default method of POST. When
 * base.H is false, yv hands the work to u with "insert". Otherwise it runs the batched flow of L
 * with If-Match headers turned off. Each row's URL is built from v or Q plus the row's key path,
 * and bodies are built in create mode.
 */
using System;
using Microsoft.Win32;
using System.Web;



namespace belmelia {
  internal class QYH : QFz {
    protected internal string v;
    protected internal string Q;

    /// <summary>
    /// This U hides the base class's U of another type; L and b still use the base field.
    /// </summary>
    internal vJd<string,vvU> U = new vJd<string, vvU>();
    /// <summary>
    /// This string H hides the base bool H, so the flag is reached as base.H.
    /// </summary>
    protected internal string dtu = "", H = "";
    protected internal Hzr dtw;  
    protected internal bool dtv = true;//batch url ends with "/" or not
    public string X() {
      string result = "";
      return result;
    }
    protected internal override string lK() {
      string method = rH.Do(((QFF)this).N.BI(""), "POST");
      return method;
    }
    public override void yv(QQU context) {
      this.dtw = (Hzr)context.Ox("query");
      this.F(context, this.dtw.o());
      ((QFF)this).N.gx("useidurl", "" + this.dsq);
      // base.H holds when no statement was selected or when the HGT statement's e() is non-null.
      base.H = dtm == null || ((HGT)dtm).e() != null;
      if(!base.H) {
        u(context, U, new QpW(), H, dtu, "", "insert", null);
      } else {
        Q = rH.Do(((QFF)this).N.BI("batch_tablehref"), this.dtq.dE("other:TableHref"));
        // Clearing dss means base.S adds no If-Match header.
        this.dss = false;
        L(context);
      }
    }
    protected internal override void S(int index, string contentType, QYG batchset, FN reader, FW columnMap, string url) {
      string keyPath = HD(reader);
      // Example: with Q "Orders", key path "(1)" and dtv true, the URL is "Orders(1)/"; v takes
      // Q's place when the rH.Le test fails for v.
      string entityUrl = (!rH.Le(v) ? v : Q) + keyPath + (this.dtv ? "/" : "");
      base.S(index, contentType, batchset, reader, columnMap, rH.Do(url, entityUrl));
    }

    protected internal override string aE(string contentType, FN reader, FW columnMap) {
      string body = this.b(contentType, reader, columnMap, true);
      return body;
    }
    protected internal override void lx() {
      vQl properties = QFF.v(this.dsu, this.dsn, ((QFF)this).N, this.dtm.PN().s(), this.dtm.PN().j(), this.dtm.Y(), true);

      string contentType = this.o(properties);
      // XML content types get RepeatPath set just before the batch is executed.
      if(contentType.Contains("xml")) {
        ((QFF)this).N.gx("RepeatPath", "/entry/content/properties");
      }
    }
  }
}
