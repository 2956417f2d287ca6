/*
 * Service operations read named inputs from an Ofn, pass a URL to o.br, optionally set a request
 * body, send through the inherited n, and then write outputs back through c (or a) followed by
 * ab(). nBy instead refreshes an OAuth token and stores the new token values. nBf and nBz turn one
 * SELECT into several queries, one per value of a chosen column, by first collecting the
 * comparisons in the WHERE clause and then rewriting a copy for each value. nMH sends a request
 * through na, keeps the first bytes of the response, decodes body chunks with a charset taken from
 * Content-Type, and maps failures to EP types. nMO maps a name to a replacement only for one kind
 * of key.
 */
namespace fn230e {
    
    using System;
    
    
    internal class nBy : Cu {
        
        /// <summary>
        /// Always returns null; the operations in this file give Eo no value.
        /// </summary>
        public string Eo() {
            string result = null;
            return result;
        }
        
        /// <summary>
        /// Builds a token from the connection settings, loads the stored refresh token into it,
        /// marks it as a "refresh" grant and runs nME.f. The resulting access token, refresh token
        /// and lifetime are then written back through f.
        /// </summary>
        public void du(Ofn a) {
            nMd token = nMd.Yi(a);
            token.rB(a.ir("oauthrefreshtoken"));
            token.BO("refresh");
            nME.f(token, a, true, 0);
            this.f(a, token);
        }
        
        public void f(Ofn a, nMd token) {
            a.pM("OAuthAccessToken", token.HO());
            a.pM("OAuthRefreshToken", token.Oa());
            // The lifetime is turned into text with string.Concat on the boxed value, because pM
            // takes strings.
            a.pM("ExpiresIn", string.Concat((object)token.OR()));
            a.ab();
        }
    }
    
    internal class nBQ : nBE, Cu {
        
        public void du(Ofn a) {
            // Runs setup before any input is read; the false and null arguments differ from the
            // trip and receipt operations, which pass true and a content type.
            this.e(a, false, null);
            string reportId = a.ir("ReportId");
            // The report id is placed in the path as given. For example, ReportId "R1" gives D +
            // "expense/expensereport/v1.1/report/R1/submit".
            string url = nBQ.D + "expense/expensereport/v1.1/report/" + reportId + "/submit";
            nBQ.o.br(url);
            try {
                try {
                    this.n.X();
                    this.U();
                }
                catch (System.Exception ex) {
                    // Any failure from sending or from U is rethrown as an EP carrying the
                    // original message text. n.A() in the finally block still runs whether or not
                    // an exception occurs.
                    throw new EP("", aB.lt(ex));
                }
            }
            finally {
                this.n.A();
            }
            // Success is written only after the send has finished without an exception.
            nBQ.c.pM("Success", "true");
            nBQ.c.ab();
        }
        
        public string Eo() {
            string result = null;
            return result;
        }
    }
    
    internal class nBJ : nBE, Cu, lH {
        
        /// <summary>
        /// Response parser kept from the last call; this object is registered as its callback, so
        /// yQ runs against the TripApprovalRS element.
        /// </summary>
        private Wn O;
        
        public void du(Ofn a) {
            this.Y(a, true);
            string action = a.ir("Action");
            string version = a.ir("Version");
            string transactionId = a.ir("TransactionId");
            string itinLocator = a.ir("ItinLocator");
            string recordLocator = a.ir("RecordLocator");
            string approverLogin = a.ir("ApproverLogin");
            string url = nBJ.D + "tws/v1.0/TripApproval/DoApproval";
            nnx request = new nnx();
            // The TripApprovalRQ XML is built by hand. Each input value passes through aB.Vs
            // before it is placed in an attribute or element.
            request.Wi("<TripApprovalRQ TransactionId=\"" + aB.Vs(transactionId) + "\">\n");
            request.Wi("   <Version>" + aB.Vs(version) + "</Version>\n");
            // ItinLocator wins when both are set, and RecordLocator is used only as a fallback. If
            // neither is set, the request is refused before anything is sent.
            bool isEmpty = aB.yj(itinLocator);
            if ((isEmpty == false)) {
                request.Wi("   <ItinLocator>" + aB.Vs(itinLocator) + "</ItinLocator>\n");
            }
            else {
                isEmpty = aB.yj(recordLocator);
                if ((isEmpty == true)) {
                    throw nBR.Y("500", "ItinLocator or RecordLocator must be set.", new object[0]);
                }
                request.Wi("   <RecordLocator>" + aB.Vs(recordLocator) + "</RecordLocator>\n");
            }
            request.Wi("   <ApproverLogin>" + aB.Vs(approverLogin) + "</ApproverLogin>\n");
            request.Wi("   <Action>" + aB.Vs(action) + "</Action>\n");
            request.Wi("</TripApprovalRQ>\n");
            nBJ.o.br(url);
            // Sets the XML text as the body; the X() call without an argument below performs the
            // send.
            this.n.X(request.ToString());
            try {
                try {
                    this.n.X();
                }
                catch (System.Exception ex) {
                    throw new EP("", aB.lt(ex));
                }
            }
            finally {
                this.n.A();
            }
            // The response is parsed only after a successful send, and success is reported only if
            // yQ did not throw during parsing.
            this.O = new Wn(a);
            this.O.v(this);
            this.O.P(this.m(), "/TripApprovalRS");
            nBJ.c.pM("Success", "true");
            nBJ.c.ab();
        }
        
        public string Eo() {
            string result = null;
            return result;
        }
        
        /// <summary>
        /// Called for the parsed response element. A status equal to "failure" becomes an error
        /// with code "500", and the response's error text is passed as the single argument of the
        /// "{0}" format.
        /// </summary>
        public void yQ(Ofn a) {
            string status = a.ad().iN("status");
            string error = a.ad().iN("error");
            bool notFailure = (aB.MC(status, "failure") == false);
            if ((notFailure == false)) {
                string code = "500";
                string format = "{0}";
                object[] args = new object[] {
                        error};
                throw nBR.Y(code, format, args);
            }
        }
        
        /// <summary>
        /// Has no body, so collections passed to it are ignored.
        /// </summary>
        public void yu(HdJ<nVB> a) {
        }
    }
    
    internal class nBk : nBE, Cu {
        
        public void du(Ofn a) {
            this.e(a, true, "application/xml");
            string tripId = a.ir("TripId");
            string fileLocation = a.ir("FileLocation");
            OCS content = ((OCS)(a.iW("stream:content")));
            string loginId = a.ir("LoginId");
            // TripId is appended to the query string as given. If LoginId is non-empty,
            // "&userid_type=login&user_id=" plus the login follows. For example, TripId "T9" and
            // LoginId "bob" give "...?tripId=T9&userid_type=login&user_id=bob".
            string url = nBk.D + "travel/trip/v1.1?tripId=" + tripId;
            bool isEmpty = aB.yj(loginId);
            if ((isEmpty == false)) {
                url = url + "&userid_type=login&user_id=" + loginId;
            }
            nBk.o.br(url);
            // FileLocation takes priority over the stream:content value. Content is only read when
            // no file location is given, and the request is refused if both are missing.
            isEmpty = aB.yj(fileLocation);
            if ((isEmpty == false)) {
                this.n.X(HHI.f(a, fileLocation, 2));
            }
            else {
                isEmpty = (content == null);
                if ((isEmpty == false)) {
                    this.n.X(aB.lA(aB.e(content)));
                }
                else {
                    string code = "500";
                    string format = "{0} must be set.";
                    object[] args = new object[] {
                            "FileLocation or Content"};
                    throw nBR.Y(code, format, args);
                }
            }
            // No catch block here, so send errors reach the caller as thrown, unlike the submit
            // and approval operations that wrap them in EP.
            try {
                this.n.X();
            }
            finally {
                this.n.A();
            }
            // The raw response text from m() is returned unchanged as Content.
            nBk.c.pM("Content", this.m());
            nBk.c.ab();
        }
        
        public string Eo() {
            string result = null;
            return result;
        }
    }
    
    internal class nBC : nBE, Cu {
        
        public string Eo() {
            string result = null;
            return result;
        }
        
        /// <summary>
        /// Uploads receipt image bytes. Without an Id it POSTs to create a new image; with an Id it
        /// PUTs to that image's URL.
        /// </summary>
        public void du(Ofn a) {
            this.e(a, true, "image/jpg");
            string method = "POST";
            string loginId = a.ir("LoginId");
            string fileLocation = a.ir("FileLocation");
            OCS content = ((OCS)(a.iW("stream:content")));
            string id = a.ir("Id");
            byte[] data;
            bool isEmpty = aB.yj(fileLocation);
            if ((isEmpty == false)) {
                data = HHI.X(a, fileLocation, 2);
            }
            else {
                isEmpty = (content == null);
                if ((isEmpty == false)) {
                    data = aB.e(content);
                }
                else {
                    string code = "500";
                    string format = "{0} must be set.";
                    object[] args = new object[] {
                            "FileLocation or Content"};
                    throw nBR.Y(code, format, args);
                }
            }
            // The Id segment is appended before the user query. For example, Id "abc" with LoginId
            // "u" gives ".../receiptimages/abc?user=u" and switches the method to PUT.
            string url = nBC.D + "v3.0/expense/receiptimages";
            isEmpty = aB.yj(id);
            if ((isEmpty == false)) {
                url = url + "/" + id;
                method = "PUT";
            }
            isEmpty = aB.yj(loginId);
            if ((isEmpty == false)) {
                url = url + "?user=" + loginId;
            }
            nBC.o.br(url);
            this.n.l(data);
            try {
                this.n.v(method);
            }
            finally {
                this.n.A();
            }
            // For a new upload, the new Id is read from /ReceiptImage/ID in the XML response and
            // is set only if that node exists. For an update, the given Id is echoed only when the
            // status is 204. In both cases Success is still set to "true".
            bool hasId = (aB.yj(id) == false);
            if ((hasId == false)) {
                WSx xml = new WSx();
                xml.P(true);
                xml.O(this.m());
                xml.O();
                bool found = xml.R("/ReceiptImage/ID");
                if ((found == true)) {
                    xml.H("/ReceiptImage/ID");
                    nBC.c.pM("Id", xml.Y());
                }
            }
            else {
                bool noContent = (this.n.R().v() == 204);
                if ((noContent == true)) {
                    nBC.c.pM("Id", id);
                }
            }
            nBC.c.pM("Success", "true");
            nBC.c.ab();
        }
    }
    
    internal abstract class nBf : HlH {
        
        /// <summary>
        /// Set from the yx passed to kW each time a split is attempted.
        /// </summary>
        protected internal ME L;
        
        /// <summary>
        /// Lower-cased name taken from the current SELECT. It is used as the key into a.
        /// </summary>
        protected internal string U;
        
        /// <summary>
        /// Maps a lower-cased table name to the column names that may be used for splitting, tried
        /// in order. It is cleared before Qz and after splitting, so Qz must fill it again on every
        /// call.
        /// </summary>
        protected internal OdG<string, string[]> a = new OdG<string, string[]>();
        
        /// <summary>
        /// Comparisons found in the WHERE clause of the current query, keyed by lower-cased column
        /// name. They are filled before Qz runs, so Qz can inspect them.
        /// </summary>
        protected internal OdG<string, nMV> s = new OdG<string, nMV>();
        
        /// <summary>
        /// When greater than zero, values are gathered through Qu.n with this limit, and each split
        /// uses an IN list instead of a single equality.
        /// </summary>
        protected internal int x = -1;
        
        private HdJ<OVd> splitQueries = new HdJ<OVd>();
        
        public abstract void Qz();
        
        /// <summary>
        /// Returns null when b.Ep() is true, when the query is not a SELECT, or when no split was
        /// produced. Otherwise it returns one OVd per value. The order matters: first the state is
        /// cleared, then criteria are collected, then Qz configures a, then the split runs.
        /// </summary>
        public OVd[] kW(yx b, OVd d) {
            OVd[] result;
            if (b.Ep()) {
                result = null;
            }
            else {
                this.L = b;
                HyO query = d.q();
                OVd[] splits = null;
                if ((query.m() == HQE.Select)) {
                    this.U = query.U().H().ToLower();
                    this.splitQueries.Clear();
                    this.a.Clear();
                    this.s.Clear();
                    this.CollectCriteria(((HyO)(query.ri())));
                    this.Qz();
                    this.SplitByValues(d);
                    if ((this.splitQueries.rM() > 0)) {
                        splits = this.splitQueries.j(typeof(OVd));
                        this.splitQueries.Clear();
                    }
                    this.a.Clear();
                    this.s.Clear();
                }
                result = splits;
            }
            return result;
        }
        
        /// <summary>
        /// Only the first column in a[U] that yields any values is used; the loop breaks after it.
        /// For example, with columns ["id","name"] and a WHERE clause containing id = 1 OR id = 2,
        /// each id value becomes its own copy of the query, assuming Qu.Y returns those values.
        /// </summary>
        private void SplitByValues(OVd b) {
            HyO query = b.q();
            if ((this.IsSplitTable(this.U) == true)) {
                HuW criteria = query.v().rQ();
                if ((criteria != null)) {
                    string[] columns = this.a.Mx(this.U);
                    int i = 0;
                    for (
                    ; (i < columns.Length); 
                    i = (i + 1)) {
                        string column = columns[i];
                        HdJ<string> values = new HdJ<string>();
                        if ((this.x > 0)) {
                            Qu.n(((HGz)(criteria)), values, column, this.x);
                        }
                        else {
                            Qu.Y(((HGz)(criteria)), values, column);
                        }
                        if ((values.rM() > 0)) {
                            nnV<string> enumerator = values.A();
                            try {
                                while (enumerator.MoveNext()) {
                                    string value = enumerator.get_Current();
                                    try {
                                        nBz rewriter = new nBz(column, value, this.x);
                                        // UK produces a separate query for each value, so the
                                        // rewriting done by nBz affects only that copy.
                                        HyO split = query.UK();
                                        rewriter.kc(split);
                                        this.splitQueries.Add(new OVd(split, 1));
                                    }
                                    catch (System.Exception ex) {
                                        throw new EP("", aB.lt(ex));
                                    }
                                }
                            }
                            finally {
                                if ((enumerator != null)) {
                                    ((System.IDisposable)enumerator).Dispose();
                                }
                            }
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// The name is looked up as given, and kW always passes the lower-cased name.
        /// </summary>
        private bool IsSplitTable(string b) {
            bool result = this.a.ContainsKey(b);
            return result;
        }
        
        /// <summary>
        /// Walks the condition with an nBz in collecting mode, which fills s. Errors are rethrown
        /// as EP.
        /// </summary>
        private void CollectCriteria(HyO b) {
            nBz collector = new nBz(this.s);
            try {
                collector.kc(b);
            }
            catch (System.Exception ex) {
                throw new EP("", aB.lt(ex));
            }
        }
    }
    
    /// <summary>
    /// Walks expressions in one of two modes. With a criteria map it records each column
    /// comparison. With a column and a value it replaces equality comparisons on that column.
    /// </summary>
    internal sealed class nBz : xP {
        
        private string column;
        
        private string values;
        
        private int limit;
        
        private OdG<string, nMV> criteria;
        
        /// <summary>
        /// Collecting mode: each comparison found is stored in b.
        /// </summary>
        public nBz(OdG<string, nMV> b) {
            this.criteria = b;
        }
        
        /// <summary>
        /// Rewriting mode: b is the column, c the value or value list, d the limit that chooses
        /// between IN and '='.
        /// </summary>
        public nBz(string b, string c, int d) {
            this.column = b;
            this.values = c;
            this.limit = d;
        }
        
        protected override HuW ky(HuW b) {
            if (b is Hua) {
                Hua comparison = ((Hua)(b));
                HMB op = comparison.K();
                string name = null;
                string value = null;
                // The column may sit on either side of the comparison. The value is taken only
                // when the other operand reports rN(). When the right side is an Huk, Qu.n
                // collects its values, and a value is kept only when exactly one is found.
                if ((comparison.P() is Huz && !(comparison.q() is Huk))) {
                    name = ((Huz)(comparison.P())).P();
                    HGz operand = comparison.q();
                    if (operand.rN()) {
                        value = operand.rz().w(null);
                    }
                }
                else if ((comparison.q() is Huz && !(comparison.P() is Huk))) {
                    name = ((Huz)(comparison.q())).P();
                    HGz operand0 = comparison.P();
                    if (operand0.rN()) {
                        value = operand0.rz().w(null);
                    }
                }
                else if ((comparison.P() is Huz && comparison.q() is Huk)) {
                    name = ((Huz)(comparison.P())).P();
                    HdJ<string> found = new HdJ<string>();
                    Qu.n(((HGz)(comparison)), found, name, -1);
                    if ((found.rM() == 1)) {
                        value = found.bM(0);
                    }
                }
                // In collecting mode the comparison is recorded under the lower-cased name, with a
                // null value when none was found, and nothing is rewritten.
                if ((this.criteria != null)) {
                    if ((name != null)) {
                        nMV criterion = new nMV();
                        criterion.A(name);
                        criterion.I(value);
                        criterion.C(op);
                        this.criteria.dW(name.ToLower(), criterion);
                    }
                }
                else if (((op == HMB.Equal) 
                            && aB.MC(name, this.column))) {
                    // With a positive limit, the values text goes inside IN (...) without quoting,
                    // so it must already be a formatted list. The replacement expression is
                    // obtained by parsing a throwaway "select * from t where ..." and taking its
                    // condition.
                    if ((this.limit > 0)) {
                        return HyO.G((("select * from t where [" 
                                        + (this.column + ("] IN (" + (this.values + ")")))))).v().rQ();
                    }
                    else {
                        // Single quotes are doubled so the value stays one SQL string literal. For
                        // example, O'Brien becomes [name]='O''Brien'.
                        string literal = ((this.values == null) ? null : this.values.Replace("'", "''"));
                        return HyO.G((("select * from t where [" 
                                        + (this.column + ("]=\'" + (literal + "\'")))))).v().rQ();
                    }
                }
            }
            return base.ky(b);
        }
    }
    
    /// <summary>
    /// Holds one collected comparison: column name, literal value or null, operator, and a type
    /// that starts as String.
    /// </summary>
    internal class nMV {
        
        private string column;
        
        private string value;
        
        private HMB op = HMB.None;
        
        private Qu.tE type = Qu.tE.String;
        
        public nMV() {
        }
        
        public void A(string a) {
            this.column = a;
        }
        
        public void C(HMB a) {
            this.op = a;
        }
        
        public void I(string a) {
            this.value = a;
        }
    }
    
    internal class nMH : Of, OC, Td {
        
        /// <summary>
        /// The first error raised while decoding body chunks in k. It is reported by v after the
        /// transfer ends.
        /// </summary>
        protected internal System.Exception E = null;
        
        protected internal na K;
        
        protected internal nz Q;
        
        protected internal lW cyw;
        
        protected internal Su x = new Su();
        
        protected internal nBW s;
        
        private aR decoder;
        
        /// <summary>
        /// Upper bound on how many response bytes are kept in x. The check happens before each
        /// chunk is appended, so a chunk that starts below 1024 is stored whole.
        /// </summary>
        private int maxCapture = 1024;
        
        private string option;
        
        public nMH(nz a, lW b) : 
                this(a, b, null) {
        }
        
        /// <summary>
        /// Registers this object with the na it creates and as the Td target of the decoder.
        /// Decoded text then flows back through yh to cyw. The decoder starts with the charset from
        /// a.A() and may be replaced when a Content-Type header arrives.
        /// </summary>
        public nMH(nz a, lW b, string d) {
            this.cyw = b;
            this.Q = a;
            this.K = new na(a);
            this.K.I(((Of)(this)));
            this.option = d;
            this.decoder = new aR(4096, a.A(), this.option, ((Td)(this)));
        }
        
        public void X() {
            this.v("POST");
        }
        
        /// <summary>
        /// If K.n throws, the error is reported through D before the finally block closes K. If it
        /// succeeds, K is closed first and only then is any decode error stored in E reported.
        /// </summary>
        public virtual void v(string a) {
            try {
                try {
                    this.K.n(a);
                }
                catch (System.Exception ex) {
                    this.D(ex);
                    return;
                }
            }
            finally {
                this.K.U();
            }
            this.D(this.E);
        }
        
        /// <summary>
        /// With an nBW listener set, the outcome is handed to it with K.v(), the captured bytes and
        /// the mapped error, instead of being thrown. Errors that j throws itself (EG and Hld)
        /// still propagate.
        /// </summary>
        private void D(System.Exception a) {
            if ((this.s != null)) {
                this.s.Tc(this.K.v(), this.x.U(), ((a == null) ? null : this.j(a)));
            }
            else {
                if ((a != null)) {
                    throw this.j(a);
                }
            }
        }
        
        /// <summary>
        /// aV is tested before EP so it is returned as it is and not re-examined by its message.
        /// For other EP instances, a message containing "Connection reset" becomes aV and one
        /// containing "HTTP protocol error. 401" becomes EG with code "401". Non-EP exceptions
        /// become Sk, using aB.lh when the message text is empty.
        /// </summary>
        private EP j(System.Exception a) {
            if ((a is aV)) {
                return ((aV)(a));
            }
            else if ((a is EG)) {
                throw ((EG)(a));
            }
            else if ((a is Hld)) {
                throw ((Hld)(a));
            }
            else if ((a is EP)) {
                string message = aB.lt(a);
                if ((aB.gn(message, "Connection reset", true) == true)) {
                    return new aV("", message);
                }
                else if ((aB.gn(message, "HTTP protocol error. 401", true) == true)) {
                    return new EG("401", aB.lt(a));
                }
                else {
                    return ((EP)(a));
                }
            }
            else {
                return new Sk(((aB.yj(aB.lt(a)) == false) ? aB.lt(a) : aB.lh(a)));
            }
        }
        
        public byte[] B() {
            byte[] result = this.x.U();
            return result;
        }
        
        public na R() {
            na result = this.K;
            return result;
        }
        
        public void X(string a) {
            this.K.w(a);
        }
        
        public void l(byte[] a) {
            this.K.e(a);
        }
        
        public void R(nBW a) {
            this.s = a;
        }
        
        public void yh(int a, string b) {
        }
        
        public void o(string a, int b, string d) {
        }
        
        public void yy(int a, string b) {
        }
        
        public void N(int a) {
        }
        
        public void yc(int a, string b) {
        }
        
        /// <summary>
        /// For example, "text/xml; charset=UTF-8" has "charset" at index 10, and reading from index
        /// 18 gives "UTF-8". Any text after a ';' is cut off, and windows-31j is renamed shift_jis.
        /// If building the new decoder fails, the previous one stays in use.
        /// </summary>
        public virtual void yV(string a, string b) {
            if ((aB.MC(a, "Content-Type") == true)) {
                if ((this.s != null)) {
                    this.s.aM(b);
                }
                if ((b.ToLower().Contains("charset") == true)) {
                    string charset = nnE.D(b, b.IndexOf("charset") + 8);
                    if ((charset.Contains(";") == true)) {
                        charset = nnE.S(charset, 0, charset.IndexOf(";"));
                    }
                    if ((aB.MC(charset, "windows-31j") == true)) {
                        charset = "shift_jis";
                    }
                    try {
                        this.decoder = new aR(4096, charset, this.option, ((Td)(this)));
                    }
                    catch (System.Exception) {
                    }
                }
            }
        }
        
        public void i(int a, string b, string d) {
        }
        
        public void yk(string a, bool[] b) {
        }
        
        public void c(string a, string b, string d, string e, string f, bool g) {
        }
        
        public void W(string a, int b, string d) {
        }
        
        /// <summary>
        /// Acts only when a is 1. Bytes are captured up to maxCapture and fed to the decoder until
        /// the first decode error, which is stored in E. Later chunks are then still captured but
        /// no longer decoded.
        /// </summary>
        public void k(int a, long b, int d, byte[] e) {
            if ((a == 1)) {
                try {
                    if ((this.x.A() < this.maxCapture)) {
                        this.x.j(e);
                    }
                    if ((this.E == null)) {
                        this.decoder.P(e, 0, e.Length);
                    }
                }
                catch (System.Exception ex) {
                    this.E = ex;
                }
            }
        }
        
        public void yh(int a) {
        }
        
        public void z(string a) {
        }
        
        public void k(byte[] a, string b, string d, string e, bool[] f) {
        }
        
        public virtual void yh(char[] a, int b, int d) {
            if ((this.cyw != null)) {
                this.cyw.yc(a, b, d);
            }
        }
        
        /// <summary>
        /// Performs the same K.U() call that v runs in its finally block.
        /// </summary>
        public void A() {
            this.K.U();
        }
    }
    
    internal class nMO : H {
        
        private OdG<string, string> mappings = null;
        
        /// <summary>
        /// Shared instance; its mappings start empty.
        /// </summary>
        public static nMO Y = new nMO();
        
        protected internal nMO() {
            this.mappings = new OdG<string, string>();
        }
        
        /// <summary>
        /// Returns b unchanged unless a equals SQ.avl and a non-empty mapping exists for b. a must
        /// not be null, because Equals is called on it.
        /// </summary>
        public string h(string a, string b) {
            string result = b;
            if ((a.Equals(SQ.avl) == true)) {
                string mapped = this.mappings.Mx(b);
                if ((aB.yj(mapped) == false)) {
                    result = mapped;
                }
            }
            string value = result;
            return value;
        }
    }
}
