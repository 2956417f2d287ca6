/*
 * Submits a JSON body built by Dlf and parses the reply at /json through a DlY worker; tables with
 * a parent table go to DNj instead. For WorkersBusinessTitleChanges, TN swallows an error saying
 * the worker is the processing user and sets isProcessingUser. The same body is then sent again
 * with "?type=me" appended to the URL.
 */
using EvdeFen.ODBCm;
using System;

namespace jwo230I {
 internal class DNb : DNN, bP, Yj {

  public void xw(fbM fbm) {
   isProcessingUser = false;
   jw(fbm);
   ERv erv = ((DgH)this).k.a();
   U(erv);
   if (!Hw.Fe(dqg.Lr("other:parentTable"))) {
    DNj dnj = new DNj();
    dnj.H(fbm, erv, dqg, ((DgH)this).C);
   } else {
    Dlf dlf = new Dlf(b, i, erv, dqg, ((DgH)this).C);
    dlf.U(A.AP("PreferredDateFormats"));
    ((Dgx) dlf).H();
    dlf.b(dwm, w);
    DlY worker = new DlY(fbm);
    worker.Q(this);
    worker.uh(dlf.n());
    worker.M(false);
    worker.H("/json");
    Dc dc = e(dlf.X());
    dc.Fs("application/json");
    VELRIVIA velrivia = new VELRIVIA(dc, worker);
    DNz selBody = DNz.J();
    dlf.n(selBody, selBody.t());
    string body = selBody.ToString();
    velrivia.I(body);
    try {
     velrivia.V();
    } catch (wv q) {
     // Unlike other errors, a 404 always propagates here instead of passing quietly through n.
     if (velrivia.b().k() == 404)
      throw DND.D(q);
     n(velrivia, q);
     if (!isProcessingUser) {
      fbm.FE("@affectedrows", "0"); 
      fbm.jL();
     }
    }
    if (!isProcessingUser)
     return;
    // This is reached only when a processing-user error was swallowed; after a normal success the
    // method has already returned.
    SubmitAsSelf(dc, worker, body); // now Submit it
   }
  }

  private void SubmitAsSelf(Dc request, DlY worker, string body) {
   request.tR(request.tD()+"?type=me");
   worker.e();
   VELRIVIA velrivia2 = new VELRIVIA(request, worker);
   velrivia2.I(body);
   try {
    velrivia2.V();
   } catch (wv q) {
    if (velrivia2.b().k() == 404)
     throw DND.D(q);
    n(velrivia2, q);
    s.FE("@affectedrows", "0"); 
    s.jL();
   }
  }

  protected internal override bool TN(fY json) {
   if (!isProcessingUser && dqg.n().Equals("WorkersBusinessTitleChanges")) {
    json.p("/json/errors");
    int u = json.b();
    for (int i = 1; i <= u; i++) {
     json.p("/json/errors/"+"["+i+"]");
     if (!json.R("./error"))
      continue;
     json.p("./error");
     string message = json.j();
     if (message.Contains("Worker submitted is the processing user.")) {
      isProcessingUser = true;
      return true;
     }
    }
    // Moves the cursor back to the first error, because n looks up ./error relative to it when
    // base.TN declines.
    json.p("/json/errors/[1]");
   }
   return base.TN(json);
  }

  public void uT(fbM fbm) { 
   X();
  }

  public string PB() {
   string str = "";
   return str;
  }

  private bool isProcessingUser = false;
 }

}
