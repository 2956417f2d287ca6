/*
 * Runs a procedure as one JSON request. Input columns that have an xpath are written into the
 * body, and the owner-id input replaces {ID} in the URL. Output columns are mapped from the reply
 * at /json by their xpath.
 */
using EvdeFen.ODBCm;
using System;

namespace jwo230I {
 internal class DNl : DNN, bP {

  public void xw(fbM fbm) {
   jw(fbm);
   string pdfs = A.AP("PreferredDateFormats");
   string sbtv = ((DgH)this).k.a().M();
   EgT fIqs1 = lP.D(fbm, sbtv);
   string ID = null;
   DNz body = DNz.J();
   DfU worker = new DfU();
   for (int i1 = 0; i1 < fIqs1.O(); i1++) {
    string columnName = fIqs1.y(i1);
    int colType = fIqs1.W(i1);
    int colKind = fIqs1.g(i1);
    bool agg = Hw.Hs(fIqs1.qw(i1, "other:aggregate"), false);
    string idkind = fIqs1.qw(i1, "other:idkind");
    string xp = fIqs1.qw(i1, "other:xpath");
    // The owner id is required even though it goes only into the URL and never into the body.
    string val = fbm.dT(columnName);
    if (Hw.HY(idkind, "owner")) {
     ID = val;
     if (Hw.Fe(ID))
      throw DND.H("The input [{0}] must have a value to execute the [{1}] procedure.", new string[] { columnName, sbtv });
    } else if (Hw.Fe(xp))
     continue;
    else if (val != null && colType == 1) {
     // Values with colType 1 go into the body; aggregate ones are first converted with the
     // preferred date formats and written as vD<vv>.x.
     Egx<object> xpath = DNz.O(xp);
     if (!agg)
      body.M(body.t(), xpath, val);
     else {
      val = Dlf.H(colKind, val, pdfs);
      body.b(body.t(), xpath, vD<vv>.x, val);
     }
    } else if (colType == 6) {
     worker.g(xp, columnName.ToLower());
    }
   }
   string refPath = C(b, i, fbm);
   if (ID != null)
    refPath = refPath.Replace("{ID}", Hw.FX(ID));
   vA sa = new vA(fbm);
   sa.uh(worker);
   sa.M(false);
   sa.H("/json");
   Dc dc = e(refPath);
   dc.Fs("application/json");
   VELRIVIA velrivia = new VELRIVIA(dc, sa);
   velrivia.I(((object) body).ToString());
   try {
    velrivia.V();
   } catch (wv q) {
    // A 404 propagates, while other errors may pass quietly through n without writing a row here.
    if (velrivia.b().k() == 404)
     throw DND.D(q);
    n(velrivia, q);
   }
  }

  public string PB() {
   string str = null; 
   return str;
  }
 }

}
