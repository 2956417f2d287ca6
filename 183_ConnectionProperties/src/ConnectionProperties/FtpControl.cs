/*
 * Implements an FTP and FTPS client on top of HttpClientBase, driving the control connection with
 * text commands and a DataChannel for transfers and listings. Almost every operation goes through
 * PerformAction, which takes a numeric action code, connects first when needed, sends the FTP
 * commands, waits on the data channel and then collects one error to raise. SendCommand,
 * ReadResponse and ProcessResponse form the reply loop, and the last reply line sits in est for
 * callers to inspect. Setters and HandleSetting hold the configuration, which Initialize and
 * ResetProperties return to defaults. Listing lines come back through ParseListingLine and
 * AddListEntry, and worker-thread events can be passed through transferMonitor to the master
 * thread.
 */
using System;
using System.IO;

namespace ConnectionProperties {

/// <summary>
/// Serves one control connection, and currentAction allows only one action at a time, apart from
/// abort requests.
/// </summary>
internal sealed class FtpControl : HttpClientBase {
  private bool gracefulSslShutdown = false;    // GracefullyShutDownSSL
  private bool clearDataChannel = false;    // ClearDataChannel
  private bool authWithSsl = false;      // AUTH SSL instead of AUTH TLS
  private bool useProtWhenImplicit = true;     // UseProtWhenImplicit
  private bool stopSslBeforeDisconnecting = false;    // StopSSLBeforeDisconnecting
  private bool disconnectWhenSslComplete = false;    // DisconnectDIWhenSSLComplete
  private bool reuseSslSession = true;   // ReuseSSLSessionInDI
  private bool reusePiSslSession = true;   // ReusePISSLSessionInDI
  /// <summary>
  /// Used verbatim as the command line by action 17; when empty, action 17 only reads a pending
  /// reply.
  /// </summary>
  private string quoteCommand = "";       // command sent by the quote action
  private DataChannel dataChannel = null;  // data connection
  /// <summary>
  /// Zero means idle. SetRemoteDirectory and PerformAction throw "Busy performing current action."
  /// while it is non-zero.
  /// </summary>
  private int currentAction = 0;      // action in progress
  /// <summary>
  /// 1 selects ASCII (TYPE A) and 2 selects binary (TYPE I), as actions 14 and 15 and the connect
  /// action show; any other value sends no TYPE command.
  /// </summary>
  internal int transferType = 0;      // transfer type
  /// <summary>
  /// Parsed with long.Parse at the start of every action; any value other than "0" or empty makes
  /// transfers send REST before RETR or STOR.
  /// </summary>
  private string startByte = "0";    // StartByte, in string
  /// <summary>
  /// Lines that start with any of these prefixes, compared case-insensitively, are dropped by
  /// ParseListingLine.
  /// </summary>
  private string[] ignoreEntries = new string[0];    // IgnoreEntries
  /// <summary>
  /// Three-digit reply codes that ProcessResponse will not throw for; the list is cleared at the
  /// end of every PerformAction, so it covers one action only.
  /// </summary>
  private string[] ignorableErrors = new string[0];     // IgnorableErrors
  private bool multilineBanner = false;    // MultilineBanner
  private bool passiveMode = false;    // PASV/EPSV data connection
  private string userName = "";      // Username
  private string proxyUser = "";       // FtpProxyUsername
  private string proxyPassword = "";         // FtpProxyPassword
  private int proxyType = 0;         // FtpProxyType
  private string password = "";      // Password
  private string account = "";     // Account
  private bool loggedIn = false;    // LoggedIn
  private string remoteDirectory = "";                    // Remote directory
  private string remoteFile = "";     // Remote File.
  private string renameTo = "";      // RenameTo
  private bool singleLineResponse = false;    // SingleLineCommandResponse
  /// <summary>
  /// Cleared by SendCommand and set by ReadResponse; when an action ends with it still false,
  /// PerformAction reads and discards the outstanding reply.
  /// </summary>
  private bool responseComplete = false;    // response fully read
  private bool overwrite = true;    // Overwrite
  private bool appendToLocalFile = false;    // AppendToLocalFile
  private bool useEpsv = false;    // Use Extended Passive (EPSV)
  private bool useEprt = false;    // Use Extended Active (EPRT)
  private bool blockConnectOnPasv = false;    // BlockConnectOnPASV
  private bool useRemoteHostForPassive = false;    // Use RemoteHostAddress For Passive
  private bool autoSelectDataIp = true;    // Auto Select Data IP
  private string activeModePortAddress = "";      // ActiveModePORTAddress
  /// <summary>
  /// -1 stores every entry, 0 stores none and N stores the first N; events fire for every entry
  /// either way.
  /// </summary>
  private int maxDirEntries = -1;       // MaxDirEntries
  private string fileTimeFormat = "M/d/yyyy hh:mm:ss tt"; // FileTimeFormat
  private string activeModeIp = "";      // ActiveModeIP
  private DirEntryFormat dirEntryFormat = null;    // DirEntryFormat
  private PatternReplacer dirEntryRegex = null;     // Regex of the DirEntryPattern.
  private string dirEntryPattern = "";      // DirEntryPattern
  /// <summary>
  /// The four column indices are regex group numbers set by SetDirEntryPattern; -1 leaves that
  /// property at its default in ParseListingLine.
  /// </summary>
  private int sizeColumn = -1;   // File Size Column index in DirEntryPattern.
  private int dateColumn = -1;   // File date Column index in DirEntryPattern.
  private int nameColumn = -1;   // Remote File Column index in DirEntryPattern.
  private int dirColumn = -1;   // File IsDirectory Column index in DirEntryPattern.
  private string dirMarker = "";      // IsDirectory value in DirEntryPattern
  /// <summary>
  /// Groups: 1 is the type character (d, l or -), 2 is the size, 3 is the date stamp and 4 is the
  /// rest of the line as the name.
  /// </summary>
  private PatternReplacer unixListingPattern = // UNIX
    new PatternReplacer("([dl\\-])(?:(?:[r\\-][w\\-][xst\\-])" // permissions
                 + "{3})\\s+\\d*\\s+(?:\\S+\\s+){0,2}\\S+" // GROUP, OWNER
                 + "\\s+(\\d+)\\s+((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])"
                 + "|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)"
                 + "|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s"    // STAMP
                 + "+(?:(?:\\d\\d\\d\\d\\w?)|"    // TIME
                 + "(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))\\s+(.*)",
                5);
  /// <summary>
  /// Groups: 1 is the date and time, 2 is either &lt;DIR&gt; or the size, and 3 is the name.
  /// </summary>
  private PatternReplacer dosListingPattern =
    new PatternReplacer("(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?" // DATE
                 + "\\s+\\d\\d:\\d\\d(?:AM|PM)?)" // TIME
                 + "\\s+(<DIR>|\\d+)" // DIR/SIZE
                 + "\\s+(.*)", // FILE NAME
                5);
  /// <summary>
  /// Groups: 1 is the file size, 2 is the date stamp and 3 is the name; the block count before them
  /// is matched but not captured.
  /// </summary>
  private PatternReplacer vmsListingPattern =
    new PatternReplacer("[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)"
                 + "\\s+[A]\\s+[^\\s]+\\s+"
                 + "\\d+\\s+" // BLOCK COUNT
                 + "(\\d+)\\s+" // FILE SIZE
                 + "([A-Z][a-z][a-z]\\s?\\d\\d\\s+" // STAMP DATE
                 + "\\d\\d:\\d\\d)\\s+" // STAMP TIME
                 + "(.*)", // FILE NAME
                5);
  private FtpEventSink eventSink = null; // event sink.
  private TransferMonitor transferMonitor = null;   // DataInterface event handler.
  private bool synchronizeEvents = true; // SynchronizeDIEvents
  /// <summary>
  /// Cleared at each listing and each directory change; AddListEntry appends to it.
  /// </summary>
  private ObjectList listEntries = new ObjectList();     // Directory listing entries
  private bool calculatePercentDone = true;   // CalculatePercentDone
  private bool preserveFileTime = false;   // PreserveFileTime
  private bool modeZ = false;   // mode z
  private int modeZLevel = 7;                 // mode z compression level
  private bool useMlsd = false;   // Use MLSD
  private bool useMlst = false;       // Use MLST
  private bool checkTotalEntry = true;        // suppress file called total
  /// <summary>
  /// Holds the inner lines of the last multi-line reply, each ending in CRLF; the MLST listing is
  /// read from it.
  /// </summary>
  private string multiLineText = "";    // lines of a multi-line response
  private string virtualHostName = "";     // virtual host domain name
  private bool applyFileMaskLocally = false;  // Apply File Mask Locally
  private int dataLocalPort = 0;   // Local port when in active mode

  /// <summary>
  /// Returned as text by the read-only RawDirListData setting.
  /// </summary>
  public byte[] rawDirListData = // Raw data of Directory Listing
    ConfigurableBase.EmptyBytes;

  /// <summary>
  /// SetListener is called again here so eventSink is bound before Initialize resets all state.
  /// </summary>
  public FtpControl(object listener, object owner)
    : base(listener, owner) {
    SetListener(listener);
    Initialize();
  }

  /// <summary>
  /// Only a listener that is an FtpEventSink receives FTP events; any other listener still reaches
  /// the base class.
  /// </summary>
  public override void SetListener(object listener) {
    if (listener is FtpEventSink) {
      eventSink = (FtpEventSink)listener; // event sink.
    }
    base.SetListener(listener);
  }

  /// <summary>
  /// Replaces any existing data channel after calling its Xk(true), then resets modes and
  /// properties. wX(21) passes the default port, the same call ParseUrl makes with a parsed port.
  /// The closing SetServerUrl("") makes ParseUrl return false at once, so no URL state is applied.
  /// Action 24 (Reconnect) runs this when BY() is false.
  /// </summary>
  private void Initialize()
  {
    transferMonitor = new TransferMonitor(this, SyncRoot);
    if (dataChannel != null) { dataChannel.Xk(true); dataChannel = null; }
    dataChannel = new DataChannel(this, SyncRoot);
    wX(21);
    wr(ConfigurableBase.CrLfBytes);
    qK(true);
    currentAction = 0;
    transferType = 0;
    passiveMode = false;
    overwrite = true;
    authWithSsl = false;
    useProtWhenImplicit = true;
    useEpsv = useEprt = false;
    blockConnectOnPasv = false;
    autoSelectDataIp = true;
    useRemoteHostForPassive = false;
    loggedIn = false;
    singleLineResponse = false;
    ResetProperties();
    SetServerUrl("");
  }
  /// <summary>
  /// Disposes the data channel before the base releases its own resources.
  /// </summary>
  public override void ReleaseResources(bool disposing) {
    if (dataChannel != null) dataChannel.Dispose();
    base.ReleaseResources(disposing);
  }

  /// <summary>
  /// Empty or null-like input returns "" without building a buffer; otherwise the text is loaded
  /// into ByteBuffer2 and decoded by its i() step.
  /// </summary>
  private string UriDecode(string text)
  {
    if (StringUtil.qR(text)) return "";
    ByteBuffer2 buffer = new ByteBuffer2();
    buffer.O(text); buffer.i();   // UriDecode
    return buffer.a();
  }

  private bool ParseUrl(string url)
  {
    bool implicitSsl = false, ipv6 = false;
    string user = "", pass = "", host = "";
    int port = 21;
    string directory = "", file = "", typeSpec = "";
    int pos = 0, bracketPos = 0;
    string credentials;
    string[] credentialParts;
    string hostPort, portText;

    try
    {
      url = url.Trim();
      if (url.StartsWith("ftp://", StringComparison.Ordinal)) { url = StringUtil.DB(url, "ftp://".Length); port = 21; }
      else if (url.StartsWith("ftps://", StringComparison.Ordinal)) { url = StringUtil.DB(url, "ftps://".Length); implicitSsl = true; port = 990; }
      else return false;

      // User:pass part
      if (url.Contains("@")) {
        // Everything before the first "@" is taken as credentials, and more than one ":" in it
        // rejects the URL.
        pos = url.IndexOf("@", StringComparison.Ordinal);
        credentials = StringUtil.wt(url, 0, pos);
        url = StringUtil.DB(url, pos+1).Trim();
        credentialParts = StringUtil.Dm(credentials, ":");
        if (credentialParts.Length != 2 && credentialParts.Length != 1) return false;
        user = credentialParts[0];
        pass = (credentialParts.Length > 1) ? credentialParts[1] : "";
      }

      // host:port part
      pos = url.IndexOf("/", StringComparison.Ordinal);
      // Without a "/", the whole remainder is host and port and the path stays empty.
      if (pos < 0) pos = url.Length;
      hostPort = StringUtil.wt(url, 0, pos);
      url = StringUtil.DB(url, pos);
      pos = hostPort.LastIndexOf(":", StringComparison.Ordinal);
      bracketPos = hostPort.LastIndexOf("]", StringComparison.Ordinal);
      // Comparing with the last "]" keeps the colons inside a bracketed IPv6 literal from being
      // read as a port separator; "[::1]" has its last colon before "]" and so keeps port 21.
      if (pos > 0 && pos > bracketPos) { // ":" has to exist and lie beyond "]"
        portText = StringUtil.DB(hostPort, pos + 1);
        hostPort = StringUtil.wt(hostPort, 0, pos);
        port = int.Parse(portText);
      }
      // Check for IPv6 RFC 2732
      hostPort = hostPort.Trim();
      if (hostPort.StartsWith("[", StringComparison.Ordinal) && hostPort.EndsWith("]", StringComparison.Ordinal)) {
        host = StringUtil.wt(hostPort, 1, hostPort.Length - 1);
        ipv6 = true;
      } else {
        host = hostPort;
      }

      // the rest: path and type
      if (url.Contains(";")) {
        // Only a ";type=" suffix is accepted; any other suffix after ";" rejects the URL. Text
        // after "+" is dropped and the rest is lower-cased, so ";type=I" selects binary.
        pos = url.LastIndexOf(";", StringComparison.Ordinal);
        typeSpec = StringUtil.DB(url, pos + 1).Trim();
        url = StringUtil.wt(url, 0, pos).Trim();
        if (typeSpec.StartsWith("type", StringComparison.Ordinal)) typeSpec = StringUtil.DB(typeSpec, 4).Trim(); else return false;
        if (typeSpec.StartsWith("=", StringComparison.Ordinal)) typeSpec = StringUtil.DB(typeSpec, 1).Trim(); else return false;
        pos = typeSpec.IndexOf("+", StringComparison.Ordinal);
        if (pos >= 0) typeSpec = StringUtil.wt(typeSpec, 0, pos);
        typeSpec = typeSpec.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      }

      // "/a.txt" gives directory "/" and file "a.txt", "/pub/a.txt" gives "/pub" and "a.txt", and
      // a path with no "/" leaves both empty.
      pos = url.LastIndexOf("/", StringComparison.Ordinal);
      if (pos == 0) { directory = "/"; file = StringUtil.DB(url, 1); }
      else if (pos > 0) { directory = StringUtil.wt(url, 0, pos); file = StringUtil.DB(url, pos + 1); }

    } catch (System.Exception) 
    {
      return false;
    }

    // These steps run outside the try block, so an exception from SetRemoteDirectory, such as the
    // busy error, reaches the caller of SetServerUrl.
    XE(ipv6);
    qv(implicitSsl); // Use implicit encryption
    // Empty user or password parts leave previously set credentials as they are.
    if (!StringUtil.qR(UriDecode(user))) SetUserName(UriDecode(user));
    if (!StringUtil.qR(UriDecode(pass))) SetPassword(UriDecode(pass));
    // The base receives only the decoded host, replacing the full URL that SetServerUrl passed to
    // it first.
    base.SetServerUrl(UriDecode(host));
    wX(port);
    SetRemoteDirectory(UriDecode(directory));
    SetRemoteFileName(UriDecode(file));
    // Only "i" changes the transfer type; "a", "d" or no type leave it as it is.
    if (typeSpec.Equals("i")) SetTransferType(2);

    return true;
  }
  /// <summary>
  /// The base first receives the raw value. When ParseUrl accepts it, that value is then replaced
  /// by the host alone.
  /// </summary>
  public override void SetServerUrl(string url) {
    base.SetServerUrl(url);
    ParseUrl(url);
  }


  /**
    Sets GracefullyShutDownSSL.
  */
  public void SetGracefulSslShutdown(bool value) {
    // Only true is forwarded to the configuration text; setting false changes the field and pushes
    // nothing.
    gracefulSslShutdown = value;
    if (value) ApplyConfigText("GracefullyShutDownSSL=true");
  }
  /**
    Gets the value of the GracefullyShutDownSSL.
  */
  public bool GetGracefulSslShutdown() {
    return gracefulSslShutdown;
  }
  /**
    Sets the ClearDataChannel property.
  */
  public void SetClearDataChannel(bool value) {
    clearDataChannel = value;
  }
  /**
    Gets the value of the ClearDataChannel property.
  */
  public bool GetClearDataChannel() {
    return clearDataChannel;
  }
  /**
    Sets whether AUTH SSL is sent instead of AUTH TLS.
  */
  public void SetAuthWithSsl(bool value) {
    authWithSsl = value;
  }
  /**
    Gets whether AUTH SSL is sent instead of AUTH TLS.
  */
  public bool GetAuthWithSsl() {
    return authWithSsl;
  }
  /**
    Gets the DisconnectDIWhenSSLComplete property.
  */
  public bool GetDisconnectWhenSslComplete() {
    return disconnectWhenSslComplete;
  }
  /**
    Sets the DisconnectDIWhenSSLComplete property.
  */
  public void SetDisconnectWhenSslComplete(bool value) {
    disconnectWhenSslComplete = value;
  }
  /**
    Gets the ReuseSSLSessionInDI property.
  */
  public bool GetReuseSslSession() {
    return reuseSslSession;
  }
  /**
    Sets the ReuseSSLSessionInDI property.
  */
  public void SetReuseSslSession(bool value) {
    reuseSslSession = value;
  }
  /**
    Gets the ReusePISSLSessionInDI property.
  */
  public bool GetReusePiSslSession() {
    return reusePiSslSession;
  }
  /**
    Sets the ReusePISSLSessionInDI property.
  */
  public void SetReusePiSslSession(bool value) {
    reusePiSslSession = value;
  }

  /**
    Connects to ftp server.
  */
  public override void Reconnect() {
    // Action 24 throws busy when BY() holds and otherwise runs Initialize, which resets all
    // properties.
    PerformAction(24);
  }

  /**
    Disconnects from server.
  */
  public override void Cancel() {
    // Goes through PerformAction(0), which only acts while an action is in progress.
    AbortTransfer();
  }

  /// <summary>
  /// Returns at once when BY() holds; otherwise it connects and runs StartSession for the greeting,
  /// security negotiation and login.
  /// </summary>
  public override void ConnectToServer() {
    if (BY()) return;
    NotifyLog(2, "Connecting to FTP server at " + Bm() + ":" + DT() + ".");
    eq(true);  // wait for connection to take effect.
    StartSession();
  }

  /// <summary>
  /// Each key returns its current value as text when the setting carries only a name, and otherwise
  /// stores the value and returns "". Keys not matched fall through to the base class. Boolean
  /// values formatted with "" + value read "True" or "False".
  /// </summary>
  protected internal override string HandleSetting(SettingEntry setting) {
    // ConnectDIFirst is accepted as a second name for the same flag.
    if (setting.MatchesKey("BlockConnectOnPASV") || setting.MatchesKey("ConnectDIFirst")) {
      if (setting.IsNameOnly()) return ""+GetBlockConnectOnPasv();
      SetBlockConnectOnPasv(setting.GetBool());

    } else if (setting.MatchesKey("MultilineBanner")) {
      if (setting.IsNameOnly()) return ""+multilineBanner;
      multilineBanner = setting.GetBool();

    } else if (setting.MatchesKey("FTPProxyType")) {
      if (setting.IsNameOnly()) return ""+proxyType;
      proxyType = setting.GetInteger();

    } else if (setting.MatchesKey("FTPProxyUser")) {
      if (setting.IsNameOnly()) return proxyUser;
      proxyUser = setting.GetValueAsString();

    } else if (setting.MatchesKey("FTPProxyPassword")) {
      if (setting.IsNameOnly()) return proxyPassword;
      proxyPassword = setting.GetValueAsString();

    } else if (setting.MatchesKey("PortRange")) {
      // The port range settings are held by the data channel, not by this class.
      if (setting.IsNameOnly()) return dataChannel.L()??"";
      dataChannel.v(setting.GetValueAsString());

    } else if (setting.MatchesKey("PortRangeLastPort")) {
      if (setting.IsNameOnly()) return ""+dataChannel.M();
      dataChannel.a(setting.GetInteger());

    } else if (setting.MatchesKey("UseRemoteHostAddressForPassive")) {
      if (setting.IsNameOnly()) return ""+useRemoteHostForPassive;
      useRemoteHostForPassive = setting.GetBool();

    } else if (setting.MatchesKey("ActiveModePORTAddress")) {
      if (setting.IsNameOnly()) return activeModePortAddress??"";
      activeModePortAddress = setting.GetValue();

    } else if (setting.MatchesKey("MaxDirEntries")) {
      if (setting.IsNameOnly()) return ""+maxDirEntries;
      maxDirEntries = setting.GetInteger();

    } else if (setting.MatchesKey("UseClearChannel")||setting.MatchesKey("UseClearCommandChannel")) {
      if (setting.IsNameOnly()) return ""+GetGracefulSslShutdown();
      SetGracefulSslShutdown(setting.GetBool());

    } else if (setting.MatchesKey("UseClearDataChannel")) {
      if (setting.IsNameOnly()) return ""+GetClearDataChannel();
      SetClearDataChannel(setting.GetBool());

    } else if (setting.MatchesKey("IgnorableErrors")) {
      if (setting.IsNameOnly()) return StringUtil.Dg(ignorableErrors, ",");
      // Split on commas, so "550,553" lets both codes end a response without an exception during
      // the next action.
      ignorableErrors = StringUtil.Dm(setting.GetValue(), ",");

    } else if (setting.MatchesKey("IgnoreDISSLHandshakeErrors")) {
      // Reading reports false, and a value given with the key is not stored.
      if (setting.IsNameOnly()) return ""+false;
     

    } else if (setting.MatchesKey("StopSSLBeforeDisconnecting")) {
      if (setting.IsNameOnly()) return ""+stopSslBeforeDisconnecting;
      stopSslBeforeDisconnecting = setting.GetBool();

    } else if (setting.MatchesKey("")) {
      if (setting.IsNameOnly()) return ""+GetAuthWithSsl();
      SetAuthWithSsl(setting.GetBool());

    } else if (setting.MatchesKey("DisconnectDIWhenSSLComplete")) {
      if (setting.IsNameOnly()) return ""+GetDisconnectWhenSslComplete();
      SetDisconnectWhenSslComplete(setting.GetBool());

    } else if (setting.MatchesKey("ReuseSSLSessionInDI")) {
      if (setting.IsNameOnly()) return ""+GetReuseSslSession();
      SetReuseSslSession(setting.GetBool());

    } else if (setting.MatchesKey("ReusePISSLSessionInDI")) {
      if (setting.IsNameOnly()) return ""+GetReusePiSslSession();
      SetReusePiSslSession(setting.GetBool());

    } else if (setting.MatchesKey("UseProtWhenImplicit")) {
      if (setting.IsNameOnly()) return ""+useProtWhenImplicit;
      useProtWhenImplicit = setting.GetBool();

    } else if (setting.MatchesKey("UseEPSV")) {
      if (setting.IsNameOnly()) return ""+useEpsv;
      useEpsv = setting.GetBool();

    } else if (setting.MatchesKey("UseEPRT")) {
      if (setting.IsNameOnly()) return ""+useEprt;
      useEprt = setting.GetBool();

    } else if (setting.MatchesKey("SingleLineCommandResponse")) {
      if (setting.IsNameOnly()) return ""+singleLineResponse;
      singleLineResponse = setting.GetBool();

    } else if (setting.MatchesKey("DirEntryFormat")) {
      if (setting.IsNameOnly()) return (dirEntryFormat != null) ? dirEntryFormat.y() : "";
      // A new DirEntryFormat is built from the value, and ParseListingLine tries it after any
      // DirEntryPattern regex.
      dirEntryFormat = new DirEntryFormat(setting.GetValue());

    } else if (setting.MatchesKey("DirEntryPattern")) {
      if (setting.IsNameOnly()) return GetDirEntryPattern();
      SetDirEntryPattern(setting.GetValue());

    } else if (setting.MatchesKey("IgnoreEntries")) {
      if (setting.IsNameOnly()) return StringUtil.Dg(ignoreEntries, ",");
      // IgnoreEntries uses StringUtil.P while IgnorableErrors uses StringUtil.Dm, so the two lists
      // may split differently.
      ignoreEntries = StringUtil.P(setting.GetValue(), ",",true,false);

    } else if (setting.MatchesKey("CheckTotalEntry")) {
      if (setting.IsNameOnly()) return checkTotalEntry?"True":"False";
      checkTotalEntry = setting.GetBool();

    } else if (setting.MatchesKey("SynchronizeDIEvents")) {
      if (setting.IsNameOnly()) return ""+synchronizeEvents;
      synchronizeEvents = setting.GetBool();

    } else if (setting.MatchesKey("CalculatePercentDone")) {
      if (setting.IsNameOnly()) return ""+GetCalculatePercentDone();
      SetCalculatePercentDone(setting.GetBool());

    } else if (setting.MatchesKey("PreserveFileTime")) {
      if (setting.IsNameOnly()) return ""+GetPreserveFileTime();
      SetPreserveFileTime(setting.GetBool());

    } else if (setting.MatchesKey("FileTimeFormat")) {
      if (setting.IsNameOnly()) return fileTimeFormat;
      fileTimeFormat = setting.GetValue();

    } else if (setting.MatchesKey("UseModeZ")) {
      if (setting.IsNameOnly()) return ""+GetModeZ();
      SetModeZ(setting.GetBool());

    } else if (setting.MatchesKey("ModeZCompressionLevel")) {
      if (setting.IsNameOnly()) return ""+GetModeZCompressionLevel();
      SetModeZCompressionLevel(setting.GetInteger());

    } else if (setting.MatchesKey("DILinger")) {
      if (setting.IsNameOnly()) return ""+dataChannel.DL();
      dataChannel.wm(setting.GetBool());

    } else if (setting.MatchesKey("DILingerTime")) {
      if (setting.IsNameOnly()) return ""+dataChannel.Dv();
      dataChannel.ws(setting.GetInteger());

    } else if (setting.MatchesKey("DIMaxLineLength")) {
      if (setting.IsNameOnly()) return ""+dataChannel.Db();
      dataChannel.wK(setting.GetInteger());

    } else if (setting.MatchesKey("RealTimeUpload")) {
      if (setting.IsNameOnly()) return ""+dataChannel.y();
      dataChannel.s(setting.GetBool());

    } else if (setting.MatchesKey("RealTimeUploadAgeLimit")) {
      if (setting.IsNameOnly()) return ""+dataChannel.Q();
      dataChannel.L(setting.GetInteger());

    } else if (setting.MatchesKey("MaxTransferRate")) {
      if (setting.IsNameOnly()) return ""+dataChannel.sU();
      dataChannel.wo(setting.GetLong());

    } else if (setting.MatchesKey("AppendToLocalFile")) {
      if (setting.IsNameOnly()) return appendToLocalFile?"True":"False";
      appendToLocalFile = setting.GetBool();

    } else if (setting.MatchesKey("UseMLSD")) {
      if (setting.IsNameOnly()) return useMlsd?"True":"False";
      useMlsd = setting.GetBool();

    } else if (setting.MatchesKey("UseMLST")) {
      if (setting.IsNameOnly()) return useMlst?"True":"False";
      useMlst = setting.GetBool();

    } else if (setting.MatchesKey("ActiveModeIP")) {
      if (setting.IsNameOnly()) return activeModeIp??"";
      activeModeIp = setting.GetValue();

    } else if (setting.MatchesKey("DILocalPort")) {
      if (setting.IsNameOnly()) return ""+dataLocalPort;
      dataLocalPort = setting.GetInteger();

    } else if (setting.MatchesKey("VirtualHostName")) {
      if (setting.IsNameOnly()) return virtualHostName;
      virtualHostName = setting.GetValue();

    } else if (setting.MatchesKey("AutoSelectDataIP")) {
      if (setting.IsNameOnly()) return autoSelectDataIp?"True":"False";
      autoSelectDataIp = setting.GetBool();

    } else if (setting.MatchesKey("RawDirListData") && setting.IsNameOnly()) {  // This prop is only retrievable.
      return StringUtil.ni(rawDirListData);

    } else if (setting.MatchesKey("ApplyFileMaskLocally")) {
      if (setting.IsNameOnly()) return applyFileMaskLocally?"True":"False";
      applyFileMaskLocally = setting.GetBool();

    } else {
      return base.HandleSetting(setting);
    }

    return "";
  }

  /// <summary>
  /// Case 13 of PerformAction uses esu before the local file, so clearing esu here makes the named
  /// local file the upload source.
  /// </summary>
  public override void ResetLocalFile(string fileName) {
    base.ResetLocalFile(fileName);
    if (V.Length != 0) esu = null;  // a local file replaces the upload stream
  }
  /**
    Gets whether percent done is calculated for upload/download.
  */
  public bool GetCalculatePercentDone() {
    return calculatePercentDone;
  }
  /**
    Sets the value of the CalculatePercentDone property.
  */
  public void SetCalculatePercentDone(bool value) {
    calculatePercentDone = value;
  }
  /**
    Gets whether the file time of transferred files is preserved.
    Downloads use MDTM to set the local file time, uploads use MFMT to set the remote file time.
  */
  public bool GetPreserveFileTime() {
    return preserveFileTime;
  }
  /**
    Sets whether the file time of transferred files is preserved.
  */
  public void SetPreserveFileTime(bool value) {
    preserveFileTime = value;
  }

  private bool GetBlockConnectOnPasv() { return blockConnectOnPasv; }
  private void SetBlockConnectOnPasv(bool value) { blockConnectOnPasv = value; }

  /// <summary>
  /// The data channel gets the size before the base, all under SyncRoot so a running transfer does
  /// not see half of the change.
  /// </summary>
  public override void SetBufferSize(int value) 
  {
    lock (SyncRoot)
    {
      if (dataChannel != null) dataChannel.XB(value);
      base.SetBufferSize(value);
    }
  }
  public override void SetTransferRate(int value) 
  {
    lock (SyncRoot)
    {
      base.SetTransferRate(value);
      dataChannel.er(value);
    }
  }
  public override void SetTransferSize(int value) 
  {
    lock (SyncRoot)
    {
      base.SetTransferSize(value);
      dataChannel.eC(value);
    }
  }

  /// <summary>
  /// Restores per-session defaults, including clearing the user name, password, account, local file
  /// name V, remote directory and file. All three listing patterns are rebuilt; the DirEntryPattern
  /// regex and DirEntryFormat are dropped.
  /// </summary>
  private void ResetProperties() {
    userName = password = account = V = remoteDirectory = remoteFile = "";
    calculatePercentDone = true;
    preserveFileTime = false;
    gracefulSslShutdown = false;  // GracefullyShutDownSSL
    clearDataChannel = false;  
    stopSslBeforeDisconnecting = false;  // StopSSLBeforeDisconnecting
    disconnectWhenSslComplete = false;  // DisconnectDIWhenSSLComplete
    reuseSslSession = true;
    reusePiSslSession = true; // ReusePISSLSessionInDI
    quoteCommand = "";
    startByte = "0";
    ignoreEntries=new String[]{};
    ignorableErrors=new String[]{};
    multilineBanner=false;
    proxyUser = ""; 
    proxyPassword = ""; 
    proxyType=0; // no ftp proxy user or password.
    renameTo = "";
    responseComplete = false;
    appendToLocalFile = false;  // AppendToLocalFile
    activeModePortAddress = "";  // ActiveModePORTAddress
    maxDirEntries = -1;  // MaxDirEntries
    fileTimeFormat = "M/d/yyyy hh:mm:ss tt";
    activeModeIp = "";  // ActiveModeIP
    dirEntryFormat = null;  // DirEntryFormat
    dirEntryRegex = null;  // Regex of the DirEntryPattern.
    dirEntryPattern = "";  // DirEntryPattern
    sizeColumn = -1;  // File Size Column index in DirEntryPattern.
    dateColumn = -1;  // File date Column index in DirEntryPattern.
    nameColumn = -1;  // Remote File Column index in DirEntryPattern.
    dirColumn = -1;  // File IsDirectory Column index in DirEntryPattern.
    dirMarker = "";  // IsDirectory value in DirEntryPattern

    unixListingPattern = // UNIX
      new PatternReplacer("([dl\\-])(?:(?:[r\\-][w\\-][xst\\-])" // permissions
                   + "{3})\\s+\\d*\\s+(?:\\S+\\s+){0,2}\\S+" // GROUP, OWNER
                   + "\\s+(\\d+)\\s+((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])"
                   + "|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)"
                   + "|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s"    // STAMP
                   + "+(?:(?:\\d\\d\\d\\d\\w?)|"    // TIME
                   + "(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))\\s+(.*)",
                  5);
    dosListingPattern =
      new PatternReplacer("(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?" // DATE
                   + "\\s+\\d\\d:\\d\\d(?:AM|PM)?)" // TIME
                   + "\\s+(<DIR>|\\d+)" // DIR/SIZE
                   + "\\s+(.*)", // FILE NAME
                  5);
    vmsListingPattern =
      new PatternReplacer("[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)"
                   + "\\s+[A]\\s+[^\\s]+\\s+"
                   + "\\d+\\s+" // BLOCK COUNT
                   + "(\\d+)\\s+" // FILE SIZE
                   + "([A-Z][a-z][a-z]\\s?\\d\\d\\s+" // STAMP DATE
                   + "\\d\\d:\\d\\d)\\s+" // STAMP TIME
                   + "(.*)", // FILE NAME
                  5);

    synchronizeEvents = true; // SynchronizeDIEvents
    listEntries = new ObjectList();
    modeZ = false;
    modeZLevel = 7;
    useMlsd = false;
    useMlst = false;
    checkTotalEntry = true;
    multiLineText = "";
    virtualHostName = "";
    dataLocalPort = 0;  // Local port when using Active mode
    applyFileMaskLocally = false;
  }

  public void SetOverwrite(bool value)
  {
    overwrite = value;
  }

  public string GetDirEntryPattern()
  {
    return dirEntryPattern;
  }

  /// <summary>
  /// Takes "name,size,date,dir[=marker]|regex": "3,1,2,0=d|(.)\\s+(\\d+)\\s+(\\S+)\\s+(.*)" maps
  /// name to group 3, size to 1, date to 2 and directory to group 0 compared with "d". A null or
  /// empty pattern only drops the regex, and the old column indices stay unused. Non-numeric
  /// columns or fewer than four fields throw to the caller.
  /// </summary>
  public void SetDirEntryPattern(string pattern)
  {
    int separator;
    string[] columns, dirSpec;
    if (pattern == null || pattern.Length == 0)
    {
      dirEntryRegex = null;
    }
    else
    {
      separator = pattern.IndexOf("|", StringComparison.Ordinal);
      columns = StringUtil.g(StringUtil.wt(pattern, 0, separator), ",", true);
      nameColumn = int.Parse(columns[0]);
      sizeColumn = int.Parse(columns[1]);
      dateColumn = int.Parse(columns[2]);
      dirSpec = StringUtil.g(columns[3], "=", true);
      dirColumn = int.Parse(dirSpec[0]);
      // A directory spec without "=" leaves the marker empty, so only an empty group value counts
      // as a directory.
      dirMarker = "";
      if (dirSpec.Length > 1) dirMarker = dirSpec[1];
      dirEntryRegex = new PatternReplacer(StringUtil.DB(pattern, separator + 1), 5);
    }
    dirEntryPattern = pattern;
  }

  private void SendCommand(string command) { SendCommand(command, null, false, true); }
  private void SendCommand(string command, string argument) { SendCommand(command, argument, false, true); }
  private void SendCommand(string command, string argument, bool acceptPreliminary) { SendCommand(command, argument, acceptPreliminary, true); }

  /// <summary>
  /// Builds "COMMAND argument", logs it, clears responseComplete and sends it with CRLF. When
  /// readResult is true the reply is read, and errors are thrown. A null or empty argument sends
  /// the bare command.
  /// </summary>
  private void SendCommand(string command, string argument, bool acceptPreliminary, bool readResult)
  {
    string line = command;
    string display;
    int i;
    if (argument != null && argument.Length > 0) { line += " " + argument; }
    // Display the message.
    display = line;
    // The logged PASS line shows one "*" per password character, so "PASS secret" is logged as
    // "PASS ******".
    if (command.Equals("PASS") && argument != null)
    {
      display = command + " ";
      for (i = 0; i < argument.Length; i++) display += "*";
    }
    NotifyLog(0, display);
    responseComplete = false;
    base.R(line + "\r\n");             // Send the command
    if (readResult) ReadResult(acceptPreliminary);                   // Read the result.
  }

  protected internal override string DecodeResponse(byte[] buffer, int offset, int count)
  {
    string text = base.Config.E(buffer, offset, count);
    return text;
  }

  /**
  Reads the response of a sent FTP command.

  @param acceptPreliminary a 1xx reply ends the response.
  */
  private void ReadResult(bool acceptPreliminary)
  {
    // Always throws on error replies; ReadResponse is called directly only where errors must be
    // collected instead.
    ReadResponse(acceptPreliminary, true);
  }

  /**
    Read response from FTP server.
    @param acceptPreliminary a 1xx reply ends the response.
    @param throwErrors whether an error reply is thrown at the end of the read loop.
  */
  private void ReadResponse(bool acceptPreliminary, bool throwErrors)
  {
    // Reads lines until one reply ends. A first line such as "230-Welcome" stores "230 " in code,
    // and later lines go into multiLineText until a line starting "230" with a space or nothing
    // after it. ProcessResponse then judges that final line. A 1xx reply that ends nothing
    // continues the loop, so the final reply of the same command is read too. A thrown error ends
    // the loop and is rethrown only after responseComplete is set.
    char[] code = new char[5];
    bool done = false;
    PgpException error = null;

    while (!done)
    {
      Bu();         // Read result from server.
      NotifyLog(1, est);
      // Empty lines are skipped without affecting the multi-line state.
      if (est.Length == 0) continue;

      if (code[0] == '\0')
      {
        if (est.Length > 3 && est[3] == '-')  // start of a multi-line response.
        {
          code[0] = est[0];
          code[1] = est[1];
          code[2] = est[2];
          code[3] = ' ';
          code[4] = '\0';

          multiLineText = "";
          continue;
        }
      }
      else
      {
        // Lines that do not end the multi-line response are collected.
        if (est.Length < 3 || code[0] != est[0] || code[1] != est[1] || code[2] != est[2] || (est.Length > 3 && est[3] != '\0' && code[3] != est[3]))
        {
          // The opening line of a multi-line reply is not stored, so multiLineText holds only the
          // inner lines.
          multiLineText += est + "\r\n";
          continue;
        }
        // Resetting the code lets the next reply start a new multi-line block.
        code[0] = '\0';
      }

      // Received line that indicates end of server response.
      try { 
        done = ProcessResponse(acceptPreliminary, throwErrors);
      } catch (PgpException e) { 
        error = e; 
        done = true;
      }

    }
  
    responseComplete = true;

    if (throwErrors && error != null) 
        throw error;
  }

  /// <summary>
  /// Judges the reply in est by its first digit. true means the reply is complete, and false means
  /// a preliminary reply must be followed by more lines. 2xx and 3xx are complete. 1xx is complete
  /// only when acceptPreliminary is set. 4xx and 5xx reset the data channel first and then throw
  /// code 141, unless the three-digit code is in ignorableErrors. Any other first character throws
  /// "Unexpected server response".
  /// </summary>
  public bool ProcessResponse(bool acceptPreliminary, bool throwErrors)
  {
    string code;
    switch (est[0])
    {
      case '1':
        dataChannel.g();

        if (acceptPreliminary) return true;
        break;
      case '2':
      case '3':
        return true;
      case '4':
      case '5':
        while (dataChannel.Dm())
        {
          dataChannel.Jh();
        }

        dataChannel.N(false, false);

        if (dataChannel.BY()==false)  // Data connection still not ready.
          dataChannel.F(0);

        code = StringUtil.wt(est, 0, 3);

        // Example: with IgnorableErrors "550", a reply "550 No such file" ends the response
        // quietly and the action goes on.
        if (StringUtil.Da(ignorableErrors, code)) throwErrors = false;

        if (throwErrors) throw new PgpException(141, "FTP protocol error: " + est);

        return true;
      default:
        // Unexpected server response.
        if (throwErrors) throw new PgpException(141, "Unexpected server response: " + est);
        return true;
    }
    return false;
  }

  /**
     Username used to log into the FTP server.
     @param name Username on the destination FTP server.
  */
  public void SetUserName(string name)
  {
    userName = name != null ? name : "";
  }

  /**
     Sets the Password used to log into the FTP server.
     @param value password on the destination FTP server.
  */
  public void SetPassword(string value)
  {
    password = value != null ? value : "";
  }

  public void SetAccount(string value)
  {
    account = value != null ? value : "";
  }

  /**
    Sets the remote directory; when connected, changes to it at once.
  */
  public void SetRemoteDirectory(string directory)
  {
    // The busy check comes first, so the stored directory cannot change under a running action.
    if (currentAction != 0)
      throw new PgpException(143, "Busy performing current action.");

    if (directory == null)
      directory = "";
    remoteDirectory = directory;

    // When BY() holds, action 16 sends CWD, or CDUP for "..", at once, and a failure throws here.
    // Otherwise the directory waits for the connect action.
    if (BY())
      PerformAction(16);
  }
  public void SetRemoteFileName(string fileName)
  {
    remoteFile = fileName != null ? fileName : "";
  }
  public void SetActiveMode(bool value)
  {
    passiveMode = value;
  }

  /// <summary>
  /// When BY() holds, actions 14 and 15 send TYPE and set transferType themselves; the assignment
  /// after them also covers the case where BY() is false, when the type is sent during connect.
  /// </summary>
  public void SetTransferType(int type)
  {
    if (BY())
    {
      if (type == 1)
        PerformAction(14);
      else if (type == 2)
        PerformAction(15);
    }
    transferType = type;
  }

  public void SetModeZ(bool value)
  {
    // Actions 20 and 21 send MODE Z or MODE S before the flag changes, so a rejected reply throws
    // and leaves modeZ unchanged.
    if (BY()) PerformAction(value ? 20 : 21);
    modeZ = value;
  }
  public bool GetModeZ()
  {
    return modeZ;
  }
  public void SetModeZCompressionLevel(int level)
  {
    // The level is stored before action 22 runs because that action reads modeZLevel to build OPTS
    // MODE Z LEVEL.
    modeZLevel = level;
    if (BY()) PerformAction(22);
  }
  public int GetModeZCompressionLevel()
  {
    return modeZLevel;
  }

  /// <summary>
  /// Only acts when a record file name is set. It derives the data port and inserts it with the
  /// current Unix milliseconds before the extension: "trace.log" with port 5001 becomes
  /// "trace_5001_&lt;millis&gt;.log", and a name without a dot after position 0 gets the suffix at
  /// the end. Unparsable addresses return without naming a file. A null or empty address keeps the
  /// given port, which the passive path relies on.
  /// </summary>
  private void SetDataRecordFile(int port, string address, bool extended)
  {
    string[] parts;
    int i, dot;
    if (GetRecordFileName().Length > 0)
    {
      if (!StringUtil.qR(address))
      {
        if (extended)
        {
          parts = StringUtil.P(address, "|",true, true);
          if (parts.Length < 4) {
              /* Invalid response by server. */
              return;
          }
          try 
          {
            port = int.Parse(parts[3]);
          } 
          catch (System.FormatException) 
          {
            return;
          }
        }
        else  // Not EPRT
        {
          parts = StringUtil.g(address, ",", true);
          if (parts.Length < 6) {
              /* Invalid response by server. */
              return;
          }
          try 
          {
            // PORT encodes the port as its last two numbers: "10,0,0,2,19,137" gives 19 * 256 +
            // 137 = 5001, starting from the port of 0 passed by the active path.
            for (i = 0; i < 2; i++)
            {
              port *= 256;
              port += int.Parse(parts[4 + i]);
            }
          } 
          catch (System.FormatException) 
          {
            return;
          }
        }
      }

      dot = GetRecordFileName().LastIndexOf(".", StringComparison.Ordinal);
      if (dot > 0)
        dataChannel.i(StringUtil.wt(GetRecordFileName(), 0, dot) + "_" + port + "_" + IoUtil.GetUnixMillis() + StringUtil.DB(GetRecordFileName(), dot));
      else
        dataChannel.i(GetRecordFileName() + "_" + port + "_" + IoUtil.GetUnixMillis());
    }
    
    return;
  }

  /**
    Opens the data connection before a transfer.
  */
  private void OpenDataConnection()
  {
    // Prepares the data channel and announces it to the server; it must run after the data
    // channel's F mode is set and before the transfer command, since PASV or PORT precedes RETR,
    // STOR, LIST and the like. It first loops until dataChannel.Dy() holds, 20 ms per wait, within
    // the deadline. Any exception resets the data channel mode to 0 and is rethrown wrapped in
    // PgpException.
    dataChannel.wn("");  // DataConnectionIP
    dataChannel.N(false, false);
    while (!dataChannel.Dy())
    {
      WaitUntilDeadline();
      dataChannel.Xz(20);
    }

    dataChannel.JG();

    // With Gv() of 3 or ClearDataChannel set, data moves in mode 3 without copying SSL settings;
    // otherwise every security setting of the control connection is copied to the data channel.
    if (Gv() == 3 || clearDataChannel)  // clear data channel
      dataChannel.qT(3);
    else
    {
      dataChannel.qT(2);
      dataChannel.rF(WK());
      dataChannel.Yw(Wc());
      dataChannel.YK(DG());
      dataChannel.ef(Wv());
      dataChannel.rv(WL());
      dataChannel.rE(WQ());
      dataChannel.qE(this);
      dataChannel.XX("SSLSecurityFlags=" + ApplyConfigText("SSLSecurityFlags"));
      dataChannel.XX("SSLAlgorithmList=" + ApplyConfigText("SSLAlgorithmList"));
      dataChannel.E(GetConfig());
      dataChannel.F(base.Q());
      dataChannel.XK(base.GetCharsetMode());
      dataChannel.Xs(GetSyncRoot());
      dataChannel.XP(GU());
      dataChannel.K(((BaseClient)this).s());
      dataChannel.Xv(GT());
      dataChannel.qw(GE());
    }

    dataChannel.rw(true);  
    dataChannel.P(base.T());

    bool extendedPassive = useEpsv, extendedActive = useEprt;
    // When Gs() holds, EPSV and EPRT are forced whatever UseEPSV and UseEPRT say, because PASV and
    // PORT carry only four-part addresses.
    if (Gs())
    {
      extendedPassive = extendedActive = true;
      dataChannel.XE(true);
    }
    if (!StringUtil.qR(epz)) dataChannel.eG(JV());
    dataChannel.R(modeZ, modeZLevel);
    dataChannel.et(dataLocalPort);
    dataChannel.XB(GetTimeout());

    try
    {
      if (passiveMode)
      {
        if (extendedPassive)
          SendCommand("EPSV");
        else
          SendCommand("PASV");
        // Only a 22x reply is parsed; other non-error replies are reported through NotifyError and
        // the method returns without opening the data connection.
        if (est[0] == '2' && est[1] == '2')
        {
          if (base.Prefix != null) 
          {
              try
              {
                dataChannel.YT((ProxyState)base.Prefix.Clone());
              }
              catch(System.Exception) { }
          }
          else
            dataChannel.YT(null);
          int start = est.IndexOf("(", StringComparison.Ordinal) + 1;
          int end = est.IndexOf(")", start, StringComparison.Ordinal);
          if (!extendedPassive)
          {
            // A PASV reply without parentheses is read from its fifth character, and both ends are
            // trimmed to digits: "227 =192,168,1,5,19,137." yields "192,168,1,5,19,137".
            if (start == 0) start = 4;
            if (end == -1) end = est.Length;
            while (start < est.Length && !char.IsDigit(est[start])) start++;
            while (end > start && !char.IsDigit(est[end - 1])) end--;
          }
          string reply = StringUtil.wt(est, start, end);
          int port = 0;
          string address = "";
          if (extendedPassive)
          {
            string[] parts = StringUtil.P(reply, "|", true, true);
            if (parts.Length < 4)
            {
              string message = "FTP protocol error: invalid server response to EPSV command.";
              throw new PgpException(141, message);
            }
            // When the second field of the EPSV reply is empty, the address falls back to Bm(),
            // the same value SelectDataAddress receives as the control address.
            if (parts[1].Length > 0)
            {
              address = parts[2];
            }
            else
            {
              address = Bm();
            }
            try { 
              port = int.Parse(parts[3]); 
            } catch (System.FormatException e) {
              string message = "FTP protocol error: cannot parse port (" + PgpException.c(e) + ").";
              throw new PgpException(141, message);
            }
          }
          else
          {
            string[] parts = StringUtil.g(reply, ",", true);
            if (parts.Length < 6)
            {
              string message = "FTP protocol error: invalid server response to PASV command.";
              throw new PgpException(141, message);
            }
            try 
            {
              for (int i = 0; i < 2; i++)
              {
                port *= 256;
                port += int.Parse(parts[4 + i]);
              }
            } 
            catch (System.FormatException e) 
            {
              string message = "FTP protocol error: cannot parse port (" + PgpException.c(e) + ").";
              throw new PgpException(141, message);
            }

            // AutoSelectDataIP puts the reply address through SelectDataAddress, which gives
            // private addresses the control address instead.
            if (autoSelectDataIp) address = SelectDataAddress(Bm(), StringUtil.K(".", parts, 0, 4));
            else if (useRemoteHostForPassive) address = Bm();
            else address = StringUtil.K(".", parts, 0, 4);
          }

          // Only while dataChannel.Gc() holds and PI session reuse is on, when the data address
          // equals DH() but Bm() does not, the data channel is given Bm() through wn, replacing
          // the empty value set at the start.
          if (dataChannel.Gc() && GetReusePiSslSession() && address.Equals(DH()) && !Bm().Equals(DH()))
          {
            dataChannel.wn(Bm());
          }

          dataChannel.eI(address);
          dataChannel.wX(port);
          SetDataRecordFile(port, null, false);
          // When opening fails with PgpException, the interface set through eG is cleared and
          // opening is tried once more; a second failure propagates.
          try { dataChannel.O(); } 
          catch (PgpException e) {
            NotifyError(e.w(), "Could not open a connection bound to a specific interface, trying INADDR_ANY.");

            dataChannel.eG("");
            dataChannel.O();
          }

          if (blockConnectOnPasv)
          {
            // With BlockConnectOnPASV the method does not return until dataChannel.BY() holds, so
            // the data connection exists before the transfer command is sent.
            while (!dataChannel.BY())   // wait for the data connection
            {
              WaitUntilDeadline();
            }
          }
        }
        else
        {
          NotifyError(141, "Unexpected server reply.");
        }
      }
      else  // ACTIVE mode
      {
        dataChannel.VI(true);
        // A non-empty ActiveModePORTAddress is sent verbatim, and the port and address are not
        // computed.
        string argument = activeModePortAddress;  // ActiveModePORTAddress
        if (argument == null || argument.Length == 0) 
        {
          int port = dataChannel.Jz();
          string address = StringUtil.qR(activeModeIp) ? dataChannel.JV() : activeModeIp;  // ActiveModeIP
          if (extendedActive) 
          {
            int family = 1;
            if (Gs()) {
              // the address must not include the interface
              family = 2;
              // EPRT family 2 takes the address without its zone suffix, so "fe80::1%eth0" is sent
              // as "fe80::1".
              int zone = address.IndexOf("%", StringComparison.Ordinal);
              if (zone > -1) address = StringUtil.wt(address, 0, zone);
            }
            argument = "|" + family + "|" + address + "|" + port + "|";
          }
          else 
          {
            string[] octets = StringUtil.g(address, ".", true);
            argument = StringUtil.DD(",", octets) + "," + (port / 256) + "," + (port % 256);
          }
        }
        SetDataRecordFile(0, argument, extendedActive);

        if (extendedActive) SendCommand("EPRT", argument);
        else SendCommand("PORT", argument);
      }
    }
    catch(Exception e) {
      dataChannel.F(0);
      throw new PgpException(e);
    }
  }

  /// <summary>
  /// The finally block runs even when the base throws, so on the master thread transferMonitor.g()
  /// is called whenever transferMonitor.D() is still false.
  /// </summary>
  internal override void EndAction(int milliseconds)
  {
    try 
    { 
      base.EndAction(milliseconds); 
    }
    finally
    {
      if (object.ReferenceEquals(SystemUtil.GetCurrentThread(), MasterThread) && !transferMonitor.D())
        transferMonitor.g();
    }
  }

  /// <summary>
  /// Wakes waiting threads and then holds the calling worker thread in 20 ms waits until
  /// transferMonitor.D() holds. This keeps an event handed to transferMonitor and the worker in
  /// step.
  /// </summary>
  private void WaitForEventDelivery()
  {
    lock (SyncRoot)
    {
      SystemUtil.PulseAll(SyncRoot);
      while (!transferMonitor.D())
      {
        SystemUtil.WaitMonitor(SyncRoot, 20);
      }
      SystemUtil.PulseAll(SyncRoot);
    }
  }

  /**
    If the reply address is a private IP address (see RFC1918), returns the control address,
    otherwise returns the reply address.
    */
  private string SelectDataAddress(string controlAddress, string replyAddress)
  {
    if (controlAddress.Equals(replyAddress))
      return controlAddress;

    string[] octets = StringUtil.g(replyAddress, ".", true);
    int first = StringUtil.Gw(octets[0]);
    int second = StringUtil.Gw(octets[1]);
    if (first != 10 && (first != 172 || second <= 15 || second >= 32) && !(first == 192 && second == 168))
      return replyAddress;
    else
      return controlAddress;  // in RFC 1918
  }

  internal override void MarkReady()
  {
    esa = 3;
  }

  /**
    Reads the greeting, negotiates the security and logs in where needed.
  */
  private void StartSession()
  {
    // Gv() picks the negotiation. 0 on port 21 goes through the explicit AUTH path, 0 on other
    // ports and 1 call WE() before reading the greeting, and 3 only reads the greeting. In the
    // explicit path the greeting must be read before AUTH, and PBSZ/PROT P follow login. With AUTH
    // SSL, login is left to the connect action, which checks loggedIn.
    Bh();
    bool greetingRead = false;
    bool hostSent = false;

    switch (Gv())
    {
      case 0:
        if (DT() == 21) goto case 2;
        WE();
        break;
      case 1:
        WE();
        break;
      case 2:
        ReadResult(false);  // read the connect message
        greetingRead = true;

        // AUTH TLS|SSL must be sent before user name
        SendCommand("AUTH", authWithSsl ? "SSL" : "TLS");
        WE();

        if (!authWithSsl)
        {
          if (!StringUtil.qR(virtualHostName)) // Not empty virtual host name string
          {
            SendCommand("HOST", virtualHostName);
            hostSent = true;
          }
          Login();
          if (!clearDataChannel)  // Encrypted Data
          {
            SendCommand("PBSZ 0");
            SendCommand("PROT P");
          }
        }
        break;
      case 3:
        break;
    }

    if (!greetingRead) ReadResult(false);

    // HOST is sent after the greeting unless the TLS path already sent it before login, so it goes
    // out at most once.
    if (!(hostSent || StringUtil.qR(virtualHostName)))
        SendCommand("HOST", virtualHostName);
  }

  /// <summary>
  /// Sends USER without reading its reply, then reads lines itself; with MultilineBanner, lines not
  /// starting with a digit are skipped. A late "220-" banner causes a second USER with the proxy
  /// user, or with the part before "@" ("user@host" gives "user"). PASS follows when a password is
  /// set or the reply is 331. Proxy type 1 adds a second USER/PASS pair, and ACCT is sent when an
  /// account is set.
  /// </summary>
  private void Login()
  {
    if (userName.Length > 0)
    {
      SendCommand("USER", userName, false, false);
      do
      {
        Bu();
        eh(false);
        NotifyLog(1, est);
      } while (est.Length == 0 || (multilineBanner && !char.IsDigit(est[0])));

      if (est.StartsWith("220-", StringComparison.Ordinal))  // banner received
      {
        string user = proxyUser;
        if (user.Length == 0)
        {
          int at = userName.IndexOf("@", StringComparison.Ordinal);
          if (at > -1)
          {
            user = StringUtil.wt(userName, 0, at);
          }
          else
          {
            user = userName;
          }
        }
        SendCommand("USER", user, false, true);
      }
      else if (est[3] == '-')
      {
        ReadResult(false);
      }
      else
      {
        // The reply was read here rather than through ReadResponse, so responseComplete is set by
        // hand before ProcessResponse throws on any 4xx or 5xx reply.
        responseComplete = true;
        ProcessResponse(true, true);
      }
    }
    if (password.Length > 0 || est.StartsWith("331", StringComparison.Ordinal))
    {
      SendCommand("PASS", password);
    }
    if (proxyType == 1 && proxyUser.Length > 0)
    {
      SendCommand("USER", proxyUser);
      if (proxyPassword.Length > 0)
      {
        SendCommand("PASS", proxyPassword);
      }
    }
    if (account.Length > 0)
    {
      SendCommand("ACCT", account);
    }

    loggedIn = true;  // Logged IN.
  }

  /// <summary>
  /// Connecting does nothing when BY() already holds. Disconnecting closes through the base and
  /// then resets the data channel.
  /// </summary>
  public override void SetConnectionState(bool connect)
  {
    if (connect)
    { //Connect
      if (!BY())
      {
        NotifyLog(2, "Connecting to FTP server at " + Bm() + ":" + DT() + ".");
        eq(true);  // wait for connection to take effect.
        StartSession();
      }
    }
    else
    {  //Disconnect 
      base.SetConnectionState(connect);
      dataChannel.N(false, false);
    }
  }

  /// <summary>
  /// Action 0 is honored only while another action runs, and then it resets the transfer without
  /// sending ABOR.
  /// </summary>
  internal override void AbortTransfer()
  {
    PerformAction(0);
  }

  /// <summary>
  /// Runs one numbered action and returns only when it is finished. While another action runs, only
  /// 0 (reset) and 1 (ABOR) are accepted. Other actions connect first through action 2, unless they
  /// are 2 or 3. Errors from the action, the data channel wait and the final reply are gathered,
  /// the first one is kept and raised at the end by ThrowPendingErrors. currentAction always
  /// returns to 0 in the finally block.
  /// </summary>
  private void PerformAction(int action)
  {
    lock (SyncRoot)
    {
      if (currentAction != 0) 
      {
        // Any other request made while busy throws code 143 at once.
        if (action != 1 && action != 0)
          throw new PgpException(143, "Busy performing current action.");

        bool abortRequested = (action == 1);
        bool abortSent = false;
        if (action == 1)  // request to abort
        {
          try
          {
            // TELNET interrupt process, TELNET data mark
            byte[] interrupt = { 255, 244, 255, 242 };
            // The TELNET bytes go out on the command connection before ABOR, so the server can
            // interrupt the running transfer.
            this.wd(true);
            ww(interrupt);

            // Send "ABOR" command without reading result from command channel.
            SendCommand("ABOR", null, false, false);
            // ABOR is sent without reading its reply, because the running action may still be
            // reading replies on the same connection.
            abortSent = true;
          }
          catch (PgpException e)
          {
            NotifyError(141, "Failed to send ABOR command: " + PgpException.c(e));
            // When the ABOR bytes cannot be sent, the request becomes a plain reset through action
            // 0.
            action = 0;
          }
        }
        if (action == 0)
        {
          base.AbortTransfer();
          dataChannel.N(false, false);
        }
        if (abortRequested)
        {
          SystemUtil.PulseAll(SyncRoot);
          // The wait for the running action to end is limited to TimeoutMs * TickScale, or 10000
          // when TimeoutMs is not positive, after which code 201 "Timeout." is thrown.
          DateFormatter deadline = new DateFormatter().N((TimeoutMs > 0) ? TimeoutMs * TickScale : 10000);
          while (currentAction != 0)
          {
            if (deadline.P(DateFormatter.g()) < 0)
            {
              throw new PgpException(201, "Timeout.");
            }

            SystemUtil.WaitMonitor(SyncRoot, 20);
          }
        }
        if (abortSent) ReadResult(false);  // Receive response from ABOR

        return;
      }

      // With nothing running, reset and abort requests have nothing to act on.
      if (action == 0 || action == 1)
        return;
      else if (action == 24)
      {
        // Reinitializing while BY() holds throws busy, because Initialize replaces the data
        // channel and resets all properties.
        if (BY()) throw new PgpException(143, "Busy performing current action.");
        Initialize();
        return;
      }

      // From here on, an idle request goes ahead.
      ResetState();
    }

    if (!BY())
    {
      switch(action)
      {
        case 2:
        case 3:
          break;
        default:
          // The nested connect sets currentAction back to 0 on exit, so the requested action is
          // stored only afterward.
          PerformAction(2); // Automatically connect
          break;
      }
    }

    currentAction = action;

    BodyStream uploadStream = null;
    BodyStream downloadStream = null;
    FilePath localFile = null;
    if (V.Length > 0) { localFile = new FilePath(V); }

    // Streams supplied by the caller are disposed only if eqq says so; streams opened here for the
    // local file set disposeStreams to true.
    bool disposeStreams = eqq;

    long startPosition = 0;
    string message;
    try
    {
      if (startByte != null && startByte.Length > 0)
      {
        // A StartByte such as "abc" fails with code 202 before any command is sent.
        startPosition = long.Parse(startByte);
      }
    }
    catch (System.FormatException e)
    {
      message = "Invalid StartByte: " + PgpException.c(e);
      throw new PgpException(202, message);
    }
    dataChannel.y(startPosition);

    PgpException error = null;

    try
    {
      lock (SyncRoot)
      {
      switch (action)
      {
        case 2: // connect
          loggedIn = false;
          SetConnectionState(true);

          // StartSession logs in for the explicit TLS path; every other path still needs Login
          // here.
          if (loggedIn == false) Login();

          if (clearDataChannel)
          {
            SendCommand("PBSZ 0");
            SendCommand("PROT C");
          }
          else
          {
            // StartSession sends PROT P only in the explicit path, so implicit connections (Gv()
            // of 1, or 0 on a port other than 21) send it here when UseProtWhenImplicit is set.
            if (useProtWhenImplicit && (Gv() == 1 || (Gv() == 0 && DT() != 21)))
            {
              SendCommand("PBSZ 0");
              SendCommand("PROT P");
            }
          }

          if (gracefulSslShutdown)
          {
            // After CCC, WT() is called so that later commands go out in clear text, as the
            // GracefullyShutDownSSL setting intends.
            SendCommand("CCC");
            WT();
          }

          if (transferType == 1)
          {
            SendCommand("TYPE", "A");
          }
          else if (transferType == 2)
          {
            SendCommand("TYPE", "I");
          }
          if (modeZ)
          {
            SendCommand("MODE", "Z");
            SendCommand("OPTS MODE Z LEVEL", "" + modeZLevel);
          }

          // The jump sends CWD for a preset remote directory as part of connecting, so a failed
          // CWD also fails the connect.
          if (remoteDirectory.Length != 0) goto case 16; // If remote directory specified, change the remote directory
          break;
        case 16:
          if (remoteDirectory.Equals("..")) 
              SendCommand("CDUP");
          else
            SendCommand("CWD", remoteDirectory);
          listEntries.Clear();
          break;
        case 3:
          if (BY())
          {
            try
            {
              SendCommand("QUIT");
            }
            catch (PgpException e)
            {
              if (e.w() == 301)
                NotifyLog(2, "Forcing disconnection from FTP server.");
              SetError(e);
            }
            finally
            {
              if (stopSslBeforeDisconnecting && ery == 3)
                WT();
              SetConnectionState(false);
            }
          }
          break;
        case 4: // download
          // An existing local file is kept only when both Overwrite and AppendToLocalFile are
          // false; appending is allowed to write into it.
          if (!overwrite && localFile != null && localFile.L() && !appendToLocalFile)
            throw new PgpException(148, "LocalFile already exists and Overwrite is False.");

          if (remoteFile == null || remoteFile.Length == 0)
            throw new PgpException(146, "Please specify a remote file for download.");

          if (localFile != null)
          {
            if (startPosition > 0 && !localFile.L())
              throw new PgpException(145, "Local file does not exist and StartByte > 0");
            // Resuming or appending needs the local file to exist, because the sink opens it in
            // append mode in both cases.
            if (appendToLocalFile && !localFile.L())
              throw new PgpException(145, "Local file does not exist and AppendToLocalFile=True");
            downloadStream = (BodyStream)(Stream)new global::StreamWrapper(new FileOutputSink(localFile, startPosition > 0 || appendToLocalFile));
            disposeStreams = true;
          }
          else
          {
            downloadStream = esw;
          }

          eta[1].h = 0;  // sets the total file size.
          if (calculatePercentDone)
          {
            try
            {
              SendCommand("SIZE", remoteFile);
              // A reply such as "213 1048576" sets the total size to 1048576 for percent-done. A
              // server that rejects SIZE leaves it at 0.
              eta[1].h = long.Parse(StringUtil.DB(est, 4));
            }
            catch (PgpException)  // SIZE command not supported. Okay.
            {
            }
          }
          // The data channel mode must be set before OpenDataConnection: 3 streams into
          // downloadStream and 1 is used when no stream exists.
          dataChannel.F(downloadStream != null ? 3 : 1);
          OpenDataConnection();
          dataChannel.R(downloadStream);
          // REST comes directly before RETR, as the FTP restart procedure requires.
          if (startByte.Length > 0 && !startByte.Equals("0"))
          {
            SendCommand("REST", startByte);
          }
          SendCommand("RETR", remoteFile);

          // The action stays here until dataChannel.E() is non-zero, within the deadline, so the
          // transfer has ended before cleanup.
          while (dataChannel.E() == 0)
          {
            WaitUntilDeadline();
          }
          break;

        case 5: // upload
        case 12:  // append
          if (remoteFile == null || remoteFile.Length == 0)
            throw new PgpException(146, "Please specify a remote file for upload.");
          // STOU (13) skips the remote-name check because the server chooses the name; STOR and
          // APPE continue here after it.
          goto case 13;
        case 13:
          if (localFile == null && esu == null)
          {
            throw new PgpException(145, "Please specify a local file for upload.");
          }

          // A caller-supplied upload stream is used before the local file.
          uploadStream = esu;
          eta[1].h = 0; // sets the total file size.
          if (uploadStream == null)
          {
            uploadStream = (BodyStream)(Stream)new StreamWrapper(new FileByteSource(localFile));
            disposeStreams = true;
            if (calculatePercentDone)
            {
              eta[0].h = localFile.T();
            }
          }
          else
          {
            if (calculatePercentDone)
            {
              try
              {
                eta[0].h = esu.Ymn();
              }
              catch (System.IO.IOException) { }
            }
          }

          // A non-zero StartByte moves the upload source through BV(startPosition) so that it
          // matches the REST offset sent below.
          if (startPosition != 0)
          {
            uploadStream.BV(startPosition);
          }

          dataChannel.F(2);
          OpenDataConnection();
          dataChannel.U(uploadStream);

          if (startByte.Length > 0 && !startByte.Equals("0"))
          {
            SendCommand("REST", startByte);
          }

          switch (action)
          {
            case 5:
              SendCommand("STOR", remoteFile);
              break;
            case 12:
              SendCommand("APPE", remoteFile);
              break;
            case 13:
              SendCommand("STOU", remoteFile);
              break;
          }
          while (dataChannel.E() == 0)
          {
            WaitUntilDeadline();
          }
          break;

        case 6: // delete
          SendCommand("DELE", remoteFile);
          break;

        case 7: // rename
          SendCommand("RNFR", remoteFile);
          SendCommand("RNTO", renameTo);
          break;

        case 8:  // directory list
          listEntries.Clear();
          // MLST, unless MLSD is also on, needs no data connection: the server sends the fact line
          // inside a multi-line reply, and it is read from multiLineText.
          if (this.useMlst && !useMlsd) {
            SendCommand("MLST", (applyFileMaskLocally) ? "" : remoteFile);

            // An MLST reply "250-Listing\r\n type=file;size=10; a.txt\r\n250 End" leaves "
            // type=file;size=10; a.txt\r\n" here, which is parsed without its leading space and
            // trailing CRLF.
            if (multiLineText.Length > 3 && multiLineText[0] == ' ') ParseListingLine(StringUtil.wt(multiLineText, 1, multiLineText.Length - "\r\n".Length), 6);
          } else {
            // Mode 6 parses MLSD facts and mode 4 takes NLST names; the detailed listing below
            // uses 5 for LIST.
            dataChannel.F(useMlsd ? 6 : 4);
            OpenDataConnection();
            // With ApplyFileMaskLocally the mask is not sent, because ParseListingLine filters
            // names against remoteFile instead.
            SendCommand(useMlsd ? "MLSD" : "NLST", (applyFileMaskLocally) ? "" : remoteFile);

            while (dataChannel.E() == 0)
            {
              WaitUntilDeadline();
            }
          }
          break;

        case 9: // detailed directory list
          listEntries.Clear();
          if (this.useMlst && !useMlsd) {
            SendCommand("MLST", (applyFileMaskLocally) ? "" : remoteFile);

            if (multiLineText.Length > 3 && multiLineText[0] == ' ') ParseListingLine(StringUtil.wt(multiLineText, 1, multiLineText.Length - "\r\n".Length), 6);
          } else {
            dataChannel.F(useMlsd?6:5);
            OpenDataConnection();

            SendCommand(useMlsd?"MLSD":"LIST", (applyFileMaskLocally) ? "" : remoteFile);

            while (dataChannel.E() == 0)
            {
              WaitUntilDeadline();
            }
          }
          break;

        case 10: // make directory
          SendCommand("MKD", remoteFile);
          break;

        case 11: // remove directory
          SendCommand("RMD", remoteFile);
          break;

        case 14: // ASCII
          SendCommand("TYPE", "A");
          transferType = 1;
          break;

        case 15: // Binary
          SendCommand("TYPE", "I");
          transferType = 2;  // Binary
          break;

        case 18: // file size
          SendCommand("SIZE", remoteFile);
          break;

        case 19: // file time
          SendCommand("MDTM", remoteFile);
          break;

        case 20: // mode Z on
          SendCommand("MODE", "Z");
          break;

        case 21: // mode Z off
          SendCommand("MODE", "S");
          break;

        case 22: // mode Z level
          SendCommand("OPTS MODE Z LEVEL", "" + modeZLevel);
          break;

        case 17: // quote
          // When SingleLineCommandResponse is set, a 1xx reply ends the read, so a quoted command
          // that starts a transfer does not wait for its final reply.
          if (quoteCommand != null && quoteCommand.Length > 0)
            SendCommand(quoteCommand, null, singleLineResponse);
          else
            ReadResult(singleLineResponse);
          break;
      }
      }
    }
    catch (System.IO.IOException e)
    {
      // Local file errors get code 303. Other PgpExceptions are wrapped, and remaining exceptions
      // get code 0 and "Unknown error".
      message = "Could not open LocalFile: " + PgpException.c(e);
      error = new PgpException(303, message);
    }
    catch (PgpException e)
    {
      error = new PgpException((Exception)e);
    }
    catch (Exception e)
    {
      message = "Unknown error: " + PgpException.c(e);
      error = new PgpException(e, 0, message);
    }

    // An error stored earlier through SetError, such as a failed QUIT, is used only if the action
    // itself raised none.
    if (error == null) error = GetError();
    SetError(null);

    try
    {
      try
      {
        lock (SyncRoot)
        {
          // Cleanup waits while dataChannel.Dm() holds, resets the channel and waits again until
          // E() is non-zero, so the channel is idle before streams are disposed. An error here
          // counts only when no earlier error exists.
          while (dataChannel.Dm())
          {
            WaitUntilDeadline();
          }
          dataChannel.N(false, false);
          dataChannel.v();
          while (dataChannel.E() == 0)
          {
            WaitUntilDeadline();
          }
        }
      }
      catch (Exception e)
      {
        if (error == null) error = new PgpException(e);
      }
    }
    finally
    {
      // Caller-owned streams stay open unless eqq asked for disposal; close errors are ignored so
      // that they do not hide the transfer result.
      if (downloadStream != null && disposeStreams)
      {
        try
        {
          downloadStream.Yml();
        }
        catch (System.IO.IOException)
        {
        }
        downloadStream = null;
      }

      try
      {
        if (uploadStream != null && disposeStreams)
        {
          uploadStream.Yml();
        }
        uploadStream = null;
      }
      catch (Exception)
      {
      }

      try
      {
        if (action == 4 && localFile != null && preserveFileTime == true)
        {
          // An MDTM reply of 14 digits in yyyyMMddHHmmss form, with an optional fraction after a
          // dot taken as milliseconds, is converted to milliseconds since the Unix epoch for the
          // local file. Replies of another length leave the time alone.
          SendCommand("MDTM", remoteFile);
          string timeText = StringUtil.DB(est, 4);
          int dot = timeText.IndexOf(".", StringComparison.Ordinal);
          int millis = 0;
          if (dot > 0)
          {
            millis = int.Parse(StringUtil.DB(timeText, dot + 1));
            timeText = StringUtil.wt(timeText, 0, dot);
          }
          if (timeText.Length == 14)
          {
            DateTime time = System.DateTime.ParseExact(timeText, "yyyyMMddHHmmss", null);
            localFile.K((long) (time.Subtract(new DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds + millis));
          }
        }
        if (action == 5 && localFile != null && preserveFileTime == true)
        {
          long fileTime = localFile.j();
          DateFormatter formatter = new DateFormatter(fileTime);
          string stamp = formatter.v("");
          // MFMT is sent with acceptPreliminary set, so a 1xx reply also ends the read.
          SendCommand("MFMT", stamp + " " + remoteFile, true, true);
        }
      }
      catch (Exception e)
      {
        // File time failures are only reported with code 142, so the transfer itself still counts
        // as successful.
        NotifyError(142, "Failed to preserve file time. Error: " + PgpException.c(e));
      }

    }

    if (error != null)
    {
      // After a failed download that left the local file at length zero, localFile.a() is called.
      if (action == 4 && localFile != null && localFile.T() == 0)
      {
        localFile.a();
      }

      // Code 301 is renamed "Interrupted." while BY() still holds and "Timeout." otherwise.
      if (error.w() == 301)
      {
        message = BY() ? "Interrupted." : "Timeout.";
        error = new PgpException((Exception)error, error.w(), message);
      }
    }

    if (error == null) error = GetError();
    SetError(null);

    try
    {
      // A reply still unread after an error or abort is read here so that it cannot be taken as
      // the reply to the next command; it may throw only when no error exists yet.
      if (!responseComplete && BY())
      { // discard any last second response
        ReadResponse(false, (error == null));
      }
    }
    catch (Exception e)
    {
      if (error == null) error = new PgpException(e);
    }
    finally
    {
      RestoreMasterThread();

      // Clearing IgnorableErrors here limits that setting to the action that ran.
      ignorableErrors = new String[]{};
      dataChannel.F(0);
      currentAction = 0;
    }

    // A failed connect does not leave a half-open session behind.
    if (error != null && action == 2 && BY())
      SetConnectionState(false); // Disconnect after a failed connect.

    SetError(error);
    ThrowPendingErrors();
  }

  /// <summary>
  /// Turns one listing line into an entry. Format 4 is an NLST name, format 6 is an MLSx fact line,
  /// and any other value tries the DirEntryPattern regex, then DirEntryFormat, then the UNIX, DOS
  /// and VMS patterns in that order. A line that none of them match becomes an entry with an empty
  /// name. Any exception, such as a bad size number, adds the whole line as the name with size 0.
  /// </summary>
  public void ParseListingLine(string line, int format)
  {
    // Ignore prefixes are compared in lower case, so "Total" is matched by "total".
    for(int i = 0; i < ignoreEntries.Length; i++) {
      if(line.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith
           (ignoreEntries[i].ToLower(System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal))
        return;
    }
    try {
      // With CheckTotalEntry on, any line starting with "total" is dropped, including a file whose
      // name starts with those letters.
      if (line.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("total", StringComparison.Ordinal) && checkTotalEntry) return;

      string name = "", modified = "";
      long size = 0;
      bool isDirectory = false;
      MatchIterator match = null;

      if(format == 4)
      {
        name = line;
      }
      else if(format == 6)
      {
        string rest = line;
        int semicolon = -1;
        do
        {
          semicolon = rest.IndexOf(";", StringComparison.Ordinal);
          // A fact list ends at the first segment starting with a space or with no ";" left:
          // "type=dir;size=0; docs" yields a directory named "docs".
          if(semicolon < 0 || rest[0] == ' ') 
          {
            name = StringUtil.DB(rest, 1);
            break;
          }

          string fact = StringUtil.wt(rest, 0, semicolon);
          rest = StringUtil.DB(rest, semicolon + 1);

          int equals = fact.IndexOf("=", StringComparison.Ordinal);
          if(equals > 0)
          {
            string factName = StringUtil.wt(fact, 0, equals);
            string factValue = StringUtil.DB(fact, equals + 1);
            factName = factName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            // Fact values are lower-cased, so the modify stamp and type are compared in lower
            // case.
            factValue = factValue.ToLower(System.Globalization.CultureInfo.InvariantCulture);

            if(factName.Equals("type"))
            {
              isDirectory = factValue.Equals("dir");
            }
            else if(factName.Equals("modify"))
            {
              modified = factValue;
            }
            else if(factName.Equals("size"))
            {
              size = long.Parse(factValue);
            }
          }
        }
        while(semicolon >= 0);
      }
      else
      {
        if(dirEntryRegex != null && (match = dirEntryRegex.Matches(line)).HasMatch())
        {
          if(dirColumn != -1)
            isDirectory = match.GetGroupValue(dirColumn).Equals(dirMarker);

          if(sizeColumn != -1)
          {
            string sizeText = match.GetGroupValue(sizeColumn);
            // Thousands separators are removed before parsing, so "1,024" becomes 1024.
            if(sizeText != null && sizeText.Length > 0)
              size = long.Parse(PatternReplacer.Replace(sizeText, ",", ""));
          }

          if(dateColumn != -1)
            modified = match.GetGroupValue(dateColumn);

          if(nameColumn != -1)
            name = match.GetGroupValue(nameColumn);
        }
        else if(dirEntryFormat != null)
        {
          dirEntryFormat.O(line);
          isDirectory = dirEntryFormat.b();
          size = dirEntryFormat.F();
          modified = dirEntryFormat.P();
          name = dirEntryFormat.D();
        }
        else if((match = unixListingPattern.Matches(line)).HasMatch())
        {
          // Group 1 is the type character, so "d" marks a directory and "l" or "-" do not.
          isDirectory = StringUtil.DP(match.GetGroupValue(1), "d");
          size = long.Parse(match.GetGroupValue(2));
          modified = match.GetGroupValue(3);
          name = match.GetGroupValue(4);
        }
        else if((match = dosListingPattern.Matches(line)).HasMatch())
        {
          modified = match.GetGroupValue(1);
          isDirectory = StringUtil.DP(match.GetGroupValue(2), "<DIR>");
          // A <DIR> entry keeps size 0, because the size column holds the marker instead.
          if(!isDirectory)
            size = long.Parse(PatternReplacer.Replace(match.GetGroupValue(2), ",", ""));
          name = match.GetGroupValue(3);
        }
        else if((match = vmsListingPattern.Matches(line)).HasMatch())
        {
          name = match.GetGroupValue(3);
          string sizeText = match.GetGroupValue(1);
          if(sizeText != null && sizeText.Length > 0)
            size = long.Parse(PatternReplacer.Replace(sizeText, ",", ""));
          modified = match.GetGroupValue(2);
          isDirectory = false;
        }
      }
     
      // apply the file mask locally
      if(applyFileMaskLocally && !WildcardMatcher.MatchesWithCase(name, remoteFile, true)) return;

      // When ApplyFileMaskLocally is on, a name that fails the remoteFile mask has already
      // returned, so only matching names reach this call.
      AddListEntry(line, name, isDirectory, size, modified);
    }
    catch(Exception) {
      AddListEntry(line, line, false, 0, "");
    }
  }

  /// <summary>
  /// Only the text, code and reply go to the sink; the extra argument is dropped.
  /// </summary>
  public override void NotifyMessage(string text, int code, string reply, string extra)
  {
    if(eventSink != null)
      eventSink.Y(text, code, reply);
  }

  /// <summary>
  /// With SynchronizeDIEvents on and a calling thread other than MasterThread, the event goes to
  /// transferMonitor and the caller waits in WaitForEventDelivery. Otherwise the sink is called
  /// directly. NotifyData, NotifyEnd and AddListEntry follow the same pattern.
  /// </summary>
  public override void NotifyProgress(int direction)
  {
    if(synchronizeEvents && MasterThread != null && !object.ReferenceEquals(SystemUtil.GetCurrentThread(), MasterThread))
    {
      transferMonitor.g(direction);
      WaitForEventDelivery();
    }
    else if(eventSink != null)
    {
      eventSink.h(direction);
    }
  }

  public override void NotifyData(int direction, long bytesTransferred, byte[] data)
  {
    if(synchronizeEvents && MasterThread != null && !object.ReferenceEquals(SystemUtil.GetCurrentThread(), MasterThread))
    {
      transferMonitor.g(direction, bytesTransferred, data);
      WaitForEventDelivery();
    }
    else if(eventSink != null)
    {
      // Percent done comes from eta[direction] when CalculatePercentDone is on and is 0 otherwise.
      eventSink.Y(direction, bytesTransferred, calculatePercentDone?eta[direction].g(bytesTransferred):0, data);
    }
  }

  public override void NotifyEnd(int direction)
  {
    if(synchronizeEvents && MasterThread != null && !object.ReferenceEquals(SystemUtil.GetCurrentThread(), MasterThread))
    {
      transferMonitor.D(direction);
      WaitForEventDelivery();
    }
    else if(eventSink != null)
    {
      eventSink.A(direction);
    }
  }

  public override void NotifyError(int code, string message)
  {
    if(eventSink != null)
      eventSink.t(code, message);
  }

  public override void NotifyLog(int level, string message)
  {
    if(eventSink != null)
      eventSink.Ae(level, message);
  }

  /// <summary>
  /// On a worker thread with synchronized events, the entry goes to transferMonitor and is not
  /// stored here, so listEntries changes only on the thread that takes the other branch.
  /// </summary>
  public void AddListEntry(string line, string name, bool isDirectory, long size, string modified)
  {
    if(synchronizeEvents && MasterThread != null && !object.ReferenceEquals(SystemUtil.GetCurrentThread(), MasterThread))
    {
      transferMonitor.g(line, name, isDirectory, size, modified);
      WaitForEventDelivery();
    }
    else
    {
      // With maxDirEntries of 2, only the first two entries are stored, but every entry still
      // raises the sink event.
      if(maxDirEntries == -1 || (maxDirEntries > 0 && listEntries.Count < maxDirEntries))
      {
        ListEntry entry = new ListEntry(line, name, isDirectory, false, size, modified);
        listEntries.Add(entry);
      }

      if(eventSink != null)
        eventSink.YB(line, name, isDirectory, size, modified);
    }
  }
}
}
