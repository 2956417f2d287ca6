/*
 * Writes an RSS 2.0 document into a text buffer and flushes it to the response after every call
 * that adds content. WriteHeader writes the rss start tag, namespace declarations, optional list
 * information and channel fields on the first Jh, qd or Ja call, guarded by headerWritten. qU runs
 * before items arrive and sets the channel item bpl and the operation whose text joins the header.
 * The namespaces map is shared with every Sbc, so prefixes declared on the root are tracked across
 * the header and each entry.
 */
namespace dyo150f {
    internal sealed class SHY : SKM, SKw {
        /// <summary>
        /// Channel-level item, taken from context.o() when not already set; its attributes become
        /// the channel elements.
        /// </summary>
        public SPr bpl;
        /// <summary>
        /// Output override; while it is null, Flush writes to context.bof instead.
        /// </summary>
        public Srb bpm;
        private bool headerWritten;
        private Suv buffer;
        private Sig operation;
        private Stn nsParser;
        /// <summary>
        /// Maps each prefix to its declaration text; a prefix already present here is not declared
        /// again on the rss element.
        /// </summary>
        private SuK namespaces;

        public SHY() {
            this.headerWritten = false;
            this.bpl = null;
            this.bpm = null;
            this.buffer = new Suv();
            this.operation = null;
            this.nsParser = new Stn();
            this.namespaces = new SuK();
        }

        /// <summary>
        /// Does nothing for a null item. Each attribute name of the form prefix:local whose prefix
        /// the item resolves through Ne yields a sort entry, and names without a colon or with an
        /// unresolved prefix are skipped. Example: dc:title with dc resolved gives ns set to that
        /// URI, with label and CXMLElement both set to title.
        /// </summary>
        private void WriteListInfo(SPr item) {
            SbO names;
            int i;
            string name;
            int colon;
            string uri;
            bool skip = !(item == null);
            if (!skip) {
            } else {
                this.buffer.Nt("<ls:treatAs>list</ls:treatAs>\n");
                this.buffer.Nt("<ls:listinfo>\n");
                names = item.D("*");
                for (i = 0; i < names.w(); i++) {
                    name = (string)names.E(i);
                    colon = name.IndexOf(':');
                    skip = colon == -1;
                    if (!skip) {
                        uri = item.Ne(Sun.n(name, 0, colon));
                        skip = uri == null;
                        if (!skip) {
                            name = Sun.E(name, colon + 1);
                            Suv target = this.buffer;
                            string[] pieces = new string[7];
                            pieces[0] = "<ls:sort ns=\"";
                            pieces[1] = uri;
                            pieces[2] = "\" label=\"";
                            pieces[3] = name;
                            pieces[4] = "\" CXMLElement=\"";
                            pieces[5] = name;
                            pieces[6] = "\"/>\n";
                            target.Nt(string.Concat(pieces));
                        }
                    }
                }
                this.buffer.Nt("</ls:listinfo>\n");
            }
        }

        /// <summary>
        /// The four built-in prefixes are written and registered first. A prefix declared on bpl is
        /// then appended only if namespaces does not already hold it, using the text nsParser
        /// builds from it. Stg.H output for bpl and for the item is added before the rss tag is
        /// closed.
        /// </summary>
        private void WriteHeader(SiM context, SPr item) {
            headerWritten = true;
            this.buffer.Nt("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            this.buffer.Nt("<rss version=\"2.0\" ");
            this.buffer.Nt("xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\" ");
            this.buffer.Nt("xmlns:ls=\"http://www.microsoft.com/schemas/rss/core/2005\" ");
            this.buffer.Nt("xmlns:dc=\"http://purl.org/dc/elements/1.1/\" ");
            namespaces.u("rsb", "xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\"");
            this.buffer.Nt("xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\" ");
            namespaces.u("x", "xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
            namespaces.u("ls", "xmlns:ls=\"http://www.microsoft.com/schemas/rss/core/2005\"");
            namespaces.u("dc", "xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");
            SuK declared;
            Sue prefixes;
            string prefix;
            string uri;
            Sbc channel;
            bool skip = context == null || bpl != null;
            if (!skip) {
                this.bpl = context.o();
            }
            skip = this.bpl == null;
            if (!skip) {
                this.bpl.Jm("rss:generator", Stg.w("MelmeTro - http://www.melmetro.com"));
                declared = this.bpl.qg();
                prefixes = Stg.lI(declared);
                while (prefixes.qf()) {
                    prefix = (string)prefixes.qV();
                    uri = (string)declared.o(prefix);
                    this.nsParser.P(prefix, uri);
                    skip = !(this.namespaces.o(prefix) == null);
                    if (!skip) {
                        this.namespaces.u(prefix, this.nsParser.y);
                        this.buffer.Nt(" " + this.nsParser.y);
                    }
                }
                this.buffer.Nt(Stg.H(this.bpl, this.namespaces, false));
            }
            skip = item == null;
            if (!skip) {
                this.buffer.Nt(Stg.H(item, this.namespaces, false));
            }
            this.buffer.Nt(">");
            this.buffer.Nt("<channel>\n");
            // When bpl has a rss:treatas attribute, list info is written only if its value is
            // list, and the attribute is then cleared so it is not output again as a channel
            // element. Without the attribute, or without bpl, list info is written for the item
            // anyway.
            skip = this.bpl == null || this.bpl.Jt("rss:treatas", false) == null;
            if (!skip) {
                skip = !this.bpl.Jr("rss:treatas", false).Equals("list");
                if (!skip) {
                    this.WriteListInfo(item);
                }
                this.bpl.hb("rss:treatas", (string)null);
            } else {
                this.WriteListInfo(item);
            }
            skip = this.operation == null;
            if (!skip) {
                this.buffer.Nt(this.operation.K());
            }
            skip = this.bpl == null;
            if (!skip) {
                // Channel elements come from bpl through Sbc, with its flag set to true and J
                // cleared; with no bpl only a generator element is written.
                channel = new Sbc(this.namespaces, true, this.bpl);
                channel.J = false;
                this.buffer.Nt(channel.n());
            } else {
                this.buffer.Nt("<generator>" + Stg.w("MelmeTro - http://www.melmetro.com") + "</generator>");
            }
        }

        /// <summary>
        /// The first item also drives the header, so list info reflects that item's attributes. J
        /// on the entry is cleared unless context.B.bjc is set, and keeps its default when context
        /// is null. Every item is flushed as soon as it is written.
        /// </summary>
        public void Jh(SiM context, SPr item) {
            Sbc entry;
            bool skip = this.headerWritten;
            if (!skip) {
                this.WriteHeader(context, item);
                this.headerWritten = true;
            }
            entry = new Sbc(this.namespaces, false, item);
            skip = context == null || context.B.bjc;
            if (!skip) {
                entry.J = false;
            }
            this.buffer.Nt(entry.n());
            this.Flush(context);
        }

        /// <summary>
        /// If no item was ever written, a header without an item is produced first so the document
        /// still has its rss and channel elements.
        /// </summary>
        public void qd(SiM context) {
            bool skip = this.headerWritten;
            if (!skip) {
                this.WriteHeader(context, null);
                this.headerWritten = true;
            }
            this.buffer.Nt("</channel>\n");
            this.buffer.Nt("</rss>\n");
            this.Flush(context);
        }

        /// <summary>
        /// The buffer is encoded by SFF.w and written, then qh is called on the output. The buffer
        /// is replaced only after that succeeds, and any exception is rethrown as Srj with SFD.o's
        /// rendering of it appended.
        /// </summary>
        private void Flush(SiM context) {
            try {
                byte[] bytes = null;
                Srb output = this.bpm;
                bytes = SFF.w(this.buffer.ToString());
                bool skip = output != null || context == null || context.bof == null;
                if (!skip) {
                    output = context.bof;
                }
                skip = output == null;
                if (!skip) {
                    output.qW(bytes);
                    output.qh();
                }
                this.buffer = new Suv();
            } catch (System.Exception ex) {
                throw new Srj("rsb:rss_repsonse", "Unable to write RSS to the response.The write failed because of the following error." + SFD.o(ex));
            }
        }

        /// <summary>
        /// Before the header exists, the error text goes into bpl's title and description so the
        /// channel itself describes the failure. The ecode and emessage elements follow in either
        /// case, inside the open channel that qd later closes.
        /// </summary>
        public void Ja(SiM context, Srj error) {
            string message = "";
            message += error.S();
            bool skip = this.headerWritten;
            if (!skip) {
                skip = context == null || bpl != null;
                if (!skip) {
                    this.bpl = context.o();
                }
                this.bpl.JZ("rss:title", "Error: " + message);
                this.bpl.JZ("rss:description", "Error Code: " + error.P() + " -- Error Description: " + message);
                this.WriteHeader(context, null);
                this.headerWritten = true;
            }
            this.buffer.Nt("<rsb:ecode>" + Stg.w(error.P()) + "</rsb:ecode>");
            this.buffer.Nt("<rsb:emessage>" + Stg.w(message) + "</rsb:emessage>");
            this.Flush(context);
        }

        /// <summary>
        /// Takes the operation from the first script on context.B.U through script.u() when that
        /// list is not empty; otherwise it looks up bpl's _opname attribute in context.B.K.
        /// </summary>
        public void qU(SiM context) {
            Srg script;
            string opName;
            bool skip = !(this.bpl == null);
            if (!skip) {
                this.bpl = context.o();
            }
            skip = context.B.U.x() <= 0;
            if (!skip) {
                script = (Srg)context.B.U.v();
                skip = script == null;
                if (!skip) {
                    this.operation = script.u();
                }
            } else {
                opName = this.bpl.Jr("_opname", false);
                skip = opName == null;
                if (!skip) {
                    this.operation = (Sig)context.B.K.o(opName);
                }
            }
        }
    }
}
