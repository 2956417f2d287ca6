/*
 * Shared base for the REST operations: it resolves the target table and its columns, builds
 * authorized requests, turns error responses into readable exceptions and writes output rows.
 * Subclasses call U to set dqg and C before the other helpers, since those helpers read both.
 * Output values named in dwn can be replaced by tokens that bind a value to its table name with a
 * 32-bit FNV-1a hash, and the static S checks such a token and returns its text.
 */
using EvdeFen.ODBCm;
using System;

namespace jwo230I {
 internal class DNN : DgP {

  /// <summary>
  /// dwm and w are parallel lists of output names and values that g writes; item i of one pairs
  /// with item i of the other.
  /// </summary>
  protected internal Egx<string> dwm;
  protected internal Egx<string> w;
  /// <summary>
  /// Names the output columns whose values k replaces with tokens.
  /// </summary>
  protected internal Egx<string> dwn;

  /// <summary>
  /// Creates fresh lists before the base setup so that no names or values remain from an earlier
  /// run.
  /// </summary>
  protected internal override void vZ(fbM fbm, bool f) {
   dwm = new Egx<string>();
   w = new Egx<string>();
   dwn = new Egx<string>();
   base.vZ(fbm, f);
  }

  /// <summary>
  /// Fails before any request when no access token is set. Otherwise it sends the token as a Bearer
  /// header and tells the request where the message and code sit in a JSON error response.
  /// </summary>
  protected internal Dc e(string url) {
   string token = Y.Kx("token");
   if (Hw.Fe(token))
    throw DND.H("AuthScheme=OAuth but no OAuth credentials found. Please set InitiateOAuth=GETANDREFRESH or provide an OAuthAccessToken.", new string[0]);
   Dc request = new Dc(Y, A.Aj());
   request.V("Bearer " + token);
   request.tR(url);
   fgH<string, string[]> errorPaths = new fgH<string, string[]>();
   errorPaths.xK("errormessagepath", new string[] { "/json/error" });
   errorPaths.xK("errorcodepath", new string[] { "/json/code" });
   request.Fg(errorPaths);
   return request;
  }

  /// <summary>
  /// Fetches url into a DNK buffer. A 404 is rethrown only when failOnMissing is set. Any other
  /// failure that n lets pass reports zero affected rows and returns null, so callers must check
  /// for null.
  /// </summary>
  protected internal DNK y(string url, bool failOnMissing) {
   Dc request = e(url);
   DNK reader = new DNK();
   VELRIVIA call = new VELRIVIA(request, reader);
   try {
    call.H();
   } catch (wv q) {
    if (call.b().k() == 404 && failOnMissing)
     throw DND.D(q);
    n(call, q);
    s.FE("@affectedrows", "0");
    s.jL();
    return null;
   }
   return reader;
  }

  /// <summary>
  /// For each non-aggregate column that has both operations and an xpath, and whose operations lack
  /// UPDATE, looks up that path in body and passes the found field to body.f with null, the same
  /// call DeleteEntry uses to drop an entry.
  /// </summary>
  protected internal void y(DNz body) {
   for (int index = 0; index < base.C.O(); index++) {
    string operations = base.C.qw(index, "other:operations"),
    xpath = base.C.qw(index, "other:xpath");
    bool aggregate = Hw.Hs(base.C.qw(index, "other:aggregate"),false);
    if (Hw.Fe(operations) || Hw.Fe(xpath) || aggregate)
     continue;
    if (!operations.Contains("UPDATE")) {
     Egx<object> egx = DNz.O(xpath);
     vv field;
     if ((field = body.n(body.t(), egx)) == null)
      continue;
     body.f(field, null);
    }
   }
  }

  /// <summary>
  /// Returns normally for a 404, for an error that TN reports as handled, or when the first error
  /// contains "not found: "; callers then report zero rows. Otherwise it needs a JSON body whose
  /// errors array has a first item with an error field, or the original error is rethrown.
  /// </summary>
  protected internal void n(VELRIVIA call, Exception error) {
   if (call.b().k() == 404)
    return;
   if (error is qN)
    throw DND.D(error);
   fY json = new fY();
   json.j(true);
   try {
    json.C(Hw.Vr(call.M(), Hw.axt));
    json.Y();
   } catch (Exception) {
    throw DND.D(error);
   }
   if (!json.R("/json/errors/[1]"))
    throw DND.D(error);
   json.p("/json/errors/[1]");
   if (!json.R("./error"))
    throw DND.D(error);
   if (TN(json))
    return; 
   json.p("./error");
   string text = Hw.Pm(json.j());
   if (text.Contains("not found: "))
    return;
   // Example shape: two errors give "Multiple errors occurred:\n - [c1] msg1. Field: p1\n - [c2]
   // msg2\n", while a single error gives just "[c] msg".
   DDv message = new DDv();
   json.p("/json/errors");
   int count = json.b();
   if (count > 1)
    message.Kh("Multiple errors occurred:\n");
   for (int i = 1; i <= count; i++) {
    json.p("/json/errors/[" + i + "]");
    if (count > 1)
     message.Kh(" - ");
    if (json.R("./code")) {
     json.p("./code");
     message.Kh("[");
     Hw.go(json.j(), true, message);
     message.Kh("] ");
     json.p("..");
    }
    json.p("./error");
    Hw.go(json.j(), true, message);
    json.p("..");
    if (json.R("./path")) {
     json.p("./path");
     // Adds a period before the field name only when the text does not already end with one.
     if (!message.ToString().EndsWith("."))
      message.Kh(".");
     message.Kh(" Field: ");
     Hw.go(json.j(), true, message);
     json.p("..");
    }
    if (count > 1)
     message.Kh("\n");
   }
   throw new wv("Workday", message.ToString(), error);
  }

  /// <summary>
  /// Hook for subclasses: returning true makes n treat the error as handled. The cursor is on the
  /// first error item when this is called.
  /// </summary>
  protected internal virtual bool TN(fY json) {
   bool handled = false;
   return handled;
  }

  /// <summary>
  /// Resolves the table from the statement's schema and kind, passing A.Ao() and "REST" as the
  /// second arguments to Hw.ayh, then loads that table's column list into C.
  /// </summary>
  protected internal void U(ERv erv) {
   ENq eq = erv.cj();
   string schema = Hw.ayh(eq.S(), A.Ao()), kind = Hw.ayh(eq.C(), "REST");
    dqg = lP.s(A, schema, kind, eq.W(), true, true);
   base.C = lP.R(A, dqg.t(), dqg.k(), dqg.n());
  }

  /// <summary>
  /// Example: the name "workers" returns {"WORKERS.RSD"} when the catalog has that file; an empty
  /// or unknown name returns the whole list from catalog.f().
  /// </summary>
  protected internal string[] W(KN catalog, string name) {
   if (!Hw.Fe(name)) {
    string file = name.ToUpper() + ".RSD";
    if (catalog.t(file) != null)
     return new string[]{file};
   }
   return catalog.f().b();
  }

  protected internal void g() { 
   // Assumes w holds at least as many items as dwm.
   for (int i = 0; i < dwm.cE(); i++) {
    s.FE(dwm.vw(i), w.vw(i));
   }
  }

  /// <summary>
  /// Skips empty values. Each token carries the current table name, so S accepts it back only for
  /// that same table.
  /// </summary>
  protected internal void k() { 
   DIw values = s.jP();
   Dfl<string> names = dwn.I();
   try {
    while (names.MoveNext()) {
     string name = names.get_Current();
     string value = values.Kx(name);
     if (Hw.Fe(value))
      continue;
     s.FE(name, CreateToken(value, dqg.n()));
    }
   } finally {
    if (names != null)
     ((IDisposable)names).Dispose();
   }
  }

  protected internal void X() {
   bool jd = s.jP().jd();
   DIw copy = s.jv();
   copy.Kc(jd);
   Hw.kB(s.jP(), copy, false);
   s.FE("@affectedrows", "1");
   s.jL();
   s.jP().Kc(jd);
   g();
   Hw.kB(copy, s.jP(), false); // copy back
   s.jL();
  }

  /// <summary>
  /// Token layout: four bytes written by dal.jx holding the hash of the marker text, the table and
  /// the value, then the value encoded with Hw.axt, all passed to Hw.PI.
  /// </summary>
  private string CreateToken(string value, string table) {
   int hash = Hash((int) FnvOffsetBasis, "wdtokenkey");
   hash = Hash(hash, table);
   hash = Hash(hash, value);
   try {
    DAl dal = new DAj(4+value.Length);
    dal.jx(hash);
    dal.vT(value, Hw.axt);
    return Hw.PI(dal.Th());
   } catch (Exception e) {
    throw DND.D(e);
   }
  }

  /// <summary>
  /// Example: host "h", version "v1", an empty apiPrefix and apiPath "/workers" give
  /// "h/ccx/api/v1/workers".
  /// </summary>
  public static string S(string host, // base url
             string version, // API version for this action
             fIq fq
     ) {
   return host+"/ccx/api"+fq.Lr("other:apiPrefix")+"/"+version+fq.Lr("other:apiPath");
  }

  /// <summary>
  /// Same layout as the overload above, but it reads the prefix and path from fbm instead of from
  /// the table.
  /// </summary>
  public static string C(string host, // base url
             string version, // API version for this action
             fbM fbm
     ) {
   return host+"/ccx/api"+fbm.dT("other:apiPrefix")+"/"+version+fbm.dT("other:apiPath");
  }

  /// <summary>
  /// Decides whether column is a key column for table. No idkind gives false, and any
  /// changeTableMode gives true. An owner table accepts "owner"; otherwise, unless collectionOnly
  /// is set, a parent table needs "parent" and an owner table needs "id". Example: an owner table,
  /// no parent table, idkind "id" and collectionOnly false give true.
  /// </summary>
  public static bool U(fIq table, Ezf column) {
   bool hasOwner = !Hw.Fe(table.Lr("other:ownerTable"));
   bool hasParent = !Hw.Fe(table.Lr("other:parentTable"));
   string changeMode = table.Lr("other:changeTableMode");
   bool collectionOnly = Hw.Hr(table.Lr("other:collectionOnly"), false);
   string idkind = column.Lr("other:idkind");
   if (Hw.Fe(idkind))
    return false;
   if (!Hw.Fe(changeMode))
    return true;
   if (hasOwner && Hw.HY(idkind, "owner"))
    return true;
   if (!collectionOnly) {
    if (hasParent)
     return Hw.HY(idkind, "parent");
    if (hasOwner)
     return Hw.HY(idkind, "id");
   }
   return false;
  }

  /// <summary>
  /// Reverses CreateToken. It rejects input that fails to decode or has no text after the four-byte
  /// prefix, recomputes the hash over the marker, the table and the text, and returns the text only
  /// if that hash equals the prefix read by DAU.R.
  /// </summary>
  public static string S(string token, string table) {
   byte[] theTok;
   try {
    theTok = Hw.PX(token);
   } catch (Exception) {
    throw DND.H("Could not validate collection token. Must be generated by a SELECT from the same table.", new string[0]);
   }
   // toktext = octets 5 - n
   // prefix is the first 4 octets
   if (theTok.Length <= 4)
    throw DND.H("Could not validate collection token. Must be generated by a SELECT from the same table.", new string[0]);
   string toktxt = Hw.kX(theTok, 4, theTok.Length-4);
   // compute the hash on the key
   int hash = Hash((int) FnvOffsetBasis, "wdtokenkey");
   hash = Hash(hash, table);
   hash = Hash(hash, toktxt);
   int prefix;
   try {
    prefix = DAU.R(theTok, 0);
   } catch (Exception e) {
    throw DND.D(e);
   }
   if (prefix != hash)
    throw DND.H("Could not validate collection token. Must be generated by a SELECT from the same table.", new string[0]);
   return toktxt;
  }

  /// <summary>
  /// FNV-1a over UTF-16 code units: each char is XORed in, then the result is multiplied by the
  /// prime and only the low 32 bits are kept. An empty text returns hash unchanged.
  /// </summary>
  private static int Hash(int hash, string text) {
   int c = 0;
   for (; c < text.Length; ) {
    hash = (int) (((uint) (hash ^ ((int) text[c]))) * FnvPrime);
    c++;
   }
   return hash;
  }

  private static long FnvPrime = 16777619L;
  /// <summary>
  /// The basis is larger than int.MaxValue, so the (int) casts in callers wrap it to a negative
  /// value with the same 32 bits.
  /// </summary>
  private static long FnvOffsetBasis = 2166136261L;
 }
}
