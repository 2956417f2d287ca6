/*
 * Runs an IMAP client session. Public methods fill fields such as mailbox, message set, flags,
 * criteria and part id, then call Execute with an action code. RunAction turns that code into one
 * or more tagged commands through SendCommand. SendCommand reads server lines until its own tagged
 * reply and passes each untagged line to a parser chosen by currentAction and responseMode. The
 * parsers write counts, envelope fields, headers, body parts, folders and fetched messages into
 * shared fields and lists, and notify the listener. ReadLiteral joins responses that carry
 * literals into one line, and body downloads go through WriteBodyLine into an output stream or the
 * message buffer, one action at a time under syncRoot.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.VisualBasic.CompilerServices;

namespace App.Records
{

    internal class ImapSession : ImapConnectionBase
    {

          /// <summary>
          /// ACL target identifier and rights. Action 32 sends aclUser with DELETEACL, and action
          /// 33 sends both, joined by a single space, with SETACL.
          /// </summary>
          private string aclUser = "";

          private string aclRights = "";

          /// <summary>
          /// Action code now running. It is 0 when idle. RunAction sets it and resets it, IsReady
          /// tests it, and SendCommand, ReadLiteral and the parsers branch on it. The value 52
          /// marks an IDLE that the next RunAction call ends.
          /// </summary>
          private int currentAction = 0;

          /// <summary>
          /// Changes how SendCommand handles untagged lines. 29 is set while action 9 fetches each
          /// search hit, so FETCH replies reach ParseFetchResponse. 30 is set by ApplySort, so SORT
          /// replies fill searchResponse or the message set. RunAction resets it to 0 at the start
          /// and end of every action.
          /// </summary>
          private int responseMode = 0;

          /// <summary>
          /// Raw command text that action 28 sends without any arguments.
          /// </summary>
          private string customCommand = "";

          /// <summary>
          /// Mailbox name used by SELECT, EXAMINE, CREATE, DELETE, RENAME, LIST, LSUB, SUBSCRIBE,
          /// APPEND, COPY and the ACL commands. EncodeMailbox quotes it and may encode it as UTF-7
          /// before sending.
          /// </summary>
          private string mailbox = "Inbox";

          /// <summary>
          /// Raw FLAGS list from the last SELECT or EXAMINE, parenthesized as the server sent it.
          /// It is separate from messageFlags, which holds per-message flags.
          /// </summary>
          private string mailboxFlags = "";

          private string contentEncoding = "";

          private string contentCharset = "";

          /// <summary>
          /// Content type of the last parsed message body structure: "multipart/" plus the subtype
          /// for multipart bodies, or type/subtype for single-part bodies.
          /// </summary>
          private string contentType = "";

          private int messageCount = 0;

          private string envelopeDate = "";

          private string internalDate = "";

          private string messageFlags = "";

          private string envelopeFrom = "";

          /// <summary>
          /// Header cap used by AddHeader. -1 means no cap; otherwise at most this many named
          /// headers are kept, though the listener still receives every header line.
          /// </summary>
          private int headerLimit = -1;

          /// <summary>
          /// HeaderField list from the last header response. Each header or MIME-header parse
          /// clears it. APPEND uses it to build header text, and GetHeaders reads it.
          /// </summary>
          private ObjectList headers = new ObjectList();

          /// <summary>
          /// Id of the last fetched message. It is the sequence number from "* n FETCH", replaced
          /// by the UID value when the response carries UID.
          /// </summary>
          private string messageId = "";

          private string envelopeInReplyTo = "";

          private string envelopeMessageId = "";

          private string envelopeReplyTo = "";

          private string envelopeSender = "";

          /// <summary>
          /// Sequence or UID set for COPY, STORE and FETCH actions. RequireMessageSet rejects an
          /// empty set, and ApplySort may replace it with sorted ids.
          /// </summary>
          private string messageSet = "";

          private string gmailMessageId = "";

          private string gmailThreadId = "";

          private string gmailLabels = "";

          /// <summary>
          /// Both size fields are always assigned together, from RFC822.SIZE or from a single-part
          /// body structure. messageSizeLong can also be set through the MessageSizeLong option.
          /// </summary>
          private long messageSize = 0;

          private long messageSizeLong = 0;

          private string envelopeSubject = "";

          /// <summary>
          /// Body bytes gathered by WriteBodyLine when no output stream is open, or set by
          /// SetMessageData for APPEND. It is replaced with a new buffer before each FETCH and each
          /// body response.
          /// </summary>
          private ByteBuffer messageData = new ByteBuffer();

          /// <summary>
          /// Charset that GetMessageData uses to decode messageData. After a body download it takes
          /// the body-structure charset (action 21) or the streamed part charset. Otherwise it is
          /// empty, so CharsetCodec decodes instead.
          /// </summary>
          private string messageCharset = "";

          private string newMailboxName = "";

          private string partId = "";

          private string password = "";

          private int recentCount = 0;

          private string mimePartHeaders = "";

          private string searchCriteria = "";

          private string sortCriteria = "";

          /// <summary>
          /// FETCH item list for FetchMessageInfo and the fetch after a search. If it names BODY,
          /// ParseFetchResponse ignores FETCH lines that lack BODY.
          /// </summary>
          private string fetchItems = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";

          private bool enableIdle = false;

          private bool useUid = false;

          private bool usePeek = false;

          private string userName = "";

          /// <summary>
          /// Raw untagged SEARCH or SORT line captured during action 9. Action 9 and ApplySort
          /// reset it to "" before sending.
          /// </summary>
          private string searchResponse = null;

          /// <summary>
          /// Set true after SELECT or EXAMINE sends successfully and false on each new connection.
          /// RequireSelected uses it to refuse message commands.
          /// </summary>
          private bool mailboxSelected = false;

          private bool overwrite = false;

          /// <summary>
          /// One-based inclusive byte range for partial body fetches. Start 1 and end 100 become
          /// "&lt;0.100&gt;". When both are 0 the whole body is fetched.
          /// </summary>
          private long rangeStart = 0;

          private long rangeEnd = 0;

          private bool ignoreEmptyHeaderFields = false;

          /// <summary>
          /// When true, WriteBodyLine decodes quoted-printable or base64 body lines before storing
          /// them. DownloadToFile also pre-fetches the part MIME headers to learn the part encoding
          /// and charset.
          /// </summary>
          private bool streaming = false;

          private bool decodeHeaders = true;

          private bool alwaysReturnUids = false;

          private string uidValidity = "";

          /// <summary>
          /// When true, action 9 records the search hit ids as bare messages instead of sending one
          /// FETCH per id. RunSimpleSearch sets it only for the duration of its call.
          /// </summary>
          private bool skipFetchAfterSearch = false;

          private string authorizationIdentity = "";

          private string partEncoding = "";

          private string partCharset = "";

          /// <summary>
          /// Counter behind command tags. SendCommand increments it before building each tag, and
          /// SendContinuation compares reply prefixes against the current value.
          /// </summary>
          private int tagCounter = 0;

          private ImapSessionListener listener = null;

          /// <summary>
          /// The three limits cap how many parts, messages and folders are stored: -1 means
          /// unlimited, 0 or a negative value other than -1 stores none, and a positive value is a
          /// maximum count. Listener events fire either way.
          /// </summary>
          private int messagePartLimit = -1;

          private int messageInfoLimit = -1;

          private int mailboxLimit = -1;

          private ObjectList envelopeAddresses = new ObjectList();

          private ObjectList messageParts = new ObjectList();

          /// <summary>
          /// Messages added by AddMessage. Action 9 and action 19 clear it before running.
          /// </summary>
          private ObjectList fetchedMessages = new ObjectList();

          private ObjectList listedFolders = new ObjectList();

          private bool utf7MailboxNames = true;

          /// <summary>
          /// Codec used in two ways: as a modified UTF-7 mailbox-name coder, and by DecodeContent
          /// as a quoted-printable decoder. Lenient mode is turned on in the constructor.
          /// </summary>
          private ModifiedUtf7Codec codec = new ModifiedUtf7Codec(null, new object());

          private string appendDateTime = "";

          private bool useAttachmentNameParam = true;

          /// <summary>
          /// When storeAttribute is non-empty, BuildStoreArgument sends it with storeValue in place
          /// of FLAGS with messageFlags.
          /// </summary>
          protected internal string storeAttribute = "";

          protected internal string storeValue = "";

          /// <summary>
          /// When true and an output stream is open, downloads first write the header block,
          /// through ProcessHeaders, to the same output before the body.
          /// </summary>
          private bool includeHeaders = false;
        /// <summary>
        /// The owner becomes the listener if it implements ImapSessionListener. The constructor
        /// sets CRLF line reads, a 262144 buffer and port 143, and ignores IdentifiedItem failures
        /// from the buffer and port setup so construction still completes.
        /// </summary>
        public ImapSession(object owner, object context) : base(owner, context)
        {

            if (owner is ImapSessionListener)
                listener = (ImapSessionListener)owner;
            // Reads are line-based on CRLF. ReadLiteral switches to an empty terminator while it
            // reads raw literal bytes, then restores CRLF.
            SetLineTerminator(ImapConstants.CrLf);
            codec.SetLenient(true);

            try
            {
                SetBufferSize(262144);
                SetRemotePort(143);
            }
            catch (IdentifiedItem)
            {
            }

            base.defaultPort = 143;
        }

        /// <summary>
        /// Keeps the typed listener in step with the base listener, so events raised here and in
        /// the base class reach the same object.
        /// </summary>
        public override void SetListener(object value)
        {
            if (value is ImapSessionListener)
                listener = (ImapSessionListener)value;
            base.SetListener(value);
        }
        /// <summary>
        /// Mechanism 6 also selects the GSSAPI branch in the login step of action 2. The flag is
        /// set before the base stores the mechanism.
        /// </summary>
        public override void SetAuthMechanism(int mechanism)
        {
            if (mechanism == 6)
                useKerberos = true;
            base.SetAuthMechanism(mechanism);
        }
        /// <summary>
        /// Mode 0 clears the text charset and mode 1 selects ISO-2022-JP. Any other mode leaves the
        /// charset as the base call set it.
        /// </summary>
        public override void SetCharsetForMode(int mode)
        {
            base.SetCharsetForMode(mode);
            if (mode == 0)
                CharsetCodec.SetCharset(null);
            else if (mode == 1)
                CharsetCodec.SetCharset("ISO-2022-JP");
        }
        /// <summary>
        /// Named option dispatcher. For a get request the value is returned as a string. For a set
        /// request the matching field is assigned and "" is returned, except where noted. Names are
        /// tested in order, and unmatched names fall through to the base.
        /// </summary>
        protected internal override string GetOptionValue(OptionRequest request)
        {
            string functionReturnValue = "";
            if (request.Is("AlwaysReturnUIDs"))
            {
                if (request.IsGet())
                    functionReturnValue = Conversions.ToString(alwaysReturnUids);
                else
                    alwaysReturnUids = request.GetBool();
            }
            else if (request.Is("PrivateSimpleSearch"))
            {
                // Only a get does anything: it runs a search without per-message fetches and
                // returns the id list text. A set is ignored.
                if (request.IsGet())
                    functionReturnValue = RunSimpleSearch();
            }
            else if (request.Is("FetchOption"))
            {
                if (request.IsGet())
                    functionReturnValue = fetchItems;
                else
                    fetchItems = request.GetString();
            }
            else if (request.Is("EnableIMAPIDLE"))
            {
                if (request.IsGet())
                    functionReturnValue = Conversions.ToString(enableIdle);
                else
                    enableIdle = request.GetBool();
            }
            else if (request.Is("MessagePartLimit"))
            {
                if (request.IsGet())
                    functionReturnValue = Conversions.ToString(messagePartLimit);
                else
                    messagePartLimit = request.GetInt();
            }
            else if (request.Is("MessageInfoLimit"))
            {
                if (request.IsGet())
                    functionReturnValue = Conversions.ToString(messageInfoLimit);
                else
                    messageInfoLimit = request.GetInt();
            }
            else if (request.Is("MailboxLimit"))
            {
                if (request.IsGet())
                    functionReturnValue = Conversions.ToString(mailboxLimit);
                else
                    mailboxLimit = request.GetInt();
            }
            else if (request.Is("HeaderLimit"))
            {
                if (request.IsGet())
                    functionReturnValue = Conversions.ToString(headerLimit);
                else
                    headerLimit = request.GetInt();
            }
            else if (request.Is("IgnoreEmptyHeaderFields"))
            {
                if (request.IsGet())
                    functionReturnValue = Conversions.ToString(ignoreEmptyHeaderFields);
                else
                    ignoreEmptyHeaderFields = request.GetBool();
            }
            else if (request.Is("AuthorizationIdentity"))
            {
                if (request.IsGet())
                    functionReturnValue = authorizationIdentity ?? "";
                else
                    authorizationIdentity = request.GetString();
            }
            else if (request.Is("AutoDecodeHeaders"))
            {
                if (request.IsGet())
                    functionReturnValue = Conversions.ToString(GetDecodeHeaders());
                else
                    SetDecodeHeaders(request.GetBool());
            }
            else if (request.Is("FetchAfterSearch"))
            {
                // The option is stored inverted. Setting FetchAfterSearch to false makes
                // skipFetchAfterSearch true, and a get inverts the stored value back.
                if (request.IsGet())
                    functionReturnValue = Conversions.ToString(Operators.NotObject(skipFetchAfterSearch));
                else
                    skipFetchAfterSearch = Conversions.ToBoolean(Operators.NotObject(request.GetBool()));
            }
            else if (request.Is("MessageSizeLong"))
            {
                if (request.IsGet())
                    functionReturnValue = Conversions.ToString(messageSizeLong);
                else
                    messageSizeLong = request.GetLong();
            }
            else if (request.Is("FetchMessageMIMEPartHeaders"))
            {
                // Reading returns "". Setting it treats the value as a part id, fetches that
                // part's MIME headers (action 51) and returns the header text, so the set acts as
                // a query.
                if (request.IsGet())
                    functionReturnValue = "";
                else
                {
                    FetchPart(request.GetText());
                    functionReturnValue = mimePartHeaders;
                }
            }
            else if (request.Is("UTF7MailboxNames"))
            {
                if (request.IsGet())
                    functionReturnValue = Conversions.ToString(utf7MailboxNames);
                else
                    utf7MailboxNames = request.GetBool();
            }
            else if (request.Is("AppendToMailboxDateTime"))
            {
                if (request.IsGet())
                    functionReturnValue = appendDateTime;
                else
                    appendDateTime = request.GetString();
            }
            else if (request.Is("UseAttachmentNameParam"))
            {
                if (request.IsGet())
                    functionReturnValue = Conversions.ToString(useAttachmentNameParam);
                else
                    useAttachmentNameParam = request.GetBool();
            }
            else if (request.Is("AuthMechanism"))
            {
                // The set goes through SetAuthMechanism rather than the base, so mechanism 6 still
                // sets useKerberos.
                if (request.IsGet())
                    functionReturnValue = Conversions.ToString(base.GetAuthMechanism());
                else
                    SetAuthMechanism(request.GetInt());
            }
            else if (request.Is("IncludeHeaders"))
            {
                if (request.IsGet())
                    functionReturnValue = Conversions.ToString(includeHeaders);
                else
                    includeHeaders = request.GetBool();
            }
            else
                functionReturnValue = base.GetOptionValue(request);
            return functionReturnValue;
        }

        /// <summary>
        /// Action 10 sends APPEND. The message is built from the headers list and messageData, with
        /// messageFlags and appendDateTime as options, into the current mailbox.
        /// </summary>
        public void AppendToMailbox()
        {
            this.Execute(10);
        }

        /// <summary>
        /// Action 2 opens the connection if needed and always runs the login exchange for
        /// authMechanism.
        /// </summary>
        public void Connect()
        {
            this.Execute(2);
        }

        public void CreateMailbox()
        {
            this.Execute(6);
        }

        public void DeleteMailbox()
        {
            this.Execute(7);
        }

        /// <summary>
        /// Action 27 stores +FLAGS (\Deleted) on the message set. The messages stay in the mailbox
        /// until Expunge runs.
        /// </summary>
        public void MarkDeleted()
        {
            this.Execute(27);
        }
        /// <summary>
        /// Runs action 9 with skipFetchAfterSearch set, so no FETCH follows, then returns the text
        /// after the second space of the SEARCH or SORT line. The flag is cleared in finally, even
        /// if the search throws.
        /// </summary>
        private string RunSimpleSearch()
        {
            skipFetchAfterSearch = true;
            string functionReturnValue = "";
            try
            {
                this.Search(searchCriteria);
                // Example: "* SEARCH 2 5 9" has its first space at 1 and its second at 8, so "2 5
                // 9" is returned. A line with fewer than two spaces returns "".
                int position = searchResponse.IndexOf(" ");
                if (position == -1)
                    return functionReturnValue;
                position = searchResponse.IndexOf(" ", position + 1);
                if (position == -1)
                    return functionReturnValue;
                functionReturnValue = ImapText.From(searchResponse, position + 1);
                return functionReturnValue;
            }
            finally
            {
                skipFetchAfterSearch = false;
            }
        }

        public void Logout()
        {
            this.Execute(3);
        }

        /// <summary>
        /// Action 5 sends EXAMINE. It resets the flags and counts, and marks a mailbox as selected,
        /// like SELECT.
        /// </summary>
        public void Examine()
        {
            this.Execute(5);
        }

        public void Expunge()
        {
            this.Execute(13);
        }

        /// <summary>
        /// Action 20 fetches RFC822.HEADER, or BODY.PEEK[HEADER] when usePeek is set. Each reply is
        /// parsed into the headers list.
        /// </summary>
        public void FetchHeaders()
        {
            this.Execute(20);
        }

        /// <summary>
        /// Clears both charsets first, so a previous message's charset cannot flow into
        /// GetMessageData after this fetch.
        /// </summary>
        public void FetchMessageInfo()
        {
            this.contentCharset = "";
            this.partCharset = "";
            this.Execute(19);
        }

        /// <summary>
        /// Downloads one body part (action 22). It refuses to overwrite an existing LocalFile
        /// unless Overwrite is set, and closes the output in finally whatever happens.
        /// </summary>
        public void DownloadToFile(string part)
        {
            if (!this.overwrite && base.localFile.Length > 0)
            {
                var file = new LocalFile(base.localFile);
                if (file.Exists())
                    throw new IdentifiedItem(318, "LocalFile already exists and Overwrite is False.");
            }
            SetPartId(part);
            // In streaming mode the part MIME headers are fetched first (action 50), so that
            // WriteBodyLine knows the part's transfer encoding and ParseBodyResponse knows its
            // charset. The encoding and charset are reset so values from an earlier part are not
            // reused.
            if (this.streaming)
            {
                this.partEncoding = "";
                this.partCharset = "";
                Execute(50);
            }
            try
            {
                // With IncludeHeaders and an output stream, the file is opened here and the part
                // MIME headers (action 51) are written first. ParseBodyResponse then skips
                // reopening and appends the body. A failure to open is recorded and raised as an
                // event instead of thrown.
                if (base.HasOutputStream() && this.includeHeaders)
                {
                    try
                    {
                        if (base.localFile.Length != 0)
                            this.OpenOutputFile(0);
                    }
                    catch (IdentifiedItem ex)
                    {
                        SetPendingError(ex);
                        RaiseErrorEvent(ex);
                    }
                    RunAction(51, part);
                }
                this.Execute(22);
            }
            finally
            {
                base.CloseOutput();
            }
        }

        /// <summary>
        /// Downloads the message text (action 21), first writing the full header block (action 20)
        /// when IncludeHeaders is set and an output stream is open. The same overwrite check and
        /// output close apply as for DownloadToFile.
        /// </summary>
        public void DownloadMessage()
        {
            if (!this.overwrite && base.localFile.Length > 0)
            {
                var file = new LocalFile(base.localFile);
                if (file.Exists())
                    throw new IdentifiedItem(318, "LocalFile already exists and Overwrite is False.");
            }
            try
            {
                if (base.HasOutputStream() && this.includeHeaders)
                {
                    try
                    {
                        if (base.localFile.Length != 0)
                            this.OpenOutputFile(0);
                    }
                    catch (IdentifiedItem ex)
                    {
                        SetPendingError(ex);
                        RaiseErrorEvent(ex);
                    }
                    this.Execute(20);
                }
                this.Execute(21);
            }
            finally
            {
                base.CloseOutput();
            }
        }

        public void ListFolders()
        {
            this.Execute(15);
        }

        public void ListSubscribed()
        {
            this.Execute(16);
        }

        /// <summary>
        /// Action 26 sends COPY to the target mailbox, then STORE +FLAGS (\Deleted) on the same
        /// set. The source copies stay until Expunge.
        /// </summary>
        public void MoveMessages()
        {
            this.Execute(26);
        }

        /// <summary>
        /// Renames the current mailbox to name. The name is stored before the action runs, and
        /// mailbox itself still holds the old name afterward.
        /// </summary>
        public void RenameMailbox(string name)
        {
            newMailboxName = name;
            Execute(8);
        }

        public void SetFlags()
        {
            this.Execute(23);
        }

        /// <summary>
        /// A null criteria becomes "". If SortCriteria is set the search is sent as SORT. Unless
        /// skipFetchAfterSearch is set, each hit is then fetched with fetchItems.
        /// </summary>
        public void Search(string criteria)
        {
            searchCriteria = criteria != null ? criteria : "";
            Execute(9);
        }

        public void SelectMailbox()
        {
            this.Execute(4);
        }

        /// <summary>
        /// The flags become messageFlags before action 24, which sends "+FLAGS (flags)" through
        /// BuildStoreArgument. GetStoreFlags returns them afterward.
        /// </summary>
        public void AddFlags(string flags)
        {
            messageFlags = flags;
            Execute(24);
        }

        /// <summary>
        /// Uses whatever messageFlags already holds, for example from AddFlags or SetStoreFlags,
        /// and sends it as "-FLAGS (...)".
        /// </summary>
        public void RemoveFlags()
        {
            this.Execute(25);
        }

        /// <summary>
        /// Fetches BODY[part.MIME] for the message set. The headers land in mimePartHeaders and the
        /// headers list through ParseMimeHeaderResponse.
        /// </summary>
        public void FetchPart(string part)
        {
            RunAction(51, part);
        }

        public void SetAuthorizationIdentity(string value)
        {
            this.authorizationIdentity = value;
        }

        public void SetStoreAttribute(string value)
        {
            storeAttribute = value;
        }

        public void SetStoreValue(string value)
        {
            storeValue = value;
        }

        /// <summary>
        /// Sends the command as action 52, which waits in IDLE, only when EnableIMAPIDLE is on and
        /// the command is "IDLE" in any case. Otherwise the text is sent once as a plain command
        /// (action 28) that waits for its tagged reply.
        /// </summary>
        public void StartIdle(string command)
        {
            this.customCommand = command != null ? command : "";
            if (this.enableIdle && ImapText.EqualsIgnoreCase(command, "IDLE"))
                this.Execute(52);
            else
                this.Execute(28);
        }

        public string GetMailboxName()
        {
            string functionReturnValue = mailbox;
            return functionReturnValue;
        }

        public void SetMailboxName(string value)
        {
            this.mailbox = value != null ? value : "";
        }

        /// <summary>
        /// Returns the mailbox FLAGS from the last SELECT or EXAMINE, not a message's flags.
        /// </summary>
        public string GetFlags()
        {
            string functionReturnValue = mailboxFlags;
            return functionReturnValue;
        }

        /// <summary>
        /// Returns the live list objects rather than copies, so later actions that clear or replace
        /// them change what the caller sees.
        /// </summary>
        public ObjectList GetEnvelopeAddresses()
        {
            var functionReturnValue = envelopeAddresses;
            return functionReturnValue;
        }

        public ObjectList GetFetchedMessages()
        {
            var functionReturnValue = fetchedMessages;
            return functionReturnValue;
        }

        public int GetFetchedMessageCount()
        {
            int functionReturnValue = fetchedMessages.GetCount();
            return functionReturnValue;
        }

        /// <summary>
        /// Counts the body parts recorded from body structures, not messages.
        /// </summary>
        public int GetFetchedInfoCount()
        {
            int functionReturnValue = messageParts.GetCount();
            return functionReturnValue;
        }

        public ObjectList GetListedFolders()
        {
            var functionReturnValue = listedFolders;
            return functionReturnValue;
        }

        public int GetListedFolderCount()
        {
            int functionReturnValue = listedFolders.GetCount();
            return functionReturnValue;
        }

        /// <summary>
        /// Passes the value straight to SetRemotePort.
        /// </summary>
        public void SetProtocolState(int value)
        {
            SetRemotePort(value);
        }

        public string GetHost()
        {
            string functionReturnValue = GetRemoteHost();
            return functionReturnValue;
        }

        public void SetHost(string value)
        {
            SetRemoteHost(value);
        }

        public int GetMessageCount()
        {
            int functionReturnValue = messageCount;
            return functionReturnValue;
        }

        public string GetEnvelopeDate()
        {
            string functionReturnValue = this.envelopeDate;
            return functionReturnValue;
        }

        /// <summary>
        /// Returns messageFlags, a single field that FETCH replies overwrite, that SetStoreFlags
        /// and AddFlags assign, and that STORE and APPEND send.
        /// </summary>
        public string GetStoreFlags()
        {
            string functionReturnValue = messageFlags;
            return functionReturnValue;
        }

        public void SetStoreFlags(string value)
        {
            this.messageFlags = value != null ? value : "";
        }

        public string GetEnvelopeFrom()
        {
            string functionReturnValue = envelopeFrom;
            return functionReturnValue;
        }

        /// <summary>
        /// Returns headers as "Name: value" lines, each ending in CRLF, without folding.
        /// </summary>
        public string GetHeaders()
        {
            string functionReturnValue = BuildHeaderText(false);
            return functionReturnValue;
        }

        public string GetMessageSet()
        {
            string functionReturnValue = messageSet;
            return functionReturnValue;
        }

        public void SetMessageSet(string value)
        {
            this.messageSet = value != null ? value : "";
        }

        public long GetMessageSize()
        {
            long functionReturnValue = messageSize;
            return functionReturnValue;
        }

        public string GetEnvelopeSubject()
        {
            string functionReturnValue = envelopeSubject;
            return functionReturnValue;
        }

        /// <summary>
        /// Decodes with the charset found during the body download when one was recorded, otherwise
        /// with CharsetCodec's current charset.
        /// </summary>
        public string GetMessageData()
        {
            string functionReturnValue = "";
            if (this.messageCharset.Length > 0)
                functionReturnValue = ImapText.Decode(messageData.ToArray(), this.messageCharset);
            else
                functionReturnValue = CharsetCodec.GetString(messageData.ToArray());
            return functionReturnValue;
        }

        /// <summary>
        /// Encodes with CharsetCodec and clears messageCharset, so reading the data back uses the
        /// same codec that wrote it.
        /// </summary>
        public void SetMessageData(string value)
        {
            string text = value != null ? value : "";
            messageData.Assign(CharsetCodec.GetBytes(text));
            this.messageCharset = "";
        }

        public void SetStreaming(bool value)
        {
            this.streaming = value;
        }

        public void SetDecodeHeaders(bool value)
        {
            this.decodeHeaders = value;
        }

        public bool GetDecodeHeaders()
        {
            bool functionReturnValue = decodeHeaders;
            return functionReturnValue;
        }

        public void SetOverwrite(bool value)
        {
            this.overwrite = value;
        }

        public void SetPartId(string value)
        {
            partId = value != null ? value : "";
        }

        public void SetPassword(string value)
        {
            password = value != null ? value : "";
        }

        public int GetRecentCount()
        {
            int functionReturnValue = recentCount;
            return functionReturnValue;
        }

        public string GetSortCriteria()
        {
            string functionReturnValue = sortCriteria;
            return functionReturnValue;
        }

        /// <summary>
        /// Strips any number of enclosing parentheses, because the SORT command adds its own.
        /// Example: "((DATE))" becomes "(DATE)" on the first pass and "DATE" on the second. A
        /// leading "(" without a closing ")" drops only the first character.
        /// </summary>
        public void SetSortCriteria(string criteria)
        {
            if (criteria == null)
                criteria = "";
            while (criteria.StartsWith("("))
            {
                int end = criteria.Length;
                if (criteria[end - 1] == ')')
                    end--;
                criteria = ImapText.Slice(criteria, 1, end);
            }
            sortCriteria = criteria;
        }

        public void SetUseUid(bool value)
        {
            useUid = value;
        }

        public string GetUserName()
        {
            string functionReturnValue = userName;
            return functionReturnValue;
        }

        public void SetUserName(string value)
        {
            userName = value != null ? value : "";
        }

        /// <summary>
        /// Decodes response bytes with the session's text codec, so server lines follow the charset
        /// that SetCharsetForMode chose.
        /// </summary>
        protected internal override string DecodeBytes(byte[] data, int offset, int count)
        {
            string functionReturnValue = CharsetCodec.GetString(data, offset, count);
            return functionReturnValue;
        }

        protected internal override int GetInitialOffset()
        {
            int functionReturnValue = 0;
            return functionReturnValue;
        }

        /// <summary>
        /// Hook applied to plain SEARCH criteria before sending. It returns the input unchanged
        /// here. SORT criteria do not pass through it.
        /// </summary>
        protected internal virtual string TransformSearchCriteria(string criteria)
        {
            string functionReturnValue = criteria;
            return functionReturnValue;
        }

        protected internal void SetFetchItems(string value)
        {
            fetchItems = value;
        }

        /// <summary>
        /// Reads one logical response into currentLine. Body fetches (actions 21 and 22) read a
        /// single raw line, because ParseBodyResponse consumes the literal itself. For all other
        /// actions, each line ending in "{n}" is followed by n raw bytes, which are appended
        /// together with the lines around them until a line ends without a literal marker.
        /// </summary>
        internal override void ReadLiteral()
        {
            try
            {
                ProgressTracker.SetActive(true);
                if (this.currentAction == 21 || this.currentAction == 22)
                {
                    base.ReadLiteral();
                    return;
                }
                var response = new TextBuilder();
                while (true)
                {
                    base.ReadLiteral();
                    response.Append(base.currentLine);
                    // A line ending in "}" announces a literal. Example: "* 3 FETCH (BODY[HEADER]
                    // {42}" gives start just after "{" and a length of 42.
                    if (base.currentLine.EndsWith("}"))
                    {
                        int start = base.currentLine.LastIndexOf("{") + 1;
                        int length = int.Parse(ImapText.Slice(base.currentLine, start, base.currentLine.Length - 1));
                        response.Append("\r\n");
                        // The literal length feeds channel 1, so OnData can report a transfer
                        // percentage against it.
                        this.transferChannels[1].Length = length;
                        if (length > 0)
                        {
                            // FETCH info (action 19) parses literals silently. Other actions
                            // report literal start, data and end through the listener.
                            if (this.currentAction != 19)
                                OnBeginLiteral(1);
                            // The terminator is cleared and raw mode is set, so bytes, CRLFs
                            // included, are taken exactly until the announced count is reached.
                            SetLineTerminator(ImapConstants.EmptyBytes);
                            bool lockTaken = false;
                            try
                            {
                                // syncRoot is held for the whole literal, so RunAction on another
                                // thread cannot start or end an action in the middle of the byte
                                // count.
                                Monitor.Enter(syncRoot, ref lockTaken);
                                int received = 0;
                                while (received < length)
                                {
                                    int remaining = length - received;
                                    ProgressTracker.SetRemaining(remaining);
                                    SetRawMode(true);
                                    this.ReceiveData();
                                    if (receiveBuffer.GetLength() > 0)
                                    {
                                        // Only what the literal still needs is taken from the
                                        // buffer. Bytes past the literal stay there for the next
                                        // line read.
                                        int count = Math.Min(remaining, receiveBuffer.GetLength());
                                        received += count;
                                        string chunk = receiveBuffer.GetString(0, count);
                                        receiveBuffer.Remove(0, count);
                                        if (this.currentAction != 19)
                                            OnData(1, received, chunk);
                                        response.Append(chunk);
                                    }
                                }
                                // Raw mode is switched off only after the full count has arrived.
                                // If the loop throws, raw mode stays on and only the lock is
                                // released.
                                SetRawMode(false);
                            }
                            finally
                            {
                                if (lockTaken)
                                    Monitor.Exit(syncRoot);
                            }
                            if (this.currentAction != 19)
                                OnEndLiteral(1);
                            ProgressTracker.SetRemaining(0);
                            // After the literal, the line terminator returns to CRLF, and the next
                            // pass reads the rest of the response line, which may announce another
                            // literal.
                            SetLineTerminator(ImapConstants.CrLf);
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                // The assembled line holds the text before each literal, a CRLF, the literal bytes
                // and the trailing text. Parsers therefore see a single line.
                base.currentLine = response.Build();
            }
            finally
            {
                ProgressTracker.SetActive(false);
            }
        }

        /// <summary>
        /// Any parse failure, including null, "NIL" or overflow, yields 0 instead of an exception.
        /// </summary>
        internal static int ParseInt(string value)
        {
            try
            {
                return int.Parse(value);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        internal static long ParseLong(string value)
        {
            try
            {
                return long.Parse(value);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Walks a flat key/value parameter list and returns the decoded value for the first key
        /// matching name, ignoring case. Example: ("CHARSET" "UTF-8" "NAME" "a.txt") with "NAME"
        /// gives "a.txt". A missing key, or a key with no value after it, gives "".
        /// </summary>
        private string GetParameter(string list, string name)
        {
            var tokenizer = new ImapTokenizer(list, true);
            while (tokenizer.HasMore())
            {
                string key = tokenizer.NextToken();
                if (!tokenizer.HasMore())
                    return "";
                string value = tokenizer.NextToken();
                if (ImapText.EqualsIgnoreCase(key, name))
                    return DecodeHeaderValue(value);
            }
            return "";
        }

        /// <summary>
        /// Skips the leading parenthesized items, which are the subparts, and returns the first
        /// item after them, unquoted. That item is the multipart subtype, such as MIXED in
        /// ((...)(...) "MIXED").
        /// </summary>
        private string GetMultipartSubtype(string structure)
        {
            string item = null;
            var builder = new TextBuilder();
            var tokenizer = new ImapTokenizer(structure, true);
            while (tokenizer.HasMore() && (item == null || item.StartsWith("(")))
                item = tokenizer.NextItem(false);
            if (item != null)
                ImapTokenizer.AppendUnquoted(item, 0, builder);
            string subtype = builder.Build();
            return subtype;
        }

        /// <summary>
        /// Handles untagged SELECT or EXAMINE lines. "* FLAGS (...)" sets mailboxFlags, "* 12
        /// EXISTS" sets messageCount, "* 0 RECENT" sets recentCount, and "* OK [UIDVALIDITY n]"
        /// sets uidValidity. Other lines are ignored.
        /// </summary>
        private void ParseSelectResponse()
        {
            var tokenizer = new ImapTokenizer(base.currentLine);
            tokenizer.NextToken();
            string first = tokenizer.NextToken();
            string second = tokenizer.NextToken();
            if (ImapText.EqualsIgnoreCase(first, "FLAGS"))
                mailboxFlags = second;
            else if (ImapText.EqualsIgnoreCase(second, "EXISTS"))
                messageCount = ParseInt(first);
            else if (ImapText.EqualsIgnoreCase(second, "RECENT"))
                recentCount = ParseInt(first);
            else if (ImapText.EqualsIgnoreCase(first, "OK"))
            {
                // Example: "* OK [UIDVALIDITY 42] ok" finds the keyword without regard to case and
                // takes the text up to "]", giving "42" after trimming. A missing keyword or
                // bracket leaves uidValidity unchanged.
                int start = base.currentLine.ToLower().IndexOf("uidvalidity");
                if (start == -1)
                    return;
                start += "uidvalidity".Length;
                int end = base.currentLine.IndexOf("]", start);
                if (end == -1)
                    return;
                uidValidity = ImapText.Slice(base.currentLine, start, end).Trim();
            }
        }

        /// <summary>
        /// Parses "* LIST (attributes) delimiter name" into a folder after skipping EXISTS, RECENT
        /// and EXPUNGE lines. The name is UTF-7 decoded when that option is on.
        /// </summary>
        private void ParseListResponse()
        {
            if (this.HandleStatusResponse())
                return;
            var tokenizer = new ImapTokenizer(base.currentLine);
            tokenizer.NextToken();
            tokenizer.NextToken();
            string attributes = tokenizer.NextToken();
            string delimiter = tokenizer.NextToken();
            string name = DecodeMailbox(tokenizer.NextToken());
            AddFolder(name, delimiter, attributes);
        }

        private EmailAddress ParseAddress(string address)
        {
            var tokenizer = new ImapTokenizer(address, true);
            string rawName = tokenizer.NextToken();
            string name = DecodeHeaderValue(rawName);
            tokenizer.NextToken();
            string email = tokenizer.NextToken() + "@" + tokenizer.NextToken();
            var result = new EmailAddress(name, email, "", 0);
            return result;
        }

        /// <summary>
        /// Turns an address list into comma-separated formatted addresses. NIL, "" and "()" give
        /// "". Items are read until the tokenizer returns an empty item.
        /// </summary>
        private string FormatAddressList(string list)
        {
            list = NilToEmpty(list);
            string functionReturnValue = "";
            if (list.Length <= 0 || list.Equals("()"))
                functionReturnValue = "";
            else
            {
                var tokenizer = new ImapTokenizer(list, true);
                string item = tokenizer.NextItem(false);
                var builder = new TextBuilder(ParseAddress(item).Format());
                while ((item = tokenizer.NextItem(false)).Length > 0)
                    builder.Append(", ").Append(ParseAddress(item).Format());
                functionReturnValue = builder.Build();
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Same walk as FormatAddressList, but keeps the EmailAddress objects. NIL or "()" returns
        /// an empty list.
        /// </summary>
        private ObjectList ParseAddressList(string list)
        {
            var addresses = new ObjectList();
            list = NilToEmpty(list);
            if (list.Length <= 0 || list.Equals("()"))
                return addresses;
            var tokenizer = new ImapTokenizer(list, true);
            string item = tokenizer.NextItem(false);
            addresses.Append(ParseAddress(item));
            while ((item = tokenizer.NextItem(false)).Length > 0)
                addresses.Append(ParseAddress(item));
            return addresses;
        }

        /// <summary>
        /// Reads the envelope fields in their fixed order: date, subject, from, sender, reply-to,
        /// to, cc, bcc, in-reply-to, message-id. The to, cc and bcc entries are appended to
        /// envelopeAddresses with kinds 0, 1 and 2. The caller must reset that list first, because
        /// entries accumulate.
        /// </summary>
        private void ParseEnvelope(string envelope)
        {
            int index = 0;
            var tokenizer = new ImapTokenizer(envelope, true);
            this.envelopeDate = NilToEmpty(tokenizer.NextToken());
            envelopeSubject = DecodeHeaderValue(tokenizer.NextToken());
            envelopeFrom = FormatAddressList(tokenizer.NextItem(false));
            envelopeSender = FormatAddressList(tokenizer.NextItem(false));
            envelopeReplyTo = FormatAddressList(tokenizer.NextItem(false));
            ObjectList to = ParseAddressList(tokenizer.NextItem(false));
            for (index = 0; index < to.GetCount(); index++)
            {
                var address = (EmailAddress)to.GetAt(index);
                address.SetKind(0);
                envelopeAddresses.Add(address);
            }
            ObjectList cc = ParseAddressList(tokenizer.NextItem(false));
            for (index = 0; index < cc.GetCount(); index++)
            {
                var address = (EmailAddress)cc.GetAt(index);
                address.SetKind(1);
                envelopeAddresses.Add(address);
            }
            ObjectList bcc = ParseAddressList(tokenizer.NextItem(false));
            for (index = 0; index < bcc.GetCount(); index++)
            {
                var address = (EmailAddress)bcc.GetAt(index);
                address.SetKind(2);
                envelopeAddresses.Add(address);
            }
            envelopeInReplyTo = NilToEmpty(tokenizer.NextToken());
            envelopeMessageId = NilToEmpty(tokenizer.NextToken());
        }

        /// <summary>
        /// Shortcut that recognizes only EXISTS, RECENT and EXPUNGE.
        /// </summary>
        private bool HandleStatusResponse()
        {
            bool functionReturnValue = HandleStatusResponse("");
            return functionReturnValue;
        }

        /// <summary>
        /// Checks the third token of an untagged line. EXISTS and RECENT update the counts and
        /// return true, EXPUNGE returns true, and so does any keyword found inside expected (for
        /// example "FETCH"). Callers return early on true, so these lines are not parsed as data.
        /// </summary>
        private bool HandleStatusResponse(string expected)
        {
            bool functionReturnValue = false;
            var tokenizer = new ImapTokenizer(base.currentLine);
            tokenizer.NextToken();
            string number = tokenizer.NextToken();
            string keyword = tokenizer.NextToken();
            if (ImapText.EqualsIgnoreCase(keyword, "EXISTS"))
            {
                messageCount = ParseInt(number);
                functionReturnValue = true;
            }
            else if (ImapText.EqualsIgnoreCase(keyword, "RECENT"))
            {
                this.recentCount = ParseInt(number);
                functionReturnValue = true;
            }
            else if (ImapText.EqualsIgnoreCase(keyword, "EXPUNGE"))
                functionReturnValue = true;
            else if (!ImapText.IsNullOrEmpty(expected) && expected.IndexOf(keyword) >= 0)
                functionReturnValue = true;
            return functionReturnValue;
        }

        /// <summary>
        /// Rebuilds messageParts from a BODY or BODYSTRUCTURE value. A value that starts with a
        /// parenthesized item is multipart: each subpart goes to ParsePart numbered 1, 2, 3 and so
        /// on. Otherwise the value is a single part, and its type, charset, encoding and size are
        /// read in place.
        /// </summary>
        private void ParseBodyStructure(string structure)
        {
            messageParts.Clear();
            var tokenizer = new ImapTokenizer(structure, true);
            string item = tokenizer.NextItem(false);
            if (item.StartsWith("("))
            {
                string subtype = GetMultipartSubtype(structure);
                this.contentType = "multipart/" + subtype;
                int index = 1;
                while (item.StartsWith("("))
                {
                    ParsePart(item, Conversions.ToString(index++), subtype);
                    item = tokenizer.NextItem(false);
                }
            }
            else
            {
                // Single part: the type, subtype, parameter list (for the charset), id and
                // description (both skipped), encoding and size, in body-structure order. This
                // path records no MessageInfo.
                this.contentType = item + "/" + tokenizer.NextToken();
                contentCharset = GetParameter(tokenizer.NextToken(), "CHARSET");
                tokenizer.NextToken();
                tokenizer.NextToken();
                contentEncoding = tokenizer.NextToken();
                item = tokenizer.NextToken();
                messageSize = messageSizeLong = ParseLong(item);
            }
        }

        /// <summary>
        /// Records one leaf part through AddMessageInfo, or recurses into children. partNumber is
        /// the dotted IMAP part path, and parentSubtype is the enclosing multipart subtype, ""
        /// under message/rfc822.
        /// </summary>
        private void ParsePart(string structure, string partNumber, string parentSubtype)
        {
            string childNumber = null;
            int index = 0;
            long size = 0;
            var tokenizer = new ImapTokenizer(structure, true);
            string item = tokenizer.NextItem(false);
            if (item.StartsWith("("))
            {
                string subtype = GetMultipartSubtype(structure);
                index = 1;
                while (item.StartsWith("("))
                {
                    // Child numbers extend the parent path. Part "2" with two children gives "2.1"
                    // and "2.2". An empty parent path gives bare numbers.
                    childNumber = partNumber.Length != 0 ? partNumber + "." : partNumber;
                    ParsePart(item, childNumber + Conversions.ToString(index++), subtype);
                    item = tokenizer.NextItem(false);
                }
            }
            else
            {
                string mediaType = item.ToLower() + '/' + tokenizer.NextToken().ToLower();
                string parameters = tokenizer.NextToken();
                string contentId = NilToEmpty(tokenizer.NextToken());
                tokenizer.NextToken();
                string encoding = tokenizer.NextToken();
                size = ParseLong(tokenizer.NextToken());
                string disposition = "";
                // For message/rfc822 the envelope is skipped, the nested body structure is kept,
                // and the line count and optional MD5 are skipped before the disposition is read.
                // The message part itself is recorded before its inner parts.
                if (ImapText.EqualsIgnoreCase(mediaType, "message/rfc822"))
                {
                    tokenizer.NextToken();
                    string innerStructure = tokenizer.NextItem(false);
                    tokenizer.NextToken();
                    if (tokenizer.HasMore())
                        tokenizer.NextToken();
                    if (tokenizer.HasMore())
                        disposition = NilToEmpty(tokenizer.NextToken());
                    AddMessageInfo(partNumber, size, mediaType, "", encoding, parameters, parentSubtype, contentId, disposition);
                    if (innerStructure.Length != 0)
                    {
                        // A nested single-part body gets the child number partNumber.1, for
                        // example "2" becomes "2.1". A nested multipart keeps partNumber, so its
                        // children become 2.1, 2.2 and so on.
                        if (innerStructure.Length > 1 && innerStructure[1] != '(')
                            childNumber = partNumber + ".1";
                        else
                            childNumber = partNumber;
                        ParsePart(innerStructure, childNumber, "");
                    }
                }
                else
                {
                    string parameterList = "";
                    try
                    {
                        // Strips the enclosing parentheses from the parameter list. A value too
                        // short to slice leaves the list "".
                        parameterList = ImapText.Slice(parameters, 1, parameters.Length - 1);
                    }
                    catch (Exception)
                    {
                    }

                    // Text parts carry an extra line-count field, which is skipped before the
                    // optional MD5 and the disposition.
                    if (mediaType.StartsWith("text/"))
                        tokenizer.NextToken();
                    if (tokenizer.HasMore())
                        tokenizer.NextToken();
                    if (tokenizer.HasMore())
                        disposition = NilToEmpty(tokenizer.NextToken());
                    string fileName = GetParameter(parameterList, "NAME");
                    // The disposition filename is looked up when the NAME parameter is not wanted,
                    // or when it is missing and a disposition exists. A found disposition name
                    // then replaces NAME.
                    bool lookupFileName = !this.useAttachmentNameParam || fileName.Length == 0 && disposition.Length > 0;
                    if (lookupFileName)
                    {
                        string dispositionName = "";
                        bool extended = false;
                        // At most two passes: plain FILENAME first, then FILENAME*. Only the
                        // starred value is decoded from the charset'lang'percent form, and only
                        // when DecodeHeaders is on.
                        while (true)
                        {
                            var dispositionTokens = new ImapTokenizer(disposition, true);
                            while (dispositionTokens.HasMore() && dispositionName.Length == 0)
                                dispositionName = GetParameter(dispositionTokens.NextToken(), "FILENAME" + (extended ? "*" : ""));
                            if (dispositionName.Length > 0)
                            {
                                if (extended && this.decodeHeaders)
                                    dispositionName = DecodeExtendedValue(dispositionName);
                                break;
                            }
                            if (extended)
                                break;
                            extended = true;
                        }
                        if (dispositionName.Length > 0)
                            fileName = dispositionName;
                    }
                    AddMessageInfo(partNumber, size, mediaType, fileName, encoding, parameters, parentSubtype, contentId, disposition);
                }
            }
        }

        /// <summary>
        /// Decodes a charset'language'percent-encoded value. Example: "UTF-8''a%20b" takes the
        /// charset UTF-8, keeps "a%20b", turns %20 into a space byte and decodes the bytes as "a
        /// b". Without two distinct quotes the whole value is percent-decoded with an empty
        /// charset.
        /// </summary>
        private string DecodeExtendedValue(string value)
        {
            if (ImapText.IsNullOrEmpty(value))
                return value;
            int first = value.IndexOf("'");
            int last = value.LastIndexOf("'");
            string charset = "";
            if (first != last && first != -1 && last != -1)
            {
                charset = ImapText.Slice(value, 0, first);
                value = ImapText.From(value, last + 1);
            }
            if (ImapText.IsNullOrEmpty(value))
                return value;
            byte[] bytes = ImapText.GetBytes(value, CharsetCodec.GetEncoding());
            var decoded = new ByteBuffer();
            for (int index = 0; index < bytes.Length; index++)
            {
                byte current = bytes[index];
                // Byte 37 is "%". It is decoded only when two more bytes follow, so a trailing "%"
                // or "%4" at the very end is copied as is.
                if (current == 37 && index + 2 < bytes.Length)
                {
                    decoded.Append((byte)(ImapText.ParseHex(CharsetCodec.GetString(bytes, index + 1, 2)) & 0xFF));
                    index += 2;
                }
                else
                    decoded.Append(current);
            }
            return ImapText.Decode(decoded.ToArray(), charset);
        }

        /// <summary>
        /// Parses "* n FETCH (...)". Action 50 only extracts the part encoding and charset. Other
        /// actions fill the per-message fields.
        /// </summary>
        private void ParseFetchResponse()
        {
            if (this.HandleStatusResponse())
                return;
            var tokenizer = new ImapTokenizer(base.currentLine);
            tokenizer.NextToken();
            string id = tokenizer.NextToken();
            tokenizer.NextToken();
            var attributes = new ImapTokenizer(tokenizer.NextItem(false), true);
            if (currentAction != 50)
            {
                // When the fetch items include BODY, a FETCH line without BODY, such as an
                // unsolicited flag update, is ignored rather than recorded as a message.
                if (fetchItems.Contains("BODY") && !base.currentLine.Contains("BODY"))
                    return;
                ParseMessageAttributes(id, attributes);
            }
            else
                ParsePartMimeHeaders(attributes);
        }

        /// <summary>
        /// Only acts in streaming mode, on the item named exactly BODY[partId.MIME]. That item
        /// supplies partEncoding from Content-Transfer-Encoding and partCharset from the charset
        /// parameter of Content-Type. The last occurrence wins.
        /// </summary>
        private void ParsePartMimeHeaders(ImapTokenizer attributes)
        {
            string key;
            while ((key = attributes.NextToken()).Length > 0)
            {
                string value = attributes.NextItem(false);
                if (this.streaming && ImapText.EqualsIgnoreCase(key, "BODY[" + partId + ".MIME]"))
                {
                    var parser = new MimeHeaderParser(value);
                    for (int index = 0; index < parser.Count(); index++)
                    {
                        string name = parser.GetName(index);
                        if (ImapText.EqualsIgnoreCase(name, "Content-Transfer-Encoding"))
                        {
                            partEncoding = parser.GetValue(index);
                        }
                        else if (ImapText.EqualsIgnoreCase(name, "Content-Type"))
                        {
                            ObjectList parameters = ContentParameter.Parse(parser.GetValue(index));
                            int position = 0;
                            while (position < parameters.GetCount())
                            {
                                ContentParameter parameter = (ContentParameter)parameters.GetAt(position);
                                if (parameter.NameIs("charset"))
                                    partCharset = parameter.GetValue();
                                position++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the first BODY… item of a MIME-header fetch, stores the trimmed text in
        /// mimePartHeaders and parses it into headers. Later items on the line are not read.
        /// </summary>
        private void ParseMimeHeaderResponse()
        {
            headers.Clear();
            string key;
            var tokenizer = new ImapTokenizer(base.currentLine);
            tokenizer.NextToken();
            tokenizer.NextToken();
            tokenizer.NextToken();
            var attributes = new ImapTokenizer(tokenizer.NextItem(false), true);
            while ((key = attributes.NextToken()).Length > 0)
            {
                if (key.StartsWith("BODY"))
                {
                    string value = attributes.NextItem(false);
                    this.mimePartHeaders = value.Trim();
                    ProcessHeaders(mimePartHeaders);
                    break;
                }
            }
        }

        /// <summary>
        /// Resets every per-message field and replaces the buffer and address list. Values from a
        /// previous FETCH therefore never leak into this one. Each known attribute is then read,
        /// and AddMessage is called exactly once for this response.
        /// </summary>
        private void ParseMessageAttributes(string id, ImapTokenizer attributes)
        {
            messageId = id;
            this.envelopeSubject = "";
            this.contentType = "";
            this.contentEncoding = "";
            this.envelopeInReplyTo = "";
            this.envelopeMessageId = "";
            this.messageFlags = "";
            this.envelopeFrom = "";
            this.envelopeSender = "";
            this.envelopeReplyTo = "";
            this.envelopeDate = "";
            this.internalDate = "";
            this.messageData = new ByteBuffer();
            this.messageCharset = "";
            this.gmailMessageId = "";
            this.gmailThreadId = "";
            this.gmailLabels = "";
            this.headers.Clear();
            this.messageSize = 0;
            this.envelopeAddresses = new ObjectList();
            string key;
            while ((key = attributes.NextToken()).Length > 0)
            {
                string value = attributes.NextItem(false);
                if (ImapText.EqualsIgnoreCase(key, "UID"))
                    messageId = value;
                else if (ImapText.EqualsIgnoreCase(key, "FLAGS"))
                    this.messageFlags = NilToEmpty(value);
                else if (ImapText.EqualsIgnoreCase(key, "INTERNALDATE"))
                    this.internalDate = NilToEmpty(value);
                else if (ImapText.EqualsIgnoreCase(key, "RFC822.SIZE"))
                    messageSize = messageSizeLong = ParseLong(value);
                else if (ImapText.EqualsIgnoreCase(key, "ENVELOPE"))
                    ParseEnvelope(value);
                else if (ImapText.EqualsIgnoreCase(key, "BODY") || ImapText.EqualsIgnoreCase(key, "BODYSTRUCTURE"))
                    ParseBodyStructure(value);
                else if (ImapText.EqualsIgnoreCase(key, "X-GM-THRID"))
                    this.gmailThreadId = NilToEmpty(value);
                else if (ImapText.EqualsIgnoreCase(key, "X-GM-MSGID"))
                    this.gmailMessageId = NilToEmpty(value);
                else if (ImapText.EqualsIgnoreCase(key, "X-GM-LABELS"))
                    this.gmailLabels = DecodeMailbox(NilToEmpty(value));
            }
            // messageId here is the UID when one was returned, otherwise the sequence number taken
            // from the response line.
            AddMessage(messageId, envelopeSubject, envelopeDate, envelopeFrom, messageFlags, messageSize, gmailMessageId, gmailThreadId, gmailLabels);
        }

        /// <summary>
        /// Handles a header fetch reply. Keys are upper-cased, UID sets messageId, and any BODY… or
        /// RFC822… item is parsed as a header block. The headers list is cleared per response, so
        /// it holds the last message's headers.
        /// </summary>
        private void ParseHeaderResponse()
        {
            if (this.HandleStatusResponse())
                return;
            headers.Clear();
            var tokenizer = new ImapTokenizer(base.currentLine);
            tokenizer.NextToken();
            tokenizer.NextToken();
            tokenizer.NextToken();
            tokenizer = new ImapTokenizer(tokenizer.NextItem(false), true);
            string key;
            while ((key = tokenizer.NextToken().ToUpper()).Length > 0)
            {
                string value = tokenizer.NextItem(false);
                if (key.Equals("UID"))
                    messageId = value;
                else if (key.StartsWith("BODY") || key.StartsWith("RFC822"))
                    ProcessHeaders(value.Trim());
            }
        }

        /// <summary>
        /// Splits a header block into CRLF lines and feeds each one to AddHeader. When
        /// IncludeHeaders is set and an output stream is open, each line and a closing blank line
        /// are also written to the output and reported on channel 1.
        /// </summary>
        private void ProcessHeaders(string text)
        {
            int written = 0;
            if (includeHeaders && base.HasOutputStream())
            {
                // The announced length is the text length plus 4, which is the base for
                // percentages reported during this header write.
                this.transferChannels[1].Length = text.Length + 4;
                OnBeginLiteral(1);
            }
            string trimmed = ImapText.TrimText(text);
            string[] lines = ImapText.Split(trimmed, "\r\n");
            int index;
            for (index = 0; index < lines.Length; index++)
            {
                if (includeHeaders && base.HasOutputStream())
                {
                    try
                    {
                        WriteOutput(ImapText.GetBytes(lines[index], CharsetCodec.GetEncoding()), ImapConstants.CrLf);
                    }
                    catch (IdentifiedItem ex)
                    {
                        SetPendingError(ex);
                        RaiseErrorEvent(ex);
                    }
                    written += lines[index].Length + 2;
                    OnData(1, written, lines[index] + "\r\n");
                }
                // Blank lines are written to the output but not passed to AddHeader.
                if (lines[index].Length == 0)
                    continue;
                string name = "";
                string value = lines[index];
                // A line starting with whitespace keeps name "", so AddHeader appends it to the
                // previous header as a continuation. A line with no colon is treated the same way.
                if (!char.IsWhiteSpace(lines[index][0]))
                {
                    int colon = lines[index].IndexOf(":");
                    if (colon > 0)
                    {
                        name = ImapText.Slice(value, 0, colon);
                        value = ImapText.From(value, colon + 1);
                    }
                    else if (colon == 0 && this.ignoreEmptyHeaderFields)
                    {
                        name = ImapText.From(value, colon + 1).Trim();
                        value = "";
                    }
                }
                string decoded = DecodeHeaderValue(value);
                // The third argument tells whether decoding left the value unchanged, which
                // AddHeader passes on when it joins continuation lines.
                AddHeader(name, decoded, decoded.Equals(value));
            }
            if (includeHeaders && base.HasOutputStream())
            {
                try
                {
                    this.WriteOutput(ImapConstants.EmptyBytes, ImapConstants.CrLf);
                }
                catch (IdentifiedItem ex)
                {
                    SetPendingError(ex);
                    RaiseErrorEvent(ex);
                }
                written += 2;
                OnData(1, written, "\r\n");
                OnEndLiteral(1);
            }
        }

        /// <summary>
        /// Format 1 decodes base64 directly. Any other format runs the shared codec in decode mode,
        /// and WriteBodyLine passes 2 for quoted-printable. A codec failure returns an empty array,
        /// so the line contributes no bytes.
        /// </summary>
        private byte[] DecodeContent(int format, string text)
        {
            if (format == 1)
                return ImapText.FromBase64(text);
            this.codec.SetEncodeMode(false);
            this.codec.SetInput(CharsetCodec.GetBytes(text));
            this.codec.SetFormat(format);
            try
            {
                this.codec.Run();
            }
            catch (IdentifiedItem)
            {
                return ImapConstants.EmptyBytes;
            }
            return this.codec.GetOutput();
        }

        /// <summary>
        /// Writes one body line to the output stream, or to messageData when no stream is open,
        /// then reports position on channel 1. Decoding happens only in streaming mode.
        /// </summary>
        private void WriteBodyLine(string line, int position)
        {
            byte[] data = null;
            bool appendLineBreak = true;
            try
            {
                string encoding = "";
                // Action 21 takes the encoding from the message body structure. Part downloads
                // take it from the MIME headers that action 50 fetched.
                if (this.streaming)
                {
                    if (currentAction == 21)
                        encoding = contentEncoding;
                    else
                        encoding = partEncoding;
                }
                if (encoding != null && encoding.Length > 0)
                {
                    if (ImapText.EqualsIgnoreCase(encoding, "quoted-printable"))
                    {
                        data = DecodeContent(2, line);
                        // A quoted-printable line ending in "=" is a soft break, so no CRLF is
                        // added and the next line continues the same output line.
                        appendLineBreak = !line.EndsWith("=");
                    }
                    else if (ImapText.EqualsIgnoreCase(encoding, "base64"))
                    {
                        data = DecodeContent(1, line);
                        appendLineBreak = false;
                    }
                    else if (!ImapText.EqualsIgnoreCase(encoding, "7bit") && !ImapText.EqualsIgnoreCase(encoding, "8bit") && !ImapText.EqualsIgnoreCase(encoding, "binary"))
                        ThrowError(317, "Unknown content encoding \"" + encoding + "\".");
                }
            }
            catch (IdentifiedItem ex)
            {
                RaiseErrorEvent(ex);
                SetPendingError(ex);
                return;
            }
            // Unencoded lines, and lines read when not streaming, are stored as the codec's bytes
            // of the text.
            if (data == null)
                data = CharsetCodec.GetBytes(line);
            // Line reads strip CRLF, so it is put back for everything except base64 and soft
            // breaks.
            if (appendLineBreak)
            {
                var extended = new byte[data.Length + 2];
                ByteArrayHelper.Copy(data, 0, extended, 0, data.Length);
                ByteArrayHelper.Copy(ImapConstants.CrLf, 0, extended, data.Length, 2);
                data = extended;
                line += "\r\n";
            }
            if (base.HasOutputStream())
            {
                try
                {
                    WriteOutput(data, ImapConstants.EmptyBytes);
                }
                catch (IdentifiedItem ex)
                {
                    SetPendingError(ex);
                    RaiseErrorEvent(ex);
                }
            }
            else
                messageData.Append(data);
            OnData(1, position, line);
        }

        /// <summary>
        /// Reads a body fetch reply. The body is either a "{n}" literal read line by line, or a
        /// quoted string or bare line on the response line itself. After the body is written,
        /// messageCharset is chosen for later decoding.
        /// </summary>
        private void ParseBodyResponse()
        {
            if (this.HandleStatusResponse())
                return;
            int length = -1;
            int received = 0;
            // Example: "* 1 FETCH (BODY[TEXT] {120}" gives a length of 120 bytes to read in the
            // loop below.
            if (base.currentLine.EndsWith("}"))
                length = int.Parse(ImapText.Slice(base.currentLine, base.currentLine.LastIndexOf("{") + 1, base.currentLine.Length - 1));
            else
            {
                // Without a literal, parentheses outside quotes are counted to see whether the
                // response closes on this line. Backslash-escaped characters inside quotes are
                // skipped.
                int depth = 0;
                bool quoted = false;
                for (int index = 0; index < base.currentLine.Length; index++)
                {
                    char current = base.currentLine[index];
                    if (current == '"')
                        quoted = !quoted;
                    else if (quoted && current == '\\')
                        index++;
                    else if (current == '(')
                        depth++;
                    else if (current == ')')
                        depth--;
                }
                var tokenizer = new ImapTokenizer(base.currentLine);
                string last = tokenizer.LastToken();
                // A balanced line holds the body as its last token, which is used only when that
                // token is quoted. An unquoted or empty last token means there is no body, and the
                // method returns without writing anything.
                if (depth == 0)
                {
                    if (ImapText.IsNullOrEmpty(last))
                        return;
                    int position = base.currentLine.LastIndexOf(last);
                    if (position > 0 && base.currentLine[position - 1] == '"')
                        base.currentLine = last;
                    else
                        return;
                }
            }
            this.messageData = new ByteBuffer();
            // The output file is opened here only when headers were not written first. With
            // IncludeHeaders the download methods have already opened it.
            if (base.HasOutputStream() && !this.includeHeaders)
            {
                try
                {
                    if (base.localFile.Length != 0)
                        this.OpenOutputFile(0);
                }
                catch (IdentifiedItem ex)
                {
                    SetPendingError(ex);
                    RaiseErrorEvent(ex);
                }
            }
            this.transferChannels[1].Length = length;
            OnBeginLiteral(1);
            // A length of -1 means the body was the response line itself, so it is written as one
            // line.
            if (length < 0)
                this.WriteBodyLine(base.currentLine, received);
            else
            {
                while (received < length)
                {
                    ReadLiteral();
                    // Example: with length 10, the line "abcd" brings received to 6. The next line
                    // "efgh)" would exceed 10, so it is cut to "efgh" and received becomes 12,
                    // which ends the loop. Adding 2 per line counts the stripped CRLF.
                    if (received + base.currentLine.Length > length)
                        base.currentLine = ImapText.Slice(base.currentLine, 0, length - received);
                    received += base.currentLine.Length + 2;
                    this.WriteBodyLine(base.currentLine, received);
                }
            }
            OnEndLiteral(1);
            // Action 21 uses the message charset from the body structure. A streamed part uses the
            // charset from its MIME headers. Otherwise GetMessageData falls back to CharsetCodec.
            if (currentAction == 21 && contentCharset.Length > 0)
                messageCharset = contentCharset;
            else if (this.streaming && partCharset.Length > 0)
                messageCharset = partCharset;
            else
                messageCharset = "";
        }

        /// <summary>
        /// Parses "* ACL mailbox id rights id rights ..." and raises OnTagged once for each
        /// identifier and rights pair.
        /// </summary>
        private void ParseAclResponse()
        {
            if (this.HandleStatusResponse())
                return;
            var tokenizer = new ImapTokenizer(base.currentLine);
            tokenizer.NextToken();
            tokenizer.NextToken();
            string mailboxName = DecodeMailbox(tokenizer.NextToken());
            string identifier = "";
            string rights = "";
            while (tokenizer.HasMore())
            {
                identifier = tokenizer.NextToken();
                rights = tokenizer.NextToken();
                OnTagged(mailboxName, identifier, rights);
            }
        }

        /// <summary>
        /// Sends one authentication continuation line, logging "********" in place of any non-empty
        /// response. With checkResult, the reply must start with the current tag counter followed
        /// by " OK ", or error 311 is thrown.
        /// </summary>
        private void SendContinuation(string response, bool checkResult)
        {
            this.LogLine(0, response.Length > 0 ? "********" : response);
            SendCommandLine(response, "\r\n");
            this.LogLine(1, base.currentLine);
            if (checkResult && !base.currentLine.StartsWith(this.tagCounter + " OK "))
                throw new IdentifiedItem(311, "IMAP protocol error. " + base.currentLine + ".");
        }

        /// <summary>
        /// Sends one tagged command and loops over server lines until the matching tagged reply.
        /// Untagged lines are routed to the parser for currentAction. A tagged OK returns, and any
        /// other tagged status throws 311. A "+" line returns only during login (action 2), so the
        /// authentication code can answer it.
        /// </summary>
        private void SendCommand(string command, string firstArgument, string secondArgument, string literal)
        {
            var builder = new TextBuilder();
            // The counter is bumped first, so every command, including nested ones in the same
            // action, gets a new tag.
            string tag = ImapText.FormatTag(tagCounter = tagCounter + 1);
            builder.Append(tag).Append(' ');
            builder.Append(command);
            // A null argument is omitted, while an empty argument is sent as "" so the command
            // keeps its argument count.
            if (firstArgument != null)
                builder.Append(" ").Append(firstArgument.Length > 0 ? firstArgument : "\"\"");
            if (secondArgument != null)
                builder.Append(" ").Append(secondArgument.Length > 0 ? secondArgument : "\"\"");
            // The literal size is counted in encoded bytes, not characters, because the server
            // reads exactly that many bytes.
            if (literal != null)
            {
                int size = CharsetCodec.GetBytes(literal).Length;
                builder.Append(" {").Append(size).Append("}");
            }
            string line = builder.Build();
            // For LOGIN and AUTHENTICATE with arguments, only the tag and command name reach the
            // log, followed by asterisks.
            bool hideArguments = firstArgument != null && (command == "LOGIN" || command.StartsWith("AUTHENTICATE"));
            this.LogLine(0, hideArguments ? tag + " " + command + " ********" : line);
            SendCommandLine(line, "\r\n");
            // The line after the command, expected to be the server's continuation, is logged,
            // then the literal text and a CRLF are sent. The loop then waits for the tagged reply.
            if (literal != null)
            {
                this.LogLine(1, base.currentLine);
                this.LogLine(0, literal);
                SendText(literal);
                SendBytes(ImapConstants.CrLf);
            }
            while (true)
            {
                LogLine(1, base.currentLine);
                if (base.currentLine.StartsWith("*"))
                {
                    // In sort mode, search (action 9) keeps the raw line. Other actions turn "*
                    // SORT 3 1 2" into the message set "3,1,2", and any other untagged line clears
                    // the message set.
                    if (responseMode == 30)
                    {
                        if (currentAction == 9)
                            searchResponse = base.currentLine;
                        else
                            SetMessageSet(base.currentLine.StartsWith("* SORT ") ? ImapText.From(base.currentLine, 7).Replace(' ', ',') : "");
                    }
                    else
                    {
                        switch (currentAction)
                        {
                            case 1:
                            case 4:
                            case 5:
                                {
                                    ParseSelectResponse();
                                    break;
                                }

                            // During a search, mode 29 means a per-hit FETCH is running. Otherwise
                            // FETCH and status lines are skipped, and any other untagged line
                            // becomes the search result.
                            case 9:
                                {
                                    if (responseMode == 29)
                                        ParseFetchResponse();
                                    else if (!HandleStatusResponse("FETCH"))
                                        searchResponse = base.currentLine;
                                    break;
                                }

                            case 15:
                            case 16:
                                {
                                    ParseListResponse();
                                    break;
                                }

                            case 19:
                            case 50:
                                {
                                    ParseFetchResponse();
                                    break;
                                }

                            case 20:
                                {
                                    ParseHeaderResponse();
                                    break;
                                }

                            case 21:
                            case 22:
                                {
                                    ParseBodyResponse();
                                    break;
                                }

                            case 31:
                                {
                                    ParseAclResponse();
                                    break;
                                }

                            case 51:
                                {
                                    ParseMimeHeaderResponse();
                                    break;
                                }
                        }
                    }
                }
                else if (base.currentLine.StartsWith("+"))
                {
                    if (currentAction == 2)
                        return;
                }
                else if (base.currentLine.StartsWith(tag))
                {
                    if (base.currentLine.StartsWith(tag + " OK "))
                        return;
                    throw new IdentifiedItem(311, "IMAP protocol error. " + base.currentLine + ".");
                }
                // Lines that match no case, such as tagged replies from other commands, are logged
                // and skipped.
                ReadLiteral();
            }
        }

        private void SendCommand(string command)
        {
            this.SendCommand(command, null, null, null);
        }

        private void SendCommand(string command, string firstArgument)
        {
            SendCommand(command, firstArgument, null, null);
        }

        private void SendCommand(string command, string firstArgument, string secondArgument)
        {
            SendCommand(command, firstArgument, secondArgument, null);
        }

        /// <summary>
        /// Throws 314 until a SELECT or EXAMINE has succeeded on the current connection.
        /// </summary>
        internal void RequireSelected()
        {
            if (mailboxSelected == false)
                throw new IdentifiedItem(314, "Please select a mailbox first.");
        }

        /// <summary>
        /// Runs any pending SORT first, because it can rewrite the message set, then throws 315 if
        /// the set is still empty.
        /// </summary>
        private void RequireMessageSet()
        {
            ApplySort();
            if (messageSet.Length == 0)
                throw new IdentifiedItem(315, "MessageSet cannot be empty for this Action.");
        }

        /// <summary>
        /// Wraps a value in parentheses unless it already starts with "(". Example: "\\Seen"
        /// becomes "(\\Seen)".
        /// </summary>
        private string Parenthesize(string value)
        {
            string functionReturnValue = "";
            if (value.StartsWith("("))
                functionReturnValue = value;
            else
                functionReturnValue = "(" + value + ")";
            return functionReturnValue;
        }

        /// <summary>
        /// With AlwaysReturnUIDs on and no UID in the item list, UID is added inside the
        /// parentheses. Example: the default list becomes "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE
        /// BODYSTRUCTURE UID)", and "ENVELOPE" becomes "(ENVELOPE UID)".
        /// </summary>
        private string GetFetchItems()
        {
            string items;
            string functionReturnValue = "";
            if (alwaysReturnUids == false)
            {
                functionReturnValue = fetchItems;
            }
            else if (fetchItems.IndexOf("UID") == -1)
            {
                items = Parenthesize(fetchItems);
                if (items.EndsWith(")"))
                    items = ImapText.Slice(items, 0, items.Length - 1);
                items += " UID)";
                functionReturnValue = items;
            }
            else
                functionReturnValue = fetchItems;
            return functionReturnValue;
        }

        /// <summary>
        /// True only when no action is in progress. During IDLE it is false.
        /// </summary>
        public bool IsReady()
        {
            bool functionReturnValue = currentAction == 0;
            return functionReturnValue;
        }

        public void Execute(int action)
        {
            RunAction(action);
        }

        /// <summary>
        /// Sets connectionState to 3 and nothing else.
        /// </summary>
        internal override void ResetState()
        {
            this.connectionState = 3;
        }

        private void RunAction(int action)
        {
            RunAction(action, "");
        }

        /// <summary>
        /// Runs one action. Under syncRoot it checks busy and IDLE state, connects if needed and
        /// records the action. Outside the lock it sends the commands. The finally block clears the
        /// state, rethrows any recorded error and closes download output.
        /// </summary>
        private void RunAction(int action, string argument)
        {
            // Action 0 interrupts whatever is running instead of starting anything.
            if (action == 0)
                Interrupt();
            else
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(syncRoot, ref lockTaken);
                    // A second action while one runs throws 312. The exception is a running IDLE,
                    // which the next call ends.
                    if (currentAction != 0 && action != 0 && currentAction != 52)
                        throw new IdentifiedItem(312, "Busy performing current action.");
                    // With IDLE active, this call only sends DONE and returns. The IDLE action's
                    // SendCommand then sees the tagged OK and finishes on its own thread, so the
                    // requested action is not run.
                    if (currentAction == 52)
                    {
                        SendText("DONE\r\n");
                        LogLine(0, "DONE");
                        return;
                    }
                    base.BeginAction();
                    // Non-connect, non-logout actions first run action 2. This happens before
                    // currentAction is set, so the nested call passes the busy check, and after it
                    // finishes currentAction is set to this action.
                    if (!(IsConnected() || action == 2 || action == 3))
                        RunAction(2);
                    currentAction = action;
                    responseMode = 0;
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(syncRoot);
                }
                try
                {
                    string id = "";
                    string items = "";
                    switch (action)
                    {
                        case 1:
                            {
                                SendCommand("NOOP");
                                break;
                            }

                        // IDLE waits for its tagged reply with the timeout at 0 and with
                        // base.EndAction already called. The prior timeout and action thread are
                        // restored after the wait. currentAction stays 52 meanwhile, so a later
                        // RunAction sends DONE instead of failing as busy.
                        case 52:
                            {
                                int timeout = GetTimeout();
                                SetTimeout(0);
                                Thread owner = actionThread;
                                base.EndAction();
                                try
                                {
                                    SendCommand("IDLE");
                                }
                                finally
                                {
                                    SetTimeout(timeout);
                                    SetActionThread(owner);
                                }

                                break;
                            }

                        // Opens the socket only when not connected, resetting mailboxSelected. The
                        // SSL mode decides when TLS starts relative to the greeting. Login runs on
                        // every call, connected or not.
                        case 2:
                            {
                                if (!IsConnected())
                                {
                                    LogLine(2, "Connecting to IMAP server.");
                                    mailboxSelected = false;
                                    OpenConnection();
                                    bool greetingRead = false;
                                    int sslMode = GetSslStartMode();
                                    // SSL mode 0 on port 143 is treated as mode 2: the plain
                                    // greeting is read, STARTTLS is sent, then TLS starts. Modes 0
                                    // and 1 on other ports start TLS immediately, and mode 3 never
                                    // does.
                                    if (sslMode == 0 && GetRemotePort() == 143)
                                        sslMode = 2;
                                    switch (sslMode)
                                    {
                                        case 0:
                                            {
                                                StartSsl();
                                                break;
                                            }

                                        case 2:
                                            {
                                                ReadLiteral();
                                                greetingRead = true;
                                                LogLine(1, base.currentLine);
                                                SendCommand("STARTTLS");
                                                StartSsl();
                                                break;
                                            }

                                        case 1:
                                            {
                                                StartSsl();
                                                break;
                                            }

                                        case 3:
                                            {
                                                break;
                                            }
                                    }

                                    // The greeting is read after TLS unless the STARTTLS path
                                    // already read it before upgrading.
                                    if (!greetingRead)
                                    {
                                        ReadLiteral();
                                        LogLine(1, base.currentLine);
                                    }
                                }

                                // authMechanism picks the exchange. 0 is LOGIN with quoted user
                                // and password, 1 is CRAM-MD5, 2 is NTLM, 3 and 4 are PLAIN, 5 is
                                // DIGEST-MD5, 6 is GSSAPI and 7 is XOAUTH2. Other values send no
                                // login command.
                                switch (authMechanism)
                                {
                                    case 0:
                                        {
                                            SendCommand("LOGIN", ImapTokenizer.Quote(userName, true), ImapTokenizer.Quote(password, false));
                                            break;
                                        }

                                    // The challenge is the text after the first space of the "+ "
                                    // line. It is decoded, hashed with the user name and password,
                                    // and sent back as one continuation that must end in a tagged
                                    // OK.
                                    case 1:
                                        {
                                            SendCommand("AUTHENTICATE CRAM-MD5");
                                            string challenge = ImapText.From(base.currentLine, base.currentLine.IndexOf(" ") + 1);
                                            string response = ImapText.BytesToString(ComputeCramMd5(ImapText.DecodeChallenge(challenge), userName, password));
                                            SendContinuation(response, true);
                                            break;
                                        }

                                    // Two SSPI rounds: the first token goes without checking. The
                                    // second is built from the server's reply and must produce a
                                    // tagged OK.
                                    case 2:
                                        {
                                            SendCommand("AUTHENTICATE NTLM");
                                            SendContinuation(GetSspiToken("NTLM", userName, password, GetRemoteHost(), ""), false);
                                            SendContinuation(GetSspiToken("NTLM", userName, password, GetRemoteHost(), ImapText.From(base.currentLine, base.currentLine.IndexOf(" "))), true);
                                            break;
                                        }

                                    case 3:
                                    case 4:
                                        {
                                            SendCommand("AUTHENTICATE PLAIN");
                                            var authenticator = new PlainAuthenticator();
                                            authenticator.SetStep(1);
                                            SendContinuation(authenticator.BuildResponse(userName, password, authorizationIdentity), true);
                                            break;
                                        }

                                    // The initial response goes inline with the command. A "+ "
                                    // reply carries a base64 error, which is decoded, answered
                                    // with an empty line and thrown as 311 with those details.
                                    case 7:
                                        {
                                            var authenticator = new XOAuth2Authenticator();
                                            authenticator.SetStep(1);
                                            SendCommand("AUTHENTICATE XOAUTH2", authenticator.BuildResponse(userName, password, authorizationIdentity));
                                            if (base.currentLine.StartsWith("+ "))
                                            {
                                                string details = ImapText.From(base.currentLine, 2);
                                                details = details.Trim();
                                                details = ImapText.BytesToString(ImapText.FromBase64(details));
                                                SendContinuation("\r\n", false);
                                                throw new IdentifiedItem(311, "IMAP protocol error.  Invalid SASL XOAUTH2 credentials. " + details + ".");
                                            }

                                            break;
                                        }

                                    // The response from the challenge is sent without CRLFs,
                                    // followed by an empty continuation that must bring the tagged
                                    // OK.
                                    case 5:
                                        {
                                            var authenticator = new DigestMd5Authenticator();
                                            authenticator.SetStep(1);
                                            authenticator.SetDigestUri("imap/" + GetHost());
                                            SendCommand("AUTHENTICATE DIGEST-MD5");
                                            string challenge = ImapText.From(base.currentLine, base.currentLine.IndexOf(" ") + 1);
                                            authenticator.SetChallenge(challenge);
                                            string response = authenticator.BuildResponse(userName, password, authorizationIdentity);
                                            SendContinuation(response.Replace("\r\n", ""), false);
                                            SendContinuation("", true);
                                            break;
                                        }

                                    // The Kerberos SPN is used when it is set, otherwise "IMAP4/"
                                    // plus the remote host. The second continuation answers the
                                    // server's token.
                                    case 6:
                                        {
                                            SendCommand("AUTHENTICATE GSSAPI");
                                            string servicePrincipal = base.GetKerberosSpn();
                                            if (servicePrincipal == null || servicePrincipal.Length == 0)
                                                servicePrincipal = "IMAP4/" + GetRemoteHost();
                                            SendContinuation(GetSspiToken("Kerberos", userName, password, servicePrincipal, ""), false);
                                            SendContinuation(GetKerberosResponse(ImapText.From(base.currentLine, base.currentLine.IndexOf(" ") + 1), userName), true);
                                            break;
                                        }
                                }

                                break;
                            }

                        // LOGOUT is sent only while connected, and the connection is then closed.
                        // When not connected nothing is sent.
                        case 3:
                            {
                                if (IsConnected())
                                {
                                    SendCommand("LOGOUT");
                                    LogLine(2, "Forcing disconnection from IMAP server.");
                                    Disconnect(false);
                                }

                                break;
                            }

                        // Clears the mailbox state before SELECT, so a failed select leaves empty
                        // counts. mailboxSelected is set only if SendCommand returns without
                        // throwing.
                        case 4:
                            {
                                mailboxFlags = "";
                                messageCount = recentCount = 0;
                                uidValidity = "";
                                SendCommand("SELECT", EncodeMailbox(mailbox));
                                mailboxSelected = true;
                                break;
                            }

                        // Like SELECT, except that uidValidity is not cleared and keeps its
                        // earlier value.
                        case 5:
                            {
                                mailboxFlags = "";
                                messageCount = recentCount = 0;
                                SendCommand("EXAMINE", EncodeMailbox(mailbox));
                                mailboxSelected = true;
                                break;
                            }

                        case 6:
                            {
                                SendCommand("CREATE", EncodeMailbox(mailbox));
                                break;
                            }

                        case 7:
                            {
                                SendCommand("DELETE", EncodeMailbox(mailbox));
                                break;
                            }

                        case 8:
                            {
                                SendCommand("RENAME", EncodeMailbox(mailbox), EncodeMailbox(newMailboxName));
                                break;
                            }

                        // Search or sort, then optionally fetch each hit. A non-empty SortCriteria
                        // turns the command into "SORT (criteria) charset criteria", using UTF-8
                        // when no charset is set and ALL when the criteria are empty.
                        case 9:
                            {
                                RequireSelected();
                                searchResponse = "";
                                fetchedMessages.Clear();
                                string command = "";
                                string criteria = searchCriteria;
                                if (sortCriteria.Length > 0)
                                {
                                    string charset = base.GetCharset();
                                    if (charset.Length == 0)
                                        charset = "UTF-8";
                                    command = "SORT (" + sortCriteria + ") " + charset;
                                    if (criteria.Length == 0)
                                        criteria = "ALL";
                                }
                                else
                                {
                                    command = "SEARCH";
                                    criteria = TransformSearchCriteria(criteria);
                                }

                                // The UID form is used when UseUid or AlwaysReturnUIDs is on, so
                                // the returned ids are UIDs.
                                if (useUid || alwaysReturnUids)
                                    command = "UID " + command;
                                SendCommand(command, criteria);
                                // Without fetch, every message field is cleared and each id after
                                // "* SEARCH" (or "* SORT") becomes a bare AddMessage entry.
                                // messageId is left "" at the end.
                                if (skipFetchAfterSearch)
                                {
                                    envelopeSubject = contentType = contentEncoding = messageId = envelopeInReplyTo = envelopeMessageId = messageFlags = envelopeFrom = envelopeSender = envelopeReplyTo = envelopeDate = internalDate = gmailMessageId = gmailThreadId = gmailLabels = "";
                                    SetMessageData("");
                                    messageSize = 0;
                                    headers.Clear();
                                    envelopeAddresses.Clear();
                                    var tokenizer = new ImapTokenizer(searchResponse);
                                    tokenizer.NextToken();
                                    tokenizer.NextToken();
                                    while ((id = tokenizer.NextToken()).Length > 0)
                                    {
                                        messageId = id;
                                        AddMessage(messageId, "", "", "", "", 0, "", "", "");
                                    }

                                    messageId = "";
                                }
                                else
                                {
                                    var tokenizer = new ImapTokenizer(searchResponse);
                                    tokenizer.NextToken();
                                    tokenizer.NextToken();
                                    responseMode = 29;
                                    string fetchCommand = useUid || alwaysReturnUids ? "UID FETCH" : "FETCH";
                                    while ((id = tokenizer.NextToken()).Length > 0)
                                        SendCommand(fetchCommand, id, fetchItems);
                                }

                                break;
                            }

                        // The message text is the folded headers, a blank line and then the data,
                        // sent as a literal. The optional part holds the parenthesized flags and
                        // then the date.
                        case 10:
                            {
                                RequireSelected();
                                string message = (headers.GetCount() > 0 ? BuildHeaderText(true) + "\r\n" : "") + GetMessageData();
                                string appendFlags = null;
                                if (messageFlags != null && messageFlags.Length > 0)
                                    appendFlags = Parenthesize(messageFlags);
                                // Example: with no flags and a date value without quotes, the
                                // option becomes the date wrapped in double quotes. Existing
                                // quotes are kept as they are.
                                if (appendDateTime != null && appendDateTime.Length > 0)
                                {
                                    if (appendFlags != null && appendFlags.Length > 0)
                                        appendFlags += " ";
                                    else
                                        appendFlags = "";
                                    if (!appendDateTime.StartsWith("\""))
                                        appendFlags += "\"";
                                    appendFlags += appendDateTime;
                                    if (!appendDateTime.EndsWith("\""))
                                        appendFlags += "\"";
                                }

                                SendCommand("APPEND", EncodeMailbox(mailbox), appendFlags, message);
                                break;
                            }

                        case 11:
                            {
                                RequireSelected();
                                RequireMessageSet();
                                SendCommand(useUid ? "UID COPY" : "COPY", messageSet, EncodeMailbox(mailbox));
                                break;
                            }

                        // Both commands use the same set, so the copy is in place before the
                        // originals are flagged as deleted.
                        case 26:
                            {
                                RequireSelected();
                                RequireMessageSet();
                                SendCommand(useUid ? "UID COPY" : "COPY", messageSet, EncodeMailbox(mailbox));
                                SendCommand(useUid ? "UID STORE" : "STORE", messageSet, "+FLAGS (\\Deleted)");
                                break;
                            }

                        case 27:
                            {
                                RequireSelected();
                                RequireMessageSet();
                                SendCommand(useUid ? "UID STORE" : "STORE", messageSet, "+FLAGS (\\Deleted)");
                                break;
                            }

                        case 12:
                            {
                                RequireSelected();
                                SendCommand("CHECK");
                                break;
                            }

                        case 13:
                            {
                                RequireSelected();
                                SendCommand("EXPUNGE");
                                break;
                            }

                        case 14:
                            {
                                RequireSelected();
                                SendCommand("CLOSE");
                                break;
                            }

                        // LIST with an empty reference and the mailbox as the pattern.
                        // listedFolders is cleared first, so only this reply's folders remain.
                        case 15:
                            {
                                listedFolders.Clear();
                                SendCommand("LIST \"\"", EncodeMailbox(mailbox));
                                break;
                            }

                        case 16:
                            {
                                listedFolders.Clear();
                                SendCommand("LSUB \"\"", EncodeMailbox(mailbox));
                                break;
                            }

                        case 17:
                            {
                                SendCommand("SUBSCRIBE", EncodeMailbox(mailbox));
                                break;
                            }

                        case 18:
                            {
                                SendCommand("UNSUBSCRIBE", EncodeMailbox(mailbox));
                                break;
                            }

                        // Clears the message list before the checks, so it is emptied even if
                        // RequireSelected or RequireMessageSet throws.
                        case 19:
                            {
                                fetchedMessages.Clear();
                                RequireSelected();
                                RequireMessageSet();
                                items = GetFetchItems();
                                SendCommand(useUid ? "UID FETCH" : "FETCH", messageSet, items);
                                break;
                            }

                        // With AlwaysReturnUIDs the single item becomes a list with UID, for
                        // example "(RFC822.HEADER UID)".
                        case 20:
                            {
                                RequireSelected();
                                RequireMessageSet();
                                items = usePeek ? "BODY.PEEK[HEADER]" : "RFC822.HEADER";
                                if (alwaysReturnUids)
                                    items = "(" + items + " UID)";
                                SendCommand(useUid ? "UID FETCH" : "FETCH", messageSet, items);
                                break;
                            }

                        // A set range fetches BODY.PEEK[] from byte rangeStart-1 for
                        // rangeEnd-rangeStart+1 bytes. Example: 1 and 100 give "<0.100>". Without
                        // a range the text is fetched as RFC822.TEXT or BODY.PEEK[TEXT].
                        case 21:
                            {
                                RequireSelected();
                                RequireMessageSet();
                                if (rangeStart > 0 || rangeEnd > 0)
                                    items = "BODY.PEEK[]<" + (rangeStart == 0 ? 0 : rangeStart - 1) + "." + (rangeEnd > 0 ? rangeEnd - rangeStart + 1 : 0) + ">";
                                else
                                    items = usePeek ? "BODY.PEEK[TEXT]" : "RFC822.TEXT";
                                if (alwaysReturnUids)
                                    items = "(" + items + " UID)";
                                SendCommand(useUid ? "UID FETCH" : "FETCH", messageSet, items);
                                break;
                            }

                        // Fetches only the part MIME headers for the streaming setup. The same
                        // part-id and range check applies as for action 22.
                        case 50:
                            {
                                RequireSelected();
                                if (partId.Length == 0 || rangeEnd < rangeStart)
                                    throw new IdentifiedItem(315, "A valid PartId is required for this Action.");
                                items = "BODY[" + partId + ".MIME]";
                                SendCommand(useUid ? "UID FETCH" : "FETCH", messageSet, items);
                                break;
                            }

                        // A part id is required, and a range with its end before its start throws
                        // 315. The range suffix follows the same arithmetic as action 21.
                        case 22:
                            {
                                RequireSelected();
                                if (partId.Length == 0 || rangeEnd < rangeStart)
                                    throw new IdentifiedItem(315, "A valid PartId is required for this Action.");
                                items = "BODY" + (usePeek ? ".PEEK" : "") + "[" + partId + "]";
                                if (rangeStart > 0 || rangeEnd > 0)
                                    items = items + "<" + (rangeStart == 0 ? 0 : rangeStart - 1) + "." + (rangeEnd > 0 ? rangeEnd - rangeStart + 1 : 0) + ">";
                                SendCommand(useUid ? "UID FETCH" : "FETCH", messageSet, items);
                                break;
                            }

                        // Actions 23, 24 and 25 differ only in the STORE prefix built by
                        // BuildStoreArgument: none, "+" or "-".
                        case 23:
                            {
                                RequireSelected();
                                RequireMessageSet();
                                SendCommand(useUid ? "UID STORE" : "STORE", messageSet, BuildStoreArgument(23));
                                break;
                            }

                        case 24:
                            {
                                RequireSelected();
                                RequireMessageSet();
                                SendCommand(useUid ? "UID STORE" : "STORE", messageSet, BuildStoreArgument(24));
                                break;
                            }

                        case 25:
                            {
                                RequireSelected();
                                RequireMessageSet();
                                SendCommand(useUid ? "UID STORE" : "STORE", messageSet, BuildStoreArgument(25));
                                break;
                            }

                        case 31:
                            {
                                SendCommand("GETACL", EncodeMailbox(mailbox));
                                break;
                            }

                        case 32:
                            {
                                SendCommand("DELETEACL", EncodeMailbox(mailbox), aclUser);
                                break;
                            }

                        case 33:
                            {
                                SendCommand("SETACL", EncodeMailbox(mailbox), aclUser + " " + aclRights);
                                break;
                            }

                        // The argument is the part id passed through RunAction. mimePartHeaders is
                        // cleared first so a reply without BODY leaves it "".
                        case 51:
                            {
                                RequireSelected();
                                RequireMessageSet();
                                mimePartHeaders = "";
                                items = "BODY[" + argument + ".MIME]";
                                SendCommand(useUid ? "UID FETCH" : "FETCH", messageSet, items);
                                break;
                            }

                        case 28:
                            {
                                SendCommand(customCommand);
                                break;
                            }
                    }
                }
                finally
                {
                    var finalLockTaken = false;
                    try
                    {
                        Monitor.Enter(syncRoot, ref finalLockTaken);
                        currentAction = 0;
                        base.EndAction();
                        responseMode = 0;
                        if (pendingError != null)
                        {
                            if (pendingError.GetCode() == 201)
                            {
                                try
                                {
                                    CloseConnection(false, false);
                                }
                                catch (IdentifiedItem)
                                {
                                }
                            }

                            ThrowPendingError();
                        }

                        // Reached only when no pending error was thrown.
                        switch (action)
                        {
                            case 21:
                            case 22:
                                {
                                    base.CloseOutput();
                                    break;
                                }
                        }
                    }
                    finally
                    {
                        if (finalLockTaken)
                            Monitor.Exit(syncRoot);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the STORE data item. Example: action 24 with flags "\\Seen" gives "+FLAGS
        /// (\\Seen)". With storeAttribute set, the attribute and storeValue are used, for example
        /// "-X-GM-LABELS (a)" for action 25.
        /// </summary>
        private string BuildStoreArgument(int action)
        {
            string argument = "";
            if (action == 24)
                argument = argument + "+";
            else if (action == 25)
                argument = argument + "-";
            if (storeAttribute.Length == 0)
                argument = argument + "FLAGS " + Parenthesize(messageFlags);
            else
                argument = argument + storeAttribute + " " + Parenthesize(storeValue);
            string result = argument;
            return result;
        }

        /// <summary>
        /// The name is quoted first and then UTF-7 encoded when UTF7MailboxNames is on. Codec
        /// IOExceptions become IdentifiedItem.
        /// </summary>
        private string EncodeMailbox(string name)
        {
            string functionReturnValue = ImapTokenizer.Quote(name, true);
            if (utf7MailboxNames)
            {
                try
                {
                    functionReturnValue = codec.EncodeMailboxName(functionReturnValue);
                }
                catch (IOException ex)
                {
                    throw new IdentifiedItem(ex);
                }
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Reverses EncodeMailbox for names in server replies. With the option off, the name is
        /// returned unchanged.
        /// </summary>
        private string DecodeMailbox(string name)
        {
            string functionReturnValue = name;
            if (utf7MailboxNames)
            {
                try
                {
                    functionReturnValue = codec.DecodeMailboxName(name);
                }
                catch (IOException ex)
                {
                    throw new IdentifiedItem(ex);
                }
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Runs only when SortCriteria is set. It sends SORT in mode 30 over the message set, else
        /// over the search criteria, else ALL. The untagged reply then replaces messageSet with
        /// comma-joined sorted ids.
        /// </summary>
        private void ApplySort()
        {
            if (sortCriteria.Length > 0)
            {
                RequireSelected();
                searchResponse = "";
                // Example: "DATE" becomes "(DATE)", and "(DATE)" is left as it is.
                string criteria = (GetSortCriteria().StartsWith("(") ? "" : "(") + sortCriteria + (GetSortCriteria().EndsWith(")") ? "" : ")");
                string charset = base.GetCharset().Length > 0 ? base.GetCharset() : "UTF-8";
                string set = GetMessageSet().Length > 0 ? messageSet : searchCriteria.Length > 0 ? searchCriteria : "ALL";
                responseMode = 30;
                string command = useUid ? "UID SORT" : "SORT";
                SendCommand(command, criteria + " " + charset + " " + set);
                responseMode = 0;
            }
        }

        /// <summary>
        /// Joins the headers as CRLF-terminated lines. With fold, each one is wrapped by FoldHeader
        /// at 72 columns, which APPEND uses. Without it the lines are kept whole.
        /// </summary>
        internal string BuildHeaderText(bool fold)
        {
            string text = "";
            int index = 0;
            while (index < headers.GetCount())
            {
                HeaderField field = (HeaderField)headers.GetAt(index);
                if (fold)
                    text = text + CharsetCodec.FoldHeader(field.GetName() + ": ", field.GetValue(), 72) + "\r\n";
                else
                    text = text + field.GetName() + ": " + field.GetValue() + "\r\n";
                index++;
            }
            string result = text;
            return result;
        }

        /// <summary>
        /// NIL and empty give "". With DecodeHeaders on, the value is converted for display and its
        /// encoded words are decoded. Otherwise the raw value is returned.
        /// </summary>
        private string DecodeHeaderValue(string value)
        {
            string functionReturnValue = "";
            value = NilToEmpty(value);
            if (value.Length <= 0)
                functionReturnValue = "";
            else if (decodeHeaders)
                functionReturnValue = MimeHeaderParser.DecodeWords(CharsetCodec.ToDisplayString(value));
            else
                functionReturnValue = value;
            return functionReturnValue;
        }

        /// <summary>
        /// Raw body bytes without charset decoding, copied out of the buffer as an array.
        /// </summary>
        public byte[] GetMessageBytes()
        {
            var functionReturnValue = messageData.ToArray();
            return functionReturnValue;
        }
        /// <summary>
        /// Forwards the name, index and value to the listener and drops the extra argument.
        /// </summary>
        public override void OnPart(string name, int index, string value, string extra)
        {

            if (this.listener != null)
                listener.OnPart(name, index, value);
        }
        public override void OnBeginLiteral(int channel)
        {
            if (this.listener != null)
                listener.OnBeginLiteral(channel);
        }
        public override void OnEndLiteral(int channel)
        {
            if (this.listener != null)
                listener.OnEndLiteral(channel);
        }

        public virtual void OnHeaderLine(string name, string value)
        {
            if (this.listener != null)
                listener.OnHeader(name, value);
        }

        /// <summary>
        /// A nameless line continues the last header while the count is within headerLimit. A named
        /// line is added only while the count is below the limit. Example: with a limit of 2, a
        /// third named header is not stored. The listener event fires for every line.
        /// </summary>
        private void AddHeader(string name, string value, bool unchanged)
        {
            if (name.Length == 0 && headers.GetCount() > 0 && (headerLimit == -1 || headers.GetCount() <= headerLimit))
                ((HeaderField)headers.GetLast()).AppendContinuation(value, unchanged);
            else if (name.Length > 0 && (headerLimit == -1 || headers.GetCount() < headerLimit))
                headers.Append(new HeaderField(name, value));
            OnHeaderLine(name, value);
        }

        /// <summary>
        /// Every logged line, sent or received, also resets the idle timer before it is forwarded.
        /// </summary>
        public override void LogLine(int level, string text)
        {
            ResetIdleTimer(0);
            if (this.listener != null)
                listener.OnLog(level, text);
        }

        public void OnTagged(string mailboxName, string identifier, string rights)
        {
            if (this.listener != null)
                listener.OnTagged(mailboxName, identifier, rights);
        }

        /// <summary>
        /// Stores the folder unless MailboxLimit is reached. Example: with a limit of 2, the third
        /// folder is only reported to the listener, not stored.
        /// </summary>
        public virtual void AddFolder(string name, string delimiter, string attributes)
        {
            bool limitReached = mailboxLimit != -1 && (mailboxLimit <= 0 || !(GetListedFolderCount() < mailboxLimit));
            if (!limitReached)
            {
                var folder = new FolderInfo(name, delimiter, attributes);
                listedFolders.Append(folder);
            }

            if (this.listener != null)
                listener.OnFolder(name, delimiter, attributes);
        }

        /// <summary>
        /// Stores a MessageEnvelope unless MessageInfoLimit is reached, and reports every message
        /// to the listener regardless. The Gmail fields are stored but not passed to the event.
        /// </summary>
        public virtual void AddMessage(string id, string subject, string date, string from, string flags, long size, string gmailId, string threadId, string labels)
        {
            bool limitReached = messageInfoLimit != -1 && (messageInfoLimit <= 0 || !(GetFetchedMessageCount() < messageInfoLimit));
            if (!limitReached)
            {
                var envelope = new MessageEnvelope(id, subject, date, from, flags, size, gmailId, threadId, labels);
                fetchedMessages.Append(envelope);
            }

            if (this.listener != null)
                listener.OnMessage(id, subject, date, from, flags, size);
        }

        /// <summary>
        /// Stores a MessageInfo unless MessagePartLimit is reached, and reports every part to the
        /// listener.
        /// </summary>
        public virtual void AddMessageInfo(string partNumber, long size, string mediaType, string fileName, string encoding, string parameters, string parentSubtype, string contentId, string disposition)
        {
            bool limitReached = messagePartLimit != -1 && (messagePartLimit <= 0 || !(GetFetchedInfoCount() < messagePartLimit));
            if (!limitReached)
            {
                var info = new MessageInfo(partNumber, size, mediaType, fileName, encoding, parameters, parentSubtype, contentId, disposition);
                this.messageParts.Append(info);
            }

            if (this.listener != null)
                listener.OnMessagePart(partNumber, size, mediaType, fileName, encoding, parameters, parentSubtype, contentId, disposition);
        }
        /// <summary>
        /// Reports transfer progress with a percentage of position against the length last set on
        /// that channel.
        /// </summary>
        public virtual void OnData(int channel, int position, string text)
        {
            if (this.listener != null)
                listener.OnTransfer(channel, position, transferChannels[channel].GetPercent(position), text);
        }

        /// <summary>
        /// Maps null and the IMAP NIL atom, in any case, to "".
        /// </summary>
        private string NilToEmpty(string value)
        {
            string functionReturnValue = "";
            if (value == null || ImapText.EqualsIgnoreCase(value, "NIL"))
                functionReturnValue = "";
            else
                functionReturnValue = value;
            return functionReturnValue;
        }

    }
}
