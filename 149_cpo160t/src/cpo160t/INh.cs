/*
 * Keeps the request settings and response values of an HTTP client whose request step Io and
 * result cK are supplied by a subclass. Callers configure parameters, form pairs, body, headers
 * and options through the setters, then call a verb method; each one records the verb in bwg,
 * optionally the target in D, runs Io() and returns cK(). The body comes from bwf or, failing
 * that, from the GR pairs encoded by T. LX resets the per-request maps and body file so one
 * instance can serve several calls, while settings such as the HTTP version, initially 1.1,
 * survive it.
 */
using System;
using System.IO;

namespace cpo160t {
   internal abstract class INh : INF {
      #region field IuS n
      protected internal IuS n;
      #endregion

      #region abstract methods
      protected internal abstract void Io();
      public abstract void GG(string e, string f);
      public abstract string LM();
      public abstract string cP();
      public abstract int LZ();
      public abstract string ce();
      public abstract string cK();
      public abstract byte[] cR();
      public abstract Stream cG();
      #endregion

      #region field string D
      /// <summary>
      /// Target of the verb methods; the one-argument forms and Ie write it and cb reads it.
      /// </summary>
      protected internal string D = null;
      #endregion


      #region field IcP R
      /// <summary>
      /// IK replaces this map and LX swaps in a new one; neither empties the old instance.
      /// </summary>
      protected internal IcP R = new IcP();
      #endregion

      #region field string[] C
      /// <summary>
      /// LX resets this and y to null along with the parameter maps.
      /// </summary>
      protected internal string[] C = null;
      #endregion

      #region field string[] y
      protected internal string[] y = null;
      #endregion

      #region field string[] A
      protected internal string[] A = null;
      #endregion

      #region field string b
      protected internal string b = null;
      #endregion

      #region field string P
      protected internal string P = null;
      #endregion

      #region field string q
      /// <summary>
      /// Starts as "" rather than null; cH and Iy(string) read and write it.
      /// </summary>
      protected internal string q = "";
      #endregion

      #region field string K
      protected internal string K = "";
      #endregion

      #region field string m
      protected internal string m = "";
      #endregion

      #region field string F
      protected internal string F = "";
      #endregion

      #region field string W
      protected internal string W = null;
      #endregion

      #region field string h
      protected internal string h = "false";
      #endregion

      #region field int c
      /// <summary>
      /// -1 means no status has been stored through Ic yet.
      /// </summary>
      protected internal int c = -1;
      #endregion

      #region field string V
      protected internal string V = null;
      #endregion

      #region field string x
      protected internal string x = null;
      #endregion

      #region field string S
      protected internal string S = null;
      #endregion

      #region field string E
      protected internal string E = null;
      #endregion

      #region field string a
      /// <summary>
      /// Charset setting defaulting to "auto", exposed by cu() and IV.
      /// </summary>
      protected internal string a = "auto";
      #endregion

      #region field string I
      protected internal string I = null;
      #endregion

      #region field int bwc
      /// <summary>
      /// -1 until IH stores a redirect limit.
      /// </summary>
      protected internal int bwc = -1;
      #endregion

      #region field string r
      protected internal string r = null;
      #endregion

      #region field string g
      protected internal string g = null;
      #endregion

      #region field string J
      protected internal string J = null;
      #endregion

      #region field IcP u
      /// <summary>
      /// Form parameters: Gy and GL add pairs, IS replaces the map, and LX starts a fresh one.
      /// </summary>
      protected internal IcP u = new IcP();
      #endregion

      #region field int bwd
      /// <summary>
      /// Timeout value returned by IK until Ia changes it; no unit is applied here.
      /// </summary>
      protected internal int bwd = 60;
      #endregion

      #region field string bwe
      protected internal string bwe = null;
      #endregion

      #region field string bwf
      protected internal string bwf = null;
      #endregion

      #region field string Y
      protected internal string Y = null;
      #endregion

      #region field string bwg
      /// <summary>
      /// Holds the verb of the current call, written by each verb method just before Io(): get,
      /// post, put, delete, head or upload.
      /// </summary>
      protected internal string bwg = null;
      #endregion

      #region field string U
      protected internal string U = null;
      #endregion

      #region field byte[] d
      protected internal byte[] d = null;
      #endregion

      #region field bool s
      /// <summary>
      /// Send-cookies flag, on by default and switched by IX.
      /// </summary>
      protected internal bool s = true;
      #endregion

      #region field IcP M
      /// <summary>
      /// M and bwh are handed out by cy and cL and are not touched by LX, so they keep whatever was
      /// last stored in them.
      /// </summary>
      protected internal IcP M = new IcP();
      #endregion

      #region field IcP bwh
      protected internal IcP bwh = new IcP();
      #endregion

      #region field byte[] bwi
      protected internal byte[] bwi = new byte[]{};
      #endregion

      #region field byte[] bwj
      protected internal byte[] bwj = new byte[]{};
      #endregion

      #region field IcP bwk
      /// <summary>
      /// Pairs from GR; Iy encodes them with T into the body only when no body text is set in bwf.
      /// </summary>
      protected internal IcP bwk = new IcP();
      #endregion

      #region field string L
      protected internal string L = null;
      #endregion

      #region field byte[] bwl
      protected internal byte[] bwl = null;
      #endregion

      #region field string O
      /// <summary>
      /// IP only ever stores 1.0 or 1.1 here.
      /// </summary>
      protected internal string O = "1.1";
      #endregion

      #region field string Z
      protected internal string Z = "URL";
      #endregion

      #region field string bD
      protected internal string bD = null;
      #endregion

      #region field bool bwm
      protected internal bool bwm = true;
      #endregion

      #region field string bb
      protected internal string bb = "utf-8";
      #endregion

      #region field string bP
      protected internal string bP = null;
      #endregion

      #region field string bq
      protected internal string bq = "";
      #endregion

      #region field string bK
      protected internal string bK = "";
      #endregion

      #region field string bm
      protected internal string bm = null;
      #endregion

      #region field qo bwn
      protected internal qo bwn = null;
      #endregion

      #region field string bF
      protected internal string bF = null;
      #endregion

      #region field int Q
      protected internal int Q = 1;
      #endregion

      #region field string bW
      protected internal string bW = null;
      #endregion

      #region field string bh
      protected internal string bh = null;
      #endregion

      #region field bool bwo
      protected internal bool bwo = false;
      #endregion

      #region method computeBody
      /// <summary>
      /// Keys are written as given and each value goes through ITa.uJ; pairs are joined with &amp;
      /// in the iterator's order, e.g. {a: x, b: y} gives a=x&amp;b=y when ITa.uJ leaves x and y as
      /// they are. An empty map gives an empty string.
      /// </summary>
      protected internal string T(IcP e) {
         IGh sb = new IGh();
         Ich cIt = e.i();
         while (cIt.LH()) {
            string key = (string)cIt.LW();
            if (sb.T() > 0){
               sb.cb("&");
            }
            sb.cb(key);
            sb.cb("=");
            sb.cb(ITa.uJ((string)e.U(key)));
         }
         return sb.ToString();
      }
      #endregion

      #region method AddRequestPropertyName
      /// <summary>
      /// These pairs feed the body text Iy builds, not R or u.
      /// </summary>
      public void GR(string e, string f) {
         bwk.T(e, f);
      }
      #endregion

      #region method setAttribute
      public void ca(qo e) {
         bwn = e;
      }
      #endregion

      #region method addFormParameter
      /// <summary>
      /// Same effect as GL; both put the pair into u.
      /// </summary>
      public void Gy(string e, string f) {
         u.T(e, f);
      }
      #endregion

      #region method get
      #region method get
      /// <summary>
      /// The parameterless verbs keep the target already in D, set through Ie or an earlier call,
      /// while the one-argument forms overwrite it first. Every verb runs in the same order: set
      /// bwg, call Io(), return what cK() gives afterwards.
      /// </summary>
      public string LS() {
         bwg = "get";
         Io();
         string sb = cK();
         return sb;
      }
      #endregion

      #region method get
      public string cj(string e) {
         D = e;
         bwg = "get";
         Io();
         string sb = cK();
         return sb;
      }
      #endregion
      #endregion

      #region method post
      #region method post
      public string La() {
         bwg = "post";
         Io();
         string sb = cK();
         return sb;
      }
      #endregion

      #region method post
      public string cu(string e) {
         D = e;
         bwg = "post";
         Io();
         string sb = cK();
         return sb;
      }
      #endregion
      #endregion

      #region method put
      #region method put
      public string Lj() {
         bwg = "put";
         Io();
         string sb = cK();
         return sb;
      }
      #endregion

      #region method put
      public string cN(string e) {
         D = e;
         bwg = "put";
         Io();
         string sb = cK();
         return sb;
      }
      #endregion
      #endregion

      #region method delete
      #region method delete
      public string Lu() {
         bwg = "delete";
         Io();
         string sb = cK();
         return sb;
      }
      #endregion

      #region method delete
      public string cX(string e) {
         D = e;
         bwg = "delete";
         Io();
         string sb = cK();
         return sb;
      }
      #endregion
      #endregion

      #region method head
      #region method head
      public string LN() {
         bwg = "head";
         Io();
         string sb = cK();
         return sb;
      }
      #endregion

      #region method head
      public string cM(string e) {
         D = e;
         bwg = "head";
         Io();
         string sb = cK();
         return sb;
      }
      #endregion
      #endregion

      #region method upload
      #region method upload
      /// <summary>
      /// Upload has only this one-argument form, so it always replaces D.
      /// </summary>
      public string cZ(string e) {
         D = e;
         bwg = "upload";
         Io();
         string sb = cK();
         return sb;
      }
      #endregion
      #endregion

      #region method clearRequestParams
      /// <summary>
      /// Clears per-request data (parameters, form pairs, body file and GR pairs) while keeping D,
      /// the headers in M and bwh, status, charset, timeout and other settings. Maps are replaced
      /// by new instances, so a map passed in through IK or IS is dropped rather than emptied.
      /// </summary>
      public void LX() {
         R = new IcP();
         C = null;
         y = null;
         u = new IcP();

         bwf = null;
         bwk = new IcP();
      }
      #endregion


      #region method getRequestHeadersObtained
      public IcP cy() {
         IcP f = M;
         return f;
      }
      #endregion

      #region method getResponseHeadersObtained
      public IcP cL() {
         IcP f = bwh;
         return f;
      }
      #endregion

      #region method getResponseCharset
      public string cc() {
         string f = bq;
         return f;
      }
      #endregion

      #region method getResponseContentType
      public string cI() {
         string f = bK;
         return f;
      }
      #endregion

      #region method getHTTPVersion
      public string co() {
         string f = O;
         return f;
      }
      #endregion

      #region method setHTTPVersion
      /// <summary>
      /// null restores 1.1, "1.0" and "1" both store 1.0, and "1.1" stores 1.1; anything else, such
      /// as "2" or " 1.1", throws ITN and leaves O unchanged.
      /// </summary>
      public void IP(string f) {
         if (f == null) {
            O = "1.1";//The default.
         } else if (f.Equals("1.0") || f.Equals("1")) {
             O = "1.0";
         } else if (f.Equals("1.1")) {
             O = "1.1";
         } else {
            throw new ITN("Unknown HTTP Protocol version: " + f);
         }
      }
      #endregion

      #region method getName
      public string cb() {
         string e = this.D;
         return e;
      }
      #endregion

      #region method setName
      public void Ie(string e) {
         this.D = e;
      }
      #endregion

      #region method setHTTPRequestParams
      public void IK(IcP e) {
         R = e;
      }
      #endregion

      #region method getHTTPRequestParams
      public IcP cd() {
         IcP e = R;
         return e;
      }
      #endregion

      #region method getDefaultEncType
      public string cV() {
         string e = b;
         return e;
      }
      #endregion

      #region method setDefaulEncType
      public void IR(string e) {
         b = e;
      }
      #endregion

      #region method getDefaulMethod
      public string cW() {
         string e = P;
         return e;
      }
      #endregion

      #region method setDefaultMethod
      public void IG(string e) {
         P = e;
      }
      #endregion

      #region method getInputContentType
      public string cH() {
         string e = this.q;
         return e;
      }
      #endregion

      #region method setInputContentType
      /// <summary>
      /// Shares the name Iy with the body getter; the overloads are told apart by their parameters.
      /// </summary>
      public void Iy(string e) {
         this.q = e;
      }
      #endregion

      #region method getOutputContentType
      public string ct() {
         string e = W;
         return e;
      }
      #endregion

      #region method setOutputContentType
      public void IL(string e) {
         W = e;
      }
      #endregion

      #region method setHTTPStatusCode
      public void Ic(int e) {
         this.c = e;
      }
      #endregion

      #region method getHTTPStatusCode
      public int cQ() {
         int e = this.c;
         return e;
      }
      #endregion

      #region method setHTTPReasonPhrase
      public void II(string e) {
         V = e;
      }
      #endregion

      #region method getHTTPReasonPhrase
      public string cF() {
         string e = V;
         return e;
      }
      #endregion

      #region method setBiometricData
      public void Io(string e) {
         x = e;
      }
      #endregion

      #region method getBiometricData
      public string cS() {
         string e = x;
         return e;
      }
      #endregion

      #region method setBiometricFormat
      public void Ib(string e) {
         S = e;
      }
      #endregion

      #region method getBiometricFormat
      public string ca() {
         string e = S;
         return e;
      }
      #endregion

      #region method setCapturePage
      public void Id(string e) {
         this.E = e;
      }
      #endregion

      #region method getCapturePage
      public string cj() {
         string e = this.E;
         return e;
      }
      #endregion

      #region method setCharset
      public void IV(string e) {
         a = e;
      }
      #endregion

      #region method getCharset
      public string cu() {
         string e = a;
         return e;
      }
      #endregion

      #region method setDocumentBaseURL
      public void IW(string e) {
         I = e;
      }
      #endregion

      #region method getDocumentBaseURL
      public string cN() {
         string e = I;
         return e;
      }
      #endregion

      #region method setMaxRedirects
      /// <summary>
      /// No range check: any int, including -1, is stored.
      /// </summary>
      public void IH(int e) {
         bwc = e;
      }
      #endregion

      #region method getMaxRedirects
      public int cX() {
         int f = bwc;
         return f;
      }
      #endregion
      #region method setMimeType
      public void It(string e) {
         r = e;
      }
      #endregion

      #region method getMimeType
      public string cM() {
         string e = r;
         return e;
      }
      #endregion

      #region method setMimeFilename
      public void IQ(string e) {
         g = e;
      }
      #endregion

      #region method getMimeFilename
      public string cZ() {
         string e = g;
         return e;
      }
      #endregion

      #region method setCertificateStore
      public void IF(string e) {
         J = e;
      }
      #endregion

      #region method getCertificateStore
      /// <summary>
      /// Overloads IP(string) by signature only: this one returns J, while IP(string) sets O.
      /// </summary>
      public string IP() {
         string e = J;
         return e;
      }
      #endregion

      #region method getFormParameter
      public IcP Ie() {
         IcP e = u;
         return e;
      }
      #endregion

      #region method setFormParameter
      public void IS(IcP e) {
         u = e;
      }
      #endregion

      #region method setFormParameter
      public void GL(string e, string f) {
         u.T(e, f);
      }
      #endregion

      #region method getTimeout
      public int IK() {
         int e = bwd;
         return e;
      }
      #endregion

      #region method setTimeOut
      /// <summary>
      /// Any int is accepted, including zero or negative.
      /// </summary>
      public void Ia(int e) {
         bwd = e;
      }
      #endregion

      #region method getHttpLimit_Number_OfRedirects
      public string IR() {
         string e = bwe;
         return e;
      }
      #endregion

      #region method getBinaryFileToSend
      public string IG() {
         string e = bwf;
         return e;
      }
      #endregion

      #region method setBinaryFileToSend
      public void Ij(string e) {
         this.Iu(e);
      }
      #endregion

      #region method getMessageBody
      public string Iy() {
         string e;

         // A non-empty bwf always wins; otherwise the GR pairs in bwk are encoded with T. When
         // bwk.l() is not positive, bwf is returned whatever it holds, so the result can be null
         // or "" when nothing was set.
         if ((bwf != null && !bwf.Equals("")) || bwk.l() <= 0) {
            e = bwf;
         } else {
            e = T(bwk);
         }
         return e;
      }
      #endregion

      #region method setBinaryFileToSend
      public void Iu(string e) {
         if (!ITa.uo(e)) {
            if (e.StartsWith("file://")) {
                bwf = ITa.uu(IGE.r(e, "file://".Length));
            } else {
              bwf = e;
            }
         }
      }
      #endregion

      #region method setKeyStorePassword
      public void IN(string e) {
         Y = e;
      }
      #endregion

      #region method getKeyStorePassword
      public string IL() {
         string e = Y;
         return e;
      }
      #endregion

      #region method getSendCookies
      public bool Ic() {
         bool e = s;
         return e;
      }
      #endregion

      #region method setSendCookies
      public void IX(bool e) {
         s = e;
      }
      #endregion

      #region method getContentCharset
      public string II() {
         string e = bP;
         return e;
      }
      #endregion

      #region method setContentCharset
      /// <summary>
      /// bP starts null and is separate from a, the charset set by IV.
      /// </summary>
      public void IM(string e) {
         bP = e;
      }
      #endregion
   }
}
