/*
 * Changes one entry in a collection embedded in a parent resource. It fetches the parent as JSON,
 * finds the array at the table's repeatPath, then adds, updates or removes an entry there. The
 * whole body is sent back with the HTTP method named by updateMethod, and for inserts the reply
 * supplies the new entry's id. H must run first, because it sets the body, builder, entries and
 * repeatPath that the other methods use.
 */
using EvdeFen.ODBCm;
using System;

namespace jwo230I {
 internal class DNj : DNN, Yj {

  private DNz body = null;
  private Dlf builder = null;
  private vv entries = null;
  private string repeatPath;

  public void H(fbM fbm, ERv erv, fIq table, KI columns) {
   jw(fbm);
   dqg = table;
   ((DgH)this).C = columns;
   builder = new Dlf(base.b, base.i, erv, table, columns);
   builder.U(A.AP("PreferredDateFormats"));
   ((Dgx)builder).H();
   builder.b(dwm, w);
   string up = table.Lr("other:updateMethod");
   // A missing parent is an error only for inserts; for updates and deletes, y reports zero rows
   // and returns null.
   DNK dnk = y(builder.wG(), erv is Ecj);
   if (dnk == null)
    return;
   body = dnk.U();
   repeatPath = table.Lr("other:repeatPath");
   Egx<object> r = DNz.O(repeatPath);

   // For PATCH, the repeat path is passed to body.g before the collection is looked up.
   if (up.Equals("PATCH"))
    body.g(r);

   entries = body.l(body.t(), r);
   // setup the collection to the right type
   if (entries.n() != vD<vv>.j)
    entries.a(vD<vv>.j);
   dnk = null;
   bool success = false;
   // Only inserts keep a reader for the reply, so only inserts read back an id. A statement of any
   // other kind leaves success false and reports zero rows.
   if (erv is Ecj) {
    AddEntry();
    success = true;
    dnk = new DNK();
   } else if (erv is ENx) {
    success = UpdateEntry();
   } else if (erv is EcS) {
    success = DeleteEntry(up);
   }
   if (!success) {
    fbm.FE("@affectedrows", "0"); 
    fbm.jL();
    return;
   }
   Dc dc = e(builder.X());
   dc.Fs("application/json");
   VELRIVIA velrivia = new VELRIVIA(dc, dnk);
   velrivia.I(((object) body).ToString());
   try {
    velrivia.t(up); // can be PUT (replace all) or POST or PATCH
   } catch (wv q) {
    n(velrivia, q);
    fbm.FE("@affectedrows", "0"); 
    fbm.jL();
    return;
   }
   if (dnk != null) {
    // get the ID to return to the user
    DNz ret = dnk.U();
    vv retarr = ret.n(ret.t(), r);
    if (retarr == null) {
     fbm.FE("@affectedrows", "0");
     fbm.jL();
     return;
    }
    // The new entry is taken to be the last array item: with three items it reads index 2 and
    // returns that item's id field as output column "id".
    int p = retarr.p().H()-1;
    vv arrval = retarr.p(p);
    vv id = ret.S(arrval, "id");
    fbm.FE("Id".ToLower(), id.H()); 
   }
   X();
  }

  private void AddEntry() {
   Transform(); // transform
   // Creates an entry in the collection with body.M, then builder.n fills it from the statement's
   // values.
   vv sess = body.M((string) null, entries);
   builder.n(body, sess);
  }

  private bool UpdateEntry() {
   string s = builder.e("Id");
   // Finds the entry that matches the Id value; if none is found, the caller reports zero affected
   // rows.
   vv sess = body.I(entries, s);
   if (sess == null)
    return false;
   Transform(); // transform
   builder.n(body, sess);
   return true;
  }

  private bool DeleteEntry(string updateMethod) {
   string s = builder.e("Id");
   vv sess = body.I(entries, s);
   if (sess == null)
    return false;
   body.f(sess, null);
   Transform(); // transform
   return true;
  }

  /// <summary>
  /// For key columns allowed in INSERT or UPDATE, collects each xpath after DDE.vj trims it by
  /// repeatPath's length. Then, for every entry, it passes each field found at those paths to
  /// body.f together with that entry.
  /// </summary>
  private void Transform() {
   Egx<Egx<object>> bodyPaths = new Egx<Egx<object>>(); // a collection of paths (reconstitute later as objects) for the DNz
   for (int i = 0; i < ((DgH)this).C.O(); i++) {
    Ezf q = ((DgH)this).C.t(i);
    if (Hw.Fe(q.Lr("other:idkind"))) // only filled for ids and owner ids
     continue;
    if (Hw.Fe(q.Lr("other:internalname")))
     continue;
    string xpath = q.Lr("other:xpath");
    if (Hw.Fe(xpath))
     continue;
    string ops = q.Lr("other:operations");
    bool eligible = ops.Contains("INSERT") || ops.Contains("UPDATE");
    if (eligible) {
     Egx<object> g = DNz.O(DDE.vj(xpath, repeatPath.Length));
     bodyPaths.Add(g);
    }
   }   
  DfS<vv> target = entries.p();
  foreach(vv each in target) {
   Dfl<Egx<object>> paths = bodyPaths.I();
   try {
    while (paths.MoveNext()) {
     Egx<object> afield = paths.get_Current();
     vv field = body.n(each, afield);
     if (field == null)
      continue;
     body.f(field, each);
    }
   } finally {
    if (paths != null)
     ((IDisposable)paths).Dispose();
   }
  }
 }

  /// <summary>
  /// Writes only the collected output values through g.
  /// </summary>
  public void uT(fbM fbm) { 
   g();
  }
 }
}
