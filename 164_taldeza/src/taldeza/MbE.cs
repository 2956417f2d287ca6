/*
 * Holds the configurable state of an HTTP request behind getters and setters, such as name/value
 * collections, body, protocol version and a timeout-like integer, and leaves the transfer itself
 * to subclasses. Each verb method records an optional URL in X and a lower-case verb name in field
 * a. It then calls the abstract wu() and returns fp(), so a subclass reads X, a and the other
 * fields inside wu and exposes the response text through fp. The request body comes from wR, which
 * falls back to form-encoding the chq pairs through t when no explicit body is set. fY resets the
 * per-request collections and body while keeping the URL, verb, protocol version and other
 * settings.
 */
namespace taldeza {
    using System;
    
    
    internal abstract class MbE : Mbk {
        protected internal MLN N;
        
        /// <summary>
        /// Performs the request using the state in this object; every verb method calls it only
        /// after a, and X where given, have been set.
        /// </summary>
        protected internal abstract void wu();
        
        public abstract void QE(string p0, string p1);
        
        public abstract string ff();
        
        public abstract string fD();
        
        public abstract int fw();
        
        public abstract string fE();
        
        public abstract string fp();
        
        public abstract byte[] fB();
        
        public abstract System.IO.Stream fT();

        /// <summary>
        /// Target URL. It is set by the verb overloads that take a string and by fZ, and read by
        /// fL. An overload without a string reuses whatever URL was stored last.
        /// </summary>
        protected internal string X = null;
        
        /// <summary>
        /// Name/value pairs added one at a time by Qp, replaced wholesale by wH and replaced with
        /// an empty collection by fY.
        /// </summary>
        protected internal MyD l = new MyD();
        
        protected internal string[] q = null;
        
        protected internal string[] H = null;
        
        protected internal string[] D = null;
        
        protected internal string r = null;
        
        protected internal string G = null;
        
        protected internal string P = "";
        
        protected internal string h = "";
        
        protected internal string u = "";
        
        protected internal string e = "";
        
        protected internal string C = null;
        
        protected internal string s = "false";
        
        protected internal int f = -1;
        
        protected internal string Q = null;
        
        protected internal string V = null;
        
        protected internal string F = null;
        
        protected internal string chj = null;

        protected internal string o = "auto";
        
        protected internal string Y = null;
        
        protected internal int y = -1;
        
        protected internal string chk = null;

        protected internal string m = null;
        
        protected internal string J = null;
        
        /// <summary>
        /// Name/value pairs added by QB, swapped out by wm and replaced with an empty collection by
        /// fY.
        /// </summary>
        protected internal MyD chl = new MyD();
        
        /// <summary>
        /// Defaults to 60; it is read by wp and written by wC.
        /// </summary>
        protected internal int chm = 60;
        
        protected internal string k = null;

        /// <summary>
        /// Explicit request body, set through wu(string) or wg and cleared to null by fY. While it
        /// is null or empty, wR builds the body from chq instead.
        /// </summary>
        protected internal string L = null;
        
        protected internal string b = null;
        
        /// <summary>
        /// Lower-case verb name ("get", "post", "put", "delete", "head" or "upload") written by the
        /// verb methods just before wu() runs.
        /// </summary>
        protected internal string a = null;
        
        protected internal string W = null;
        
        protected internal byte[] O = null;
        
        protected internal bool chn = true;
        
        /// <summary>
        /// Returned by fR as the same object, not a copy, so callers see later changes made by the
        /// subclass.
        /// </summary>
        protected internal MyD A = new MyD();
        
        protected internal MyD E = new MyD();
        
        protected internal byte[] cho = new byte[0];
        
        protected internal byte[] chp = new byte[0];
        
        /// <summary>
        /// Form fields added by QD. They are used by wR only when no explicit body is set, and fY
        /// replaces them with an empty collection.
        /// </summary>
        protected internal MyD chq = new MyD();
        
        protected internal string n = null;
        
        protected internal byte[] chr = null;
        
        /// <summary>
        /// Protocol version text; fi only ever stores "1.0" or "1.1" here.
        /// </summary>
        protected internal string i = "1.1";
        
        protected internal string Z = "URL";
        
        protected internal string rX = null;
        
        protected internal bool chs = true;
        
        protected internal string rr = "utf-8";
        
        protected internal string rG = null;
        
        protected internal string rP = "";
        
        protected internal string rh = "";
        
        protected internal string ru = null;
        
        protected internal py cht = null;
        
        protected internal string re = null;
        
        protected internal int chu = 1;
        
        protected internal string rC = null;
        
        protected internal string rs = null;
        
        protected internal bool chv = false;
        
        /// <summary>
        /// Joins every pair of c as key=value, with "&amp;" placed before each pair once the
        /// builder already has content. Keys are written unchanged and values are passed through
        /// MGL.Th. For pairs a=1 and b=2 the result is a=&lt;Th of 1&gt;&amp;b=&lt;Th of 2&gt;, in
        /// the order c.r() yields the keys.
        /// </summary>
        protected internal string t(MyD c) {
            MDM builder = new MDM();
            MyS keys = c.r();
            for (
            ; keys.YX(); 
            ) {
                string key = ((string)(keys.YJ()));
                if ((builder.d() > 0)) {
                    builder.fO("&");
                }
                builder.fO(key);
                builder.fO("=");
                builder.fO(MGL.Th(((string)(c.G(key)))));
            }
            string result = builder.ToString();
            return result;
        }
        
        /// <summary>
        /// Adds a form field that reaches the request only through wR, and only while no explicit
        /// body is set.
        /// </summary>
        public void QD(string c, string d) {
            this.chq.c(c, d);
        }
        
        public void fC(py c) {
            this.cht = c;
        }
        
        public void Qp(string c, string d) {
            this.l.c(c, d);
        }
        
        /// <summary>
        /// Every verb method follows the same steps: store the verb, run wu(), then return fp().
        /// The overloads that take a string also overwrite X first.
        /// </summary>
        public string fa() {
            this.a = "get";
            this.wu();
            string response = this.fp();
            return response;
        }
        
        public string fg(string c) {
            this.X = c;
            this.a = "get";
            this.wu();
            string response = this.fp();
            return response;
        }
        
        public string fk() {
            this.a = "post";
            this.wu();
            string response = this.fp();
            return response;
        }
        
        public string fu(string c) {
            this.X = c;
            this.a = "post";
            this.wu();
            string response = this.fp();
            return response;
        }
        
        public string fQ() {
            this.a = "put";
            this.wu();
            string response = this.fp();
            return response;
        }
        
        public string fL(string c) {
            this.X = c;
            this.a = "put";
            this.wu();
            string response = this.fp();
            return response;
        }
        
        public string fV() {
            this.a = "delete";
            this.wu();
            string response = this.fp();
            return response;
        }
        
        public string fN(string c) {
            this.X = c;
            this.a = "delete";
            this.wu();
            string response = this.fp();
            return response;
        }
        
        public string fO() {
            this.a = "head";
            this.wu();
            string response = this.fp();
            return response;
        }
        
        public string fJ(string c) {
            this.X = c;
            this.a = "head";
            this.wu();
            string response = this.fp();
            return response;
        }
        
        /// <summary>
        /// Uses the verb name "upload"; how that verb is carried out is left to the subclass wu().
        /// </summary>
        public string fX(string c) {
            this.X = c;
            this.a = "upload";
            this.wu();
            string response = this.fp();
            return response;
        }
        
        /// <summary>
        /// Assigns fresh collections rather than clearing the old ones, so a collection obtained
        /// earlier through fN or wE keeps its contents. X, a, i, timeouts and credentials-like
        /// strings are left as they were.
        /// </summary>
        public void fY() {
            this.l = new MyD();
            this.q = null;
            this.H = null;
            this.chl = new MyD();
            this.L = null;
            this.chq = new MyD();
        }
        
        public MyD fR() {
            MyD value = this.A;
            return value;
        }
        
        public MyD fm() {
            MyD value = this.E;
            return value;
        }
        
        public string fC() {
            string value = this.rP;
            return value;
        }
        
        public string fg() {
            string value = this.rh;
            return value;
        }
        
        public string fu() {
            string value = this.i;
            return value;
        }
        
        /// <summary>
        /// Null selects "1.1", "1.0" or "1" selects "1.0", and "1.1" selects "1.1". Any other text,
        /// including variants with spaces or "2", throws MGM naming the value, and i is left
        /// unchanged.
        /// </summary>
        public void fi(string c) {
            if ((c == null)) {
                this.i = "1.1";
            }
            else {
                if ((c.Equals("1.0") 
                            || c.Equals("1"))) {
                    this.i = "1.0";
                }
                else {
                    if (c.Equals("1.1")) {
                        this.i = "1.1";
                    }
                    else {
                        throw new MGM((("Unknown HTTP Protocol version: " 
                                        + c)));
                    }
                }
            }
        }
        
        public string fL() {
            string value = this.X;
            return value;
        }
        
        public void fZ(string c) {
            this.X = c;
        }
        
        /// <summary>
        /// Stores the caller's collection itself, so later Qp calls write into that same object.
        /// </summary>
        public void wH(MyD c) {
            this.l = c;
        }
        
        public MyD fN() {
            MyD value = this.l;
            return value;
        }
        
        public string fJ() {
            string value = this.r;
            return value;
        }
        
        public void wS(string c) {
            this.r = c;
        }
        
        public string fX() {
            string value = this.G;
            return value;
        }
        
        public void wa(string c) {
            this.G = c;
        }
        
        public string fi() {
            string value = this.P;
            return value;
        }
        
        public void wk(string c) {
            this.P = c;
        }
        
        public string fZ() {
            string value = this.C;
            return value;
        }
        
        public void wQ(string c) {
            this.C = c;
        }
        
        public void wV(int c) {
            this.f = c;
        }
        
        public int wH() {
            int value = this.f;
            return value;
        }
        
        public void wO(string c) {
            this.Q = c;
        }
        
        public string wS() {
            string value = this.Q;
            return value;
        }
        
        public void wY(string c) {
            this.V = c;
        }
        
        public string wa() {
            string value = this.V;
            return value;
        }
        
        public void wf(string c) {
            this.F = c;
        }
        
        public string wk() {
            string value = this.F;
            return value;
        }
        
        public void ww(string c) {
            this.chj = c;
        }
        
        public string wQ() {
            string value = this.chj;
            return value;
        }
        
        public void wD(string c) {
            this.o = c;
        }
        
        public string wV() {
            string value = this.o;
            return value;
        }
        
        public void wE(string c) {
            this.Y = c;
        }
        
        public string wO() {
            string value = this.Y;
            return value;
        }
        
        public void wp(int c) {
            this.y = c;
        }
        
        public int wY() {
            int value = this.y;
            return value;
        }
        
        public void wB(string c) {
            this.chk = c;
        }
        
        public string wf() {
            string value = this.chk;
            return value;
        }
        
        public void wT(string c) {
            this.m = c;
        }
        
        public string ww() {
            string value = this.m;
            return value;
        }
        
        public string wD() {
            string value = this.J;
            return value;
        }
        
        public void wR(string c) {
            this.J = c;
        }
        
        public MyD wE() {
            MyD value = this.chl;
            return value;
        }
        
        public void wm(MyD c) {
            this.chl = c;
        }
        
        public void QB(string c, string d) {
            this.chl.c(c, d);
        }
        
        public int wp() {
            int value = this.chm;
            return value;
        }
        
        public void wC(int c) {
            this.chm = c;
        }
        
        public string wB() {
            string value = this.k;
            return value;
        }
        
        public string wT() {
            string value = this.L;
            return value;
        }
        
        /// <summary>
        /// Forwards to the wu(string) overload that sets the body, not to the abstract wu() that
        /// performs the request.
        /// </summary>
        public void wg(string c) {
            this.wu(c);
        }
        
        /// <summary>
        /// Returns L when it has content. Otherwise, if chq has entries, it returns their
        /// form-encoded text, and failing both it returns L as it is, which may be null or "". For
        /// example, with L null and chq holding x=1, the result is x=&lt;Th of 1&gt;.
        /// </summary>
        public string wR() {
            string body;
            if ((((this.L == null) 
                        || (this.L.Equals("") == true)) 
                        && (this.chq.G() > 0))) {
                body = this.t(this.chq);
            }
            else {
                body = this.L;
            }
            return body;
        }
        
        public void wu(string c) {
            // When MGL.Tg(c) is true, L keeps its previous value, so this setter does not clear a
            // body already set.
            if ((MGL.Tg(c) != true)) {
                if ((c.StartsWith("file://") == true)) {
                    this.L = MGL.b(MyN.s(c, ("file://".Length)));
                }
                else {
                    this.L = c;
                }
            }
        }
        
        public void wL(string c) {
            this.b = c;
        }
        
        public string wm() {
            string value = this.b;
            return value;
        }
        
        public bool wC() {
            bool value = this.chn;
            return value;
        }
        
        public void wN(bool c) {
            this.chn = c;
        }
        
        public string wg() {
            string value = this.rG;
            return value;
        }
        
        public void wJ(string c) {
            this.rG = c;
        }
    }
}
