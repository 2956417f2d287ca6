/*
 * Runs an FTP server on top of ServerHost: it holds server-wide settings, builds a session object
 * for each accepted socket, greets and authenticates clients, and drops idle ones. Settings are
 * read and written by key through GetSetting and through the small accessor pairs, and
 * CreateConnection copies them into each new session when it is created. Logon goes through
 * AuthenticateUser, which checks the configured user list and then lets an event handler override
 * the result through shared arrays. Every Log* method forwards to the owning component's events
 * only when the owner is an FtpComponent, and does nothing otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net.Sockets;
using Net = System.Net;
using System.Security.Cryptography.X509Certificates;

namespace DataProvider
{
internal sealed class FtpServer : ServerHost {
    /// <summary>
    /// Copied into each session, and used to join the lines of a multi-line greeting.
    /// </summary>
    string lineTerminator = "\r\n";
    string lingerTimeText = "";
    string welcomeMessage = "IPWorks FTP Server 2022";
    string defaultGroup = "";
    string defaultRootDir = "/";
    bool allowOverwrite = true;
    bool allowCompression = true;
    bool allowActiveMode = true;
    /// <summary>
    /// Per-session input buffer size: 8192*128 = 1,048,576 bytes, changeable through the
    /// DefaultDIInBufferSize setting.
    /// </summary>
    int inBufferSize = 8192*128;
    /// <summary>
    /// Per-session output buffer size: 8192*32 = 262,144 bytes, changeable through the
    /// DefaultDIOutBufferSize setting.
    /// </summary>
    int outBufferSize = 8192*32;
    string portRange = "";
    /// <summary>
    /// Last port handed out from portRange. It starts at -1, before any port has been allocated,
    /// and each GetBlockedClients call advances it.
    /// </summary>
    int lastPort = -1;
    /// <summary>
    /// FileEntry2 records searched by FindUserByName during logon.
    /// </summary>
    ItemList users = new ItemList();
    string passiveAddress = "";
    int filetimeAge = 30;
    /// <summary>
    /// Idle limit in seconds. DisconnectIdleSessions skips its own sweep when this is zero or
    /// negative.
    /// </summary>
    int idleTimeout = 0;
    bool requireSessionReuse = true;

    FtpComponent events = null;

    /// <summary>
    /// events stays null unless the owner is an FtpComponent, so all Log* forwarding becomes a
    /// no-op for other owners.
    /// </summary>
    public FtpServer(object owner, object options) : base(owner, options)
    {
      if (owner is FtpComponent) {
        events = (FtpComponent) owner;
      }
    	SetLocalPort(21);
      ((ChannelInfo) this).channelType = 2;
    }

    public string GetWelcomeMessage()
    {
      String message = welcomeMessage;
      return message;
    }

    public string Stop()
    {
      String rootDir = defaultRootDir;
      return rootDir;
    }

		public bool DisconnectAll()
    {
    bool value = allowOverwrite;
      return value;
    }

		public bool GetKeyData()
    {
    bool value = allowCompression;
      return value;
    }

		public bool IsEnabled()
    {
    bool value = allowActiveMode;
      return value;
    }

		public string GetAllowedClients()
    {
      String range = portRange;
      return range;
    }

    /// <summary>
    /// Stateful: each call moves lastPort to the next port GetNextPort yields from portRange, so
    /// two calls return different allocations.
    /// </summary>
    public int GetBlockedClients()
    {
      lastPort = PassiveDataConnection.GetNextPort(portRange, lastPort);
      int port = lastPort;
      return port;
    }

    public string GetMode()
    {
      String address = passiveAddress;
      return address;
    }

    public void SetWelcomeMessage(string value)
    {
      welcomeMessage = value;
    }

    public void SetOverwriteAllowed(bool value)
    {
      allowOverwrite = value;
    }

    public void SetCompressionAllowed(bool value)
    {
      allowCompression = value;
    }

    public void SetActiveModeAllowed(bool value)
    {
      allowActiveMode = value;
    }

    public void SetPortRange(string value)
    {
      portRange = value;
    }

    public void SetPassiveAddress(string value)
    {
      passiveAddress = value;
    }

    public string GetLingerTime()
    {
      string value = lingerTimeText;
      return value;
    }

    /// <summary>
    /// Returns filetimeAge, the value read and written by the IncludeFiletimeAge setting.
    /// </summary>
    public int GetIdleTimeout()
    {
      int value = filetimeAge;
      return value;
    }

    public void SetFiletimeAge(int value)
    {
      filetimeAge = value;
    }

    /// <summary>
    /// Negative values throw ArchiveException 202; zero passes through to the base.
    /// </summary>
    public override void SetMode(int value)
    {
      if (value<0) {
        throw new ArchiveException(202, "DefaultTimeout must be a positive value.");
      }
      base.SetMode(value);
    }
    /// <summary>
    /// Disconnects the session with this id, or throws ArchiveException 202 when no such connection
    /// exists.
    /// </summary>
    public void SetBlockedClients(string connectionId)
    {
      FtpSession2 session = GetSession(connectionId);
      if (session == null) {
        throw new ArchiveException(202, "The FTP connection \"" + connectionId + "\" does not exist.");
      }
      session.Disconnect();
    }

    /// <summary>
    /// Runs the FTP idle sweep first and the base class's own sweep afterwards.
    /// </summary>
    public override void DisconnectIdleSessions()
    {
      if (idleTimeout>0) {
        // Enumerates a clone of the connection table, so a disconnect made during the sweep cannot
        // change the collection being enumerated.
        Hashtable snapshot = (Hashtable)(base.connections.Clone());
        IEnumerator keys = SystemUtils.GetSafeKeyEnumerator(snapshot);
        long now = IoUtil.UtcNowMillis();
        // The timeout is in seconds and activity times are in milliseconds; for example 30 s gives
        // a limit of 30000 ms.
        long limit = idleTimeout*1000;
        // Ids are collected first and disconnected in a second pass, keeping disconnects out of
        // the enumeration.
        ItemList idle = new ItemList();
        while (keys.MoveNext()) {
          String key = keys.Current.ToString();
          FtpSession2 session = GetSession(key);
          if (session!=null && (now-session.GetLastActivity())>limit) {
            idle.Add(key);
          }
        }
        for (int i = 0; i<idle.Count; i++) {
          String idleId = (String)idle[i];
          LogInfo(idleId, "The FTP connection '" + idleId + "' has been idle for '" + idleTimeout + "' seconds and will be disconnected.");
          SetBlockedClients(idleId);
        }
      }
      base.DisconnectIdleSessions();
    }
    /// <summary>
    /// Decides a logon and returns the accept flag. A listed user is accepted when the stored value
    /// from GetSize equals the password. An unknown user starts rejected but still gets a fresh
    /// entry, so the event handler can accept it. The handler receives the one-element groups,
    /// paths and accept arrays and may change any of them. On acceptance, any non-empty group or
    /// path it returns is applied to the entry. On rejection, the session's user is cleared again.
    /// </summary>
    public bool AuthenticateUser(FtpSession2 session, String user, String password)
    {
      bool [] acceptFlags = new bool[1];
      bool[] accept = acceptFlags;
      FileEntry2 entry = null;
      FileEntry2 existing = FindUserByName(user);
      if (existing!=null) {
        // Works on a copy, so handler-driven changes to group or path do not alter the configured
        // user list.
        entry = existing.CopyEntry();
        accept[0] = existing.GetSize().Equals(password);
      } else {
        // 65535 is passed as given to the entry constructor.
        entry = new FileEntry2(user, password, defaultGroup, "", 65535);
      }
      // Missing group and link target fall back to the server defaults before the handler sees
      // them.
      if (StringHelper.IsNullOrEmpty(entry.GetGroup())) {
        entry.SetGroup(defaultGroup);
      }
      if (StringHelper.IsNullOrEmpty(entry.GetLinkTarget())) {
        entry.SetLinkTarget(defaultRootDir);
      }
      entry.SetContext(this);
      session.SetUser(entry);
      string[] groups = new string[]{entry.GetGroup()};
      string[] paths = new string[]{entry.GetPath()};
      LogFileUpload(session.GetConnectionId(), session.GetRemoteHost(), session.GetRemotePort(), user, password, groups, paths, accept);
      if (accept[0]) {
        if (!StringHelper.IsNullOrEmpty(groups[0])) {
          entry.SetGroup(groups[0]);
        }
        if (!StringHelper.IsNullOrEmpty(paths[0])) {
          entry.SetPath(paths[0]);
        }
        LogInfo(session.GetConnectionId(), "Set the root directory to \"" + entry.GetGroup() + "\".");
        LogInfo(session.GetConnectionId(), "User " + entry.GetOwner() + " logged on from IP address " + session.GetIPAddress() + ".");
      } else {
        session.SetUser(null);
      }
      // Reads through the original array reference, which the handler may have updated via the
      // accept alias.
      bool result = acceptFlags[0];
      return result;
    }

    /// <summary>
    /// Builds the per-connection session and pushes the current server-wide settings into it. A
    /// settings change therefore reaches only sessions created afterwards.
    /// </summary>
    protected internal override ChannelInfo CreateConnection(Socket socket, String connectionId)
    {
      FtpSession2 session = new FtpSession2(this, socket, ((ByteConstants) this).Owner, connectionId);
      session.SetMode(base.GetMode());
      session.lineTerminator = lineTerminator;
      session.SetRemoteHost(SystemUtils.GetRemoteAddressText(socket));
      session.SetRemotePort(SystemUtils.GetRemotePort(socket));
      session.SetSecurityOptions(GetSecurityOptions());
      session.SetInBufferSize(inBufferSize);
      session.SetOutBufferSize(outBufferSize);
      session.SetTimeout(GetDefaultTimeout());
      session.SetSecureChannel((ChannelInfo) this.GetSecureChannel());
      session.SetConnectionId(connectionId);
      session.ApplyDefaults(((PassiveDataConnection) this).connectionDefaults);
      session.SetRequireSessionReuse(requireSessionReuse);
      ChannelInfo result = session;
      return result;
    }

    /// <summary>
    /// Passes the accept array to the event so a handler can refuse the incoming host and port.
    /// </summary>
    protected internal override void OnAccepting(string host, int port, bool[] accept)
    {
      LogAuthenticationResult(host, port, accept);
    }

    /// <summary>
    /// When code is 0 and the session is still open, sends the 220 greeting. A single-line message
    /// is sent with code 220.
    /// </summary>
    protected internal override void OnDisconnecting(string connectionId, int code, string description)
    {
      FtpSession2 session = GetSession(connectionId);
      LogSessionOpened(session.GetConnectionId());
      if (code == 0 && !session.IsClosed())
      {
        // A multi-line message is first normalised so that CRLF and lone CR both become LF, then
        // formatted by hand. Every line but the last gets "220-" and the terminator, and the last
        // gets "220 ". For example, "Hi\r\nThere" becomes "220-Hi\r\n220 There".
        if (welcomeMessage.Contains("\r") || welcomeMessage.Contains("\n"))
        {
          String normalized = welcomeMessage.Replace("\r\n", "\n").Replace('\r', '\n');
          String[] lines = StringHelper.Split(normalized, "\n", false, true);
          String reply = "";
          for (int i = 0; i < lines.Length - 1; i++)
          {
            reply = reply + "220-" + lines[i] + lineTerminator;

          }
          reply = reply + "220 " + lines[lines.Length - 1];
          // The -1 code goes with text that already carries its own 220 prefixes.
          session.SendReply(-1, reply);
  }
  else
  {
          session.SendReply(220, welcomeMessage);
        }
      }
    }

    /// <summary>
    /// The log text depends on whether a user had logged on: it reports the owner name if so, and
    /// only the IP address if not.
    /// </summary>
    protected internal override void OnDisconnected(string connectionId, int code, string description)
    {
      FtpSession2 session = GetSession(connectionId);
      LogInfo(session.GetConnectionId(), ((session.GetUser()==null))?"TCP client disconnected. IP address " + session.GetIPAddress() + ".":"User " + session.GetUser().GetOwner() + " logged off. IP address " + session.GetIPAddress() + ".");
      LogSessionClosed(session.GetConnectionId());
    }

    /// <summary>
    /// Handles one configuration key. A bare key returns the current value as text; a key with a
    /// value stores it and returns an empty string. Unrecognised keys are passed to the base class.
    /// </summary>
    protected internal override string GetSetting(ConfigEntry entry)
    {
      String connectionId;
      FtpSession2 session;
      if (entry.KeyIs("DefaultDIInBufferSize")) {
        if (entry.IsBareKey()) {
          return "" + inBufferSize;
        }
        inBufferSize = entry.GetInt();
      } else if (entry.KeyIs("DefaultDIOutBufferSize")) {
        if (entry.IsBareKey()) {
          return "" + outBufferSize;
        }
        outBufferSize = entry.GetInt();
      } else if (entry.KeyIs("DefaultRemoteRootDir")) {
        if (entry.IsBareKey()) {
          return Stop();
        }
        defaultRootDir = entry.GetValue();
      } else if (entry.KeyIs("RemoteRootDir")) {
        connectionId = entry.GetIndexText();
        session = GetSession(connectionId);
        if (session!=null && session.GetUser()!=null) {
          if (entry.IsBareKey()) {
            return session.GetUser().GetLinkTarget();
          }
        session.GetUser().SetLinkTarget(entry.GetValue());
      }
      } else if (entry.KeyIs("AllowActiveMode")) {
        if (entry.IsBareKey()) {
          return (IsEnabled())?"True":"False";
        }
        SetActiveModeAllowed(entry.GetBoolean());
      } else if (entry.KeyIs("AllowOverwrite")) {
        if (entry.IsBareKey()) {
          return (DisconnectAll())?"True":"False";
        }
        SetOverwriteAllowed(entry.GetBoolean());
      } else if (entry.KeyIs("AllowCompression")) {
        if (entry.IsBareKey()) {
          return (GetKeyData())?"True":"False";
        }
        SetCompressionAllowed(entry.GetBoolean());
      } else if (entry.KeyIs("WelcomeMessage")) {
        if (entry.IsBareKey()) {
          return GetWelcomeMessage();
        }
        SetWelcomeMessage(entry.GetValue());
      } else if (entry.KeyIs("ConnectionBacklog")) {
        if (entry.IsBareKey()) {
          return "" + ((PassiveDataConnection) this).GetConnectionBacklog();
        }
        SetConnectionBacklog(entry.GetInt());
      } else if (entry.KeyIs("DefaultConnectionTimeout")) {
        if (entry.IsBareKey()) {
          return "" + GetDefaultTimeout();
        }
        SetDefaultTimeout(entry.GetInt());
      } else if (entry.KeyIs("IncludeFiletimeAge")) {
        if (entry.IsBareKey()) {
          return "" + GetIdleTimeout();
        }
        SetFiletimeAge(entry.GetInt());
      } else if (entry.KeyIs("DIPortRange") || entry.KeyIs("PassiveModePortRange")) {
        if (entry.IsBareKey()) {
          return GetAllowedClients();
        }
        SetPortRange(entry.GetValue());
      } else if (entry.KeyIs("PassiveModeAddress")) {
        if (entry.IsBareKey()) {
          return GetMode();
        }
        SetPassiveAddress(entry.GetValue());
      } else if (entry.KeyIs("RequireReusePISSLSessionInDI")) {
        if (entry.IsBareKey()) {
          // Produces "True" or "False" from bool formatting, the same casing as the other boolean
          // keys.
          return "" + requireSessionReuse;
        }
        requireSessionReuse = entry.GetBoolean();
      } else {
        return base.GetSetting(entry);
      }
      return "";
    }

    /// <summary>
    /// Returns null when GetConnection yields nothing for the id; callers check for this where the
    /// id may be stale.
    /// </summary>
    FtpSession2 GetSession(string connectionId)
    {
      FtpSession2 session = (FtpSession2) GetConnection(connectionId);
      return session;
    }

    /// <summary>
    /// Linear search that returns the first entry whose owner equals the name exactly, or null when
    /// none does.
    /// </summary>
    public FileEntry2 FindUserByName(string user)
    {
      for (int i = 0; i < users.Count; i++)
      {
        FileEntry2 candidate = (FileEntry2) users[i];
        if (candidate.GetOwner().Equals(user))
        {
          FileEntry2 found = candidate;
          return found;
        }
      }
      return null;
    }

    /// <summary>
    /// Emitted at level 1 with type "Info", and only when the log level is 1 or higher.
    /// </summary>
    void LogInfo(string connectionId, string message)
    {
      if (GetLogLevel() >= 1)
      {
        LogEvent(connectionId, 1, message, "Info");
      }
    }

    protected internal override void OnLog(string connectionId, int code, string description)
    {
      if (events != null) {
        events.FireLog(connectionId, code, description);
      }
    }

    public void LogEvent(string connectionId, int level, string message, string logType)
    {
      if (events != null) {
        events.FireEvent(connectionId, level, message, logType);
      }
    }
    public void LogMessage(string connectionId, int code, string description)
    {
      if (events != null) {
        events.FireMessage(connectionId, code, description);
      }
    }
    public void LogCommandExchange(string connectionId, string command, string parameters, string[] reply)
    {
      if (events != null) {
        events.FireCommandExchange(connectionId, command, parameters, reply);
      }
    }

    public void LogFileAccess(string connectionId, string user, string path, bool flag, int[] code, string[] text)
    {
      if (events != null) {
        events.FireFileAccess(connectionId, user, path, flag, code, text);
      }
    }

    public void LogDirectoryListing(string connectionId, string path, bool flag, int[] code, string[] text)
    {
      if (events != null) {
        events.FireDirectoryListing(connectionId, path, flag, code, text);
      }
    }

    public void LogFileTransfer(string connectionId, string user, string path, bool flag, string[] source, string[] target, int[] code, string[] text)
    {
      if (events != null) {
        events.FireFileTransfer(connectionId, user, path, flag, source, target, code, text);
      }
    }

    public void LogListing(string connectionId, string path, bool flag, int[] code, string[] text)
    {
      if (events != null) {
        events.FireListing(connectionId, path, flag, code, text);
      }
    }
    public void LogRename(string connectionId, string path, bool flag, int[] code, string[] text)
    {
      if (events != null) {
        events.FireRename(connectionId, path, flag, code, text);
      }
    }

    public void LogUpload(string connectionId, string path, long offset, bool flag, string[] target, int[] code, string[] text)
    {
      if (events != null) {
        events.FireUpload(connectionId, path, offset, flag, target, code, text);
      }
    }

    public void LogDelete(string connectionId, string path, bool flag, string[] target, int[] code, string[] text)
    {
      if (events != null) {
        events.FireDelete(connectionId, path, flag, target, code, text);
      }
    }

    public void LogMakeDirectory(string connectionId, string path, bool flag, string[] target, int[] code, string[] text)
    {
      if (events != null) {
        events.FireMakeDirectory(connectionId, path, flag, target, code, text);
      }
    }
    public void LogRemoveDirectory(string connectionId, string user, string path, bool flag, int[] code, string[] text)
    {
      if (events != null) {
        events.FireRemoveDirectory(connectionId, user, path, flag, code, text);
      }
    }

    public void LogDownload(string connectionId, string path, long offset, bool first, bool second, bool third, string[] target, int[] code, string[] text)
    {
      if (events != null) {
        events.FireDownload(connectionId, path, offset, first, second, third, target, code, text);
      }
    }

    public void LogFileUpload(string connectionId, string host, int port, string user, string password, string[] groups, string[] paths, bool[] accept)
    {
      if (events != null) {
        events.FireFileUpload(connectionId, host, port, user, password, groups, paths, accept);
      }
    }

    public void LogSessionOpened(string connectionId)
    {
      if (events != null) {
        events.FireSessionOpened(connectionId);
      }
    }

    public void LogSessionClosed(string connectionId)
    {
      if (events != null) {
        events.FireSessionClosed(connectionId);
      }
    }

    public void LogAuthenticationResult(string host, int port, bool[] accept)
    {
      if (events != null) {
        events.FireAuthenticationResult(host, port, accept);
      }
    }
    public void LogProtocolCommand(string connectionId, string command, int code)
    {
      if (events != null) {
        events.FireProtocolCommand(connectionId, command, code);
      }
    }

    public void LogDataBlock(string connectionId, string path, int direction, long offset, byte[] data)
    {
      if (events != null) {
        events.FireDataBlock(connectionId, path, direction, offset, data);
      }
    }
    public void LogResponse(string connectionId, string command, int code, int status, string text)
    {
      if (events != null) {
        events.FireResponse(connectionId, command, code, status, text);
      }
    }

    public void OnConfigLoaded(string[] values)
    {
    }

  }
}
