/*
 * Resolves DNS names by building wire-format query messages and sending them over UDP or a mode
 * handler, over TCP through DnsTransport, or through the system DNS API when UseDNSAPIDLL is set.
 * A query runs m(string), then N() to connect, then header and name encoding, then V() to send.
 * When EK() is positive, m() pumps D() until OnResponse has set a status message. OnResponse
 * decodes a binary reply, or a JSON reply in transport mode 3 with DoH method 2, fills the three
 * record lists and reports through NotifyResult to the IResultListener. Shared state includes the
 * rolling message ID, the busy flag flo and flr, which ConnectionMode 0 turns on when a reply is
 * truncated so the same name is asked again over TCP.
 */
using System;

using System.Collections;

using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using System.Security.Authentication;
using nsoftware.Sys.Net;
using nsoftware.Sys.OS;
using nsoftware.Sys.Security;
using nsoftware.Sys.Internal.Public;
using nsoftware.Sys.Internal.DNS_Internal;
using nsoftware.Sys.Internal.TCPClient_Internal;

namespace ConnectionProperties
{
    /// <summary>
    /// Owns one query at a time. The lists in fln hold records by section (0 answers, 1 authority,
    /// 2 additional), and Y/c hold the outcome that the last query or reply left.
    /// </summary>
    internal sealed class DnsQueryClient : DnsQueryBase
    {   public DnsQueryClient(object jh, object oi) : base(jh, oi) {
            // The listener is kept only if the first constructor argument implements
            // IResultListener; otherwise NotifyResult, ReportError and Log drop their calls.
            if (jh is IResultListener) flp = (IResultListener)jh;
            m();
        }

        /// <summary>
        /// m() does not touch flp or flw, so the listener and the UseDNSAPIDLL choice survive a
        /// reset.
        /// </summary>
        public override void ResetState()
        {
            m();
        }

        /// <summary>
        /// Name being queried; for reverse lookups it is replaced by the built in-addr.arpa or
        /// ip6.arpa name.
        /// </summary>
        private string I = "";
        /// <summary>
        /// Query type code; 100 is a pseudo type that m(string) turns into a PTR (12) query on a
        /// reverse name.
        /// </summary>
        private int flk = 1;
        private bool y = true;
        private int fll = 1;
        private int flm = 0;
        /// <summary>
        /// Response code: the DNS rcode from the header or JSON Status, or 100 when no records were
        /// found or the API path failed.
        /// </summary>
        private int Y = 0;
        /// <summary>
        /// Status message; m(string) treats it becoming non-empty as the sign that a reply has been
        /// handled.
        /// </summary>
        private string c = "";
        private bool n = false; // TC
        /// <summary>
        /// Copy of the received message, used by k/N to resolve compressed names.
        /// </summary>
        private ByteBuffer2 s = new ByteBuffer2();
        private NodeList[] fln = new NodeList[3];
        /// <summary>
        /// True while a result is being handed to the listener; m(string) waits on it before
        /// starting a new query.
        /// </summary>
        private bool flo = false;
        private bool h = false; // keep log
        private TextBuilder2 J = new TextBuilder2();
        private IResultListener flp = null; // our client
        /// <summary>
        /// TCP transport, created again on every reset with dxr as its lock object.
        /// </summary>
        private DnsTransport flq = null;
        /// <summary>
        /// When true, queries go through flq with a length prefix instead of the UDP or handler
        /// path.
        /// </summary>
        private bool flr = false;
        /// <summary>
        /// ConnectionMode setting; 0 lets the TC bit of each reply set flr and trigger a TCP retry.
        /// </summary>
        private int fls = 1;
        /// <summary>
        /// Transport mode set by SetTransportMode; 3 also forces message ID 0 and allows JSON
        /// replies.
        /// </summary>
        private int flt = 0;
        /// <summary>
        /// Optional handler that replaces the base UDP calls in u, r, w, D, j and Q; null in mode
        /// 0.
        /// </summary>
        private IModeHandler flu = null;
        private string O = "";
        private int flv = 0;
        private bool flw = false;
        private bool flx = false;

        private void m()
        {
            I = "";
            flk = 1;
            y = true;
            fll = 1;
            flm = 0;
            Y = 0;
            c = "";
            s = new ByteBuffer2();
            fln = new NodeList[3];
            flo = false;
            h = false; // keep log
            J = new TextBuilder2();
            flq = null;
            flr = false;
            fls = 1;
            SetTransportMode(0);
            this.O = "";
            flv = 0;
            flx = false;

            // The previous transport object is dropped rather than closed here.
            flq = new DnsTransport(dxr, this);
            int iAdditional = 0;
            while (iAdditional < fln.Length)
            {
                fln[iAdditional] = new NodeList();
                iAdditional = iAdditional + 1;
            }
            // Recursion is desired by default, so every new query sets the RD bit unless turned
            // off.
            this.SetRecursionDesired(true);

            // F() relies on the three NodeList objects created just above, so it must follow that
            // loop.
            this.F();
            try
            {
                // An EdiException from F(true) ends the reset quietly; every field above has
                // already been reset by then.
                this.F(true);
            }
            catch (EdiException e)
            {
                return;
            }


        }

        /// <summary>
        /// Clears the result of the previous query: outcome, truncation flag and all three record
        /// lists. The protocol log text is emptied only while logging is on.
        /// </summary>
        private void F()
        {
            Y = 0;
            c = "";
            fll = 1;
            n = false;
            int iAddition = 0;
            while (iAddition < fln.Length)
            {
                fln[iAddition].Clear();
                iAddition = iAddition + 1;
            }
            if (h)
            {
                J.y(0);
            }
        }

        public override void SetDnsServer(string mm)
        {
            if (ZP())
            {
                hx(false);
            }
            if (!StringUtil.Gp(mm) && mm.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("https://", StringComparison.Ordinal))
            {
                O = mm;
                return;
            }
            base.SetDnsServer(mm);
        }

        public int GetQueryType() { return flk; }
        public string GetCurrentName() { return I; }
        public void SetRecursionDesired(bool fsx) { y = fsx; }

        public override int GetResponseCode() { return Y; }
        public override string GetStatusMessage() { return c; }

        /// <summary>
        /// Mode 0 uses the base UDP methods directly; mode 3 gets an Iyw handler and any other
        /// value an IyK handler, both built with the current listener.
        /// </summary>
        public void SetTransportMode(int reg)
        {
            flt = reg;
            switch (reg)
            {
                case 0:
                    flu = null;
                    break;
                case 3:
                    flu = new Iyw(flp, dxr, this);
                    break;
                default:
                    flu = new IyK(flp, dxr, this);
                    break;
            }
        }

        public int GetTransportMode() { return flt; }
        public string GetDnsServer() { return this.O; }
        public int GetDohMethod() { return flv; }

        /// <summary>
        /// Advances the base timers and the TCP transport with the same tick value.
        /// </summary>
        internal override void Tick(int ml)
        {
            base.Tick(ml);
            flq.nO(ml);
        }

        /// <summary>
        /// Polls the handler or base first; the TCP transport is serviced only while TCP is on and
        /// flq.cq() reports it connected.
        /// </summary>
        public override void Poll()
        {
            Q();
            if (flr && flq.cq()) flq.Eb();
        }

        /// <summary>
        /// These six wrappers pick the handler when one is set and the base UDP calls otherwise, so
        /// every query path goes through one switch point.
        /// </summary>
        private bool u()
        {
            if (flu != null) return flu.ZE();
            return ZP();
        }

        private void r(bool fsx)
        {
            if (flu != null) flu.hM(fsx);
            else hx(fsx);
        }

        private void w(byte[] im) {
            if (flu != null) flu.hs(im);
            else o(im);
        }

        /// <summary>
        /// Used as the wait step in the loops of m(string): each call lets pending I/O run on the
        /// active path.
        /// </summary>
        private void D()
        {
            if (flu != null) flu.ZR();
            else EP();
        }

        private void j() {
            if (flu != null) flu.Zc();
            else k();
        }

        private void Q()
        {
            if (flu != null) flu.Zh();
            else EW();
        }

        /// <summary>
        /// Opens the path the next message will use. With TCP on, the transport gets EK(), server
        /// host OL() and port OW() before G(true, true), and only when not already connected;
        /// otherwise the UDP or handler path is opened unless u() says it is open.
        /// </summary>
        private void N()
        {
            LogMessage("Connect to DNS Server: " + OL() + ":" + OW(), "Info");
            flq.Tn(null);
            if (flr)
            {
                LogInfo("UseTCP is enabled", "Info");
                if (!flq.cq())
                {
                    flq.TR(EK());
                    flq.nf(OL());
                    flq.Uo(OW());
                    flq.G(true, true);
                }
                else
                {
                    LogInfo("Already connected", "Info");
                }
            }
            else if (!u())
            {
                r(true);
            }
            else
            {
                LogInfo("Already connected", "Info");
            }
        }

        /// <summary>
        /// Closes both the UDP/handler path and the TCP transport, whichever was used.
        /// </summary>
        private void Fm()
        {
            r(false);
            flq.G(false, true);
        }

        // This is the main method for making a query
        private void m(string mn)
        {
            // Everything runs under the dxr lock, and an earlier result still being delivered
            // (flo) is waited out before F() clears the shared lists.
            lock (dxr)
            {
                while (flo) D();
                F();
                I = StringUtil.G(mn);

                // API path: records arrive through OnRecord callbacks, and the network code below
                // is skipped. The final code comes only from whether any section received a
                // record, so a thrown error with no records ends as 100 with "No records were
                // found."
                if (flw)
                {
                    if (flk == 100) throw new EdiException(223, "Invalid QueryType.");
                    try
                    {
                        NUQ.j(mn, flk, new CDNSAPIDLL.DNSEntryCallback(OnRecord));
                    }
                    catch (Exception e)
                    {
                        Y = 100;
                        c = "Internal error: " + e.Message;
                    }
                    if (fln[0].Count > 0 || fln[1].Count > 0 || fln[2].Count > 0)
                    {
                        Y = 0;
                        c = "OK";
                    }
                    else
                    {
                        Y = 100;
                        c = "No records were found.";
                    }
                    return;
                }
                // An empty name only closes connections; this is how a query after a reset is
                // turned into a disconnect.
                if (I.Length == 0)
                {
                    // Don't do a query after being reset().
                    Fm();
                    return;
                }
                // base.p() supplies the server address; without it no message is built.
                if (base.p().Length == 0)
                {
                    string qa;
                    qa = "Could not determine DNS Server address. Please supply in DNSServer property.";
                    throw new EdiException(224, qa);
                }
                N();

                int qb = flk;
                if (flk == 100)
                {
                    // Make an IPv4 or IPv6 reverse name
                    I = j(I);
                    qb = 12;
                }
                // Mode 3 sends every query with ID 0.
                if (flt == 3) base.w = 0;
                ByteBuffer2 qd = new ByteBuffer2();
                // The 12-byte header: two ID bytes, big-endian; flag byte 1 with only the RD bit;
                // flag byte 2 zero; question count 1; answer, authority and additional counts
                // zero.
                qd.j((byte)((base.w & 65280) >> 8)); // ID
                qd.j((byte)(base.w & 255));
                qd.j((byte)(y ? 1 : 0));
                qd.j(0);
                qd.j(0);
                qd.j(1);
                qd.j(0);
                qd.j(0);
                qd.j(0);
                qd.j(0);
                qd.j(0);
                qd.j(0);
                LogInfo("Request: id = " + base.w + ", recursive = " + y + ", domain: " + mn, "Info");
                byte eh = 0;        // to keep track of how many bytes we moved...
                byte[] ef;
                // When UseIDNs is on and StringUtil.Gf rejects the name, the bytes come from
                // StringUtil.ks(I) instead.
                ef = StringUtil.kI(I);
                if (flx && !StringUtil.Gf(I)) ef = StringUtil.kI(StringUtil.ks(I));
                for (; eh < ef.Length; )
                {
                    byte ei = eh;
                    for (; eh < ef.Length && ef[eh] != 46; )
                        eh++;
                    qd.j((byte)(eh - ei));  // length of the octet
                    // copy over...
                    qd.V(ef, ei, eh);
                    if (eh < ef.Length)
                        eh++;
                }
                // Zero-length root label ends the name, then two bytes of question type (high byte
                // zero) and two bytes of class 1.
                qd.j(0);
                qd.j(0);
                qd.j((byte)qb);
                qd.j(0);
                qd.j(1);

                // Example: ID 32767 becomes 32768 and the mask brings it back to 0.
                base.w++;
                base.w = base.w & 32767;
                // We can't have IDs (per packet) that exceed 32767 2^15 - 1...

                j();
                // The active path and the TCP transport are both prepared, even though V sends on
                // only one of them.
                flq.k();

                V(qd.X());
                // Blocking only when EK() is positive: the loop ends once OnResponse has set c and
                // flo is false again; otherwise the result arrives later through NotifyResult.
                if (EK() > 0)
                {
                    while (c.Length == 0 || flo) D();
                }
            }
        }

        // Addition to the state
        public void OnRecord(string fmz, int fsf, int fse, int fsd, string fmu, string fmt, string fmx, System.Collections.ArrayList fmy)
        {
            // Section names are matched through StringUtil.Ai; any other name falls into the
            // additional list.
            int fmv = 2; // Additional Records
            if (StringUtil.Ai("additional", fmu))
                fmv = 2;
            else if (StringUtil.Ai("authority", fmu))
                fmv = 1;  // Authority Records
            else if (StringUtil.Ai("answer", fmu))
                fmv = 0;  // Answer Records
            fln[fmv].Add(new DnsRecord(fmy, fsd, fmz, fse, fsf));
        }

        /// <summary>
        /// TCP sends go through SendMessage, which adds the two-byte length; all others go out bare
        /// through w.
        /// </summary>
        private void V(byte[] go)
        {
            if (flr) flq.SendMessage(go);
            else w(go);
        }

        private string j(string qa)
        {
            StatusLineReader fmw = new StatusLineReader(qa, ".");
            int i88;
            string result = "";
            try
            {
                for (i88 = 0; i88 < 4; i88++)
                {
                    int f47 = StringUtil.kk(fmw.y());
                    result = f47 + "." + result;
                }
                result = result + "in-addr.arpa";
            }
            catch (Exception ex)
            {
                result = "";
            }
            if (result.Length == 0)
            {
                // IPv6: addrlen counts non-empty groups, so an interior empty group from "::"
                // stands for 8 - addrlen zero groups.
                string[] incr = StringUtil.y(qa, ":", true, true);
                try
                {
                    int addrlen = 0;
                    for (i88 = 0; i88 < incr.Length; i88++)
                    {
                        if (incr[i88].Length > 0)
                        {
                            addrlen++;
                        }
                    }
                    for (i88 = 0; i88 < incr.Length; i88++)
                    {
                        string value;
                        value = incr[i88];
                        if (value.Length == 0)
                        {
                            // An empty first or last group comes from a leading or trailing "::"
                            // and adds nothing itself.
                            if (i88 == 0 || i88 == (incr.Length - 1))
                                continue;
                            for (int fcb = 0; fcb < (8 - addrlen); fcb++)
                            {
                                result = "0.0.0.0." + result;
                            }
                            continue;
                        }
                        // Each group is padded to four nibbles with leading zeros, then its
                        // characters are prepended one by one, which reverses the nibble order.
                        // Example: "db8" gives "8.b.d.0." at the front of the result.
                        for (int fcd = 0; fcd < (4 - value.Length); fcd++)
                        {
                            result = "0." + result;
                        }
                        for (int fcg = 0; fcg < value.Length; fcg++)
                        {
                            result = value[fcg] + "." + result;
                        }
                    }
                    result = result + "ip6.arpa";
                }
                catch (Exception ex)
                {
                    result = "";
                }
            }
            if (result.Length == 0)
            {
                throw new EdiException(225, "Could not parse address <" + qa + ">.");
            }
            return result;
        }

        /// <summary>
        /// True only if the path exists and its value is exactly "true".
        /// </summary>
        private bool a(JsonReader cl, string kf)
        {
            if (cl.TH(kf))
            {
                return cl.y().Equals("true");
            }
            return false;
        }

        /// <summary>
        /// A missing section yields an empty node, so its count reads as 0 in the logs and checks
        /// below.
        /// </summary>
        private JsonNode r(JsonReader cl, string kf)
        {
            if (cl.TH(kf))
            {
                return cl.N();
            }
            else
            {
                return new JsonNode();
            }
        }

        /// <summary>
        /// Turns one JSON record array into DnsRecord entries. The label picks the list and must
        /// match the strings passed in OnResponse. Trailing dots are trimmed from names, and each
        /// record is logged when the protocol log is on or verbosity fkt is at least 3.
        /// </summary>
        private void p(JsonNode is0, string bc)
        {
            if (is0.m() <= 0)
                return;
            D("\t" + bc + ":");
            for (int av = 0; av < is0.m(); av++)
            {
                JsonNode ix;
                ix = is0.a(av);
                int fcj = (int)StringUtil.kB(ix.B("TTL").F());
                int fam = (int)StringUtil.kB(ix.B("type").F());
                DnsRecord lc;
                lc = new DnsRecord(StringUtil.si(ix.B("name").F(), new char[] { '.' }), fam, fcj, ix.B("data").F());
                if (bc.Equals("ANSWERS"))
                {
                    fln[0].Add(lc);
                }
                else if (bc.Equals("AUTHORITY RECORDS"))
                {
                    fln[1].Add(lc);
                }
                else if (bc.Equals("ADDITIONAL RECORDS"))
                {
                    fln[2].Add(lc);
                }
                if (h || fkt >= 3)
                {
                    G(lc);
                }

            }
        }

        /* This is how you get an answer */
        public override void OnResponse(byte[] lp, string lx, int ly)
        {
            // JSON reply, used only for transport mode 3 with DoH method 2; every other reply is
            // parsed as a binary DNS message.
            if (flt == 3 && flv == 2)
            {
                JsonReader cl;
                cl = new JsonReader(this, dxr);
                cl.m(StringUtil.kM(lp));
                cl.w(true);
                cl.j(1);
                cl.rr();
                cl.C("/json/Status");
                // Status is the rcode; int.Parse throws on a non-numeric value before any list is
                // filled.
                Y = int.Parse(cl.y());
                D("Go answer:");
                D("\tHEADER:");
                D("rcode = " + C(Y));
                string ld;
                ld = "\t\theader flags: response";
                if (a(cl, "/json/AD")) ld = ld + ", answer was verified with DNSSEC";
                if (a(cl, "/json/TC")) ld = ld + ", response truncated";
                if (a(cl, "/json/RD")) ld = ld + ", recursion desired";
                if (a(cl, "/json/RA")) ld = ld + ", recursion available";
                D(ld + ".");
                JsonNode nc = r(cl, "/json/Question");
                // cl.l() is read right after the Question node is selected. When it is 0, name and
                // type are read from that node itself rather than from its elements.
                int bb = cl.l();
                JsonNode i8 = r(cl, "/json/Answer");
                JsonNode ia = r(cl, "/json/Additional");
                JsonNode ib = r(cl, "/json/Authority");
                ld = "\t\tquestions = " + nc.m();
                ld = ld + ", answers = " + i8.m();
                ld = ld + ", authority records = " + ib.m();
                ld = ld + ", additional = " + ia.m();
                string lb = "";
                if (bb == 0)
                {
                    // something wrong, can't parse question...
                    JsonNode id = nc.B("name");
                    lb = StringUtil.si(id.F(), new char[] { '.' });
                    D(ld + "\t\t" + lb + ", type = " + nc.B("type").F());
                    ld = "";
                }
                else
                {
                    for (int av = 0; av < nc.m(); av += 1)
                    {
                        if (av == 0)
                        {
                            D(ld + "\tQUESTIONS:");
                            ld = "";
                        }
                        JsonNode ix;
                        ix = nc.a(av);
                        lb = StringUtil.si(ix.B("name").F(), new char[] { '.' });
                        D(ld + "\t\t" + lb + ", type = " + ix.B("type").F());
                        ld = "";
                    }
                }
                if (Y != 0)
                {
                    c = C(Y);
                }
                // Here answers plus additional records decide "No records were found." This
                // overrides an rcode message set just above.
                if (i8.m()+ia.m() == 0)
                {
                    Y = 100;
                    c = "No records were found.";
                }
                p(i8, "ANSWERS");
                p(ib, "AUTHORITY RECORDS");
                p(ia, "ADDITIONAL RECORDS");
                if (cl.TH("/json/Comment"))
                {
                    D("\tComment: " + cl.y());
                }
                // A reply with rcode 0 and records gets "OK".
                if (StringUtil.Gp(c))
                {
                    c = "OK";
                }
                // Handle the answer... tell our delegate...
                flo = true;
                // flo stays set while the listener runs, so a query started meanwhile waits;
                // finally clears it even if the listener throws. The authoritative flag is always
                // false on this path.
                try
                {
                    NotifyResult(base.w, lb, Y, c, false);
                }
                finally
                {
                    flo = false;
                }
            }
            else
            {
                try {
                    ByteBuffer2 lj = new ByteBuffer2();
                    int av = 0;
                    // Shorter than a header: nothing is parsed, but the finally block still runs.
                    if (lp.Length < 12) return;
                    D("Got answer:");
                    D("\tHEADER:");
                    // Example: header bytes 81 80 give flags 0x8180, meaning response, recursion
                    // desired and recursion available, with rcode 0 (the low four bits).
                    int lf = (lp[av++] & 255) * 256 + (lp[av++] & 255);
                    int li = (lp[av++] & 255) * 256 + (lp[av++] & 255);
                    // AA bit, passed to the listener as the authoritative flag.
                    int gc = (li & 1024) >> 10;
                    Y = li & 15;
                    n = (li & 512) == 512;
                    // With ConnectionMode 0 the TC bit decides flr. A truncated reply turns TCP on
                    // for the retry in finally, and a reply with TC clear turns it off again.
                    if (fls == 0)
                    {
                        if ((li & 512) != 0)
                            flr = true;
                        else
                            flr = false;
                    }
                    // Opcode is bits 11 to 14 of the flags.
                    D("\t\topcode = " + k((li & 30720) >> 11) + ", id = " + lf + ", rcode = " + C(Y));
                    D("\t\theader flags: " + z(li));
                    int lk = (lp[av++] & 255) * 256 + (lp[av++] & 255);
                    int ll = (lp[av++] & 255) * 256 + (lp[av++] & 255);
                    int lm = (lp[av++] & 255) * 256 + (lp[av++] & 255);
                    int ln = (lp[av++] & 255) * 256 + (lp[av++] & 255);
                    D("\t\tquestions = " + lk + ", answers = " + ll + ", authority records = " + lm + ", additional = " + ln + "\r\n");
                    // The message is copied into s so k/N can follow compression pointers back
                    // into it.
                    s.w(lp, lp.Length);
                    int av4;
                    // After the loop lj holds the last question name; this is the name reported to
                    // the listener.
                    for (av4 = 0; av4 < lk; av4++)
                    {
                        av = k(s, av, lj);
                        // Fewer than four bytes left for type and class ends the question list
                        // early.
                        if (av + 4 > lp.Length)
                            break;
                        int lr = (lp[av++] & 255) * 256 + (lp[av++] & 255);
                        int ls = (lp[av++] & 255) * 256 + (lp[av++] & 255);
                        if (av4 == 0)
                            D("\tQUESTIONS:");
                        D("\t\t" + lj.l() + ", type = " + xe(lr) + ", class = " + xo(ls));
                    }

                    if (Y != 0)
                    {
                        c = C(Y);
                    }
                    // Answers plus authority decide "No records were found." This replaces the
                    // rcode message in c.
                    if (ll + lm == 0)
                    {
                        Y = 100;
                        c = "No records were found.";
                    }
                    // At most 256 records are read, and fewer if the three counts add up to less.
                    for (av4 = 0; av4 < 256; av4 += 1)
                    {
                        if (!(av4 < (ll + lm + ln)))
                            break;

                        ByteBuffer2 lg = new ByteBuffer2();
                        av = k(s, av, lg);
                        // The fixed part of a record is 10 bytes: type, class, 32-bit TTL and data
                        // length; the class is read but not kept.
                        if (av + 10 > lp.Length)
                            break;
                        int lh = (lp[av++] & 255) * 256 + (lp[av++] & 255);
                        long ni = (lp[av++] & 255) * 256 + (lp[av++] & 255);
                        int nj = (lp[av++] & 255) * 256 * 256 * 256 + (lp[av++] & 255) * 256 * 256 + (lp[av++] & 255) * 256 + (lp[av++] & 255);
                        int nn = (lp[av++] & 255) * 256 + (lp[av++] & 255);
                        // Data that would run past the end of the message stops parsing; records
                        // already read are kept.
                        if (nn > lp.Length - av)
                            break;
                        int no = 0;
                        if (av4 < ll)
                        {
                            no = 0; // Answers
                        }
                        else if (av4 < ll + lm)
                        {
                            no = 1; // Authority Records...
                        }
                        else if (av4 < ll + lm + ln)
                        {
                            no = 2; // Additional Records...
                        }
                        // The record gets the whole message, the data offset and its length, plus
                        // the decoded owner name, TTL and type.
                        fln[no].Add(new DnsRecord(lp, av, nn, lg.l(), nj, lh));

                        av = av + nn;
                    }

                    // Let's output the lovely results...
                    for (av4 = 0; av4 < 3 && (h || fkt >= 3); av4 += 1)
                    {
                        if (fln[av4].Count <= 0)
                            continue;
                        if (av4 == 0)
                            D("\tANSWERS:");
                        else if (av4 == 1)
                            D("\tAUTHORITY RECORDS:");
                        else if (av4 == 2)
                            D("\tADDITIONAL RECORDS:");
                        for (int no = 0; no < fln[av4].Count; no++)
                        {
                            G((DnsRecord)fln[av4][no]);
                        }
                    }
                    // Handle the answer... tell our delegate...
                    if (StringUtil.Gp(c))
                    {
                        c = "OK";
                    }
                    // flo is cleared in finally, so a listener exception cannot leave later
                    // queries waiting.
                    flo = true;
                    NotifyResult(lf, lj.l(), Y, c, gc != 0);
                }
                finally {
                    // Once a status exists and E is positive, connections are closed; a close
                    // error is ignored so the steps below still run.
                    if(c.Length > 0 && E > 0)
                    {
                        try
                        {
                            Fm();
                        }
                        catch (EdiException e)
                        {
                        }
                    }
                    flo = false;
                    // Truncation retry: the same name is queried again, now over TCP because flr
                    // is set. Its failure goes to Tn instead of escaping the finally block.
                    if (fls == 0 && flr)
                    {
                        try
                        {
                            m(I);
                        }
                        catch (EdiException e)
                        {
                            Tn(e);
                        }
                    }
                    CollectionUtil.V(dxr);
                }
            }
        }

        /// <summary>
        /// Clears ea, then decodes the name at nh. Returns the offset just after the name as it
        /// appears at nh.
        /// </summary>
        private int k(ByteBuffer2 ne, int nh, ByteBuffer2 ea)
        {
            ea.y();
            return this.N(ne, nh, ea);
        }

        /// <summary>
        /// Decodes a possibly compressed name into ea with '.' between labels. A start at or past
        /// the end returns the end, which makes callers stop. The end is also returned when a label
        /// or pointer runs past the data.
        /// </summary>
        private int N(ByteBuffer2 nk, int nm, ByteBuffer2 ea)
        {
            if (nm >= nk.V()) return nk.V();
            byte[] nd;
            nd = nk.X();
            int nl = nk.V();
            if (nd.Length < nl) nl = nd.Length;
            int hs;
            int np = nm;
            int nq = nm;
            // nr keeps the offset after the first pointer; once set, that is the return value,
            // since the name continues elsewhere.
            int nr = -1;
            while (np < nl)
            {
                if (nd[np] == 0) return nr >= 0 ? nr : np + 1;
                // Either of the top two bits set is read as a pointer. Example: C0 0C at offset 40
                // points to offset 12, with nr = 42.
                if ((nd[np] & 192) != 0)
                {
                    if (np + 1 >= nl) return nr >= 0 ? nr : nl;
                    hs = ((nd[np] & 63) * 256 + (nd[np + 1] & 255));
                    // Each jump must go strictly backward from the last target (nq starts at nm),
                    // so a loop of pointers always ends.
                    if (nr < 0) nr = np + 2;
                    // pointers must refer to an earlier part of the message
                    if (hs >= nq) return nr;
                    nq = hs;
                    np = hs;
                }
                else
                {
                    // Plain label: the length byte, then that many bytes, appended after a dot
                    // unless it is the first label.
                    int nt = np + 1 + (int)(nd[np] & 255);
                    if (nt > nl) return nr >= 0 ? nr : nl;
                    if (ea.V() > 0)
                    {
                        ea.j(46);
                    }
                    ea.V(nd, np + 1, nt);
                    np = nt;
                }
            }
            return nr >= 0 ? nr : nl;
        }

        /// <summary>
        /// These three methods forward to the listener when one was given; otherwise the call has
        /// no effect.
        /// </summary>
        public void NotifyResult(int qc, string qe, int em, string el, bool kc)
        {
            if (flp != null) flp.Yc(qc, qe, em, el, kc);
        }

        public override void ReportError(int gk, string gj)
        {
            if (flp != null) flp.Wx(gk, gj);
        }

        public void Log(int ev, string ef, string es)
        {
            if (flp != null) flp.sg(ev, ef, es);
        }

        /// <summary>
        /// Handles both reading and writing of settings: c.l() true returns the current value as
        /// text; otherwise the value from c is stored and "" is returned. Unknown names go to the
        /// base class.
        /// </summary>
        protected internal override string ReadSetting(ChannelRequest c)
        {
            if (c.u("DNSProtocolLog"))
            {
                // Reading DNSProtocolLog returns the collected log text; writing it turns
                // collection on or off.
                if (c.l()) return J.i();
                h = c.G();
            }
            else if (c.u("ConnectionMode"))
            {
                if (c.l()) return fls + "";
                fls = c.a();
            }
            else if (c.u("DoHMethod"))
            {
                if (c.l()) return flv + "";
                flv = c.a();
            }
            // only return the modified value.
            else if (c.u("ResponseTruncated") && c.l())
            {
                // ResponseTruncated is read-only here; a write falls through to the base class.
                return n + "";
            }
            else if (c.u("UseIDNs"))
            {
                if (c.l()) return flx + "";
                flx = c.G();
            }
            else if (c.u("UseDNSAPIDLL"))
            {
                if (c.l())
                    return flw + "";
                // Turning the API path on is refused when EmptyBytes.j() is false; turning it off
                // is always allowed.
                if (!EmptyBytes.j() && c.G())
                {
                    throw new EdiException(702, "UseDNSAPIDLL is not supported on this operating system.");
                }
                flw = c.G();
            }
            else
            {
                return base.ReadSetting(c);
            }
            return "";
        }

        /// <summary>
        /// Adds the line to the protocol log only while collection is on. Always passes it to
        /// LogInfo, which drops it below verbosity 3.
        /// </summary>
        private void D(string qc)
        {
            if (h)
            {
                J.YLb(qc + "\r\n");
            }
            LogInfo(qc, "Info");
        }

        /// <summary>
        /// Lower levels are more important: level 1 messages show once fkt is at least 1, level 3
        /// details need fkt of 3 or more.
        /// </summary>
        public void LogIfVerbose(int kf, string tg, string kd)
        {
            if (kf > fkt) return;
            Log(kf, tg, kd);
        }

        public void LogMessage(string im, string ej) { LogIfVerbose(1, im, ej); }
        public void LogInfo(string im, string ej) { LogIfVerbose(3, im, ej); }

        /// <summary>
        /// Writes a record's name, type, TTL and every field that rd.r selects by index; returns
        /// this so calls can be chained.
        /// </summary>
        private DnsQueryClient G(DnsRecord rd)
        {
            D("\t->\t" + rd.m());
            D("\t\ttype\t= " + rd.i());
            D("\t\tttl\t= " + rd.y());
            for (int av = 0; av < rd.H(); av += 1)
            {
                rd.r(av);
                D("\t\t" + rd.Q() + "\t= " + rd.j());
            }
            return this;
        }

        /// <summary>
        /// Only opcodes 0, 1 and 2 have names.
        /// </summary>
        private static string k(int qb)
        {
            switch (qb)
            {
                case 0:
                    return "QUERY";
                case 1:
                    return "IQUERY";
                case 2:
                    return "STATUS";
            }
            return "UNKNOWN";
        }

        /// <summary>
        /// Text for rcodes 0 to 5, used both for log lines and as the status message when the rcode
        /// is non-zero.
        /// </summary>
        private static string C(int rg)
        {
            switch (rg)
            {
                case 0:
                    return "No error";
                case 1:
                    return "Format error";
                case 2:
                    return "Server failure";
                case 3:
                    return "Name error";
                case 4:
                    return "Not implemented";
                case 5:
                    return "Refused";
            }
            return "Unknown Error";
        }

        /// <summary>
        /// Reads the QR (0x8000), AA (0x400), TC (0x200), RD (0x100) and RA (0x80) bits. Example:
        /// 0x8180 gives "response, recursion desired, recursion available."
        /// </summary>
        private static string z(int qg)
        {
            string rf;
            if ((qg & 32768) != 0) rf = "response"; else rf = "query";
            if ((qg & 1024) != 0)
            {
                rf = rf + ", authoritative answer";
            }
            if ((qg & 512) != 0)
            {
                rf = rf + ", response truncated";
            }
            if ((qg & 256) != 0)
            {
                rf = rf + ", recursion desired";
            }
            if ((qg & 128) != 0)
            {
                rf = rf + ", recursion available";
            }
            return rf + ".";
        }

        /// <summary>
        /// Record type names for log lines; codes not listed, such as 99, log as UNKNOWN.
        /// </summary>
        private static string xe(int lr)
        {
            switch (lr)
            {
                case 1:
                    return "A";
                case 2:
                    return "NS";
                case 3:
                    return "MD";
                case 4:
                    return "MF";
                case 5:
                    return "CNAME";
                case 6:
                    return "SOA";
                case 7:
                    return "MB";
                case 8:
                    return "MG";
                case 9:
                    return "MR";
                case 10:
                    return "NULL";
                case 11:
                    return "WKS";
                case 12:
                    return "PTR";
                case 13:
                    return "HINFO";
                case 14:
                    return "MINFO";
                case 15:
                    return "MX";
                case 16:
                    return "TXT";
                case 17:
                    return "RP";
                case 18:
                    return "AFSDB";
                case 19:
                    return "X25";
                case 20:
                    return "ISDN";
                case 21:
                    return "RT";
                case 28:
                    return "AAAA";
                case 33:
                    return "SRV";
                case 35:
                    return "NAPTR";
                case 37:
                    return "CERT";
                case 38:
                    return "A6";
                case 39:
                    return "DNAME";
                case 252:
                    return "AXFR";
                case 253:
                    return "MAILB";
                case 254:
                    return "MAILA";
                case 255:
                    return "*";
            }
            return "UNKNOWN";
        }

        private static string xo(int yi)
        {
            switch (yi)
            {
                case 1:
                    return "IN";
                case 2:
                    return "CS";
                case 3:
                    return "CH";
                case 4:
                    return "HS";
                case 255:
                    return "*";
            }
            return "UNKNOWN";
        }
    }

    /// <summary>
    /// TCP framing for DNS: each outgoing message gets a two-byte big-endian length, and incoming
    /// data is collected until the announced length has arrived. The reply is then handed to the
    /// owning DnsQueryClient.
    /// </summary>
    internal sealed class DnsTransport : FtpStateBase
    {
        public DnsTransport(object ac, DnsQueryClient ae) : base(null, ac)
        {
            T = ae;
            this.e = 0;
            this.P = 0;
        }

        /// <summary>
        /// Resets the read state before sending, so the next reply is framed from its first byte.
        /// Example: a 29-byte query goes out as 00 1D followed by the message.
        /// </summary>
        public void SendMessage(byte[] ac)
        {
            this.e = 0; // We do not have any length yet...
            this.P = 0;    // We are now reading from 0
            fr = new ByteBuffer2();
            ByteBuffer2 io = new ByteBuffer2();
            io.j((byte)(ac.Length >> 8 & 255));
            io.j((byte)(ac.Length & 255));
            io.m(ac);
            this.Uw(io.X());
        }

        public override void OnCode(int ac, string ae) {}
        public override void OnMessage(string ac) {}
        public override void OnRecordData(byte[] ac, string ae, string ag, string ai, bool[] aj) {}
        /// <summary>
        /// The two prefix bytes may arrive in separate chunks; P counts how many have been read.
        /// The first is shifted left by 8 and the second by 0, so 01 2C gives e = 300.
        /// </summary>
        public override void OnDataReceived(byte[] ac, bool ae)
        {
            int ag = 0;
            for (; this.P < 2 && ag < ac.Length; )
            {
                this.P++;
                this.e |= (255 & ac[ag]) << 8 * (2 - this.P);
                ag++;
            }
            // A chunk holding only the prefix leaves nothing to store; payload starts with the
            // next chunk, where ag stays 0.
            if (this.P == 2 && ag < ac.Length)
            {
                if (ag > 0)
                {
                    byte[] ai;
                    ai = new byte[ac.Length - ag];
                    CollectionUtil.D(ac, ag, ai, 0, ai.Length);
                    ac = ai;
                }
                // Only the bytes after the prefix are kept, and chunks are collected until the
                // whole reply has arrived, so a reply split across reads reaches OnResponse once.
                fr.m(ac);
                // e counts the payload bytes still expected; once it reaches zero or below, the
                // reply is delivered and the TCP connection is closed.
                this.e -= ac.Length;
                if (this.e <= 0)
                {
                    // The assembled reply goes to the client's binary parser, together with cx()
                    // and hP() from this connection.
                    T.OnResponse(fr.X(), cx(), hP());
                    try
                    {
                        // The connection is closed after each reply, and a close error is ignored.
                        G(false, false);
                    }
                    catch (EdiException e)
                    {
                    }
                }
            }
        }

        public override void OnStatus(int ac, string ae) {}
        public override void ForwardError(int ac, string ae)
        {
            T.ReportError(ac, ae);
        }

        public override void OnClosed() {}

        /// <summary>
        /// Owning client that receives replies and errors.
        /// </summary>
        private DnsQueryClient T;
        /// <summary>
        /// Payload bytes still expected, taken from the length prefix.
        /// </summary>
        private int e;
        /// <summary>
        /// Number of prefix bytes read so far, 0 to 2.
        /// </summary>
        private int P;
        /// <summary>
        /// Reply bytes collected since the last SendMessage.
        /// </summary>
        private ByteBuffer2 fr = new ByteBuffer2();
    }
}
