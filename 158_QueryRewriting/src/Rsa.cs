/*
 * Runs a POP3 mail session over a connection that the base class provides. Every operation becomes
 * an opcode for PerformAction, which claims the shared edu lock, rejects a second concurrent
 * action, sends commands through SendCommand and clears its busy flag in a finally block.
 * Multi-line replies to RETR, TOP, LIST and UIDL are drained by ReceiveResponse, which loops until
 * ed returns receiveMode to 0. ed handles each piece of received data, with isFinal marking a
 * completed line: it parses header lines into the header list and recipients, then the dot-stuffed
 * body, or LIST and UIDL entries. N resets the per-message caches, and notifications reach an
 * IClientEvents owner when one was supplied.
 */
using System;
using System.Threading;
namespace QueryRewriting
{
    /// <summary>
    /// Provides a mechanism for accessing and working with e-mail on POP3 mail storage.
    /// </summary>
    internal class Rsa : Mjj
    {
        protected internal static byte[] PositiveResponse = StringHelper.qr("+");
        protected internal static byte[] StartTlsCommand = StringHelper.qr("STLS\r\n");
        /// <summary>
        /// Body byte count reported with progress events: the data left after dot-unstuffing, plus
        /// 2 for each completed line. PerformAction resets it to 0 at the start of each retrieval.
        /// </summary>
        private long bytesReceived = 0;
        /// <summary>
        /// ConnectAndReadGreeting sets this to null before each connection, and only a greeting
        /// containing "&lt;" fills it again, so APOP fails when the greeting offers no timestamp.
        /// </summary>
        private string apopTimestamp = "";
        /// <summary>
        /// Opcode of the running action, or 0 when idle. PerformAction sets it under edu and
        /// rejects any new action while it is nonzero.
        /// </summary>
        private int currentAction = 0;
        /// <summary>
        /// Selects how ed treats incoming data: 0 passes it to the base, 1 parses message headers,
        /// 2 handles the message body, 3 reads LIST entries and 4 reads UIDL entries.
        /// ReceiveResponse keeps reading until this is 0 again.
        /// </summary>
        private int receiveMode = 0;
        /// <summary>
        /// Filled from the STAT reply after login, after DELE and on explicit STAT requests, and
        /// zeroed on each new connection.
        /// </summary>
        private int messageCount = 0;
        private long mailboxSize = 0;
        /// <summary>
        /// 1-based message number used by DELE, RETR, TOP, "LIST n" and "UIDL n". N clamps values
        /// below 1 to 1.
        /// </summary>
        private int currentMessage = 1;
        /// <summary>
        /// -1 requests "TOP n 0" (headers only, used only during v), 0 requests RETR, and a
        /// positive value requests TOP with that many body lines.
        /// </summary>
        private int bodyLines = 0;
        private bool includeHeaders = false;
        /// <summary>
        /// When set, the next non-null command is logged as "******" if Hy() is true. SendCommand
        /// clears it after every command it logs, so it covers exactly one command.
        /// </summary>
        private bool maskNextCommand = false;
        private string rawCommand = "";
        private string userName = "";
        private string password = "";
        private string authorizationIdentity = "";
        private bool autoDecodeHeaders = true;
        private string lastHeaderName = "";
        private AssertionList headers = new AssertionList();
        /// <summary>
        /// Accumulates the retrieved message. ResetHeaders recreates it at each retrieval, and it
        /// stays null after N until a retrieval or TP creates it.
        /// </summary>
        private BufferUtils messageText = null;
        /// <summary>
        /// Cached LIST size of the current message. 0 means not fetched yet, so uI asks the server
        /// again.
        /// </summary>
        private int messageSize = 0;
        /// <summary>
        /// Cached UIDL of the current message. null means not fetched yet, and N resets it.
        /// </summary>
        private string lastUidl = null;
        /// <summary>
        /// True when the next body data begins a new line, so a leading "." is treated as stuffing
        /// or as the terminator only in that case.
        /// </summary>
        private bool atLineStart = false;
        private bool getMessageSize = false;
        /// <summary>
        /// Upper limit on stored header entries; -1 means no limit.
        /// </summary>
        private int maxHeaders = -1;
        private AssertionList recipients = new AssertionList();
        /// <summary>
        /// Index of the stored header that continuation lines extend. It is -1 when the last header
        /// line was dropped for exceeding maxHeaders, so that header's continuation lines are
        /// dropped too.
        /// </summary>
        private int lastHeaderIndex = -1;
        /// <summary>
        /// Raw value of the previous header line. Y uses it to decide whether adjacent encoded
        /// words are joined directly.
        /// </summary>
        private string lastEncodedValue = "";
        private string subject = "";
        private string fromHeader = "";
        private string dateHeader = "";
        private string ccHeader = "";
        private string replyToHeader = "";
        private string toHeader = "";
        private string charset = "";
        private bool allowTerminationOctetInBody = false;
        private IClientEvents events = null;
        private bool populateMessageText = true;
        /// <summary>
        /// Takes the owner as the event sink when it implements IClientEvents. An As4Exception from
        /// uk(110) is swallowed so that it cannot abort construction, and ehm is set to 110, the
        /// standard POP3 port, in either case.
        /// </summary>
        public Rsa(object Owner, object Provider) : base(Owner, Provider)
        {
            if (Owner is IClientEvents)
            {
                this.events = (IClientEvents)Owner;
            }
            this.uY(EmptyArrays.edi);
            try
            {
                this.uk(110);
            }
            catch (As4Exception)
            {
            }
            this.ehm = 110;
        }
        /// <summary>
        /// Replaces the event sink only when val implements IClientEvents. Any other value leaves
        /// the current sink in place and is still passed to the base.
        /// </summary>
        public override void VVQ(Object val)
        {
            if (val is IClientEvents)
            {
                this.events = (IClientEvents)val;
            }
            base.VVQ(val);
        }
        /// <summary>
        /// base.b is set for action 6 only. Every action, including 6, is then passed to the base.
        /// </summary>
        public override void VKg(int action)
        {
            if (action == 6)
            {
                base.b = true;
            }
            base.VKg(action);
        }
        /// <summary>
        /// Reads or writes a named setting. For each recognized name, the current value is returned
        /// as text when setting.q() is true; otherwise the value from setting is stored and "" is
        /// returned. For example, querying MaxHeaders on a new instance returns "-1". For charset
        /// and encoding, writes are stored locally, and the base result is returned for both reads
        /// and writes. Unrecognized names go to the base.
        /// </summary>
        protected internal override string VVU(ConfigReader2 setting)
        {
            if (setting.k("MaxHeaders"))
            {
                if (setting.q())
                {
                    return Convert.ToString(this.maxHeaders);
                }
                this.maxHeaders = setting.E();
            }
            else if (setting.k("IncludeHeaders") == true)
            {
                if (setting.q())
                {
                    return Convert.ToString(this.includeHeaders);
                }
                this.includeHeaders = setting.W();
            }
            else if (setting.k("GetMessageSize") == true)
            {
                if (setting.q())
                {
                    return Convert.ToString(this.getMessageSize);
                }
                this.getMessageSize = setting.W();
            }
            else if (setting.k("AuthorizationIdentity") == true)
            {
                if (setting.q())
                {
                    return (this.authorizationIdentity == null) ? "" : this.authorizationIdentity;
                }
                this.authorizationIdentity = setting.k();
            }
            else if (setting.k("AutoDecodeHeaders") == true)
            {
                if (setting.q())
                {
                    return Convert.ToString(this.ue());
                }
                this.D(setting.W());
            }
            else if (setting.k("PopulateMessageText") == true)
            {
                if (setting.q())
                {
                    return Convert.ToString(this.populateMessageText);
                }
                this.populateMessageText = setting.W();
            }
            else if (setting.k("charset") || setting.k("encoding"))
            {
                if (setting.q() == false)
                {
                    this.charset = setting.P();
                }
                return base.VVU(setting);
            }
            else if (setting.k("AllowTerminationOctetInBody"))
            {
                if (setting.q())
                {
                    return Convert.ToString(this.allowTerminationOctetInBody);
                }
                this.allowTerminationOctetInBody = setting.W();
            }
            else
            {
                return base.VVU(setting);
            }
            return "";
        }
        /// <summary>
        /// Size of the current message, taken from uI, which may send "LIST n" the first time.
        /// </summary>
        public long u()
        {
            long ret = this.uI();
            return ret;
        }
        /// <summary>
        /// Sends STAT on each call through ul. On failure it returns the last stored mailbox size.
        /// </summary>
        public long A()
        {
            long ret = this.ul();
            return ret;
        }
        /// <summary>
        /// UIDL of the current message through uF, which caches it until N selects another message.
        /// </summary>
        public string C()
        {
            string ret = this.uF();
            return ret;
        }
        /// <summary>
        /// Logs in. It connects first when no connection exists, authenticates with the mechanism
        /// chosen by ehk, then loads the message count and mailbox size with STAT.
        /// </summary>
        public override void HI()
        {
            this.q(1);
        }
        /// <summary>
        /// Deletes currentMessage with DELE and refreshes the count and size with STAT.
        /// </summary>
        public void k()
        {
            this.q(4);
        }
        /// <summary>
        /// Sends QUIT when connected. VVc(false) still runs if QUIT fails.
        /// </summary>
        public override void Hb()
        {
            this.q(2);
        }
        /// <summary>
        /// Sends RSET. charset is cleared only after RSET succeeds, because an exception from q
        /// skips the assignment.
        /// </summary>
        public override void HU()
        {
            this.q(5);
            this.charset = "";
        }
        /// <summary>
        /// Runs the base reset under edu and sets receiveMode to 0, which is the exit condition of
        /// the ReceiveResponse loop.
        /// </summary>
        public override void HV()
        {
            bool lockTaken = false;
            Object syncRoot = null;
            Monitor.Enter(syncRoot = edu, ref lockTaken);
            try
            {
                base.HV();
                this.receiveMode = 0;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }
        /// <summary>
        /// Retrieves currentMessage with RETR or TOP, according to bodyLines. With GetMessageSize
        /// on, a[1].H starts at the LIST size, and header parsing in ed subtracts each header line
        /// from it; otherwise it starts at 0.
        /// </summary>
        public void F()
        {
            this.a[1].H = (this.getMessageSize == true)? this.uI() : 0;
            this.q(3);
        }
        /// <summary>
        /// Retrieves headers only. bodyLines is forced to -1 so that the retrieval sends "TOP n 0",
        /// and the old value is restored in finally even when retrieval throws. Tw cannot set -1,
        /// so this is the only path to that command.
        /// </summary>
        public void v()
        {
            int localBodyLines = this.bodyLines;
            this.bodyLines = -1;
            try
            {
                this.q(3);
            }
            finally
            {
                this.bodyLines = localBodyLines;
            }
        }
        /// <summary>
        /// Sends LIST for all messages. ed reports each entry through M(int, int).
        /// </summary>
        public void r()
        {
            this.q(7);
        }
        /// <summary>
        /// Sends UIDL for all messages. ed reports each entry through r(int, string).
        /// </summary>
        public void M()
        {
            this.q(8);
        }
        public string P(string text)
        {
            string ret = TimestampFormatter.L(text);
            return ret;
        }
        /// <summary>
        /// Clearing K stops later retrievals from calling C(0L) at the start of message data,
        /// because both call sites check K.Length first.
        /// </summary>
        public void h(CipherStream val)
        {
            P(val);
            if (base.x != null)
            {
                this.K = "";
            }
        }
        /// <summary>
        /// Sends one raw command as opcode 6. null becomes "", and an empty command sends nothing
        /// but still goes through the busy check and the cleanup in PerformAction. Any reply not
        /// starting with "+" throws; the reply stays in H.
        /// </summary>
        public void G(string val)
        {
            this.rawCommand = (val != null? val : "");
            this.PerformAction(6);
        }
        /// <summary>
        /// Passes the command and CRLF to u, logs the command under category 0 and the reply in H
        /// under category 1, and throws As4Exception 171 with the reply text unless H starts with
        /// "+". A null command skips the outgoing log; ReadGreeting uses it to read and check the
        /// greeting. Continuation replies ("+ ...") pass the check, which the SASL exchanges rely
        /// on.
        /// </summary>
        private void SendCommand(string command)
        {
            if (command != null)
            {
                lock(this.edu)
                {
                    // Masking applies only when Hy() is true. The flag masks a whole SASL token
                    // line, and the prefix rule keeps the verb, so "PASS secret" is logged as
                    // "PASS ******".
                    if (maskNextCommand == true && this.Hy() == true)
                    {
                        this.ep(0, "******");
                    }
                    else if (command.StartsWith("PASS ", StringComparison.Ordinal) == true && this.Hy() == true)
                    {
                        this.ep(0, "PASS ******");
                    }
                    else
                    {
                        this.ep(0, command);
                    }
                    maskNextCommand = false;
                }
            }
            this.u(command, "\r\n");
            lock(this.edu)
            {
                this.ep(1, this.H);
            }
            // Ordinal prefix check, so a "-ERR" reply fails the whole action through the
            // exception.
            if (this.H.StartsWith("+", StringComparison.Ordinal) == false)
            {
                throw new As4Exception(171, "POP protocol error. " + this.H + ".");
            }
        }
        /// <summary>
        /// Copies the subject, from, date, cc, reply-to and to values from the parsed header list
        /// into their fields after a retrieval. Names are matched through HeaderPair.D, and other
        /// headers are ignored. Because the loop runs front to back, a later entry with the same
        /// name replaces an earlier one.
        /// </summary>
        private void ExtractHeaders()
        {
            HeaderPair headerData;
            for (int index = 0; index < this.headers.Count; index++)
            {
                headerData = (HeaderPair)(this.headers[index]);
                if (headerData.D("subject") == true)
                {
                    this.subject = headerData.N();
                }
                else if (headerData.D("from") == true)
                {
                    this.fromHeader = headerData.N();
                }
                else if (headerData.D("date") == true)
                {
                    this.dateHeader = headerData.N();
                }
                else if (headerData.D("cc") == true)
                {
                    this.ccHeader = headerData.N();
                }
                else if (headerData.D("reply-to") == true)
                {
                    this.replyToHeader = headerData.N();
                }
                else if (headerData.D("to") == true)
                {
                    this.toHeader = headerData.N();
                }
            }
        }
        /// <summary>
        /// Clears the cached header fields and the list and starts a new message buffer.
        /// PerformAction calls it under edu before each retrieval, so data from the previous
        /// message does not mix with the new one.
        /// </summary>
        private void ResetHeaders()
        {
            this.lastHeaderName = (
            this.subject =
            this.fromHeader =
            this.dateHeader =
            this.ccHeader =
            this.replyToHeader =
            this.toHeader = "");
            this.headers.Clear();
            this.messageText = new BufferUtils();
        }
        /// <summary>
        /// Holds edu while calling HO repeatedly until ed or HV sets receiveMode back to 0, with
        /// VVX(true) before the loop and VVX(false) after it. Callers set receiveMode first; if it
        /// is already 0, HO is never called.
        /// </summary>
        private void ReceiveResponse()
        {
            lock(this.edu)
            {
                this.VVX(true);
                while (this.receiveMode != 0)
                {
                    this.HO();
                }
            }
            this.VVX(false);
        }
        /// <summary>
        /// Sends STAT and parses the "+OK count size" reply. For "+OK 3 4567", separator is the
        /// space at index 5, the count is read from index 4 up to it ("3") and the size from index
        /// 6 ("4567"). A malformed reply makes int.Parse or long.Parse throw, which fails the
        /// enclosing action.
        /// </summary>
        private void RequestMailboxStat()
        {
            this.SendCommand("STAT");
            int separator = (this.H.IndexOf(' ', 5));
            string messageCountString = StringHelper.Lw(this.H, 4, separator);
            this.messageCount = int.Parse(messageCountString);
            messageCountString = StringHelper.SD(this.H, separator + 1);
            this.mailboxSize = long.Parse(messageCountString);
        }
        /// <summary>
        /// Runs under edu before every action that PerformAction starts. After the base work it
        /// resets J and applies the stored charset, so a charset set through VVU affects the next
        /// action.
        /// </summary>
        internal override void HT()
        {
            base.HT();
            base.J.j();
            base.J.E(this.charset);
        }
        /// <summary>
        /// True while no action is running.
        /// </summary>
        public bool o()
        {
            bool ret = (this.currentAction == 0);
            return ret;
        }
        public void q(int opcode)
        {
            this.PerformAction(opcode);
        }
        /// <summary>
        /// Opcode 0 calls HK directly, with no busy check. Any other opcode is claimed under edu,
        /// rejected with As4Exception 174 while another action runs, executed outside the lock, and
        /// released in a finally block that also runs base cleanup. Opcodes: 1 login, 2 quit, 3
        /// retrieve, 4 delete, 5 reset, 6 raw command, 7 LIST all, 8 UIDL all, 9 STAT, 10 "LIST n",
        /// 11 "UIDL n"; an unlisted opcode is only claimed and released.
        /// </summary>
        private void PerformAction(int opcode)
        {
            switch (opcode)
            {
                case 0:
                {
                    this.HK();
                }
                break;
                default:
                {
                    bool lockTaken = false;
                    Object syncRoot = null;
                    Monitor.Enter(syncRoot = edu, ref lockTaken);
                    try
                    {
                        // The check and the claim share one locked block, so two threads cannot
                        // both start an action.
                        if (this.currentAction != 0)
                        {
                            throw new As4Exception(174, "Busy performing current action.");
                        }
                        HT();
                        this.currentAction = opcode;
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(syncRoot);
                        }
                    }

                    // The command exchange runs without the lock. Code taking edu meanwhile, such
                    // as HV, is blocked only while ReceiveResponse holds it.
                    try
                    {
                        string command;
                        switch(opcode)
                        {
                            case 1:
                            {
                                // An existing connection is reused; otherwise this connects and
                                // reads the greeting, which also records any APOP timestamp.
                                if (this.Hm() == false)
                                {
                                    this.ConnectAndReadGreeting();
                                }
                                // A value outside 0 to 7 sends no authentication, but STAT is
                                // still sent afterwards.
                                switch (this.ehk)
                                {
                                    case 0:
                                    {
                                        // The PASS line is masked in the log by the prefix rule in
                                        // SendCommand.
                                        this.SendCommand("USER " + this.userName);
                                        this.SendCommand("PASS " + this.password);
                                        break;
                                    }
                                    case 1:
                                    {
                                        this.SendCommand("AUTH CRAM-MD5");
                                        // The server challenge is the text after the first space
                                        // of the "+ " continuation reply that SendCommand left in
                                        // H.
                                        string challenge = StringHelper.SD(this.H, this.H.IndexOf(" ", StringComparison.Ordinal) + 1);
                                        byte[] cramResponse = this.k(StringHelper.qL(challenge), this.userName, this.password);
                                        this.SendCommand(StringHelper.qu(cramResponse));
                                        break;
                                    }
                                    case 2:
                                    {
                                        // NTLM takes three steps: announce the mechanism, send a
                                        // token built with an empty challenge, then send a token
                                        // computed from the challenge in the server's continuation
                                        // reply.
                                        this.SendCommand("AUTH NTLM");
                                        this.SendCommand(this.t("NTLM", this.userName, this.password, this.HS(), ""));
                                        this.SendCommand(this.t("NTLM", this.userName, this.password, this.HS(), StringHelper.SD(this.H, this.H.IndexOf(" ", StringComparison.Ordinal) + 1)));
                                        break;
                                    }
                                    case 3:
                                    {
                                        // Fails before sending anything when the greeting had no
                                        // timestamp, because ComputeApopDigest throws.
                                        this.SendCommand("APOP " + this.userName + " " + ComputeApopDigest());
                                        break;
                                    }
                                    case 4:
                                    {
                                        Rcf plainClient = new Rcf();
                                        plainClient.u(1);
                                        // PLAIN sends the credentials built by Rcf on the same
                                        // line as the AUTH command.
                                        this.SendCommand("AUTH PLAIN " + plainClient.pS(this.userName, this.password, this.authorizationIdentity));
                                        break;
                                    }
                                    case 5:
                                    {
                                        // The digest client gets the service string "pop/" plus
                                        // the host from uC, and the challenge from the
                                        // continuation reply. Line breaks are removed from its
                                        // response so it goes out as one command line.
                                        RcK digestClient = new RcK();
                                        digestClient.u(1);
                                        digestClient.t("pop/" + this.uC());
                                        this.SendCommand("AUTH DIGEST-MD5");
                                        digestClient.D(StringHelper.SD(this.H, this.H.IndexOf(" ", StringComparison.Ordinal) + 1));
                                        string digestChallenge = digestClient.pS(this.userName, this.password, this.authorizationIdentity);
                                        digestChallenge = digestChallenge.Replace("\r\n", "");
                                        this.SendCommand(digestChallenge);
                                        // A further "+ " reply is answered with an empty line to
                                        // finish the exchange.
                                        if (this.H.StartsWith("+ ", StringComparison.Ordinal))
                                        {
                                            this.SendCommand("");
                                        }
                                        break;
                                    }
                                    case 6:
                                    {
                                        string kerberosSPN;
                                        // A non-empty HQ() is used as the service name; otherwise
                                        // it is "POP3/" followed by the host from HS().
                                        if ((this.HQ() == null) || (this.HQ().Length == 0))
                                        {
                                            kerberosSPN = "POP3/" + this.HS();
                                        }
                                        else
                                        {
                                            kerberosSPN = this.HQ();
                                        }
                                        this.SendCommand("AUTH GSSAPI");
                                        this.SendCommand(this.t("Kerberos", this.userName, this.password, kerberosSPN, ""));
                                        // The server's continuation data after the first space is
                                        // passed to C with the user name, and the result is sent
                                        // as the final step.
                                        this.SendCommand(this.C(StringHelper.SD(this.H, this.H.IndexOf(" ", StringComparison.Ordinal) + 1), this.userName));
                                        break;
                                    }
                                    case 7:
                                    {
                                        RcT xoauthClient = new RcT();
                                        xoauthClient.u(1);
                                        string authCommand = "AUTH XOAUTH2";
                                        string authToken = xoauthClient.pS(this.userName, this.password, this.authorizationIdentity);
                                        // The one-line form is used only while "AUTH XOAUTH2", the
                                        // token and 2 more characters fit in 255. A 300-character
                                        // token gives 12 + 300 + 2 = 314, so the command goes
                                        // alone, and the token follows, masked in the log, only if
                                        // the server answers "+ ".
                                        if (authCommand.Length + authToken.Length + 2 > 255)
                                        {
                                            this.SendCommand(authCommand);
                                            if (this.H.StartsWith("+ ", StringComparison.Ordinal))
                                            {
                                                maskNextCommand = true;
                                                this.SendCommand(authToken);
                                            }
                                        }
                                        else
                                        {
                                            this.SendCommand(authCommand + " " + authToken);
                                        }
                                        // A "+ " reply after the token carries error details. The
                                        // text after "+ " is trimmed and converted through
                                        // StringHelper.Y and qp, an empty line ends the exchange,
                                        // and login fails with As4Exception 171 that includes the
                                        // text.
                                        if (this.H.StartsWith("+ ", StringComparison.Ordinal))
                                        {
                                            string errorText = StringHelper.SD(this.H, 2);
                                            errorText = errorText.Trim();
                                            errorText = StringHelper.qp(StringHelper.Y(errorText));
                                            this.SendCommand("");
                                            throw new As4Exception(171, "POP protocol error.  Invalid SASL XOAUTH2 credentials. " + errorText + ".");
                                        }
                                        break;
                                    }
                                }
                                // STAT runs after every mechanism, so the count and size reflect
                                // the logged-in mailbox.
                                this.RequestMailboxStat();
                            }
                            break;
                            case 2:
                            {
                                // QUIT is sent only when connected. VVc(false) sits in finally, so
                                // it runs even when QUIT throws or gets an error reply.
                                if (this.Hm() == true)
                                {
                                    try
                                    {
                                        lock(this.edu)
                                        {
                                            this.ep(2, "Forcing disconnection from POP server.");
                                        }
                                        this.SendCommand("QUIT");
                                    }
                                    finally
                                    {
                                        this.VVc(false);
                                    }
                                }
                            }
                            break;
                            case 5:
                            {
                                this.SendCommand("RSET");
                            }
                            break;
                            case 4:
                            {
                                this.SendCommand("DELE " + this.currentMessage);
                                // STAT after DELE refreshes the count and size; an error reply to
                                // DELE throws before STAT is sent.
                                this.RequestMailboxStat();
                            }
                            break;
                            case 3:
                            {
                                // Recipients are cleared before anything is sent. ResetHeaders
                                // runs and the command is chosen under edu.
                                this.recipients.Clear();
                                lock(this.edu)
                                {
                                    this.ResetHeaders();
                                    // For currentMessage 5: bodyLines -1 gives "TOP 5 0", 0 gives
                                    // "RETR 5", and 10 gives "TOP 5 10".
                                    switch (this.bodyLines)
                                    {
                                        case -1:
                                        {
                                            command = "TOP " + this.currentMessage + " 0";
                                            break;
                                        }
                                        case 0:
                                        {
                                            command = "RETR " + this.currentMessage;
                                            break;
                                        }
                                        default:
                                        {
                                            command = "TOP " + this.currentMessage + " " + this.bodyLines;
                                            break;
                                        }
                                    }
                                }
                                this.SendCommand(command);
                                // Set only after SendCommand has accepted the status reply, so
                                // header parsing starts with the lines that follow it.
                                this.receiveMode = 1;
                                this.bytesReceived = 0;

                                // When headers are included, C(0L) and the start event Vn(1) fire
                                // before the header lines. Errors from C are reported through VVO
                                // and VVp and do not abort the retrieval. Without headers,
                                // BeginMessageBody does this at the body.
                                if (this.includeHeaders)
                                {
                                    if (this.K.Length != 0)
                                    {
                                        try
                                        {
                                            this.C(0L);
                                        }
                                        catch (As4Exception e)
                                        {
                                            this.VVO(e);
                                            this.VVp(e);
                                        }
                                    }
                                    this.Vn(1);
                                }

                                this.ReceiveResponse();
                                // Runs after the receive loop ends, so the header fields come from
                                // the complete header list.
                                this.ExtractHeaders();
                            }
                            break;
                            case 7:
                            {
                                this.SendCommand("LIST");
                                // Each LIST line is reported through M(int, int). The loop ends at
                                // the first line ed cannot parse as a number and a size.
                                this.receiveMode = 3;
                                this.ReceiveResponse();
                            }
                            break;
                            case 8:
                            {
                                this.SendCommand("UIDL");
                                // Same pattern as LIST, in mode 4, with each entry reported
                                // through r(int, string).
                                this.receiveMode = 4;
                                this.ReceiveResponse();
                            }
                            break;
                            case 9:
                            {
                                this.RequestMailboxStat();
                            }
                            break;
                            case 10:
                            {
                                // Single-line reply; uI parses the size from H after this returns.
                                this.SendCommand("LIST " + this.currentMessage);
                            }
                            break;
                            case 11:
                            {
                                // Single-line reply; uF parses the UIDL from H after this returns.
                                this.SendCommand("UIDL " + this.currentMessage);
                            }
                            break;
                            case 6:
                            {
                                // An empty raw command sends nothing and leaves H unchanged.
                                if (this.rawCommand.Length > 0)
                                {
                                    this.SendCommand(this.rawCommand);
                                }
                            }
                            break;
                        }
                    }
                    finally
                    {
                        // Cleanup takes edu again. When base.n reports 201, r(false, true) runs
                        // with As4Exception ignored, then base.Y() runs. currentAction is reset
                        // and XH called in an inner finally, so the instance leaves the busy state
                        // even if that cleanup throws.
                        bool releaseTaken = false;
                        try
                        {
                            Monitor.Enter(syncRoot = edu, ref releaseTaken);
                            try
                            {
                                if (base.n != null)
                                {
                                    if (base.n.N() == 201)
                                    {
                                        try
                                        {
                                            r(false, true);
                                        }
                                        catch (As4Exception)
                                        {
                                        }
                                    }
                                    base.Y();
                                }
                            }
                            finally
                            {
                                this.currentAction = 0;
                                this.XH();
                            }
                        }
                        finally
                        {
                            if (releaseTaken)
                            {
                                Monitor.Exit(syncRoot);
                            }
                        }
                    }
                }
                break;
            }
        }
        internal override void He()
        {
            this.ego = 3;
        }
        /// <summary>
        /// Resets the count, size and APOP timestamp, connects through ZO and selects message 1 via
        /// N, which also clears per-message caches. The order follows iR(): 2, or 0 on port 110,
        /// reads the greeting in plain text, sends STLS, then calls Nt. 1, or 0 on another port,
        /// calls Nt before reading the greeting. Any other value reads the greeting with no Nt
        /// call.
        /// </summary>
        private void ConnectAndReadGreeting()
        {
            this.messageCount = 0;
            this.mailboxSize = 0;

            this.apopTimestamp = null;

            this.ep(2, "Connecting to mail server.");
            this.ZO();

            this.N(1);

            bool greetingRead = false;
            int security = this.iR();
            if (security == 2 || (security == 0 && this.NU() == 110))
            {
                this.ReadGreeting();
                // Marks the greeting as read so it is not read a second time after the STLS
                // exchange.
                greetingRead = true;
                this.SendCommand("STLS");
                this.Nt();
            }
            else if (security == 0 || security == 1)
            {
                this.Nt();
            }
            if (greetingRead == false)
            {
                this.ReadGreeting();
            }
        }
        private void ReadGreeting()
        {
            // A null command only reads the greeting and throws As4Exception 171 if it does not
            // start with "+".
            this.SendCommand(null);
            // The APOP timestamp runs from the first "<" in the greeting to the following ">", or to
            // the end if there is none. null means none was offered.
            int openBracket = this.H.IndexOf("<", StringComparison.Ordinal);
            // The search for ">" starts at the "<", so an earlier ">" is ignored: "+OK hi <abc> x"
            // gives "<abc>".
            int closeBracket = openBracket > -1 ? this.H.IndexOf(">", openBracket, StringComparison.Ordinal) : -1;
            if (openBracket > -1) { this.apopTimestamp = StringHelper.SD(this.H, openBracket); }
            if (closeBracket > -1)
            {
                this.apopTimestamp = this.H.Substring(openBracket, closeBracket - openBracket + 1);
            }
        }
        /// <summary>
        /// Passes the timestamp followed by the password through StringHelper.h, first with 6 and
        /// then with 8, and returns the result. Throws As4Exception 10000 when the greeting offered
        /// no timestamp.
        /// </summary>
        private string ComputeApopDigest()
        {
            string str;
            if (this.apopTimestamp == null)
            {
                throw new As4Exception(10000, "APOP timestamp not found.");
            }
            str = (StringHelper.h(8, StringHelper.h(6, this.apopTimestamp + this.password)));
            return str;
        }
        /// <summary>
        /// Applies to header lines parsed after the change, both to value decoding in ed and to
        /// encoded-word joining in Y.
        /// </summary>
        public void D(bool val)
        {
            this.autoDecodeHeaders = val;
        }
        public bool ue()
        {
            bool ret = this.autoDecodeHeaders;
            return ret;
        }
        /// <summary>
        /// Returns the live recipient list, which each retrieval clears and fills from To and Cc
        /// lines, with kind 0 for To and 1 for Cc.
        /// </summary>
        public AssertionList uA()
        {
            AssertionList ret = this.recipients;
            return ret;
        }
        public string uC()
        {
            string ret = this.HS();
            return ret;
        }
        public void C(string val)
        {
            this.VVa(val);
        }
        public int uH()
        {
            int ret = this.NU();
            return ret;
        }
        public void A(int val)
        {
            this.uk(val);
        }
        public string uk()
        {
            string ret = this.userName;
            return ret;
        }
        /// <summary>
        /// null is stored as "" so that login commands never contain "null".
        /// </summary>
        public void s(string val)
        {
            this.userName = (val != null? val : "");
        }
        public string uw()
        {
            string ret = this.password;
            return ret;
        }
        /// <summary>
        /// null is stored as "", like the user name.
        /// </summary>
        public void r(string val)
        {
            this.password = (val != null? val : "");
        }
        /// <summary>
        /// Returns "" when not connected. Otherwise the UIDL of currentMessage is fetched once with
        /// "UIDL n" and cached until N selects another message: in "+OK 2 abc" the space searched
        /// from index 4 is at index 5, giving "abc". Any failure, including a busy instance, is
        /// reported to VVp and returns "" without caching, so the next call tries again.
        /// </summary>
        public string uF()
        {
            if (this.Hm() == false)
            {
                return "";
            }
            if (this.lastUidl == null)
            {
                try
                {
                    this.PerformAction(11);
                    this.lastUidl = StringHelper.SD(this.H, this.H.IndexOf(' ', 4) + 1);
                }
                catch(System.Exception e)
                {
                    this.VVp(new As4Exception(e));
                    return "";
                }
            }
            return this.lastUidl;
        }
        public int uv()
        {
            int ret = this.messageCount;
            return ret;
        }
        /// <summary>
        /// Sends STAT on every call. Failures go to VVp, and the last stored size is returned,
        /// which is 0 before any successful STAT on the current connection.
        /// </summary>
        public long ul()
        {
            try
            {
                this.PerformAction(9);
            }
            catch(System.Exception e)
            {
                this.VVp(new As4Exception(e));
            }
            long ret = this.mailboxSize;
            return ret;
        }
        public int uy()
        {
            int ret = this.currentMessage;
            return ret;
        }
        /// <summary>
        /// Selects message val, clamping anything below 1 to 1, so N(0) selects 1. Under edu it
        /// clears the cached headers, text, size and UIDL, so uI and uF query the server again for
        /// the new message.
        /// </summary>
        public void N(int val)
        {
            lock(this.edu)
            {
                this.currentMessage = (val < 1)? 1 : val;
                this.headers.Clear();
                this.messageText = null;
                this.messageSize = 0;
                this.lastUidl = null;
            }
        }
        /// <summary>
        /// Returns 0 when not connected. A cached 0 counts as unknown, so "LIST n" is sent and the
        /// text after the space found from index 4 is parsed: "+OK 2 1200" gives 1200. A message
        /// whose size really is 0 is queried again on every call; failures go to VVp and leave 0.
        /// </summary>
        public int uI()
        {
            if (this.Hm() == false)
            {
                return 0;
            }
            if (this.messageSize == 0)
            {
                try
                {
                    this.PerformAction(10);

                    this.messageSize = int.Parse(StringHelper.SD(this.H, this.H.IndexOf(' ', 4) + 1));
                }
                catch(System.Exception e)
                {
                    this.VVp(new As4Exception(e));
                }
            }
            return this.messageSize;
        }
        public int ur()
        {
            int ret = this.bodyLines;
            return ret;
        }
        /// <summary>
        /// Negative or zero counts become 0, which selects RETR; positive values select TOP with
        /// that many body lines.
        /// </summary>
        public void Tw(int val)
        {
            this.bodyLines = (val > 0)? val : 0;
        }
        public bool uM()
        {
            bool ret = this.includeHeaders;
            return ret;
        }
        /// <summary>
        /// Decides whether header lines are passed to F and stored in the message text, and whether
        /// C(0L) and the start event happen before the headers or at the body.
        /// </summary>
        public void TT(bool val)
        {
            this.includeHeaders = val;
        }
        /// <summary>
        /// Returns the same list object that retrievals clear and refill, not a copy. The lock
        /// guards only the field read.
        /// </summary>
        public AssertionList uG()
        {
            bool lockTaken = false;
            AssertionList ret;
            Object syncRoot = null;
            Monitor.Enter(syncRoot = edu, ref lockTaken);
            try
            {
                ret = this.headers;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(syncRoot);
                }
            }
            return ret;
        }
        /// <summary>
        /// Returns "" when there is no buffer. Otherwise it returns C() of the buffer, falling back
        /// to B() when C() throws As4Exception.
        /// </summary>
        public string ux()
        {
            Object syncRoot = null;
            bool lockTaken = false;
            Monitor.Enter(syncRoot = edu, ref lockTaken);
            try
            {
                if (this.messageText == null)
                {
                    return "";
                }
                try
                {
                    return this.messageText.C();
                }
                catch(As4Exception)
                {
                    return this.messageText.B();
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }
        /// <summary>
        /// Rebuilds the header block as "Name: value\r\n" per entry, so Subject with "Hi" gives
        /// "Subject: Hi\r\n"; an entry with an empty name gives " value\r\n". It reads the list
        /// without taking edu.
        /// </summary>
        public string ud()
        {
            string result = "";
            for (int index = 0; index < this.headers.Count; index++)
            {
                if (((HeaderPair)(this.headers[index])).i().Length > 0)
                {
                    result += ((HeaderPair)(this.headers[index])).i() + ":";
                }
                result += " " + ((HeaderPair)(this.headers[index])).N() + "\r\n";
            }
            string ret = result;
            return ret;
        }
        public void Tl(string headers)
        {
            Base64Helper.j(this.headers, headers);
        }
        /// <summary>
        /// Creates the buffer when N or the constructor left it null, then appends val.
        /// </summary>
        internal void TP(byte[] val)
        {
            if (this.messageText == null)
            {
                this.messageText = new BufferUtils();
            }
            this.messageText.F(val);
        }
        /// <summary>
        /// Returns EmptyArrays.edg when no buffer exists.
        /// </summary>
        public byte[] ub()
        {
            byte[] ret = (this.messageText == null)? EmptyArrays.edg : this.messageText.u();
            return ret;
        }
        /// <summary>
        /// Value from the last retrieval, set by ExtractHeaders and cleared when the next retrieval
        /// starts; the From, Date, Cc, Reply-To and To getters below work the same way.
        /// </summary>
        public string un()
        {
            string ret = this.subject;
            return ret;
        }
        public string uQ()
        {
            string ret = this.fromHeader;
            return ret;
        }
        public string us()
        {
            string ret = this.dateHeader;
            return ret;
        }
        public string up()
        {
            string ret = this.ccHeader;
            return ret;
        }
        public string uj()
        {
            string ret = this.replyToHeader;
            return ret;
        }
        public string uo()
        {
            string ret = this.toHeader;
            return ret;
        }
        /// <summary>
        /// Forwards to the event sink; detail is not passed on.
        /// </summary>
        public override void dS(string category, int CodeValue, string CodeName, string detail)
        {
            if (this.events != null)
            {
                this.events.l(category, CodeValue, CodeName);
            }
        }
        /// <summary>
        /// Status 0 logs "Connected."; any other status reports As4Exception 172 through VVp and
        /// drops the message text.
        /// </summary>
        public override void eK(int val, string message)
        {
            if (val == 0)
            {
                this.ep(2, "Connected.");
            }
            else
            {
                this.VVp(new As4Exception(172, "Error communicating with server."));
            }
        }
        /// <summary>
        /// Same as eK for the disconnect notification.
        /// </summary>
        public override void eU(int val, string message)
        {
            if (val == 0)
            {
                this.ep(2, "Disconnected.");
            }
            else
            {
                this.VVp(new As4Exception(172, "Error communicating with server."));
            }
        }
        /// <summary>
        /// Switches ed into body mode at the blank line after the headers, or at an early ".".
        /// C(0L) runs here only when headers are not included; otherwise PerformAction ran it
        /// before the headers. Vn(1) fires here in both cases, so with headers included the start
        /// event fires twice. The header continuation state is reset, and atLineStart is set so the
        /// first body line is checked for a leading ".".
        /// </summary>
        private void BeginMessageBody()
        {
            if (this.includeHeaders == false)
            {
                if (this.K.Length != 0)
                {
                    try
                    {
                        this.C(0L);
                    }
                    catch (As4Exception e)
                    {
                        this.VVO(e);
                        this.VVp(e);
                    }
                }
            }

            this.atLineStart = true;
            this.receiveMode = 2;
            this.Vn(1);

            this.lastHeaderIndex = -1;
            this.lastEncodedValue = "";
        }
        public override void ed(byte[] send_data, bool isFinal)
        {
            As4Exception error;

            // A lone "." in header mode means the message ended without a blank line. Switching to
            // body mode first lets case 2 treat the same line as the terminator.
            if ((this.receiveMode == 1) && (isFinal == true) &&
                (send_data.Length == 1) && (send_data[0] == '.'))
            {
                this.BeginMessageBody();
            }
            switch (this.receiveMode)
            {
                case 0:
                {
                    base.ed(send_data, isFinal);
                }
                break;
                case 1:
                {
                    // Message headers.
                    if (this.includeHeaders == true)
                    {
                        try
                        {
                            // EmptyArrays.edi is passed with a completed line and edg with a
                            // partial one; the message buffer gets the same suffix.
                            this.F(send_data, (isFinal == true)? EmptyArrays.edi : EmptyArrays.edg);
                        }
                        catch (As4Exception ex)
                        {
                            error = (ex);
                            this.VVO(error);
                            this.VVp(error);
                        }

                        if (this.messageText != null && this.populateMessageText == true)
                        {
                            this.messageText.q(send_data).P((isFinal == true)? EmptyArrays.edi : EmptyArrays.edg);
                        }
                    }
                    if (isFinal == true)
                    {
                        // The blank line ends the headers. Its line-ending length, tY().Length, is
                        // subtracted from a[1].H when that does not go below 0.
                        if (send_data.Length == 0)
                        {
                            if (this.a[1].H >= this.tY().Length)
                            {
                                this.a[1].H -= this.tY().Length;
                            }
                            this.BeginMessageBody();
                        }
                        else
                        {
                            // With a[1].H at 1000, a 20-byte header line and tY() of length 2, it
                            // becomes 978. When the subtraction would go negative, the value is
                            // left unchanged.
                            if (this.a[1].H >= send_data.Length + this.tY().Length)
                            {
                                this.a[1].H -= send_data.Length + this.tY().Length;
                            }

                            string datas = StringHelper.qp(send_data);
                            string headerName = Base64Helper.t(datas);
                            string headerValue = Base64Helper.k(datas);
                            // bfString keeps the undecoded value, which Y uses to detect adjacent
                            // encoded words.
                            string bfString = headerValue;

                            if (this.autoDecodeHeaders == true)
                            {
                                headerValue = base.J.o(headerValue);
                            }

                            this.Y(headerName, headerValue, bfString);

                            // A new To or Cc line is added to recipients. A continuation line
                            // parses the whole accumulated value of the last stored header again
                            // if that header is To or Cc, since Y has already appended the line to
                            // it.
                            if (headerName.Length > 0)
                            {
                                if (StringHelper.St(headerName, "TO")) { RnR.D(this.recipients, headerValue, 0); }
                                else if (StringHelper.St(headerName, "CC")) { RnR.D(this.recipients, headerValue, 1); }
                            }
                            else if (headerValue.Length > 0 && this.lastHeaderIndex > -1)
                            {
                                try
                                {
                                    HeaderPair header = (HeaderPair)(this.headers[this.lastHeaderIndex]);
                                    if (StringHelper.St("TO", header.i())) { RnR.D(this.recipients, header.N(), 0); }
                                    else if (StringHelper.St("CC", header.i())) { RnR.D(this.recipients, header.N(), 1); }
                                }
                                catch (As4Exception ex)
                                {
                                    error = (ex);
                                    this.VVO(error);
                                    this.VVp(error);
                                }
                            }

                            // The name is kept across continuation lines, so every line of a
                            // Content-Type header reaches J.j and refreshes the buffer from J.v().
                            if (headerName.Length > 0) { this.lastHeaderName = headerName; }

                            if (StringHelper.St(this.lastHeaderName, "Content-Type"))
                            {
                                base.J.j(headerValue);
                                if (this.messageText != null)
                                {
                                    this.messageText.v(base.J.v());
                                }
                            }
                        }
                    }
                }
                break;
                case 2:
                {
                    // Message body.
                    int count = send_data.Length;
                    // A dot counts only at the start of a line, because atLineStart is false while
                    // a line arrives in several pieces.
                    if (this.atLineStart == true && count > 0 && send_data[0] == '.')
                    {
                        count--;

                        // A lone "." ends the message unless allowTerminationOctetInBody is on and
                        // eem.wj() is true. In that case D and the end event Vp(1) run,
                        // receiveMode 0 ends the ReceiveResponse loop, DictionaryHelper.i(edu) is
                        // called, and the line is not forwarded.
                        if (count == 0 && !(this.allowTerminationOctetInBody == true && eem.wj()))
                        {
                            this.D();
                            this.Vp(1);
                            this.receiveMode = 0;
                            DictionaryHelper.i(this.edu);
                            break;
                        }
                        else if (!(this.allowTerminationOctetInBody == true && count <= 0))
                        {
                            byte[] old = send_data;
                            send_data = new byte[count];
                            ArrayCopier.u(old, 1, send_data, 0, count);
                        }
                    }
                    this.atLineStart = isFinal;
                    // A final line "..abc" adds 4 + 2 = 6: the unstuffed length plus the line
                    // ending.
                    this.bytesReceived += count;
                    if (isFinal == true)
                    {
                        this.bytesReceived += 2;
                    }
                    try
                    {
                        // F and the buffer get the unstuffed data as received. Only the copy
                        // passed to the progress event is converted through J, and only when J.v()
                        // is non-empty.
                        this.F(send_data, (isFinal == true)? EmptyArrays.edi : EmptyArrays.edg);
                    }
                    catch (As4Exception ex)
                    {
                        error = (ex);
                        this.VVO(error);
                        this.VVp(error);
                    }
                    if (this.messageText != null && this.populateMessageText == true)
                    {
                        this.messageText.q(send_data).P((isFinal == true)? EmptyArrays.edi : EmptyArrays.edg);
                    }

                    if (base.J.v().Length > 0)
                    {
                        send_data = StringHelper.qL(base.J.L(send_data));
                    }

                    this.j(1, this.bytesReceived, send_data, isFinal);
                }
                break;
                case 3:
                {
                    // LIST response lines.
                    string tempBuffer = base.J.L(send_data);
                    int separator = tempBuffer.IndexOf(' ');
                    try
                    {
                        int messageNumber = int.Parse(StringHelper.Lw(tempBuffer, 0, separator));
                        int size = int.Parse(StringHelper.SD(tempBuffer, separator + 1));
                        this.M(messageNumber, size);
                    }
                    catch(System.Exception)
                    {
                        // This catch is the only place where ed leaves mode 3, so the loop ends at
                        // the first line that does not parse.
                        this.receiveMode = 0;
                    }
                }
                break;
                case 4:
                {
                    // UIDL response lines.
                    string tempBuffer = base.J.L(send_data);
                    int separator = tempBuffer.IndexOf(' ');
                    try
                    {
                        int messageNumber = int.Parse(StringHelper.Lw(tempBuffer, 0, separator));
                        string uidlString = StringHelper.SD(tempBuffer, separator + 1);
                        r(messageNumber, uidlString);
                    }
                    catch(System.Exception)
                    {
                        this.receiveMode = 0;
                    }
                }
                break;
            }
        }
        /// <summary>
        /// The forwarding methods from here on do nothing when no event sink was supplied.
        /// </summary>
        public override void Vn(int code)
        {
            if (this.events != null)
            {
                this.events.KZ(code);
            }
        }
        /// <summary>
        /// Progress event; a[CodeValue].N(bytesTransferred) is passed as the third argument.
        /// </summary>
        public void j(int CodeValue, long bytesTransferred, byte[] send_data, bool isFinal)
        {
            if (this.events != null)
            {
                this.events.y(CodeValue, bytesTransferred, this.a[CodeValue].N(bytesTransferred), send_data, isFinal);
            }
        }
        /// <summary>
        /// Same progress event as j, always with isFinal false.
        /// </summary>
        public override void Um(int CodeValue, long bytesTransferred, byte[] send_data)
        {
            if (this.events != null)
            {
                this.events.y(CodeValue, bytesTransferred, this.a[CodeValue].N(bytesTransferred), send_data, false);
            }
        }
        public override void Vp(int code)
        {
            if (this.events != null)
            {
                this.events.dT(code);
            }
        }
        public override void l(int Category, string CodeValue)
        {
            if (this.events != null)
            {
                this.events.X(Category, CodeValue);
            }
        }
        /// <summary>
        /// Reports a LIST entry through Q with an empty UIDL.
        /// </summary>
        public virtual void M(int CodeValue, int size)
        {
            if (this.events != null)
            {
                this.events.Q(CodeValue, "", size);
            }
        }
        /// <summary>
        /// Reports a UIDL entry through Q with size 0.
        /// </summary>
        public virtual void r(int CodeValue, string uidl)
        {
            if (this.events != null)
            {
                this.events.Q(CodeValue, uidl, 0);
            }
        }
        public override void ep(int category, string CodeValue)
        {
            if (this.events != null)
            {
                this.events.c(category, CodeValue);
            }
        }
        /// <summary>
        /// Stores one header line. A line with an empty name extends the header returned by
        /// CollectionHelper.G, but only while there is no limit, or the last header was stored and
        /// the count is within maxHeaders. With maxHeaders 2, a third header sets lastHeaderIndex
        /// to -1, so it and its continuations are dropped. The event a fires for every line,
        /// dropped ones included.
        /// </summary>
        public virtual void Y(string headerName, string headerValue, string encodedValue)
        {
            if (headerName.Length == 0 &&
                (this.maxHeaders == -1 ||
                 (this.headers.Count <= this.maxHeaders && this.lastHeaderIndex == this.headers.Count - 1)))
            {
                HeaderPair header = (HeaderPair)CollectionHelper.G(this.headers);
                encodedValue = encodedValue.Trim();
                // With decoding on, a line whose raw value starts with "=?" that follows a raw
                // value ending in "?=" is appended to the header's value directly, with nothing
                // between them.
                if (this.autoDecodeHeaders == true && this.lastEncodedValue.EndsWith("?=", StringComparison.Ordinal) &&
                    encodedValue.StartsWith("=?", StringComparison.Ordinal))
                {
                    header.N(header.N() + headerValue);
                }
                else
                {
                    header.t(headerValue);
                }
            }
            else if (this.maxHeaders == -1 || this.headers.Count < this.maxHeaders)
            {
                this.headers.Add(new HeaderPair(headerName, headerValue));
                this.lastHeaderIndex = this.headers.Count - 1;
            }
            else
            {
                this.lastHeaderIndex = -1;
            }
            this.lastEncodedValue = encodedValue;
            if (this.events != null)
            {
                this.events.a(headerName, headerValue);
            }
        }
    }
}
