/*
 * Runs a delete. Tables with a parent table go to DNj, which rewrites the parent's collection.
 * Otherwise a request with no body is sent to the built URL, and success reports one affected row
 * through X.
 */
using EvdeFen.ODBCm;

namespace jwo230I {
 internal class DNM : DNN, bP {

  public void xw(fbM fbm) {
   jw(fbm);
   ERv erv = ((DgH)this).k.a();
   U(erv);
   if (!Hw.Fe(dqg.Lr("other:parentTable"))) {
    DNj dnj = new DNj();
    dnj.H(fbm, erv, dqg, ((DgH)this).C);
   } else {
    Dlf dlf = new Dlf(b, i, erv, dqg, ((DgH)this).C);
    ((Dgx) dlf).H();
    dlf.b(dwm, w);
    Dc dc = e(dlf.X());
    VELRIVIA velrivia = new VELRIVIA(dc, (Yz) null); // delete takes no body
    try {
     velrivia.Q();
    } catch (wv q) {
     n(velrivia, q);
     fbm.FE("@affectedrows", "0"); 
     fbm.jL();
     return;
    }
    X();
   }
  }

  public string PB() {
   string str = "";
   return str;
  }
 }
}
