/*
 * Runs a POP3 mail session and turns the server's replies into calls on an optional IRecordWriter
 * sink. Public calls such as Login, Disconnect, Reset and StartAction go through PerformAction,
 * which allows one action at a time and sends POP3 commands through ExecuteCommand. Multi-line
 * replies are not read inline. PerformAction sets readState, and OnDataArrived then routes each
 * incoming line by that state: header parsing, body unstuffing and output, or LIST/UIDL parsing.
 * WaitForCompletion holds the shared lock on P until the handler puts readState back to command
 * mode. Header lines gathered during a read are copied into the subject, sender and similar fields
 * by ParseMessageHeaders once the read is over.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security.Authentication;

using DataProvider;
namespace DataProvider {
    /// <summary>
    /// This class provides mechanisms for using POP3 for receiving e-mail.
    /// </summary>
    internal class Pop3Client : TransferSession3 {
        /// <summary>
        /// Action codes passed to StartAction. Only actionRefresh skips the busy check and the
        /// cleanup in PerformAction; every other code runs inside them.
        /// </summary>
        private const int actionRefresh = 0;
        private const int actionLogon = 1;
        private const int actionDisconnect = 2;
        private const int actionReadMessage = 3;
        private const int actionDelete = 4;
        private const int actionReset = 5;
        private const int actionSendCommand = 6;
        private const int actionReadMessageHeaders = 7;
        private const int actionReadMessageUniqueIds = 8;
        private const int actionReadFolderStatus = 9;
        private const int actionReadMessageHeadersSubset = 10;
        private const int actionReadMessageUniqueIdsSubset = 11;

        /// <summary>
        /// Values of readState that OnDataArrived switches on. WaitForCompletion returns only once
        /// the handler has put readState back to binaryStateCmd.
        /// </summary>
        private const int binaryStateCmd = 0;
        private const int binaryStateRead = 1;
        private const int binaryStateData = 2;
        private const int binaryStateListHeaders = 3;
        private const int binaryStateListUniqueIds = 4;

        /// <summary>
        /// Matched against ResultCode by the logon switch in PerformAction. A value outside these
        /// cases sends no credentials, and logon goes straight to STAT.
        /// </summary>
        private const int authNone = 0;
        private const int authCramMD5 = 1;
        private const int authWindowsNTLM = 2;
        private const int authAPOP = 3;
        private const int authPlain = 4;
        private const int authDigestMD5 = 5;
        private const int authWindows = 6;
        private const int authOAuth2 = 7;

        /// <summary>
        /// Running byte count of the message body that is passed to NotifyData: unstuffed line
        /// bytes plus 2 for each completed line.
        /// </summary>
        private long count;
        /// <summary>
        /// Set to null at each connect and filled by ReadGreeting only when the banner contains
        /// '&lt;'. GetApopDigest throws while it is null.
        /// </summary>
        private string apopTimestamp = "";
        private int currentAction = 0;
        private int readState = 0;
        private int totalMessages = 0;
        private long totalSize = 0L;
        /// <summary>
        /// At least 1, because SelectMessage clamps it. Used in the RETR, TOP, DELE, LIST n and
        /// UIDL n commands.
        /// </summary>
        private int messageNumber = 1;
        /// <summary>
        /// -1 selects "TOP n 0", 0 selects RETR, and a positive value selects "TOP n limit".
        /// </summary>
        private int lineLimit = 0;
        private bool includeHeaders = false;
        private string commandText = "";
        private string userName = "";
        private string password = "";
        private string authorizationIdentity = "";
        private bool autoDecodeHeaders = true;
        private string lastHeaderName = "";
        private ItemList headers = new ItemList();
        /// <summary>
        /// Set to null by SelectMessage and to a fresh buffer by ClearMessage. Header and body
        /// lines are copied into it only while it is non-null and populateMessageText is true.
        /// </summary>
        private ByteBuffer messageBuffer = null;
        private int currentReadLineLength = 0;
        private string wantedBoundary = null;
        /// <summary>
        /// True when the next data chunk begins a line. Only then does a leading '.' get unstuffed
        /// or end the message.
        /// </summary>
        private bool atLineStart = false;
        private bool getMessageSize = false;
        /// <summary>
        /// -1 means no limit on stored headers. Otherwise AddHeader stores at most this many named
        /// headers.
        /// </summary>
        private int maxHeaders = -1;
        private ItemList recipients = new ItemList();
        /// <summary>
        /// Index of the header that the next nameless continuation line may join, or -1 when the
        /// last named header was dropped or a new message body has begun.
        /// </summary>
        private int lastHeaderIndex = -1;
        /// <summary>
        /// Raw, untrimmed or trimmed, value of the previous header line. AddHeader uses it to check
        /// whether that line ended in an encoded word.
        /// </summary>
        private string lastValue = "";
        private string subject = "";
        private string sender = "";
        private string date = "";
        private string ccList = "";
        private string replyTo = "";
        private string toList = "";
        private string charset = "";
        private bool allowTerminationOctet = false;
        private IRecordWriter eventSink = null;
        private bool populateMessageText = true;
        /// <summary>
        /// One-shot flag. The next logged command is shown as asterisks, and ExecuteCommand clears
        /// it right after.
        /// </summary>
        private bool maskNextCommand = false;

        public Pop3Client(object _externalConn, object _externalTrans) : base(_externalConn, _externalTrans) {

            // The event sink is taken from the connection argument only when that argument
            // implements IRecordWriter. Otherwise every notification method below does nothing.
            if (_externalConn is IRecordWriter) {
                this.eventSink = (IRecordWriter)_externalConn;
            }

            vt(ByteConstants.p);

            try {
                // An ArchiveException from this call is swallowed, so construction always goes on
                // to set ExpectedResult.
                vf(110);
            } catch (ArchiveException) {
            }

            this.ExpectedResult = 110;
        }

        public override void SetEventSink(object externalConn) {
            if (externalConn is IRecordWriter) {
                this.eventSink = (IRecordWriter)externalConn;
            }

            base.SetEventSink(externalConn);
        }

        /// <summary>
        /// Code 6 is the same value as authWindows in the logon switch. For it, elp is also set
        /// before the base class stores the code.
        /// </summary>
        public override void SetResultCode(int code) {
            if (code == 6) {
                elp = true;
            }

            base.SetResultCode(code);
        }

        /// <summary>
        /// Each handled key works both ways. A bare key returns the current value as text; a key
        /// with a value stores it and returns "". For example, a bare "MaxHeaders" on a new client
        /// returns "-1".
        /// </summary>
        protected internal override string GetOption(ConfigEntry e) {
            if (e.KeyIs("MaxHeaders")) {
                if (e.IsBareKey()) {
                    return Convert.ToString(this.maxHeaders);
                }
                this.maxHeaders = e.GetInt();
            } else {
                if (e.KeyIs("IncludeHeaders")) {
                    if (e.IsBareKey()) {
                        return Convert.ToString(this.includeHeaders);
                    }
                    this.includeHeaders = e.GetBoolean();
                } else {
                    if (e.KeyIs("GetMessageSize")) {
                        if (e.IsBareKey()) {
                            return Convert.ToString(this.getMessageSize);
                        }
                        this.getMessageSize = e.GetBoolean();
                    } else {
                        if (e.KeyIs("AuthorizationIdentity")) {
                            if (e.IsBareKey()) {
                                return this.authorizationIdentity ?? "";
                            }
                            this.authorizationIdentity = e.GetValue();
                        } else {
                            if (e.KeyIs("AutoDecodeHeaders")) {
                                if (e.IsBareKey()) {
                                    return Convert.ToString(GetAutoDecodeHeaders());
                                }
                                SetAutoDecodeHeaders(e.GetBoolean());
                            } else {
                                if (e.KeyIs("PopulateMessageText")) {
                                    if (e.IsBareKey()) {
                                        return Convert.ToString(this.populateMessageText);
                                    }
                                    this.populateMessageText = e.GetBoolean();
                                } else {
                                    // The raw charset is kept locally for ResetState and is still
                                    // forwarded, so the base class handles the same option.
                                    if (e.KeyIs("charset") || e.KeyIs("encoding")) {
                                        if (!e.IsBareKey()) {
                                            this.charset = e.GetRawValue();
                                        }
                                        return base.GetOption(e);
                                    }
                                    if (e.KeyIs("AllowTerminationOctetInBody")) {
                                        if (e.IsBareKey()) {
                                            return Convert.ToString(this.allowTerminationOctet);
                                        }
                                        this.allowTerminationOctet = e.GetBoolean();
                                    } else {
                                        return base.GetOption(e);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Logs in to the server. </summary>
        /// <exception cref="ArchiveException">  if there is an error </exception>
        public override void Login() {
            StartAction(actionLogon);
        }

        /// <summary>
        /// Disconnects from the server.
        /// </summary>
        /// <exception cref="ArchiveException">  if there is an error </exception>
        public override void Disconnect() {
            StartAction(actionDisconnect);
        }

        /// <summary>
        /// Resets the current message/recipient/attachment. </summary>
        /// <exception cref="ArchiveException">  if there is an error </exception>
        public override void Reset() {
            // Cleared after RSET has succeeded. If StartAction throws, the stored charset is left
            // as it was.
            StartAction(actionReset);
            charset = "";
        }

        /// <summary>
        /// Returns the read state to command mode under the same lock that WaitForCompletion holds.
        /// </summary>
        public override void ResetState2() {
            lock (((ByteConstants)this).P) {
                base.ResetState2();
                readState = binaryStateCmd;
            }
        }

        /// <summary>
        /// A null command logs nothing before SendCommand. In every case the reply must start with
        /// '+', which covers both "+OK" and a "+ " continuation; any other reply raises error 171
        /// with the server text.
        /// </summary>
        private void ExecuteCommand(string command) {
            if (command != null) {
                lock (((ByteConstants)this).P) {
                    // Credentials never reach the status event in clear text. Either the whole
                    // line is masked by the one-shot flag, or MaskCredentials hides the secret
                    // part.
                    OnStatus(0, maskNextCommand ? "********" : MaskCredentials(command));
                    maskNextCommand = false;
                }
            }
            SendCommand(command, "\r\n");

            lock (((ByteConstants)this).P) {
                OnStatus(1, ResponseText);
            }

            if (!ResponseText.StartsWith("+", StringComparison.Ordinal)) {
                throw new ArchiveException(171, "POP protocol error. " + ResponseText + ".");
            }
        }

        /// <summary>
        /// For "AUTH PLAIN abc", the first space at or after index 5 is at index 10, so the result
        /// is "AUTH PLAIN ********". For "AUTH XOAUTH2 tok", the space is at index 12 and the kept
        /// prefix is "AUTH XOAUTH2 ".
        /// </summary>
        private static string MaskCredentials(string command) {
            if (command.StartsWith("PASS ", StringComparison.Ordinal)) {
                return "PASS ********";
            }
            if (command.StartsWith("AUTH PLAIN ", StringComparison.Ordinal) || command.StartsWith("AUTH XOAUTH2 ", StringComparison.Ordinal)) {
                return command.Substring(0, command.IndexOf(' ', 5) + 1) + "********";
            }
            return command;
        }

        /// <summary>
        /// Runs once the read has finished. When a header name appears more than once, the later
        /// header overwrites the field. Fields for names not present keep the value that
        /// ClearMessage gave them.
        /// </summary>
        private void ParseMessageHeaders() {
            int i = 0;

            while (i < headers.Count) {
                FtpCommand header = (FtpCommand)headers[i];

                // Get the subject.
                if (header.VerbMatches("subject")) {
                    this.subject = header.GetText();
                } else {
                    // Get the sender.
                    if (header.VerbMatches("from")) {
                        this.sender = header.GetText();
                    } else {
                        if (header.VerbMatches("date")) {
                            this.date = header.GetText();
                        } else {
                            if (header.VerbMatches("cc")) {
                                this.ccList = header.GetText();
                            } else {
                                if (header.VerbMatches("reply-to")) {
                                    this.replyTo = header.GetText();
                                } else {
                                    if (header.VerbMatches("to")) {
                                        this.toList = header.GetText();
                                    }
                                }
                            }
                        }
                    }
                }

                i++;
            }
        }

        /// <summary>
        /// The fresh ByteBuffer turns body capture back on for the new read, since OnDataArrived
        /// copies data only into a non-null buffer.
        /// </summary>
        private void ClearMessage() {
            this.lastHeaderName = this.subject = this.sender = this.date = this.ccList = this.replyTo = this.toList = "";
            this.headers.Clear();

            this.messageBuffer = new ByteBuffer();
        }

        /// <summary>
        /// fV(true) is called before the wait and fV(false) after the lock is released. The loop
        /// ends only when OnDataArrived returns readState to binaryStateCmd, on the final '.' of a
        /// message or a LIST/UIDL line that does not parse.
        /// </summary>
        private void WaitForCompletion() {
            lock (((ByteConstants)this).P) {
                fV(true);

                while (readState != binaryStateCmd) {
                    fy();
                }
            }
            fV(false);
        }

        /// <summary>
        /// For a reply such as "+OK 3 1200", the search from index 5 finds the space after "3". The
        /// parts before and after it are parsed as the message count and the total size. A reply of
        /// any other shape makes the parse throw.
        /// </summary>
        private void ReadStatus() {
            ExecuteCommand("STAT");

            int i = ResponseText.IndexOf(' ', 5);
            string stat = StringHelper.yN(ResponseText, 4, i);

            this.totalMessages = int.Parse(stat);

            stat = StringHelper.ss(ResponseText, i + 1);

            this.totalSize = long.Parse(stat);
        }

        /// <summary>
        /// Runs at the start of every non-refresh action, so the stored charset is applied again
        /// before each command.
        /// </summary>
        internal override void ResetState() {
            base.ResetState();
            base.J.B();
            base.J.g(this.charset);
        }

        /// <summary>
        /// Does the actual work for many of the actions.
        /// </summary>
        public void StartAction(int actionArg) {
            PerformAction(actionArg);
        }

        /// <summary>
        /// Refresh returns at once, without the busy check or the cleanup. Every other action
        /// claims currentAction under the lock, and the finally block always puts it back to 0, so
        /// a failed action does not leave the client busy.
        /// </summary>
        private void PerformAction(int actionArg) {
            if (actionArg == actionRefresh) {
                fX();
                return;
            }

            lock (((ByteConstants)this).P) {
                // A second action started while one is running, for example from another thread,
                // fails with error 174 instead of mixing commands on the connection.
                if (currentAction != 0) {
                    throw new ArchiveException(174, "Busy performing current action.");
                }

                // Set up variables for doing the dirty work.
                ResetState();
                currentAction = actionArg;
            }

            try {
                switch (actionArg) {
                case actionLogon:
                    // Connect to the POP server.
                    if (!Sb())
                        ConnectToServer();

                    switch (ResultCode) {
                    case authNone:
                        ExecuteCommand("USER " + this.userName);
                        ExecuteCommand("PASS " + this.password);
                        break;
                    case authCramMD5:
                        ExecuteCommand("AUTH CRAM-MD5");

                        // The challenge is the reply text after its first space. ComputeHmac
                        // combines it with the user name and password, and the result is sent as
                        // the reply line.
                        string challenge = StringHelper.ss(ResponseText, ResponseText.IndexOf(" ", StringComparison.Ordinal) + 1);
                        byte[] nonce = ComputeHmac(StringHelper.rZ(challenge), this.userName, this.password);

                        ExecuteCommand(StringHelper.rf(nonce));
                        break;

                    case authWindowsNTLM:
                        ExecuteCommand("AUTH NTLM");
                        // This takes two round trips. The first message goes out with an empty
                        // challenge; the second uses the text after the first space of the
                        // server's "+ " reply.
                        ExecuteCommand(r("NTLM", this.userName, this.password, Su(), ""));
                        ExecuteCommand(r("NTLM", this.userName, this.password, Su(),
                            StringHelper.ss(ResponseText, ResponseText.IndexOf(" ", StringComparison.Ordinal) + 1)));
                        break;

                    case authAPOP:
                        ExecuteCommand("APOP " + this.userName + " " + GetApopDigest());
                        break;

                    case authPlain:
                        SaslPlainEncoder plain = new SaslPlainEncoder();
                        plain.I(1);
                        ExecuteCommand("AUTH PLAIN " + plain.Qb(this.userName, this.password, this.authorizationIdentity));
                        break;

                    case authDigestMD5:
                        DigestAuthenticator digestmd5 = new DigestAuthenticator();
                        digestmd5.I(1);
                        digestmd5.SetDigestUri("pop/" + GetClientId());
                        ExecuteCommand("AUTH DIGEST-MD5");

                        digestmd5.ParseChallenge(StringHelper.ss(ResponseText, ResponseText.IndexOf(" ", StringComparison.Ordinal) + 1));
                        string st = digestmd5.ComputeResponse(this.userName, this.password, this.authorizationIdentity);
                        ExecuteCommand(st.Replace("\r\n", ""));
                        // If the server answers the digest response with another "+ " line, an
                        // empty line is sent to finish the exchange.
                        if (ResponseText.StartsWith("+ ", StringComparison.Ordinal)) {
                            ExecuteCommand("");
                        }
                        break;

                    case authWindows:
                        string spn = fN();
                        // When fN() gives nothing, the SPN is "POP3/" followed by the same value
                        // that GetClientId returns.
                        if (spn == null || spn.Length == 0)
                            spn = "POP3/" + Su();
                        ExecuteCommand("AUTH GSSAPI");
                        ExecuteCommand(r("Kerberos", this.userName, this.password, spn, ""));

                        ExecuteCommand(Gb(StringHelper.ss(ResponseText, ResponseText.IndexOf(" ", StringComparison.Ordinal) + 1), this.userName));
                        break;
                    case authOAuth2:
                        OAuth2Auth oAuth2 = new OAuth2Auth();
                        oAuth2.I(1);

                        // Get the OAuth2 token
                        string authLine = "AUTH XOAUTH2";
                        string oAuth2Token = oAuth2.Qb(this.userName, this.password, this.authorizationIdentity);
                        // "AUTH XOAUTH2" is 12 characters, so a token of 242 characters gives 12 +
                        // 242 + 2 = 256 and is sent as a second line. A token of 241 characters
                        // still fits in one command.
                        if (authLine.Length + oAuth2Token.Length + 2 > 255) { // Split for sending if the command length
                            // is longer than a POP command can be

                            // Send AUTH command
                            ExecuteCommand(authLine);

                            // Send OAuth2 token if the response from the server is expected
                            if (ResponseText.StartsWith("+ ", StringComparison.Ordinal)) {
                                // The token line is logged as asterisks because it does not start
                                // with "AUTH XOAUTH2 ", which MaskCredentials would recognise.
                                maskNextCommand = true;
                                ExecuteCommand(oAuth2Token);
                            }
                        } else {
                            // Single command is supported
                            ExecuteCommand(authLine + " " + oAuth2Token);
                        }

                        // Check for a problem with the token
                        if (ResponseText.StartsWith("+ ", StringComparison.Ordinal)) {
                            // Need to 'end' the OAuth2 negotiation
                            // Send an empty response signifying the end
                            string sr = StringHelper.ss(ResponseText, 2);
                            // The server's error payload after "+ " is trimmed and converted. It
                            // is then put into the exception message, after the empty line that
                            // ends the SASL exchange.
                            sr = sr.Trim();
                            sr = StringHelper.rG(StringHelper.A(sr));
                            ExecuteCommand("");
                            throw new ArchiveException(171, "POP protocol error.  Invalid SASL XOAUTH2 credentials. " + sr + ".");
                        }
                        break;
                    }

                    // Every logon method ends with STAT, so totalMessages and totalSize describe
                    // the mailbox just entered.
                    ReadStatus();
                    break;

                case actionDisconnect:

                    // QUIT is sent only while Sb() reports a connection. The finally block calls
                    // fR(false) even when QUIT fails or the server rejects it.
                    if (Sb()) {
                        try {
                            lock (((ByteConstants)this).P) {
                                OnStatus(2, "Forcing disconnection from POP server.");
                            }
                            ExecuteCommand("QUIT");
                        } finally {
                            fR(false);
                        }
                    }
                    break;

                case actionReset:
                    ExecuteCommand("RSET");
                    break;

                case actionDelete:
                    ExecuteCommand("DELE " + messageNumber);
                    // The counts are read again after DELE, so totalMessages and totalSize reflect
                    // the deleted message.
                    ReadStatus();
                    break;

                case actionReadMessage:
                    this.recipients.Clear();

                    string s;
                    // The old message is cleared under the lock, so OnDataArrived never sees a mix
                    // of the previous and the new message.
                    lock (((ByteConstants)this).P) {
                        ClearMessage();
                        switch (lineLimit) {
                        case -1:
                            s = "TOP " + messageNumber + " 0";
                            break;
                        case 0:
                            s = "RETR " + messageNumber;
                            break;
                        default:
                            s = "TOP " + messageNumber + " " + lineLimit;
                            break;
                        }
                    }
                    ExecuteCommand(s);

                    // Set only after the '+' reply has been checked. The status line is therefore
                    // handled in command state, and a rejected RETR or TOP leaves the client in
                    // command state.
                    readState = binaryStateRead;

                    this.count = 0L;

                    // With headers included, the output file is opened before any header arrives
                    // so that headers are written too. Otherwise FinishHeaders opens it after the
                    // header block.
                    if (this.includeHeaders) {
                        if (base.TargetPath.Length > 0) {
                            try {
                                OpenOutputFile(0L);
                            } catch (ArchiveException err) {
                                ct(err);
                                cM(err);
                            }
                        }
                        OnCode(1);
                    }
                    WaitForCompletion();
                    ParseMessageHeaders();
                    break;

                case actionReadMessageHeaders:
                    ExecuteCommand("LIST");
                    readState = binaryStateListHeaders;
                    WaitForCompletion();
                    break;

                case actionReadMessageUniqueIds:
                    ExecuteCommand("UIDL");
                    readState = binaryStateListUniqueIds;
                    WaitForCompletion();
                    break;

                case actionReadFolderStatus:
                    ReadStatus();
                    break;

                // Single-line replies: nothing is waited for, and the result is left only in
                // ResponseText.
                case actionReadMessageHeadersSubset:
                    ExecuteCommand("LIST " + messageNumber);
                    break;

                case actionReadMessageUniqueIdsSubset:
                    ExecuteCommand("UIDL " + messageNumber);
                    break;

                case actionSendCommand:
                    // An empty commandText sends nothing, and the action still succeeds.
                    if (this.commandText.Length > 0) {
                        ExecuteCommand(this.commandText);
                    }
                    break;
                }
            } finally {
                lock (((ByteConstants)this).P) {
                    try {
                        if (ekk != null) {
                            if (ekk.U() == 201) {
                                try {
                                    yZ(false, true);
                                } catch (ArchiveException) { }
                            }
                            base.H();
                        }
                    } finally {
                        currentAction = 0;
                        fV();
                    }
                }
            }
        }

        internal override void ResolveState() {
            ((ChannelInfo)this).N = 3;
        }

        /// <summary>
        /// Connects to the server. </summary>
        /// <exception cref="ArchiveException">  if there is an error </exception>
        private void ConnectToServer() {
            // Counts are zeroed and the APOP timestamp is dropped before connecting, so nothing
            // from an earlier session survives a failed connect.
            totalMessages = 0;
            totalSize = 0;
            apopTimestamp = null;
            OnStatus(2, "Connecting to mail server.");

            DisconnectLocked();

            // A new connection always starts at message 1, and any captured header or message
            // state is cleared.
            SelectMessage(1);

            bool usedStartTls = false;
            int sslMode = mO();
            // A mode of 0 together with Nz() returning 110 is treated as mode 2, so that
            // connection takes the STLS path.
            if (sslMode == 0 && Nz() == 110) {
                sslMode = 2;
            }
            // Modes 0 and 1 call mV() before the greeting is read. Mode 2 reads the greeting in
            // plain text, sends STLS and then calls mV(). Any other mode calls neither.
            switch (sslMode) {
            case 0:
            case 1:
                mV();
                break;
            case 2:
                ReadGreeting();
                usedStartTls = true;
                ExecuteCommand("STLS");
                mV();
                break;
            }

            // After STLS the greeting has already been read, so it is not read a second time.
            if (!usedStartTls) {
                ReadGreeting();
            }
        }

        /// <summary>
        /// Gets the apop timestamp.
        /// </summary>
        private void ReadGreeting() {
            // With null, ExecuteCommand logs no command and only checks that the banner in
            // ResponseText starts with '+'.
            ExecuteCommand(null);

            int i = ResponseText.IndexOf("<", StringComparison.Ordinal);
            if (i > -1) {
                // The timestamp is the banner text from the first "<" to the following ">", or to
                // the end if there is none. It is null when the server did not advertise APOP, and
                // GetApopDigest then refuses to continue.
                int end = ResponseText.IndexOf(">", i, StringComparison.Ordinal);
                apopTimestamp = end > -1 ? ResponseText.Substring(i, end + 1 - i) : StringHelper.ss(ResponseText, i);
            }
        }

        /// <summary>
        /// Gets the digest for APOP </summary>
        private string GetApopDigest() {
            if (apopTimestamp == null) {
                throw new ArchiveException(10000, "APOP timestamp not found.");
            }

            // The digest is computed from the greeting timestamp followed by the password, so a
            // login without a timestamp never gets here.
            string apopKey = StringHelper.m(8, StringHelper.m(6, apopTimestamp + this.password));

            return apopKey;
        }

        /// <summary>
        /// If AutoDecode is true, then all text headers will be decoded automatically;
        /// there is no need to call decodeHeader for any string. If AutoDecode is false,
        /// then decodeHeader must be called on any String which you intend to decode.
        /// </summary>
        public void SetAutoDecodeHeaders(bool autodecode) {
            autoDecodeHeaders = autodecode;
        }

        /// <summary>
        /// If AutoDecode is true, then all text headers will be decoded automatically;
        /// there is no need to call decodeHeader for any string. If AutoDecode is false,
        /// then decodeHeader must be called on any String which you intend to decode.
        /// </summary>
        public bool GetAutoDecodeHeaders() {
            bool value = this.autoDecodeHeaders;
            return value;
        }

        public string GetClientId() {
            string clientId = Su();
            return clientId;
        }

        public void SetServer(string newProxyServer) {
            fD(newProxyServer);
        }

        /// <summary>
        /// Sets the user identification.
        /// </summary>
        public void SetUserName(string newUsername) {
            // Null becomes "", so the USER and AUTH lines never contain "null".
            this.userName = newUsername != null ? newUsername : "";
        }

        /// <summary>
        /// Sets the authentication password.
        /// </summary>
        public void SetPassword(string newPassToken) {
            this.password = newPassToken != null ? newPassToken : "";
        }

        /// <summary>
        /// For POP mail, the message you want to read or delete. Values must be >= 1.
        /// </summary>
        public void SelectMessage(int newMessageNum) {
            lock (((ByteConstants)this).P) {
                // Values below 1 become 1; for example, 0 selects message 1. Dropping
                // messageBuffer turns off body capture until a read calls ClearMessage.
                messageNumber = newMessageNum < 1 ? 1 : newMessageNum;
                this.headers.Clear();
                this.messageBuffer = null;
                this.currentReadLineLength = 0;
                this.wantedBoundary = null;
            }
        }

        /// <summary>
        /// Sets the number of body lines to retrieve when retrieving a message (0 to retrieve the whole message).
        /// </summary>
        public void SetLineLimit(int newLimit) {
            // Zero and negative limits both become 0, which selects RETR for the whole message.
            // For example, -5 becomes 0.
            lineLimit = newLimit > 0 ? newLimit : 0;
        }

        /// <summary>
        /// Enables or disables including the headers when retrieving a message.
        /// </summary>
        public void SetIncludeHeaders(bool newIncludeHeaders) {
            includeHeaders = newIncludeHeaders;
        }

        public override void NotifyEvent(string name, int value, string text, string extra) {
            if (this.eventSink != null) {
                // Only name, value and text are forwarded; extra is dropped.
                this.eventSink.WriteNamedInt(name, value, text);
            }
        }

        /// <summary>
        /// A non-zero code is reported as error 172 through cM, not as a status event.
        /// </summary>
        public override void OnConnected(int code, string text) {
            if (code == 0) {
                OnStatus(2, "Connected.");
            } else {
                cM(new ArchiveException(172, "Error communicating with server."));
            }
        }

        public override void OnDisconnected(int code, string text) {
            if (code == 0) {
                OnStatus(2, "Disconnected.");
            } else {
                cM(new ArchiveException(172, "Error communicating with server."));
            }
        }

        /// <summary>
        /// Marks the end of the header block. The output file is opened here only when it was not
        /// already opened for headers. atLineStart is set so the first body line gets dot handling,
        /// and the header continuation state is reset.
        /// </summary>
        private void FinishHeaders() {
            if (!includeHeaders) {
                if (base.TargetPath.Length > 0) {
                    try {
                        OpenOutputFile(0L);
                    } catch (ArchiveException err) {
                        ct(err);
                        cM(err);
                    }
                }
            }

            atLineStart = true;
            readState = binaryStateData;
            OnCode(1);

            lastHeaderIndex = -1;
            lastValue = "";
        }

        public override void OnDataArrived(byte[] data, bool isLine) {
            // A lone "." while headers are still being read means the message has no body.
            // FinishHeaders switches to data state, and the same line then falls into the data
            // case below, where it ends the read.
            if (readState == binaryStateRead && isLine && data.Length == 1 && data[0] == '.') {
                // End of the headers.
                FinishHeaders();
            }

            switch (readState) {
            case binaryStateCmd:
                base.OnDataArrived(data, isLine);
                break;

            case binaryStateRead:
                if (includeHeaders) {
                    try {
                        // Header lines reach the output and the capture buffer only when
                        // IncludeHeaders is set. They are always parsed below.
                        WriteChunk(data, isLine ? ByteConstants.p : ByteConstants.DefaultKey);
                    } catch (ArchiveException err) {
                        ct(err);
                        cM(err);
                    }

                    if (this.messageBuffer != null && populateMessageText) {
                        this.messageBuffer.AssignOrAppend(data).Append(isLine ? ByteConstants.p : ByteConstants.DefaultKey);
                    }
                }

                if (isLine) // If was a carriage-return, check to see if we found the end.
                {
                    // The empty line separates headers from body. Only tI().Length is taken off
                    // ChunkBuffers[1].V here, and only when that would not go below zero.
                    if (data.Length == 0) {
                        if (ChunkBuffers[1].V >= tI().Length) {
                            ChunkBuffers[1].V -= tI().Length;
                        }

                        FinishHeaders();
                    } else {
                        // Header bytes and the line terminator are taken off ChunkBuffers[1].V,
                        // again only when V is large enough.
                        if (ChunkBuffers[1].V >= data.Length + tI().Length) {
                            ChunkBuffers[1].V -= data.Length + tI().Length;
                        }
                        string s = StringHelper.rG(data);
                        string name = HeaderBlock.GetHeaderName(s);
                        string value = HeaderBlock.GetHeaderValue(s);
                        // The raw value is kept so that AddHeader can detect encoded words after
                        // decoding has changed value.
                        string originalValue = value;

                        if (autoDecodeHeaders) {
                            value = base.J.H(value);
                        }

                        AddHeader(name, value, originalValue);
                        if (name.Length > 0) {
                            // TO and CC headers update the recipient list with kinds 0 and 1
                            // respectively.
                            if (StringHelper.sj(name, "TO")) {
                                LinkHeaderParser.UpdateLinks(this.recipients, value, 0);
                            } else {
                                if (StringHelper.sj(name, "CC")) {
                                    LinkHeaderParser.UpdateLinks(this.recipients, value, 1);
                                }
                            }
                        } else {
                            // A continuation line sends the whole accumulated text of the last
                            // stored header through UpdateLinks again, when that header's
                            // IsEnabled() value matches TO or CC.
                            if (value.Length > 0 && lastHeaderIndex > -1) {
                                try {
                                    FtpCommand header = (FtpCommand)headers[lastHeaderIndex];

                                    if (StringHelper.sj("TO", header.IsEnabled())) {
                                        LinkHeaderParser.UpdateLinks(this.recipients, header.GetText(), 0);
                                    } else {
                                        if (StringHelper.sj("CC", header.IsEnabled())) {
                                            LinkHeaderParser.UpdateLinks(this.recipients, header.GetText(), 1);
                                        }
                                    }
                                } catch (ArchiveException err) {
                                    ct(err);
                                    cM(err);
                                }
                            }
                        }
                        // lastHeaderName survives continuation lines, so each folded line of a
                        // Content-Type header also goes to the Content-Type handling.
                        if (name.Length > 0) {
                            lastHeaderName = name;
                        }
                        if (StringHelper.sj(lastHeaderName, "Content-Type")) {
                            base.J.d(value);
                            if (messageBuffer != null) {
                                this.messageBuffer.WithEncoding(base.J.o());
                            }
                        }
                    }
                }
                break;

            case binaryStateData:
                int length = data.Length;

                // Skip first byte if it's a period per RFC 1939 specs;
                if (atLineStart && length > 0 && data[0] == '.') {
                    length--;

                    // And if it's the last byte in the block and followed by CRLF, we're done.
                    if (length == 0 && !(allowTerminationOctet && Diagnostics2.bDL())) {
                        CloseOutputs();
                        OnEnd(1);
                        readState = binaryStateCmd;
                        SystemUtils.PulseAll(((ByteConstants)this).P);
                        break;
                    }
                    // When the lone "." was not taken as the end, it is passed on unchanged. For
                    // all other stuffed lines, the leading period is copied away.
                    if (!(allowTerminationOctet && length == 0)) {
                        byte[] newData = data;
                        data = new byte[length];

                        // Move past period to start of the line.
                        IoUtil.CopyRange(newData, 1, data, 0, length);
                    }
                }

                atLineStart = isLine;

                // For example, a complete line ".abc" adds 3 bytes plus 2 for CRLF, so count grows
                // by 5.
                this.count += (long)length;

                if (isLine) // Add 2 to total bytes count to account for \r\n.
                {
                    this.count += 2;
                }

                try {
                    WriteChunk(data, isLine ? ByteConstants.p : ByteConstants.DefaultKey);
                } catch (ArchiveException err) {
                    ct(err);
                    cM(err);
                }

                if (this.messageBuffer != null && populateMessageText) {
                    this.messageBuffer.AssignOrAppend(data).Append(isLine ? ByteConstants.p : ByteConstants.DefaultKey);
                }
                // Assumes that requested message is the last read.
                if (base.J.o().Length > 0) {
                    data = StringHelper.rZ(base.J.B(data));
                }

                NotifyData(1, count, data, isLine);

                break;

            // Each LIST line has the form "n size". A line that fails to parse, including the
            // closing ".", lands in the catch. The catch returns to command state, which ends the
            // WaitForCompletion loop.
            case binaryStateListHeaders:
                string headerLine = base.J.B(data);

                int space = headerLine.IndexOf(' ');
                try {
                    int n = int.Parse(StringHelper.yN(headerLine, 0, space));
                    int size = int.Parse(StringHelper.ss(headerLine, space + 1));

                    NotifyListItem(n, size);
                } catch (Exception) {
                    readState = binaryStateCmd;
                }
                break;

            case binaryStateListUniqueIds:
                headerLine = base.J.B(data);
                space = headerLine.IndexOf(' ');

                try {
                    int n = int.Parse(StringHelper.yN(headerLine, 0, space));
                    string id = StringHelper.ss(headerLine, space + 1);

                    // Each UIDL line has the form "n id". The id is everything after the first
                    // space. A line that fails to parse ends the listing the same way as for LIST.
                    NotifyUidlItem(n, id);
                } catch (Exception) {
                    readState = binaryStateCmd;
                }
                break;
            }
        }

        public override void OnCode(int type) {
            if (this.eventSink != null) {
                this.eventSink.WriteCount(type);
            }
        }

        public void NotifyData(int type, long n, byte[] text, bool t) {
            if (this.eventSink != null) {
                this.eventSink.WriteRecord(type, n, ChunkBuffers[type].x(n), text, t);
            }
        }

        public override void OnBlockData(int type, long n, byte[] text) {
            if (this.eventSink != null) {
                // Block data is always reported with the line flag false.
                this.eventSink.WriteRecord(type, n, ChunkBuffers[type].x(n), text, false);
            }
        }

        public override void OnEnd(int type) {
            if (this.eventSink != null) {
                this.eventSink.WriteOffset(type);
            }
        }

        public override void OnMessage(int n, string size) {
            if (this.eventSink != null) {
                this.eventSink.WriteOffsetNamed(n, size);
            }
        }

        public virtual void NotifyListItem(int n, int size) {
            if (this.eventSink != null) {
                // LIST items reach the sink with an empty id. UIDL items below reach it with size
                // 0.
                this.eventSink.WriteTyped(n, "", size);
            }
        }

        public virtual void NotifyUidlItem(int n, string unqid) {
            if (this.eventSink != null) {
                this.eventSink.WriteTyped(n, unqid, 0);
            }
        }

        public override void OnStatus(int Event, string Message) {
            if (this.eventSink != null) {
                this.eventSink.WriteNamedCount(Event, Message);
            }
        }

        /// <summary>
        /// Headers are stored as FtpCommand objects, with the name and value held as their verb and
        /// text.
        /// </summary>
        public virtual void AddHeader(string n, string v, string originalValue) {
            // A nameless continuation is added only while the header cap allows it. The `<=` lets
            // it join the last stored header once the list is full, unless a header was dropped or
            // none was stored.
            if (n.Length == 0 && (maxHeaders == -1
                || (headers.Count <= maxHeaders && lastHeaderIndex > -1 && lastHeaderIndex == headers.Count - 1))) {
                FtpCommand lastHeader = (FtpCommand)StackUtil.q(this.headers);

                originalValue = originalValue.Trim();
                // When the previous raw line ended an encoded word and this one starts another,
                // the decoded text is joined with no separator, as RFC 2047 ignores whitespace
                // between adjacent encoded words. Other continuations go through AppendText.
                if (autoDecodeHeaders && lastValue.EndsWith("?=", StringComparison.Ordinal)
                    && originalValue.StartsWith("=?", StringComparison.Ordinal)) {
                    lastHeader.SetText(lastHeader.GetText() + v);
                } else {
                    lastHeader.AppendText(v);
                }
            } else {
                // With maxHeaders set to 2, a third named header is not stored. lastHeaderIndex
                // then becomes -1, so its continuation lines are dropped as well.
                if (maxHeaders == -1 || headers.Count < maxHeaders) {
                    headers.Add(new FtpCommand(n, v));
                    lastHeaderIndex = headers.Count - 1;
                } else {
                    lastHeaderIndex = -1;
                }
            }

            // Every line is reported to the sink, stored or not, and nameless continuation lines
            // are reported with an empty name.
            lastValue = originalValue;

            if (this.eventSink != null) {
                this.eventSink.WriteNamedString(n, v);
            }
        }

        protected internal static byte[] PlusPrefixBytes = StringHelper.wr("+");
        protected internal static byte[] StartTlsCommandBytes = StringHelper.wr("STLS\r\n");
    }
}
