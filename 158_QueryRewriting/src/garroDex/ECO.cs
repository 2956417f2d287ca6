/*
 * Holds the shared state and steps for the directory operations built on it. a() resets
 * per-operation state and writes connection, security, credential and logging settings into the
 * component M. T() and B() bind and unbind, and d() turns a stored error or a failing result code
 * into a thrown exception. The public handlers log events and record outcomes in fields instead of
 * throwing: g() sets w, Y and dgm from result codes, and it() builds one record per entry in dgs.
 * Records reach the output through h(), either at once or, after a ranged attribute appears,
 * buffered in dgt until y().
 */
using garroDex;
using cdo23C;
using cdo23K;
using System;
using System.Runtime.InteropServices;

namespace garroDex {
    internal class ECO : nR, ECS {
        /// <summary>
        /// Pending error stored by the handlers. d() throws it whenever it is set.
        /// </summary>
        internal il dgm;
        private ii logger;
        /// <summary>
        /// Set once an attribute name with ";range=" is seen. While it is set, n() buffers records
        /// in dgt instead of pushing them, and y() pushes them.
        /// </summary>
        internal bool r;
        /// <summary>
        /// Makes it() send entries to HandleRangeResult instead of HandleSearchResult. a() resets
        /// it to false.
        /// </summary>
        internal bool P;
        internal gYD<DCz<string, gYD<string>>> dgt;
        /// <summary>
        /// Pending ranged attributes. Each holds the record's position in dgt, the DN, the base
        /// attribute name and the next start value, and HandleRangeResult works on the last one.
        /// </summary>
        internal gYD<ECz> dgu;
        public vgO M = null;
        /// <summary>
        /// Outcome of the last code passed to g(). It is true for 0 and for the referral codes 9
        /// and 10.
        /// </summary>
        internal bool w = false;
        /// <summary>
        /// True until the first entry of a page has logged the page header. Wu sets it back for the
        /// next page.
        /// </summary>
        internal bool dgn = true;
        /// <summary>
        /// DN found by the authenticate lookup. While it is set, a() uses it as the bind DN instead
        /// of authdn.
        /// </summary>
        internal string v = null;
        /// <summary>
        /// Operation name. a() checks it for "setpassword", and HandleSearchResult checks it for
        /// "authenticate" and "search".
        /// </summary>
        internal string J = null;
        /// <summary>
        /// Referral text "code:description". d() pushes a referral row only while this is empty,
        /// and h() adds it to every record it pushes.
        /// </summary>
        internal string Y = null;
        internal EEp o = new EEp();
        /// <summary>
        /// Entry limit for searches, where 0 means no limit. p counts the entries taken so far.
        /// </summary>
        internal int dgo = 0;
        internal int p = 0;
        /// <summary>
        /// Log file from input "logfile". e() writes only while it is set and the level is within
        /// l.
        /// </summary>
        internal string U = null;
        internal int l = 0;
        internal DCz<string, gYD<string>> dgp = null;
        /// <summary>
        /// Push format per column, keyed by lowercased name. h() looks for "delimited" and
        /// "BYCOLUMN" and falls back to "HASH".
        /// </summary>
        internal EEk R = null;
        internal EEk dgq = null;
        /// <summary>
        /// Encoding per attribute. "BASE64" makes the entry handlers take M.B(index) through lA.eT
        /// instead of M.h(index).
        /// </summary>
        internal EEk dgr = null;
        /// <summary>
        /// Log line buffer. e() appends to it and empties it after each flush.
        /// </summary>
        internal EEH N = new EEH();
        private bool friendlyGuid = false;
        private bool friendlySid = false;
        /// <summary>
        /// Read from the connection in a(). When it is false, e() logs nothing.
        /// </summary>
        protected internal bool G = true;
        /// <summary>
        /// Record for the current entry, mapping attribute names to their value lists.
        /// </summary>
        internal DCz<string, gYD<string>> dgs = null;

        /// <summary>
        /// Resets the per-operation search state, then copies input settings into M, so M must
        /// already exist. Credentials depend on the operation: "setpassword" uses
        /// admindn/adminpassword. Otherwise a DN already found in v wins over authdn, and both use
        /// input "password".
        /// </summary>
        protected internal void a(string operation) {
            r = false;
            P = false;
            dgs = (DCz<string, gYD<string>>)null;
            dgt = new gYD<DCz<string, gYD<string>>>();
            dgu = new gYD<ECz>();
            this.G = ((Sv)base.o.kG((object)"connection")).hI(zn.f);
            Sv connection = (Sv)base.o.kG((object)"connection");
            this.logger = connection.PY();
            string recordToFile = base.o.Yl().kH("recordtofile");
            if (!lA.jw(recordToFile))
                this.M.qS("RecordToFile=\"" + recordToFile + "\"");
            this.dgm = (il)null;
            if (!lA.jw(base.o.ki("logfile")))
                this.U = base.o.ki("logfile");
            this.l = lA.Sv(base.o.ki("verbosity"), 0);
            // The SSL value from X() is written before the auth mechanism, so an invalid sslmode
            // throws before any credentials are set.
            this.M.qI(this.X());
            string authMechanism = lA.Sh(base.o.ki("authmechanism"), "SIMPLE");
            // Only SIMPLE (mapped to 0) and NEGOTIATE (mapped to 2) are accepted, and any other
            // value throws il. SIMPLE is the fallback passed to lA.Sh.
            if (EEX.e(authMechanism, (object)"SIMPLE"))
                this.M.U(0);
            else if (EEX.e(authMechanism, (object)"NEGOTIATE"))
                this.M.U(2);
            else
                throw new il("Auth Mechanism Exception", "Invalid AuthMechanism [" + authMechanism + "] specified.");
            this.M.qS("UseNTLMv2=true");
            this.M.qj(base.o.ki("server"));
            if (lA.SP(base.o.ki("UseDefaultDC"), false))
                this.M.qS("UseDefaultDC=true");
            // Port falls back to 389 and timeout to 60, as passed to lA.Sv. X() reads the raw port
            // text on its own.
            this.M.qB(lA.Sv(base.o.ki("port"), 389));
            this.M.qv(lA.Sv(base.o.ki("timeout"), 60));
            if (!lA.jw(base.o.ki("UseInternalSecurityAPI")) && lA.SP(base.o.ki("UseInternalSecurityAPI"), false))
                this.M.qS("UseInternalSecurityAPI=" + base.o.ki("UseInternalSecurityAPI"));
            this.M.qS("SynchronizeEvents=false");
            if (operation.Equals("setpassword")) {
                this.M.I(base.o.ki("admindn"));
                this.M.K(base.o.ki("adminpassword"));
            }
            else if (!lA.jw(this.v)) {
                this.M.I(this.v);
                this.M.K(base.o.ki("password"));
            }
            else {
                this.M.I(base.o.ki("authdn"));
                this.M.K(base.o.ki("password"));
            }
            this.M.d(lA.Sv(base.o.ki("version"), 2));
            // These flags also set private fields that make HandleSearchResult keep M.h(index) for
            // BASE64 attributes ending in "guid" or "sid".
            if (lA.SP(base.o.ki("FriendlyGUID"), false)) {
                this.M.qS("FriendlyGUID=True");
                this.friendlyGuid = true;
            }
            if (lA.SP(base.o.ki("FriendlySID"), false)) {
                this.M.qS("FriendlySID=True");
                this.friendlySid = true;
            }
            this.ConfigureFirewall(this.M);
            // Each internalconfig entry is passed to M.qS unchanged, after the fixed settings
            // above.
            if (base.o.kD("internalconfig") > 0) {
                int count = base.o.kD("internalconfig");
                for (int index = 0; index < count; ++index)
                    this.M.qS(base.o.Di("internalconfig", index));
            }
            nl.c(this.M, connection);
            this.ahc = nl.p(connection);
            this.M.qS("SSLIncludeCertChain=true");
            // t receives M last, once every setting has been written.
            this.t = this.M;
        }

        /// <summary>
        /// Applies firewall settings only when firewall_server is given. Port falls back to 0, and
        /// credentials are set only when a user is present. Types none, tunnel, socks4 and socks5
        /// map to 0 to 3, and any other type leaves M.v uncalled.
        /// </summary>
        private void ConfigureFirewall(vgO component) {
            string firewallServer = base.o.ki("firewall_server");
            if (!lA.jw(firewallServer)) {
                component.S();
                component.S(firewallServer);
                component.X(lA.Sv(base.o.ki("firewall_port"), 0));
                string firewallUser = base.o.ki("firewall_user");
                if (!lA.jw(firewallUser)) {
                    component.f(firewallUser);
                    component.o(base.o.ki("firewall_password"));
                }
                string firewallType = base.o.ki("firewall_type");
                if (lA.SA(firewallType, "none"))
                    component.v(0);
                else if (lA.SA(firewallType, "tunnel"))
                    component.v(1);
                else if (lA.SA(firewallType, "socks4"))
                    component.v(2);
                else if (lA.SA(firewallType, "socks5"))
                    component.v(3);
            }
        }

        /// <summary>
        /// Logs the bind attempt with host and port, calls M.e(), then d(), so a stored error or
        /// failing result code is thrown before the caller goes on.
        /// </summary>
        protected internal void T() {
            this.e("LDAP Bind Attempt: Host='" + this.M.c() + "' Port='" + this.M.T() + "' ", 3, true, false, true);
            this.M.e();
            this.d();
        }

        /// <summary>
        /// Same pattern as T for the unbind. ECH calls it only after its own d() check has passed.
        /// </summary>
        protected internal void B() {
            this.e("LDAP Unbind Attempt: Host='" + this.M.c() + "' Port='" + this.M.T() + "' ", 3, true, false, true);
            this.M.Dh();
            this.d();
        }

        /// <summary>
        /// Picks the SSL value for M.qI. A port of exactly "636" returns 1, the same as implicit,
        /// before sslmode is looked at, so even an invalid sslmode passes then. Otherwise sslmode,
        /// compared in lower case, maps explicit to 2, implicit to 1 and none (the fallback) to 3;
        /// anything else throws. Example: port "389" with sslmode "Explicit" gives 2.
        /// </summary>
        protected internal int X() {
            string sslMode = lA.Sh(base.o.ki("sslmode"), "NONE");
            string port = base.o.ki("port");
            if (port != null && !port.Equals("") && port.Equals("636"))
                return 1;
            if (sslMode.ToLower().Equals("explicit"))
                return 2;
            if (sslMode.ToLower().Equals("implicit"))
                return 1;
            if (sslMode.ToLower().Equals("none"))
                return 3;
            throw new il("SSL Mode Exception", "Invalid SSLMode [" + sslMode + "] specified.");
        }

        protected internal void d() {
            // A stored error wins over the result code. When M.p() holds, M.Dh() is called first,
            // then the error is thrown.
            if (this.dgm != (il)null) {
                if (this.M.p())
                    this.M.Dh();
                throw this.dgm;
            }
            if (this.M.j() == 0)
                return;
            // Codes 9 and 10 count as referrals and never throw. The first one stores Y, pushes
            // its text and each URL from M.n, then calls Yi(). Later ones return at once because Y
            // is already set.
            if (this.M.j() == 9 || this.M.j() == 10) {
                if (!lA.jw(this.Y))
                    return;
                this.Y = lA.jV(this.M.j()) + ":" + this.M.f();
                base.o.Dx("referral:Exception", (object)this.Y);
                for (int index = 0; index < this.M.w(); ++index)
                    base.o.Dx("referral:URLs#", (object)this.M.n(index));
                base.o.Yi();
            }
            else {
                // Any other nonzero code becomes dgm with M's code and description, and is thrown
                // after the same M.Dh() step.
                this.dgm = EYg.L("LDAP Core Exception", "Status of last server result: {0}. Last result description: {1}", new object[2]
                {
          (object) this.M.j(),
          (object) this.M.f()
                });
                if (this.M.p())
                    this.M.Dh();
                throw this.dgm;
            }
        }

        /// <summary>
        /// Appends to N only when a log file is set, G holds and level is at most l; newLine puts
        /// CRLF first. Only a flushing call writes N to the logger and clears it, so non-flushing
        /// calls build one line. Example: with l = 3, level 4 pieces are dropped.
        /// </summary>
        protected internal void e(string message, int level, bool flush, bool newLine, bool flag) {
            if (lA.jw(this.U) || !this.G || level > this.l)
                return;
            if (newLine)
                this.N.JR("\r\n");
            this.N.JR(message);
            if (!flush)
                return;
            this.logger.x(level, (kE)kn.K.e("LDAP"), this.N.ToString(), new object[0]);
            this.N.v(0);
        }

        /// <summary>
        /// Pushes one record. For column "mail" with values a and b, "delimited" gives mail="a;b"
        /// (separator from input Delimiter, falling back to ";"). "BYCOLUMN" gives mail_1=a and
        /// mail_2=b, and any other format adds mail#=a and mail#=b.
        /// </summary>
        protected internal void h(DCz<string, gYD<string>> record) {
            if (record != null) {
                EEn keys = record.B();
                while (keys.bq()) {
                    string column = (string)keys.bN();
                    gYD<string> values = record.L(column);
                    string format = "HASH";
                    if (this.R != null && this.R.a((object)column.ToLower()) != null)
                        format = (string)this.R.a((object)column.ToLower());
                    if (!EEX.e(format, (object)"delimited")) {
                        if (!EEX.e(format, (object)"BYCOLUMN")) {
                            for (int index = 0; index < values.AO(); ++index)
                                base.o.Dx(column + "#", (object)values.ix(index));
                        }
                        else {
                            for (int index = 0; index < values.AO(); ++index)
                                base.o.Dx(column + "_" + (object)(index + 1), (object)values.ix(index));
                        }
                    }
                    else {
                        EEH builder = new EEH();
                        for (int index = 0; index < values.AO(); ++index) {
                            if (builder.U() > 0)
                                builder.JR(base.o.ki("Delimiter") == null ? ";" : base.o.ki("Delimiter"));
                            builder.JR(values.ix(index));
                        }
                        base.o.Dx(column, (object)builder.ToString());
                    }
                }
            }
            // Yi() is called only when the record has entries or a referral is pending. A null or
            // empty record with no referral adds nothing.
            if (!lA.jw(this.Y))
                base.o.Dx("referral:Exception", (object)this.Y);
            if ((record != null && record.w() > 0) || !lA.jw(this.Y))
                base.o.Yi();
        }

        /// <summary>
        /// Ends the record in dgs. While r is set it is buffered in dgt so ranged values can still
        /// be appended, otherwise h() pushes it now. Failures go into dgm, il as is and others
        /// wrapped, because this runs inside it(), which must not throw.
        /// </summary>
        protected internal void n() {
            try {
                if (this.r)
                    this.dgt.Add(this.dgs);
                else
                    this.h(this.dgs);
            }
            catch (System.Exception ex) {
                if (ex is il)
                    this.dgm = (il)ex;
                else
                    this.dgm = EYg.L("LDAP Core Exception", "Error pushing LDAP search result: {0}", new object[1]
                    {
            (object) lA.FH(ex)
                    });
            }
        }

        /// <summary>
        /// Pushes the buffered records in order, and does nothing unless r is set. One failing
        /// record does not stop the rest, and a later failure replaces an earlier one in dgm.
        /// </summary>
        protected internal void y() {
            if (!this.r)
                return;
            EEm<DCz<string, gYD<string>>> iterator = this.dgt.o();
            try {
                while (iterator.MoveNext()) {
                    try {
                        this.h(iterator.get_Current());
                    }
                    catch (System.Exception ex) {
                        if (ex is il)
                            this.dgm = (il)ex;
                        else
                            this.dgm = EYg.L("LDAP Core Exception", "Error pushing LDAP search result: {0}", new object[1]
                            {
                (object) lA.FH(ex)
                            });
                    }
                }
            }
            finally {
                if (iterator != null)
                    iterator.Dispose();
            }
        }

        /// <summary>
        /// Reads the Member text of the Group row whose Id is groupId through a parameterized
        /// query. The loop keeps the last row's value, and a null column counts as empty. Non-empty
        /// text becomes the list through lA.vP with ';'. No row or empty text gives an empty list,
        /// and database errors are wrapped in kS.
        /// </summary>
        public gYD<string> d(Sv connection, string groupId) {
            string members = "";
            gYD<string> result = new gYD<string>();
            DpY parameters = new DpY();
            parameters.Add((object)new DpC("@group", (Dr)16, (object)groupId));
            try {
                HH command = connection.PH().NC(connection, 1, "Select Member from [Group] Where Id = @group");
                for (Af reader = command.Ei(parameters); reader.Pi(); members = reader.PP(0) == null ? "" : reader.PP(0).ToString()) {
                }
            }
            catch (System.Exception ex) {
                throw new kS(ex);
            }
            if (!lA.jw(members))
                result = lA.Fj(lA.vP(members, ';'));

            return result;
        }

        /// <summary>
        /// Maps a result code to w and dgm. 0 succeeds. 9 and 10 also set w but are logged as a
        /// referral and kept in Y. Every other code sets w false and may store an error, which the
        /// next d() throws.
        /// </summary>
        protected internal void g(int resultCode, string description) {
            if (resultCode == 0)
                this.w = true;
            else if (resultCode == 9 || resultCode == 10) {
                this.w = true;
                this.e("Attempting to follow referral: " + lA.jV(resultCode) + ":" + description, 3, true, false, true);
                this.Y = lA.jV(resultCode) + ":" + description;
            }
            else {
                this.w = false;
                // Ranges, checked in order: 16 to 21 attribute, 34 or 36 naming, 49
                // authentication, 48 or 50 security, 51 to 54 service. Example: code 20 stores the
                // attribute message.
                if (15 < resultCode && resultCode < 22)
                    this.dgm = EYg.L("LDAP Core Exception", "LDAP Code: {0}. Error due to an attribute problem: {1}", new object[2]
                    {
            (object) resultCode,
            (object) description
                    });
                else if (33 < resultCode && resultCode < 35 || resultCode == 36)
                    this.dgm = EYg.L("LDAP Core Exception", "LDAP Code: {0}. Error due to a naming problem with the DN: {1}", new object[2]
                    {
            (object) resultCode,
            (object) description
                    });
                else if (resultCode == 49)
                    this.dgm = EYg.L("LDAP Core Exception", "LDAP Code: {0}. Error authenticating user {1}", new object[2]
                    {
            (object) resultCode,
            (object) description
                    });
                else if (47 < resultCode && resultCode < 51)
                    this.dgm = EYg.L("LDAP Core Exception", "LDAP Code: {0}. Error due to a security problem: {1}", new object[2]
                    {
            (object) resultCode,
            (object) description
                    });
                else if (50 < resultCode && resultCode < 55)
                    this.dgm = EYg.L("LDAP Core Exception", "LDAP Code: {0}. Error due to a service problem: {1}", new object[2]
                    {
            (object) resultCode,
            (object) description
                    });
                else {
                    // Only 64 to 69 and 71 reach the update message. Other codes, such as 32,
                    // leave dgm unchanged, so a later d() can fail only through M's own result
                    // code.
                    if ((63 >= resultCode || resultCode >= 70) && resultCode != 71)
                        return;
                    this.dgm = EYg.L("LDAP Core Exception", "LDAP Code: {0}. Error due to an update problem: {1}.", new object[2]
                    {
            (object) resultCode,
            (object) description
                    });
                }
            }
        }

        /// <summary>
        /// Connect event. It is always logged, and any nonzero status stores an error for the next
        /// d().
        /// </summary>
        public void iV(int status, string description) {
            this.e("LDAP Connected: Status='" + lA.jV(status) + "' Description='" + description + "'", 3, true, false, true);
            if (status == 0)
                return;
            this.dgm = EYg.L("LDAP Core Exception", "LDAP Code: {0}. Connection error: {1}. ", new object[2]
            {
        (object) status,
        (object) description
            });
        }

        /// <summary>
        /// A nonzero status code stores an error. Zero is ignored, and nothing is logged either
        /// way.
        /// </summary>
        public void PH(string connectionEvent, int statusCode, string description) {
            if (statusCode == 0)
                return;
            this.dgm = EYg.L("LDAP Core Exception", "LDAP Code: {0}. Connection status error: {2}. Connection event: {1}", new object[3]
            {
        (object) connectionEvent,
        (object) statusCode,
        (object) description
            });
        }

        /// <summary>
        /// Disconnect event, handled like iV.
        /// </summary>
        public void iH(int status, string description) {
            this.e("LDAP Disconnected: Status='" + lA.jV(status) + "' Description='" + description + "'", 3, true, false, true);
            if (status == 0)
                return;
            this.dgm = EYg.L("LDAP Core Exception", "LDAP Code: {0}. Disconnection error: {1}", new object[2]
            {
        (object) status,
        (object) description
            });
        }

        /// <summary>
        /// Result of a request. It is logged, then g() sets w, Y and dgm.
        /// </summary>
        public void NR(int messageId, string dn, int resultCode, string description) {
            this.e("LDAP Fire Result: messageId='" + lA.jV(messageId) + "' DN='" + dn + "' resultCode='" + lA.jV(resultCode) + "' Description='" + description + "'", 3, true, false, true);
            this.g(resultCode, description);
        }

        /// <summary>
        /// Builds one record per entry. The page header is logged once per page. A new entry first
        /// finishes the previous record through n(), so the latest entry stays in dgs after this
        /// returns.
        /// </summary>
        private void HandleSearchResult(int messageId, string dn) {
            if (this.dgn) {
                this.e("LDAP Search Results: messageId='" + lA.jV(messageId) + "'", 3, true, false, true);
                this.dgn = false;
            }
            this.e("DN='" + dn + "'\t", 3, false, false, false);
            if (this.dgs == null)
                this.dgs = new DCz<string, gYD<string>>();
            else {
                this.n();
                this.dgs = new DCz<string, gYD<string>>();
            }
            // For authenticate only the DN is kept, in v. When several entries arrive, the last
            // one wins.
            if (EEX.e(this.J, (object)"authenticate")) {
                this.v = dn;
            }
            else {
                // Other operations and search entries past the limit are ignored. With dgo at 0
                // there is no limit.
                if (!EEX.e(this.J, (object)"search") || this.p >= this.dgo && this.dgo != 0)
                    return;
                ++this.p;
                gYD<string> dnValues = new gYD<string>();
                dnValues.Add(dn);
                this.dgs.p("dn", dnValues);
                string attributeName = "";
                gYD<string> values = new gYD<string>();
                // An empty name from M.j(index) adds its value under the previous name. A new
                // non-empty name first stores the values gathered so far.
                for (int index = 0; index < this.M.h(); ++index) {
                    if (!lA.jw(this.M.j(index))) {
                        if (values.AO() > 0) {
                            this.dgs.p(attributeName, values);
                            values = new gYD<string>();
                        }
                        attributeName = this.M.j(index);
                        // For a name like "member;range=0-1499", the base name is taken up to ';'.
                        // nextStart is one more than what lA.Sv reads from EEX.Q after the dash,
                        // or 1500 when it falls back to 1499. The ECz stores dgt.AO() before n()
                        // buffers this record, now that r is set.
                        if (attributeName.Contains(";range=")) {
                            int separatorIndex = attributeName.IndexOf(';');
                            int dashIndex = attributeName.IndexOf('-', separatorIndex);
                            string baseName = EEX.c(attributeName, 0, separatorIndex);
                            int nextStart = 1 + lA.Sv(EEX.Q(attributeName, dashIndex + 1), 1499);
                            this.dgu.Add(new ECz(this.dgt.AO(), dn, baseName, nextStart));
                            this.r = true;
                            attributeName = baseName;
                        }
                    }
                    // BASE64 attributes take M.B(index) through lA.eT. The exception is when
                    // FriendlyGUID or FriendlySID is on and the name ends in "guid" or "sid";
                    // those, like all other attributes, take M.h(index).
                    if (this.dgr != null && this.dgr.a((object)attributeName.ToLower()) != null && ((string)this.dgr.a((object)attributeName.ToLower())).Equals("BASE64")) {
                        if (this.friendlyGuid && attributeName.ToLower().EndsWith("guid"))
                            values.Add(this.M.h(index));
                        else if (this.friendlySid && attributeName.ToLower().EndsWith("sid"))
                            values.Add(this.M.h(index));
                        else
                            values.Add(lA.eT(this.M.B(index)));
                    }
                    else
                        values.Add(this.M.h(index));
                    if (!lA.jw(attributeName))
                        this.e(attributeName + "='" + this.M.h(index) + "'\t", 4, false, false, false);
                }
                // This flush runs at level 4. With verbosity 3 it is skipped, and the DN text
                // stays in N until the next level 3 message.
                this.e("", 4, true, false, false);
                // The last attribute's values are stored only when there are any.
                if (values.AO() <= 0)
                    return;
                this.dgs.p(attributeName, values);
            }
        }

        /// <summary>
        /// Appends one page of a ranged attribute to the buffered record. It takes the newest ECz,
        /// finds the value list at its stored position in dgt under its base name, and adds each
        /// value, through lA.eT when dgr marks the base name BASE64.
        /// </summary>
        private void HandleRangeResult(int messageId, string dn) {
            ECz range = this.dgu.ix(this.dgu.AO() - 1);
            gYD<string> values = this.dgt.ix(range.T).L(range.f);
            bool isBase64 = this.dgr != null && "BASE64".Equals(this.dgr.a((object)range.f));
            for (int index = 0; index < this.M.h(); ++index) {
                if (isBase64)
                    values.Add(lA.eT(this.M.B(index)));
                else
                    values.Add(this.M.h(index));
            }
            // A first name ending in "*", as in "member;range=1500-*", removes this range from
            // dgu. Otherwise the range stays pending.
            if (!this.M.j(0).EndsWith("*"))
                return;
            this.dgu.Remove(range);
        }

        /// <summary>
        /// Entry handler. It routes by P, and every exception becomes dgm instead of leaving the
        /// handler, so the next d() throws it.
        /// </summary>
        public void it(int messageId, string dn) {
            try {
                if (this.P)
                    this.HandleRangeResult(messageId, dn);
                else
                    this.HandleSearchResult(messageId, dn);
            }
            catch (il ex) {
                this.dgm = ex;
            }
            catch (System.Exception ex) {
                this.dgm = EYg.L("LDAP Core Exception", "Error parsing LDAP search result: {0}", new object[1]
                {
          (object) lA.FH(ex)
                });
            }
        }

        /// <summary>
        /// Page end. It applies g(), sets cancel[0] once dgo entries are taken (never when dgo is
        /// 0), and rearms the page header.
        /// </summary>
        public void Wu(int messageId, string dn, int resultCode, string description, bool[] cancel) {
            this.e("LDAP SearchPage: messageId='" + lA.jV(messageId) + "' DN='" + dn + "' resultCode='" + lA.jV(resultCode) + "' Description='" + description + "'", 3, true, true, true);
            this.g(resultCode, description);
            if (this.p >= this.dgo && this.dgo != 0)
                cancel[0] = true;
            this.dgn = true;
        }

        /// <summary>
        /// Search completion only logs and applies g().
        /// </summary>
        public void NG(int messageId, string dn, int resultCode, string description) {
            this.e("LDAP Search Complete: messageId='" + lA.jV(messageId) + "' DN='" + dn + "' resultCode='" + lA.jV(resultCode) + "' Description='" + description + "'", 3, true, true, true);
            this.g(resultCode, description);
        }

        /// <summary>
        /// Extended response is handled like a plain result. The response name and value are not
        /// used.
        /// </summary>
        public void A(int messageId, string dn, int resultCode, string description, string responseName, byte[] responseValue) {
            this.e("LDAP Extended Response: messageId='" + lA.jV(messageId) + "' DN='" + dn + "' resultCode='" + lA.jV(resultCode) + "' Description='" + description + "'", 3, true, false, true);
            this.g(resultCode, description);
        }

        /// <summary>
        /// The remaining handlers take their events and do nothing.
        /// </summary>
        public void Pt(int i, string s, string u) {
        }

        public void iZ(int i, string s) {
        }

        public void im(int i, string s) {
        }

        public void WW(string i, string s, string u, string x, string z) {
        }

        public void Pm(string i, string s, string u) {
        }

        public void Z(string i, string s, string u, int x, string z) {
        }
    }
}
