/*
 * Holds the settings of one outgoing HTTP request in fields behind paired accessors, and sends the
 * request through the abstract tG. Each verb method stores the verb in cdt, and optionally a URL
 * in N, then calls tG and returns pt. Subclasses therefore read these fields inside tG and report
 * the outcome through pt. pW clears the per-request collections and body so the instance can be
 * reused, and tS decides between raw body text and form pairs.
 */
using System;
using System.IO;
namespace rjo150g {
    /// <summary>
    /// HttpRequest abstract class. Base class for HTTP/1.0 and HTTP/1.1 request implementations.
    /// </summary>
    internal abstract class Xvk : XWZ {
        protected internal XHy D;
        /// <summary>
        /// Subclasses send the request here, reading cdt, N and whatever other fields were set
        /// beforehand.
        /// </summary>
        protected internal abstract void tG();

        public abstract   void Wh(string p0, string p1);

        public abstract   string px();

        public abstract   string pQ();

        public abstract   int pi();

        public abstract   string pp();

        public abstract   string pt();

        public abstract   byte[] pJ();

        public abstract   System.IO.Stream pk();

        /// <summary>
        /// Target URL. It is set by pz and by the verb methods that take a URL, and read by pr.
        /// </summary>
        protected internal string N = null;

        /// <summary>
        /// Pairs are added one at a time by WB, replaced wholesale by te, returned by pA and
        /// emptied by pW.
        /// </summary>
        protected internal Xmn e = new Xmn();

        protected internal string[] A = null;

        protected internal string[] s = null;

        protected internal string[] j = null;

        protected internal string L = null;

        protected internal string p = null;

        protected internal string X = "";

        protected internal string k = "";

        protected internal string o = "";

        protected internal string cdp = "";

        protected internal string i = null;

        protected internal string b = "false";

        /// <summary>
        /// Starts at -1 and is set by tx and read by pV. f follows the same pattern with tS and tW.
        /// </summary>
        protected internal int cdq = - 1;

        protected internal string v = null;

        protected internal string F = null;

        protected internal string w = null;

        protected internal string R = null;

        protected internal string y = "auto";

        protected internal string S = null;

        protected internal int f = - 1;

        protected internal string h = null;

        protected internal string C = null;

        protected internal string cdr = null;

        /// <summary>
        /// Pairs are added by WN, replaced by tG(Xmn), returned by tp and emptied by pW.
        /// </summary>
        protected internal Xmn Y = new Xmn();

        /// <summary>
        /// Starts at 60 and is read and set only through tt and tr.
        /// </summary>
        protected internal int cds = 60;

        protected internal string t = null;

        /// <summary>
        /// Raw body text, set through th or tA. While it is null or empty, tS falls back to the
        /// pairs in M.
        /// </summary>
        protected internal string G = null;

        protected internal string u = null;

        /// <summary>
        /// Holds the verb from the last verb-method call: get, post, put, delete, head or upload.
        /// </summary>
        protected internal string cdt = null;

        protected internal string d = null;

        protected internal byte[] r = null;

        protected internal bool cdu = true;

        protected internal Xmn cdv = new Xmn();

        protected internal Xmn cdw = new Xmn();

        protected internal byte[] n = new byte[0];

        protected internal byte[] m = new byte[0];

        /// <summary>
        /// Form pairs added by WA. tS encodes them only when G is null or empty.
        /// </summary>
        protected internal Xmn M = new Xmn();

        protected internal string Q = null;

        protected internal byte[] cdx = null;

        /// <summary>
        /// Starts at 1.1 and changes only through pc, which allows just 1.0 or 1.1.
        /// </summary>
        protected internal string cdy = "1.1";

        protected internal string z = "URL";

        protected internal string LN = null;

        protected internal bool cdz = true;

        protected internal string LL = "utf-8";

        protected internal string Lp = null;

        protected internal string LX = "";

        protected internal string Lk = "";

        protected internal string Lo = null;

        protected internal Bk cea = null;

        protected internal string Le = null;

        protected internal int ceb = 1;

        protected internal string Li = null;

        protected internal string Lb = null;

        protected internal bool cec = false;

        public Xvk() {
        }

        /// <summary>
        /// Writes every pair as key=value joined by &amp;. Only the value goes through Xor.XP; keys
        /// are written unchanged. For example, pairs a→x and b→y give a=XP(x)&amp;b=XP(y), and an
        /// empty collection gives an empty string. Each value is cast to string, so a non-string
        /// value throws.
        /// </summary>
        protected internal string O(Xmn values) {
            Xra query = new Xra();
            Xmr keys = values.m();
            while (keys.QB()) {
                string key = (string) keys.Qh();
                // The & goes before every pair except the first, so the text never starts or ends
                // with one.
                if (query.P() > 0) { query.pW("&"); }
                query.pW(key);
                query.pW("=");
                query.pW(Xor.XP((string)values.g(key)));
            }
            return query.ToString();
        }

        public void WA(string name,string value) {
            this.M.g(name,value);
        }

        public void pr(Bk value) {
            this.cea = value;
        }

        public void WB(string name, string value) {
            this.e.g(name,value);
        }

        /// <summary>
        /// cdt, and N in the URL-taking variants, must be set before tG because tG reads them. This
        /// form reuses the URL already in N.
        /// </summary>
        public string Qz() {
            this.cdt = "get";
            this.tG();
            return this.pt();
        }
        public string pA(string url) {
            this.N = url;
            this.cdt = "get";
            this.tG();
            return this.pt();
        }
        public string pe() {
            this.cdt = "post";
            this.tG();
            return this.pt();
        }
        public string ph(string url) {
            this.N = url;
            this.cdt = "post";
            this.tG();
            return this.pt();
        }
        public string pY() {
            this.cdt = "put";
            this.tG();
            return this.pt();
        }
        public string pB(string url) {
            this.N = url;
            this.cdt = "put";
            this.tG();
            return this.pt();
        }
        public string pL() {
            this.cdt = "delete";
            this.tG();
            return this.pt();
        }
        public string pN(string url) {
            this.N = url;
            this.cdt = "delete";
            this.tG();
            return this.pt();
        }
        public string pD() {
            this.cdt = "head";
            this.tG();
            return this.pt();
        }
        public string pF(string url) {
            this.N = url;
            this.cdt = "head";
            this.tG();
            return this.pt();
        }
        /// <summary>
        /// Upload exists only in a URL-taking form.
        /// </summary>
        public string pV(string url) {
            this.N = url;
            this.cdt = "upload";
            this.tG();
            return this.pt();
        }
        /// <summary>
        /// Resets e, A, s, Y, G and M for the next request. N, cdt, the protocol version, the
        /// timeout and the other settings are kept.
        /// </summary>
        public void pW() {
            this.e = new Xmn();
            this.A = null;
            this.s = null;
            this.Y = new Xmn();
            this.G = null;
            this.M = new Xmn();
        }

        public Xmn pS() {
            return this.cdv;
        }

        public Xmn po() {
            return this.cdw;
        }

        public String pM() {
            return this.LX;
        }

        public String pu() {
            return this.Lk;
        }

        public string pG() {
            return this.cdy;
        }

        public void pc(string version) {
            // null selects 1.1, 1 or 1.0 selects 1.0, and 1.1 stays 1.1. Anything else, such as 2,
            // throws Xoa and leaves cdy unchanged.
            if (version == null) { this.cdy = "1.1"; }
            else if (version.Equals("1.0") || version.Equals("1")) { this.cdy = "1.0"; }
            else if (version.Equals("1.1")) { this.cdy = "1.1"; }
            else { throw new Xoa("Unknown HTTP Protocol version: " + version); }
        }

        public string pr() {
            return this.N;
        }

        public void pz(string url) {
            this.N = url;
        }

        public void te(Xmn values) {
            this.e = values;
        }

        public Xmn pA() {
            return this.e;
        }

        public string ph() {
            return this.L;
        }

        public void tY(string value)
        {
            this.L = value;
        }

        public string pB() {
            return this.p;
        }

        public void tL(string value) {
            this.p = value;
        }

        public string pN() {
            return this.X;
        }

        public void tD(string value) {
            this.X = value;
        }

        public string pF() {
            return this.i;
        }

        public void tW(string value) {
            this.i = value;
        }

        public void tx(int value) {
            this.cdq = value;
        }

        public int pV() {
            return this.cdq;
        }

        public void ti(string value) {
            this.v = value;
        }

        public string pc() {
            return this.v;
        }

        public void tQ(string value) {
            this.F = value;
        }

        public string pz() {
            return this.F;
        }

        public void tp(string value) {
            this.w = value;
        }

        public string te() {
            return this.w;
        }

        public void tt(string value) {
            this.R = value;
        }

        public string tY() {
            return this.R;
        }

        public void tJ(string value) {
            this.y = value;
        }

        public string tL() {
            return this.y;
        }

        public void tk(string value) {
            this.S = value;
        }

        public string tD() {
            return this.S;
        }

        public void tS(int value) {
            this.f = value;
        }

        public int tW() {
            return this.f;
        }

        public void to(string value) {
            this.h = value;
        }

        public string tx() {
            return this.h;
        }

        public void tM(string value) {
            this.C = value;
        }

        public string ti() {
            return this.C;
        }

        public string tQ() {
            return this.cdr;
        }

        public void tu(string value) {
            this.cdr = value;
        }

        public Xmn tp() {
            return this.Y;
        }

        public void tG(Xmn values) {
            this.Y = values;
        }

        public void WN(string name,string value) {
            this.Y.g(name,value);
        }

        public int tt() {
            return this.cds;
        }

        public void tr(int timeout) {
            this.cds = timeout;
        }

        public string tJ() {
            return this.t;
        }

        public string tk() {
            return this.G;
        }

        public void tA(string data) {
            this.th(data);
        }

        public string tS() {
            // A non-empty G wins over M. If G is null or empty and M is empty too, G is returned
            // as it is, which may be null.
            if ((this.G == null || this.G.Equals("")) && this.M.d() > 0) {
                return this.O(this.M);
            }
            return this.G;
        }

        public void th(string data) {
            // Null or empty data is ignored, and the previous G is kept.
            if (!Xor.Xk(data)) {
                if (data.StartsWith("file://")) {
                    this.G = Xor.P(Xry.a(data, "file://".Length));
                } else {
                    this.G = data;
                }
            }
        }

        public void tB(string value) {
            this.u = value;
        }

        public string to() {
            return this.u;
        }

        public bool tM() {
            return this.cdu;
        }

        public void tN(bool value) {
            this.cdu = value;
        }

        public string tu() {
            return this.Lp;
        }

        public void tF(string value) {
            this.Lp = value;
        }
    }
}
