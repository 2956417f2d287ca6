/*
 * Runs an IMAP session over the connection handling it inherits. Public methods and the GetOption
 * switch store settings in fields and start a numbered action. RunAction runs one action at a time
 * under syncRoot, connects and logs in when needed, then issues tagged commands. SendCommand reads
 * replies until its own tag comes back, and routes each untagged line by currentAction and
 * fetchMode to parsers for SELECT, LIST, FETCH, headers, bodies and ACLs. Those parsers fill
 * shared per-message fields and the message, part and mailbox collections, and raise events
 * through eventSink. IDLE traffic is handled in OnDataReceived, and RunAction's finally block
 * resets the action state and rethrows any pending error.
 */
namespace Compression
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// Each parsed FETCH response overwrites most of the per-message fields below. So after a
    /// multi-message fetch they describe the last message parsed, not a chosen one. The collections
    /// keep one entry per reported message, part or mailbox, up to the configured limits.
    /// </summary>
    internal class ImapClient : FileUploadBase
    {
        private string aclUser = "";
        private string aclRights = "";
        /// <summary>
        /// Number of the action RunAction is performing, with 0 meaning none. RunAction refuses new
        /// work while this is non-zero, except during IDLE (52). OnDataReceived treats 53 and 55 as
        /// IDLE states, and EndIdle sets 55 after it sends DONE.
        /// </summary>
        private int currentAction = 0;
        /// <summary>
        /// Changes how SendCommand routes untagged lines for the current action. 29 makes a search
        /// fetch each hit, 30 marks the SORT issued by ApplySort, and 56 marks the second FETCH of
        /// action 19. RunAction sets it back to 0 at the start and end of every action.
        /// </summary>
        private int fetchMode = 0;
        private string rawCommand = "";
        private string mailbox = "Inbox";
        private string mailboxFlags = "";
        private string contentEncoding = "";
        private string messageCharset = "";
        private string messageContentType = "";
        private int messageCount = 0;
        private string messageDate = "";
        private string internalDate = "";
        private string messageFlags = "";
        private string messageFrom = "";
        /// <summary>
        /// Maximum number of headers kept in the headers collection; -1 means no limit. AddHeader
        /// still appends continuation text to the last header when the count equals the limit.
        /// </summary>
        private int headerLimit = -1;
        private HeaderCollection headers = new HeaderCollection();
        private string messageId = "";
        private string messageInReplyTo = "";
        private string messageNetId = "";
        private string messageReplyTo = "";
        private string messageSender = "";
        private string messageSet = "";
        private string gmailMsgId = "";
        private string gmailThreadId = "";
        private string gmailLabels = "";
        /// <summary>
        /// Both sizes are assigned together from RFC822.SIZE or from a single-part BODYSTRUCTURE.
        /// The MessageSizeLong option can overwrite messageSizeLong alone.
        /// </summary>
        private long messageSize = 0L;
        private long messageSizeLong = 0L;
        private string messageSubject = "";
        private ResultBuffer bodyBuffer = new ResultBuffer();
        private string bodyCharset = "";
        /// <summary>
        /// Flat array of alias pairs. Each even index holds a charset name as it is received, and
        /// the following odd index holds the name to use instead. The array is null when no aliases
        /// are set.
        /// </summary>
        private string[] charsetAliases = null;
        private string newMailboxName = "";
        private string partId = "";
        private string password = "";
        private int recentCount = 0;
        private string partHeaders = "";
        private string searchCriteria = "";
        private string sortCriteria = "";
        private string capabilities = "";
        private string lastFetchResponse = "";
        /// <summary>
        /// FETCH item list used by actions 9 and 19. SetProfile swaps in a list that adds the Gmail
        /// items, and Reset restores this default.
        /// </summary>
        private string fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
        private bool idleEnabled = false;
        private bool closeAfterIdle = false;
        private bool suppressEvents = false;
        private bool useUids = false;
        private bool peekMode = false;
        private string userName = "";
        /// <summary>
        /// Raw untagged SEARCH or SORT line from the last action 9, such as "* SEARCH 3 7 9". Every
        /// reader skips its first two tokens to reach the ids.
        /// </summary>
        private string searchResult = null;
        private bool mailboxSelected = false;
        private bool keepAlive = false;
        private bool headersFolded = false;
        /// <summary>
        /// One-based, inclusive byte range for body fetches; both 0 means the whole body. Actions
        /// 21 and 22 turn the pair into an IMAP &lt;offset.count&gt; suffix.
        /// </summary>
        private long rangeStart = 0L;
        private long rangeEnd = 0L;
        private bool ignoreEmptyHeaderFields = false;
        private bool autoDecodeText = false;
        private bool decodeBodyParts = false;
        private bool autoDecodeHeaders = true;
        private bool alwaysReturnUids = false;
        private string uidValidity = "";
        /// <summary>
        /// When true, action 9 only reports the matching ids through OnMessage and does not fetch
        /// each message. The FetchAfterSearch option reads and writes the inverse of this flag.
        /// </summary>
        private bool searchOnly = false;
        private string authorizationIdentity = "";
        private string partEncoding = "";
        private string partCharset = "";
        /// <summary>
        /// Tag counter. SendCommand increments it before each command, so the first command after
        /// Reset carries tag 1.
        /// </summary>
        private int commandTag = 0;
        private ImapEventSink eventSink = null;
        /// <summary>
        /// Applies to the three limits below. -1 stores without limit, a positive value caps the
        /// collection, and 0 or any other negative value stores nothing. Events fire either way.
        /// </summary>
        private int messagePartLimit = -1;
        private int messageInfoLimit = -1;
        private int mailboxLimit = -1;
        private HeaderCollection recipients = new HeaderCollection();
        private HeaderCollection messageParts = new HeaderCollection();
        private HeaderCollection messageInfos = new HeaderCollection();
        private HeaderCollection mailboxes = new HeaderCollection();
        private bool utf7MailboxNames = true;
        private DataTransform transform = new DataTransform(null, new object());
        private string appendDateTime = "";
        private bool useAttachmentNameParam = false;
        /// <summary>
        /// When fetchKeyword is non-empty, BuildStoreFlags stores it with fetchValue in place of
        /// FLAGS with messageFlags. The Gmail label methods set both fields for the length of one
        /// STORE only.
        /// </summary>
        protected internal string fetchKeyword = "";
        protected internal string fetchValue = "";
        private bool includeHeaders = false;
        private bool fetchTextAndHeaders = false;
        private bool sendIdCommand = false;
        private string profile = "";
        /// <summary>
        /// Prefix that OnDataReceived looks for on the line completing IDLE; it is cleared once
        /// that line arrives.
        /// </summary>
        private string idleTag = "";
        private string gmailSearchString = "";
        private string gmailSearchId = "";
        private string gmailSearchThreadId = "";
        private string gmailSearchLabels = "";
        private string gmailMessageId = "";
        private string gmailMessageThreadId = "";
        private string gmailMessageLabels = "";

        /// <summary>
        /// Keeps a typed reference to the owner when the owner implements ImapEventSink, so the On*
        /// methods can raise events. Reset then applies all session defaults, including port 143.
        /// </summary>
        public ImapClient(object owner, object listener) : base(owner, listener)
        {
            if (owner is ImapEventSink)
            {
                eventSink = (ImapEventSink)owner;
            }
            this.Reset();
        }

        public override void ResetOnReconnect()
        {
            this.Reset();
        }

        /// <summary>
        /// Restores session defaults before first use and on every reconnect. It does not touch the
        /// profile, the Gmail search and label fields, the charset aliases, idleTag or
        /// closeAfterIdle, so those survive a reconnect.
        /// </summary>
        private void Reset()
        {
            aclUser = "";
            aclRights = "";
            currentAction = 0;
            this.fetchMode = 0;
            rawCommand = "";
            this.mailbox = "Inbox";
            mailboxFlags = "";
            contentEncoding = "";
            messageCharset = "";
            messageContentType = "";
            messageCount = 0;
            messageDate = "";
            internalDate = "";
            messageFlags = "";
            this.messageFrom = "";
            headerLimit = -1;
            headers = new HeaderCollection();
            messageId = "";
            messageInReplyTo = "";
            messageNetId = "";
            this.messageReplyTo = "";
            messageSender = "";
            messageSet = "";
            gmailMsgId = "";
            gmailThreadId = "";
            gmailLabels = "";
            messageSize = 0L;
            messageSizeLong = 0L;
            messageSubject = "";
            bodyBuffer = new ResultBuffer();
            bodyCharset = "";
            newMailboxName = "";
            partId = "";
            password = "";
            recentCount = 0;
            this.partHeaders = "";
            this.searchCriteria = "";
            sortCriteria = "";
            this.capabilities = "";
            this.lastFetchResponse = "";
            fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
            this.idleEnabled = false;
            useUids = false;
            peekMode = false;
            this.userName = "";
            this.searchResult = null;
            mailboxSelected = false;
            keepAlive = false;
            headersFolded = false;
            suppressEvents = false;
            rangeStart = 0L;
            rangeEnd = 0L;
            ignoreEmptyHeaderFields = false;
            decodeBodyParts = false;
            autoDecodeText = false;
            autoDecodeHeaders = true;
            alwaysReturnUids = false;
            uidValidity = "";
            searchOnly = false;
            this.authorizationIdentity = "";
            this.partEncoding = "";
            this.partCharset = "";
            commandTag = 0;
            messagePartLimit = -1;
            messageInfoLimit = -1;
            mailboxLimit = -1;
            recipients = new HeaderCollection();
            messageParts = new HeaderCollection();
            messageInfos = new HeaderCollection();
            this.mailboxes = new HeaderCollection();
            utf7MailboxNames = true;
            transform = new DataTransform(null, new object());
            appendDateTime = "";
            useAttachmentNameParam = false;
            fetchKeyword = "";
            fetchValue = "";
            includeHeaders = false;
            fetchTextAndHeaders = false;
            sendIdCommand = false;
            // Replies are read one CRLF-terminated line at a time. ReadLiteral switches to no
            // terminator only while it reads raw literal bytes.
            SetLineTerminator(ByteDefaults.CrLf);
            transform.SetLenient(true);
            // A PgpException from setting the remote port is swallowed, and defaultPort is set to
            // 143 either way.
            try
            {
                SetRemotePort(143);
            }
            catch (PgpException)
            {
            }
            base.defaultPort = 143;
        }

        /// <summary>
        /// Uses the same typed capture as the constructor. A sink of another type leaves the
        /// earlier eventSink in place, while the base still receives the new sink.
        /// </summary>
        public override void SetEventSink(object sink)
        {
            if (sink is ImapEventSink)
            {
                eventSink = (ImapEventSink)sink;
            }
            base.SetEventSink(sink);
        }

        /// <summary>
        /// The AuthMechanism option is written through here. Value 6 is the case RunAction's login
        /// switch sends as AUTHENTICATE GSSAPI, so it also turns on useKerberos before the base
        /// handles the value.
        /// </summary>
        public override void SetStatusFlag(int value)
        {
            if (value == 6)
            {
                useKerberos = true;
            }
            base.SetStatusFlag(value);
        }

        /// <summary>
        /// After the base handles the option, 0 clears the codec charset and 1 selects ISO-2022-JP.
        /// DecodeToken uses the codec charset for response tokens whenever one is set. Other values
        /// change only what the base does.
        /// </summary>
        public override void ApplyCharsetOption(int option)
        {
            base.ApplyCharsetOption(option);
            if (option == 0)
            {
                Codec.SetCharset(null);
            }
            else if (option == 1)
            {
                Codec.SetCharset("ISO-2022-JP");
            }
        }

        /// <summary>
        /// Single entry point for named options. For most names, a read returns the value as text
        /// and a write stores the reader's value, and writes return "". Some names act instead of
        /// storing: PrivateSimpleSearch runs a search, the Gmail label names run a STORE, and the
        /// Gmail index names read messageInfos. Names not listed here fall through to the base.
        /// </summary>
        protected internal override string GetOption(ConfigReader reader)
        {
            string result = "";
            if (reader.IsName("AlwaysReturnUIDs"))
            {
                if (reader.IsRead())
                {
                    result = alwaysReturnUids.ToString();
                }
                else
                {
                    alwaysReturnUids = reader.GetBool();
                }
            }
            else if (reader.IsName("PrivateSimpleSearch"))
            {
                if (reader.IsRead())
                {
                    // Read-only. Reading this option runs a search and returns the matching ids.
                    result = RunSimpleSearch();
                }
            }
            else if (reader.IsName("FetchOption"))
            {
                if (reader.IsRead())
                {
                    result = fetchOption;
                }
                else
                {
                    fetchOption = reader.GetString();
                }
            }
            else if (reader.IsName("EnableIMAPIDLE"))
            {
                if (reader.IsRead())
                {
                    result = this.idleEnabled.ToString();
                }
                else
                {
                    this.idleEnabled = reader.GetBool();
                }
            }
            else if (reader.IsName("MessagePartLimit"))
            {
                if (reader.IsRead())
                {
                    result = messagePartLimit.ToString();
                }
                else
                {
                    messagePartLimit = reader.GetInt();
                }
            }
            else if (reader.IsName("MessageInfoLimit"))
            {
                if (reader.IsRead())
                {
                    result = messageInfoLimit.ToString();
                }
                else
                {
                    messageInfoLimit = reader.GetInt();
                }
            }
            else if (reader.IsName("MailboxLimit"))
            {
                if (reader.IsRead())
                {
                    result = mailboxLimit.ToString();
                }
                else
                {
                    mailboxLimit = reader.GetInt();
                }
            }
            else if (reader.IsName("HeaderLimit"))
            {
                if (reader.IsRead())
                {
                    result = headerLimit.ToString();
                }
                else
                {
                    headerLimit = reader.GetInt();
                }
            }
            else if (reader.IsName("IgnoreEmptyHeaderFields"))
            {
                if (reader.IsRead())
                {
                    result = ignoreEmptyHeaderFields.ToString();
                }
                else
                {
                    ignoreEmptyHeaderFields = reader.GetBool();
                }
            }
            else if (reader.IsName("AuthorizationIdentity"))
            {
                if (reader.IsRead())
                {
                    result = this.authorizationIdentity ?? "";
                }
                else
                {
                    this.authorizationIdentity = reader.GetString();
                }
            }
            else if (reader.IsName("AutoDecodeText"))
            {
                if (reader.IsRead())
                {
                    result = autoDecodeText.ToString();
                }
                else
                {
                    autoDecodeText = reader.GetBool();
                }
            }
            else if (reader.IsName("AutoDecodeHeaders"))
            {
                if (reader.IsRead())
                {
                    result = GetAutoDecodeHeaders().ToString();
                }
                else
                {
                    this.SetAutoDecodeHeaders(reader.GetBool());
                }
            }
            else if (reader.IsName("FetchAfterSearch"))
            {
                if (reader.IsRead())
                {
                    // The flag is stored inverted, so reading true here means searchOnly is false.
                    result = (!searchOnly).ToString();
                }
                else
                {
                    searchOnly = !reader.GetBool();
                }
            }
            else if (reader.IsName("MessageSizeLong"))
            {
                if (reader.IsRead())
                {
                    result = messageSizeLong.ToString();
                }
                else
                {
                    messageSizeLong = reader.GetLong();
                }
            }
            else if (reader.IsName("FetchMessageMIMEPartHeaders"))
            {
                if (reader.IsRead())
                {
                    result = "";
                }
                else
                {
                    // Only a write does work here. It fetches the MIME headers of the part named
                    // by the written value and returns the text that ParsePartHeaders stored.
                    FetchPartMime(reader.GetRawString());
                    result = this.partHeaders;
                }
            }
            else if (reader.IsName("UTF7MailboxNames"))
            {
                if (reader.IsRead())
                {
                    result = utf7MailboxNames.ToString();
                }
                else
                {
                    utf7MailboxNames = reader.GetBool();
                }
            }
            else if (reader.IsName("AppendToMailboxDateTime"))
            {
                if (reader.IsRead())
                {
                    result = appendDateTime;
                }
                else
                {
                    appendDateTime = reader.GetString();
                }
            }
            else if (reader.IsName("UseAttachmentNameParam"))
            {
                if (reader.IsRead())
                {
                    result = useAttachmentNameParam.ToString();
                }
                else
                {
                    useAttachmentNameParam = reader.GetBool();
                }
            }
            else if (reader.IsName("AuthMechanism"))
            {
                if (reader.IsRead())
                {
                    result = GetAuthMechanism().ToString();
                }
                else
                {
                    // Routing the value through SetStatusFlag means value 6 also turns on
                    // useKerberos.
                    SetStatusFlag(reader.GetInt());
                }
            }
            else if (reader.IsName("IncludeHeaders"))
            {
                if (reader.IsRead())
                {
                    result = includeHeaders.ToString();
                }
                else
                {
                    includeHeaders = reader.GetBool();
                }
            }
            else if (reader.IsName("FetchTextAndHeaders"))
            {
                if (reader.IsRead())
                {
                    result = fetchTextAndHeaders.ToString();
                }
                else
                {
                    fetchTextAndHeaders = reader.GetBool();
                }
            }
            else if (reader.IsName("SendIDCommand"))
            {
                if (reader.IsRead())
                {
                    result = sendIdCommand.ToString();
                }
                else
                {
                    sendIdCommand = reader.GetBool();
                }
            }
            else if (reader.IsName("CharsetAlias"))
            {
                if (reader.IsRead())
                {
                    result = this.GetCharsetAliases();
                }
                else
                {
                    SetCharsetAliases(reader.GetString());
                }
            }
            else if (reader.IsName("FetchMessageInfoResp"))
            {
                if (reader.IsRead())
                {
                    result = GetLastFetchResponse();
                }
                else
                {
                    // Parses a FETCH line supplied by the caller without contacting the server.
                    // Events are suppressed, but the message and part collections and the
                    // per-message fields still fill.
                    ParseFetchInfoResponse(reader.GetString());
                }
            }
            else if (reader.IsName("MessageHeadersStringFolded"))
            {
                if (reader.IsRead())
                {
                    result = headersFolded ? "True" : "False";
                }
                else
                {
                    headersFolded = reader.GetBool();
                }
            }
            else if (reader.IsName("IsIDLING") && reader.IsRead())
            {
                // IDLE is reported only while connected and while the action is 52 or 53.
                if (IsConnected() && (currentAction == 52 || currentAction == 53))
                {
                    result = "True";
                }
                else
                {
                    result = "False";
                }
            }
            else if (reader.IsName("Profile"))
            {
                if (reader.IsRead())
                {
                    result = this.profile;
                }
                else
                {
                    // SetProfile checks the value and replaces fetchOption; an unknown profile
                    // throws.
                    this.SetProfile(reader.GetRawString());
                }
            }
            else if (reader.IsName("GmailMessageLabels"))
            {
                if (reader.IsRead())
                {
                    result = this.gmailMessageLabels;
                }
                else
                {
                    this.gmailMessageLabels = reader.GetRawString();
                }
            }
            else if (reader.IsName("GmailMessageId"))
            {
                if (reader.IsRead())
                {
                    result = gmailMessageId;
                }
                else
                {
                    gmailMessageId = reader.GetRawString();
                }
            }
            else if (reader.IsName("GmailMessageThreadId"))
            {
                if (reader.IsRead())
                {
                    result = gmailMessageThreadId;
                }
                else
                {
                    gmailMessageThreadId = reader.GetRawString();
                }
            }
            else if (reader.IsName("GmailSearchCriteriaString"))
            {
                if (reader.IsRead())
                {
                    result = this.gmailSearchString;
                }
                else
                {
                    this.gmailSearchString = reader.GetRawString();
                }
            }
            else if (reader.IsName("GmailSearchCriteriaId"))
            {
                if (reader.IsRead())
                {
                    result = gmailSearchId;
                }
                else
                {
                    gmailSearchId = reader.GetRawString();
                }
            }
            else if (reader.IsName("GmailSearchCriteriaThreadId"))
            {
                if (reader.IsRead())
                {
                    result = gmailSearchThreadId;
                }
                else
                {
                    gmailSearchThreadId = reader.GetRawString();
                }
            }
            else if (reader.IsName("GmailSearchCriteriaLabels"))
            {
                if (reader.IsRead())
                {
                    result = this.gmailSearchLabels;
                }
                else
                {
                    this.gmailSearchLabels = reader.GetRawString();
                }
            }
            else if (reader.IsName("GmailResetMessageLabels") && reader.IsRead())
            {
                // These three names send a label STORE for the current messageSet. Reset and unset
                // run when the option is read, and add runs when it is written. Each returns "".
                ResetGmailLabels();
            }
            else if (reader.IsName("GmailAddMessageLabels") && !reader.IsRead())
            {
                AddGmailLabels(reader.GetRawString());
            }
            else if (reader.IsName("GmailUnsetMessageLabels") && reader.IsRead())
            {
                RemoveGmailLabels();
            }
            else if (reader.IsName("GmailId") && reader.IsRead())
            {
                // The Gmail values come from the messageInfos entry at the reader's index. Actions
                // 9 and 19 fill those entries through OnMessage.
                result = ((GmailMessageInfo)messageInfos[reader.GetIndex()]).GetGmailId();
            }
            else if (reader.IsName("GmailLabels") && reader.IsRead())
            {
                result = ((GmailMessageInfo)messageInfos[reader.GetIndex()]).GetLabels();
            }
            else if (reader.IsName("GmailThreadId") && reader.IsRead())
            {
                result = ((GmailMessageInfo)messageInfos[reader.GetIndex()]).GetThreadId();
            }
            else
            {
                result = base.GetOption(reader);
            }
            return result;
        }

        /// <summary>
        /// Connects and logs in through action 2. If sendIdCommand is set and the server lists ID,
        /// it then identifies the client. HasCapability may run CAPABILITY first, because
        /// connecting clears the cached list. With a Gmail profile and no X-GM-EXT-1 on the server,
        /// the session is disconnected before error 635 is thrown.
        /// </summary>
        public override void VerifyCapabilities()
        {
            StartAction(2);
            if (sendIdCommand && HasCapability("ID"))
            {
                string command = "ID (\"name\" \"IPWorksIMAP\")";
                SendRawCommand(command);
            }
            if (this.profile.Contains("gmail") && !HasCapability("X-GM-EXT-1"))
            {
                Disconnect();
                throw new PgpException(635, "Gmail extensions are not supported: Connection aborted.");
            }
        }

        /// <summary>
        /// Runs action 9 with searchOnly set, so no per-message FETCH is sent. It returns the text
        /// of searchResult after the first two space-separated words. For example, "* SEARCH 3 7 9"
        /// returns "3 7 9", and a reply with no ids returns "". searchOnly is set back to false
        /// afterwards, not to its earlier value.
        /// </summary>
        private string RunSimpleSearch()
        {
            searchOnly = true;
            try
            {
                this.Search(this.searchCriteria);
                int index = this.searchResult.IndexOf(" ", StringComparison.Ordinal);
                if (index == -1)
                {
                    return "";
                }
                index = this.searchResult.IndexOf(" ", index + 1, StringComparison.Ordinal);
                if (index == -1)
                {
                    return "";
                }
                return ArrayUtilities.SubstringFrom(this.searchResult, index + 1);
            }
            finally
            {
                searchOnly = false;
            }
        }

        /// <summary>
        /// Action 3 sends LOGOUT and closes the socket, and does nothing when already disconnected.
        /// RunAction never connects automatically for this action.
        /// </summary>
        public override void Disconnect()
        {
            StartAction(3);
        }

        /// <summary>
        /// Actions 23, 24 and 25 replace, add or remove flags on messageSet, using messageFlags or
        /// the Gmail keyword.
        /// </summary>
        public void ReplaceFlags()
        {
            StartAction(23);
        }

        public void Search(string criteria)
        {
            this.searchCriteria = criteria != null ? criteria : "";
            StartAction(9);
        }

        public void AddFlags(string flags)
        {
            // messageFlags is overwritten before the STORE, so the flags sent are exactly the
            // argument, and they remain afterwards as the current flags.
            messageFlags = flags;
            StartAction(24);
        }

        public void RemoveFlags()
        {
            StartAction(25);
        }

        /// <summary>
        /// The part id goes straight to RunAction as its argument. Action 51 builds BODY[part.MIME]
        /// from that argument, not from the partId field.
        /// </summary>
        public void FetchPartMime(string part)
        {
            RunAction(51, part);
        }

        public void SendRawCommand(string command)
        {
            rawCommand = command != null ? command : "";
            // With IDLE enabled, a raw "IDLE" in any letter case becomes action 52 so the idle
            // handling applies. Any other text is sent verbatim as action 28, and its untagged
            // replies are traced but not parsed.
            if (this.idleEnabled && ArrayUtilities.EqualsIgnoreCase(command, "IDLE"))
            {
                StartAction(52);
            }
            else
            {
                StartAction(28);
            }
        }

        public void SetMailboxName(string name)
        {
            this.mailbox = name != null ? name : "";
        }

        /// <summary>
        /// Counts the stored message entries, not the messages in the mailbox. The EXISTS count is
        /// kept separately in messageCount, and messageInfoLimit can keep this count lower.
        /// </summary>
        public int GetMessageCount()
        {
            int count = messageInfos.Count;
            return count;
        }

        public int GetPartCount()
        {
            int count = messageParts.Count;
            return count;
        }

        public int GetListCount()
        {
            int count = this.mailboxes.Count;
            return count;
        }

        public string GetHostName()
        {
            string host = GetServerName();
            return host;
        }

        public void SetSortCharset(string charset)
        {
            SetCharsetName(charset);
        }

        public string GetFlags()
        {
            string flags = messageFlags;
            return flags;
        }

        public string GetMessageSet()
        {
            string value = messageSet;
            return value;
        }

        public void SetMessageSet(string value)
        {
            // A different or null set clears the transfer encodings learned for the previous set,
            // so a later body fetch does not decode with an encoding that belongs to another
            // message. Setting the same value again keeps them.
            if (!(value != null && value.Equals(messageSet)))
            {
                contentEncoding = this.partEncoding = "";
            }
            messageSet = value != null ? value : "";
        }

        /// <summary>
        /// Decodes the body buffer. If a fetch recorded a charset in bodyCharset, that charset is
        /// used after alias mapping; otherwise the Codec decodes it. Any decoding failure becomes a
        /// warning, and the bytes are then decoded with a null charset, so a caller always gets
        /// text.
        /// </summary>
        public string GetBodyText()
        {
            try
            {
                if (bodyCharset.Length > 0)
                {
                    return ArrayUtilities.DecodeString(bodyBuffer.ToArray(), ResolveCharsetAlias(bodyCharset));
                }
                return Codec.Decode(bodyBuffer.ToArray());
            }
            catch (Exception ex)
            {
                PgpException error = new PgpException(ex);
                RaiseWarning(error.GetCode(), error.GetMessageText());
                return ArrayUtilities.DecodeString(bodyBuffer.ToArray(), null);
            }
        }

        /// <summary>
        /// Used to prepare APPEND (action 10) and to clear the body in search-only mode. The text
        /// is encoded with the Codec into bodyBuffer. bodyCharset is cleared so GetBodyText decodes
        /// with the Codec again rather than with a charset learned from an earlier fetch.
        /// </summary>
        public void SetBodyText(string text)
        {
            string value = text != null ? text : "";
            bodyBuffer.Write(Codec.Encode(value));
            bodyCharset = "";
        }

        /// <summary>
        /// Sets both flags together. ProcessBodyLine needs decodeBodyParts for any decoding, and
        /// for whole-message text (action 21) it also needs autoDecodeText.
        /// </summary>
        public void SetDecodeBodyParts(bool value)
        {
            decodeBodyParts = value;
            autoDecodeText = value;
        }

        public void SetAutoDecodeHeaders(bool value)
        {
            autoDecodeHeaders = value;
        }

        public bool GetAutoDecodeHeaders()
        {
            bool value = autoDecodeHeaders;
            return value;
        }

        public void SetKeepAlive(bool value)
        {
            keepAlive = value;
        }

        public void SetPassword(string value)
        {
            password = value != null ? value : "";
        }

        public string GetSortCriteria()
        {
            string value = sortCriteria;
            return value;
        }

        /// <summary>
        /// Strips outer parentheses, including repeated ones, because ApplySort adds exactly one
        /// pair back. For example, "((ARRIVAL))" becomes "(ARRIVAL)" and then "ARRIVAL". A "(" with
        /// no matching ")" at the end is dropped by itself, so "(FROM" becomes "FROM". Null becomes
        /// "", which turns sorting off.
        /// </summary>
        public void SetSortCriteria(string criteria)
        {
            if (criteria == null)
            {
                criteria = "";
            }
            while (criteria.StartsWith("(", StringComparison.Ordinal))
            {
                int length = criteria.Length;
                if (criteria[length - 1] == ')')
                {
                    length--;
                }
                criteria = ArrayUtilities.SubstringRange(criteria, 1, length);
            }
            sortCriteria = criteria;
        }

        public void SetUserName(string name)
        {
            this.userName = name != null ? name : "";
        }

        protected internal override int GetPendingBytes()
        {
            int pending = 0;
            return pending;
        }

        /// <summary>
        /// Reads one response line through the base. When that line ends in an IMAP literal marker
        /// {n}, it also reads exactly n raw bytes and the text that follows them. All the pieces
        /// are joined into a single responseLine, so the parsers see a whole untagged reply.
        /// ProcessSettings is flagged as reading a literal for the whole call, and the finally
        /// block clears the flag even when a read throws.
        /// </summary>
        internal override void ReadLiteral()
        {
            try
            {
                ProcessSettings.SetReadingLiteral(true);
                // Body fetches read one line at a time here, because ParseBodyResponse counts the
                // literal bytes itself.
                if (currentAction == 21 || currentAction == 22)
                {
                    base.ReadLiteral();
                    return;
                }
                ModeListBuilder builder = new ModeListBuilder();
                while (true)
                {
                    base.ReadLiteral();
                    builder.Append(responseLine);
                    // A line that does not end in "}" carries no literal, so the collected text is
                    // complete.
                    if (!responseLine.EndsWith("}", StringComparison.Ordinal))
                    {
                        break;
                    }
                    // The size is the number between the last "{" and the closing "}". For
                    // example, "* 1 FETCH (RFC822.HEADER {342}" gives 342, which also becomes the
                    // progress total. A size of 0 skips the byte loop and goes on to read the next
                    // line.
                    int start = responseLine.LastIndexOf("{", StringComparison.Ordinal) + 1;
                    int size = int.Parse(ArrayUtilities.SubstringRange(responseLine, start, responseLine.Length - 1));
                    builder.Append("\r\n");
                    transfers[1].Total = size;
                    if (size > 0)
                    {
                        if (currentAction != 19)
                        {
                            OnBeginProgress(1);
                        }
                        // With no line terminator the base hands over raw bytes, so a literal
                        // containing CRLF does not end the read early.
                        SetLineTerminator(ByteDefaults.Empty);
                        lock (syncRoot)
                        {
                            int received = 0;
                            while (received < size)
                            {
                                // Each round asks for at most GetMaxReadSize bytes and records
                                // that count as the pending literal. OnDataReceived subtracts each
                                // arriving block from it and disables receiving once it reaches
                                // zero.
                                int wanted = size - received;
                                wanted = Math.Min(wanted, GetMaxReadSize());
                                ProcessSettings.SetPendingLiteral(wanted);
                                EnableReceive(true);
                                PumpEvents();
                                if (receiveBuffer.GetLength() > 0)
                                {
                                    // Only the wanted count is taken from receiveBuffer. Any bytes
                                    // beyond it stay there for the next read.
                                    int count = Math.Min(wanted, receiveBuffer.GetLength());
                                    received += count;
                                    string chunk = ArrayUtilities.GetAsciiString(receiveBuffer.Peek(0, count));
                                    receiveBuffer.Remove(0, count);
                                    // Action 19 reads message metadata literals, so no transfer
                                    // progress is reported for it.
                                    if (currentAction != 19)
                                    {
                                        OnBodyChunk(1, received, chunk);
                                    }
                                    builder.Append(chunk);
                                }
                            }
                            EnableReceive(false);
                        }
                        if (currentAction != 19)
                        {
                            this.OnEndProgress(1);
                        }
                        ProcessSettings.SetPendingLiteral(0);
                        // Line mode is restored, and the loop reads the text after the literal,
                        // which may itself end in another {n}.
                        SetLineTerminator(ByteDefaults.CrLf);
                    }
                }
                // The pieces, with a CRLF placed after each {n} marker, form the single
                // responseLine handed to the parsers.
                responseLine = builder.Build();
            }
            finally
            {
                ProcessSettings.SetReadingLiteral(false);
            }
        }

        /// <summary>
        /// Returns 0 for null, empty, non-numeric or out-of-range text, so a malformed count in a
        /// reply never stops parsing. ParseLong below follows the same rule.
        /// </summary>
        internal static int ParseInt(string text)
        {
            try
            {
                return int.Parse(text);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        internal static long ParseLong(string text)
        {
            try
            {
                return long.Parse(text);
            }
            catch (Exception)
            {
                return 0L;
            }
        }

        /// <summary>
        /// Reads a parenthesised IMAP parameter list as alternating name and value tokens and
        /// returns the value of the first name matching case-insensitively. For example, ("CHARSET"
        /// "utf-8" "NAME" "a.txt") with "NAME" gives "a.txt". The value passes through
        /// DecodeHeaderValue, so NIL becomes "" and encoded words may be decoded. A missing name,
        /// or a final name with no value, gives "".
        /// </summary>
        private string GetParameter(byte[] list, string name)
        {
            ByteTokenReader reader = new ByteTokenReader(list, true);
            while (reader.HasMore())
            {
                string key = DecodeToken(reader.NextToken());
                if (!reader.HasMore())
                {
                    return "";
                }
                string value = DecodeToken(reader.NextToken());
                if (ArrayUtilities.EqualsIgnoreCase(key, name))
                {
                    return this.DecodeHeaderValue(value);
                }
            }
            return "";
        }

        /// <summary>
        /// In a multipart BODYSTRUCTURE the child parts come first as lists, and the subtype is the
        /// first token that is not a list. For example, ((...)(...) "ALTERNATIVE" ...) yields
        /// ALTERNATIVE, with the quotes removed by CopyUnquoted.
        /// </summary>
        private string GetMultipartSubtype(byte[] data)
        {
            byte[] token = null;
            ResultBuffer buffer = new ResultBuffer();
            ByteTokenReader reader = new ByteTokenReader(data, true);
            while (reader.HasMore() && (token == null || token[0] == '('))
            {
                token = reader.NextList(false);
            }
            if (token != null)
            {
                ByteTokenReader.CopyUnquoted(token, 0, buffer);
            }
            return buffer.GetString();
        }

        /// <summary>
        /// Response tokens are decoded with the codec charset when one is set by
        /// ApplyCharsetOption; otherwise they are treated as ASCII.
        /// </summary>
        private string DecodeToken(byte[] data)
        {
            string text;
            if (Codec.GetCharset().Length > 0)
            {
                text = Codec.Decode(data, 0, data.Length);
            }
            else
            {
                text = ArrayUtilities.GetAsciiString(data);
            }
            return text;
        }

        /// <summary>
        /// Parses untagged replies to SELECT, EXAMINE, NOOP and IDLE by their second and third
        /// tokens. "* FLAGS (...)" stores the flag list, "* 23 EXISTS" sets messageCount to 23, "*
        /// 2 RECENT" sets recentCount, and an "* OK" line may carry the UIDVALIDITY code. Any other
        /// line is ignored.
        /// </summary>
        private void ParseSelectResponse()
        {
            ByteTokenReader reader = new ByteTokenReader(ArrayUtilities.ToAsciiBytes(responseLine));
            reader.NextToken();
            string first = DecodeToken(reader.NextToken());
            string second = DecodeToken(reader.NextToken());
            if (ArrayUtilities.EqualsIgnoreCase(first, "FLAGS"))
            {
                mailboxFlags = second;
            }
            else if (ArrayUtilities.EqualsIgnoreCase(second, "EXISTS"))
            {
                messageCount = ParseInt(first);
            }
            else if (ArrayUtilities.EqualsIgnoreCase(second, "RECENT"))
            {
                recentCount = ParseInt(first);
            }
            else if (ArrayUtilities.EqualsIgnoreCase(first, "OK"))
            {
                // The keyword is found case-insensitively in a lowered copy, and the value is cut
                // from the original up to "]". For example, "* OK [UIDVALIDITY 42] ..." gives
                // "42". A line without the keyword or the closing bracket leaves uidValidity
                // unchanged.
                int start = responseLine.ToLower(CultureInfo.InvariantCulture).IndexOf("uidvalidity", StringComparison.Ordinal);
                if (start == -1)
                {
                    return;
                }
                start += "uidvalidity".Length;
                int end = responseLine.IndexOf("]", start, StringComparison.Ordinal);
                if (end == -1)
                {
                    return;
                }
                uidValidity = ArrayUtilities.SubstringRange(responseLine, start, end).Trim();
            }
        }

        /// <summary>
        /// Mailbox status updates (EXISTS, RECENT, EXPUNGE) can arrive during LIST or LSUB, and
        /// they are consumed first. A reply such as * LIST (\HasNoChildren) "/" "Work" is then read
        /// as flags, delimiter and name. The name is turned back from modified UTF-7 when that
        /// option is on.
        /// </summary>
        private void ParseListResponse()
        {
            if (HandleMailboxUpdate())
            {
                return;
            }
            ByteTokenReader reader = new ByteTokenReader(ArrayUtilities.ToAsciiBytes(responseLine));
            reader.NextToken();
            reader.NextToken();
            string flags = DecodeToken(reader.NextToken());
            string delimiter = DecodeToken(reader.NextToken());
            string name = DecodeMailbox(DecodeToken(reader.NextToken()));
            OnListEntry(name, delimiter, flags);
        }

        /// <summary>
        /// Parses "from=to" pairs separated by commas into the flat pair array, one slot pair per
        /// input pair. For example, "gb2312=GBK,x=y" gives ["gb2312","GBK","x","y"]. Null, empty,
        /// or text with no "=" clears all aliases. A name with no "=" gets an empty target, and a
        /// pair whose split does not fit leaves its slots null.
        /// </summary>
        private void SetCharsetAliases(string value)
        {
            if (ArrayUtilities.IsNullOrEmpty(value) || !value.Contains("="))
            {
                charsetAliases = null;
                return;
            }
            string[] pairs = ArrayUtilities.Split(value, ",", true, false);
            charsetAliases = new string[pairs.Length * 2];
            for (int i = 0; i < pairs.Length; i++)
            {
                string[] parts = ArrayUtilities.Split(pairs[i], "=", true, false);
                if (parts.Length == 2 || (parts.Length == 1 && !ArrayUtilities.IsNullOrEmpty(parts[0])))
                {
                    charsetAliases[i * 2] = parts[0];
                    charsetAliases[i * 2 + 1] = parts.Length > 1 ? parts[1] : "";
                }
            }
        }

        /// <summary>
        /// Rebuilds the comma-joined "from=to" text from the pair array for the CharsetAlias
        /// option, skipping slots that have no name.
        /// </summary>
        private string GetCharsetAliases()
        {
            if (charsetAliases == null || charsetAliases.Length < 2)
            {
                return "";
            }
            string result = "";
            for (int i = 0; i < charsetAliases.Length - 1; i += 2)
            {
                if (result.Length > 0)
                {
                    result += ",";
                }
                if (!ArrayUtilities.IsNullOrEmpty(charsetAliases[i]))
                {
                    result += charsetAliases[i];
                    result += "=";
                    result += charsetAliases[i + 1];
                }
            }
            return result;
        }

        /// <summary>
        /// Reuses the normal FETCH parsing for a line supplied by the caller. suppressEvents stops
        /// the MessageInfo and MessagePart events, and it is set back to false even when parsing
        /// throws.
        /// </summary>
        private void ParseFetchInfoResponse(string response)
        {
            suppressEvents = true;
            try
            {
                ProcessFetch(response);
            }
            finally
            {
                suppressEvents = false;
            }
        }

        private string GetLastFetchResponse()
        {
            string response = this.lastFetchResponse;
            return response;
        }

        /// <summary>
        /// Scans the pairs with a case-sensitive match, and the first matching name wins; a charset
        /// with no match is returned unchanged. With "gb2312=GBK", for example, "gb2312" maps to
        /// "GBK" but "GB2312" does not.
        /// </summary>
        private string ResolveCharsetAlias(string charset)
        {
            if (charsetAliases != null && charsetAliases.Length >= 2 && charset != null)
            {
                for (int i = 0; i < charsetAliases.Length - 1; i += 2)
                {
                    if (charset.Equals(charsetAliases[i]))
                    {
                        return charsetAliases[i + 1];
                    }
                }
            }
            return charset;
        }

        /// <summary>
        /// Reads one ENVELOPE address list entry, which holds name, route, mailbox and host. The
        /// route is skipped and the address is built as mailbox@host, while the display name gets
        /// header decoding.
        /// </summary>
        private MailAddressInfo ParseAddress(byte[] data)
        {
            ByteTokenReader reader = new ByteTokenReader(data, true);
            string rawName = DecodeToken(reader.NextToken());
            string name = this.DecodeHeaderValue(rawName);
            reader.NextToken();
            string address = DecodeToken(reader.NextToken()) + "@" + DecodeToken(reader.NextToken());
            MailAddressInfo info = new MailAddressInfo(name, address, "", 0);
            return info;
        }

        /// <summary>
        /// Turns an ENVELOPE address list into a display string joined with ", ". NIL, empty input
        /// and "()" give "". The loop stops at the first empty list the reader returns.
        /// </summary>
        private string FormatAddressList(byte[] data)
        {
            data = this.StripNil(data);
            if (data.Length <= 0 || (data.Length == 2 && data[0] == '(' && data[1] == ')'))
            {
                return "";
            }
            ByteTokenReader reader = new ByteTokenReader(data, true);
            byte[] item = reader.NextList(false);
            ModeListBuilder builder = new ModeListBuilder(ParseAddress(item).Format());
            while ((item = reader.NextList(false)).Length > 0)
            {
                builder.Append(", ").Append(ParseAddress(item).Format());
            }
            return builder.Build();
        }

        /// <summary>
        /// Same traversal as FormatAddressList, but it keeps each address as an object so
        /// ParseEnvelope can tag its kind. NIL or "()" gives an empty collection.
        /// </summary>
        private HeaderCollection ParseAddressList(byte[] data)
        {
            HeaderCollection list = new HeaderCollection();
            data = this.StripNil(data);
            if (data.Length <= 0 || (data.Length == 2 && data[0] == '(' && data[1] == ')'))
            {
                return list;
            }
            ByteTokenReader reader = new ByteTokenReader(data, true);
            byte[] item = reader.NextList(false);
            list.Add(ParseAddress(item));
            while ((item = reader.NextList(false)).Length > 0)
            {
                list.Add(ParseAddress(item));
            }
            return list;
        }

        /// <summary>
        /// Walks the IMAP ENVELOPE fields in their fixed order: date, subject, from, sender,
        /// reply-to, to, cc, bcc, in-reply-to and message-id. Each field is read positionally, so
        /// skipping one would shift every field after it. The message-id ends up in messageNetId,
        /// while messageId holds the sequence number or UID.
        /// </summary>
        private void ParseEnvelope(byte[] data)
        {
            ByteTokenReader reader = new ByteTokenReader(data, true);
            messageDate = StripNil(DecodeToken(reader.NextToken()));
            messageSubject = this.DecodeHeaderValue(DecodeToken(reader.NextToken()));
            this.messageFrom = FormatAddressList(reader.NextList(false));
            messageSender = FormatAddressList(reader.NextList(false));
            this.messageReplyTo = FormatAddressList(reader.NextList(false));
            HeaderCollection to = ParseAddressList(reader.NextList(false));
            for (int i = 0; i < to.Count; i++)
            {
                MailAddressInfo address = (MailAddressInfo)to[i];
                // Kinds 0, 1 and 2 mark To, Cc and Bcc recipients. The shared recipients
                // collection is only appended to; ClearMessageFields empties it before each
                // message.
                address.SetKind(0);
                recipients.Add(address);
            }
            HeaderCollection cc = ParseAddressList(reader.NextList(false));
            for (int i = 0; i < cc.Count; i++)
            {
                MailAddressInfo address = (MailAddressInfo)cc[i];
                address.SetKind(1);
                recipients.Add(address);
            }
            HeaderCollection bcc = ParseAddressList(reader.NextList(false));
            for (int i = 0; i < bcc.Count; i++)
            {
                MailAddressInfo address = (MailAddressInfo)bcc[i];
                address.SetKind(2);
                recipients.Add(address);
            }
            messageInReplyTo = StripNil(DecodeToken(reader.NextToken()));
            messageNetId = StripNil(DecodeToken(reader.NextToken()));
        }

        private bool HandleMailboxUpdate()
        {
            bool handled = HandleUntagged("");
            return handled;
        }

        /// <summary>
        /// Recognises untagged mailbox status lines of the form "* n KEYWORD". EXISTS and RECENT
        /// update the counters, and EXPUNGE is simply consumed. Each of them returns true, so
        /// callers skip their own parsing for those lines.
        /// </summary>
        private bool HandleUntagged(string extra)
        {
            ByteTokenReader reader = new ByteTokenReader(ArrayUtilities.ToAsciiBytes(responseLine));
            reader.NextToken();
            string number = DecodeToken(reader.NextToken());
            string keyword = DecodeToken(reader.NextToken());
            if (ArrayUtilities.EqualsIgnoreCase(keyword, "EXISTS"))
            {
                messageCount = ParseInt(number);
                return true;
            }
            if (ArrayUtilities.EqualsIgnoreCase(keyword, "RECENT"))
            {
                recentCount = ParseInt(number);
                return true;
            }
            if (ArrayUtilities.EqualsIgnoreCase(keyword, "EXPUNGE"))
            {
                return true;
            }
            // The search passes "FETCH" here, so unsolicited FETCH updates that arrive during
            // SEARCH are consumed instead of being taken as the search result.
            if (!ArrayUtilities.IsNullOrEmpty(extra) && extra.IndexOf(keyword, StringComparison.Ordinal) >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parses a BODYSTRUCTURE. A leading list means multipart, and each child part is parsed
        /// recursively with ids "1", "2" and so on. Otherwise it is a single part read positionally
        /// as type, subtype, parameters, id, description (skipped), encoding and size. That sets
        /// the message-level content type, charset, encoding and size that action 21 later uses to
        /// decode the body.
        /// </summary>
        private void ParseBodyStructure(byte[] data)
        {
            ByteTokenReader reader = new ByteTokenReader(data, true);
            messageParts.Clear();
            byte[] token = reader.NextList(false);
            if (token.Length > 0 && token[0] == '(')
            {
                string subtype = GetMultipartSubtype(data);
                messageContentType = "multipart/" + subtype;
                int index = 1;
                while (token.Length > 0 && token[0] == '(')
                {
                    ParseBodyPart(token, (index++).ToString(), subtype);
                    token = reader.NextList(false);
                }
            }
            else
            {
                messageContentType = DecodeToken(token) + "/" + DecodeToken(reader.NextToken());
                byte[] parameters = reader.NextToken();
                messageCharset = GetParameter(parameters, "CHARSET");
                string contentId = StripNil(DecodeToken(reader.NextToken()));
                reader.NextToken();
                contentEncoding = DecodeToken(reader.NextToken());
                token = reader.NextToken();
                messageSize = messageSizeLong = ParseLong(DecodeToken(token));
                // Runs only on the second FETCH of action 19. There a single-part message is
                // reported as part "1", with filename and disposition taken from the RFC822.HEADER
                // headers parsed earlier in the same response. If those headers are not parsed
                // before BODYSTRUCTURE, both values stay empty. Only the first Content-Disposition
                // header, matched case-sensitively, is examined.
                if (this.fetchMode == 56)
                {
                    string fileName = "";
                    string disposition = "";
                    for (int i = 0; i < headers.Count; i++)
                    {
                        ArmorHeader header = (ArmorHeader)headers[i];
                        if (header.GetName().Equals("Content-Disposition"))
                        {
                            disposition = header.GetValue();
                            if (disposition.StartsWith("attachment", StringComparison.Ordinal))
                            {
                                HeaderCollection dispositionParameters = ContentTypeParameter.Parse(disposition);
                                for (int j = 0; j < dispositionParameters.Count; j++)
                                {
                                    ContentTypeParameter parameter = (ContentTypeParameter)dispositionParameters[j];
                                    if (parameter.NameEquals("filename"))
                                    {
                                        fileName = parameter.GetValue();
                                    }
                                }
                            }
                            break;
                        }
                    }
                    string parameterText = DecodeToken(InlineLiterals(parameters));
                    this.OnMessagePart("1", messageSize, messageContentType, fileName, contentEncoding, parameterText, "", contentId, disposition);
                }
            }
        }

        /// <summary>
        /// Rewrites IMAP literals inside a token so the literal text appears inline. For example,
        /// ("NAME" {5}CRLFab.cd) becomes ("NAME" ab.cd). Data containing no "{" or no "}" is
        /// returned as it is.
        /// </summary>
        private byte[] InlineLiterals(byte[] data)
        {
            int position = 0;
            byte[] open = new byte[] { 123 };
            byte[] close = new byte[] { 125 };
            if (data.Length == 0 || ResultBuffer.IndexOf(data, open, 0) < 0 || ResultBuffer.IndexOf(data, close, 0) < 0)
            {
                return data;
            }
            ResultBuffer buffer = new ResultBuffer();
            while (position < data.Length)
            {
                int openIndex = ResultBuffer.IndexOf(data, open, position);
                if (openIndex < position)
                {
                    buffer.AppendRange(data, position, data.Length);
                    break;
                }
                buffer.AppendRange(data, position, openIndex);
                int closeIndex = ResultBuffer.IndexOf(data, close, openIndex);
                if (closeIndex > openIndex)
                {
                    position = closeIndex + 1;
                    string sizeText = ArrayUtilities.GetAsciiString(data, openIndex + 1, closeIndex - openIndex - 1);
                    int size = ParseInt(sizeText);
                    // A literal is recognised only when a positive size is followed by CRLF.
                    // Otherwise the "{n}" text is copied unchanged and scanning continues after
                    // it. A "{" with no later "}" is copied one byte at a time.
                    if (size > 0 && data[position] == 13 && data[position + 1] == 10)
                    {
                        buffer.AppendRange(data, position + 2, position + size);
                    }
                    else
                    {
                        buffer.AppendRange(data, openIndex, position);
                        continue;
                    }
                    position += size;
                }
                else
                {
                    buffer.AppendRange(data, openIndex, openIndex + 1);
                    position = openIndex + 1;
                }
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// Parses one BODYSTRUCTURE part and reports it through OnMessagePart. Nested multiparts
        /// get dotted ids: part "2" with two children gives "2.1" and "2.2". An empty part id (used
        /// for an embedded message) gives plain "1", "2". multipartSubtype carries the parent's
        /// subtype into each child's report.
        /// </summary>
        private void ParseBodyPart(byte[] data, string part, string multipartSubtype)
        {
            ByteTokenReader reader = new ByteTokenReader(data, true);
            byte[] token = reader.NextList(false);
            if (token.Length > 0 && token[0] == '(')
            {
                string subtype = GetMultipartSubtype(data);
                int index = 1;
                while (token.Length > 0 && token[0] == '(')
                {
                    string prefix = part.Length != 0 ? part + "." : part;
                    ParseBodyPart(token, prefix + (index++), subtype);
                    token = reader.NextList(false);
                }
            }
            else
            {
                string contentType = DecodeToken(token).ToLower(CultureInfo.InvariantCulture) + '/' + DecodeToken(reader.NextToken()).ToLower(CultureInfo.InvariantCulture);
                byte[] parameters = InlineLiterals(reader.NextToken());
                string parameterText = DecodeToken(parameters);
                string contentId = StripNil(DecodeToken(reader.NextToken()));
                reader.NextToken();
                string encoding = DecodeToken(reader.NextToken());
                long size = ParseLong(DecodeToken(reader.NextToken()));
                byte[] disposition = ByteDefaults.Empty;
                // An embedded message/rfc822 part carries the inner message's envelope, body
                // structure and line count after its size. The part itself is reported first, and
                // then its inner body is parsed recursively.
                if (ArrayUtilities.EqualsIgnoreCase(contentType, "message/rfc822"))
                {
                    reader.NextToken();
                    byte[] body = reader.NextList(false);
                    reader.NextToken();
                    if (reader.HasMore())
                    {
                        reader.NextToken();
                    }
                    if (reader.HasMore())
                    {
                        disposition = this.StripNil(reader.NextToken());
                    }
                    disposition = InlineLiterals(disposition);
                    this.OnMessagePart(part, size, contentType, "", encoding, parameterText, multipartSubtype, contentId, DecodeToken(disposition));
                    if (body.Length == 0)
                    {
                        return;
                    }
                    string childPart;
                    // An inner single-part body is numbered part + ".1". An inner multipart reuses
                    // the outer id, so its children become "2.1", "2.2" and so on, as in the IMAP
                    // part-numbering rules.
                    if (body.Length > 1 && body[1] != '(')
                    {
                        childPart = part + ".1";
                    }
                    else
                    {
                        childPart = part;
                    }
                    ParseBodyPart(body, childPart, "");
                }
                else
                {
                    // The parameter token keeps its surrounding parentheses, so one byte is
                    // trimmed from each end before GetParameter searches for NAME.
                    byte[] parameterList = ByteDefaults.Empty;
                    if (parameters.Length - 2 >= 0)
                    {
                        parameterList = new byte[parameters.Length - 2];
                        ArrayCopier.Copy(parameters, 1, parameterList, 0, parameters.Length - 2);
                    }
                    if (contentType.StartsWith("text/", StringComparison.Ordinal))
                    {
                        reader.NextToken();
                    }
                    if (reader.HasMore())
                    {
                        reader.NextToken();
                    }
                    if (reader.HasMore())
                    {
                        disposition = this.StripNil(reader.NextToken());
                    }
                    string fileName = GetParameter(parameterList, "NAME");
                    // By default, a filename from Content-Disposition replaces the NAME parameter.
                    // With useAttachmentNameParam, the disposition is searched only when NAME is
                    // empty and a disposition exists.
                    if (!useAttachmentNameParam || (fileName.Length == 0 && disposition.Length > 0))
                    {
                        string dispositionName = "";
                        bool extended = false;
                        // The first pass looks for FILENAME and the second for the RFC 2231 form
                        // FILENAME*. The loop exits after the second pass whether or not a name
                        // was found.
                        while (true)
                        {
                            ByteTokenReader dispositionReader = new ByteTokenReader(disposition, true);
                            while (dispositionReader.HasMore() && dispositionName.Length == 0)
                            {
                                dispositionName = GetParameter(dispositionReader.NextToken(), "FILENAME" + (extended ? "*" : ""));
                            }
                            if (dispositionName.Length > 0)
                            {
                                if (extended && autoDecodeHeaders)
                                {
                                    dispositionName = DecodeRfc2231(dispositionName);
                                }
                                break;
                            }
                            if (extended)
                            {
                                break;
                            }
                            extended = true;
                        }
                        if (dispositionName.Length > 0)
                        {
                            fileName = dispositionName;
                        }
                    }
                    disposition = InlineLiterals(disposition);
                    this.OnMessagePart(part, size, contentType, fileName, encoding, parameterText, multipartSubtype, contentId, DecodeToken(disposition));
                }
            }
        }

        /// <summary>
        /// Decodes an RFC 2231 value of the form charset'language'percent-encoded-text. For
        /// example, utf-8''a%20b.txt gives "a b.txt", decoded as UTF-8. Without two separate
        /// quotes, the whole value is percent-decoded with no charset. Each "%" followed by two
        /// characters is read as a hex byte, and any other byte is copied as it is.
        /// </summary>
        private string DecodeRfc2231(string value)
        {
            if (ArrayUtilities.IsNullOrEmpty(value))
            {
                return value;
            }
            int first = value.IndexOf("'", StringComparison.Ordinal);
            int last = value.LastIndexOf("'", StringComparison.Ordinal);
            string charset = "";
            if (first != last && first != -1 && last != -1)
            {
                charset = ArrayUtilities.SubstringRange(value, 0, first);
                value = ArrayUtilities.SubstringFrom(value, last + 1);
            }
            if (ArrayUtilities.IsNullOrEmpty(value))
            {
                return value;
            }
            byte[] bytes = ArrayUtilities.GetBytes(value, Codec.GetCharset());
            ResultBuffer buffer = new ResultBuffer();
            for (int i = 0; i < bytes.Length; i++)
            {
                byte current = bytes[i];
                if (current == '%' && i + 2 < bytes.Length)
                {
                    buffer.AppendByte((byte)(ArrayUtilities.ParseHex(Codec.Decode(bytes, i + 1, 2)) & 255L));
                    i += 2;
                }
                else
                {
                    buffer.AppendByte(current);
                }
            }
            return ArrayUtilities.DecodeString(buffer.ToArray(), charset);
        }

        private void HandleFetch()
        {
            ProcessFetch(responseLine);
        }

        /// <summary>
        /// Entry point for every FETCH reply, live or supplied through an option. Mailbox status
        /// lines are consumed first, and the raw text is kept for the FetchMessageInfoResp option.
        /// Then it reads "*", the sequence number and "FETCH", and hands the item list to the
        /// MIME-header parser for action 50 or to ParseMessageInfo otherwise.
        /// </summary>
        private void ProcessFetch(string response)
        {
            if (HandleMailboxUpdate())
            {
                return;
            }
            this.lastFetchResponse = response;
            ByteTokenReader reader = new ByteTokenReader(ArrayUtilities.ToAsciiBytes(response), false);
            reader.NextToken();
            string number = DecodeToken(reader.NextToken());
            reader.NextToken();
            ByteTokenReader items = new ByteTokenReader(reader.NextList(false), true);
            if (currentAction != 50)
            {
                // When the configured items ask for BODY or BODYSTRUCTURE, a reply that lacks them
                // is ignored rather than reported as an empty message. With the default items, for
                // example, a FETCH carrying only FLAGS is dropped.
                if (fetchOption.Contains("BODY") && !response.Contains("BODY"))
                {
                    return;
                }
                this.ParseMessageInfo(number, items);
            }
            else
            {
                this.ParsePartMime(items);
            }
        }

        /// <summary>
        /// For action 50, scans the reply for BODY[partId.MIME] and takes the
        /// Content-Transfer-Encoding and the Content-Type charset from those headers.
        /// ProcessBodyLine and ParseBodyResponse then use them when a later part fetch (action 22)
        /// decodes the part. Nothing is taken unless decodeBodyParts is on.
        /// </summary>
        private void ParsePartMime(ByteTokenReader items)
        {
            string key;
            while ((key = DecodeToken(items.NextToken())).Length > 0)
            {
                string value = DecodeToken(items.NextList(false));
                if (decodeBodyParts && ArrayUtilities.EqualsIgnoreCase(key, "BODY[" + partId + ".MIME]"))
                {
                    HeaderUtil parsed = new HeaderUtil(value);
                    for (int i = 0; i < parsed.GetCount(); i++)
                    {
                        string name = parsed.GetName(i);
                        if (ArrayUtilities.EqualsIgnoreCase(name, "Content-Transfer-Encoding"))
                        {
                            this.partEncoding = parsed.GetValue(i);
                        }
                        else if (ArrayUtilities.EqualsIgnoreCase(name, "Content-Type"))
                        {
                            HeaderCollection parameters = ContentTypeParameter.Parse(parsed.GetValue(i));
                            for (int j = 0; j < parameters.Count; j++)
                            {
                                ContentTypeParameter parameter = (ContentTypeParameter)parameters[j];
                                if (parameter.NameEquals("charset"))
                                {
                                    this.partCharset = parameter.GetValue();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For action 51, skips "*", the number and "FETCH", then takes the first BODY item as the
        /// part's raw MIME header text. It stores the trimmed text for the
        /// FetchMessageMIMEPartHeaders option and parses it into the headers collection, which is
        /// emptied first.
        /// </summary>
        private void ParsePartHeaders()
        {
            headers.Clear();
            ByteTokenReader reader = new ByteTokenReader(ArrayUtilities.ToAsciiBytes(responseLine));
            reader.NextToken();
            reader.NextToken();
            reader.NextToken();
            ByteTokenReader items = new ByteTokenReader(reader.NextList(false), true);
            string key;
            while ((key = DecodeToken(items.NextToken())).Length > 0)
            {
                if (key.StartsWith("BODY", StringComparison.Ordinal))
                {
                    string value = DecodeToken(items.NextList(false));
                    this.partHeaders = value.Trim();
                    ProcessHeaders(this.partHeaders);
                    break;
                }
            }
        }

        /// <summary>
        /// Resets the per-message fields before each FETCH reply is parsed, so a field missing from
        /// one message's reply does not keep the value of the message before it.
        /// </summary>
        private void ClearMessageFields()
        {
            messageId = "";
            messageSubject = "";
            messageContentType = "";
            messageCharset = "";
            contentEncoding = "";
            messageInReplyTo = "";
            messageNetId = "";
            messageFlags = "";
            this.messageFrom = "";
            messageSender = "";
            this.messageReplyTo = "";
            messageDate = "";
            internalDate = "";
            bodyBuffer = new ResultBuffer();
            bodyCharset = "";
            gmailMsgId = "";
            gmailThreadId = "";
            gmailLabels = "";
            headers.Clear();
            messageSize = 0L;
            recipients = new HeaderCollection();
            messageParts.Clear();
        }

        /// <summary>
        /// Fills the per-message fields from one FETCH item list. messageId starts as the sequence
        /// number and is replaced by the UID when the reply carries one. BODY and BODYSTRUCTURE
        /// both go to the structure parser, and RFC822.HEADER fills the headers collection.
        /// </summary>
        private void ParseMessageInfo(string number, ByteTokenReader items)
        {
            ClearMessageFields();
            messageId = number;
            string key;
            while ((key = DecodeToken(items.NextToken())).Length > 0)
            {
                byte[] raw = items.NextList(false);
                string value = DecodeToken(raw);
                if (ArrayUtilities.EqualsIgnoreCase(key, "UID"))
                {
                    messageId = value;
                }
                else if (ArrayUtilities.EqualsIgnoreCase(key, "FLAGS"))
                {
                    messageFlags = StripNil(value);
                }
                else if (ArrayUtilities.EqualsIgnoreCase(key, "INTERNALDATE"))
                {
                    internalDate = StripNil(value);
                }
                else if (ArrayUtilities.EqualsIgnoreCase(key, "RFC822.SIZE"))
                {
                    messageSize = messageSizeLong = ParseLong(value);
                }
                else if (ArrayUtilities.EqualsIgnoreCase(key, "ENVELOPE"))
                {
                    ParseEnvelope(raw);
                }
                else if (ArrayUtilities.EqualsIgnoreCase(key, "BODY") || ArrayUtilities.EqualsIgnoreCase(key, "BODYSTRUCTURE"))
                {
                    ParseBodyStructure(raw);
                }
                else if (ArrayUtilities.EqualsIgnoreCase(key, "X-GM-THRID"))
                {
                    gmailThreadId = StripNil(value);
                }
                else if (ArrayUtilities.EqualsIgnoreCase(key, "X-GM-MSGID"))
                {
                    gmailMsgId = StripNil(value);
                }
                else if (ArrayUtilities.EqualsIgnoreCase(key, "X-GM-LABELS"))
                {
                    gmailLabels = DecodeMailbox(StripNil(value));
                }
                else if (ArrayUtilities.EqualsIgnoreCase(key, "RFC822.HEADER"))
                {
                    ProcessHeaders(StripNil(value));
                }
            }
            // The second FETCH of action 19 only gathers part details, so the message has already
            // been reported and is not reported again.
            if (this.fetchMode != 56)
            {
                this.OnMessage(messageId, messageSubject, messageDate, this.messageFrom, messageFlags, messageSize, gmailMsgId, gmailThreadId, gmailLabels);
            }
        }

        /// <summary>
        /// Handles replies to the header fetch (action 20). Item names are uppercased, so both
        /// BODY[HEADER] and RFC822.HEADER match the prefix test, and a UID item replaces messageId.
        /// The headers collection is emptied once per reply, before its items are read.
        /// </summary>
        private void ParseHeadersResponse()
        {
            if (HandleMailboxUpdate())
            {
                return;
            }
            headers.Clear();
            ByteTokenReader reader = new ByteTokenReader(ArrayUtilities.ToAsciiBytes(responseLine), false);
            reader.NextToken();
            reader.NextToken();
            reader.NextToken();
            reader = new ByteTokenReader(reader.NextList(false), true);
            string key;
            while ((key = DecodeToken(reader.NextToken()).ToUpper(CultureInfo.InvariantCulture)).Length > 0)
            {
                string value = DecodeToken(reader.NextList(false));
                if (key.Equals("UID"))
                {
                    messageId = value;
                }
                else if (key.StartsWith("BODY", StringComparison.Ordinal) || key.StartsWith("RFC822", StringComparison.Ordinal))
                {
                    ProcessHeaders(value.Trim());
                }
            }
        }

        /// <summary>
        /// Unfolds the header text, splits it into lines and adds each line as a header, or as a
        /// continuation of the previous header when the line has no name. Empty text and NIL are
        /// ignored. When includeHeaders is set and an output target exists, each line with CRLF is
        /// also written out, with progress events, followed by a blank line.
        /// </summary>
        private void ProcessHeaders(string text)
        {
            if (text == null || text.Trim().Length == 0 || text.Trim().Equals("NIL"))
            {
                return;
            }
            int position = 0;
            if (includeHeaders && base.HasOutputTarget())
            {
                transfers[1].Total = text.Length + 4;
                OnBeginProgress(1);
            }
            string unfolded = ArrayUtilities.Unfold(text);
            string[] lines = ArrayUtilities.SplitOn(unfolded, "\r\n");
            for (int i = 0; i < lines.Length; i++)
            {
                if (includeHeaders && base.HasOutputTarget())
                {
                    try
                    {
                        WriteOutput(ArrayUtilities.GetBytes(lines[i], Codec.GetCharset()), ByteDefaults.CrLf);
                    }
                    catch (PgpException error)
                    {
                        this.SetLastError(error);
                        FireError(error);
                    }
                    position += lines[i].Length + 2;
                    OnBodyChunk(1, position, lines[i] + "\r\n");
                }
                string name = "";
                string value = lines[i];
                // A line starting with whitespace, or with no colon, keeps an empty name, and
                // AddHeader appends it to the last header. A line such as ":X-Tag" becomes a
                // header named X-Tag with an empty value only when ignoreEmptyHeaderFields is on.
                if (!char.IsWhiteSpace(lines[i][0]))
                {
                    int colon = lines[i].IndexOf(":", StringComparison.Ordinal);
                    if (colon > 0)
                    {
                        name = ArrayUtilities.SubstringRange(value, 0, colon);
                        value = ArrayUtilities.SubstringFrom(value, colon + 1);
                    }
                    else if (colon == 0 && ignoreEmptyHeaderFields)
                    {
                        name = ArrayUtilities.SubstringFrom(value, colon + 1).Trim();
                        value = "";
                    }
                }
                string decoded = this.DecodeHeaderValue(value);
                // The last argument is true when decoding left the value equal to its trimmed raw
                // text.
                AddHeader(name, decoded, decoded.Equals(value.Trim()));
            }
            if (includeHeaders && base.HasOutputTarget())
            {
                try
                {
                    WriteOutput(ByteDefaults.Empty, ByteDefaults.CrLf);
                }
                catch (PgpException error)
                {
                    this.SetLastError(error);
                    FireError(error);
                }
                position += 2;
                OnBodyChunk(1, position, "\r\n");
                this.OnEndProgress(1);
            }
        }

        /// <summary>
        /// Format 1 is Base64 and is decoded directly. Other formats go through the shared
        /// transform, with line wrapping off; ProcessBodyLine uses format 2 for quoted-printable. A
        /// failure inside the transform yields no bytes instead of an exception.
        /// </summary>
        private byte[] DecodeContent(int format, string text)
        {
            if (format == 1)
            {
                return ArrayUtilities.FromBase64(text);
            }
            transform.SetWrapLines(false);
            transform.SetInput(Codec.Encode(text));
            transform.SetFormat(format);
            try
            {
                transform.Run(1);
            }
            catch (PgpException)
            {
                return ByteDefaults.Empty;
            }
            return transform.GetOutput();
        }

        /// <summary>
        /// Decodes one body line when decoding applies, then writes it to the output target or
        /// appends it to bodyBuffer, and reports progress. For action 21 the message encoding from
        /// BODYSTRUCTURE is used only if autoDecodeText is set. Other body fetches use the encoding
        /// learned by action 50. A PgpException raised while decoding is reported, and that line is
        /// dropped.
        /// </summary>
        private void ProcessBodyLine(string line, int position)
        {
            byte[] bytes = null;
            bool appendLineBreak = true;
            try
            {
                string encoding = "";
                if (decodeBodyParts)
                {
                    if (currentAction == 21)
                    {
                        if (autoDecodeText)
                        {
                            encoding = contentEncoding;
                        }
                    }
                    else
                    {
                        encoding = this.partEncoding;
                    }
                }
                if (encoding != null && encoding.Length > 0)
                {
                    if (ArrayUtilities.EqualsIgnoreCase(encoding, "quoted-printable"))
                    {
                        bytes = DecodeContent(2, line);
                        // A quoted-printable line ending in "=" is a soft break, so no CRLF is
                        // added. For example, "Hel=" followed by "lo" rebuilds "Hello".
                        appendLineBreak = !line.EndsWith("=", StringComparison.Ordinal);
                    }
                    else if (ArrayUtilities.EqualsIgnoreCase(encoding, "base64"))
                    {
                        bytes = DecodeContent(1, line);
                        // Base64 lines decode to raw bytes with no line structure, so no CRLF is
                        // added.
                        appendLineBreak = false;
                    }
                    else if (!ArrayUtilities.EqualsIgnoreCase(encoding, "7bit") && !ArrayUtilities.EqualsIgnoreCase(encoding, "8bit") && !ArrayUtilities.EqualsIgnoreCase(encoding, "binary"))
                    {
                        // 7bit, 8bit and binary need no decoding. Any other name raises warning
                        // 317, and the line passes through unchanged.
                        RaiseWarning(317, "Unknown content encoding \"" + encoding + "\".");
                    }
                }
            }
            catch (PgpException error)
            {
                FireError(error);
                this.SetLastError(error);
                return;
            }
            if (bytes == null)
            {
                bytes = Codec.Encode(line);
            }
            if (appendLineBreak)
            {
                byte[] combined = new byte[bytes.Length + 2];
                ArrayCopier.Copy(bytes, 0, combined, 0, bytes.Length);
                ArrayCopier.Copy(ByteDefaults.CrLf, 0, combined, bytes.Length, 2);
                bytes = combined;
                line += "\r\n";
            }
            if (base.HasOutputTarget())
            {
                try
                {
                    WriteOutput(bytes, ByteDefaults.Empty);
                }
                catch (PgpException error)
                {
                    this.SetLastError(error);
                    FireError(error);
                }
            }
            else
            {
                bodyBuffer.Append(bytes);
            }
            OnBodyChunk(1, position, line);
        }

        /// <summary>
        /// Receives the body for actions 21 and 22. The reply carries the body either as a literal
        /// announced by a trailing {n} or as a quoted string on the same line. A literal is read
        /// line by line until n bytes are counted. Headers may be split off first, each line is
        /// decoded and stored, and the charset for GetBodyText is chosen at the end.
        /// </summary>
        private void ParseBodyResponse()
        {
            if (HandleMailboxUpdate())
            {
                return;
            }
            int size = -1;
            int position = 0;
            if (responseLine.EndsWith("}", StringComparison.Ordinal))
            {
                size = int.Parse(ArrayUtilities.SubstringRange(responseLine, responseLine.LastIndexOf("{", StringComparison.Ordinal) + 1, responseLine.Length - 1));
            }
            else
            {
                int depth = 0;
                bool quoted = false;
                // Counts parentheses outside quoted strings, skipping escaped characters inside
                // quotes. A balanced line holds its whole value, which is the last token.
                for (int i = 0; i < responseLine.Length; i++)
                {
                    char current = responseLine[i];
                    if (current == '"')
                    {
                        quoted = !quoted;
                    }
                    else if (quoted && current == '\\')
                    {
                        i++;
                    }
                    else if (current == '(')
                    {
                        depth++;
                    }
                    else if (current == ')')
                    {
                        depth--;
                    }
                }
                ByteTokenReader reader = new ByteTokenReader(ArrayUtilities.ToAsciiBytes(responseLine));
                string last = DecodeToken(reader.PeekLast());
                // Only a quoted last token is body text. For example, * 1 FETCH (BODY[TEXT] "hi")
                // gives "hi", while an unquoted value such as NIL ends without touching the body.
                if (depth == 0)
                {
                    if (ArrayUtilities.IsNullOrEmpty(last))
                    {
                        return;
                    }
                    int index = responseLine.LastIndexOf(last, StringComparison.Ordinal);
                    if (index > 0 && responseLine[index - 1] == '"')
                    {
                        responseLine = last;
                    }
                    else
                    {
                        return;
                    }
                }
            }
            // A fresh buffer is made for each body. When writing to a local file without headers,
            // the file is rewound so the body starts at its beginning.
            bodyBuffer = new ResultBuffer();
            if (base.HasOutputTarget() && !includeHeaders)
            {
                try
                {
                    if (base.localFile.Length != 0)
                    {
                        SeekOutput(0L);
                    }
                }
                catch (PgpException error)
                {
                    this.SetLastError(error);
                    FireError(error);
                }
            }
            transfers[1].Total = size;
            OnBeginProgress(1);
            // With FetchTextAndHeaders on a whole-message fetch, the text up to the first blank
            // line is parsed into headers and the rest becomes the body. When headers are also
            // being written to output, the split is skipped.
            bool splitHeaders = fetchTextAndHeaders && !includeHeaders && currentAction == 21;
            if (size < 0)
            {
                if (splitHeaders && responseLine.Contains("\r\n\r\n"))
                {
                    int index = responseLine.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    ProcessHeaders(ArrayUtilities.SubstringRange(responseLine, 0, index));
                    responseLine = ArrayUtilities.SubstringFrom(responseLine, index + 4);
                }
                ProcessBodyLine(responseLine, position);
            }
            else
            {
                StringBuilder pending = splitHeaders ? new StringBuilder() : null;
                while (position < size)
                {
                    ReadLiteral();
                    // The last line read also holds the text that follows the literal, so it is
                    // cut to the bytes still owed. For example, with size 7 and "abc" already
                    // counted as 5, the line "de)" is cut to "de".
                    if (position + responseLine.Length > size)
                    {
                        responseLine = ArrayUtilities.SubstringRange(responseLine, 0, size - position);
                    }
                    position += responseLine.Length + 2;
                    if (splitHeaders)
                    {
                        pending.Append(responseLine + "\r\n");
                        // Lines are collected until the blank line appears. The headers before it
                        // are parsed, and any body text after it continues through
                        // ProcessBodyLine.
                        int index = pending.ToString().IndexOf("\r\n\r\n", StringComparison.Ordinal);
                        if (index < 0)
                        {
                            continue;
                        }
                        responseLine = pending.ToString();
                        ProcessHeaders(ArrayUtilities.SubstringRange(responseLine, 0, index));
                        responseLine = ArrayUtilities.SubstringFrom(responseLine, index + 4);
                        splitHeaders = false;
                        if (responseLine.Length <= 0)
                        {
                            continue;
                        }
                    }
                    ProcessBodyLine(responseLine, position);
                }
            }
            this.OnEndProgress(1);
            // A whole-message fetch uses the charset from the message's BODYSTRUCTURE, and a part
            // fetch uses the charset found by action 50 when decoding is on. Otherwise GetBodyText
            // falls back to the Codec.
            if (currentAction == 21 && messageCharset.Length > 0)
            {
                bodyCharset = messageCharset;
            }
            else if (decodeBodyParts && this.partCharset.Length > 0)
            {
                bodyCharset = this.partCharset;
            }
            else
            {
                bodyCharset = "";
            }
        }

        /// <summary>
        /// Reads "* ACL mailbox user rights user rights ..." and raises one MailboxACL event for
        /// each user and rights pair. Mailbox status lines are consumed first.
        /// </summary>
        private void ParseAclResponse()
        {
            if (HandleMailboxUpdate())
            {
                return;
            }
            ByteTokenReader reader = new ByteTokenReader(ArrayUtilities.ToAsciiBytes(responseLine));
            reader.NextToken();
            reader.NextToken();
            string mailboxName = DecodeMailbox(DecodeToken(reader.NextToken()));
            string user = "";
            string rights = "";
            while (reader.HasMore())
            {
                user = DecodeToken(reader.NextToken());
                rights = DecodeToken(reader.NextToken());
                this.OnFolderItem(mailboxName, user, rights);
            }
        }

        /// <summary>
        /// Sends one SASL step. The trace shows only asterisks of the same length, so the secret
        /// never reaches the trace. The reply traced and checked is whatever responseLine holds
        /// after the base Send returns. With requireOk, anything other than this command's tagged
        /// OK throws 311.
        /// </summary>
        private void SendSaslResponse(string response, bool requireOk)
        {
            this.OnTrace(0, new string('*', response.Length));
            base.Send(response, "\r\n");
            this.OnTrace(1, responseLine);
            if (requireOk && !responseLine.StartsWith(commandTag + " OK ", StringComparison.Ordinal))
            {
                throw new PgpException(311, "IMAP protocol error. " + responseLine + ".");
            }
        }

        /// <summary>
        /// Sends one tagged command and, when readResponse is set, reads replies until this
        /// command's tag comes back. Untagged lines go to the parser chosen by fetchMode and
        /// currentAction, a tagged OK ends the loop, and a tagged NO or BAD throws 311. An empty
        /// argument is sent as "" so the word count of the command stays intact.
        /// </summary>
        private void SendCommand(string command, string argument, string secondArgument, string literal, bool readResponse)
        {
            ModeListBuilder line = new ModeListBuilder();
            ModeListBuilder maskedLine = new ModeListBuilder();
            // The tag is the incremented counter as text. With commandTag at 4, for example, the
            // line becomes "5 SELECT ...", and "5 OK ..." ends the read loop.
            string tag = ArrayUtilities.IntToString(commandTag = commandTag + 1);
            line.Append(tag).Append(' ');
            line.Append(command);
            if (argument != null)
            {
                line.Append(" ").Append(argument.Length > 0 ? argument : "\"\"");
            }
            if (secondArgument != null)
            {
                line.Append(" ");
                // For LOGIN the trace copy ends in asterisks, one per character of the password,
                // or two for an empty one, so the password never reaches the trace.
                if (command.Equals("LOGIN"))
                {
                    maskedLine.Append(line.Build());
                    int maskLength = secondArgument.Length > 0 ? secondArgument.Length : 2;
                    for (int i = 0; i < maskLength; i++)
                    {
                        maskedLine.Append('*');
                    }
                }
                line.Append(secondArgument.Length > 0 ? secondArgument : "\"\"");
            }
            // A literal is announced by its byte count as encoded by the Codec. The server's
            // continuation reply is read before the literal and its CRLF are sent.
            if (literal != null)
            {
                int literalSize = Codec.Encode(literal).Length;
                line.Append(" {").Append(literalSize).Append("}");
            }
            string text = line.Build();
            if (command.Equals("LOGIN"))
            {
                this.OnTrace(0, maskedLine.Build());
            }
            else
            {
                this.OnTrace(0, text);
            }
            Send(text + "\r\n");
            if (readResponse)
            {
                ReadLiteral();
            }
            if (literal != null)
            {
                this.OnTrace(1, responseLine);
                this.OnTrace(0, literal);
                Send(literal);
                SendBytes(ByteDefaults.CrLf);
            }
            while (readResponse)
            {
                this.OnTrace(1, responseLine);
                if (responseLine.StartsWith("*", StringComparison.Ordinal))
                {
                    // During the SORT run by ApplySort, a search keeps the raw line. Any other
                    // action turns "* SORT 4 2 9" into the message set "4,2,9".
                    if (this.fetchMode == 30)
                    {
                        if (currentAction == 9)
                        {
                            this.searchResult = responseLine;
                        }
                        else
                        {
                            SetMessageSet(responseLine.StartsWith("* SORT ", StringComparison.Ordinal) ? ArrayUtilities.SubstringFrom(responseLine, 7).Replace(' ', ',') : "");
                        }
                    }
                    else if (this.fetchMode == 56)
                    {
                        HandleFetch();
                    }
                    else
                    {
                        switch (currentAction)
                        {
                            case 1:
                            case 4:
                            case 5:
                            case 52:
                                ParseSelectResponse();
                                break;
                            // A search with fetchMode 29 routes the per-id FETCH replies to the
                            // FETCH parser. Otherwise the untagged SEARCH or SORT line becomes
                            // searchResult.
                            case 9:
                                if (this.fetchMode == 29)
                                {
                                    HandleFetch();
                                }
                                else if (!HandleUntagged("FETCH"))
                                {
                                    this.searchResult = responseLine;
                                }
                                break;
                            case 15:
                            case 16:
                                this.ParseListResponse();
                                break;
                            case 19:
                            case 50:
                                HandleFetch();
                                break;
                            case 20:
                                ParseHeadersResponse();
                                break;
                            case 21:
                            case 22:
                                ParseBodyResponse();
                                break;
                            case 31:
                                ParseAclResponse();
                                break;
                            case 51:
                                ParsePartHeaders();
                                break;
                            case 54:
                                this.capabilities = responseLine;
                                break;
                        }
                    }
                }
                else if (responseLine.StartsWith("+", StringComparison.Ordinal))
                {
                    // During login a "+" continuation hands control back to RunAction, which reads
                    // the challenge from responseLine. In other actions the loop keeps reading.
                    if (currentAction == 2)
                    {
                        break;
                    }
                }
                else if (responseLine.StartsWith(tag, StringComparison.Ordinal))
                {
                    if (responseLine.StartsWith(tag + " OK ", StringComparison.Ordinal))
                    {
                        break;
                    }
                    throw new PgpException(311, "IMAP protocol error. " + responseLine + ".");
                }
                ReadLiteral();
            }
        }

        private void SendCommand(string command)
        {
            SendCommand(command, null, null, null);
        }

        private void SendCommand(string command, string argument)
        {
            SendCommand(command, argument, null, null);
        }

        private void SendCommand(string command, string argument, string secondArgument)
        {
            SendCommand(command, argument, secondArgument, null);
        }

        private void SendCommand(string command, string argument, string secondArgument, string literal)
        {
            SendCommand(command, argument, secondArgument, literal, true);
        }

        /// <summary>
        /// Ends IDLE by sending DONE with receiving paused, and sets action 55 so OnDataReceived
        /// watches for the tagged completion. With wait set, events are pumped until OnDataReceived
        /// sets the action back to 0, and then the connection is closed when closeAfterIdle is set,
        /// ignoring any error. Without wait it returns at once.
        /// </summary>
        private void EndIdle(bool wait)
        {
            EnableReceive(false);
            currentAction = 55;
            Send("DONE\r\n");
            this.OnTrace(0, "DONE");
            EnableReceive(true);
            while (currentAction != 0 && wait)
            {
                PumpEvents();
            }
            if (closeAfterIdle && wait)
            {
                try
                {
                    this.ForceClose(false, false);
                }
                catch (PgpException)
                {
                }
            }
        }

        /// <summary>
        /// Actions that work on messages need a prior SELECT or EXAMINE. Otherwise they fail with
        /// 314 before anything is sent.
        /// </summary>
        internal void RequireSelectedMailbox()
        {
            if (!mailboxSelected)
            {
                throw new PgpException(314, "Please select a mailbox first.");
            }
        }

        /// <summary>
        /// A configured sort runs first and may replace messageSet with the sorted ids. The
        /// emptiness check therefore applies to the set that will actually be sent.
        /// </summary>
        private void RequireMessageSet()
        {
            ApplySort();
            if (messageSet.Length == 0)
            {
                throw new PgpException(315, "MessageSet cannot be empty for this Action.");
            }
        }

        /// <summary>
        /// Wraps a value in parentheses unless it already starts with one. For example, "\Seen"
        /// becomes "(\Seen)".
        /// </summary>
        private string Parenthesize(string value)
        {
            if (value.StartsWith("(", StringComparison.Ordinal))
            {
                return value;
            }
            else
            {
                return "(" + value + ")";
            }
        }

        /// <summary>
        /// Adds UID to the fetch items when alwaysReturnUids is on and the items do not already
        /// name UID. For example, "(FLAGS ENVELOPE)" becomes "(FLAGS ENVELOPE UID)" and "FLAGS"
        /// becomes "(FLAGS UID)".
        /// </summary>
        private string GetFetchItems()
        {
            if (!alwaysReturnUids)
            {
                return fetchOption;
            }
            if (fetchOption.IndexOf("UID", StringComparison.Ordinal) != -1)
            {
                return fetchOption;
            }
            string items = Parenthesize(fetchOption);
            if (items.EndsWith(")", StringComparison.Ordinal))
            {
                items = ArrayUtilities.SubstringRange(items, 0, items.Length - 1);
            }
            items += " UID)";
            return items;
        }

        public void StartAction(int action)
        {
            RunAction(action);
        }

        internal override void SetConnectionState()
        {
            base.connectionState = 3;
        }

        private void RunAction(int action)
        {
            RunAction(action, "");
        }

        /// <summary>
        /// Runs one action end to end. Action 0 cancels instead. Under syncRoot it refuses a second
        /// action and connects first when needed. It then sends the IMAP commands for the action,
        /// with argument used only by action 51, and always clears the action state in the finally
        /// block.
        /// </summary>
        private void RunAction(int action, string argument)
        {
            if (action == 0)
            {
                CancelAction();
                return;
            }
            lock (syncRoot)
            {
                // While IDLE (52) is active, a new request does not run. It only sends DONE to end
                // IDLE and returns, so the caller has to start the action again once the IDLE
                // command completes.
                if (!(currentAction == 0 || action == 0 || currentAction == 52))
                {
                    throw new PgpException(312, "Busy performing current action.");
                }
                if (currentAction == 52)
                {
                    Send("DONE\r\n");
                    this.OnTrace(0, "DONE");
                    return;
                }
                ResetError();
                // Every action except connect (2) and disconnect (3) connects and logs in first.
                // Because syncRoot is reentrant, the nested call can take the lock while it is
                // already held.
                if (!IsConnected() && action != 2 && action != 3)
                {
                    RunAction(2);
                }
                currentAction = action;
                this.fetchMode = 0;
            }
            try
            {
                switch (action)
                {
                    case 1:
                        this.SendCommand("NOOP");
                        break;
                    // IDLE blocks inside SendCommand until a tagged reply arrives. The timeout is
                    // set to 0 and the owner thread is released for that period, so another call
                    // can send DONE. The finally block restores both.
                    case 52:
                        {
                            int timeout = this.GetTimeout();
                            this.SetTimeout(0);
                            Thread owner = this.OwnerThread;
                            this.ReleaseOwnerThread();
                            try
                            {
                                this.SendCommand("IDLE");
                            }
                            finally
                            {
                                this.SetTimeout(timeout);
                                this.SetOwnerThread(owner);
                            }
                            break;
                        }
                    case 2:
                        {
                            // Capabilities are cleared on each new connection so HasCapability
                            // asks this server again.
                            if (!IsConnected())
                            {
                                this.OnTrace(2, "Connecting to IMAP server.");
                                this.capabilities = "";
                                mailboxSelected = false;
                                OpenSocket();
                                bool greetingRead = false;
                                int sslMode = GetSslStartMode();
                                // Mode 0 on port 143 becomes 2. Modes 0 and 1 start TLS right
                                // after the socket opens, before the greeting. Mode 2 reads the
                                // greeting in plain text, sends STARTTLS and then starts TLS, and
                                // mode 3 stays plain. The greeting is read afterwards unless mode
                                // 2 has already read it.
                                if (sslMode == 0 && this.GetRemotePort() == 143)
                                {
                                    sslMode = 2;
                                }
                                switch (sslMode)
                                {
                                    case 0:
                                        this.StartTls();
                                        break;
                                    case 2:
                                        ReadLiteral();
                                        greetingRead = true;
                                        this.OnTrace(1, responseLine);
                                        this.SendCommand("STARTTLS");
                                        this.StartTls();
                                        break;
                                    case 1:
                                        this.StartTls();
                                        break;
                                    case 3:
                                        break;
                                }
                                if (!greetingRead)
                                {
                                    ReadLiteral();
                                    this.OnTrace(1, responseLine);
                                }
                            }
                            // Login runs whether or not the socket was already open. Each SASL
                            // case relies on SendCommand stopping at the server's "+" line during
                            // action 2, so responseLine holds the challenge.
                            switch (this.authMechanism)
                            {
                                case 0:
                                    SendCommand("LOGIN", ByteTokenReader.Quote(this.userName, true), ByteTokenReader.Quote(password, false));
                                    break;
                                // The challenge after "+ " is Base64-decoded and used, together
                                // with the user name and password, to compute the CRAM-MD5
                                // response, which must be answered with OK.
                                case 1:
                                    {
                                        this.SendCommand("AUTHENTICATE CRAM-MD5");
                                        string challenge = ArrayUtilities.SubstringFrom(responseLine, responseLine.IndexOf(" ", StringComparison.Ordinal) + 1);
                                        string response = ArrayUtilities.GetAsciiString(ComputeCramMd5(ArrayUtilities.DecodeBase64Bytes(challenge), this.userName, password));
                                        SendSaslResponse(response, true);
                                        break;
                                    }
                                // NTLM takes two rounds. The first token is built without a
                                // challenge, and the second from the server's reply, which must be
                                // answered with OK.
                                case 2:
                                    this.SendCommand("AUTHENTICATE NTLM");
                                    SendSaslResponse(this.ComputeSaslToken("NTLM", this.userName, password, GetServerName(), ""), false);
                                    SendSaslResponse(this.ComputeSaslToken("NTLM", this.userName, password, GetServerName(), ArrayUtilities.SubstringFrom(responseLine, responseLine.IndexOf(" ", StringComparison.Ordinal))), true);
                                    break;
                                case 3:
                                case 4:
                                    {
                                        this.SendCommand("AUTHENTICATE PLAIN");
                                        SessionAuth plain = new SessionAuth();
                                        plain.SetMode(1);
                                        SendSaslResponse(plain.ComputeAuthorization(this.userName, password, this.authorizationIdentity), true);
                                        break;
                                    }
                                // The XOAUTH2 token is sent with the command. On failure the
                                // server replies "+ " with a Base64 detail. An empty response is
                                // sent to finish the exchange, and 311 is thrown with the decoded
                                // detail.
                                case 7:
                                    {
                                        BearerAuth bearer = new BearerAuth();
                                        bearer.SetMode(1);
                                        SendCommand("AUTHENTICATE XOAUTH2", bearer.ComputeAuthorization(this.userName, password, this.authorizationIdentity));
                                        if (responseLine.StartsWith("+ ", StringComparison.Ordinal))
                                        {
                                            string detail = ArrayUtilities.SubstringFrom(responseLine, 2);
                                            detail = detail.Trim();
                                            detail = ArrayUtilities.GetAsciiString(ArrayUtilities.FromBase64(detail));
                                            SendSaslResponse("\r\n", false);
                                            throw new PgpException(311, "IMAP protocol error.  Invalid SASL XOAUTH2 credentials. " + detail + ".");
                                        }
                                        break;
                                    }
                                // The DIGEST-MD5 response is sent without line breaks because it
                                // goes on one line. The second, empty response acknowledges the
                                // server's final step and must be answered with OK.
                                case 5:
                                    {
                                        DigestAuth digest = new DigestAuth();
                                        digest.SetMode(1);
                                        digest.SetDigestUri("imap/" + GetHostName());
                                        this.SendCommand("AUTHENTICATE DIGEST-MD5");
                                        digest.ParseChallenge(ArrayUtilities.SubstringFrom(responseLine, responseLine.IndexOf(" ", StringComparison.Ordinal) + 1));
                                        string digestResponse = digest.ComputeAuthorization(this.userName, password, this.authorizationIdentity);
                                        SendSaslResponse(digestResponse.Replace("\r\n", ""), false);
                                        SendSaslResponse("", true);
                                        break;
                                    }
                                // When no service principal is configured, it defaults to "IMAP4/"
                                // plus the server name.
                                case 6:
                                    {
                                        this.SendCommand("AUTHENTICATE GSSAPI");
                                        string principal = GetServicePrincipal();
                                        if (principal == null || principal.Length == 0)
                                        {
                                            principal = "IMAP4/" + GetServerName();
                                        }
                                        SendSaslResponse(this.ComputeSaslToken("Kerberos", this.userName, password, principal, ""), false);
                                        SendSaslResponse(this.ContinueKerberos(ArrayUtilities.SubstringFrom(responseLine, responseLine.IndexOf(" ", StringComparison.Ordinal) + 1), this.userName), true);
                                        break;
                                    }
                            }
                            break;
                        }
                    case 3:
                        if (IsConnected())
                        {
                            this.SendCommand("LOGOUT");
                            this.OnTrace(2, "Forcing disconnection from IMAP server.");
                            this.CloseConnection(false);
                        }
                        break;
                    // The counters and uidValidity are cleared first so they reflect only this
                    // SELECT's untagged replies. mailboxSelected becomes true only after the
                    // tagged OK, because a NO or BAD reply throws before that line.
                    case 4:
                        mailboxFlags = "";
                        messageCount = recentCount = 0;
                        uidValidity = "";
                        SendCommand("SELECT", EncodeMailbox(this.mailbox));
                        mailboxSelected = true;
                        break;
                    case 5:
                        mailboxFlags = "";
                        messageCount = recentCount = 0;
                        SendCommand("EXAMINE", EncodeMailbox(this.mailbox));
                        mailboxSelected = true;
                        break;
                    case 6:
                        SendCommand("CREATE", EncodeMailbox(this.mailbox));
                        break;
                    case 7:
                        SendCommand("DELETE", EncodeMailbox(this.mailbox));
                        break;
                    case 8:
                        SendCommand("RENAME", EncodeMailbox(this.mailbox), EncodeMailbox(newMailboxName));
                        break;
                    // Runs a SEARCH, or a SORT when sortCriteria is set, and then reports the
                    // matches. In search-only mode every id is reported bare. Otherwise each id is
                    // fetched with its own FETCH command, and the FETCH parser reports it.
                    case 9:
                        {
                            RequireSelectedMailbox();
                            this.searchResult = "";
                            messageInfos.Clear();
                            string command = "";
                            string criteria = this.searchCriteria;
                            // SORT needs a charset and criteria. The charset defaults to UTF-8 and
                            // the criteria to ALL, and the Gmail search terms are added only to
                            // SEARCH.
                            if (sortCriteria.Length > 0)
                            {
                                string charset = GetCharsetName();
                                if (charset.Length == 0)
                                {
                                    charset = "UTF-8";
                                }
                                command = "SORT (" + sortCriteria + ") " + charset;
                                if (criteria.Length == 0)
                                {
                                    criteria = "ALL";
                                }
                            }
                            else
                            {
                                command = "SEARCH";
                                criteria = this.AddGmailCriteria(criteria);
                            }
                            if (useUids || alwaysReturnUids)
                            {
                                command = "UID " + command;
                            }
                            SendCommand(command, criteria);
                            string id;
                            // The per-message fields are blanked so OnMessage reports only ids.
                            // The first two tokens, "*" and SEARCH or SORT, are skipped. messageId
                            // is left empty afterwards.
                            if (searchOnly)
                            {
                                messageSubject = messageContentType = contentEncoding = messageId = messageInReplyTo = messageNetId = messageFlags = this.messageFrom = messageSender = this.messageReplyTo = messageDate = internalDate = gmailMsgId = gmailThreadId = gmailLabels = "";
                                SetBodyText("");
                                messageSize = 0L;
                                headers.Clear();
                                recipients.Clear();
                                ByteTokenReader reader = new ByteTokenReader(ArrayUtilities.ToAsciiBytes(this.searchResult));
                                reader.NextToken();
                                reader.NextToken();
                                while ((id = DecodeToken(reader.NextToken())).Length > 0)
                                {
                                    messageId = id;
                                    this.OnMessage(messageId, "", "", "", "", 0L, "", "", "");
                                }
                                messageId = "";
                            }
                            else
                            {
                                ByteTokenReader reader = new ByteTokenReader(ArrayUtilities.ToAsciiBytes(this.searchResult));
                                reader.NextToken();
                                reader.NextToken();
                                // With fetchMode 29, SendCommand sends each FETCH reply to
                                // ProcessFetch. fetchOption is sent as it is, and with UID FETCH
                                // the server includes the UID in each reply anyway.
                                this.fetchMode = 29;
                                string fetchCommand = useUids || alwaysReturnUids ? "UID FETCH" : "FETCH";
                                while ((id = DecodeToken(reader.NextToken())).Length > 0)
                                {
                                    SendCommand(fetchCommand, id, fetchOption);
                                }
                            }
                            break;
                        }
                    // The message to append is built from the headers, folded at 72 characters
                    // with a blank line after them, followed by the body text. Flags and the
                    // internal date are optional. A date without surrounding quotes gets them, so
                    // "D" becomes "\"D\"". The message travels as a literal.
                    case 10:
                        {
                            RequireSelectedMailbox();
                            string message = (headers.Count > 0 ? BuildHeaderBlock(true) + "\r\n" : "") + this.GetBodyText();
                            string options = null;
                            if (messageFlags != null && messageFlags.Length > 0)
                            {
                                options = Parenthesize(messageFlags);
                            }
                            if (appendDateTime != null && appendDateTime.Length > 0)
                            {
                                if (options != null && options.Length > 0)
                                {
                                    options += " ";
                                }
                                else
                                {
                                    options = "";
                                }
                                if (!appendDateTime.StartsWith("\"", StringComparison.Ordinal))
                                {
                                    options += "\"";
                                }
                                options += appendDateTime;
                                if (!appendDateTime.EndsWith("\"", StringComparison.Ordinal))
                                {
                                    options += "\"";
                                }
                            }
                            SendCommand("APPEND", EncodeMailbox(this.mailbox), options, message);
                            break;
                        }
                    case 11:
                        RequireSelectedMailbox();
                        RequireMessageSet();
                        SendCommand(useUids ? "UID COPY" : "COPY", messageSet, EncodeMailbox(this.mailbox));
                        break;
                    // A Gmail profile moves by sequence number with MOVE. Otherwise the messages
                    // are copied and then flagged \Deleted, and they stay in the source mailbox
                    // until an EXPUNGE (action 13).
                    case 26:
                        RequireSelectedMailbox();
                        RequireMessageSet();
                        if (this.profile.Contains("gmail") && !useUids)
                        {
                            SendCommand("MOVE", messageSet, EncodeMailbox(this.mailbox));
                        }
                        else
                        {
                            SendCommand(useUids ? "UID COPY" : "COPY", messageSet, EncodeMailbox(this.mailbox));
                            SendCommand(useUids ? "UID STORE" : "STORE", messageSet, "+FLAGS (\\Deleted)");
                        }
                        break;
                    case 27:
                        RequireSelectedMailbox();
                        RequireMessageSet();
                        // Only marks the messages \Deleted; EXPUNGE removes them.
                        SendCommand(useUids ? "UID STORE" : "STORE", messageSet, "+FLAGS (\\Deleted)");
                        break;
                    case 12:
                        RequireSelectedMailbox();
                        this.SendCommand("CHECK");
                        break;
                    case 13:
                        RequireSelectedMailbox();
                        this.SendCommand("EXPUNGE");
                        break;
                    case 14:
                        RequireSelectedMailbox();
                        this.SendCommand("CLOSE");
                        break;
                    case 15:
                        this.mailboxes.Clear();
                        // LIST and LSUB use an empty reference with the mailbox field as the
                        // pattern, so a mailbox value of "*" lists every mailbox.
                        SendCommand("LIST \"\"", EncodeMailbox(this.mailbox));
                        break;
                    case 16:
                        this.mailboxes.Clear();
                        SendCommand("LSUB \"\"", EncodeMailbox(this.mailbox));
                        break;
                    case 17:
                        SendCommand("SUBSCRIBE", EncodeMailbox(this.mailbox));
                        break;
                    case 18:
                        SendCommand("UNSUBSCRIBE", EncodeMailbox(this.mailbox));
                        break;
                    // Fetches message information for messageSet with the configured items, plus
                    // UID when required.
                    case 19:
                        {
                            messageInfos.Clear();
                            ClearMessageFields();
                            RequireSelectedMailbox();
                            RequireMessageSet();
                            string items = GetFetchItems();
                            SendCommand(useUids ? "UID FETCH" : "FETCH", messageSet, items);
                            // A single-part BODYSTRUCTURE adds no part on the first pass. In that
                            // case the set is fetched again with RFC822.HEADER first and fetchMode
                            // 56, so part "1" is reported with its filename and disposition. For
                            // example, "(FLAGS ... BODYSTRUCTURE)" becomes "(RFC822.HEADER FLAGS
                            // ... BODYSTRUCTURE)". Items that begin with BODYSTRUCTURE do not
                            // match the test, which looks for a leading space.
                            if (messageParts.Count == 0 && items.Contains(" BODYSTRUCTURE"))
                            {
                                this.fetchMode = 56;
                                if (items.StartsWith("(", StringComparison.Ordinal))
                                {
                                    items = ArrayUtilities.SubstringFrom(items, 1);
                                }
                                items = "(RFC822.HEADER " + items;
                                SendCommand(useUids ? "UID FETCH" : "FETCH", messageSet, items);
                            }
                            break;
                        }
                    case 20:
                        {
                            RequireSelectedMailbox();
                            RequireMessageSet();
                            string items = peekMode ? "BODY.PEEK[HEADER]" : "RFC822.HEADER";
                            if (alwaysReturnUids)
                            {
                                items = "(" + items + " UID)";
                            }
                            SendCommand(useUids ? "UID FETCH" : "FETCH", messageSet, items);
                            break;
                        }
                    case 21:
                        {
                            RequireSelectedMailbox();
                            RequireMessageSet();
                            string items;
                            // The one-based range becomes a zero-based offset and a length, always
                            // with BODY.PEEK. For example, rangeStart 11 and rangeEnd 20 give
                            // BODY.PEEK[]<10.10>.
                            if (rangeStart > 0L || rangeEnd > 0L)
                            {
                                items = "BODY.PEEK[]<" + (rangeStart == 0L ? 0L : rangeStart - 1L) + "." + (rangeEnd > 0L ? rangeEnd - rangeStart + 1L : 0L) + ">";
                            }
                            else if (fetchTextAndHeaders)
                            {
                                // peekMode chooses the BODY.PEEK forms, which leave \Seen
                                // unchanged.
                                items = peekMode ? "BODY.PEEK[]" : "RFC822";
                            }
                            else
                            {
                                items = peekMode ? "BODY.PEEK[TEXT]" : "RFC822.TEXT";
                            }
                            if (alwaysReturnUids)
                            {
                                items = "(" + items + " UID)";
                            }
                            SendCommand(useUids ? "UID FETCH" : "FETCH", messageSet, items);
                            break;
                        }
                    case 50:
                        {
                            RequireSelectedMailbox();
                            // A part id is required, and a range that ends before it starts is
                            // rejected. A start given without an end also fails, because the end
                            // of 0 is then smaller than the start.
                            if (partId.Length == 0 || rangeEnd < rangeStart)
                            {
                                throw new PgpException(315, "A valid PartId is required for this Action.");
                            }
                            string items = "BODY" + (peekMode ? ".PEEK" : "") + "[" + partId + ".MIME]";
                            SendCommand(useUids ? "UID FETCH" : "FETCH", messageSet, items);
                            break;
                        }
                    case 22:
                        {
                            RequireSelectedMailbox();
                            if (partId.Length == 0 || rangeEnd < rangeStart)
                            {
                                throw new PgpException(315, "A valid PartId is required for this Action.");
                            }
                            string items = "BODY" + (peekMode ? ".PEEK" : "") + "[" + partId + "]";
                            if (rangeStart > 0L || rangeEnd > 0L)
                            {
                                // Uses the same offset and length conversion as action 21, applied
                                // to the part section.
                                items = items + "<" + (rangeStart == 0L ? 0L : rangeStart - 1L) + "." + (rangeEnd > 0L ? rangeEnd - rangeStart + 1L : 0L) + ">";
                            }
                            SendCommand(useUids ? "UID FETCH" : "FETCH", messageSet, items);
                            break;
                        }
                    case 23:
                        RequireSelectedMailbox();
                        RequireMessageSet();
                        SendCommand(useUids ? "UID STORE" : "STORE", messageSet, this.BuildStoreFlags(23));
                        break;
                    case 24:
                        RequireSelectedMailbox();
                        RequireMessageSet();
                        SendCommand(useUids ? "UID STORE" : "STORE", messageSet, this.BuildStoreFlags(24));
                        break;
                    case 25:
                        RequireSelectedMailbox();
                        RequireMessageSet();
                        SendCommand(useUids ? "UID STORE" : "STORE", messageSet, this.BuildStoreFlags(25));
                        break;
                    case 31:
                        SendCommand("GETACL", EncodeMailbox(this.mailbox));
                        break;
                    case 32:
                        SendCommand("DELETEACL", EncodeMailbox(this.mailbox), aclUser);
                        break;
                    case 33:
                        SendCommand("SETACL", EncodeMailbox(this.mailbox), aclUser + " " + aclRights);
                        break;
                    case 51:
                        {
                            RequireSelectedMailbox();
                            RequireMessageSet();
                            this.partHeaders = "";
                            string items = "BODY" + (peekMode ? ".PEEK" : "") + "[" + argument + ".MIME]";
                            SendCommand(useUids ? "UID FETCH" : "FETCH", messageSet, items);
                            break;
                        }
                    case 28:
                        this.SendCommand(rawCommand);
                        break;
                    case 54:
                        this.SendCommand("CAPABILITY");
                        break;
                }
            }
            finally
            {
                lock (syncRoot)
                {
                    currentAction = 0;
                    this.ReleaseOwnerThread();
                    this.fetchMode = 0;
                    if (pendingError != null)
                    {
                        if (pendingError.GetCode() == 201)
                        {
                            try
                            {
                                this.ForceClose(false, false);
                            }
                            catch (PgpException)
                            {
                            }
                        }
                        ThrowPendingError();
                    }
                    // Output opened for a body or part fetch is closed once that fetch ends.
                    switch (action)
                    {
                        case 21:
                        case 22:
                            base.CloseOutput();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the STORE item for actions 23 (replace), 24 (add, "+") and 25 (remove, "-"). For
        /// example, messageFlags "\Seen" gives "+FLAGS (\Seen)" for action 24. With the Gmail
        /// keyword set, the result is "+X-GM-LABELS (...)" instead.
        /// </summary>
        private string BuildStoreFlags(int action)
        {
            string flags = "";
            if (action == 24)
            {
                flags += "+";
            }
            else if (action == 25)
            {
                flags += "-";
            }
            if (fetchKeyword.Length == 0)
            {
                flags = flags + "FLAGS " + Parenthesize(messageFlags);
            }
            else
            {
                flags = flags + fetchKeyword + " " + Parenthesize(fetchValue);
            }
            string result = flags;
            return result;
        }

        /// <summary>
        /// The name is quoted first and then turned into modified UTF-7 when that option is on. An
        /// IOException from the transform is rethrown as a PgpException.
        /// </summary>
        private string EncodeMailbox(string name)
        {
            name = ByteTokenReader.Quote(name, true);
            if (utf7MailboxNames)
            {
                try
                {
                    name = transform.EncodeMailboxName(name);
                }
                catch (System.IO.IOException ex)
                {
                    throw new PgpException(ex);
                }
            }
            return name;
        }

        /// <summary>
        /// Reverses the modified UTF-7 form for names read from LIST replies and Gmail labels. With
        /// the option off, the name is returned unchanged.
        /// </summary>
        private string DecodeMailbox(string name)
        {
            if (utf7MailboxNames)
            {
                try
                {
                    name = transform.DecodeMailboxName(name);
                }
                catch (System.IO.IOException ex)
                {
                    throw new PgpException(ex);
                }
            }
            return name;
        }

        /// <summary>
        /// With sortCriteria set, sends SORT and lets SendCommand replace messageSet with the
        /// sorted ids. The target is the current messageSet, else the search criteria, else ALL.
        /// For example, ARRIVAL with neither set gives "SORT (ARRIVAL) UTF-8 ALL", and "* SORT 4 2
        /// 9" makes messageSet "4,2,9".
        /// </summary>
        private void ApplySort()
        {
            if (sortCriteria.Length > 0)
            {
                RequireSelectedMailbox();
                this.searchResult = "";
                string criteria = (GetSortCriteria().StartsWith("(", StringComparison.Ordinal) ? "" : "(") + sortCriteria + (GetSortCriteria().EndsWith(")", StringComparison.Ordinal) ? "" : ")");
                string charset = GetCharsetName().Length > 0 ? GetCharsetName() : "UTF-8";
                string target = this.GetMessageSet().Length > 0 ? messageSet : this.searchCriteria.Length > 0 ? this.searchCriteria : "ALL";
                this.fetchMode = 30;
                string command = useUids ? "UID SORT" : "SORT";
                SendCommand(command, criteria + " " + charset + " " + target);
                this.fetchMode = 0;
            }
        }

        /// <summary>
        /// Joins the headers into "Name: value" lines, each ending in CRLF. With fold set, the
        /// Codec folds each header at 72 characters.
        /// </summary>
        internal string BuildHeaderBlock(bool fold)
        {
            string result = "";
            for (int i = 0; i < headers.Count; i++)
            {
                ArmorHeader header = (ArmorHeader)headers[i];
                if (fold)
                {
                    result = result + Codec.FoldHeader(header.GetName() + ": ", header.GetValue(), 72) + "\r\n";
                }
                else
                {
                    result = result + header.GetName() + ": " + header.GetValue() + "\r\n";
                }
            }
            return result;
        }

        /// <summary>
        /// NIL becomes "". With autoDecodeHeaders on, RFC 2047 encoded words are decoded after the
        /// Codec turns the value into raw text.
        /// </summary>
        private string DecodeHeaderValue(string value)
        {
            value = StripNil(value);
            if (value.Length <= 0)
            {
                return "";
            }
            if (autoDecodeHeaders)
            {
                return HeaderUtil.DecodeWords(Codec.ToRawString(value));
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// While IDLE is active, each complete line the base leaves in responseLine is handled here
        /// instead of by SendCommand. In state 53 the line goes to the sink, and a done answer ends
        /// IDLE without waiting. In state 55 the tagged completion line sets the action to 0,
        /// recording a non-OK result as error 311, which releases EndIdle's wait. responseLine is
        /// cleared afterwards so each line is delivered once.
        /// </summary>
        public override void OnDataReceived(byte[] data, bool complete)
        {
            base.OnDataReceived(data, complete);
            if (currentAction == 53)
            {
                if (responseLine != null)
                {
                    bool[] done = new bool[1];
                    try
                    {
                        OnLine(responseLine, done);
                    }
                    finally
                    {
                        responseLine = null;
                        if (done[0])
                        {
                            EndIdle(false);
                        }
                        else
                        {
                            EnableReceive(true);
                        }
                    }
                }
            }
            else if (currentAction == 55)
            {
                if (responseLine != null)
                {
                    if (responseLine.StartsWith(idleTag + " ", StringComparison.Ordinal))
                    {
                        this.OnTrace(1, responseLine);
                        if (!responseLine.StartsWith(idleTag + " OK ", StringComparison.Ordinal))
                        {
                            this.SetLastError(new PgpException(311, "IMAP protocol error. " + responseLine + "."));
                        }
                        idleTag = "";
                        currentAction = 0;
                    }
                    else
                    {
                        bool[] done = new bool[1];
                        OnLine(responseLine, done);
                        EnableReceive(true);
                    }
                    responseLine = null;
                }
            }
            // Counts down the literal bytes ReadLiteral is waiting for. When the count reaches
            // zero, receiving stops so ReadLiteral's loop takes exactly the literal.
            if (ProcessSettings.GetPendingLiteral() > 0)
            {
                ProcessSettings.SetPendingLiteral(ProcessSettings.GetPendingLiteral() - data.Length);
                if (ProcessSettings.GetPendingLiteral() == 0)
                {
                    EnableReceive(false);
                }
            }
        }

        /// <summary>
        /// The sink sets done[0] to true to end IDLE.
        /// </summary>
        public virtual void OnLine(string line, bool[] done)
        {
            if (eventSink != null)
            {
                eventSink.FireIdleInfo(line, done);
            }
        }

        public override void OnNotification(string message, int code, string detail, string extra)
        {
            if (eventSink != null)
            {
                eventSink.FireNotification(message, code, detail);
            }
        }

        public override void OnBeginProgress(int direction)
        {
            if (eventSink != null)
            {
                eventSink.FireStartTransfer(direction);
            }
        }

        public override void OnEndProgress(int direction)
        {
            if (eventSink != null)
            {
                eventSink.FireEndTransfer(direction);
            }
        }

        public virtual void OnHeader(string name, string value)
        {
            if (eventSink != null)
            {
                eventSink.FireHeader(name, value);
            }
        }

        /// <summary>
        /// A line without a name continues the last header, and a named line starts a new header
        /// while under headerLimit. The Header event fires for every line, stored or not.
        /// </summary>
        private void AddHeader(string name, string value, bool decoded)
        {
            if (name.Length == 0 && headers.Count > 0 && (headerLimit == -1 || headers.Count <= headerLimit))
            {
                ((ArmorHeader)ListHelper.Last(headers)).AppendValue(value, decoded);
            }
            else if (name.Length > 0 && (headerLimit == -1 || headers.Count < headerLimit))
            {
                headers.Add(new ArmorHeader(name, value));
            }
            OnHeader(name, value);
        }

        /// <summary>
        /// Every traced line, in either direction, resets the idle timer before the PITrail event.
        /// </summary>
        public override void OnTrace(int direction, string message)
        {
            this.SetIdleTime(0);
            if (eventSink != null)
            {
                eventSink.FirePITrail(direction, message);
            }
        }

        public void OnFolderItem(string mailboxName, string user, string rights)
        {
            if (eventSink != null)
            {
                eventSink.FireMailboxAcl(mailboxName, user, rights);
            }
        }

        /// <summary>
        /// Stores the mailbox while under mailboxLimit. The MailboxList event fires either way.
        /// </summary>
        public virtual void OnListEntry(string name, string delimiter, string flags)
        {
            if (mailboxLimit == -1 || (mailboxLimit > 0 && GetListCount() < mailboxLimit))
            {
                FolderInfo folder = new FolderInfo(name, delimiter, flags);
                this.mailboxes.Add(folder);
            }
            if (eventSink != null)
            {
                eventSink.FireMailboxList(name, delimiter, flags);
            }
        }

        /// <summary>
        /// The Gmail fields are updated for every reported message, even when storing is limited or
        /// events are suppressed. The entry is stored while under messageInfoLimit, and the event
        /// fires unless suppressEvents is set.
        /// </summary>
        public virtual void OnMessage(string id, string subject, string date, string from, string flags, long size, string gmailId, string threadId, string labels)
        {
            gmailMessageId = gmailId;
            gmailMessageThreadId = threadId;
            this.gmailMessageLabels = labels;
            if (messageInfoLimit == -1 || (messageInfoLimit > 0 && GetMessageCount() < messageInfoLimit))
            {
                GmailMessageInfo info = new GmailMessageInfo(id, subject, date, from, flags, size, gmailId, threadId, labels);
                messageInfos.Add(info);
            }
            if (eventSink != null && !suppressEvents)
            {
                eventSink.FireMessageInfo(id, subject, date, from, flags, size);
            }
        }

        /// <summary>
        /// Uses the same limit and suppression rules as OnMessage, with messagePartLimit and the
        /// MessagePart event.
        /// </summary>
        public virtual void OnMessagePart(string part, long size, string contentType, string fileName, string encoding, string parameters, string multipartMode, string contentId, string disposition)
        {
            if (messagePartLimit == -1 || (messagePartLimit > 0 && this.GetPartCount() < messagePartLimit))
            {
                MessagePartInfo info = new MessagePartInfo(part, size, contentType, fileName, encoding, parameters, multipartMode, contentId, disposition);
                messageParts.Add(info);
            }
            if (eventSink != null && !suppressEvents)
            {
                eventSink.FireMessagePart(part, size, contentType, fileName, encoding, parameters, multipartMode, contentId, disposition);
            }
        }

        /// <summary>
        /// The percentage comes from the transfer total set before the transfer. Literal and header
        /// reads set that total, but an inline body leaves it at -1.
        /// </summary>
        public virtual void OnBodyChunk(int direction, int bytesTransferred, string text)
        {
            if (eventSink != null)
            {
                eventSink.FireTransfer(direction, bytesTransferred, transfers[direction].GetPercent(bytesTransferred), text);
            }
        }

        /// <summary>
        /// Returns empty bytes when the token decodes to NIL or to nothing; otherwise the original
        /// bytes are returned unchanged.
        /// </summary>
        private byte[] StripNil(byte[] data)
        {
            byte[] result = StripNil(DecodeToken(data)).Equals("") ? ByteDefaults.Empty : data;
            return result;
        }

        private string StripNil(string value)
        {
            string result = value == null || ArrayUtilities.EqualsIgnoreCase(value, "NIL") ? "" : value;
            return result;
        }

        /// <summary>
        /// Reads the capability list lazily through action 54 when none has been cached. A name
        /// matches only as a whole word. For example, in "* CAPABILITY IMAP4rev1 ID IDLE", "ID"
        /// matches " ID " but does not match inside "IDLE".
        /// </summary>
        private bool HasCapability(string name)
        {
            if (this.capabilities.Length == 0)
            {
                StartAction(54);
            }
            bool supported = this.capabilities.Contains(" " + name + " ") || this.capabilities.EndsWith(" " + name, StringComparison.Ordinal);
            return supported;
        }

        public void AddGmailLabels(string labels)
        {
            // An empty or blank label list is rejected with 630 before anything is sent.
            if (CountTokens(labels) == 0)
            {
                throw new PgpException(630, "Labels should not be empty.");
            }
            this.gmailMessageLabels = labels;
            // For one STORE, the keyword and value switch BuildStoreFlags from FLAGS to
            // X-GM-LABELS. Passing the current flags to AddFlags leaves messageFlags unchanged.
            // The finally block clears both fields even when the STORE fails.
            fetchKeyword = "X-GM-LABELS";
            fetchValue = this.gmailMessageLabels;
            try
            {
                AddFlags(GetFlags());
            }
            finally
            {
                fetchKeyword = "";
                fetchValue = "";
            }
        }

        /// <summary>
        /// Replaces the labels of messageSet with gmailMessageLabels through action 23, in the same
        /// temporary keyword mode as AddGmailLabels.
        /// </summary>
        public void ResetGmailLabels()
        {
            fetchKeyword = "X-GM-LABELS";
            fetchValue = this.gmailMessageLabels;
            try
            {
                ReplaceFlags();
            }
            finally
            {
                fetchKeyword = "";
                fetchValue = "";
            }
        }

        /// <summary>
        /// Removes gmailMessageLabels from messageSet through action 25. That field is overwritten
        /// by every reported message, so it holds the labels last set or last fetched.
        /// </summary>
        public void RemoveGmailLabels()
        {
            fetchKeyword = "X-GM-LABELS";
            fetchValue = this.gmailMessageLabels;
            try
            {
                RemoveFlags();
            }
            finally
            {
                fetchKeyword = "";
                fetchValue = "";
            }
        }

        /// <summary>
        /// A profile containing "gmail" adds the X-GM message id, thread id and label items to
        /// fetchOption. An empty profile restores the standard items, and any other value throws
        /// 202.
        /// </summary>
        public void SetProfile(string value)
        {
            this.profile = value;
            if (this.profile.Contains("gmail"))
            {
                fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE X-GM-MSGID X-GM-THRID X-GM-LABELS)";
            }
            else if (ArrayUtilities.IsNullOrEmpty(this.profile))
            {
                fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
            }
            else
            {
                throw new PgpException(202, "Invalid Profile value: " + value);
            }
        }

        /// <summary>
        /// For a Gmail profile, appends the Gmail search terms to the SEARCH criteria, separated by
        /// single spaces. In the raw search text, backslashes and quotes are escaped and line
        /// breaks become spaces, so it stays one quoted string. Outer parentheses are removed from
        /// the labels. For example, "UNSEEN" with raw text has:attachment gives UNSEEN X-GM-RAW
        /// "has:attachment".
        /// </summary>
        private string AddGmailCriteria(string criteria)
        {
            if (this.profile.Contains("gmail"))
            {
                if (this.gmailSearchString.Length > 0)
                {
                    criteria = criteria + ((criteria.Length > 0 && !criteria.EndsWith(" ", StringComparison.Ordinal)) ? " " : "") + "X-GM-RAW \"" + this.gmailSearchString.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", " ").Replace("\n", " ") + "\"";
                }
                if (gmailSearchId.Length > 0)
                {
                    criteria = criteria + ((criteria.Length > 0 && !criteria.EndsWith(" ", StringComparison.Ordinal)) ? " " : "") + "X-GM-MSGID " + gmailSearchId;
                }
                if (gmailSearchThreadId.Length > 0)
                {
                    criteria = criteria + ((criteria.Length > 0 && !criteria.EndsWith(" ", StringComparison.Ordinal)) ? " " : "") + "X-GM-THRID " + gmailSearchThreadId;
                }
                string labels = this.gmailSearchLabels;
                if (labels.StartsWith("(", StringComparison.Ordinal))
                {
                    labels = ArrayUtilities.SubstringFrom(labels, 1);
                }
                if (labels.EndsWith(")", StringComparison.Ordinal))
                {
                    labels = ArrayUtilities.SubstringRange(labels, 0, labels.Length - 1);
                }
                if (labels.Length > 0)
                {
                    criteria = criteria + ((criteria.Length > 0 && !criteria.EndsWith(" ", StringComparison.Ordinal)) ? " " : "") + "X-GM-LABELS " + labels;
                }
            }
            string result = criteria;
            return result;
        }
    }
}
