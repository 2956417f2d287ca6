/*
 * Writes an Atom feed into a text buffer and sends it out in pieces. The first call of Jh, qd or
 * Ja writes the XML declaration and the opening feed element. Each Jh then adds one serialized
 * entry, qd closes the feed, and Ja appends error elements. Each of these ends with Flush, which
 * encodes the buffered text, writes it to m (or to the request's bof stream when m is null) and
 * starts a new buffer. The namespaces map records every prefix already declared on the feed
 * element so that it is declared once. qU must run before the first write for its signature text
 * to appear in the header.
 */
using System;
namespace dyo150f
{
    internal sealed class SrK : SKM, SKw
    {
        private Suv output = new Suv();
        private bool started = false;
        private SPr info = null;
        public Srb m = null;
        public bool bki = true;
        /// <summary>
        /// Helper for declaration text: after P(prefix, uri), its y is the text that is stored in
        /// the map and written onto the feed element.
        /// </summary>
        private Stn namespaceDecl = new Stn();
        /// <summary>
        /// Maps each prefix to the declaration text used for it; a non-null lookup means the prefix
        /// must not be declared again.
        /// </summary>
        private SuK namespaces = new SuK();
        private Sig signature = null;

        private void WriteFeedHeader(SiM request, SPr atomentry)
        {
            started = true;
            output.Nt("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            output.Nt("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
            output.Nt("");
            output.Nt("xmlns:dc=\"http://purl.org/dc/elements/1.1/\" ");
            namespaces.u("rsb", "xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\"");
            output.Nt("xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\" ");
            namespaces.u("x", "xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
            namespaces.u("dc", "xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");

            // info is loaded lazily and kept, so a value already set by qU or Ja is reused.
            if (request != null && info == null)
                info = request.o();
            if (info != null)
            {
                info.Jm("rss:generator", Stg.w("MelmeTro - http://www.melmetro.com"));
                SuK node = info.qg();

                // Walks every prefix in info's prefix-to-URI table and declares only those not yet
                // in the map.
                Sue set = Stg.lI(node);
                while (set.qf())
                {
                    string s = (string)set.qV();
                    string val = (string)node.o(s);

                    namespaceDecl.P(s, val);
                    if (namespaces.o(s) == null)
                    {
                        namespaces.u(s, namespaceDecl.y);
                        output.Nt(" " + namespaceDecl.y);
                    }
                }
                // Covers prefixes that appear only in info's element names; all declarations must
                // be written before the '>' below, because they are attributes of the open feed
                // tag.
                DeclareNamespaces(info);
            }

            if (atomentry != null)
            {
                DeclareNamespaces(atomentry);
            }
            // Closes the feed start tag, so no namespace declaration can be added to it after this
            // point.
            output.Nt(">");
            if (signature != null)
            {
                output.Nt(signature.K());
            }
            // With info, the generator and other feed-level fields are serialized from it by Sbc
            // using the full namespace map. Without info, a fixed generator element is written.
            if (info != null)
            {
                Sbc generator = new Sbc(namespaces, true, info);
                generator.bpu = true;
                generator.J = false;
                output.Nt(generator.n());
            }
            else
            {
                output.Nt("<generator uri=\"http://www.melmetro.com\" version=\"v2\">" + Stg.w("MelmeTro - http://www.melmetro.com") + "</generator>");
            }
        }

        private void DeclareNamespaces(SPr atomentry)
        {
            // Example: names dc:creator, foo:bar and title. dc is already in the map from the
            // header, so it is skipped. foo is declared with the URI from Ne("foo"), or with the
            // anonymous namespace when Ne returns null. title has no prefix and only makes sure
            // that x is declared.
            SbO names = atomentry.JW(null, false);
            var prefix = ""; var nsUri = ""; var name = "";
            for (int i = 0; i < names.w(); i++)
            {
                int colon = 0;
                name = (string)names.E(i);
                if ((colon = name.IndexOf(':')) != -1)
                {
                    prefix = Sun.n(name, 0, colon);
                    // Names with the rss prefix are never declared here.
                    if (!prefix.Equals("rss") && namespaces.o(prefix) == null)
                    {
                        nsUri = atomentry.Ne(prefix);
                        if (nsUri != null) // it is defined
                        {
                            namespaceDecl.P(prefix, nsUri);
                            namespaces.u(prefix, namespaceDecl.y);
                            output.Nt(" " + namespaceDecl.y);
                        }
                        else
                        {
                            namespaces.u(prefix, "xmlns:" + prefix + "=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
                            output.Nt(" xmlns:" + prefix + "=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
                        }
                    }
                }
                else
                {
                    if (namespaces.o("x") == null)
                    { //prefix for the description in rss
                        namespaces.u("x", "xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
                        output.Nt(" xmlns:x=\"http://www.melmetro.com/ns?RsbOps/v2/anonymous/\"");
                    }
                }
            }
        }

        public void Jh(SiM request, SPr atomentry)
        {
            // Only the first entry's namespaces reach the header, which is written once.
            if (!started)
            {
                WriteFeedHeader(request, atomentry);
                started = true;
            }
            Sbc node = new Sbc(namespaces, false, atomentry);
            node.bpu = true;
            output.Nt(node.n());
            // Each entry is flushed on its own, so the feed is delivered incrementally.
            Flush(request);
        }

        public void qd(SiM request)
        {
            // An empty result still yields a complete feed element with its header.
            if (!started)
            {
                WriteFeedHeader(request, null);
                started = true;
            }

            output.Nt("</feed>\n");
            Flush(request);
        }

        private void Flush(SiM request)
        {
            try
            {
                byte[] buf = null;
                dyo150f.Srb outStrm = this.m;
                buf = SFF.w(output.ToString());
                // m takes precedence. When neither m nor request.bof is set, the text is dropped,
                // but the buffer is still reset.
                if (outStrm == null && request.bof != null)
                {
                    outStrm = request.bof;
                }
                if (outStrm != null)
                {
                    outStrm.qW(buf);
                    outStrm.qh();
                }
                // A fresh buffer means the next Flush sends only the text added after this one.
                output = new Suv();

            }
            catch (Exception e)
            {
                // Any encoding or write failure is rethrown as Srj, with the cause formatted by
                // SFD.o.
                throw new Srj("rsb:atom_repsonse",
                        "Unable to write an ATOM feed to the response stream." +
                        "The write failed because of the following error." +
                        SFD.o(e));
            }
        }

        public void Ja(SiM request, Srj e)
        {
            string errMsg = "";
            errMsg += e.S();
            bool useNativeServer;
            SiK responseWrapper;
            // When nothing has been written yet, the error goes into info's title and description
            // before the header is written, so the feed itself describes the error.
            if (!started)
            {
                useNativeServer = false;
                responseWrapper = SML.H();
                if (responseWrapper != null && useNativeServer)
                {
                    try
                    {
                        responseWrapper.a().p(501, errMsg);
                    }
                    catch (Exception)
                    {
                        /* not http */
                    }

                }
                if (request != null && info == null)
                    info = request.o();
                if (info != null)
                {
                    info.JZ("rss:title", "Error code: " + e.S());
                    info.JZ("rss:description", "Error : " + e.S());
                }
                WriteFeedHeader(request, null);
                started = true;
            }

            // The error code and message are appended after any entries already sent, inside the
            // still-open feed element.
            output.Nt("<rsb:ecode>" + Stg.w(e.P()) + "</rsb:ecode>");
            output.Nt("<rsb:emessage>" + Stg.w(errMsg) + "</rsb:emessage>");
            Flush(request);
        }

        public void qU(SiM request)
        {
            if (info == null)
            {
                info = request.o();
            }
            // When the request's U collection has items, the signature comes from the operation
            // that its v() returns. Otherwise, it is looked up in K under info's _opname value.
            if (request.B.U.x() > 0)
            {
                var operation = (Srg) request.B.U.v();
                if (operation != null)
                {
                    signature = operation.u();
                }
            }
            else
            {
                string opName = info.Jr("_opname", false);
                if (opName != null)
                {
                    signature = (Sig) request.B.K.o(opName);
                }
            }
        }
    }
}
