/*
 * Writes an AtomPub service document in XML listing entity sets and, from Col.fmz on, singletons.
 * A writes the header lazily on the first RG or kN call; it sets fnj so it runs only once, and it
 * derives the xml:base value w. kN adds one element per entry, and RG appends the closing tags.
 * Each of these calls ends by flushing through RE. Rd picks the content type from odata:format or
 * the Accept header.
 */
namespace rvp220H {
    using System;

    internal class CoP : Col {
        public override void RG(IlQ f) {
            if (!this.fnj) {
                this.A(f);
            }

            this.js();
            this.RE(f);
        }

        public override void kN(IlQ f, CZM g) {
            if (!this.fnj) {
                this.A(f);
            }

            // An entry is written only when both kind and name are set. The kind is compared in
            // lowercase, so 'EntitySet' matches.
            if (g != null && (!ShP.wL(g.I("odata:kind"))) && (!ShP.wL(g.I("odata:name"))) &&
                g.I("odata:kind").ToLower().Equals("entityset")) {
                this.u(g.I("odata:name"));
            } else if (g != null && (!ShP.wL(g.I("odata:kind"))) && (!ShP.wL(g.I("odata:name"))) 
                && g.I("odata:kind").ToLower().Equals("singleton") && (this.fng >= Col.fmz)) {
                this.r("metadata:singleton", g.I("odata:name"));
            }

            this.RE(f);
        }

        protected internal virtual void RR(String f) {
            this.fni.sw("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n");
            this.fni.sw("<service xml:base=\"");

            // f is used only as the workspace title, with 'Default' substituted for null.
            if (f == null) {
                f = "Default";
            }

            this.fni.sw(this.w);
            this.fni.sw("\" ");
            this.fni.sw("xmlns:atom=\"http://www.w3.org/2005/Atom\" ");
            this.fni.sw("xmlns:app=\"http://www.w3.org/2007/app\" ");

            if (this.fng >= Col.fmz) {
                this.fni.sw("xmlns:metadata=\"").sw("http://docs.oasis-open.org/odata/ns/metadata").sw(
                    "\" ");
                this.fni.sw("metadata:context=\"$metadata\" ");
            }

            this.fni.sw("xmlns=\"http://www.w3.org/2007/app\">\r\n");

            this.fni.sw(Col.M + "<workspace>\r\n");
            this.fni.sw(Col.fnc + "<atom:title>" + f + "</atom:title>\r\n");
        }

        protected internal virtual void u(String f) {
            this.r("collection", f);
        }

        protected internal virtual void r(String f, String g) {
            // Writes one element named f whose href and atom:title are both g, passed through
            // Ctt.l.
            this.fni.sw(Col.fnc + "<" + f + " href=\"");
            this.fni.sw(Ctt.l(g));
            this.fni.sw("\">\r\n");
            this.fni.sw(Col.Q + "<atom:title>");
            this.fni.sw(Ctt.l(g));
            this.fni.sw("</atom:title>\r\n");
            this.fni.sw(Col.fnc + "</" + f + ">\r\n");
        }

        protected internal virtual void js() {
            this.fni.sw(Col.M + "</workspace>\r\n</service>\r\n");
        }

        protected internal void A(IlQ f) {
            this.fnj = true;
            CZM g = f.b();
            // The base comes from rss:link and is replaced by odata:link when that exists. The
            // path is cut right after '.rsc', so 'a/b.rsc/c' becomes 'a/b.rsc/'. A non-empty
            // IeC.u(Ier.o()) result is then appended as '@<value>/'.
            this.w = g.I("rss:link");

            if ((g != null) && (g.I("odata:link") != null)) {
                this.w = g.I("odata:link");

                if (this.w == null) {
                    this.w = "";
                }

                int k = this.w.IndexOf(".rsc");

                if (k > -1) {
                    this.w = ICY.F(this.w, 0, k + 4) + "/";
                }

                String m = IeC.u(Ier.o());

                if (!ShP.wL(m)) {
                    this.w = this.w + "@" + m + "/";
                }
            }

            this.RR(this.c);
            this.RE(f);
        }

        protected internal override String Rd(IlQ f) {
            CZM g = f.b();
            String k = g.I("odata:format");
            String m, p;

            // Without odata:format, an Accept header naming application/xml or
            // application/atom+xml yields plain XML. Any other header, or none, yields
            // atomsvc+xml.
            if (Ctt.D(k)) {
                m = f.V("").I("Accept");

                if (!Ctt.D(m)) {
                    if ((m.IndexOf("application/xml") > -1) || (m.IndexOf(
                        "application/atom+xml") > -1)) {
                        p = "application/xml;charset=utf-8";
                    } else {
                        p = "application/atomsvc+xml;charset=utf-8";
                    }
                } else {
                    p = "application/atomsvc+xml;charset=utf-8";
                }
            } else {
                if ((ICY.b(k, "xml")) || (ICY.b(k, "application/atom+xml"))) {
                    p = "application/xml;charset=utf-8";
                } else {
                    p = "application/atomsvc+xml;charset=utf-8";
                }
            }

            return p;
        }

        /// <summary>
        /// w is the base URL written as xml:base; subclasses use it as the prefix of the
        /// '$metadata' link.
        /// </summary>
        protected internal string w = "";
    }
}
