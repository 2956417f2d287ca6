/*
 * Decides which parts of a query a feed-backed table source can hand to the server, builds a
 * remove-association request, tests a connection, validates HTTP settings and runs an HTTP GET.
 * Cxh.re loads table metadata and settings into fields that the rb, rH, rQ, rc, rr, ry and rK
 * overrides then read, so re must run first for a query; several of those overrides also clear the
 * shared flag F. Cxf.L and CxE.A gather values into q and hand them to input.IX. Cxu holds static
 * validation, redirect, cookie, header and info-markup helpers that Cxx.XI uses when it sends the
 * GET and writes status, content, cookies and headers to input.
 */
using System;

namespace cao220y {
    /// <summary>
    /// Every capability check below except rc returns false at once when IsFeedUrlEmpty is false or
    /// when l was set by a failure in re.
    /// </summary>
    internal class Cxh : DDz {
        protected internal DBp P;
        private DiQ currentQuery;
        protected internal string e;
        protected internal tQC Y = null;
        protected internal DWQ y = null;
        protected internal bool m = false;
        /// <summary>
        /// Loads per-query state inside a try. If any metadata call throws, tableKind and Y become
        /// null and l becomes true, which makes rb, rH, rQ, rr, ry and rK report the query part as
        /// unsupported.
        /// </summary>
        protected internal override Dst re(DiQ query) {
            P = query.Kl();
            currentQuery = query;
            // F is reset to true for each query. rQ, rc and rr may clear it, and rH passes its
            // current value to Cxp.F.
            F = true;
            // Cleared so that rH rebuilds the lookup from the new query's Kz() rather than from
            // the previous query's columns.
            columnLookup = null;
            try {
                m = tEv.Au(dsq.sn("SupportsFormulas"), m);
                DWQ table = tvk.k(dsq, P.D(), P.M(), P.J(), true, false);
                tableKind = tEv.AD(table.cl("other:TableKind"), "");
                tableHref = tEv.AD(table.cl("other:TableHref"), "");
                S = tEv.Au(table.cl("other:SupportsOffset"), S);
                // Offset stays enabled only when the table allows it and UseClientSidePaging is
                // off. For example, SupportsOffset true with UseClientSidePaging true leaves S
                // false, so ry returns false.
                if (S) {
                    S = !tEv.Au(dsq.sn("UseClientSidePaging"), false);
                }
                // y is set to a fresh tvk.k result for the same three keys, so that rb can read
                // TableKind and ParentIsSingle from it.
                Y = tvk.v(dsq, query.Kl().D(), query.Kl().M(), query.Kl().J());
                y = tvk.k(dsq, query.Kl().D(), query.Kl().M(), query.Kl().J(), true, false);
            } catch (Exception) {
                tableKind = null;
                Y = null;
                l = true;
            }
            // These four values are computed outside the try, so they are set even when the
            // metadata lookup failed. p gates rc, D enables the column checks in rH, rQ and rr,
            // and V enables the second function check in rQ.
            p = Cut.S(dsq, dsq.sn("Url"));
            D = Cut.W(dsq, dsq.sn("Url"));
            V = Cut.R(dsq, dsq.sn("Url"));
            columnNames = Cut.C(dsq);
            // When D holds, N is called with default(DWk) before the base class finishes handling
            // the query.
            if (D) {
                N(default(DWk));
            }
            return base.re(query);
        }
        protected internal bool X = true;
        protected internal bool C = false;
        private string tableKind = null;
        private string tableHref = null;
        /// <summary>
        /// Set only by re's catch; while true it blocks most capability checks until re runs again
        /// and succeeds.
        /// </summary>
        protected internal bool l = false;
        protected internal bool p = false;
        protected internal bool D = false;
        protected internal bool V = false;
        protected internal bool S = true;
        private string[] columnNames = null;
        private sxa<string, string> columnLookup = null;
        protected internal Cxp fhu = new Cxp();
        /// <summary>
        /// Shared flag passed to Cxp.F in rH. rQ and rc clear it when their column or query checks
        /// run, and rr sets it to the negation of D.
        /// </summary>
        protected internal bool F = true;
        protected internal string fhs = "any";
        /// <summary>
        /// Returns the result of tEv.Un on the FeedURL setting; every capability check continues
        /// only when this returns true.
        /// </summary>
        private bool IsFeedUrlEmpty() {
            if (tEv.Un(dsq.sn("FeedURL"))) {
                return true;
            } else {
                return false;
            }
        }
        protected internal override bool rb(DaB query) {
            // A null Y also blocks this check, because Y is later passed to fhu.h and read through
            // Y.v().
            if (!IsFeedUrlEmpty() || l || Y == null) return false;
            bool supported = base.rb(query);
            try {
                // If y is null here, it is fetched with only P.J() as a key and null for the other
                // two.
                if (y == null) {
                    y = tvk.k(dsq, (string)null, (string)null, P.J(), true, false);
                }
                string kind = y.cl("other:TableKind");
                // A navigation_set table kind turns the base answer off before fhu is configured.
                if (!tEv.Un(kind) && kind.Equals("navigation_set")) {
                    supported = false;
                }
                if (supported) {
                    fhu.lg(y.cl("other:TableKind"));
                    fhu.Z(m);
                    fhu.u(X);
                    fhu.u(C);
                    // Navigation is judged from tableKind captured in re, while the kind passed to
                    // fhu.lg comes from y.
                    bool isNavigation = tEv.Ay(tableKind, "navigation_set") || tEv.Ay(tableKind, "navigation_single");
                    fhu.q(isNavigation);
                    fhu.h(Y);
                    fhu.v(CuD.D(e, dsq));
                    fhu.i(fhs);
                    if (isNavigation && CuD.N(Y.v(), dsq, currentQuery, tEv.Au(y.cl("other:ParentIsSingle"), false))) {
                        // Passes the index just after the last '/'. For tableHref "a/b/Orders",
                        // LastIndexOf gives 3, so 4 is passed; with no slash, -1 + 1 gives 0.
                        fhu.T(Clm.F(tableHref, tableHref.LastIndexOf('/') + 1));
                    }
                    // The final answer comes from fhu.lw on the query saved in re, replacing the
                    // base result.
                    supported = fhu.lw(currentQuery);
                }
            } catch (Exception) {
                supported = false;
            }
            return supported;
        }
        protected internal override bool rH(Dia criteria) {
            if (!IsFeedUrlEmpty() || l) return false;
            // Starts from the base value dsn and can only be turned off below.
            bool supported = dsn;
            // The column lookup is built once per query, and only when D holds; re clears it for
            // each new query.
            if (this.D && columnLookup == null) {
                columnLookup = Cxp.o(currentQuery.Kz(), this.columnNames);
            }
            try {
                // The criteria are translated through Cxp.F; if tEv.Un holds for the result, or
                // the call throws, the criteria are reported unsupported.
                String filter = Cxp.F(criteria, Y, "", tableKind, F, this.columnNames, columnLookup);
                if (tEv.Un(filter)) {
                    supported = false;
                }
            } catch (Exception) {
                supported = false;
            }
            return supported;
        }
        protected internal override bool rQ(Dav expression) {
            if (!IsFeedUrlEmpty() || l) return false;
            bool supported = true;
            // The function path is taken only for a DkR when D, V, a count name or tEv.Un on the
            // Url setting holds. Any other expression, including a DkR that misses this condition,
            // is supported only if it is a Dka.
            if (supported && (expression is DkR) && (this.D || V || tEv.Ay("count", expression.k()) || tEv.Un(dsq.sn("Url")))) {
                DkR call = (DkR)expression;
                // The D check runs first; the V check at the next step is tried only if the D
                // check did not accept the call. Each check clears F whether or not it accepts.
                if (this.D) {
                    supported = Cxp.D(call, this.columnNames);
                    F = false;
                }
                if (!supported && V) {
                    supported = Cxp.A(call, this.columnNames);
                    F = false;
                }
                // A count with no arguments, or with exactly one Dka argument, is accepted even
                // when both column checks rejected it.
                if (!supported && tEv.Ay(call.k(), "count") && (call.o().R() == 0 || call.o().R() == 1 && call.o().q(0) is Dka)) {
                    supported = true;
                } else if (supported && tEv.Ay(call.k(), "count") && (tableKind.Equals("navigation_set"))) {
                    supported = false;
                }
            } else {
                if (!(expression is Dka)) {
                    supported = false;
                }
            }
            return supported;
        }
        protected internal override bool rc(DaB query) {
            if (!IsFeedUrlEmpty()) return false;
            // Unlike the other checks, this one does not test l; it starts from p, computed from
            // the Url setting in re.
            bool supported = this.p;
            try {
                if (supported) {
                    // Supported only when Cxp.S returns a non-null value; F is cleared whenever
                    // this check runs.
                    supported = Cxp.S(query, Y, true, "") == null ? false : true;
                    F = false;
                }
            } catch (Exception) {
                supported = false;
            }
            return supported;
        }
        protected internal override bool rr(DaW d) {
            if (!IsFeedUrlEmpty() || l) return false;
            // With a non-null argument, F becomes !D and the method returns D. For example, D true
            // gives F false and true. A null argument returns true and leaves F unchanged.
            if (d != null) {
                F = !this.D;
                return !F;
            } else {
                return true;
            }
        }
        protected internal override bool ry(DaB query) {
            if (!IsFeedUrlEmpty() || l) return false;
            return S;
        }
        protected internal override bool rK(DaB query) {
            if (!IsFeedUrlEmpty() || l) return false;
            // Starts from the base value n, then turns off for client-side paging or for either
            // navigation table kind.
            bool supported = n;
            // The empty catch keeps whatever value supported held when the exception occurred.
            try {
                if (supported) {
                    supported = !tEv.Au(dsq.sn("UseClientSidePaging"), false);
                }
                if (supported && ("navigation_set".Equals(tableKind) || "navigation_single".Equals(tableKind))) {
                    supported = false;
                }
            } catch (Exception) {
            }
            return supported;
        }
    }
    internal class Cxm {
        public string X = "";
        public string n = "";
    }
    /// <summary>
    /// Bz returns empty info, and bG runs k before L, so L reads fej, fek, q and d after k has
    /// handled the same input.
    /// </summary>
    internal class Cxf : CuD, tGa, tzy {
        public string bz() {
            String info = "";
            return info;
        }
        public void bG(sns input) {
            k(input);
            L(input);
        }
        protected internal bool y = false;
        public void L(sns input) {
            // Both operations must be allowed by the provider, or L throws before any lookup is
            // made.
            bool firstAllowed = d.bL(tQn.K);
            bool secondAllowed = d.bL(tQn.v);
            if (!(firstAllowed && secondAllowed)) {
                throw tWf.N("RemoveAssociation", "The provider does not allow the \"{0}\" operation.", new object[] { "RemoveAssociation" });
            }
            String fromTable = fej.UV("fromtable");
            DQi[] columns = tvk.o(d, fromTable);
            String fromKeyType = "";
            String toKeyType = "";
            String refTable = "";
            String navProperty = input.UV("tonavigationproperty");
            bool isCollection = false;
            // Every key column overwrites fromKeyType, so the last key column wins. A navigation
            // column whose internal name matches navProperty sets refTable and isCollection, and
            // the last match wins.
            for (int index = 0; index < columns.Length; index++) {
                if (columns[index].nc()) {
                    fromKeyType = columns[index].cl("other:internaldatatype");
                    continue;
                }
                if (tEv.Au(columns[index].cl("other:isnavigation"), false) && tEv.Ay(columns[index].cl("other:internalcolumnname"), navProperty)) {
                    refTable = columns[index].cl("other:navgationreftable");
                    isCollection = tEv.Au(columns[index].cl("other:naviscollection"), false);
                }
            }
            // Without a matching navigation column there is no table to address the target entity
            // through, so L stops with a 500 error.
            if (tEv.Un(refTable)) {
                throw new tmi("500", "Unable to remove an association on [" + navProperty + "]. Could not identify a matching EntitySet to reference the existing entity from.");
            }
            // fek falls back to the url parameter in q when it was not set earlier.
            if (tEv.Un(fek)) {
                fek = q.UK("url");
            }
            String refTableUrl = CuD.i(fek, refTable, input, y);
            String fromTableUrl = CuD.i(fek, fromTable, input, y);
            if (!tEv.Un(refTable)) {
                columns = tvk.o(d, refTable);
                // For the referenced table only the first key column is used, because the loop
                // breaks on it.
                for (int index = 0; index < columns.Length; index++) {
                    if (columns[index].nc()) {
                        toKeyType = columns[index].cl("other:internaldatatype");
                        break;
                    }
                }
            }
            // Uses convertdatetimetogmt when it is true and otherwise ConvertToGMT. For example,
            // false and true give true.
            bool convertToGmt = d.jw("convertdatetimetogmt", false) ? d.jw("convertdatetimetogmt", false) : d.jw("ConvertToGMT", false);
            double version = D();
            // Commas become dots, so a culture that formats 4.0 as "4,0" still writes "4.0".
            q.eG("odataversion", ("" + D()).Replace(',', '.'));
            i(q, tvk.A(input, fromTable, false));
            // Without UrlId the source is the table URL plus the key text from u and a slash. If
            // the URL ends in Orders and u returns 5, sourceid ends in "Orders(5)/".
            if (tEv.Un(input.UV("UrlId"))) {
                q.eG("sourceid", fromTableUrl + "(" + this.u(fromKeyType, input.UV("fromid"), version, "", convertToGmt, C(), o(), L(), "", true) + ")/");
            } else {
                q.eG("sourceid", input.UV("UrlId"));
            }
            q.eG("destinationentityset", navProperty);
            // Without ToUrlId the destination depends on the OData version. A collection below 4
            // uses navProperty(key), a collection at 4 or above uses refTableUrl(key)/, and a
            // single entity at 3 or below uses navProperty alone. A single entity above 3 sets no
            // destinationid.
            if (tEv.Un(input.UV("ToUrlId"))) {
                if (isCollection && version < 4) {
                    q.eG("destinationid", navProperty + "(" + this.u(toKeyType, input.UV("toid"), version, "", convertToGmt, C(), o(), L(), "", true) + ")");
                } else if (isCollection && version >= 4) {
                    q.eG("destinationid", refTableUrl + "(" + this.u(toKeyType, input.UV("toid"), version, "", convertToGmt, C(), o(), L(), "", true) + ")/");
                } else if (!isCollection && version <= 3) {
                    q.eG("destinationid", navProperty);
                }
            } else {
                q.eG("destinationid", input.UV("ToUrlId"));
            }
            // The request is sent only after every q value above is in place.
            input.IX(new CxQ(), q, this);
        }
        /// <summary>
        /// Forwards every argument unchanged to CRx.b, in the same order.
        /// </summary>
        public string u(String dataType, String value, double odataVersion, String text1, bool convertToGmt, String setting1, String setting2, String setting3, String text2, bool flag) {
            return CRx.b(dataType, value, odataVersion, text1, convertToGmt, setting1, setting2, setting3, text2, flag);
        }
        /// <summary>
        /// Calls fej.af once for each item received.
        /// </summary>
        public void bt(sQO item) {
            fej.af();
        }
    }
    /// <summary>
    /// Tests a connection. Field b records that the server returned something recognisable, either
    /// metadata entries or a table item; A throws when b is still false at the end.
    /// </summary>
    internal class CxE : CuD, tGa, tzy {
        protected internal bool b = false;
        public string bz() {
            String info = "";
            return info;
        }
        public void bG(sns input) {
            k(input);
            A(input);
        }
        public void A(sns input) {
            q.eG("addHeadersToOutput", "true");
            // Any Url that does not end with $metadata, compared in lower case, is sent as a
            // normal request; a $metadata Url is parsed with CuD.HH instead.
            if (cao220y.tEv.Un(d.sn("Url")) || !d.sn("Url").ToLower().EndsWith("$metadata")) {
                if (fev && cao220y.tEv.Un(d.sn(""))) {
                    // Adds a header pair that asks for an X-CSRF-Token fetch when the condition
                    // above holds.
                    q.ef("header:name", "X-CSRF-Token");
                    q.ef("header:value", "Fetch");
                }
                input.IX(new CxG(), q, this);
            } else {
                Cjy metadata = cao220y.CuD.HH(input, q);
                if (metadata != null) {
                    // b becomes true when any metadata entry has a non-empty i list.
                    if (metadata.d.u() > 0) {
                        for (int index = 0; index < metadata.d.u(); index++) {
                            if (metadata.d.S(index).i.u() > 0) {
                                b = true;
                            }
                        }
                    }
                }
                // The detected OData version is stored only when none was recorded before, so an
                // existing value is kept.
                if (cao220y.tEv.Un(d.sn("_DetectedODataVersion"))) {
                    d.Vz("_DetectedODataVersion", "" + metadata.fib);
                }
            }
            // b is never reset to false here, so a true value from an earlier call also passes
            // this check.
            if (!b) {
                throw CRt.J("Test Connection", "Unrecognized response from the server.", new object[0]);
            }
        }
        public virtual void bt(sQO item) {
            // The first item must carry an href; once b is true, later items are accepted without
            // one.
            if (item.Uy("href") == 0 && !b) {
                throw CRt.J("Test Connection", "The server did not return any tables.", new object[0]);
            }
            b = true;
            CuD.E(fev, d, item);
        }
    }
    /// <summary>
    /// Static helpers shared by the HTTP operations. The static constructor fills the info markup
    /// fields once, and g ends with the output list in fhv.
    /// </summary>
    internal sealed class Cxu {
        public static string fhv;
        public static string O;
        public static string j;
        public static string C;
        public static string g;
        // Validate the inputs passed to the agent for connection-level settings:
        public static void E(sns input) {
            // Each setting that is present, judged by tEv.Un, must match one allowed value through
            // tEv.Ay, otherwise tEt is thrown; the checks run in order, so the first invalid
            // setting is the one reported. For example, proxy_ssltype "SOMETIMES" throws.
            if (tEv.Un(input.UV("url")) == true) {
                throw new tEt("URL is requireed");
            }
            if (tEv.Un(input.UV("proxy_ssltype")) == false && tEv.Ay(input.UV("proxy_ssltype"), "AUTO") == false && tEv.Ay(input.UV("proxy_ssltype"), "ALWAYS") == false && tEv.Ay(input.UV("proxy_ssltype"), "NEVER") == false && tEv.Ay(input.UV("proxy_ssltype"), "TUNNEL") == false) {
                throw new tEt("ProxySSLType should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
            }
            if (tEv.Un(input.UV("")) == false && tEv.Ay(input.UV(""), "BASIC") == false && tEv.Ay(input.UV(""), "DIGEST") == false && tEv.Ay(input.UV(""), "PROPRIETARY") == false && tEv.Ay(input.UV(""), "NONE") == false && tEv.Ay(input.UV(""), "NTLM") == false && tEv.Ay(input.UV(""), "NEGOTIATE") == false) {
                throw new tEt("ProxAuthScheme should be set to one of these values: BASIC, DIGEST, PROPRIETARY, NONE, NTLM, NEGOTIATE");
            }
            if (tEv.Un(input.UV("proxy_auto")) == false && tEv.Ay(input.UV("proxy_auto"), "TRUE") == false && tEv.Ay(input.UV("proxy_auto"), "FALSE") == false) {
                throw new tEt("ProxyAuto should be set to one of these values: TRUE,FALSE");
            }
            if (tEv.Un(input.UV("firewall_type")) == false && tEv.Ay(input.UV("firewall_type"), "NONE") == false && tEv.Ay(input.UV("firewall_type"), "TUNNEL") == false && tEv.Ay(input.UV("firewall_type"), "SOCKS4") == false && tEv.Ay(input.UV("firewall_type"), "SOCKS5") == false) {
                throw new tEt("FirewallType should be set to one of these values: NONE, TUNNEL, SOCKS4, SOCKS5");
            }
            if (tEv.Un(input.UV("")) == false && tEv.Ay(input.UV(""), "1.0") == false && tEv.Ay(input.UV(""), "1.1") == false) {
                throw new tEt("HttpVersion should be set to one of these values: 1.0, 1.1");
            }
            if (tEv.Un(input.UV("followredirects")) == false && tEv.Ay(input.UV("followredirects"), "TRUE") == false && tEv.Ay(input.UV("followredirects"), "FALSE") == false && tEv.Ay(input.UV("followredirects"), "NOTHROW") == false) {
                throw new tEt("FollowRedirects should be set to one of these values: TRUE,FALSE,NOTHROW");
            }
            if (tEv.Un(input.UV("")) == false && tEv.Ay(input.UV(""), "USER") == false && tEv.Ay(input.UV(""), "MACHINE") == false && tEv.Ay(input.UV(""), "PFXFILE") == false && tEv.Ay(input.UV(""), "PFXBLOB") == false && tEv.Ay(input.UV(""), "JKSFILE") == false && tEv.Ay(input.UV(""), "JKSBLOB") == false && tEv.Ay(input.UV(""), "PEMKEY_FILE") == false && tEv.Ay(input.UV(""), "PEMKEY_BLOB") == false && tEv.Ay(input.UV(""), "PUBLIC_KEY_FILE") == false && tEv.Ay(input.UV(""), "PUBLIC_KEY_BLOB") == false && tEv.Ay(input.UV(""), "SSHPUBLIC_KEY_BLOB") == false && tEv.Ay(input.UV(""), "P7BFILE") == false && tEv.Ay(input.UV(""), "P7BBLOB") == false && tEv.Ay(input.UV(""), "SSHPUBLIC_KEY_FILE") == false && tEv.Ay(input.UV(""), "PPKFILE") == false && tEv.Ay(input.UV(""), "PPKBLOB") == false && tEv.Ay(input.UV(""), "XMLFILE") == false && tEv.Ay(input.UV(""), "XMLBLOB") == false) {
                throw new tEt("ProxyAuto should be set to one of these values: USER, MACHINE, PFXFILE, PFXBLOB, JKSFILE, JKSBLOB, PEMKEY_FILE, PEMKEY_BLOB, PUBLIC_KEY_FILE, PUBLIC_KEY_BLOB, SSHPUBLIC_KEY_BLOB, P7BFILE, P7BBLOB, SSHPUBLIC_KEY_FILE, PPKFILE, PPKBLOB, XMLFILE, XMLBLOB");
            }
            if (tEv.Un(input.UV("version")) == false && tEv.Ay(input.UV("version"), "Disabled") == false && tEv.Ay(input.UV("version"), "1.0") == false && tEv.Ay(input.UV("version"), "2.0") == false) {
                throw new tEt("HttpVersion should be set to one of these values: Disabled,1.0, 2.0");
            }
        }
        /// <summary>
        /// True only for 3xx status codes: 302 gives true, while 299 and 400 give false.
        /// </summary>
        public static bool N(tCR request) {
            return request.nu() >= 300 && request.nu() < 400;
        }
        public static bool F(sQO parameters) {
            bool noThrow = false;
            // A nothrow value is rewritten to false and reported to the caller. XI calls this
            // before Cxu.Y builds the connection from the same parameters, and then tolerates a
            // tmi on a 3xx status.
            String followRedirects = parameters.UK("followredirects");
            if (tEv.Ay(followRedirects, "nothrow")) {
                parameters.eG("followredirects", "false");
                noThrow = true;
            }
            return noThrow;
        }
        // Remove invalid characters in property name to be fit for header conditions.
        private static string CleanName(string name) {
            String result = "";
            // Keeps only '@', ASCII digits and ASCII letters. For example, "Set-Cookie_1" becomes
            // "SetCookie1", so names that differ only in dropped characters map to the same output
            // key.
            for (int index = 0; index < name.Length; index++) {
                Char ch = name[index];
                if (ch == '@' || '0' <= ch && ch <= '9' || 'A' <= ch && ch <= 'Z' || 'a' <= ch && ch <= 'z') {
                    result += ch;
                }
            }
            return result;
        }
        /// <summary>
        /// Writes each cookie under a cleaned "cookie:" key. A multi-valued szk entry writes every
        /// value under the same key with a trailing "#", while allcookies keeps the raw names, for
        /// example "a=1;b=2;".
        /// </summary>
        public static void h(sns output, szW cookies) {
            String all = "";
            szy names = cookies.J();
            while (names.aU()) {
                string name = (string)names.at();
                if (cookies.W(name) is szk) {
                    szk values = (szk)cookies.W(name);
                    for (int index = 0; index < values.k(); index++) {
                        String value = (String)values.x(index);
                        output.sV("cookie:" + CleanName(name) + "#", value);
                        all += name + "=" + value + ";";
                    }
                } else {
                    String value = (String)cookies.W(name);
                    output.sV("cookie:" + CleanName(name), value);
                    all += name + "=" + value + ";";
                }
            }
            output.sV("allcookies", all);
        }
        /// <summary>
        /// Same walk as h for headers, with "header:" keys and no combined string.
        /// </summary>
        public static void P(sns output, szW headers) {
            szy names = headers.J();
            while (names.aU()) {
                string name = (string)names.at();
                if (headers.W(name) is szk) {
                    szk values = (szk)headers.W(name);
                    for (int index = 0; index < values.k(); index++) {
                        String value = (String)values.x(index);
                        output.sV("header:" + CleanName(name) + "#", value);
                    }
                } else {
                    String value = (String)headers.W(name);
                    output.sV("header:" + CleanName(name), value);
                }
            }
        }
        /// <summary>
        /// Content is encoded as ASCII before hashing, so characters outside ASCII become '?' and
        /// texts differing only in those characters produce the same input to tup.g.
        /// </summary>
        public static string x(string content) {
            return tEv.UI(tup.g(System.Text.Encoding.ASCII.GetBytes(content)));
        }
        // Create a sQO object for the parameters used by request operations
        public static sQO L(sns input) {
            // Parameters start from input.aG(), then tEv.Dt copies the input.ma() values into
            // them.
            sQO parameters = input.aG();
            tEv.Dt(input.ma(), parameters, false);
            return parameters;
        }
        public static tpD Y(sQO parameters) {
            // A pool key is set only when none is present, so a caller-supplied connectionpoolkey
            // is kept.
            if (parameters.Uy("connectionpoolkey") <= 0) {
                parameters.eG("connectionpoolkey", "HttpOps");
            }
            return new tpD(parameters);
        }
        static Cxu() {
            fhv = "<output name=statuscode     desc='The HTTP status code returned from the request.' /><output name=content        desc='The content of the HTTP response.' /><output name=cookie:*       desc='The cookies returned with the response.' /><output name=allcookies     desc='All of the cookies from the response, returned as a single string.' /><output name=header:*       desc='The headers returned with the response.' />";
            O = "<input name=user            desc='The username to authenticate with if the authscheme parameter is set to something other than None.' /><input name=password        desc='The password to authenticate with if the authscheme parameter is set to something other than None.' /><input name=authscheme      desc='The authorization mechanism to use. Only relevant if user and password are provided. Valid values are BASIC, DIGEST, and NTLM. Default is BASIC.' />";
            j = "<input name='version' desc='The OAuth version. Use OAuth to authorize the request. Default is Disabled. Valid values are Disabled,1.0,and 2.0. Default is Disabled' /><input name='token' desc='The request token for OAuth.'/><input name='token_secret' desc='The request token secret. OAuth 1.0 only.'/><input name='sign_method' desc='The signature method used to calculate the signature for OAuth 1.0. Valid values are MAC-SHA1 and PLAINTEXT. Default is HMAC-SHA1' /><input name='client_id' desc='The client Id. OAuth 1.0 only.'/><input name='client_secret' desc='The client secret. OAuth 1.0 only.'/>";
            C = "<input name=paramname#  desc='The name for each parameter to pass with the request.'/><input name=paramvalue# desc='The value for each parameter to pass with the request.'/>";
            g = cao220y.tff.F("http") + cao220y.tff.A("http", "header") + cao220y.tff.A("http", "cookie") + "<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' /><input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout. Default is 60' /><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request. Source is proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java. Source is proxy_auto. Valid values are TRUE and FALSE. Default is FALSE' /><input name='proxy_port'        desc='The port number of the proxy server. Source is proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server. Source is proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server. Source is proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server. Valid values are BASIC,DIGEST,PROPRIETARY,NONE,NTLM, and NEGOTIATE. Default is BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server. Valid value are AUTO, ALWAYS, NEVER, and TUNNEL. Default is AUTO' /><input name='firewall_server'   desc='The IP address or host name of the firewall. Source is firewall_host' /><input name='firewall_port'     desc='The port number of the firewall. Source is firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall. Source is firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall. Source is firewall_password' /><input name='firewall_type'     desc='The type of the firewall. Source is firewall_type. Valid values are NONE,TUNNEL,SOCKS4,and SOCKS5. Default is NONE' /><input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/><input name=internalconfig#     desc='Sets an internal configuration setting.'/><input name='charset'           desc='The charset of the exchanged/transferred data. Default is UTF-8' /><input name=httpversion      desc='Version of the HTTP protocol to use. Valid values are 1.0 and 1.1. Default is 1.1' /><input name=cookie:*         desc='Any cookies to add to the request.' /><input name=followredirects  desc='Whether or not to follow HTTP redirects. Valid values are TRUE and FALSE. Default is TRUE.' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted. Default is TRUSTED' /><input name='sslclientcert'     desc='The name of the certificate store for the client certificate.' /><input name='sslclientcerttype' desc='The store type of the client certificate. Valid values are USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_BLOB,P7BFILE,P7BBLOB,SSHPUBLIC_KEY_FILE,PPKFILE,PPKBLOB,XMLFILE,and XMLBLOB' /><input name='sslclientcertpassword' desc='The password of the client certificate.' /><input name='sslclientcertsubject' desc='The subject of the client certificate. Using an asterisk will find the first certificate in the store.' /><input name='logfile'           desc='The file where exchanged/transferred data is logged.'/><input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/><output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' />" + fhv;
        }
    }
    /// <summary>
    /// Runs an HTTP GET. The cookie and header maps are replaced by those of each request before
    /// they are written to the output.
    /// </summary>
    internal class Cxx : tpp, tGa {
        private szW responseCookies = new szW();
        private szW responseHeaders = new szW();
        public string bz() {
            String info;
            // The description is built from the shared connection, authentication and OAuth markup
            // in Cxu, followed by the inputs specific to this GET operation.
            info = "<rsb:info desc='Get a document from the Web using the HTTP get method.'>" + Cxu.g + Cxu.O + Cxu.j + "<input name=header:name#            desc='The name for each custom header to pass with the request.' /><input name=header:value#           desc='The value for each custom header to pass with the request.' /><input name=url                 desc='The URL to retrieve. It is required. Default is empty'/><input name=ifmodifiedsince     desc='The if-modified-since date and time to use as a filter for the results retrieved (for example: Sat, 25 Feb 2006 04:11:47 GMT)' /><input name=localfile           desc='If specified, the results of the get will be written to this file' /></rsb:info>";
            return info;
        }
        public void bG(sns input) {
            // Settings are validated before E runs, so an invalid value throws before any request
            // is made.
            Cxu.E(input);
            E(input);
        }
        protected override void XI(sns input) {
            if (tEv.h()) {
                cao220y.tEv.Vu(input, new string[]{"localfile"});
            }
            G = input;
            sQO parameters = Cxu.L(input);
            bool noThrowRedirects = Cxu.F(parameters);
            tpD connection = Cxu.Y(parameters);
            bool base64Response = tEv.Au(input.UV("Base64EncodeResponse"), false);
            String version = input.UV("version");
            // An Authorization header is built only for OAuth versions 1.0 and 2.0; Disabled or an
            // empty version sends none.
            if (!tEv.Un(version) && (version.Equals("1.0") || version.Equals("2.0"))) {
                CRz oauth = CRz.vB(input);
                connection.i("Authorization", CRy.x(oauth, "GET", connection.AT()));
            }
            String localFile = input.UV("localfile");
            if (!tEv.Un(localFile)) {
                connection.Oh(input.UI(localFile));
            }
            tCR request = new tCR(connection);
            tCW response = new tCW();
            try {
                // A tmi is rethrown unless followredirects was nothrow and the status is 3xx. For
                // example, nothrow with a 301 response lets the code go on to write statuscode and
                // content.
                try {
                    response.P(request, "GET");
                } catch (tmi) {
                    if (!noThrowRedirects || !Cxu.N(request)) {
                        throw;
                    }
                }
            } finally {
                // request.P() runs whether or not the send succeeded, before cookies, headers and
                // content are read.
                request.P();
            }
            responseCookies = request.q();
            responseHeaders = request.x();
            string content = null;
            // With Base64EncodeResponse set, the raw response from u() is passed through tEv.UI;
            // otherwise the text from g() is used.
            if (base64Response) {
                content = tEv.UI(response.u());
            } else {
                content = response.g();
            }
            input.sV("statuscode", request.nn());
            input.sV("rss:guid", Cxu.x(content));
            // SSL issuer and subject are written only when both values are non-empty.
            if (!request.E().Equals("") && !request.Z().Equals("")) {
                input.sV("ssl:issuer", request.E());
                input.sV("ssl:subject", request.Z());
            }
            // Cookies and headers are written before content, and sj receives the URL and content
            // last.
            Cxu.h(input, responseCookies);
            Cxu.P(input, responseHeaders);
            input.sV("content", content);
            input.sj("Get " + input.UV("url"), content);
        }
    }
}
