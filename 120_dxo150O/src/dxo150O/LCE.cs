/*
 * Writes response items as an RSS 2.0 document into a text buffer and sends the buffer to an
 * output after each step. HG runs first and captures the request item A and the operation. The
 * first of Kz, Ha or vu then writes the header once, guarded by headerWritten: the XML
 * declaration, the rss start tag with namespace declarations, the channel start, optional list
 * info and the channel attributes. Kz appends one item, vu appends an error code and message, and
 * Ha closes the channel; each ends with Flush. The namespaces map is shared by the header and
 * every item writer, so a prefix is declared once and then reused.
 */
using EvdeFen.ADO;
using EvdeFen.ADO.config;
using EvdeFen.ADO.data;
using EvdeFen.ADO.restsvc;
using EvdeFen.ADO.version;
using System;
namespace dxo150O
{
    using dxo15620;
    internal sealed class LCE : LxW, LxN
    {
        /// <summary>
        /// Writes an ls:listinfo block with one ls:sort element for each attribute of the item
        /// whose name has a prefix that can be resolved. A null item writes nothing, not even the
        /// treatAs line.
        /// </summary>
        private void WriteListInfo(LVs item)
        {
            LGY names;
            int index;
            string name;
            int colon;
            string ns;
            bool missing = item == null;
            if (!missing)
            {
                this.buffer.nD("<ls:treatAs>list</ls:treatAs>\n");
                this.buffer.nD("<ls:listinfo>\n");
                // A("*") is walked as a list of attribute names, each expected in prefix:local
                // form.
                names = item.A("*");
                for (index = 0; index < names.R(); index++)
                {
                    name = (string)names.c(index);
                    colon = name.IndexOf(':');
                    missing = colon == -1;
                    // Names without a colon are skipped. So are names whose prefix item.nK
                    // resolves to null.
                    if (!missing)
                    {
                        ns = item.nK(LNG.M(name, 0, colon));
                        missing = ns == null;
                        if (!missing)
                        {
                            // Only the local part is kept: for dc:title with dc resolved, the
                            // element gets label="title" and CXMLElement="title", with ns set to
                            // the resolved namespace.
                            name = LNG.F(name, colon + 1);
                            LNm target = this.buffer;
                            string[] parts = new string[7];
                            parts[0] = "<ls:sort ns=\"";
                            parts[1] = ns;
                            parts[2] = "\" label=\"";
                            parts[3] = name;
                            parts[4] = "\" CXMLElement=\"";
                            parts[5] = name;
                            parts[6] = "\"/>\n";
                            target.nD(string.Concat(parts));
                        }
                    }
                }
                this.buffer.nD("</ls:listinfo>\n");
            }
        }
        /// <summary>
        /// Writes everything before the first item: the rss start tag, the channel start, list
        /// info, the operation's text and the channel attributes of A.
        /// </summary>
        private void WriteHeader(LOW a, LVs d)
        {
            this.headerWritten = true;
            this.buffer.nD("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            this.buffer.nD("<rss version=\"2.0\" ");
            this.buffer.nD("");
            this.buffer.nD("xmlns:ls=\"http://www.microsoft.com/schemas/rss/core/2005\" ");
            this.buffer.nD("xmlns:dc=\"http://purl.org/dc/elements/1.1/\" ");
            // The fixed prefixes go into namespaces so the loop over A's prefixes below skips
            // them, and item writers that share this map treat them as declared.
            this.namespaces.g("rsb", "xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\"");
            this.buffer.nD("xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\" ");
            this.namespaces.g("x", "xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
            this.namespaces.g("ls", "xmlns:ls=\"http://www.microsoft.com/schemas/rss/core/2005");
            this.namespaces.g("dc", "xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");
            LGA prefixes;
            LGU enumerator;
            string prefix;
            string uri;
            LGx writer;
            // A is taken from a.R() only when HG or vu has not set it already.
            bool skip = a == null || this.A != null;
            if (!skip)
            {
                this.A = a.R();
            }
            skip = this.A == null;
            if (!skip)
            {
                // The generator attribute is set on A before A is serialized, so it appears in the
                // channel output written further down.
                this.A.vj("rss:generator", LDC.Q("MelmeTro - http://www.melmetro.com"));
                prefixes = this.A.Hf();
                enumerator = LDC.Fy(prefixes);
                while (enumerator.He())
                {
                    prefix = (string)enumerator.HX();
                    uri = (string)prefixes.x(prefix);
                    this.nsBuilder.L(prefix, uri);
                    // Each prefix of A is formatted by nsBuilder. Only prefixes not yet in
                    // namespaces are recorded and written into the start tag, so each prefix is
                    // declared at most once.
                    skip = !(this.namespaces.x(prefix) == null);
                    if (!skip)
                    {
                        this.namespaces.g(prefix, this.nsBuilder.v);
                        this.buffer.nD(" " + this.nsBuilder.v);
                    }
                }
                // This output and the d output below are appended while the rss start tag is still
                // open, before the > that follows them.
                this.buffer.nD(LDC.s(this.A, this.namespaces, false));
            }
            skip = d == null;
            if (!skip)
            {
                this.buffer.nD(LDC.s(d, this.namespaces, false));
            }
            this.buffer.nD(">");
            this.buffer.nD("<channel>\n");
            // If A has rss:treatas, list info is written only when its value is exactly "list".
            // The attribute is then cleared so the channel writer below does not output it.
            // Without the attribute, list info is written for d.
            skip = this.A == null || this.A.vy("rss:treatas", false) == null;
            if (!skip)
            {
                skip = !this.A.vX("rss:treatas", false).Equals("list");
                if (!skip)
                {
                    this.WriteListInfo(d);
                }
                this.A.vT("rss:treatas", (string)null);
            }
            else
            {
                this.WriteListInfo(d);
            }
            skip = this.operation == null;
            if (!skip)
            {
                this.buffer.nD(this.operation.E());
            }
            skip = this.A == null;
            if (!skip)
            {
                // The channel attributes of A are written through an LGx that shares the
                // namespaces map.
                writer = new LGx(this.namespaces, true, this.A);
                writer.n = false;
                this.buffer.nD(writer.b());
            }
            else
            {
                // Without A there is nothing to serialize, so a plain generator element is written
                // instead.
                this.buffer.nD("<generator>" + LDC.Q("MelmeTro - http://www.melmetro.com") + "</generator>");
            }
        }
        /// <summary>
        /// The first call writes the header. Each item is then serialized and flushed at once, so
        /// items go out one by one.
        /// </summary>
        public void Kz(LOW a, LVs d)
        {
            LGx writer;
            bool skip = this.headerWritten;
            if (!skip)
            {
                this.WriteHeader(a, d);
                this.headerWritten = true;
            }
            writer = new LGx(this.namespaces, false, d);
            // writer.n keeps its default when a is null or a.I.bfd is set; otherwise it is turned
            // off.
            skip = a == null || a.I.bfd;
            if (!skip)
            {
                writer.n = false;
            }
            this.buffer.nD(writer.b());
            this.Flush(a);
        }
        /// <summary>
        /// Closes the channel. The header is written first if nothing else was, so an empty result
        /// still gives a complete channel.
        /// </summary>
        public void Ha(LOW a)
        {
            bool skip = this.headerWritten;
            if (!skip)
            {
                this.WriteHeader(a, null);
                this.headerWritten = true;
            }
            this.buffer.nD("</channel>\n");
            this.buffer.nD("");
            this.Flush(a);
        }
        /// <summary>
        /// Encodes the buffer with LkD.h, writes it and starts a new buffer. Any failure is
        /// rethrown as a CodedException that carries the text of the original error.
        /// </summary>
        private void Flush(LOW a)
        {
            try
            {
                byte[] data = null;
                LxZ output = this.t;
                data = LkD.h(this.buffer.ToString());
                // t takes precedence when set; otherwise a.bkg is used if a and a.bkg exist.
                bool skip = output != null || a == null || a.bkg == null;
                if (!skip)
                {
                    output = a.bkg;
                }
                // With neither output available the bytes are dropped, but the buffer is still
                // reset below.
                skip = output == null;
                if (!skip)
                {
                    output.HX(data);
                    output.HK();
                }
                // An exception skips this line, so the buffer is replaced only after a write that
                // succeeds.
                this.buffer = new LNm();
            }
            catch (System.Exception ex)
            {
                throw new CodedException("rsb:rss_repsonse", "Unable to write RSS to the response." + "The write failed because of the following error." + LkV.U(ex));
            }
        }
        /// <summary>
        /// If nothing has been written yet, the error goes into A's title and description before
        /// the header is written, so the channel itself describes the failure.
        /// </summary>
        public void vu(LOW a, CodedException d)
        {
            string message = "";
            message += d.N();
            bool skip = this.headerWritten;
            if (!skip)
            {
                skip = a == null || this.A != null;
                if (!skip)
                {
                    this.A = a.R();
                }
                this.A.vS("rss:title", "Error: " + message);
                this.A.vS("rss:description", "Error Code: " + d.i() + " -- Error Description: " + message);
                this.WriteHeader(a, null);
                this.headerWritten = true;
            }
            this.buffer.nD("<rsb:ecode>" + LDC.Q(d.i()) + "</rsb:ecode>");
            this.buffer.nD("<rsb:emessage>" + LDC.Q(message) + "</rsb:emessage>");
            this.Flush(a);
        }
        /// <summary>
        /// The operation comes from the LVC returned by a.I.bex.c() when bex has entries. Otherwise
        /// it comes from looking up A's _opname value in a.I.O.
        /// </summary>
        public void HG(LOW a)
        {
            LVC script;
            string opName;
            bool skip = !(this.A == null);
            if (!skip)
            {
                this.A = a.R();
            }
            // When bex has entries but c() returns null, operation stays null and _opname is not
            // consulted.
            skip = a.I.bex.b() <= 0;
            if (!skip)
            {
                script = (LVC)a.I.bex.c();
                skip = script == null;
                if (!skip)
                {
                    this.operation = script.R();
                }
            }
            else
            {
                opName = this.A.vX("_opname", false);
                skip = opName == null;
                if (!skip)
                {
                    this.operation = (LOC)a.I.O.x(opName);
                }
            }
        }
        /// <summary>
        /// Kz, Ha and vu check this flag so the header is written only before the first output.
        /// </summary>
        private bool headerWritten = false;
        /// <summary>
        /// Channel-level item, taken from a.R() unless set earlier. Its attributes become channel
        /// elements and its prefixes become namespace declarations.
        /// </summary>
        public LVs A = null;
        /// <summary>
        /// When set, Flush writes here instead of to the request's own output.
        /// </summary>
        public LxZ t = null;
        private LNm buffer = new LNm();
        private LOC operation = null;
        private LDG nsBuilder = new LDG();
        private LGA namespaces = new LGA();
        public LCE()
        {
        }
    }
}
