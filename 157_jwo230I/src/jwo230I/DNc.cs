/*
 * Runs a named report. It looks up the report's URL and columns, flattens the query parameters
 * into name/value pairs and streams the response through callbacks on this object. Body bytes pass
 * through a utf-8 decoder into the DNv parser, which is told which repeating paths form rows. A
 * non-200 status switches capture to errorBody, and after the request any captured text or failure
 * becomes an exception; parser.uA runs only when neither is present.
 */
using EvdeFen.ODBCm;
using System;

namespace jwo230I {
 internal class DNc : DNT, bP, Dx, YT {

  /// <summary>
  /// Set by a non-200 status or a reported error code; while it is set, body bytes are stored here
  /// instead of being decoded.
  /// </summary>
  private qP errorBody;
  /// <summary>
  /// The first exception seen, from decoding or from the request; once it is set, further bytes are
  /// ignored.
  /// </summary>
  private Exception failure;

  private HD decoder;
  private Tq parser;
  private string[] parameters;

  private bool subrepeats;

  public void xw(fbM fbm) {
   jw(fbm);
   EUj fs = ((EUj)fbm.dZ("query"));
   ENI eni = fs.f();
   string report = eni.M();
   subrepeats = DUq.e(base.A);
   fIq[] fIqs;
   try {
    fIqs = base.A.iL(base.A.Ao(), "Reports", report);
   } catch (Exception e) {
    throw DND.D(e);
   }
   if (fIqs.Length == 0)
    throw DND.H("No report found with the name: {0}.", new string[] { report });
   string URL = fIqs[0].Lr("other:ReportURL");
   if (Hw.Fe(URL))
    throw DND.H("Report view [{0}] did not set a report URL.", new string[] { report });
   KI ki = lP.R(base.A, base.A.Ao(), "Reports", eni.M());
   DNA dna = new DNA(ki);
   dna.I(eni.cw());
   Egx<string> egx = dna.O();
   fgH<string, string> fgh = dna.I();
   Dfx dfx = Hw.lt(fgh);
   // Example: parameters a=1 and b=2 become {"a","1","b","2"}, in the order the iterator yields
   // them.
   parameters = new string[fgh.b() * 2];
   for (int index = 0; dfx.TA(); index += 2) {
    string name = (string)dfx.Tq();
    string value = fgh.t(name);
    parameters[index] = name;
    parameters[index+1] = value;
   }
   decoder = new HD("utf-8", this);
   parser = new DNv(fbm, subrepeats, parameters);
   parser.V(false);
   parser.y(false);
   parser.iF(dna.H(false));
   parser.iL(dna.H(true));
   parser.k("root");
   parser.W(true);
   // The report entry path is always a row path; subrepeat paths from columns are added without
   // duplicates.
   Egx<string> ptrz = new Egx<string>();
   ptrz.Add("/Report_Data/Report_Entry");
   if (subrepeats) { // time to find the subrepeats
    ERR<ERN> errn = eni.cT().J();
    while(errn.MoveNext()) {
     ERN ern = errn.get_Current();
     // An ENK item adds the subrepeat path of every report column, while an EcU item adds only its
     // own column's path.
     if (ern is ENK) {
      for (int i = 0; i < ki.O(); i++) {
       string subr = ki.qw(i, "other:Subrepeat");
       if (!Hw.Fe(subr) && !ptrz.Contains(subr))
        ptrz.Add(subr); 
      }
      continue;
     }
     if (ern is EcU) {
      Ezf ezf = ki.k(ern.X());
      string subr = ezf.Lr("other:Subrepeat");
      if (!Hw.Fe(subr) && !ptrz.Contains(subr))
        ptrz.Add(subr); 
      continue;
     }
    }
   }
   parser.iP(ptrz);
   DE de = new DE(H(URL, false, egx));
   de.X(this);
   try {
    de.H();
   } catch (Exception e) {
    // Keeps an earlier decoding failure rather than the request's exception.
    if (failure == null)
     failure = e;
   } finally {
    de.X();
   }
   string s = null;
   if (errorBody != null)
    s = errorBody.D();
   if (failure != null)
    s = Hw.ayh(s, Hw.ta(failure));
   // This text raises EvT instead of the general wv error.
   if (s != null && s.Contains(" is not a valid ID value for type "))
    throw new EvT(s);
   if (!Hw.Fe(s)) {
    if (failure != null)
     throw new wv("Workday", s, failure);
    else
     throw new wv("Workday", s);
   }
   parser.uA();
  }

  public string PB() {
   string str = null;
   return str;
  }

  /// <summary>
  /// Character callback that forwards each chunk to the parser.
  /// </summary>
  public void um(char[] chars, int offset, int length) {
   parser.ui(chars, offset, length);
  }

  /// <summary>
  /// Any status other than 200 starts error capture, so later body bytes are kept as text rather
  /// than parsed.
  /// </summary>
  public void K(string protocol, int status, string description) {
   if (status != 200) {
    errorBody = new qP();
   }
  }

  /// <summary>
  /// Example: code 500 with message "timeout" gives "[500] timeout"; a wv raised while writing is
  /// ignored.
  /// </summary>
  public void uu(int code, string message) {
   // Records the message unless error body bytes have already been captured.
   if (code != 0 && (errorBody == null || errorBody.l() == 0)) {
    errorBody = new qP();
    try {
     errorBody.k("[").k("" + code).k("] ").k(message);
    } catch (wv) {
    }
   }
  }

  public void A(int channel, byte[] data, int offset, int length) {
   if (failure != null)
    return;
   if (errorBody != null) {
    try {
     // The size is checked before appending, so the buffer can pass 8192 by up to one chunk: at
     // 8000 bytes a 1000-byte chunk brings it to 9000, and later chunks are dropped.
     if (errorBody.l() < 8192) {
      errorBody.I(data, offset, offset + length);
     }
    }
    catch (wv) {
    }
   } else {
    try {
     decoder.b(data, offset, length);
    } catch (Exception e) {
     failure = e;
    }
   }
  }

  /// <summary>
  /// The remaining callbacks are empty, so their events have no effect on this operation.
  /// </summary>
  public void um(int code, string text) {
  }

  public void B(string name, int code, string text) {
  }

  public void ui(int code, string text) {
  }

  public void uq(string name, string value) {
  }

  public void d(int code, string name, string value) {
  }

  public void uA(string text, bool[] flags) {
  }

  public void i(string first, string second, string third, string fourth, string fifth, bool flag) {
  }

  public void A(byte[] data, string first, string second, string third, bool[] flags) {
  }

  public void Z(string text) {
  }

  public void um(int code) {
  }

  public void h(int code) {
  }

 }

}
