/*
 * Implements an IMAP client on top of BoxUploadBase. Each public call becomes a numbered action
 * that DoAction runs: it sends tagged commands through SendCommand, which hands every untagged "*"
 * line to a parser chosen first by fetchMode and then by currentAction. Parsers store results in
 * fields (envelope, flags, headers, content) and lists (messages, parts, folders, addresses), and
 * forward them to an optional IDiagnosticWriter. Only one action runs at a time: currentAction is
 * nonzero while busy and is set back to 0 in DoAction's finally, and a lost connection is
 * reopened, with the last mailbox selected again, before the next action. IDLE runs
 * asynchronously: StartIdle leaves currentAction at 53, and OnDataReceived handles incoming lines
 * until StopIdle sends DONE.
 */
using System;
using System.IO;

namespace QueryRewriting {
  internal class ImapMailClient : BoxUploadBase {
    /// <summary>
    /// User and rights sent by the DELETEACL and SETACL actions; set just before those actions run.
    /// </summary>
    private string aclUser = "";
    private string aclRights = "";
    /// <summary>
    /// Code of the action in progress, 0 when none. DoAction's switch shows the meaning of most
    /// codes; 52 is a raw IDLE sent as a command, 53 an IDLE started by StartIdle, 54 a CAPABILITY
    /// request and 55 the wait for the tagged reply after DONE.
    /// </summary>
    private int currentAction = 0;
    /// <summary>
    /// Sub-mode that SendCommand checks before currentAction: 29 during the per-message fetches
    /// after a search, 30 during ApplySort's SORT, and 56 during the second body-structure fetch.
    /// DoAction sets it back to 0 at the start and end of each action.
    /// </summary>
    private int fetchMode = 0;
    private string rawCommand = "";
    private string mailbox = "Inbox";
    private string mailboxFlags = "";
    private string bodyEncoding = "";
    private string bodyCharset = "";
    private string bodyType = "";
    private int existsCount = 0;
    private string envelopeDate = "";
    private string internalDate = "";
    private string messageFlags = "";
    private string envelopeFrom = "";
    /// <summary>
    /// Maximum number of headers AddHeader keeps; -1 means no limit.
    /// </summary>
    private int headerLimit = -1;
    private ObjectList2 headers = new ObjectList2();
    private string messageUid = "";
    private string envelopeInReplyTo = "";
    private string envelopeMessageId = "";
    private string envelopeReplyTo = "";
    private string envelopeSender = "";
    private string messageSet = "";
    private string fetchedGmailMessageId = "";
    private string fetchedGmailThreadId = "";
    private string fetchedGmailLabels = "";
    /// <summary>
    /// messageSize and messageSizeLong are always assigned together by the parsers; only
    /// messageSizeLong can also be set through the MessageSizeLong option.
    /// </summary>
    private long messageSize = 0;
    private long messageSizeLong = 0;
    private string envelopeSubject = "";
    private ByteBuffer2 content = new ByteBuffer2();
    private string contentCharset = "";
    /// <summary>
    /// Flattened alias pairs laid out as [from0, to0, from1, to1, ...]; null when no aliases are
    /// set.
    /// </summary>
    private string[] charsetAliases = null;
    private string newMailboxName = "";
    private string partId = "";
    private string password = "";
    private int recentCount = 0;
    private string mimeHeaders = "";
    private string searchCriteria = "";
    private string sortCriteria = "";
    private string capabilities = "";
    /// <summary>
    /// Last line given to ParseFetchLine, returned by the FetchMessageInfoResp option.
    /// </summary>
    private string lastMessageInfoResponse = "";

    /// <summary>
    /// Item list used for the FETCH after a search and, through GetFetchItems, for the
    /// body-structure fetch; SetProfile replaces it.
    /// </summary>
    private string fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
    private bool idleEnabled = false;
    /// <summary>
    /// True when StartIdle found the client unconnected; the IDLE exit paths then call
    /// ConnectCore(false, false).
    /// </summary>
    private bool disconnectAfterIdle = false;
    /// <summary>
    /// Set only while ProcessMessageInfoResponse parses a line supplied by the caller, so
    /// AddMessageInfo and ReportPart store entries without firing sink events.
    /// </summary>
    private bool suppressEvents = false;
    private bool uidMode = false;
    private bool peekMode = false;
    private string userName = "";
    /// <summary>
    /// Untagged SEARCH or SORT line from the last search. It stays null until the first search, and
    /// case 9 sets it to "" before each new one.
    /// </summary>
    private string searchResponse = null;
    private bool overwrite = false;
    private bool foldHeaders = false;
    private long partStart = 0;
    private long partEnd = 0;
    private bool ignoreEmptyHeaderFields = false;
    private bool autoDecodeText = false;
    private bool textDecoding = false;
    private bool autoDecodeHeaders = true;
    /// <summary>
    /// When set, FETCH items get UID appended, and SEARCH and SORT are sent in their UID form.
    /// </summary>
    private bool alwaysReturnUids = false;
    private string uidValidity = "";
    /// <summary>
    /// When true, a search only records the returned numbers as empty MessageEntry items and does
    /// not fetch each message.
    /// </summary>
    private bool skipFetchAfterSearch = false;
    private string selectedMailbox = "";
    /// <summary>
    /// 1 when the selection came from EXAMINE, 0 for SELECT; Reselect uses it to repeat the same
    /// command.
    /// </summary>
    private int selectedReadOnly = 0;
    private string authorizationIdentity = "";
    private string partTransferEncoding = "";
    private string partCharset = "";
    /// <summary>
    /// Incremented by SendCommand before each command; the formatted value is the tag the tagged
    /// reply must start with.
    /// </summary>
    private int commandTag = 0;
    private IDiagnosticWriter eventSink = null;
    /// <summary>
    /// For the three limits, -1 means no limit and 0 means nothing is stored; events still fire for
    /// entries that are not stored.
    /// </summary>
    private int messagePartLimit = -1;
    private int messageInfoLimit = -1;
    private int mailboxLimit = -1;
    private ObjectList2 addresses = new ObjectList2();
    private ObjectList2 parts = new ObjectList2();
    private ObjectList2 messages = new ObjectList2();
    private ObjectList2 folders = new ObjectList2();
    private bool utf7MailboxNames = true;
    /// <summary>
    /// Shared transform used by EncodeMailboxName and DecodeMailboxName for mailbox names and by
    /// DecodeContent for non-base64 content decoding.
    /// </summary>
    private Base64Transform codec = new Base64Transform(null, new object());
    private string appendDateTime = "";
    private bool useAttachmentNameParam = false;
    private bool useMove = false;
    /// <summary>
    /// When StoreItemName is non-empty, BuildStoreArgument stores this item and value instead of
    /// FLAGS; the Gmail label methods set both and clear them in finally.
    /// </summary>
    protected internal string StoreItemName = "";
    protected internal string StoreItemValue = "";
    private bool includeHeaders = false;
    private bool fetchTextAndHeaders = false;
    private bool sendIdCommand = false;

    //gmail extensions
    private string profile = "";
    /// <summary>
    /// Tag of the IDLE command StartIdle sent; OnDataReceived matches the completion line against
    /// it.
    /// </summary>
    private string idleTag = "";
    private string gmailSearchString = "";
    private string gmailSearchId = "";
    private string gmailSearchThreadId = "";
    private string gmailSearchLabels = "";
    private string gmailMessageId = "";
    private string gmailThreadId = "";
    private string gmailMessageLabels = "";

    /// <summary>
    /// The first argument is also used as the event sink when it implements IDiagnosticWriter;
    /// every default is then applied through ResetState.
    /// </summary>
    public ImapMailClient(object z, object ap) : base(z, ap) {
      if (z is IDiagnosticWriter) {
        eventSink = (IDiagnosticWriter)z;
      }
      ResetState();
    }

    public override void Reset() {
      ResetState();
    }

    /// <summary>
    /// Restores defaults for one session. profile, idleTag, disconnectAfterIdle, charsetAliases and
    /// the Gmail search and label fields are not touched here and keep their values across Reset.
    /// </summary>
    private void ResetState() {
      aclUser = "";
      aclRights = "";
      currentAction = 0;
      fetchMode = 0;
      rawCommand = "";
      mailbox = "Inbox";
      mailboxFlags = "";
      bodyEncoding = "";
      bodyCharset = "";
      bodyType = "";
      existsCount = 0;
      envelopeDate = "";
      internalDate = "";
      messageFlags = "";
      envelopeFrom = "";
      headerLimit = -1;
      headers = new ObjectList2();
      messageUid = "";
      envelopeInReplyTo = "";
      envelopeMessageId = "";
      envelopeReplyTo = "";
      envelopeSender = "";
      messageSet = "";
      fetchedGmailMessageId = "";
      fetchedGmailThreadId = "";
      fetchedGmailLabels = "";
      messageSize = 0;
      messageSizeLong = 0;
      envelopeSubject = "";
      content = new ByteBuffer2();
      contentCharset = "";
      newMailboxName = "";
      partId = "";
      password = "";
      recentCount = 0;
      mimeHeaders = "";
      searchCriteria = "";
      sortCriteria = "";
      capabilities = "";
      lastMessageInfoResponse = "";
      fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
      idleEnabled = false;
      uidMode = false;
      peekMode = false;
      userName = "";
      searchResponse = null;
      overwrite = false;
      foldHeaders = false;
      suppressEvents = false;
      partStart = 0;
      partEnd = 0;
      ignoreEmptyHeaderFields = false;
      textDecoding = false;
      autoDecodeText = false;
      autoDecodeHeaders = true;
      alwaysReturnUids = false;
      uidValidity = "";
      skipFetchAfterSearch = false;
      // Clearing the selection makes RequireSelectedMailbox throw until the next SELECT or EXAMINE
      // succeeds.
      SetSelectedMailbox("", false);
      authorizationIdentity = "";
      partTransferEncoding = "";
      partCharset = "";
      commandTag = 0;
      messagePartLimit = -1;
      messageInfoLimit = -1;
      mailboxLimit = -1;
      addresses = new ObjectList2();
      parts = new ObjectList2();
      messages = new ObjectList2();
      folders = new ObjectList2();
      utf7MailboxNames = true;
      codec = new Base64Transform(null, new object());
      appendDateTime = "";
      useAttachmentNameParam = false;
      useMove = false;
      StoreItemName = "";
      StoreItemValue = "";
      includeHeaders = false;
      fetchTextAndHeaders = false;
      sendIdCommand = false;

      SetTimeout(60);
      SetSendBuffer(CryptoSettings.evr);
      codec.aH(true);
      // A PgpException from SetRemotePort is ignored so that the rest of the reset still runs.
      try {
        SetRemotePort(143);
      } catch (PgpException) {}
      ezw = 143;
    }

    public override void SetEventSink(object z) {
      if (z is IDiagnosticWriter) {
        eventSink = (IDiagnosticWriter)z;
      }
      base.SetEventSink(z);
    }

    public override void OnProtocolCode(int z) {
      // Code 6 also enables UseSystemSspi before the base class receives the code; the
      // AuthMechanism option reaches this method too.
      if (z == 6) {
        UseSystemSspi = true;
      }
      base.OnProtocolCode(z);
    }

    public override void SetCharsetMode(int z) {
      base.SetCharsetMode(z);
      // Mode 0 passes null to Ascii.k and mode 1 passes ISO-2022-JP; other modes only reach the
      // base class.
      if (z == 0) {
        Ascii.k((string)null);
      } else if (z == 1) {
        Ascii.k("ISO-2022-JP");
      }
    }

    /// <summary>
    /// Each branch matches one option name. In most branches, the z.k() check chooses between
    /// returning the current value as text and assigning a new value from z. Branches that assign
    /// fall through to the final return "", and names that match no branch go to the base class.
    /// </summary>
    protected internal override string GetOptionValue(ConfigReader z) {
      if (z.U("AlwaysReturnUIDs")) {
        if (!z.k()) {
          return "" + (object)alwaysReturnUids;
        }
        alwaysReturnUids = z.X();
      } else if (z.U("PrivateSimpleSearch")) {
        if (!z.k()) {
          // Read-only option: reading it runs a search on searchCriteria and returns the bare
          // result numbers.
          return SimpleSearch();
        }
      } else if (z.U("FetchOption")) {
        if (!z.k()) {
          return fetchOption;
        }
        fetchOption = z.J();
      } else if (z.U("EnableIMAPIDLE")) {
        if (!z.k()) {
          return "" + (object)idleEnabled;
        }
        idleEnabled = z.X();
      } else if (z.U("MessagePartLimit")) {
        if (!z.k()) {
          return "" + (object)messagePartLimit;
        }
        messagePartLimit = z.l();
      } else if (z.U("MessageInfoLimit")) {
        if (!z.k()) {
          return "" + (object)messageInfoLimit;
        }
        messageInfoLimit = z.l();
      } else if (z.U("MailboxLimit")) {
        if (!z.k()) {
          return "" + (object)mailboxLimit;
        }
        mailboxLimit = z.l();
      } else if (z.U("HeaderLimit")) {
        if (!z.k()) {
          return "" + (object)headerLimit;
        }
        headerLimit = z.l();
      } else if (z.U("IgnoreEmptyHeaderFields")) {
        if (!z.k()) {
          return "" + (object)ignoreEmptyHeaderFields;
        }
        ignoreEmptyHeaderFields = z.X();
      } else if (z.U("AuthorizationIdentity")) {
        if (!z.k()) {
          return authorizationIdentity != null ? authorizationIdentity : "";
        }
        authorizationIdentity = z.J();
      } else if (z.U("AutoDecodeText")) {
        if (!z.k()) {
          return "" + (object)autoDecodeText;
        }
        autoDecodeText = z.X();
      } else if (z.U("AutoDecodeHeaders")) {
        if (!z.k()) {
          return "" + (object)IsAutoDecodeHeaders();
        }
        SetAutoDecodeHeaders(z.X());
      } else if (z.U("FetchAfterSearch") || z.U("RetrieveAfterSearch")) {
        if (!z.k()) {
          return "" + (object)!skipFetchAfterSearch;
        }
        skipFetchAfterSearch = !z.X();
      } else if (z.U("MessageSizeLong")) {
        if (!z.k()) {
          return "" + (object)messageSizeLong;
        }
        messageSizeLong = z.H();
      } else if (z.U("FetchMessageMIMEPartHeaders")) {
        if (!z.k()) {
          return "";
        }
        // With a value, this fetches the MIME headers of that part and returns them; without one
        // it returns "".
        FetchMimeHeaders(z.m());
        return mimeHeaders;
      } else if (z.U("UTF7MailboxNames")) {
        if (!z.k()) {
          return "" + (object)utf7MailboxNames;
        }
        utf7MailboxNames = z.X();
      } else if (z.U("AppendToMailboxDateTime")) {
        if (!z.k()) {
          return appendDateTime;
        }
        appendDateTime = z.J();
      } else if (z.U("Capabilities") && z.k()) {
        if (capabilities.Length == 0) {
          HasCapability("TEST");
        }
        return capabilities;
      } else if (z.U("UseAttachmentNameParam")) {
        if (!z.k()) {
          return "" + (object)useAttachmentNameParam;
        }
        useAttachmentNameParam = z.X();
      } else if (z.U("UseMove")) {
        if (!z.k()) {
          return "" + (object)useMove;
        }
        useMove = z.X();
      } else if (z.U("AuthMechanism")) {
        if (!z.k()) {
          return "" + (object)BQ();
        }
        OnProtocolCode(z.l());
      } else if (z.U("IncludeHeaders")) {
        if (!z.k()) {
          return "" + (object)includeHeaders;
        }
        includeHeaders = z.X();
      } else if (z.U("FetchTextAndHeaders") || z.U("RetrieveTextAndHeaders")) {
        if (!z.k()) {
          return "" + (object)fetchTextAndHeaders;
        }
        fetchTextAndHeaders = z.X();
      } else if (z.U("SendIDCommand")) {
        if (!z.k()) {
          return "" + (object)sendIdCommand;
        }
        sendIdCommand = z.X();
      } else if (z.U("CharsetAlias")) {
        if (!z.k()) {
          return GetCharsetAliases();
        }
        SetCharsetAliases(z.J());
      } else if (z.U("FetchMessageInfoResp")) {
        if (!z.k()) {
          return GetMessageInfoResponse();
        }
        ProcessMessageInfoResponse(z.J());
      } else if (z.U("MessageHeadersStringFolded")) {
        if (!z.k()) {
          return foldHeaders ? "True" : "False";
        }
        foldHeaders = z.X();
      } else if (z.U("IsIDLING") && z.k()) {
        // Reports an IDLE from either path: a raw IDLE command (52) or StartIdle (53).
        if (IsConnected() && (currentAction == 52 || currentAction == 53)) {
          return "True";
        }
        return "False";
      } else if (z.U("Profile")) {
        if (!z.k()) {
          return profile;
        }
        SetProfile(z.m());
      } else if (z.U("GmailMessageLabels")) {
        if (!z.k()) {
          return gmailMessageLabels;
        }
        gmailMessageLabels = z.m();
      } else if (z.U("GmailMessageId")) {
        if (!z.k()) {
          return gmailMessageId;
        }
        gmailMessageId = z.m();
      } else if (z.U("GmailMessageThreadId")) {
        if (!z.k()) {
          return gmailThreadId;
        }
        gmailThreadId = z.m();
      } else if (z.U("GmailSearchCriteriaString")) {
        if (!z.k()) {
          return gmailSearchString;
        }
        gmailSearchString = z.m();
      } else if (z.U("GmailSearchCriteriaId")) {
        if (!z.k()) {
          return gmailSearchId;
        }
        gmailSearchId = z.m();
      } else if (z.U("GmailSearchCriteriaThreadId")) {
        if (!z.k()) {
          return gmailSearchThreadId;
        }
        gmailSearchThreadId = z.m();
      } else if (z.U("GmailSearchCriteriaLabels")) {
        if (!z.k()) {
          return gmailSearchLabels;
        }
        gmailSearchLabels = z.m();
      } else if (z.U("GmailResetMessageLabels") && z.k()) {
        ReplaceGmailLabels();
      } else if (z.U("GmailAddMessageLabels") && !z.k()) {
        AddGmailLabels(z.m());
      } else if (z.U("GmailUnsetMessageLabels") && z.k()) {
        RemoveGmailLabels();
      } else if (z.U("GmailId") && z.k()) {
        // These three read from the MessageEntry in the messages list at the index the reader
        // supplies.
        return ((MessageEntry)messages[z.S()]).p();
      } else if (z.U("GmailLabels") && z.k()) {
        return ((MessageEntry)messages[z.S()]).H();
      } else if (z.U("GmailThreadId") && z.k()) {
        return ((MessageEntry)messages[z.S()]).I();
      } else {
        return base.GetOptionValue(z);
      }
      return "";
    }

    /// <summary>
    /// Needs the client to be free. The capability check can itself connect, because with
    /// currentAction 0 HasCapability goes through DoAction, which connects first. The current
    /// mailbox is then selected and IDLE is written without waiting for a reply. From then on
    /// OnDataReceived handles every line.
    /// </summary>
    public void StartIdle() {
      if (currentAction != 0) {
        throw new PgpException(312, "Busy performing current action.");
      }
      disconnectAfterIdle = !IsConnected();
      try {
        if (!HasCapability("IDLE")) {
          throw new PgpException(311, "The IMAP server does not support IDLE.");
        }
        RunAction(4);
        // Passing false makes SendCommand write the line and return without reading, so the call
        // returns while the server stays in IDLE.
        SendCommand("IDLE", null, null, null, false);
        SetReadingEnabled(true);
        currentAction = 53;
        // SendCommand incremented commandTag before formatting, so this is the tag just used for
        // IDLE.
        idleTag = StringHelper2.aJ(commandTag);
      } finally {
        // If any step failed before the IDLE state was reached and this call made the connection,
        // ConnectCore(false, false) is called; its own errors are ignored.
        if (currentAction != 53 && IsConnected() && disconnectAfterIdle) {
          try {
            ConnectCore(false, false);
          } catch (PgpException) {}
        }
      }
    }

    /// <summary>
    /// Does nothing when no action runs. It throws while a raw IDLE (52) or a DONE already in
    /// flight (55) is active, and otherwise sends DONE and waits for the tagged reply.
    /// </summary>
    public void StopIdle() {
      if (currentAction == 0) {
        return;
      }
      if (currentAction != 53) {
        throw new PgpException(311, "IDLE has not yet started. Please wait and retry the action.");
      }
      SendDone(true);
    }

    public void StartAppend() {
      RunAction(10);
    }

    public void Check() {
      RunAction(12);
    }

    public void CloseMailbox() {
      RunAction(14);
    }

    /// <summary>
    /// Action 2 opens the connection if needed and authenticates. The optional ID command and the
    /// Gmail capability check need an open session, so they follow it. A gmail profile on a server
    /// without X-GM-EXT-1 disconnects and then throws.
    /// </summary>
    public override void Connect() {
      RunAction(2);
      if (sendIdCommand && HasCapability("ID")) {
        String z = "ID (\"name\" \"IPWorksIMAP\")";
        SendCustomCommand(z);
      }
      if (profile.Contains("gmail") && !HasCapability("X-GM-EXT-1")) {
        Disconnect();
        throw new PgpException(635, "Gmail extensions are not supported: Connection aborted.");
      }
    }

    public void CopyMessages() {
      RunAction(11);
    }

    public void CreateMailbox() {
      RunAction(6);
    }

    public void DeleteMailbox() {
      RunAction(7);
    }

    public void MarkDeleted() {
      RunAction(27);
    }

    public void DeleteAclFor(string z) {
      aclUser = z;
      RunAction(32);
    }

    public void GetAcl() {
      RunAction(31);
    }

    public void SetAcl(string z, string ap) {
      aclUser = z;
      aclRights = ap;
      RunAction(33);
    }

    /// <summary>
    /// Runs action 9 with fetching disabled and returns only the numbers of the SEARCH line. The
    /// two IndexOf calls skip "*" and the keyword: for "* SEARCH 4 7", z ends at 8 and position 9,
    /// where the numbers start, is passed on. Any line with fewer than two spaces gives "".
    /// </summary>
    private string SimpleSearch() {
      int z;
      skipFetchAfterSearch = true;
      try {
        SetSearchCriteria(searchCriteria);
        z = searchResponse.IndexOf(" ", StringComparison.Ordinal);
        if (z == -1) {
          return "";
        }
        z = searchResponse.IndexOf(" ", z+1, StringComparison.Ordinal);
        if (z == -1) {
          return "";
        }
        return StringHelper2.Gb(searchResponse, z+1);
      } finally  {
        // Always sets the flag back to false, not to its earlier value.
        skipFetchAfterSearch = false;
      }
    }

    public override void Disconnect() {
      RunAction(3);
    }

    public void ExamineMailbox() {
      RunAction(5);
    }

    public void ExpungeMailbox() {
      RunAction(13);
    }

    public void FetchHeaders() {
      RunAction(20);
    }

    public void FetchBodyStructure() {
      bodyCharset = "";
      partCharset = "";
      RunAction(19);
    }

    /// <summary>
    /// Fails before any network traffic if the path in ezr exists and overwrite is off. With
    /// textDecoding, action 50 first fetches the part's MIME headers to learn its transfer encoding
    /// and charset. When Y() is true and includeHeaders is set, the part's MIME headers are fetched
    /// through action 51 ahead of the body. Action 22 then fetches the part itself, and m() runs in
    /// finally.
    /// </summary>
    public void FetchPartToFile(string z) {
      FileHandle ap;
      if (!overwrite && ezr.Length > 0) {
        ap = new FileHandle(ezr);
        if (ap.c()) {
          throw new PgpException(318, "LocalFile already exists and Overwrite is False.");
        }
      }
      SetPartId(z);
      if (textDecoding) {
        // Cleared so that values from an earlier part cannot be used if this part's MIME header
        // lacks them.
        partTransferEncoding = "";
        partCharset = "";
        RunAction(50);
      }
      try {
        if (Y() && includeHeaders) {
          try {
            if (ezr.Length > 0) {
              c(0);
            }
          } catch (PgpException aq) {
            djC(aq);
            djv(aq);
          }
          // Called through DoAction because RunAction takes no argument; the part id goes into the
          // BODY[id.MIME] item.
          DoAction(51, z);
        }
        RunAction(22);
      } finally {
        m();
      }
    }

    /// <summary>
    /// Same flow as FetchPartToFile for a whole message. Headers come from action 20 unless
    /// fetchTextAndHeaders is set; in that case action 21 fetches the full message and
    /// ParseContentResponse splits the headers off the body.
    /// </summary>
    public void FetchMessageToFile() {
      FileHandle z;
      if (!overwrite && ezr.Length > 0) {
        z = new FileHandle(ezr);
        if (z.c()) {
          throw new PgpException(318, "LocalFile already exists and Overwrite is False.");
        }
      }
      try {
        if (Y() && includeHeaders) {
          try {
            if (ezr.Length > 0) {
              c(0);
            }
          } catch (PgpException ap) {
            djC(ap);
            djv(ap);
          }
          if (!fetchTextAndHeaders) {
            RunAction(20);
          }
        }
        RunAction(21);
      } finally {
        m();
      }
    }

    public void ListFolders() {
      RunAction(15);
    }

    public void ListSubscribed() {
      RunAction(16);
    }

    public string ConvertMailboxName(string z) {
      string ap = DateTimeValue.NormalizeDateString(z);
      return ap;
    }

    public void MoveMessages() {
      RunAction(26);
    }

    public void Noop() {
      RunAction(1);
    }

    public void RenameMailbox(string z) {
      newMailboxName = z;
      RunAction(8);
    }

    public void ReplaceFlags() {
      RunAction(23);
    }

    /// <summary>
    /// A null value becomes "". The search runs at once, so setting criteria replaces the messages
    /// list.
    /// </summary>
    public void SetSearchCriteria(string z) {
      this.searchCriteria = (z != null) ? z : ("");
      RunAction(9);
    }

    public void SelectMailbox() {
      RunAction(4);
    }

    /// <summary>
    /// Stores the flags as messageFlags and then sends them through STORE with a leading "+"
    /// (action 24).
    /// </summary>
    public void AddFlags(string z) {
      messageFlags = z;
      RunAction(24);
    }

    public void SubscribeMailbox() {
      RunAction(17);
    }

    public void RemoveFlags() {
      RunAction(25);
    }

    public void UnsubscribeMailbox() {
      RunAction(18);
    }

    public void ClearLocalFile(CmsContent z) {
      R(z);
      if (base.B != null) {
        ezr = "";
      }
    }

    public void FetchMimeHeaders(string z) {
      DoAction(51, z);
    }

    /// <summary>
    /// With idleEnabled and a command that passes the GM check against "IDLE", action 52 sends it
    /// with no timeout. Any later action call then sends DONE instead of running.
    /// </summary>
    public void SendRawCommand(string z) {
      rawCommand = (z != null) ? z : ("");
      if (idleEnabled && StringHelper2.GM(z, "IDLE")) {
        RunAction(52);
      } else {
        RunAction(28);
      }
    }

    public bool IsPeekMode() {
      bool z = peekMode;
      return z;
    }

    public void SetPeekMode(bool z) {
      peekMode = z;
    }

    public void SetPartStart(long z) {
      partStart = z;
    }

    public long GetPartStart() {
      long z = partStart;
      return z;
    }

    public void SetPartEnd(long z) {
      partEnd = z;
    }

    public long GetPartEnd() {
      long z = partEnd;
      return z;
    }

    /// <summary>
    /// Same routing as SendRawCommand.
    /// </summary>
    public void SendCustomCommand(string z) {
      rawCommand=(z != null) ? z : ("");
      if (idleEnabled && StringHelper2.GM(z, "IDLE")) {
        RunAction(52);
      } else {
        RunAction(28);
      }
    }

    public string GetCurrentMailbox() {
      string z = mailbox;
      return z;
    }

    public void SetCurrentMailbox(string z) {
      mailbox=(z != null) ? z : ("");
    }

    public string GetMailboxFlags() {
      string z = mailboxFlags;
      return z;
    }

    public ObjectList2 GetAddressList() {
      ObjectList2 z = addresses;
      return z;
    }

    public ObjectList2 GetMessageList() {
      ObjectList2 z = messages;
      return z;
    }

    public int GetMessageCount() {
      int z = messages.Count;
      return z;
    }

    public ObjectList2 GetPartList() {
      ObjectList2 z = parts;
      return z;
    }

    public int GetPartCount() {
      int z = parts.Count;
      return z;
    }

    public ObjectList2 GetFolderList() {
      ObjectList2 z = folders;
      return z;
    }

    public int GetFolderCount() {
      int z = folders.Count;
      return z;
    }

    public int GetServerPort() {
      int z = GetRemotePort();
      return z;
    }

    public void ConnectToPort(int z) {
      SetRemotePort(z);
    }

    public string GetServerHost() {
      string z = GetRemoteHost();
      return z;
    }

    public void ConfigureHost(string z) {
      SetRemoteHost(z);
    }

    public string GetBodyEncoding() {
      string z = bodyEncoding;
      return z;
    }

    public string GetBodyType() {
      string z = bodyType;
      return z;
    }

    public int GetExistsCount() {
      int z = existsCount;
      return z;
    }

    public string GetEnvelopeDate() {
      string z = envelopeDate;
      return z;
    }

    public string GetInternalDate() {
      string z = internalDate;
      return z;
    }

    public string GetMessageFlags() {
      string z = messageFlags;
      return z;
    }

    public void SetMessageFlags(string z) {
      messageFlags = (z != null) ? z : ("");
    }

    public string GetEnvelopeFrom() {
      string z = envelopeFrom;
      return z;
    }

    public ObjectList2 GetHeaderList() {
      ObjectList2 z = headers;
      return z;
    }

    public string GetHeadersText() {
      string z = FormatHeaders(foldHeaders);
      return z;
    }

    public void ParseHeaders(string z) {
      HeaderParser.p(headers, z);
    }

    public string GetMessageUid() {
      string z = messageUid;
      return z;
    }

    public string GetEnvelopeInReplyTo() {
      string z = envelopeInReplyTo;
      return z;
    }

    public string GetEnvelopeMessageId() {
      string z = envelopeMessageId;
      return z;
    }

    public string GetEnvelopeReplyTo() {
      string z = envelopeReplyTo;
      return z;
    }

    public string GetEnvelopeSender() {
      string z = envelopeSender;
      return z;
    }

    public string GetMessageSet() {
      string z = messageSet;
      return z;
    }

    public void SetMessageSet(string z) {
      // A changed or null set clears bodyEncoding and partTransferEncoding, so decoding never
      // reuses encodings learned for other messages.
      if (z == null || !z.Equals(messageSet)) {
        bodyEncoding = "";
        partTransferEncoding = "";
      }
      messageSet = (z != null) ? z : ("");
    }

    public long GetMessageSize() {
      long z = messageSize;
      return z;
    }

    public string GetEnvelopeSubject() {
      string z = envelopeSubject;
      return z;
    }

    /// <summary>
    /// Decodes content with contentCharset after alias lookup, or with Ascii.V when no charset is
    /// known. If decoding throws, the error is reported and StringHelper2.GA is retried with a null
    /// charset, so the call still returns text.
    /// </summary>
    public string GetBodyText() {
      PgpException ap;
      try {
        if (contentCharset.Length > 0) {
          return StringHelper2.GA(content.b(), ResolveCharsetAlias(contentCharset));
        }
        return Ascii.V(content.b());
      } catch (Exception z) {
        ap = new PgpException(z);
        NotifyError(ap.D(), ap.I());
        return StringHelper2.GA(content.b(), null);
      }
    }

    public void SetBodyText(string z) {
      string ap = (z != null) ? z : ("");
      content.Y(Ascii.E(ap));
      // Clearing the charset sends GetBodyText down the Ascii.V path for text set here.
      contentCharset = "";
    }

    /// <summary>
    /// Sets both flags together; the AutoDecodeText option sets only autoDecodeText, which
    /// WriteContentLine checks only for full-message fetches (action 21).
    /// </summary>
    public void SetTextDecoding(bool z) {
      textDecoding = z;
      autoDecodeText = z;
    }

    public bool IsTextDecoding() {
      bool z = textDecoding;
      return z;
    }

    public void SetAutoDecodeHeaders(bool z) {
      autoDecodeHeaders = z;
    }

    public bool IsAutoDecodeHeaders() {
      bool z = autoDecodeHeaders;
      return z;
    }

    public bool IsOverwriteEnabled() {
      bool z = overwrite;
      return z;
    }

    public void SetOverwriteEnabled(bool z) {
      overwrite = z;
    }

    public void SetPartId(string z) {
      partId = (z != null) ? z : ("");
    }

    public string GetPassword() {
      string z = password;
      return z;
    }

    public void SetPassword(string z) {
      password = (z != null) ? z : ("");
    }

    public int GetRecentCount() {
      int z = recentCount;
      return z;
    }

    public string GetSortCriteria() {
      string z = sortCriteria;
      return z;
    }

    /// <summary>
    /// Loops while the criteria begin with "(": each pass calls Cg from index 1 up to the length,
    /// one less when the last character is ")". The value is stored bare because case 9 and
    /// ApplySort both add the parentheses themselves.
    /// </summary>
    public void SetSortCriteria(string z) {
      int ap;
      if (z == null) {
        z = "";
      }
      while (z.StartsWith("(", StringComparison.Ordinal)) {
        ap = z.Length;
        if (z[ap-1] == ')') {
          ap--;
        }
        z = StringHelper2.Cg(z, 1, ap);
      }
      sortCriteria = z;
    }

    public bool IsUidMode() {
      bool z = uidMode;
      return z;
    }
    public string GetUidValidity() {
      string z = uidValidity;
      return z;
    }
    public void SetUidMode(bool z) {
      uidMode = z;
    }
    public string GetUserName() {
      string z = userName;
      return z;
    }
    public void SetUserName(string z) {
      userName = (z != null) ? z : ("");
    }
    protected internal override int GetRetryCount() {
      int z = 0;
      return z;
    }

    /// <summary>
    /// Reads one response line through the base class. For actions 21 and 22 that is all, because
    /// ParseContentResponse reads literals line by line itself. Otherwise, while a line ends with
    /// "{n}", CRLF and n more bytes are read and added, and then the next line. All pieces are
    /// joined into ezq, so parsers see the whole response as one string.
    /// </summary>
    internal override void ReadLiteral() {
      object cq = null;
      try {
        ((TransportBase)Transport).b(true);
        if (currentAction == 21 || currentAction == 22) {
          base.ReadLiteral();
          return;
        }
        HeaderWriter z = new HeaderWriter();
        while (true) {
          base.ReadLiteral();
          z.dCL(ezq);
          if (ezq.EndsWith("}", StringComparison.Ordinal)) {
            // For "* 1 FETCH (RFC822.HEADER {42}" the text between the last "{" and the final "}"
            // gives aq = 42.
            int ap = ezq.LastIndexOf("{", StringComparison.Ordinal) + 1;
            int aq = int.Parse(StringHelper2.Cg(ezq, ap, ezq.Length-1));
            z.dCL("\r\n");
            base.f[1].f = aq;
            if (aq > 0) {
              // Action 19 only parses structure, so it fires no literal or part-data events.
              if (currentAction != 19) {
                OnLiteralStart(1);
              }
              SetSendBuffer(CryptoSettings.a);
              bool ce = false;
              try {
              // Bytes are taken under the lock on base.x, which DoAction also uses, so another
              // thread's action checks cannot interleave with this read.
              System.Threading.Monitor.Enter(cq = base.x, ref ce);
                int be = 0;
                while (be < aq) {
                  int bm = aq - be;
                  // Each read asks for at most the remaining count and never more than
                  // GetMaxLineLength, and be grows only by what was taken, so the loop ends after
                  // exactly aq bytes.
                  bm = Math.Min(bm, GetMaxLineLength());
                  ((TransportBase)Transport).l(bm);
                  SetReadingEnabled(true);
                  @as();
                  if (L.O() > 0) {
                    int bq = Math.Min(bm, L.O());
                    be += bq;
                    string bx = StringHelper2.aU(L.R(0, bq));
                    L.N(0, bq);
                    if (currentAction != 19) {
                      OnPartData(1, be, bx);
                    }
                    z.dCL(bx);
                  }
                }
                SetReadingEnabled(false);
              }
              finally{
                if(ce){
                  System.Threading.Monitor.Exit(cq);
                }
              }
              if (currentAction != 19) {
                OnLiteralEnd(1);
              }
              ((TransportBase)Transport).l(0);
              SetSendBuffer(CryptoSettings.evr);
            }
          } else {
            break;
          }
        }
        ezq = z.W();
      } finally {
        ((TransportBase)Transport).b(false);
      }
    }

    /// <summary>
    /// Returns 0 for any text int.Parse rejects, null included, so "NIL" counts gives 0.
    /// </summary>
    internal static int ParseInt(string z) {
      try {
        return int.Parse(z);
      } catch (Exception) {
        return 0;
      }
    }

    internal static long ParseLong(string z) {
      try {
        return long.Parse(z);
      } catch (Exception) {
        return 0;
      }
    }

    /// <summary>
    /// Walks a parenthesized list as key/value pairs, such as ("CHARSET" "UTF-8" "NAME" "a.txt").
    /// It returns the decoded value of the first key that matches ap, or "" when no key matches or
    /// a key has no value after it.
    /// </summary>
    private string GetParameter(byte[] z, string ap) {
      ResponseParser aq = new ResponseParser(z, true);
      while (aq.E()) {
        string be = DecodeBytes(aq.X());
        string bm;
        if (!aq.E()) {
          return "";
        }
        bm = DecodeBytes(aq.X());
        if (StringHelper2.GM(be, ap)) {
          return DecodeHeaderValue(bm);
        }
      }
      return "";
    }

    private string GetMultipartSubtype(byte[] z) {
      byte[] ap = null;
      ByteBuffer2 aq = new ByteBuffer2();
      ResponseParser be = new ResponseParser(z, true);
      // Byte 40 is "("; leading items that are lists are skipped, so the first bare item, the
      // multipart subtype, is what remains.
      while (be.E() && (ap == null || ap[0] == 40)) {
        ap = be.t(false);
      }
      if (ap != null) {
        ResponseParser.U(ap, 0, aq);
      }
      string bm = aq.J();
      return bm;
    }

    /// <summary>
    /// Picks between two decoders depending on whether Ascii.q() returns a non-empty string.
    /// </summary>
    private string DecodeBytes(byte[] z) {
      string ap;
      if (Ascii.q().Length > 0) {
        ap = Ascii.c(z, 0, z.Length);
      } else {
        ap = StringHelper2.aU(z);
      }
      return ap;
    }

    /// <summary>
    /// Handles untagged SELECT, EXAMINE and NOOP lines. "* FLAGS (...)" has FLAGS as its second
    /// token, while "* 23 EXISTS" has the count second and the keyword third, hence the two checks
    /// on different tokens. For "* OK [UIDVALIDITY 42] ok", the text between the keyword and "]",
    /// trimmed, becomes "42".
    /// </summary>
    private void ParseSelectResponse() {
      ResponseParser z = new ResponseParser(StringHelper2.al(ezq));
      string ap;
      string aq;
      z.X();
      ap = DecodeBytes(z.X());
      aq = DecodeBytes(z.X());
      if (StringHelper2.GM(ap, "FLAGS")) {
        mailboxFlags = aq;
      } else if (StringHelper2.GM(aq, "EXISTS")) {
        existsCount = ParseInt(ap);
      } else if (StringHelper2.GM(aq, "RECENT")) {
        recentCount = ParseInt(ap);
      } else if (StringHelper2.GM(ap, "OK")) {
        int be = ezq.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("uidvalidity", StringComparison.Ordinal);
        if (be != -1) {
          be += "uidvalidity".Length;
          int bm = ezq.IndexOf("]", be, StringComparison.Ordinal);
          if (bm != -1) {
            uidValidity = StringHelper2.Cg(ezq, be, bm).Trim();
          }
        }
      }
    }

    private void ParseListResponse() {
      ResponseParser z;
      string ap, aq, be;
      // EXISTS, RECENT and EXPUNGE lines can arrive during LIST and are not folders.
      if (this.IsStatusUpdate()) {
        return;
      }
      z = new ResponseParser(StringHelper2.al(ezq));
      z.X();
      z.X();
      ap = DecodeBytes(z.X());
      aq = DecodeBytes(z.X());
      // For '* LIST (\HasNoChildren) "/" "Work"', ap holds the flags, aq the delimiter and be the
      // name, which is converted from UTF-7 when that is enabled.
      be = DecodeMailboxName(DecodeBytes(z.X()));
      AddFolder(be, aq, ap);
    }

    /// <summary>
    /// Splits "a=b,c=d" into the flat array [a, b, c, d], writing each pair at twice its input
    /// index. Input without "=", or input that fails the Ha check, sets the aliases to null.
    /// </summary>
    private void SetCharsetAliases(string z) {
      string[] ap;
      int aq;
      string[] be;
      if (!StringHelper2.Ha(z) && z.Contains("=")) {
        ap = StringHelper2.I(z, ",", true, false);
        charsetAliases = new string[ap.Length * 2];
        for (aq = 0; aq < ap.Length; aq++) {
          be = StringHelper2.I(ap[aq], "=", true, false);
          if (be.Length != 2 && (be.Length != 1 || StringHelper2.Ha(be[0]))) {
            continue;
          }
          charsetAliases[aq * 2] = be[0];
          charsetAliases[aq * 2 + 1] = be[1];
        }
      } else {
        charsetAliases = null;
      }
    }

    /// <summary>
    /// Rebuilds the "from=to,from=to" text from the flat array, skipping slots whose key fails the
    /// Ha check.
    /// </summary>
    private string GetCharsetAliases() {
      string z;
      int ap;
      string aq;
      if (this.charsetAliases == null || this.charsetAliases.Length < 2) {
        aq = "";
      } else {
        z = "";
        for (ap = 0; ap < this.charsetAliases.Length-1; ap += 2) {
          if (z.Length > 0) {
            z += ",";
          }
          if (!StringHelper2.Ha(charsetAliases[ap])) {
            z += charsetAliases[ap];
            z += "=";
            z += charsetAliases[ap+1];
          }
        }
        aq = z;
      }
      return aq;
    }

    /// <summary>
    /// Parses a FETCH line the caller supplies into the message fields, with sink events off;
    /// finally restores the flag even when parsing throws.
    /// </summary>
    private void ProcessMessageInfoResponse(string z) {
      suppressEvents = true;
      try {
        ParseFetchLine(z);
      } finally {
        suppressEvents = false;
      }
    }

    private string GetMessageInfoResponse() {
      string z = lastMessageInfoResponse;
      return z;
    }

    /// <summary>
    /// Case-sensitive exact match on the alias key; a name with no alias is returned as is.
    /// </summary>
    private string ResolveCharsetAlias(string z) {
      int ap;
      if (this.charsetAliases == null || this.charsetAliases.Length < 2 || z == null) {
        return z;
      }
      for (ap = 0; ap < this.charsetAliases.Length-1; ap += 2) {
        if (z.Equals(this.charsetAliases[ap])) {
          return this.charsetAliases[ap+1];
        }
      }
      return z;
    }

    /// <summary>
    /// An IMAP address is (name route mailbox host); the route is skipped and mailbox and host are
    /// joined, so ("N" NIL "m" "h") gives the display name N and "m@h".
    /// </summary>
    private EmailAddress ParseAddress(byte[] z) {
      ResponseParser ap = new ResponseParser(z, true);
      string aq = DecodeBytes(ap.X());
      string be = DecodeHeaderValue(aq);
      ap.X();
      string bm = DecodeBytes(ap.X()) + "@" + DecodeBytes(ap.X());
      EmailAddress bq = new EmailAddress(be, bm, "", 0);
      return bq;
    }

    private string FormatAddressList(byte[] z) {
      z = NilToEmpty(z);
      ResponseParser ap;
      byte[] aq;
      HeaderWriter be;
      string bm;
      // NIL and the empty list "()" (bytes 40 and 41) both give "".
      if (z.Length == 0 || (z.Length == 2 && z[0]==40 && z[1]==41)) {
        bm = "";
      } else {
        ap = new ResponseParser(z, true);
        aq = ap.t(false);
        be = new HeaderWriter(ParseAddress(aq).p());
        while ((aq=ap.t(false)).Length > 0) {
          be.dCL(", ").dCL(ParseAddress(aq).p());
        }
        bm = be.W();
      }
      return bm;
    }

    private ObjectList2 ParseAddressList(byte[] z) {
      ObjectList2 ap = new ObjectList2();
      z = NilToEmpty(z);
      if (z.Length == 0 || (z.Length == 2 && z[0]==40 && z[1]==41)) {
        return ap;
      }
      ResponseParser aq = new ResponseParser(z, true);
      byte[] be = aq.t(false);
      ap.Add(ParseAddress(be));
      while ((be=aq.t(false)).Length > 0) {
        ap.Add(ParseAddress(be));
      }
      return ap;
    }

    /// <summary>
    /// Reads the envelope fields in IMAP order: date, subject, from, sender, reply-to, then three
    /// address lists, then in-reply-to and message-id. From, sender and reply-to are kept as
    /// display strings. Entries of the three later lists are labeled 0, 1 and 2 and added to
    /// addresses, which ClearMessageInfo replaces for each message.
    /// </summary>
    private void ParseEnvelope(byte[] z) {
      ResponseParser ap = new ResponseParser(z, true);
      envelopeDate = NilToEmpty(DecodeBytes(ap.X()));
      envelopeSubject = DecodeHeaderValue(DecodeBytes(ap.X()));
      envelopeFrom = FormatAddressList(ap.t(false));
      envelopeSender = FormatAddressList(ap.t(false));
      envelopeReplyTo = FormatAddressList(ap.t(false));
      ObjectList2 aq = ParseAddressList(ap.t(false));
      for (int be = 0; be < aq.Count; be++) {
        EmailAddress bm = (EmailAddress)aq[be];
        bm.l(0);
        addresses.Add(bm);
      }
      ObjectList2 bq = ParseAddressList(ap.t(false));
      for (int be = 0; be < bq.Count; be++) {
        EmailAddress bm = (EmailAddress)bq[be];
        bm.l(1);
        addresses.Add(bm);
      }
      ObjectList2 bx = ParseAddressList(ap.t(false));
      for (int be = 0; be < bx.Count; be++) {
        EmailAddress bm = (EmailAddress)bx[be];
        bm.l(2);
        addresses.Add(bm);
      }
      envelopeInReplyTo = NilToEmpty(DecodeBytes(ap.X()));
      envelopeMessageId = NilToEmpty(DecodeBytes(ap.X()));
    }

    private bool IsStatusUpdate() {
      bool z = IsStatusUpdate("");
      return z;
    }

    /// <summary>
    /// Looks at the third token. EXISTS and RECENT also update the counts. Any word listed in z
    /// also counts as a status line, which is how search skips "* 3 FETCH (FLAGS ...)" updates
    /// instead of taking them as results.
    /// </summary>
    private bool IsStatusUpdate(string z) {
      ResponseParser ap = new ResponseParser(StringHelper2.al(ezq));
      string aq, be;
      ap.X();
      aq = DecodeBytes(ap.X());
      be = DecodeBytes(ap.X());
      if (StringHelper2.GM(be, "EXISTS")) {
        existsCount = ParseInt(aq);
        return true;
      }
      if (StringHelper2.GM(be, "RECENT")) {
        recentCount = ParseInt(aq);
        return true;
      }
      if (StringHelper2.GM(be, "EXPUNGE")) {
        return true;
      }
      if (!StringHelper2.Ha(z)) {
        if (z.IndexOf(be, StringComparison.Ordinal) >= 0) {
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// When the first item is a list, the body is multipart, and its children are numbered 1, 2,
    /// ... through ParsePart. A single-part body only sets the body fields: type, CHARSET
    /// parameter, encoding and size. It is reported as part "1" only in fetchMode 56, whose extra
    /// RFC822.HEADER item supplies the Content-Disposition filename.
    /// </summary>
    private void ParseBodyStructure(byte[] z) {
      ResponseParser ap = new ResponseParser(z, true);
      parts.Clear();
      byte[] aq = ap.t(false);
      if (aq.Length > 0 && aq[0] == 40) {
        string be = GetMultipartSubtype(z);
        bodyType = "multipart/" + be;
        int bm = 1;
        while (true) {
          ParsePart(aq, (bm++).ToString(), be);
          aq = ap.t(false);
          if (aq.Length == 0 || aq[0] != 40) {
            break;
          }
        }
      } else {
        bodyType = DecodeBytes(aq) + "/" + DecodeBytes(ap.X());
        byte[] bq = ap.X();
        bodyCharset = GetParameter(bq, "CHARSET");
        string bx = NilToEmpty(DecodeBytes(ap.X()));
        ap.X();
        bodyEncoding = DecodeBytes(ap.X());
        aq = ap.X();
        messageSize = messageSizeLong = ParseLong(DecodeBytes(aq));
        if (fetchMode == 56) {
          string ce = "";
          string cq = "";
          for (int cp = 0; cp < headers.Count; cp++) {
            HeaderEntry cx = (HeaderEntry)headers[cp];
            if (cx.R().Equals("Content-Disposition")) {
              cq = cx.p();
              // Only an attachment disposition supplies a filename; the loop stops at the first
              // Content-Disposition header either way.
              if (cq.StartsWith("attachment", StringComparison.Ordinal)) {
                ObjectList2 cy = SoapNode.t(cq);
                for (int de = 0; de < cy.Count; de++) {
                  SoapNode df = (SoapNode)cy[de];
                  if (df.D("filename")) {
                    ce = df.I();
                  }
                }
              }
              break;
            }
          }
          string dh = DecodeBytes(StripLiterals(bq));
          ReportPart("1", messageSize, bodyType, ce, bodyEncoding, dh, "", bx, cq);
        }
      }
    }

    /// <summary>
    /// Bytes 123 and 125 are "{" and "}". The method removes IMAP literal markers of the form {n}
    /// followed by CR LF (13, 10), so that the literal's bytes read as inline text. Input without
    /// both braces is returned as is. A "{" with no "}" after it, or a marker that is not a
    /// positive count followed by CRLF, is copied over unchanged.
    /// </summary>
    private byte[] StripLiterals(byte[] z) {
      int ap = 0;
      byte[] aq = {123}, be = {125};
      ByteBuffer2 bm;
      if (z.Length == 0 || ByteBuffer2.l(z, aq, 0) < 0 || ByteBuffer2.l(z, be, 0) < 0) {
        return z;
      }
      bm = new ByteBuffer2();
      while (ap < z.Length) {
        int bq = ByteBuffer2.l(z, aq, ap);
        if (bq < ap) {
          bm.Y(z, ap, z.Length);
          break;
        }
        bm.Y(z, ap, bq);
        int bx = ByteBuffer2.l(z, be, bq);
        if (bx <= bq) {
          bm.Y(z, bq, bq+1);
          ap = bq+1;
          continue;
        }
        ap = bx + 1;
        String ce = StringHelper2.CQ(z, bq+1, bx-bq-1);
        int cp = ParseInt(ce);
        if (cp > 0 && z[ap] == 13 && z[ap+1] == 10) {
          bm.Y(z, ap+2, ap+cp);
        } else {
          bm.Y(z, bq, ap);
          continue;
        }
        ap += cp;
      }
      return bm.b();
    }

    /// <summary>
    /// ap is the part number and aq the parent's multipart subtype. Children of a multipart get the
    /// parent number plus ".n", so a multipart child "2" yields "2.1" and "2.2", while top-level
    /// children have no prefix.
    /// </summary>
    private void ParsePart(byte[] z, string ap, string aq) {
      ResponseParser be = new ResponseParser(z, true);
      byte[] bm = be.t(false);
      string bq, bx;
      int ce;
      string cp;
      byte[] cq;
      string cx, de, df;
      long dh;
      byte[] dk, dl, dm;
      string @do;
      bool dp;
      string dq;
      bool ds;
      ResponseParser dt;
      if (bm.Length > 0 && bm[0] == 40) {
        bx = GetMultipartSubtype(z);
        ce = 1;
        while (true) {
          bq = ap.Length!=0 ? ap + "." : ap;
          ParsePart(bm, bq + (ce++), bx);
          bm = be.t(false);
          if (bm.Length == 0 || bm[0] != 40) {
            break;
          }
        }
      }
      else {
        // Type and subtype are lowercased here, unlike the single-part branch of
        // ParseBodyStructure.
        cp = DecodeBytes(bm).ToLower(System.Globalization.CultureInfo.InvariantCulture) + '/' + DecodeBytes(be.X()).ToLower(System.Globalization.CultureInfo.InvariantCulture);
        cq = StripLiterals(be.X());
        cx = DecodeBytes(cq);
        de = NilToEmpty(DecodeBytes(be.X()));
        be.X();
        df = DecodeBytes(be.X());
        dh = ParseLong(DecodeBytes(be.X()));
        dk = CryptoSettings.a;
        // A message/rfc822 part is reported and then its nested body is parsed. A nested
        // single-part body gets ap + ".1", while a nested multipart keeps ap so its children
        // become ap.1, ap.2. For example, part 3 holding plain text yields "3.1".
        if (StringHelper2.GM(cp, "message/rfc822")) {
          be.X();
          dl = be.t(false);
          be.X();
          if (be.E()) {
            be.X();
          }
          if (be.E()) {
            dk = NilToEmpty(be.X());
          }
          dk = StripLiterals(dk);
          ReportPart(ap, dh, cp, "", df, cx, aq, de, DecodeBytes(dk));
          if (dl.Length == 0) {
            return;
          }
          bq = (dl.Length > 1 && dl[1] != 40) ? ap + ".1" : ap;
          ParsePart(dl, bq, "");
        } else {
          dm = CryptoSettings.a;
          // The parameter list is copied without its first and last byte, its parentheses, before
          // the NAME lookup.
          if (cq.Length-2 >= 0) {
            dm = new byte[cq.Length-2];
            ArrayUtil.U(cq, 1, dm, 0, cq.Length-2);
          }
          // Text parts carry an extra line-count field before the optional extension fields, so it
          // is skipped to reach the disposition.
          if (cp.StartsWith("text/", StringComparison.Ordinal)) {
            be.X();
          }
          if (be.E()) {
            be.X();
          }
          if (be.E()) {
            dk = NilToEmpty(be.X());
          }
          @do = GetParameter(dm, "NAME");
          // With useAttachmentNameParam off, the disposition's filename is always looked for; with
          // it on, only when NAME is empty and a disposition exists. FILENAME is tried first, then
          // FILENAME* on a second pass, which is decoded when autoDecodeHeaders is set.
          dp = !useAttachmentNameParam || (@do.Length == 0 && dk.Length > 0);
          if (dp) {
            dq = "";
            ds = false;
            while (true) {
              dt = new ResponseParser(dk, true);
              while (dq.Length == 0  && dt.E()) {
                dq = GetParameter(dt.X(), "FILENAME" + (ds ? "*" : ""));
              }
              if (dq.Length > 0) {
                if (ds && autoDecodeHeaders) {
                  dq = DecodeExtendedValue(dq);
                }
                break;
              }
              if (ds) {
                break;
              }
              ds = true;
            }
            if (dq.Length > 0) {
              @do = dq;
            }
          }
          dk = StripLiterals(dk);
          ReportPart(ap, dh, cp, @do, df, cx, aq, de, DecodeBytes(dk));
        }
      }
    }

    /// <summary>
    /// Treats the text before the first quote as a charset and the text after the last quote as the
    /// value, as in charset'lang'value. The value's "%" sequences are converted through
    /// StringHelper2.ac, and the bytes are turned into text with that charset. Input with fewer
    /// than two quotes keeps the whole text as the value, with no charset.
    /// </summary>
    private string DecodeExtendedValue(string z) {
      int ap, aq;
      string be;
      byte[] bm;
      ByteBuffer2 bq;
      int bx;
      byte ce;
      string cp;
      if (StringHelper2.Ha(z)) {
        cp = z;
      } else {
        ap = z.IndexOf("'", StringComparison.Ordinal);
        aq = z.LastIndexOf("'", StringComparison.Ordinal);
        be = "";
        if (ap != aq && ap != -1 && aq != -1) {
          be = StringHelper2.Cg(z, 0, ap);
          z = StringHelper2.Gb(z, aq + 1);
        }
        if (StringHelper2.Ha(z)) {
          cp = z;
        } else {
          bm = StringHelper2.Gf(z, Ascii.q());
          bq = new ByteBuffer2();
          for (bx = 0; bx < bm.Length; bx++) {
            ce = bm[bx];
            if (ce == '%' && bx + 2 < bm.Length) {
              bq.k((byte)(StringHelper2.ac(Ascii.c(bm, bx + 1, 2)) & 255L));
            } else {
              bq.k(ce);
            }
          }
          cp = StringHelper2.GA(bq.b(), be);
        }
      }
      return cp;
    }

    private void ParseFetchResponse() {
      ParseFetchLine(ezq);
    }

    /// <summary>
    /// For "* 12 FETCH (UID 5 FLAGS ...)", the sequence number 12 becomes the default messageUid,
    /// which a UID item can override. During action 50 the items are read as MIME headers.
    /// Otherwise a line is skipped when fetchOption asks for BODY but the line carries none, such
    /// as a flags-only update.
    /// </summary>
    private void ParseFetchLine(string z) {
      ResponseParser ap;
      string aq;
      ResponseParser be;
      if (this.IsStatusUpdate()) {
        return;
      }
      lastMessageInfoResponse = z;
      ap = new ResponseParser(StringHelper2.al(z), false);
      ap.X();
      aq = DecodeBytes(ap.X());
      ap.X();
      be = new ResponseParser(ap.t(false), true);
      if (currentAction == 50) {
        ParseMimeHeaderResponse(be);
      } else if (!fetchOption.Contains("BODY") || z.Contains("BODY")) {
        ParseMessageInfo(aq, be);
      }
    }

    private void ParseMimeHeaderResponse(ResponseParser z) {
      string ap;
      while ((ap = DecodeBytes(z.X())).Length > 0) {
        string aq = DecodeBytes(z.t(false));
        // Only the item named BODY[partId.MIME] is used; its Content-Transfer-Encoding and the
        // charset parameter of its Content-Type feed WriteContentLine and the final charset
        // choice.
        if (textDecoding && StringHelper2.GM(ap, "BODY[" + partId + ".MIME]")) {
          HeaderParser be = new HeaderParser(aq);
          for (int bm = 0; bm < be.E(); bm++) {
            string bq = be.D(bm);
            if (StringHelper2.GM(bq, "Content-Transfer-Encoding")) {
              partTransferEncoding = be.S(bm);
            } else if (StringHelper2.GM(bq, "Content-Type")) {
              ObjectList2 bx = SoapNode.t(be.S(bm));
              for (int ce = 0; ce < bx.Count; ce++) {
                SoapNode cp = (SoapNode)bx[ce];
                if (cp.D("charset")) {
                  partCharset = cp.I();
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Takes the first BODY item of an action-51 reply, keeps it trimmed in mimeHeaders and also
    /// loads it into headers.
    /// </summary>
    private void ParseMimeHeaders() {
      ResponseParser ap;
      string z;
      headers.Clear();
      ap = new ResponseParser(StringHelper2.al(ezq));
      ap.X();
      string aq = DecodeBytes(ap.X());
      ap.X();
      ResponseParser be = new ResponseParser(ap.t(false), true);
      while ((z = DecodeBytes(be.X())).Length > 0) {
        if (z.StartsWith("BODY", StringComparison.Ordinal)) {
          string bm = DecodeBytes(be.t(false));
          mimeHeaders=bm.Trim();
          ParseHeaderBlock(mimeHeaders);
          break;
        }
      }
    }

    /// <summary>
    /// headers and parts are cleared in place, while addresses and content get new objects, so
    /// callers holding the old address list keep their copy.
    /// </summary>
    private void ClearMessageInfo() {
      messageUid = "";
      envelopeSubject = "";
      bodyType = "";
      bodyEncoding = "";
      envelopeInReplyTo = "";
      envelopeMessageId = "";
      messageFlags = "";
      envelopeFrom = "";
      envelopeSender = "";
      envelopeReplyTo = "";
      envelopeDate = "";
      internalDate = "";
      content = new ByteBuffer2();
      contentCharset = "";
      fetchedGmailMessageId = "";
      fetchedGmailThreadId = "";
      fetchedGmailLabels = "";
      headers.Clear();
      messageSize = 0;
      addresses = new ObjectList2();
      parts.Clear();
    }

    private void ParseMessageInfo(string z, ResponseParser ap) {
      string aq, be;
      ClearMessageInfo();
      messageUid = z;
      while ((aq = DecodeBytes(ap.X())).Length > 0) {
        byte[] bm = ap.t(false);
        be = DecodeBytes(bm);
        if (StringHelper2.GM(aq, "UID")) {
          messageUid = be;
        } else if (StringHelper2.GM(aq, "FLAGS")) {
          messageFlags = NilToEmpty(be);
        } else if (StringHelper2.GM(aq, "INTERNALDATE")) {
          internalDate = NilToEmpty(be);
        } else if (StringHelper2.GM(aq, "RFC822.SIZE")) {
          messageSize = messageSizeLong = ParseLong(be);
        } else if (StringHelper2.GM(aq, "ENVELOPE")) {
          ParseEnvelope(bm);
        } else if (StringHelper2.GM(aq, "BODY") || StringHelper2.GM(aq, "BODYSTRUCTURE")) {
          ParseBodyStructure(bm);
        } else if (StringHelper2.GM(aq, "X-GM-THRID")) {
          fetchedGmailThreadId = NilToEmpty(be);
        } else if (StringHelper2.GM(aq, "X-GM-MSGID")) {
          fetchedGmailMessageId = NilToEmpty(be);
        } else if (StringHelper2.GM(aq, "X-GM-LABELS")) {
          fetchedGmailLabels = DecodeMailboxName(NilToEmpty(be));
        } else if (StringHelper2.GM(aq, "RFC822.HEADER")) {
          ParseHeaderBlock(NilToEmpty(be));
        }
      }
      // In fetchMode 56 the message was already added by the first fetch of action 19, so it is
      // not added twice.
      if (fetchMode != 56) {
        AddMessageInfo(messageUid, envelopeSubject, envelopeDate, envelopeFrom, messageFlags, messageSize, fetchedGmailMessageId, fetchedGmailThreadId, fetchedGmailLabels);
      }
    }

    /// <summary>
    /// Item names are uppercased so that both BODY[HEADER] and RFC822.HEADER replies are
    /// recognized; the header block is loaded into headers.
    /// </summary>
    private void ParseHeaderFetchResponse() {
      ResponseParser z;
      string ap, aq;
      if (this.IsStatusUpdate()) {
        return;
      }
      headers.Clear();
      z = new ResponseParser(StringHelper2.al(ezq), false);
      z.X();
      z.X();
      z.X();
      z = new ResponseParser(z.t(false), true);
      while ((ap = DecodeBytes(z.X()).ToUpper(System.Globalization.CultureInfo.InvariantCulture)).Length > 0) {
        aq = DecodeBytes(z.t(false));
        if (ap.Equals("UID")) {
          messageUid = aq;
        } else if (ap.StartsWith("BODY", StringComparison.Ordinal) || ap.StartsWith("RFC822", StringComparison.Ordinal)) {
          ParseHeaderBlock(aq.Trim());
        }
      }
    }

    /// <summary>
    /// Splits the block into CRLF lines. A line starting with "Name:" opens a header. A line
    /// starting with whitespace, or one with no colon, has an empty name, so AddHeader appends it
    /// to the previous header. With ignoreEmptyHeaderFields, a line starting with ":" becomes a
    /// header named by the rest of the line with an empty value. The flag passed to AddHeader tells
    /// whether decoding left the value unchanged.
    /// </summary>
    private void ParseHeaderBlock(string z) {
      int ap;
      string aq;
      string[] be;
      int bm;
      PgpException bq;
      string bx, ce;
      int cp;
      string cq;
      if (z == null || z.Trim().Length == 0 || z.Trim().Equals("NIL")) {
        return;
      }
      ap = 0;
      if (includeHeaders && Y()) {
        // When headers are written out, each line adds its length plus 2 for CRLF to the running
        // count, and a final blank line adds 2 more.
        base.f[1].f = z.Length + 4;
        OnLiteralStart(1);
      }
      aq = StringHelper2.J(z);
      be = StringHelper2.GD(aq, "\r\n");
      for (bm = 0; bm < be.Length; bm++) {
        if (includeHeaders && Y()) {
          try {
            m(StringHelper2.Gf(be[bm], Ascii.q()), CryptoSettings.evr);
          } catch (PgpException dk) {
            bq = dk;
            djC(bq);
            djv(bq);
          }
          ap += be[bm].Length+2;
          OnPartData(1, ap, be[bm] + "\r\n");
        }
        bx = "";
        ce = be[bm];
        if (!Char.IsWhiteSpace(be[bm][0])) {
          cp = be[bm].IndexOf(":", StringComparison.Ordinal);
          if (cp > 0) {
            bx = StringHelper2.Cg(ce, 0, cp);
            ce = StringHelper2.Gb(ce, cp+1);
          }
          else if (cp == 0 && ignoreEmptyHeaderFields) {
            bx = StringHelper2.Gb(ce, cp+1).Trim();
            ce = "";
          }
        }
        cq = DecodeHeaderValue(ce);
        AddHeader(bx, cq, cq.Equals(ce.Trim()));
      }
      if (includeHeaders && Y()) {
        try {
          m(CryptoSettings.a, CryptoSettings.evr);
        } catch (PgpException @do) {
          bq = @do;
          djC(bq);
          djv(bq);
        }
        ap+=2;
        OnPartData(1, ap, "\r\n");
        OnLiteralEnd(1);
      }
    }

    /// <summary>
    /// Code 1 is what WriteContentLine passes for base64 and goes through StringHelper2.p; other
    /// codes run through the shared codec. A codec failure returns CryptoSettings.a instead of
    /// throwing.
    /// </summary>
    private byte[] DecodeContent(int z, string ap) {
      if (z == 1) {
        return StringHelper2.p(ap);
      }
      codec.O(false);
      codec.H(Ascii.E(ap));
      codec.q(z);
      try {
        codec.aq(1);
      } catch (PgpException) {
        return CryptoSettings.a;
      }
      return codec.H();
    }

    /// <summary>
    /// aq carries leftover base64 characters between lines. A 62-character line has 62 % 4 = 2, so
    /// its last 2 characters are saved and put in front of the next line, and the first 60 are
    /// decoded. A decoded base64 line never gets CRLF, and a quoted-printable line ending in "="
    /// gets none either. Lines in other encodings get CRLF back.
    /// </summary>
    private void WriteContentLine(string z, int ap, ByteBuffer2 aq) {
      byte[] be;
      bool bm;
      string bq;
      int bx;
      PgpException ce;
      byte[] cp;
      if (aq != null && aq.O() > 0) {
        z = aq.X() + z;
        aq.l();
      }
      be = null;
      bm = true;
      try {
        bq = "";
        // For a full-message fetch (action 21), the body encoding is used only when autoDecodeText
        // is also on; other fetches use the encoding learned from the part's MIME header.
        if (textDecoding) {
          if (currentAction == 21) {
            if (autoDecodeText) {
              bq = bodyEncoding;
            }
          } else {
            bq = partTransferEncoding;
          }
        }
        if (bq != null && bq.Length > 0) {
          if (StringHelper2.GM(bq, "quoted-printable")) {
            be = DecodeContent(2, z);
            bm = !z.EndsWith("=", StringComparison.Ordinal);
          } else if (StringHelper2.GM(bq, "base64")) {
            if (aq != null && z.Length%4 != 0) {
              bx = z.Length%4;
              aq.l(StringHelper2.Gb(z, z.Length - bx));
              z = StringHelper2.Cg(z, 0, z.Length - bx);
            }
            be = DecodeContent(1, z);
            bm = false;
          } else if (!StringHelper2.GM(bq, "7bit") && !StringHelper2.GM(bq, "8bit") && !StringHelper2.GM(bq, "binary")) {
            NotifyError(317, "Unknown content encoding \"" + bq + "\".");
          }
        }
      } catch (PgpException dk) {
        ce = dk;
        djv(ce);
        djC(ce);
        return;
      }
      if (be == null) {
        be = Ascii.E(z);
      }
      if (bm) {
        cp = new byte[be.Length+2];
        ArrayUtil.U(be, 0, cp, 0, be.Length);
        ArrayUtil.U(CryptoSettings.evr, 0, cp, be.Length, 2);
        be = cp;
        z += "\r\n";
      }
      // Content goes out through m() when Y() is true, and is otherwise collected in content for
      // GetBodyText.
      if (Y()) {
        try {
          m(be, CryptoSettings.a);
        } catch (PgpException dl) {
          ce = dl;
          djC(ce);
          djv(ce);
        }
      } else {
        content.t(be);
      }
      OnPartData(1, ap, z);
    }

    /// <summary>
    /// Handles the body of actions 21 and 22. A line ending in "{n}" means n bytes follow, read
    /// line by line. Otherwise the body is inline: the code counts parentheses outside quotes, and
    /// when they balance it uses the first token only if the line shows it right after a quote.
    /// Example: with n = 10, "abcd" brings ap to 6. The next line "efghijk" is cut to 4 characters,
    /// and ap becomes 12, so the loop ends.
    /// </summary>
    private void ParseContentResponse() {
      int z, ap, aq;
      bool be;
      int bm;
      char bq;
      ResponseParser bx;
      string ce;
      int cp;
      bool cx;
      int de;
      System.Text.StringBuilder df;
      ByteBuffer2 dh;
      if (IsStatusUpdate()) {
        return;
      }
      z = -1;
      ap = 0;
      if (ezq.EndsWith("}", StringComparison.Ordinal)) {
        z = int.Parse(StringHelper2.Cg(ezq, ezq.LastIndexOf("{", StringComparison.Ordinal)+1, ezq.Length-1));
      } else {
        aq = 0;
        be = false;
        for (bm = 0; bm < ezq.Length; bm++) {
          bq = ezq[bm];
          if (bq == '"') {
            be = !be;
          } else if (be && bq == '\\') {
            bm++;
          } else if (bq == '(') {
            aq++;
          } else if (bq == ')') {
            aq--;
          }
        }
        bx = new ResponseParser(StringHelper2.al(ezq));
        ce = DecodeBytes(bx.t());
        if (aq == 0) {
          if (StringHelper2.Ha(ce)) {
            return;
          }
          cp = ezq.LastIndexOf(ce, StringComparison.Ordinal);
          if (cp > 0 && ezq[cp-1] == '"') {
            ezq = ce;
          } else {
            return;
          }
        }
      }
      content = new ByteBuffer2();
      // When headers were written to the same output first, this step is skipped so those headers
      // are not lost.
      if (Y() && !includeHeaders) {
        try {
          if (ezr.Length > 0) {
            c(0);
          }
        } catch (PgpException cq) {
          djC(cq);
          djv(cq);
        }
      }
      base.f[1].f = z;
      OnLiteralStart(1);
      // When a full message is fetched without includeHeaders, lines are gathered until the first
      // blank line and parsed into headers, and only the remainder is treated as body.
      cx = fetchTextAndHeaders && !includeHeaders && currentAction == 21;
      if (z < 0) {
        if (cx && ezq.Contains("\r\n\r\n")) {
          de = ezq.IndexOf("\r\n\r\n", StringComparison.Ordinal);
          ParseHeaderBlock(StringHelper2.Cg(ezq, 0, de));
          ezq = StringHelper2.Gb(ezq, de+4);
        }
        WriteContentLine(ezq, ap, null);
      } else {
        df = cx ? new System.Text.StringBuilder() : null;
        dh = new ByteBuffer2();
        while (ap < z) {
          ReadLiteral();
          if (ap+ezq.Length > z) {
            ezq = StringHelper2.Cg(ezq, 0, z-ap);
          }
          ap+=ezq.Length+2;
          if (cx) {
            df.Append(ezq + "\r\n");
            de = df.ToString().IndexOf("\r\n\r\n", StringComparison.Ordinal);
            if (de >= 0) {
              ezq = df.ToString();
              ParseHeaderBlock(StringHelper2.Cg(ezq, 0, de));
              ezq = StringHelper2.Gb(ezq, de+4);
              cx = false;
              if (ezq.Length <= 0) {
                continue;
              }
            } else {
              continue;
            }
          }
          WriteContentLine(ezq, ap, dh);
        }
      }
      OnLiteralEnd(1);
      // A full-message fetch uses the body structure's charset; a part fetch uses the part's MIME
      // charset only with textDecoding; otherwise the charset is cleared.
      if (currentAction == 21 && (bodyCharset).Length > 0) {
        contentCharset = bodyCharset;
      } else {
        if (textDecoding && partCharset.Length > 0) {
          contentCharset = partCharset;
        } else {
          contentCharset = "";
        }
      }
    }

    /// <summary>
    /// For "* ACL box user1 rights1 user2 rights2", each user/rights pair is reported separately
    /// against the decoded mailbox name.
    /// </summary>
    private void ParseAclResponse() {
      ResponseParser z;
      string ap, aq, be;
      if (this.IsStatusUpdate()) {
        return;
      }
      z = new ResponseParser(StringHelper2.al(ezq));
      z.X();
      z.X();
      ap = DecodeMailboxName(DecodeBytes(z.X()));
      aq = "";
      be = "";
      while (z.E()) {
        aq = DecodeBytes(z.X());
        be = DecodeBytes(z.X());
        OnAclFound(ap, aq, be);
      }
    }

    private void SendContinuation(string z, bool ap) {
      SendContinuation(z, ap, false);
    }

    /// <summary>
    /// Sends one continuation line and logs the reply found in ezq afterwards. With ap, that reply
    /// must start with "&lt;tag&gt; OK " or a protocol error is thrown. With aq and masking on, the
    /// log shows asterisks instead of the line.
    /// </summary>
    private void SendContinuation(string z, bool ap, bool aq) {
      if (aq && this.GetMaskSensitiveData()) {
        LogLine(0, "******");
      } else {
        LogLine(0, z);
      }
      base.F(z, "\r\n");
      LogLine(1, ezq);
      if (ap && !ezq.StartsWith(commandTag + " OK ", StringComparison.Ordinal)) {
        throw new PgpException(311, "IMAP protocol error. " + ezq + ".");
      }
    }

    /// <summary>
    /// Builds "&lt;tag&gt; &lt;cmd&gt; [ap] [aq] [{n}]" and sends an empty argument as "". A
    /// parallel copy for the log masks the XOAUTH2 token and the LOGIN password. With be, the byte
    /// count is announced as a literal, a reply line is read, and then be is sent. With bm, replies
    /// are read until this command's tagged OK; a tagged non-OK throws 311.
    /// </summary>
    private void SendCommand(string z, string ap, string aq, string be, bool bm) {
      HeaderWriter bq = new HeaderWriter();
      HeaderWriter bx = new HeaderWriter();
      // Tag numbers grow by one per command, so after tag 6 the next command uses 7.
      string ce = StringHelper2.aJ(commandTag = commandTag + 1);
      bq.dCL(ce).dCL(' ');
      bq.dCL(z);
      bx.dCL(bq);
      if (ap != null) {
        bq.dCL(" ").dCL(ap.Length > 0 ? ap : "\"\"");
        if (z.Equals("AUTHENTICATE XOAUTH2") && this.GetMaskSensitiveData()) {
        bx.dCL("******");
        } else {
          bx.dCL(" ").dCL(ap.Length > 0 ? ap : "\"\"");
        }
      }
      if (aq != null) {
        bq.dCL(" ");
        bx.dCL(" ");
        bq.dCL(aq.Length > 0 ? aq : "\"\"");
        if (z.Equals("LOGIN") && this.GetMaskSensitiveData()) {
          bx.dCL("******");
        } else {
          bx.dCL(aq.Length > 0 ? aq : "\"\"");
        }
      }
      if (be != null) {
        int cp = Ascii.E(be).Length;
        bq.dCL(" {").dCL(cp).dCL("}");
        bx.dCL(" {").dCL(cp).dCL("}");
      }
      var cq = bq.W();
      if (this.GetMaskSensitiveData()) {
        LogLine(0, bx.W());
      } else {
        LogLine(0, cq);
      }
      base.U(cq + "\r\n");
      if (bm) {
        ReadLiteral();
      }
      if (be != null) {
        LogLine(1, ezq);
        LogLine(0, be);
        base.U(be);
        F(CryptoSettings.evr);
      }
      while (bm) {
        LogLine(1, ezq);
        if (ezq.StartsWith("*", StringComparison.Ordinal)) {
          // During ApplySort, "* SORT 3 1 2" becomes the message set "3,1,2"; during a search the
          // line is kept as the search response instead.
          if (fetchMode == 30) {
            switch (currentAction) {
              case 9:
                searchResponse = ezq;
                break;
              default:
                SetMessageSet(ezq.StartsWith("* SORT ", StringComparison.Ordinal) ? StringHelper2.Gb(ezq, 7).Replace(' ', ',') : "");
                break;
            }
          } else if (fetchMode == 56) {
            ParseFetchResponse();
          } else {
            switch (currentAction) {
              case 1:
              case 4:
              case 5:
                ParseSelectResponse();
                break;
              case 9:
                if (fetchMode == 29) {
                  ParseFetchResponse();
                } else if (!IsStatusUpdate("FETCH")) {
                  searchResponse = ezq;
                }
                break;
              case 54:
                capabilities = ezq;
                break;
              case 15:
              case 16:
                ParseListResponse();
                break;
              case 19:
              case 50:
                ParseFetchResponse();
                break;
              case 20:
                ParseHeaderFetchResponse();
                break;
              case 21:
              case 22:
                ParseContentResponse();
                break;
              case 31:
                ParseAclResponse();
                break;
              case 51:
                ParseMimeHeaders();
                break;
            }
          }
        } else if (ezq.StartsWith("+", StringComparison.Ordinal) && currentAction == 2) {
          break;
        } else {
          // Lines carrying another tag, or no recognized prefix, are skipped and the next line is
          // read.
          if (ezq.StartsWith(ce, StringComparison.Ordinal)) {
            if (ezq.StartsWith(ce + " OK ", StringComparison.Ordinal)) {
              break;
            }
            throw new PgpException(311, "IMAP protocol error. " + ezq + ".");
          }
        }
        ReadLiteral();
      }
    }

    private void Execute(string z) {
      Execute(z, null, null, null);
    }

    private void Execute(string z, string ap) {
      Execute(z, ap, null, null);
    }

    private void Execute(string z, string ap, string aq) {
      Execute(z, ap, aq, null);
    }

    private void Execute(string z, string ap, string aq, string be) {
      SendCommand(z, ap, aq, be, true);
    }

    /// <summary>
    /// Marks the DONE phase (55) before writing, so OnDataReceived treats the next tagged line as
    /// IDLE's completion. With z, the method pumps input until that line sets currentAction to 0
    /// and then calls ConnectCore(false, false) if IDLE had to connect.
    /// </summary>
    private void SendDone(bool z) {
      SetReadingEnabled(false);
      currentAction = 55;
      base.U("DONE\r\n");
      LogLine(0, "DONE"); 
      SetReadingEnabled(true);
      while (currentAction != 0 && z) {
        @as();
      }
      if (disconnectAfterIdle && z) {
        try {
          ConnectCore(false, false);
        } catch (PgpException) {}
      }
    }

    internal void RequireSelectedMailbox() {
      if(selectedMailbox.Length==0) {
        throw new PgpException(314, "Please select a mailbox first.");
      }
    }

    private void SetSelectedMailbox(string z, bool ap) {
      selectedMailbox = z;
      selectedReadOnly = ap ? 1 : 0;
    }

    /// <summary>
    /// Swaps the mailbox field only for the duration of the SELECT or EXAMINE and restores it even
    /// when the command fails. ap == 1 repeats an earlier EXAMINE.
    /// </summary>
    private void Reselect(string z, int ap) {
      string aq = mailbox;
      mailbox = z;
      try {
        DoAction(ap == 1 ? 5 : 4);
      } finally {
        mailbox = aq;
      }
    }

    /// <summary>
    /// ApplySort runs first because a SORT reply can replace messageSet; only then is an empty set
    /// rejected.
    /// </summary>
    private void RequireMessageSet() {
      ApplySort();
      if(messageSet.Length==0) {
        throw new PgpException(315, "MessageSet cannot be empty for this Action.");
      }
    }

    private string Parenthesize(string z) {
      string ap;
      if (z.StartsWith("(", StringComparison.Ordinal)) {
        ap = z;
      } else {
        ap = "(" + z + ")";
      }
      return ap;
    }

    /// <summary>
    /// With alwaysReturnUids and no "UID" already in the options, UID is added inside the
    /// parentheses: "FLAGS" becomes "(FLAGS" plus " UID)", giving "(FLAGS UID)".
    /// </summary>
    private string GetFetchItems() {
      string z, ap;
      if(!alwaysReturnUids) {
        ap = fetchOption;
      } else if (fetchOption.IndexOf("UID", StringComparison.Ordinal) != -1) {
        ap = fetchOption;
      } else {
        z = Parenthesize(fetchOption);
        if(z.EndsWith(")", StringComparison.Ordinal)) {
          z = StringHelper2.Cg(z, 0, z.Length - 1);
        }
        z = z + " UID)";
        ap=z;
      }
      return ap;
    }

    public bool IsIdle() {
      bool z = currentAction == 0;
      return z;
    }

    public void RunAction(int z) {
      DoAction(z);
    }

    internal override void MarkDisconnected() {
      EffectiveReconnectMode = 3;
    }

    /// <summary>
    /// The first part runs under the lock on base.x: it rejects a second action, except during a
    /// raw IDLE (52). In that case, any action call only sends DONE and returns without running z.
    /// When disconnected, it connects and selects the last mailbox again, with its read-only mode,
    /// before marking the action. Monitor is reentrant, so these nested DoAction calls take the
    /// same lock. The command exchange itself runs outside the lock.
    /// </summary>
    private void DoAction(int z) {
      DoAction(z, "");
    }

    private void DoAction(int z, string ap) {
      object ee = null;
      string aq;
      int be;
      ResponseParser bm;
      string bq, bx;
      int ce;
      System.Threading.Thread cp;
      bool cq;
      string cx, de;
      NullDelimitedFormatter df;
      BearerFormatter dh;
      string dk;
      DigestAuthenticator dl;
      string dm, @do, dp, dq, ds, dt, dx, dy;
      bool eb, ec;
      int mode;
      if(z == 0) {
        aQ();
        return;
      }
      ec=false;
      try {
        System.Threading.Monitor.Enter(ee=base.x, ref ec);
        if (currentAction != 0 && z != 0 && currentAction != 52) {
          throw new PgpException(312, "Busy performing current action.");
        }
        if(currentAction==52){
          base.U("DONE\r\n");
          LogLine(0, "DONE");
          return;        
        }
        ResetNegotiation();
        if (!IsConnected() && z != 2 && z != 3) {
        aq = selectedMailbox;
        be = selectedReadOnly;
        DoAction(2);
        if (aq.Length > 0) {
          Reselect(aq, be);
        }
        }
        currentAction = z;
        fetchMode = 0;
      } finally  {
        if(ec){
          System.Threading.Monitor.Exit(ee);
        }
      }
      try {
        bq = "";
        switch (z) {
          case 1:
            Execute("NOOP");
            break;
          case 52:
            // IDLE can wait indefinitely, so the timeout is 0 while it runs; the value read from
            // ay() is restored in finally.
            ce=ay();
            SetTimeout(0);
            cp=base.E;
            ProcessPendingEvents();
            try {
              Execute("IDLE");
            } finally {
              SetTimeout(ce);
              V(cp);
            }
            break;
          case 2:
            if (!IsConnected()) {
              LogLine(2, "Connecting to IMAP server.");
              capabilities = "";
              SetSelectedMailbox("", false);
              Bs();
              cq=false;
              mode = GetReconnectMode();
              // Mode 2, or mode 0 on port 143, reads the greeting first, sends Execute(""), and
              // then calls StartSslDefault. Modes 0 on other ports and 1 call StartSslDefault
              // before the greeting is read. cq records whether the greeting was already read.
              if (mode == 2 || (mode == 0 && GetRemotePort() == 143)) {
                ReadLiteral();
                cq=true;
                LogLine(1, ezq);
                Execute("");
                StartSslDefault();
              } else if (mode == 0 || mode == 1) {
                StartSslDefault();
              }
              if(!cq){
                ReadLiteral();
                LogLine(1, ezq);
              }
            }
            switch (ezu) {
              case 0:
                Execute("LOGIN", ResponseParser.l(userName, true), ResponseParser.l(password, false));
                break;
              case 1:
                Execute("AUTHENTICATE CRAM-MD5");
                // The server challenge is the text after the first space of the "+ ..." reply that
                // Execute left in ezq.
                cx = StringHelper2.Gb(ezq, ezq.IndexOf(" ", StringComparison.Ordinal) + 1);
                de = StringHelper2.aU(A(StringHelper2.aG(cx), userName, password));
                SendContinuation(de, true);
                break;
              case 2:
                Execute("AUTHENTICATE NTLM");
                SendContinuation(BuildNtlmResponse("NTLM", userName, password, GetRemoteHost(), ""), false, true); //send type 1 nonce
                // NTLM takes two rounds: the first message carries no challenge, and the second is
                // built from the text after the first space of the server's reply.
                SendContinuation(BuildNtlmResponse("NTLM", userName, password, GetRemoteHost(), StringHelper2.Gb(ezq, ezq.IndexOf(" ", StringComparison.Ordinal))), true, true); //send type 3 nonce
                break;
              case 3:
              case 4:
                Execute("AUTHENTICATE PLAIN");
                df = new NullDelimitedFormatter();
                df.SetMode(1);
                SendContinuation(df.Format(userName, password, authorizationIdentity), true, true);
                break;
              case 7:
                dh = new BearerFormatter();
                dh.SetMode(1);
                Execute("AUTHENTICATE XOAUTH2", dh.Format(userName, password, authorizationIdentity));
                // A "+ " reply to XOAUTH2 means the token was refused. Its detail, passed through
                // StringHelper2.p and aU, is kept; an empty line completes the exchange and the
                // error is thrown.
                if (ezq.StartsWith("+ ", StringComparison.Ordinal)) {
                  dk = StringHelper2.Gb(ezq, 2);
                  dk = dk.Trim();
                  dk = StringHelper2.aU(StringHelper2.p(dk));
                  SendContinuation("\r\n", false);
                  throw new PgpException(311, "IMAP protocol error.  Invalid SASL XOAUTH2 credentials. " + dk + ".");
                }
                break;
              case 5:
                dl = new DigestAuthenticator();
                dl.SetMode(1);
                dl.SetDigestUri("imap/" + GetServerHost());
                Execute("AUTHENTICATE DIGEST-MD5");
                dl.ParseChallenge(StringHelper2.Gb(ezq, ezq.IndexOf(" ", StringComparison.Ordinal) + 1));
                dm = dl.Format(userName, password, authorizationIdentity);
                // The DIGEST-MD5 response is sent without CRLFs, and the empty line that follows
                // must receive the tagged OK.
                SendContinuation(dm.Replace("\r\n", ""), false);
                SendContinuation("", true);
                break;
              case 6:
                Execute("AUTHENTICATE GSSAPI");
                @do=GetKerberosSpn();
                // Without a configured SPN, the default "IMAP4/<host>" is used.
                if(@do==null || @do.Length==0) { //Auto
                  @do="IMAP4/" + GetRemoteHost();
                }
                SendContinuation(BuildNtlmResponse("Kerberos", userName, password, @do, ""), false, true);
                SendContinuation(BuildAuthHeader(StringHelper2.Gb(ezq, ezq.IndexOf(" ", StringComparison.Ordinal) + 1), userName), true);
                break;
              default:
                break;
            }
            break;
          case 3:
            if (IsConnected()) {
              Execute("LOGOUT");
              LogLine(2, "Forcing disconnection from IMAP server.");
              SetConnectionState(false);
            }
            break;
          case 4:
            mailboxFlags = "";
            existsCount = recentCount = 0;
            uidValidity = "";
            Execute("SELECT", EncodeMailboxName(mailbox));
            // Execute throws on a non-OK reply, so the selection is recorded only after the server
            // accepted it.
            SetSelectedMailbox(mailbox, false);
            break;
          case 5:
            mailboxFlags = "";
            existsCount = recentCount = 0;
            Execute("EXAMINE", EncodeMailboxName(mailbox));
            SetSelectedMailbox(mailbox, true);
            break;
          case 6:
            Execute("CREATE", EncodeMailboxName(mailbox));
            break;
          case 7:
            Execute("DELETE", EncodeMailboxName(mailbox));
            break;
          case 8:
            Execute("RENAME", EncodeMailboxName(mailbox), EncodeMailboxName(newMailboxName));
            break;
          case 9:
            RequireSelectedMailbox();
            searchResponse = "";
            messages.Clear();
            dp="";
            dq=searchCriteria;
            // Sorting sends "SORT (<criteria>) <charset> <search>", where the charset defaults to
            // UTF-8 and an empty search becomes ALL. Gmail criteria are added only to a plain
            // SEARCH.
            if (sortCriteria.Length > 0) {
              ds=an();
              if(ds.Length==0) {
                ds = "UTF-8";
              }
              dp = "SORT ("+sortCriteria+") "+ds;
              if(dq.Length==0) {
                dq="ALL";
              }
            } else {
              dp = "SEARCH";
              dq=AppendGmailCriteria(dq);
            }
            if (uidMode || alwaysReturnUids) {
              dp="UID "+dp;
            }
            Execute(dp, dq);
            // Example: "* SEARCH 4 9" adds entries 4 and 9 with empty fields, or, when fetching,
            // sends one FETCH for 4 and one for 9 with fetchOption (without the UID addition of
            // GetFetchItems).
            if (skipFetchAfterSearch) { 
              envelopeSubject = bodyType = bodyEncoding = messageUid = envelopeInReplyTo = envelopeMessageId = messageFlags = envelopeFrom = envelopeSender = envelopeReplyTo = envelopeDate = internalDate = fetchedGmailMessageId = fetchedGmailThreadId = fetchedGmailLabels = "";
              SetBodyText("");
              messageSize = 0;
              headers.Clear();
              addresses.Clear();
              bm = new ResponseParser(StringHelper2.al(searchResponse));
              bm.X();
              bm.X();
              while ((bq = DecodeBytes(bm.X())).Length > 0) {
                messageUid=bq;
                AddMessageInfo(messageUid, "", "", "", "", 0, "", "", "");
              }
              messageUid="";
            } else {
              bm = new ResponseParser(StringHelper2.al(searchResponse));
              bm.X();
              bm.X();
              fetchMode = 29;
              dt = uidMode || alwaysReturnUids ? "UID FETCH" : "FETCH";
              while ((bq = DecodeBytes(bm.X())).Length > 0) {
                Execute(dt, bq, fetchOption);
              }
            }
            break;
          case 10:
            RequireSelectedMailbox();
            // The message is the folded headers, a blank line and the body text, and SendCommand
            // sends it as a literal with its byte length. Flags are parenthesized, and the date is
            // quoted when it lacks quotes.
            dx = (headers.Count>0 ? FormatHeaders(true) + "\r\n" : "") + GetBodyText();
            dy = null;
            if (messageFlags != null && messageFlags.Length > 0) {
              dy = Parenthesize(messageFlags);
            }
            if (appendDateTime != null && appendDateTime.Length > 0) {
              if (dy != null && dy.Length > 0) {
                dy += " ";
              } else {
                dy = "";
              }
              if(!appendDateTime.StartsWith("\"", StringComparison.Ordinal)){
                dy+="\"";
              }
              dy += appendDateTime;
              if(!appendDateTime.EndsWith("\"", StringComparison.Ordinal)){
                dy+="\"";
              }
            }
            Execute("APPEND", EncodeMailboxName(mailbox), dy, dx);
            break;
          case 11:
            RequireSelectedMailbox();
            RequireMessageSet();
            Execute(uidMode ? "UID COPY" : "COPY", messageSet, EncodeMailboxName(mailbox));
            break;
          case 26:
            RequireSelectedMailbox();
            RequireMessageSet();
            // Without MOVE the fallback is COPY followed by STORE +FLAGS (\Deleted); no EXPUNGE is
            // sent, so the originals remain until one is.
            if (useMove || HasCapability ("MOVE")) {
              Execute(uidMode ? "UID MOVE" : "MOVE", messageSet, EncodeMailboxName(mailbox));
            } else {
              Execute(uidMode ? "UID COPY" : "COPY", messageSet, EncodeMailboxName(mailbox));
              Execute(uidMode ? "UID STORE" : "STORE", messageSet, "+FLAGS (\\Deleted)");
            }
            break;
          case 27:
            RequireSelectedMailbox();
            RequireMessageSet();
            Execute(uidMode ? "UID STORE" : "STORE", messageSet, "+FLAGS (\\Deleted)");
            break;
          case 12:
            RequireSelectedMailbox();
            Execute("CHECK");
            break;
          case 13:
            RequireSelectedMailbox();
            Execute("EXPUNGE");
            break;
          case 14:
            RequireSelectedMailbox();
            Execute("CLOSE");
            break;
          case 15:
            folders.Clear();
            Execute("LIST \"\"", EncodeMailboxName(mailbox));
            break;
          case 16:
            folders.Clear();
            Execute("LSUB \"\"", EncodeMailboxName(mailbox));
            break;
          case 17:
            Execute("SUBSCRIBE", EncodeMailboxName(mailbox));
            break;
          case 18:
            Execute("UNSUBSCRIBE", EncodeMailboxName(mailbox));
            break;
          case 19:
            messages.Clear();
            ClearMessageInfo();
            RequireSelectedMailbox();
            RequireMessageSet();
            bx=GetFetchItems();
            Execute(uidMode ? "UID FETCH" : "FETCH", messageSet, bx);
            // A single-part message reports no part on the first fetch, so the fetch is repeated
            // in fetchMode 56 with RFC822.HEADER first in the item list, to make the header-based
            // part report possible.
            if (parts.Count == 0 && bx.Contains(" BODYSTRUCTURE")) {
              fetchMode = 56;
              if(bx.StartsWith("(", StringComparison.Ordinal)) {
                bx=StringHelper2.Gb(bx, 1);
              }
              bx="(RFC822.HEADER " + bx;
              Execute(uidMode ? "UID FETCH" : "FETCH", messageSet, bx);
            }
            break;
          case 20:
            RequireSelectedMailbox();
            RequireMessageSet();
            bx=peekMode ? "BODY.PEEK[HEADER]":"RFC822.HEADER";
            if(alwaysReturnUids) {
              bx="("+bx+" UID)";
            }
          Execute(uidMode ? "UID FETCH" : "FETCH", messageSet, bx);
          break;
          case 21:
            RequireSelectedMailbox();
            RequireMessageSet();
            // partStart is 1-based and partEnd inclusive: 1 and 100 give "BODY.PEEK[]<0.100>".
            // partEnd 0 with partStart 5 gives "<4.0>". A range always uses PEEK, whatever
            // peekMode says.
            if(partStart>0 || partEnd>0) {
              bx = "BODY.PEEK[]<"+(partStart==0?0:partStart-1)+"."+(partEnd>0?partEnd-partStart+1:0)+">";
            } else {
              if(fetchTextAndHeaders) {
                bx = peekMode? "BODY.PEEK[]" : "RFC822";
              } else {
                bx = peekMode ? "BODY.PEEK[TEXT]" : "RFC822.TEXT";
              }
            }
            if(alwaysReturnUids) {
              bx="("+bx+" UID)";
            }
            Execute(uidMode ? "UID FETCH" : "FETCH", messageSet, bx);
            break;
          case 50:
            RequireSelectedMailbox();
            // partEnd below partStart is rejected here, so a partStart above 0 with partEnd 0
            // fails for parts although action 21 accepts it.
            if(partId.Length==0 || partEnd<partStart) {
              throw new PgpException(315, "A valid PartId is required for this Action.");
            }
            bx="BODY" + (peekMode ? ".PEEK" : "") + "[" + partId + ".MIME]";
            Execute(uidMode ? "UID FETCH" : "FETCH", messageSet, bx);
            break;
          case 22:
            RequireSelectedMailbox();
            if(partId.Length==0 || partEnd<partStart) {
              throw new PgpException(315, "A valid PartId is required for this Action.");
            }
            bx="BODY" + (peekMode ? ".PEEK" : "") + "[" + partId + "]";
            if(partStart>0 || partEnd>0) {
              bx = bx + "<"+(partStart==0?0:partStart-1)+"."+(partEnd>0?partEnd-partStart+1:0)+">";
            }
            Execute(uidMode ? "UID FETCH" : "FETCH", messageSet, bx);
            break;
          case 23:
            RequireSelectedMailbox();
            RequireMessageSet();
            Execute(uidMode ? "UID STORE" : "STORE", messageSet, BuildStoreArgument(23));
            break;
          case 24:
            RequireSelectedMailbox();
            RequireMessageSet();
            Execute(uidMode ? "UID STORE" : "STORE", messageSet, BuildStoreArgument(24));
            break;
          case 25:
            RequireSelectedMailbox();
            RequireMessageSet();
            Execute(uidMode ? "UID STORE" : "STORE", messageSet, BuildStoreArgument(25));
            break;
          case 31:
            Execute("GETACL", EncodeMailboxName(mailbox));
            break;
          case 32:
            Execute("DELETEACL", EncodeMailboxName(mailbox), aclUser);
            break;
          case 33:
            Execute("SETACL", EncodeMailboxName(mailbox), aclUser + " " + aclRights);
            break;
          case 51:
            RequireSelectedMailbox();
            RequireMessageSet();
            mimeHeaders = "";
            // The part id comes from the DoAction argument, not from partId.
            bx="BODY"+(peekMode ? ".PEEK" : "")+"[" + ap + ".MIME]";
            Execute(uidMode ? "UID FETCH" : "FETCH", messageSet, bx);
            break;
          case 28:
            Execute(rawCommand);
            break;
          case 54:
            Execute("CAPABILITY");
            break;
          default:
            break;
        }
      } finally {
        // Runs however the action ended: currentAction returns to 0, pending events are processed
        // and fetchMode is cleared under the lock, and actions 21 and 22 also call m().
        eb=false;
        try {
          System.Threading.Monitor.Enter(ee=base.x, ref eb);
          currentAction = 0;
          ProcessPendingEvents();
          fetchMode = 0;
          if(base.Q != null) {
            if(base.Q.D() == 201) {
              try {
                ConnectCore(false, false);
              } catch (PgpException) {}
            }
            base.D();
          }
          switch (z) {
            case 21:
            case 22:
              m();
              break;
          }
        } finally {
          if(eb){
            System.Threading.Monitor.Exit(ee);
          }
        }
      }
    }

    /// <summary>
    /// Action 24 prefixes "+" and 25 "-", while 23 replaces. AddFlags("\\Seen") gives "+FLAGS
    /// (\\Seen)", and with the Gmail item set it gives "+X-GM-LABELS (Work)".
    /// </summary>
    private string BuildStoreArgument(int z) {
      string ap = "";
      string aq;
      if(z==24) {
        ap += "+";
      } else if(z==25) {
        ap += "-";
      }
      if(StoreItemName.Length==0) {
        ap = ap + "FLAGS " + Parenthesize(messageFlags);
      } else {
        ap = ap + StoreItemName + " " + Parenthesize(StoreItemValue);
      }
      aq=ap;
      return aq;
    }

    /// <summary>
    /// The name is first quoted through ResponseParser.l. When utf7MailboxNames is on, it then goes
    /// through codec.lu, and an IOException is wrapped in PgpException.
    /// </summary>
    private string EncodeMailboxName(string z) {
      z = ResponseParser.l(z, true);
      string aq;
      if (utf7MailboxNames) {
        try {
          z = codec.lu(z);
        } catch (IOException ap) {
          throw new PgpException(ap);
        }
      }
      aq = z;
      return aq;
    }

    private string DecodeMailboxName(string z) {
      string aq;
      if (utf7MailboxNames) {
        try {
          z = codec.lw(z);
        } catch (IOException ap) {
          throw new PgpException(ap);
        }
      }
      aq = z;
      return aq;
    }

    /// <summary>
    /// Runs only when sort criteria exist. It sends "(criteria) charset set", where the set is
    /// messageSet, else searchCriteria, else ALL. fetchMode 30 makes SendCommand turn the "* SORT"
    /// reply into a comma-separated messageSet, so later commands act on the sorted order.
    /// </summary>
    private void ApplySort() {
      string z, ap, aq;
      if (sortCriteria.Length > 0) {
        RequireSelectedMailbox();
        searchResponse = "";
        z = (GetSortCriteria().StartsWith("(", StringComparison.Ordinal) ? "" : "(") + sortCriteria + (GetSortCriteria().EndsWith(")", StringComparison.Ordinal) ? "" : ")");
        ap = an().Length > 0 ? an() : "UTF-8";
        aq = GetMessageSet().Length > 0 ? messageSet : searchCriteria.Length > 0 ? searchCriteria : "ALL";
        fetchMode = 30;
        string de = uidMode ? "UID SORT" : "SORT"; 
        Execute(de, z + " " + ap + " " + aq);
        fetchMode = 0;
      }
    }

    /// <summary>
    /// With z each header goes through Ascii.G with width 72; without it, each is written as "Name:
    /// value" on one line.
    /// </summary>
    internal string FormatHeaders(bool z) {
      string ap = "";
      for (int aq = 0; aq < headers.Count; aq++) {
        HeaderEntry be = (HeaderEntry)headers[aq];
        if (z) {
          ap = ap + Ascii.G(be.R() + ": ", be.p(), 72) + "\r\n";
        } else {
          ap = ap + be.R() + ": " + be.p() + "\r\n";
        }
      }
      return ap;
    }

    /// <summary>
    /// NIL and null become ""; decoding only happens when autoDecodeHeaders is on.
    /// </summary>
    private string DecodeHeaderValue(string z) {
      z = NilToEmpty(z);
      string ap;
      if (z.Length > 0) {
        if (autoDecodeHeaders) {
          ap = HeaderParser.p(Ascii.X(z));
        } else {
          ap = z;
        }
      } else {
        ap = "";
      }
      return ap;
    }

    public void SetContentBytes(byte[] z) {
      WriteContent(z, true);
    }

    /// <summary>
    /// ap clears the stored charset so GetBodyText uses its default path for these bytes.
    /// </summary>
    public void WriteContent(byte[] z, bool ap) {
      content.Y(z);
      if (ap) {
        contentCharset = "";
      }
    }

    public byte[] GetContentBytes() {
      byte[] z = content.b();
      return z;
    }

    public override void OnDataReceived(byte[] z, bool ap) {
      base.OnDataReceived(z, ap);
      bool[] aq;
      // Lines arriving while StartIdle's IDLE runs go to OnResponseLine. If the handler sets the
      // flag, DONE is sent without waiting here, because this runs inside the receive path;
      // otherwise reading continues.
      if (currentAction == 53 && ezq != null) {
        bool[] bm = {false};
        aq = bm;
        try {
          OnResponseLine(ezq, aq);
        } finally {
          ezq = null;
          if (aq[0]) {
            SendDone(false);
          } else {
            SetReadingEnabled(true);
          }
        }
      } else if (currentAction == 55 && ezq != null) {
        // After DONE, only the line carrying IDLE's tag ends the exchange. A non-OK result is
        // reported through djC instead of thrown, and other lines still reach OnResponseLine.
        if (ezq.StartsWith(idleTag + " ", StringComparison.Ordinal)) {
          LogLine(1, ezq);
          if (!ezq.StartsWith(idleTag + " OK ", StringComparison.Ordinal)) {
            djC(new PgpException(311, "IMAP protocol error. " + ezq + "."));
          }
          idleTag = "";
          currentAction = 0;
        } else {
          bool[] bm = {false};
          aq = bm;
          OnResponseLine(ezq, aq);
          SetReadingEnabled(true);
        }
        ezq = null;
      }
      if (((TransportBase)Transport).I() > 0) {
        ((TransportBase)Transport).l(((TransportBase)Transport).I()-z.Length);
        if (((TransportBase)Transport).I() == 0) {
          SetReadingEnabled(false);
        }
      }
    }

    public virtual void OnResponseLine(string z, bool[] ap) {
      if (eventSink != null) {
        eventSink.WriteDiagnosticFlags(z, ap);
      }
    }

    public override void OnPartReceived(string z, int ap, string aq, string be) {
      if (eventSink != null) {
        eventSink.WriteDiagnosticValue(z, ap, aq);
      }
    }

    public override void OnLiteralStart(int z) {
      if (eventSink != null) {
        eventSink.WriteDiagnosticCount(z);
      }
    }

    public override void OnLiteralEnd(int z) {
      if (eventSink != null) {
        eventSink.WriteDiagnosticEnd(z);
      }
    }

    public virtual void OnListEntry(string z, string ap) {
      if (eventSink != null) {
        eventSink.WriteDiagnosticPair(z, ap);
      }
    }

    private void AddHeader(string z, string ap, bool aq) {
      // A line with an empty name extends the last header. With headerLimit 2, a third new header
      // is dropped, but continuation lines of the second are still appended. OnListEntry fires
      // either way.
      if (z.Length == 0 && headers.Count > 0 && (headerLimit == -1 || headers.Count <= headerLimit)) {
        ((HeaderEntry)ListHelper.J(headers)).Y(ap, aq);
      }	else if (z.Length > 0 && (headerLimit == -1 || headers.Count < headerLimit)) { 
        HeaderEntry cp = new HeaderEntry(z, ap);
        headers.Add(cp);
      }
      OnListEntry(z, ap);
    }

    public override void LogLine(int z, string ap) {
      dje(0);
      if (eventSink != null) {
        eventSink.WriteDiagnosticCode(z, ap);
      }
    }

    public void OnAclFound(string z, string ap, string aq) {
      if (eventSink != null) {
        eventSink.WriteDiagnosticTriple(z, ap, aq);
      }
    }

    public virtual void AddFolder(string z, string ap, string aq) {
      FolderEntry be;
      // With mailboxLimit -1 every folder is stored, with 0 none, and otherwise up to the limit;
      // the sink sees every folder.
      if (mailboxLimit == -1 || (mailboxLimit > 0 && GetFolderCount() < mailboxLimit)) {
        be = new FolderEntry(z, ap, aq);
        folders.Add(be);
      }
      if (eventSink != null) {
        eventSink.WriteDiagnosticGroup(z, ap, aq);
      }
    }

    public virtual void AddMessageInfo(string z, string ap, string aq, string be, string bm, long bq, string bx, string ce, string cp) {
      // The Gmail fields are overwritten for every message, so after a search they hold the last
      // message's values.
      gmailMessageId = bx;
      gmailThreadId = ce;
      gmailMessageLabels = cp;
      if (messageInfoLimit == -1 || (messageInfoLimit > 0 && GetMessageCount() < messageInfoLimit)) {
        messages.Add(new MessageEntry(z, ap, aq, be, bm, bq, bx, ce, cp));
      }
      if (eventSink != null && !suppressEvents) {
        eventSink.WriteDiagnosticTimed(z, ap, aq, be, bm, bq);
      }
    }

    public virtual void ReportPart(string z, long ap, string aq, string be, string bm, string bq, string bx, string ce, string cp) {
      // Same limit rule as AddFolder; the event is skipped while suppressEvents is set.
      if (messagePartLimit == -1 || (messagePartLimit > 0 && GetPartCount() < messagePartLimit)) {
        parts.Add(new PartEntry(z, ap, aq, be, bm, bq, bx, ce, cp));
      }
      if (eventSink != null && !suppressEvents) {
        eventSink.WriteDiagnosticRecord(z, ap, aq, be, bm, bq, bx, ce, cp);
      }
    }

    public virtual void OnPartData(int z, int ap, string aq) {
      if (eventSink != null) {
        // The span text comes from base.f for the given index and the running position ap.
        eventSink.WriteDiagnosticSpan(z, ap, base.f[z].p(ap), aq);
      }
    }

    /// <summary>
    /// Bytes whose decoded text is NIL or empty become CryptoSettings.a; other bytes are returned
    /// unchanged.
    /// </summary>
    private byte[] NilToEmpty(byte[] z) {
      byte[] ap = NilToEmpty(DecodeBytes(z)).Equals("") ? CryptoSettings.a : z;
      return ap;
    }

    private string NilToEmpty(string z) {
      string ap = z == null || StringHelper2.GM(z, "NIL") ? "" : z;
      return ap;
    }

    /// <summary>
    /// The CAPABILITY reply is fetched once per connection, since connecting clears it. When idle,
    /// it goes through DoAction, which may connect first. When busy, the command runs inline with
    /// currentAction set to 54 for its duration, so SendCommand stores the reply line. A match
    /// needs the name as a whole word: "* CAPABILITY IMAP4rev1 IDLE" matches IDLE through the
    /// ending check.
    /// </summary>
    private bool HasCapability(string z) {
      int ap;
      bool aq;
      if (capabilities.Length == 0) {
        if (currentAction == 0) {
          DoAction(54);
        } else {
          ap = currentAction;
          currentAction = 54;
          try {
            Execute("CAPABILITY");
          } finally {
            currentAction = ap;
          }
        }
      }
      aq = capabilities.Contains(" " + z + " ") || capabilities.EndsWith(" " + z, StringComparison.Ordinal);
      return aq;
    }
    /// <summary>
    /// Labels are applied as a STORE of +X-GM-LABELS through AddFlags. Passing the current flags
    /// back leaves messageFlags as it was. The store item is cleared in finally, so later flag
    /// calls go back to FLAGS.
    /// </summary>
    public void AddGmailLabels(string z) {
      if(base.W(z) == 0) {
        throw new PgpException(630, "Labels should not be empty.");
      }
      gmailMessageLabels = z;
      StoreItemName = "X-GM-LABELS";
      StoreItemValue = gmailMessageLabels;
      try {
        AddFlags(GetMessageFlags());
      } finally {
        StoreItemName = "";
        StoreItemValue = "";
      }
    }

    public void ReplaceGmailLabels() {
      StoreItemName = "X-GM-LABELS";
      StoreItemValue = gmailMessageLabels;
      try {
        ReplaceFlags();
      } finally {
        StoreItemName = "";
        StoreItemValue = "";
      }
    }

    public void RemoveGmailLabels() {
      StoreItemName = "X-GM-LABELS";
      StoreItemValue = gmailMessageLabels;
      try {
        RemoveFlags();
      } finally {
        StoreItemName = "";
        StoreItemValue = "";
      }
    }

    /// <summary>
    /// A profile containing "gmail" adds X-GM-MSGID, X-GM-THRID and X-GM-LABELS to the fetch items;
    /// a value passing the Ha check restores the default items; any other value throws 202.
    /// </summary>
    public void SetProfile(string z) {
      profile = z;
      if (profile.Contains("gmail")) {
        fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE X-GM-MSGID X-GM-THRID X-GM-LABELS)";
      } else if (StringHelper2.Ha(profile)) {
        fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
      } else {
        throw new PgpException(202, "Invalid Profile value: " + z);
      }
    }

    /// <summary>
    /// Used only for plain SEARCH with a gmail profile, and adds a space before each term when
    /// needed. A raw query has backslashes and quotes escaped and CR and LF turned into spaces
    /// inside quotes. Search labels lose one outer pair of parentheses, so "(Work)" gives
    /// "X-GM-LABELS Work".
    /// </summary>
    private string AppendGmailCriteria(string z) {
      string ap, aq;
      if (profile.Contains("gmail")) {
        if (gmailSearchString.Length > 0) {
          z = z + (z.Length > 0 && !z.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-RAW \"" + gmailSearchString.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", " ").Replace("\n", " ") + "\"";
        }
        if (gmailSearchId.Length > 0) {
          z = z + (z.Length > 0 && !z.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-MSGID " + gmailSearchId;
        }
        if (gmailSearchThreadId.Length > 0) {
          z = z + (z.Length > 0 && !z.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-THRID " + gmailSearchThreadId;
        }
        ap = gmailSearchLabels;
        if (ap.StartsWith("(", StringComparison.Ordinal)) {
          ap = StringHelper2.Gb(ap, 1);
        }
        if (ap.EndsWith(")", StringComparison.Ordinal)) {
          ap = StringHelper2.Cg(ap, 0, ap.Length-1);
        }
        if (ap.Length > 0) {
          z = z + (z.Length > 0 && !z.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-LABELS " + ap;
        }
      }
      aq=z;
      return aq;
    }
  } 
}
