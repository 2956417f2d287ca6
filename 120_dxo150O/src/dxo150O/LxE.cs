/*
 * Writes an AtomPub service document to a response stream as rows arrive: a service root holding
 * one workspace that lists collections. HG sets the content type and version headers. The first of
 * Kz, vu or Ha writes the XML prolog and the opening service and workspace elements through
 * WriteServiceHeader. Each Kz row with a title column adds one collection, and Ha closes the
 * workspace and service. Text collects in J, and Flush encodes it, writes it to S or the context
 * stream, and starts a fresh buffer.
 */
using System;

namespace dxo150O {
    class LxE : LxW, LxN {
        private static string Indent = "  ";

        private static string Indent2 = Indent + Indent;

        private static string Indent3 = Indent2 + Indent;

        private static string Indent4 = Indent3 + Indent;

        private static string Indent5 = Indent4 + Indent;

        /// <summary>
        /// Set by WriteServiceHeader and by vu so that the prolog and service opening are written
        /// once per instance, whichever public method runs first.
        /// </summary>
        private bool started = false;

        /// <summary>
        /// Holds only output not yet sent; Flush replaces it with a new LNm after each write.
        /// </summary>
        protected internal LNm J = new LNm();

        /// <summary>
        /// Optional output target; when it is null, Flush falls back to the context's bkg stream.
        /// </summary>
        public LxZ S = null;

        /// <summary>
        /// Ends the document. Writing the header first when no row arrived keeps an empty result a
        /// complete service document, with a workspace but no collections.
        /// </summary>
        public void Ha(LOW context) {
            if (!this.started) {
                this.WriteServiceHeader(context);
            }
            this.mT();
            this.Flush(context);
        }

        /// <summary>
        /// Reports an error inside the service document. If nothing was written yet, the error code
        /// goes into the context result's rss:title and rss:description before the header is
        /// produced. The code and escaped message are then appended as two elements after whatever
        /// was already written, and flushed.
        /// </summary>
        public void vu(LOW context, CodedException error) {
            LVs result = null;
            string message = "";
            message = message + error.N();
            if (!this.started) {
                if (context != null && result == null) {
                    result = context.R();
                }
                if (result != null) {
                    result.vS("rss:title", "Error code: " + error.N());
                    result.vS("rss:description", "Error : " + error.N());
                }
                this.WriteServiceHeader(context);
                this.started = true;
            }
            this.J.nD("<mirorel:ecode>" + LDC.Q(error.i()) + "</mirorel:ecode>");
            this.J.nD("<mirorel:emessage>" + LDC.Q(message) + "</mirorel:emessage>");
            this.Flush(context);
        }

        /// <summary>
        /// Sets Content-Type and DataServiceVersion on the context's unnamed item, if it exists.
        /// Both values come from the virtual mB and mr, so with the defaults the version header
        /// reads "1.0;".
        /// </summary>
        public void HG(LOW context) {
            if (context.N("") != null) {
                context.N("").vS("Content-Type", this.mB());
                context.N("").vS("DataServiceVersion", this.mr() + ";");
            }
        }

        /// <summary>
        /// Adds at most one collection per row. Column names are scanned in order and each is split
        /// at its first colon into a prefix and a local name; the first whose local name matches
        /// title is used. For atom:title the key is rebuilt as atom:title, and its value becomes
        /// the collection href and title.
        /// </summary>
        public void Kz(LOW context, LVs row) {
            bool found = false;
            string name = "";
            string prefix = "";
            if (!this.started) {
                this.WriteServiceHeader(context);
            }
            if (row != null) {
                LGY names = row.ve(null, false);
                int index = 0;
                while (index < names.R()) {
                    name = (string)names.c(index);
                    int colon = name.IndexOf(':');
                    if (colon != -1) {
                        prefix = LNG.M(name, 0, colon);
                        name = LNG.F(name, colon + 1);
                    }
                    if (!LNG.b(name, "title")) {
                        index++;
                    }
                    else {
                        found = true;
                        break;
                    }
                }
                if (found) {
                    this.Ho(row.g(prefix + ":" + name));
                }
            }
            this.Flush(context);
        }

        /// <summary>
        /// Writes the prolog, the service element with xml:base set to baseUrl, the namespace
        /// declarations, and the open workspace with its title; a null title becomes Default. The
        /// workspace stays open until mT runs.
        /// </summary>
        protected internal virtual void vI(string title, string baseUrl) {
            this.J.nD("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n");
            this.J.nD("<service xml:base=\"");
            if (title == null) {
                title = "Default";
            }
            this.J.nD(baseUrl);
            this.J.nD("\" ");
            this.J.nD("xmlns:atom=\"http://www.w3.org/2005/Atom\" ");
            this.J.nD("xmlns:app=\"http://www.w3.org/2007/app\" ");
            this.J.nD("xmlns=\"http://www.w3.org/2007/app\">\r\n");
            this.J.nD(LxE.Indent + "<workspace>\r\n");
            this.J.nD(LxE.Indent2 + "<atom:title>" + title + "</atom:title>\r\n");
        }

        /// <summary>
        /// The collection name is escaped with LDC.Q both in the href attribute and in the title
        /// text.
        /// </summary>
        protected internal virtual void Ho(string collection) {
            this.J.nD(LxE.Indent2 + "<collection href=\"");
            this.J.nD(LDC.Q(collection));
            this.J.nD("\">\r\n");
            this.J.nD(LxE.Indent3 + "<atom:title>");
            this.J.nD(LDC.Q(collection));
            this.J.nD("</atom:title>\r\n");
            this.J.nD(LxE.Indent2 + "</collection>\r\n");
        }

        /// <summary>
        /// Closes the workspace and service elements that vI opened.
        /// </summary>
        protected internal virtual void mT() {
            this.J.nD(LxE.Indent + "</workspace>\r\n</service>\r\n");
        }

        protected internal virtual string mB() {
            string str = "application/xml;charset=utf-8";
            return str;
        }

        protected internal virtual string mr() {
            string str = "1.0";
            return str;
        }

        /// <summary>
        /// Encodes the buffered text with LkD.h, writes it and flushes the stream. If neither S nor
        /// the context stream is set, the text is dropped, but the buffer is still replaced so
        /// nothing is resent later. Any exception is rethrown as a CodedException that carries the
        /// cause's text from LkV.U.
        /// </summary>
        private void Flush(LOW context) {
            try {
                byte[] bytes = null;
                LxZ output = this.S;
                bytes = LkD.h(this.J.ToString());
                if (output == null && context.bkg != null) {
                    output = context.bkg;
                }
                if (output != null) {
                    output.HX(bytes);
                    output.HK();
                }
                this.J = new LNm();
            }
            catch (Exception exception) {
                throw new CodedException("mirorel:atom_repsonse", string.Concat("Unable to write an ATOM feed to the response stream.The write failed because of the following error.", LkV.U(exception)));
            }
        }

        /// <summary>
        /// Marks the document started before writing, then takes the workspace title and base URL
        /// from the context result. odata:title overrides title. odata:link overrides rss:link
        /// after being cut just past .rsc and given a trailing slash, so svc/orders.rsc/Orders(3)
        /// becomes svc/orders.rsc/. The header is flushed at once.
        /// </summary>
        private void WriteServiceHeader(LOW context) {
            this.started = true;
            LVs result = context.R();
            string title = result.g("title");
            string link = result.g("rss:link");
            if (result != null && result.g("odata:title") != null) {
                title = result.g("odata:title");
            }
            if (result != null && result.g("odata:link") != null) {
                link = result.g("odata:link");
                if (link == null) {
                    link = "";
                }
                int index = link.IndexOf(".rsc");
                if (index > -1) {
                    link = LNG.M(link, 0, index + 4) + "/";
                }
            }
            this.vI(title, link);
            this.Flush(context);
        }
    }
}
