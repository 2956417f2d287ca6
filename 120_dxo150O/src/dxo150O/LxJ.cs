/*
 * Produces OData JSON in the verbose layout by overriding the writing hooks of LxY, while keeping
 * its call order, key handling, column map and flushing. vK opens an optional JSONP callback and
 * the results array, and vv appends one object per row with a __metadata block and typed
 * properties. Hf closes the array, adds __next and __count, and flushes; vp writes an error
 * object. Output collects in the inherited bfr, and N sends it every 151 rows and at the end.
 */
using System;
using System.Text.RegularExpressions;

namespace dxo150O {
    sealed class LxJ : LxY {
        public static string X = "__metadata";

        public static string l = "uri";

        public static string o = "type";

        /// <summary>
        /// Fixed to 2.0 by the constructor, which selects the results-wrapped layout in vK and Hf.
        /// </summary>
        private string version;

        /// <summary>
        /// Rows written so far; a comma goes before every row object except the first.
        /// </summary>
        private int entryCount;

        private string typeName = null;

        private string entryUri = null;

        public LxJ() {
            this.entryCount = 0;
            this.version = "2.0";
        }

        /// <summary>
        /// Runs the base setup, then derives values shared by every entry. With container Sales and
        /// title Orders the type is InternalSalesSchema.Orders, and the entry URI is the trimmed
        /// link followed by the title. context.I.c is cleared before the base call.
        /// </summary>
        public override void HG(LOW context) {
            context.I.c = null;
            base.HG(context);
            string container = this.V.g("odata:container");
            string title = this.V.g("odata:title");
            this.typeName = "Internal" + container + "Schema." + title;
            this.entryUri = this.e + this.k;
        }

        /// <summary>
        /// Builds { error: { code, message: { lang, value } } } with code and message escaped by
        /// Lxq.A. The three closing braces end message, error and the outer object.
        /// </summary>
        protected internal override void vp(LOW context, CodedException error) {
            string code = Lxq.A(error.i());
            string message = Lxq.A(error.N());
            this.bfr.nD("{\r\n");
            this.bfr.nD("\"error\": {\r\n");
            this.WriteProperty("code", LxY.bfm, code);
            this.WriteSeparator();
            this.bfr.nD("\"message\": {\r\n");
            this.WriteProperty("lang", LxY.bfm, "en-US");
            this.WriteSeparator();
            this.WriteProperty("value", LxY.bfm, message);
            this.bfr.nD("\r\n}");
            this.bfr.nD("\r\n}");
            this.bfr.nD("\r\n}");
        }

        /// <summary>
        /// A valid callback name prefixes the output with name(, and Hf later adds the closing );.
        /// In version 2.0 the array sits under a results property.
        /// </summary>
        protected internal override void vK(LOW context, LVs row) {
            string callback = this.GetCallback();
            if (!LDC.P(callback)) {
                this.bfr.nD(callback).nD("(");
            }
            if (this.version.Equals("1.0")) {
                this.bfr.nD("{\r\n");
                this.bfr.nD("");
            }
            else {
                this.bfr.nD("{\r\n");
                this.bfr.nD("");
                this.bfr.nD("\"results\": ");
            }
            this.bfr.nD("[");
        }

        /// <summary>
        /// Counts the row, builds its key predicate into r and, for POST, sets Location through J.
        /// When a select list exists, only selected columns are written, and columns whose declared
        /// type maps to no Edm type are left out. Each property gets a separator first because the
        /// metadata block always precedes it. The 151st buffered row triggers a flush and resets
        /// bfz.
        /// </summary>
        protected internal override void vv(LOW context, LVs row) {
            this.S++;
            this.M(row);
            this.J(context, this.r.ToString());
            if (this.entryCount > 0) {
                this.bfr.nD(", ");
            }
            this.bfr.nD("\r\n{");
            this.WriteMetadata(this.entryUri, this.typeName);
            LGU columns = this.bfy.k();
            while (columns.He()) {
                string name = (string)columns.HX();
                if (this.bfv.c() > 0 && !this.bfv.ContainsKey(name)) {
                    continue;
                }
                string edmType = this.b(name);
                if (edmType.Length <= 0) {
                    continue;
                }
                string value = row.g(name);
                this.WriteSeparator();
                name = this.g(name);
                this.WriteProperty(name, edmType, value);
            }
            this.bfr.nD("\r\n}");
            this.bfz++;
            if (this.bfz > 150) {
                this.N(context);
                this.bfz = 0;
            }
            this.entryCount++;
        }

        /// <summary>
        /// Closes the results array, appends __next from odata:nexturl and __count from odata:count
        /// when they are present, closes the braces and any callback call, and flushes everything
        /// still buffered.
        /// </summary>
        protected internal override void Hf(LOW context) {
            this.bfr.nD("\r\n]");
            if (this.version.Equals("1.0")) {
                this.bfr.nD("}");
            }
            else {
                string nextUrl = context.R().g("odata:nexturl");
                if (nextUrl != null) {
                    this.bfr.nD(", \"__next\": \"" + Lxq.A(nextUrl) + "\"\r\n");
                }
                string count = this.V.vX("odata:count", true);
                if (!LDC.P(count)) {
                    this.bfr.nD(", \"__count\": \"" + Lxq.A(count) + "\"\r\n");
                }
                else {
                    this.bfr.nD("\r\n");
                }
                this.bfr.nD("}\r\n");
                this.bfr.nD("}");
            }
            string callback = this.GetCallback();
            if (!LDC.P(callback)) {
                this.bfr.nD(");");
            }
            this.N(context);
        }

        /// <summary>
        /// Accepts only dotted identifier chains such as app.onData. Anything else, for example a
        /// value with parentheses or spaces, yields null, so no wrapper is written.
        /// </summary>
        private string GetCallback() {
            string callback = this.V.vX("odata:callback", true);
            if (callback == null || !Regex.IsMatch(callback, "^[A-Za-z_$][A-Za-z0-9_$]*(\\.[A-Za-z_$][A-Za-z0-9_$]*)*$")) {
                return null;
            }
            return callback;
        }

        /// <summary>
        /// The uri is the entry URI followed by the current key predicate, for example
        /// svc/x.rsc/Orders plus (5).
        /// </summary>
        private void WriteMetadata(string uri, string type) {
            this.bfr.nD("\r\n\"").nD(LxJ.X).nD("\": {\r\n");
            if (uri != null) {
                this.bfr.nD("\"").nD(LxJ.l).nD("\": \"").nD(uri).nD(this.r.ToString()).nD("\"");
            }
            if (type != null) {
                if (uri != null) {
                    this.WriteSeparator();
                }
                this.bfr.nD("\"").nD(LxJ.o).nD("\": \"").nD(type).nD("\"\r\n");
            }
            this.bfr.nD("}");
        }

        private void WriteSeparator() {
            this.bfr.nD(", ");
        }

        /// <summary>
        /// Skips the property entirely when the name or type is null, and writes a null value as
        /// JSON null. String and Double values are quoted after Lxq.A escaping, and DateTime is
        /// quoted after Lxq.b. Int32 is written raw, Boolean goes through Lxq.F, and Decimal goes
        /// through Lxq.A without quotes.
        /// </summary>
        private void WriteProperty(string name, string edmType, string value) {
            if (name == null || edmType == null) {
                return;
            }
            this.bfr.nD("\"").nD(name).nD("\": ");
            if (value == null) {
                this.bfr.nD("null");
                return;
            }
            if (edmType.Equals(LxY.bfm) || edmType.Equals(LxY.bfp)) {
                this.bfr.nD("\"").nD(Lxq.A(value)).nD("\" ");
            }
            else if (edmType.Equals(LxY.T)) {
                this.bfr.nD("\"").nD(Lxq.b(value)).nD("\"");
            }
            else if (edmType.Equals(LxY.bfn)) {
                this.bfr.nD(value);
            }
            else if (edmType.Equals(LxY.bfo)) {
                this.bfr.nD(Lxq.F(value));
            }
            else if (edmType.Equals(LxY.x)) {
                this.bfr.nD(Lxq.A(value));
            }
        }
    }
}
