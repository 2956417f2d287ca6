/*
 * Writes query results as an OData Atom feed, or as a single Atom entry when FormatAsEntry is set,
 * and is the base of the JSON writer. HG runs first and gathers what later steps read: the context
 * result V, the operation columns in bfy, the select list bfv, the key column, the base link e and
 * the title k. Kz passes each row to vv, writing the feed header through vK before the first row,
 * and Ha ends with Hf. Text builds in bfr, and N sends it every 151 rows and at the end; errors
 * pass through vu, then vp.
 */
using System;
using System.Globalization;

namespace dxo150O {
    class LxY : LxW, LxN {
        /// <summary>
        /// Output pattern for Edm.DateTime values in BuildEntry.
        /// </summary>
        public static string q = "yyyy-MM-ddTHH:mm:ss";

        /// <summary>
        /// OData type names returned by b and written as m:type attributes.
        /// </summary>
        public static string bfm = "Edm.String";

        public static string T = "Edm.DateTime";

        public static string bfn = "Edm.Int32";

        public static string bfo = "Edm.Boolean";

        public static string bfp = "Edm.Double";

        public static string x = "Edm.Decimal";

        private static string Indent = "  ";

        private static string Indent2 = Indent + Indent;

        private static string Indent3 = Indent2 + Indent;

        private static string Indent4 = Indent3 + Indent;

        private static string Indent5 = Indent4 + Indent;

        /// <summary>
        /// Pending output, emptied by N after each write.
        /// </summary>
        protected internal LNm bfr = new LNm();

        /// <summary>
        /// Set by WriteHeader so that the feed header is written once, either before the first row
        /// or at the end.
        /// </summary>
        private bool headerWritten = false;

        private bool entryWritten = false;

        /// <summary>
        /// Set when a second row arrives in entry mode; vu then reports status 500 instead of 400.
        /// </summary>
        private bool duplicateEntry = false;

        /// <summary>
        /// Optional output target; when it is null, N uses the context's bkg stream.
        /// </summary>
        public LxZ bft = null;

        /// <summary>
        /// Context result holding the odata: settings; HG fills it from the context only when it is
        /// not already set.
        /// </summary>
        protected internal LVs V = null;

        /// <summary>
        /// In entry mode, holds the single entry's XML until Hf, so that a later duplicate row can
        /// still turn the response into an error.
        /// </summary>
        private string entryXml = "";

        /// <summary>
        /// Base link cut after .rsc with a trailing slash; together with k it forms ids, Location
        /// headers and edit links.
        /// </summary>
        protected internal string e = "";

        protected internal string k = "";

        private bool formatAsEntry = false;

        private LOC operation = null;

        private string httpMethod = null;

        /// <summary>
        /// Selected column names keyed in lower case; when empty, every column is written.
        /// </summary>
        protected internal LGA bfv = new LGA();

        private LNm entryBuilder = new LNm();

        private LNm entryNamespaces = new LNm();

        /// <summary>
        /// Key predicate of the current row, rebuilt by M, for example (42) or ('A1').
        /// </summary>
        protected internal LNm r = new LNm();

        /// <summary>
        /// Key value of the current row, also used as the entry title.
        /// </summary>
        internal string a = "";

        /// <summary>
        /// Operation columns keyed by lower-case name, each mapped to a YF holding the original
        /// name and the declared type.
        /// </summary>
        protected internal LGA bfy = new LGA();

        private string keyColumn = null;

        /// <summary>
        /// Entries buffered since the last flush in feed mode.
        /// </summary>
        protected internal int bfz = 0;

        private string container = "";

        /// <summary>
        /// Rows seen so far; serves as the key value when a row has no key.
        /// </summary>
        protected internal int S = 0;

        public LxY() {
        }

        /// <summary>
        /// Marks the header written before trying, so a failing vK is not retried; a CodedException
        /// is reported through vu instead.
        /// </summary>
        private void WriteHeader(LOW context, LVs row) {
            this.headerWritten = true;
            try {
                this.vK(context, row);
            }
            catch (CodedException error) {
                this.vu(context, error);
            }
        }

        /// <summary>
        /// Without a key column, or with an empty key value, the row count is used; otherwise the
        /// escaped key value. Only a key declared as string is quoted. Key Id of type string with
        /// value A1 gives ('A1'), an int key 42 gives (42), and a keyless third row gives (3). R
        /// gets the lower-cased name because bfy keys are lower case.
        /// </summary>
        protected internal void M(LVs row) {
            this.r.c(0);
            this.r.nD("(");
            if (this.keyColumn == null || LDC.P(row.g(this.keyColumn))) {
                this.a = this.S.ToString();
            }
            else {
                this.a = LDC.Q(row.g(this.keyColumn));
            }
            string keyType = this.keyColumn != null ? this.R(this.keyColumn.ToLower()) : "";
            if (keyType.ToLower().Equals("string")) {
                this.r.nD("'" + LDC.Q(this.a) + "'");
            }
            else {
                this.r.nD(this.a);
            }
            this.r.nD(")");
        }

        /// <summary>
        /// In feed mode an empty result still gets a header, so that Hf can close a complete feed.
        /// </summary>
        public void Ha(LOW context) {
            if (!this.headerWritten && !this.formatAsEntry) {
                this.WriteHeader(context, null);
            }
            this.Hf(context);
        }

        /// <summary>
        /// Raises the response status only when it is below 400, leaving an earlier error status in
        /// place: 500 for a duplicate entry, otherwise 400. Failures while setting the status are
        /// ignored, and vp writes the error body either way.
        /// </summary>
        public void vu(LOW context, CodedException error) {
            LfA current = LBO.N();
            if (current != null) {
                try {
                    if (current.l().C() < 400) {
                        if (this.duplicateEntry) {
                            current.l().m(500);
                        }
                        else {
                            current.l().m(400);
                        }
                    }
                }
                catch (Exception exception) {
                }
            }
            this.vp(context, error);
        }

        /// <summary>
        /// Prepares all per-request state and has to run before Kz and Ha. The operation is the
        /// last item in context.I.bex when that list is non-empty; otherwise it is looked up from
        /// _opname in context.I.O. In entry mode the namespace declarations and xml:base are built
        /// once here for every entry. A key such as d:OrderId loses its prefix and becomes OrderId.
        /// </summary>
        public virtual void HG(LOW context) {
            if (LDC.s("FormatAsEntry", context.I)) {
                this.formatAsEntry = true;
            }
            if (this.V == null) {
                this.V = context.R();
            }
            this.httpMethod = this.V.g("data:httpmethod");
            if (context.I.bex.b() > 0) {
                LVC lastResult = (LVC)context.I.bex.c();
                if (lastResult != null) {
                    this.operation = lastResult.R();
                }
            }
            else {
                string operationName = this.V.vX("_opname", false);
                if (operationName != null) {
                    this.operation = (LOC)context.I.O.x(operationName);
                }
            }
            if (this.V != null && this.V.g("odata:title") != null) {
                this.k = this.V.g("odata:title");
                this.e = this.V.g("odata:link");
                if (this.e == null) {
                    this.e = "";
                }
                int index = this.e.IndexOf(".rsc");
                if (index > -1) {
                    this.e = LNG.M(this.e, 0, index + 4) + "/";
                }
            }
            if (this.formatAsEntry && this.entryNamespaces != null) {
                this.entryNamespaces.nD(" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\"");
                this.entryNamespaces.nD(" xmlns=\"").nD("http://www.w3.org/2005/Atom").nD("\"");
                this.entryNamespaces.nD(" xmlns:m=\"").nD("http://schemas.microsoft.com/ado/2007/08/dataservices/metadata").nD("\"");
                this.entryNamespaces.nD(" xmlns:info=\"").nD("http://www.melmetro.com/ns?MirorelOps/v2/").nD("\"");
                this.entryNamespaces.nD(" xml:base=\"").nD(this.e).nD("\"");
            }
            string select = this.V.vX("odata:select", true);
            if (!LDC.P(select)) {
                string[] selectedColumns = LmJ.MR(select, true);
                for (int i = 0; i < selectedColumns.Length; i++) {
                    // Stored lower-cased so that lookups match the keys of bfy.
                    this.bfv.g(selectedColumns[i].ToLower(), selectedColumns[i]);
                }
            }
            if (this.operation != null) {
                for (int j = 0; j < this.operation.bjl.R(); j++) {
                    LDV column = (LDV)this.operation.bjl.i(j);
                    string name = column.t;
                    if (LmJ.jW(name)) {
                        name = column.I;
                    }
                    string type = column.K;
                    this.bfy.g(name.ToLower(), new LxY.YF(name, type));
                }
            }
            this.keyColumn = this.V.g("odata:key");
            if (this.keyColumn != null && this.keyColumn.IndexOf(':') > -1) {
                this.keyColumn = LNG.F(this.keyColumn, this.keyColumn.IndexOf(':') + 1);
            }
            this.container = this.V.g("odata:container");
        }

        public void Kz(LOW context, LVs row) {
            // Entry mode has no feed header, so only feed mode writes one before the first row.
            if (!this.headerWritten && !this.formatAsEntry) {
                this.WriteHeader(context, row);
            }
            this.vv(context, row);
        }

        /// <summary>
        /// Maps a declared type, case-insensitively, to an Edm name, and a null type counts as
        /// string. A column missing from bfy gets an empty type from R, and an unlisted type such
        /// as binary also returns an empty string; callers treat that as untyped or skip the
        /// column.
        /// </summary>
        protected internal string b(string name) {
            string type = this.R(name);
            if (type == null || type.ToLower().Equals("string")) {
                return LxY.bfm;
            }
            if (type.ToLower().Equals("datetime") || type.ToLower().Equals("date")) {
                return LxY.T;
            }
            if (type.ToLower().Equals("int") || type.ToLower().Equals("integer")) {
                return LxY.bfn;
            }
            if (type.ToLower().Equals("bool") || type.ToLower().Equals("boolean")) {
                return LxY.bfo;
            }
            if (type.ToLower().Equals("double")) {
                return LxY.bfp;
            }
            if (type.ToLower().Equals("decimal")) {
                return LxY.x;
            }
            return "";
        }

        /// <summary>
        /// Encodes and sends bfr, preferring bft over the context stream, then empties the buffer
        /// even when no stream exists. Any failure becomes a CodedException.
        /// </summary>
        protected internal void N(LOW context) {
            try {
                byte[] bytes = null;
                LxZ output = this.bft;
                bytes = LkD.h(this.bfr.ToString());
                if (output == null && context.bkg != null) {
                    output = context.bkg;
                }
                if (output != null) {
                    output.HX(bytes);
                    output.HK();
                }
                this.bfr.c(0);
            }
            catch (Exception exception) {
                throw new CodedException("mirorel:ds_response", string.Concat("Unable to write an ATOM feed to the response stream.The write failed because of the following error.", LkV.U(exception)));
            }
        }

        /// <summary>
        /// For POST requests, points Location at the new entry, for example svc/x.rsc/ plus Orders
        /// plus (7), and sets status 201 on the _response item.
        /// </summary>
        protected internal void J(LOW context, string keyPredicate) {
            if (this.httpMethod != null && LNG.b(this.httpMethod, "post") && context.N("") != null) {
                context.N("").vS("Location", this.e + this.k + keyPredicate);
                context.N("_response").vS("statuscode", "201");
            }
        }

        /// <summary>
        /// Writes an XML error document and flushes it, then switches to entry mode so that the
        /// later Ha writes no feed header or closing tag. Exceptions raised while writing are
        /// swallowed.
        /// </summary>
        protected internal virtual void vp(LOW context, CodedException error) {
            try {
                context.N("").vS("Content-Type", "application/xml;charset=utf-8");
                this.bfr.nD("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                this.bfr.nD("<error xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">\r\n");
                this.bfr.nD("<code>" + LDC.Q(error.i()) + "</code>\r\n");
                this.bfr.nD("<message>" + LDC.Q(error.N()) + "</message>\r\n");
                this.bfr.nD("</error>");
                this.N(context);
                this.formatAsEntry = true;
            }
            catch (Exception exception) {
            }
        }

        /// <summary>
        /// Opens the feed with its namespaces and title, and an id made from the base link and
        /// title. It adds an updated time from atom:updated or LDC.O, the operation's text from E,
        /// a self link, and m:count when odata:count is set. The feed element stays open until Hf.
        /// </summary>
        protected internal virtual void vK(LOW context, LVs row) {
            this.bfr.nD("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
            this.bfr.nD("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
            this.bfr.nD("xml:base=\"" + this.e + "\" ");
            this.bfr.nD("xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" ");
            this.bfr.nD("xmlns:info=\"http://www.melmetro.com/ns?MirorelOps/v2/\" ");
            this.bfr.nD("xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\"");
            this.bfr.nD(">\r\n");
            this.bfr.nD(LxY.Indent + "<title type=\"text\">");
            this.bfr.nD(this.k);
            this.bfr.nD("</title>\r\n");
            this.bfr.nD(string.Concat(new string[] { LxY.Indent, "<id>", this.e, this.k, "/</id>\r\n" }));
            this.bfr.nD(LxY.Indent + "<updated>");
            if (this.V.vX("atom:updated", true) == null) {
                this.bfr.nD(LDC.O());
            }
            else {
                this.bfr.nD(this.V.vX("atom:updated", true));
            }
            this.bfr.nD("</updated>\r\n");
            if (this.operation != null) {
                this.bfr.nD(this.operation.E());
            }
            this.bfr.nD(string.Concat(new string[] { LxY.Indent, "<link rel=\"self\" title=\"", this.k, "\" href=\"", this.k, "\" />\r\n" }));
            string count = this.V.vX("odata:count", true);
            if (!LDC.P(count)) {
                this.bfr.nD(LxY.Indent + "<m:count>" + LDC.Q(count) + "</m:count>");
            }
        }

        /// <summary>
        /// In entry mode the first row is built and kept in entryXml, and a second row throws,
        /// marking the duplicate so that vu reports 500. In feed mode each entry is appended. Once
        /// bfz exceeds 150, that is on the 151st entry, the buffer is flushed and the count
        /// restarts.
        /// </summary>
        protected internal virtual void vv(LOW context, LVs row) {
            this.S++;
            if (this.formatAsEntry) {
                if (!this.entryWritten) {
                    this.entryXml = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>";
                    this.entryXml += this.BuildEntry(context, row);
                    this.entryWritten = true;
                    return;
                }
                else {
                    this.duplicateEntry = true;
                    throw new CodedException("mirorel:dataservices", "Multiple entries found for key-based query.");
                }
            }
            else {
                this.bfr.nD(this.BuildEntry(context, row));
                this.bfz++;
                if (this.bfz > 150) {
                    this.N(context);
                    this.bfz = 0;
                    return;
                }
            }
        }

        /// <summary>
        /// Feed mode adds a next link from odata:nexturl, closes the feed and flushes. Entry mode
        /// sends the stored entry only if a row arrived, so an empty keyed query writes no body.
        /// </summary>
        protected internal virtual void Hf(LOW context) {
            string nextUrl;
            if (!this.formatAsEntry) {
                nextUrl = context.R().g("odata:nexturl");
                if (nextUrl != null) {
                    this.bfr.nD("<link rel=\"next\" href=\"").nD(LDC.Q(nextUrl)).nD("\" />\r\n");
                }
                this.bfr.nD("</feed>\r\n");
                this.N(context);
                return;
            }
            if (this.entryWritten) {
                this.bfr.nD(this.entryXml);
                this.N(context);
            }
        }

        /// <summary>
        /// Builds one entry in the reused entryBuilder. In entry mode the root element carries the
        /// namespaces and, for POST, Location is set. The title is the key value, and the id joins
        /// the base link, title and predicate. A category appears when a container is set, and an
        /// edit link when the row has a key value.
        /// </summary>
        private string BuildEntry(LOW context, LVs row) {
            this.entryBuilder.c(0);
            this.M(row);
            if (this.formatAsEntry) {
                this.entryBuilder.nD("<entry");
                this.entryBuilder.nD(this.entryNamespaces.ToString());
                this.entryBuilder.nD(">\n");
                this.J(context, this.r.ToString());
            }
            else {
                this.entryBuilder.nD("<entry>\n");
            }
            LNm builder = this.entryBuilder;
            object[] titleAndId = new object[] { "<title>", this.a, "</title>", "<id>", LDC.Q(this.e), LDC.Q(this.k), this.r.ToString(), "</id>" };
            builder.nD(string.Concat(titleAndId));
            if (this.container != null && this.container.Length > 0) {
                LNm categoryBuilder = this.entryBuilder;
                string[] category = new string[] { "<category term=\"Internal", this.container, "Schema.", this.k, "\" scheme=\"http://schemas.microsoft.com/ado/2007/08/dataservices/scheme\" />" };
                categoryBuilder.nD(string.Concat(category));
            }
            if (this.keyColumn != null && !LmJ.jW(row.g(this.keyColumn))) {
                LNm linkBuilder = this.entryBuilder;
                string[] editLink = new string[] { "<link rel=\"edit\" title=\"", this.k, "\" href=\"", this.k, this.r.ToString(), "\"/>" };
                linkBuilder.nD(string.Concat(editLink));
            }
            this.entryBuilder.nD("<content type=\"application/xml\">\n").nD("\t\t<m:properties>\n");
            LGU columns = this.bfy.k();
            // Writes each mapped column that the select list allows, under its original-case name.
            // Typed columns get m:type. A null value becomes m:null on a self-closing element.
            // Dates are reparsed with the invariant culture and written as yyyy-MM-ddTHH:mm:ss,
            // and booleans become true or false. Untyped columns are written without m:type.
            while (columns.He()) {
                string name = (string)columns.HX();
                if (this.bfv.c() > 0 && !this.bfv.ContainsKey(name)) {
                    continue;
                }
                string value = row.g(name);
                string edmType = this.b(name);
                name = this.g(name);
                this.entryBuilder.nD(string.Concat("<d:", name));
                if (!LDC.P(edmType)) {
                    this.entryBuilder.nD(" m:type=\"").nD(edmType).nD("\"");
                    if (value == null) {
                        this.entryBuilder.nD(" m:null=\"true\"");
                    }
                    else if (edmType.Equals(LxY.T)) {
                        LmG date = LmG.Y(value, false, CultureInfo.InvariantCulture);
                        value = date.pw(LxY.q);
                    }
                    else if (edmType.Equals(LxY.bfo)) {
                        value = LmJ.Y(value, false) ? "true" : "false";
                    }
                }
                if (value == null) {
                    this.entryBuilder.nD("/>");
                }
                else {
                    this.entryBuilder.nD(">").nD(LDC.Q(value)).nD("</d:").nD(name).nD(">");
                }
            }
            this.entryBuilder.nD("\t\t</m:properties>\n");
            this.entryBuilder.nD("</content>\n");
            this.entryBuilder.nD("</entry>");
            string entry = this.entryBuilder.ToString();
            return entry;
        }

        /// <summary>
        /// Returns the original-case column name, or an empty string for an empty or unknown name.
        /// </summary>
        protected internal string g(string name) {
            if (LDC.P(name) || !this.bfy.ContainsKey(name)) {
                return "";
            }
            LxY.YF column = (LxY.YF)this.bfy.x(name);
            return column.w;
        }

        /// <summary>
        /// Returns the declared column type, or an empty string for an empty or unknown name.
        /// </summary>
        protected internal string R(string name) {
            if (LDC.P(name) || !this.bfy.ContainsKey(name)) {
                return "";
            }
            LxY.YF column = (LxY.YF)this.bfy.x(name);
            return column.y;
        }

        /// <summary>
        /// Entry of bfy: w holds the original column name and y the declared type.
        /// </summary>
        protected internal sealed class YF {
            public string w;

            public string y;

            public YF(string name, string type) {
                this.w = name;
                this.y = type;
            }
        }
    }
}
