/*
 * Keeps a record of connector and host details plus four running counters, and sends them over
 * HTTP GET as an encoded, enciphered query string. Callers add to the counters through
 * RecordCounter, which then asks SendWithMode for a mode 4 send. SendWithMode takes a snapshot
 * through getTrackData, which also zeroes the counters, and hands it to a RequestSender that sends
 * on the calling thread or on a new thread. ApplyConfig changes the shared record under one static
 * lock, and a second static lock lets only one caller at a time through the timed background-send
 * checks. On the way out, seventeen fields become tag, length and UTF-8 bytes, are enciphered by
 * the nested block cipher, get a version byte in front and are Base64-encoded.
 */
using System;
using System.Threading;

namespace DataProvider
{

  /// <summary>
  /// Collects usage counters of this connector and reports them to the version check service.
  /// </summary>
  internal sealed class VersionCheckReporter
  {

    /// <summary>
    /// Global switch, read first by IsTracking; when false, every public entry point returns before
    /// touching the counters or the record.
    /// </summary>
    private bool trackingValue;

    /// <summary>
    /// Host and connector details shared by all sends. Each send works on a clone, so a snapshot is
    /// not changed by later ApplyConfig calls; the counters live in separate fields and are copied
    /// into the clone.
    /// </summary>
    private CheckInfo trackData;
    /// <summary>
    /// Optional logger; every write in this class and in RequestSender checks it for null first, so
    /// a missing logger only silences warnings.
    /// </summary>
    private Logger log;

    /// <summary>
    /// Initializes a new VersionCheckReporter instance.
    /// </summary>
    /// <param name="nodeId"> Default node ID, replaced by the node ID environment variable when set</param>
    /// <param name="productName"> Product Name of the Connector</param>
    /// <param name="licensed"> Licensed flag</param>
    /// <param name="edition"> Edition of the Connector</param>
    /// <param name="channel"> Channel</param>
    /// <param name="source"> Source</param>
    public VersionCheckReporter(string nodeId, string productName, bool licensed, int edition, string channel, string source)
    {

      // Tracking starts enabled; SetEnabled or a connection's SuppressTracking setting can turn it
      // off later.
      trackingValue = true;

      trackData = new CheckInfo();
      // A non-empty node ID environment variable wins over the nodeId argument; ApplyConfig with
      // identifier 3 can later replace the result with an account id.
      trackData.NodeId = tryGetNodeId(nodeId);
      trackData.ProductName = productName;
      trackData.Channel = channel;
      // Licensed and Edition are kept as text because every field is later encoded as a UTF-8
      // string; for example, edition 3 becomes "3".
      trackData.Licensed = licensed ? "TRUE" : "FALSE";
      trackData.Edition = "" + edition;
      trackData.ProcessorCount = getCpuCount();
      trackData.AssemblyInfo = getAssemblyInfo();
      trackData.Source = source;
      trackData.ProcessName = getProcessName();
    }

    /// <summary>
    /// Set the tracking off or on
    /// </summary>
    public void SetEnabled(bool isTracking)
    {
      // No lock is taken; the new value applies to the next call of any entry point, and a send
      // already started carries on.
      this.trackingValue = isTracking;
    }

    /// <summary>
    /// Set configs to tracker
    /// </summary>
    /// <param name="identifier"> 1 OEM key, 2 tag, 3 use the cloud account id as node id</param>
    /// <param name="value"> configs object</param>
    public void ApplyConfig(int identifier, object value)
    {
      // The connection is passed as null, so only the global switch is checked here.
      if (!IsTracking(null)) return;

      // Any failure, including an InvalidCastException when value does not have the type the
      // identifier expects, is caught below and logged as a warning, never rethrown.
      try
      {
        string accountId;
        bool lockTaken;
        switch (identifier)
        {
          case 1:
            lockTaken = false;
            try
            {
              // LOCK0 is static, so record updates from all reporter instances are serialized with
              // each other.
              System.Threading.Monitor.Enter(LOCK0, ref lockTaken);
              trackData.OemKey = (string)value;
            }
            finally
            {
              if (lockTaken) System.Threading.Monitor.Exit(LOCK0);
            }
            break;
          case 2:
            lockTaken = false;
            try
            {
              System.Threading.Monitor.Enter(LOCK0, ref lockTaken);
              // Tags build up as a comma-separated list: "a" and then "b" gives "a,b". A repeated
              // value is appended again.
              if (StringUtil.IsNullOrEmpty(trackData.Tags))
              {
                trackData.Tags = (string)value;
              }
              else
              {
                trackData.Tags = trackData.Tags + "," + (string)value;
              }
            }
            finally
            {
              if (lockTaken) System.Threading.Monitor.Exit(LOCK0);
            }
            break;
          case 3:
            // Only true asks for the lookup; false leaves NodeId unchanged.
            if ((bool)value)
            {
              // The network lookup runs before the lock is taken, so the lock covers only the
              // assignment; a null result keeps the current NodeId.
              accountId = this.tryGetAccountId();
              if (accountId != null)
              {
                lockTaken = false;
                try
                {
                  System.Threading.Monitor.Enter(LOCK0, ref lockTaken);
                  trackData.NodeId = accountId;
                }
                finally
                {
                  if (lockTaken) System.Threading.Monitor.Exit(LOCK0);
                }
              }
            }
            break;
          default:
            // An unknown identifier is only logged, and the record stays as it was.
            bool notEmpty = log != null;
            if (notEmpty)
            {
              log.Write(5, LogEntry.CoreClientLog, "Warning: Perform CF fail, Unknown config field [" + identifier + "]", new object[0]);
            }
            break;
        }
      }
      catch (System.Exception ex)
      {
        bool notEmpty = log != null;
        if (notEmpty)
        {
          log.Write(5, LogEntry.CoreClientLog, "Warning: Perform CF fail, " + StringUtil.FormatStackTrace(ex), new object[0]);
        }
      }

    }

    /// <summary>
    /// Adds the given value to one of the counters
    /// </summary>
    /// <param name="database"> the connection of the sending Command </param>
    /// <param name="metricsType"> counter 1 to 4 </param>
    /// <param name="value"> value </param>
    public void RecordCounter(IDatabase database, int metricsType, int value)
    {
      // A connection can suppress tracking for itself even while the global switch is on.
      if (!IsTracking(database)) return;

      try
      {
        switch (metricsType)
        {
          case 1:
            // Interlocked.Add keeps concurrent updates from being lost, and the int value is
            // widened into the long total. IsBelowMinimum adds up counters 1 and 2; counters 3 and
            // 4 are only carried in the report.
            System.Threading.Interlocked.Add(ref totalExecuteCount, value);
            break;
          case 2:
            System.Threading.Interlocked.Add(ref totalQueryCount, value);
            break;
          case 3:
            System.Threading.Interlocked.Add(ref totalExecuteTime, value);
            break;
          case 4:
            System.Threading.Interlocked.Add(ref totalQueryTime, value);
            break;
          default:
            bool notEmpty = log != null;
            if (notEmpty)
            {
              log.Write(5, LogEntry.CoreClientLog, "Warning: Perform TK fail, Unknown type [" + metricsType + "]", new object[0]);
            }
            break;
        }
        // Every call asks for a mode 4 send, even one with an unknown type. That send returns
        // early unless counters 1 and 2 have reached the minimum and the timeout has passed, so
        // recording alone is enough to set off background reports.
        SendWithMode(database, 4);
      }
      catch (System.Exception ex)
      {
        bool notEmpty = log != null;
        if (notEmpty)
        {
          log.Write(5, LogEntry.CoreClientLog, "Warning: Perform TK fail, " + StringUtil.FormatStackTrace(ex), new object[0]);
        }
      }

    }

    /// <summary>
    /// Sends the collected counters to the version check service
    /// </summary>
    /// <param name="database"> the connection of the sending Command </param>
    /// <param name="sendMode"> 1 now, 2 now in background, 3 in background unless sent recently, 4 in background once enough was counted and not sent recently </param>
    public void SendWithMode(IDatabase database, int sendMode)
    {
      if (!IsTracking(database)) return;

      try
      {
        CheckInfo track;
        RequestSender sender;
        switch (sendMode)
        {
          case 1:
            // Modes 1 and 2 skip both the minimum and the timeout checks, but they still set
            // trackTime, which restarts the timeout for later mode 3 and 4 calls.
            trackTime = Clock.MillisecondsTime();
            track = getTrackData(database);
            // A snapshot whose counters 1 and 2 are both zero is not sent, yet getTrackData has
            // already reset all four counters.
            if (hasTrackData(track))
            {
              // SendCheck runs on this thread and can block for as long as the timeout and retry
              // count set in getNetworkSettings allow.
              sender = new RequestSender(database, track);
              sender.SetLogger(log);
              sender.SendCheck();
            }
            break;
          case 2:
            trackTime = Clock.MillisecondsTime();
            track = getTrackData(database);
            if (hasTrackData(track))
            {
              sender = new RequestSender(database, track);
              sender.SetLogger(log);
              sender.StartSendAsync();
            }
            break;
          case 3:
            // The check before the lock avoids locking in the common case. It is repeated inside
            // because another thread may have sent while this one waited for LOCK1.
            if (WasSentRecently()) return;
            lock (LOCK1)
            {
              if (WasSentRecently()) return;
              // trackTime is set before the snapshot is taken, so the timeout restarts even when
              // hasTrackData finds nothing to send.
              trackTime = Clock.MillisecondsTime();
              track = getTrackData(database);
              if (hasTrackData(track))
              {
                sender = new RequestSender(database, track);
                sender.SetLogger(log);
                sender.StartSendAsync();
              }
            }
            break;
          case 4:
            // Example: 6 on counter 1 and 3 on counter 2 add up to 9, below the minimum of 10, so
            // nothing is sent. Once they reach 10, the send goes ahead unless the last send is
            // less than 300000 ms old.
            if (IsBelowMinimum() || WasSentRecently()) return;
            lock (LOCK1)
            {
              if (IsBelowMinimum() || WasSentRecently()) return;
              trackTime = Clock.MillisecondsTime();
              track = getTrackData(database);
              if (hasTrackData(track))
              {
                sender = new RequestSender(database, track);
                sender.SetLogger(log);
                sender.StartSendAsync();
              }
            }
            break;
          default:
            // An unknown mode is logged, and nothing is sent.
            bool notEmpty = log != null;
            if (notEmpty)
            {
              log.Write(5, LogEntry.CoreClientLog, "Warning: Perform SD fail, Unknown send mode [" + sendMode + "]", new object[0]);
            }
            break;
        }
      }
      catch (System.Exception ex)
      {
        bool notEmpty = log != null;
        if (notEmpty)
        {
          log.Write(5, LogEntry.CoreClientLog, "Warning: Perform SD fail, " + StringUtil.FormatStackTrace(ex), new object[0]);
        }
      }
    }

    private bool IsTracking(IDatabase database)
    {
      // The global switch is checked first, then the per-connection setting. A null database, or
      // one that is not a ConnectionContext, skips the second check.
      if (!trackingValue) return false;

      if (database is ConnectionContext)
      {
        // A SuppressTracking with no value counts as not suppressed.
        Nullable<bool> suppressed = ((ConnectionContext)database).GetSettingsCache().SuppressTracking;
        if (suppressed.HasValue && suppressed.Value) return false;
      }

      return true;
    }

    private bool IsBelowMinimum()
    {
      // Interlocked.Read gives whole 64-bit reads of the counters. Example: 4 and 5 add up to 9,
      // which is below 10, so the result is true.
      return trackData != null && Interlocked.Read(ref totalExecuteCount) + Interlocked.Read(ref totalQueryCount) < DEFAULT_EXECUTES;
    }

    private bool WasSentRecently()
    {
      // Example: last send at 1000 ms and now at 200000 ms gives 199000, under 300000, so the
      // result is true. A trackTime of -1 always gives false.
      return trackTime > -1 && Clock.MillisecondsTime() - trackTime < DEFAULT_TIMEOUT;
    }

    private bool hasTrackData(CheckInfo track)
    {
      // Only counters 1 and 2 decide, so a snapshot holding only time counters counts as empty.
      if (track == null) return false;

      bool innerRet = !(track.CountOne + track.CountTwo == 0);
      return innerRet;
    }

    private CheckInfo getTrackData(IDatabase database)
    {

      // The clone is a separate object, so the fields set below never change the shared record.
      CheckInfo track = this.trackData.Clone();

      // Exchange reads and zeroes in one step, so a concurrent RecordCounter lands in either this
      // snapshot or the next one.
      track.CountOne = Interlocked.Exchange(ref totalExecuteCount, 0);
      track.CountTwo = Interlocked.Exchange(ref totalQueryCount, 0);
      track.CountThree = Interlocked.Exchange(ref totalExecuteTime, 0);
      track.CountFour = Interlocked.Exchange(ref totalQueryTime, 0);

      string runtimeKey = "";
      string oemKey = track.OemKey;
      if (database != null)
      {
        try
        {
          // Connection option lookups can throw. Each one is wrapped, so a failure leaves
          // runtimeKey as "" and oemKey as the configured value.
          runtimeKey = database.GetConnectionOption("rtk");
        }
        catch (Exception)
        {
        }
        try
        {
          // A key set through ApplyConfig wins over the connection's OEMKey option. An empty
          // result becomes null, so EncodeFields leaves the field out, while an empty runtimeKey
          // is still sent as a zero-length field.
          if (StringUtil.IsNullOrEmpty(track.OemKey))
          {
            oemKey = database.GetConnectionOption("OEMKey");
          }
          if (StringUtil.IsNullOrEmpty(oemKey))
          {
            oemKey = null;
          }
        }
        catch (Exception)
        {
        }
      }
      // Integer division drops the remainder, so the timestamp text is a whole number.
      track.Timestamp = "" + (DateTimeParser.Now().GetTicks() / 10000000L);
      track.RuntimeKey = runtimeKey;
      track.OemKey = oemKey;

      CheckInfo ret = track;
      return ret;
    }

    private int getCpuCount()
    {
      // The report carries -1 if reading the processor count throws.
      int cpuCount = -1;

      try
      {
        cpuCount = Environment.ProcessorCount;
      }
      catch (Exception)
      {
      }
      int innerRet = cpuCount;
      return innerRet;
    }

    private string tryGetNodeId(string def)
    {
      string nodeId;

      // A missing or empty variable leaves def as given, and a failure reading the environment is
      // ignored the same way.
      try
      {
        nodeId = Environment.GetEnvironmentVariable(EVDEFEN_NODE_ID_ENV);
        bool empty = StringUtil.IsNullOrEmpty(nodeId);
        if (!empty)
        {
          def = nodeId;
        }
      }
      catch (Exception)
      {
      }
      nodeId = def;
      return nodeId;
    }

    private string tryGetAccountId()
    {

      // Any transport error, parser error or exception gives null, which ApplyConfig reads as
      // "keep the current node id".
      try
      {
        ResponseBuffer response = new ResponseBuffer();
        NativeConnection connection = new NativeConnection();
        connection.SetEventWriter(response);
        // Fetches the instance identity document from the link-local metadata address over plain
        // HTTP; ResponseBuffer collects the body.
        connection.Get("http://169.254.169.254/latest/dynamic/instance-identity/document");
        // The first error reported through RecordMessage ends the lookup before the body is used.
        if (response.Error != null)
        {
          return null;
        }
        string document = StringUtil.BytesToString(response.Data);

        // The parser stores values under lowercase keys, which is why the lookup key below is
        // lowercased.
        MetadataResponseParser parser = new MetadataResponseParser();
        JsonDocument json = new JsonDocument();
        json.SetHandler(parser);
        json.Input(document);
        json.Parse();
        if (parser.Error != null)
        {
          return null;
        }

        string accountId = parser.Values.Get("accountId".ToLower());
        if (!StringUtil.IsNullOrEmpty(accountId))
        {
          // Any double quotes in the stored value are removed before it is returned.
          return StringUtil.Replace(accountId, "\"", "");
        }
      }
      catch (Exception)
      {
      }
      return null;
    }

    private string getAssemblyInfo()
    {
      // "unknown" remains only when reading the environment throws before anything else is
      // assigned.
      String assemblyInfo = "unknown";

      try
      {

        // A non-empty variable is returned as it is. Otherwise the value is built as the literal
        // ".net 4.0", a semicolon and the text of Environment.Version.
        assemblyInfo = Environment.GetEnvironmentVariable(ASSEMBLY_INFO_ENV);
        bool isEmpty = StringUtil.IsNullOrEmpty(assemblyInfo);
        if (!isEmpty)
        {
          return assemblyInfo;
        }
        assemblyInfo = ".net 4.0";
        assemblyInfo += ';';
        assemblyInfo += System.Environment.Version.ToString();
      }
      catch (Exception)
      {
      }
      return assemblyInfo;
    }

    private string getProcessName()
    {

      string name = "";


      // Unlike the other helpers, this call has no try block, so an exception here propagates out
      // of the constructor.
      name = System.Diagnostics.Process.GetCurrentProcess().ProcessName;

      string ret = name;
      return ret;
    }

    private static readonly object LOCK0 = new object(); // Used when update trackData
    private static readonly object LOCK1 = new object(); // Used when sending in background

    /// <summary>
    /// The first byte of every message, placed ahead of the ciphertext in getTrackQuery.
    /// </summary>
    private static readonly byte NORMAL_VERSION = 4;

    /// <summary>
    /// The base URL that getNetworkSettings puts into every NetworkSettings; SendCheck appends the
    /// endpoint path and the query.
    /// </summary>
    private static readonly string anatsticUri = "https://vcheck.example";

    /// <summary>
    /// XteaCipher takes the first 16 UTF-8 bytes of this text as its key and fills a shorter key
    /// with zero bytes.
    /// </summary>
    private static readonly string CIPHER_KEY = "CIPHER_KEY_PLACEHOLDER";

    /// <summary>
    /// Read by tryGetNodeId once, in the constructor.
    /// </summary>
    private static readonly string EVDEFEN_NODE_ID_ENV = "EVDEFEN_NODE_ID";

    /// <summary>
    /// Read by getAssemblyInfo; a non-empty value replaces the built runtime description.
    /// </summary>
    private static readonly string ASSEMBLY_INFO_ENV = "EVDEFEN_ASSEMBLY_INFO";

    // Send only when counters 1 and 2 together reach this value
    private static readonly int DEFAULT_EXECUTES = 10;

    // Minimum milliseconds between two background sends
    private static readonly int DEFAULT_TIMEOUT = 300000;

    /// <summary>
    /// Counters 1 to 4 are per instance, unlike the static locks. RecordCounter adds to them, and
    /// getTrackData zeroes them.
    /// </summary>
    long totalExecuteCount = 0;

    long totalQueryCount = 0;

    long totalExecuteTime = 0;

    long totalQueryTime = 0;

    // Time of the last send, -1 before the first one
    long trackTime = -1;

    /// <summary>
    /// Carries one snapshot and the connection that asked for the send, and performs one HTTP GET
    /// with them, either synchronously or on a new thread; a new sender is created for every send.
    /// </summary>
    internal sealed class RequestSender
    {
      /// <summary>
      /// This may be null. Every option lookup in getNetworkSettings then throws and is caught, so
      /// the request goes out with no proxy or firewall settings.
      /// </summary>
      private IDatabase database;
      private CheckInfo trackData;
      private Logger log;

      public RequestSender(IDatabase database, CheckInfo trackData)
      {
        this.database = database;

        this.trackData = trackData;
      }

      public void SetLogger(Logger log)
      {
        this.log = log;
      }

      public void SendCheck()
      {
        try
        {
          // The connection is created and configured from scratch on each call.
          NativeConnection connection = new NativeConnection();
          NetworkSettings settings = getNetworkSettings();
          connection.SetTimeout(settings.TimeoutSeconds);
          connection.SetRetries(settings.Retries);

          // Auto-detection takes precedence: when ProxyAutoDetect is "true" in any letter case,
          // the explicit proxy settings below are ignored, while the firewall settings still
          // apply.
          if (StringUtil.EqualsIgnoreCase(settings.ProxyAutoDetect, "true"))
          {
            connection.Config("RaiseProxyReadErrors=false");
            connection.SetProxyAutoDetect(true);
          }
          else if (!StringUtil.IsNullOrEmpty(settings.ProxyServer))
          {
            connection.SetProxy(settings.ProxyServer, settings.ProxyPort);
            // Scheme names map to 0 to 5 in the order basic, digest, proprietary, none, ntlm,
            // negotiate; an unrecognized name sets nothing.
            if (!StringUtil.IsNullOrEmpty(settings.ProxyAuthScheme))
            {
              if (StringUtil.EqualsIgnoreCase(settings.ProxyAuthScheme, "basic"))
              {
                connection.SetProxyAuthScheme(0);
              }
              else if (StringUtil.EqualsIgnoreCase(settings.ProxyAuthScheme, "digest"))
              {
                connection.SetProxyAuthScheme(1);
              }
              else if (StringUtil.EqualsIgnoreCase(settings.ProxyAuthScheme, "proprietary"))
              {
                connection.SetProxyAuthScheme(2);
              }
              else if (StringUtil.EqualsIgnoreCase(settings.ProxyAuthScheme, "none"))
              {
                connection.SetProxyAuthScheme(3);
              }
              else if (StringUtil.EqualsIgnoreCase(settings.ProxyAuthScheme, "ntlm"))
              {
                connection.SetProxyAuthScheme(4);
              }
              else if (StringUtil.EqualsIgnoreCase(settings.ProxyAuthScheme, "negotiate"))
              {
                connection.SetProxyAuthScheme(5);
              }
            }
            if (!StringUtil.IsNullOrEmpty(settings.ProxyUser))
            {
              connection.SetProxyCredential(settings.ProxyUser);
            }
            if (!StringUtil.IsNullOrEmpty(settings.ProxyPassword))
            {
              connection.SetProxyCredential(settings.ProxyPassword);
            }
            // SSL types auto, always, never and tunnel map to 0 to 3; any other value sets
            // nothing.
            if (!StringUtil.IsNullOrEmpty(settings.ProxySslType))
            {
              if (StringUtil.EqualsIgnoreCase(settings.ProxySslType, "auto"))
              {
                connection.SetProxySslType(0);
              }
              else if (StringUtil.EqualsIgnoreCase(settings.ProxySslType, "always"))
              {
                connection.SetProxySslType(1);
              }
              else if (StringUtil.EqualsIgnoreCase(settings.ProxySslType, "never"))
              {
                connection.SetProxySslType(2);
              }
              else if (StringUtil.EqualsIgnoreCase(settings.ProxySslType, "tunnel"))
              {
                connection.SetProxySslType(3);
              }
            }
            if (!StringUtil.IsNullOrEmpty(settings.ProxyExceptions))
            {
              connection.Config("ProxyExceptionsList=" + settings.ProxyExceptions);
            }
          }

          // Firewall settings are applied whether or not a proxy branch ran, and ResetFirewall is
          // called before the host and port are set.
          if (!StringUtil.IsNullOrEmpty(settings.FirewallServer))
          {
            connection.ResetFirewall();
            connection.SetFirewallHost(settings.FirewallServer);
            connection.SetFirewallPort(settings.FirewallPort);
            if (!StringUtil.IsNullOrEmpty(settings.FirewallUser))
            {
              connection.SetFirewallUser(settings.FirewallUser);
            }
            if (!StringUtil.IsNullOrEmpty(settings.FirewallPassword))
            {
              connection.SetFirewallPassword(settings.FirewallPassword);
            }
            // Types none, tunnel, socks4 and socks5 map to 0 to 3; any other value, including
            // null, leaves the type unset here.
            if (StringUtil.EqualsIgnoreCase(settings.FirewallType, "none"))
            {
              connection.SetFirewallType(0);
            }
            else if (StringUtil.EqualsIgnoreCase(settings.FirewallType, "tunnel"))
            {
              connection.SetFirewallType(1);
            }
            else if (StringUtil.EqualsIgnoreCase(settings.FirewallType, "socks4"))
            {
              connection.SetFirewallType(2);
            }
            else if (StringUtil.EqualsIgnoreCase(settings.FirewallType, "socks5"))
            {
              connection.SetFirewallType(3);
            }
          }

          // The URL is the base URL, "/check", "?sid=" and the Base64 query. If encoding failed,
          // the query is "" and the request still goes out; the response body is not read.
          connection.Get(settings.BaseUrl + TrackOverGETEndpoint + "?sid=" + getTrackQuery());
        }
        catch (Exception ex)
        {
          // Failures are logged and swallowed, so neither the calling thread nor a background
          // thread sees an exception.
          if (log != null)
          {
            log.Write(5, LogEntry.CoreClientLog, "Warning: Perform SD fail, " + StringUtil.FormatStackTrace(ex), new object[0]);
          }
        }
      }

      public void StartSendAsync()
      {
        try
        {
          // Each call starts one new thread running SendCheck at the lowest priority. A failure to
          // start is logged, and that send is dropped.
          Thread thread = new Thread(new ThreadStart(this.SendCheck));
          thread.Priority = ThreadPriority.Lowest;
          thread.Start();
        }
        catch (Exception ex)
        {
          if (log != null)
          {
            log.Write(5, LogEntry.CoreClientLog, "Warning: Perform SA fail, " + StringUtil.FormatStackTrace(ex), new object[0]);
          }
        }
      }

      private NetworkSettings getNetworkSettings()
      {
        // Fixed values of a 30-second timeout and 1 retry limit how long a mode 1 send can block.
        NetworkSettings settings = new NetworkSettings();
        settings.BaseUrl = anatsticUri;
        settings.TimeoutSeconds = 30;
        settings.Retries = 1;

        // Each option is read in its own try block, so one failing lookup does not stop the rest;
        // a failed read leaves that string null.
        try { settings.ProxyAutoDetect = database.GetConnectionOption("ProxyAutoDetect"); } catch (Exception) { }
        try { settings.ProxyServer = database.GetConnectionOption("ProxyServer"); } catch (Exception) { }
        // -1 is passed to StringUtil.ToInt as the fallback for the port.
        try { settings.ProxyPort = StringUtil.ToInt(database.GetConnectionOption("ProxyPort"), -1); } catch (Exception) { }
        try { settings.ProxyAuthScheme = database.GetConnectionOption("ProxyAuthScheme"); } catch (Exception) { }
        try { settings.ProxyUser = database.GetConnectionOption("ProxyUser"); } catch (Exception) { }
        try { settings.ProxyPassword = database.GetConnectionOption("ProxyPassword"); } catch (Exception) { }
        try { settings.ProxySslType = database.GetConnectionOption("ProxySSLType"); } catch (Exception) { }
        try { settings.ProxyExceptions = database.GetConnectionOption("ProxyExceptions"); } catch (Exception) { }
        try { settings.FirewallServer = database.GetConnectionOption("FirewallServer"); } catch (Exception) { }
        try { settings.FirewallPort = StringUtil.ToInt(database.GetConnectionOption("FirewallPort"), -1); } catch (Exception) { }
        try { settings.FirewallUser = database.GetConnectionOption("FirewallUser"); } catch (Exception) { }
        try { settings.FirewallPassword = database.GetConnectionOption("FirewallPassword"); } catch (Exception) { }
        try { settings.FirewallType = database.GetConnectionOption("FirewallType"); } catch (Exception) { }

        return settings;
      }

      private string getTrackQuery()
      {

        // The order of these Add calls sets each field's tag in EncodeFields, from 0 for Timestamp
        // to 16 for CountFour. Reordering them changes the tag each value is sent under.
        RecordList2<string> track = new RecordList2<string>();
        track.Add(trackData.Timestamp);
        track.Add(trackData.NodeId);
        track.Add(trackData.ProductName);
        track.Add(trackData.RuntimeKey);
        track.Add(trackData.OemKey);
        track.Add(trackData.Channel);
        track.Add(trackData.Licensed);
        track.Add(trackData.Edition);
        track.Add(trackData.AssemblyInfo);
        track.Add(trackData.Source);
        track.Add(trackData.ProcessName);
        track.Add(trackData.Tags);
        track.Add("" + trackData.ProcessorCount);
        track.Add("" + trackData.CountOne);
        track.Add("" + trackData.CountTwo);
        track.Add("" + trackData.CountThree);
        track.Add("" + trackData.CountFour);

        // Each stage runs only if the one before it produced bytes, and an exception leaves that
        // stage's result null, so the method returns "" instead of throwing.
        byte[] encoded = null;
        try
        {
          encoded = EncodeFields(track);
        }
        catch (Exception)
        {
        }

        byte[] encrypted = null;
        if (encoded != null)
        {
          try
          {
            encrypted = new XteaCipher(CIPHER_KEY).Encrypt(encoded);
          }
          catch (Exception)
          {
          }
        }

        byte[] message = null;
        if (encrypted != null)
        {
          try
          {
            // Layout: one version byte, then the ciphertext, whose first four bytes are the
            // plaintext length written by Encrypt.
            message = new byte[1 + encrypted.Length];
            message[0] = NORMAL_VERSION; //version
            Clock.ArrayCopy(encrypted, 0, message, 1, encrypted.Length);
          }
          catch (Exception)
          {
          }
        }

        string query = "";
        if (message != null)
        {
          try
          {
            query = StringUtil.ToBase64(message);
          }
          catch (Exception)
          {
          }
        }
        return query;
      }

      public byte[] EncodeFields(RecordList2<string> values)
      {
        // Each non-null value becomes a tag byte (its index), a length from EncodeLength and its
        // UTF-8 bytes. Null values are skipped but still use up their index, so each tag stays
        // tied to its position. Example: "ab" at index 2 gives 02 02 61 62.
        ByteBuilder buffer = new ByteBuilder();
        int lengthType = 0;
        int strValuesLength = values.Length();
        while (lengthType < strValuesLength)
        {
          string strValue = values.GetAt(lengthType);
          if (strValue != null)
          {
            byte[] bVal = StringUtil.GetBytes(strValue, "utf-8");
            // The cast keeps only the low 8 bits of the index; the list built in getTrackQuery has
            // 17 values, so tags run from 0 to 16.
            buffer.AppendByte((byte)lengthType);
            buffer.Append(EncodeLength(bVal.Length));
            buffer.Append(bVal);
          }
          lengthType++;
        }
        return buffer.ToArray();
      }

      public byte[] EncodeLength(long length)
      {
        byte[] output;
        // Lengths below 0xFB fit in one byte. Larger ones get a marker byte and then the length in
        // little-endian order; for example, 300 gives FC 2C 01.
        if (length < 0XFB)
        {
          output = new byte[1];
          output[0] = (byte)(length & 0xff);
        }
        else if (length < 0XFFFF)
        {

          // Covers 0xFB up to 0xFFFE; a length of exactly 0xFFFF falls through to the four-byte
          // form below.
          output = new byte[3];
          output[0] = (byte)0XFC;
          output[1] = (byte)(length & 0xff);
          output[2] = (byte)((length >> 8) & 0xff);
        }
        else if (length < 0XFFFFFF)
        {

          // Marker 0xFD and three bytes, for lengths from 0xFFFF up to 0xFFFFFE.
          output = new byte[4];
          output[0] = (byte)0XFD;
          output[1] = (byte)(length & 0xff);
          output[2] = (byte)((length >> 8) & 0xff);
          output[3] = (byte)((length >> 16) & 0xff);
        }
        else
        {

          // Marker 0xFE and all eight bytes of the long, for any larger length.
          output = new byte[9];
          output[0] = (byte)0XFE;
          output[1] = (byte)(length & 0xff);
          output[2] = (byte)((length >> 8) & 0xff);
          output[3] = (byte)((length >> 16) & 0xff);
          output[4] = (byte)((length >> 24) & 0xff);
          output[5] = (byte)((length >> 32) & 0xff);
          output[6] = (byte)((length >> 40) & 0xff);
          output[7] = (byte)((length >> 48) & 0xff);
          output[8] = (byte)((length >> 56) & 0xff);
        }
        return output;
      }

      /// <summary>
      /// Appended to the base URL in SendCheck, ahead of the sid query parameter.
      /// </summary>
      private static readonly string TrackOverGETEndpoint = "/check";
    }

    /// <summary>
    /// Plain holder that getNetworkSettings fills for one send; strings stay null and ports 0
    /// unless set there.
    /// </summary>
    internal sealed class NetworkSettings
    {
      public string BaseUrl;
      public int Retries;
      public int TimeoutSeconds;
      public string ProxyAutoDetect;
      public string ProxyServer;
      public int ProxyPort;
      public string ProxyAuthScheme;
      public string ProxyUser;
      public string ProxyPassword;
      public string ProxySslType;
      public string ProxyExceptions;
      public string FirewallServer;
      public int FirewallPort;
      public string FirewallUser;
      public string FirewallPassword;
      public string FirewallType;
    }

    /// <summary>
    /// The fields of one report. getTrackQuery fixes their wire order and tags, not the order
    /// declared here.
    /// </summary>
    internal sealed class CheckInfo
    {
      public string Timestamp;
      public string NodeId;
      public string ProductName;
      public string RuntimeKey;
      public string OemKey;
      public string Channel;
      public string Licensed;
      public string Edition;
      public string AssemblyInfo;
      public string Source;
      public string ProcessName;
      public string Tags;
      public int ProcessorCount;
      public long CountOne;
      public long CountTwo;
      public long CountThree;
      public long CountFour;

      /// <summary>
      /// All seventeen fields are copied one by one; string references are shared, since .NET
      /// strings are immutable.
      /// </summary>
      public CheckInfo Clone()
      {
        CheckInfo trackData = new CheckInfo();
        trackData.Timestamp = Timestamp;
        trackData.NodeId = NodeId;
        trackData.ProductName = ProductName;
        trackData.RuntimeKey = this.RuntimeKey;
        trackData.OemKey = this.OemKey;
        trackData.Channel = Channel;
        trackData.Licensed = this.Licensed;
        trackData.Edition = this.Edition;
        trackData.AssemblyInfo = AssemblyInfo;
        trackData.Source = Source;
        trackData.ProcessName = this.ProcessName;
        trackData.Tags = Tags;
        trackData.ProcessorCount = ProcessorCount;
        trackData.CountOne = CountOne;
        trackData.CountTwo = this.CountTwo;
        trackData.CountThree = CountThree;
        trackData.CountFour = CountFour;
        CheckInfo ret = trackData;
        return ret;
      }
    }

    /// <summary>
    /// Block cipher used by getTrackQuery. The constructor derives four 32-bit key words; Encrypt
    /// packs the bytes into big-endian words, runs each pair of words through 32 rounds and unpacks
    /// the words back into bytes.
    /// </summary>
    internal sealed class XteaCipher
    {
      private uint[] key;

      public XteaCipher(string keyText)
      {
        // The key text is UTF-8 encoded and copied into 16 bytes, cut off if longer and padded
        // with zero bytes if shorter.
        byte[] keyBytes = new byte[16];
        try
        {
          byte[] source = StringUtil.GetBytes(keyText, "utf-8");
          Clock.ArrayCopy(source, 0, keyBytes, 0, source.Length < 16 ? source.Length : 16);
        }
        catch (Exception)
        {
        }
        key = new uint[4];
        int offset = 0;
        for (int i = 0; i < 4; i++)
        {
          // Each key word takes four bytes in little-endian order, unlike the big-endian packing
          // of the data in PackBytes.
          key[i] = (uint)keyBytes[offset] | ((uint)keyBytes[offset + 1] << 8) | ((uint)keyBytes[offset + 2] << 16) | ((uint)keyBytes[offset + 3] << 24);
          offset += 4;
        }
      }

      public byte[] Encrypt(byte[] data)
      {
        // Null or empty input gives an empty array, which getTrackQuery still prefixes with the
        // version byte.
        if (data == null || data.Length < 1)
        {
          return new byte[0];
        }
        // The data length is rounded up to whole 8-byte blocks of two words each, plus one leading
        // word for the length. Example: 10 bytes need 2 blocks, so 4 words plus 1, and the output
        // is 20 bytes.
        int wordCount = (data.Length / 8 + (data.Length % 8 == 0 ? 0 : 1)) * 2;
        uint[] words = new uint[wordCount + 1];
        // EncipherBlocks starts at index 1, so this length word is not enciphered: the first four
        // output bytes carry the plaintext length in the clear, most significant byte first, and
        // padding bytes are zero.
        words[0] = (uint)data.Length;
        byte[] output = new byte[(wordCount + 1) * 4];
        PackBytes(data, 0, words, 1);
        EncipherBlocks(words, 1, key);
        UnpackWords(words, 0, output, 0);
        return output;
      }

      private void EncipherBlocks(uint[] words, int start, uint[] k)
      {
        uint delta = 0x9E3779B9;
        // Steps two words at a time from start; because the word count after the length word is
        // even, index + 1 always stays in range.
        for (int index = start; index < words.Length; index += 2)
        {
          uint v0 = words[index];
          uint v1 = words[index + 1];
          uint sum = 0;
          // Each pair goes through 32 rounds, with sum growing by delta every round; the uint
          // arithmetic wraps modulo 2^32 in C#'s default unchecked context.
          for (int round = 0; round < 32; round++)
          {
            sum += delta;
            v0 += (((v1 << 4) + k[0]) ^ v1) + (sum ^ (v1 >> 5)) + k[1];
            v1 += (((v0 << 4) + k[2]) ^ v0) + (sum ^ (v0 >> 5)) + k[3];
          }
          words[index] = v0;
          words[index + 1] = v1;
        }
      }

      private void PackBytes(byte[] source, int sourceOffset, uint[] words, int wordOffset)
      {
        // Bytes fill each word from the most significant end, so byte 0 goes to bits 24 to 31 and
        // byte 3 to bits 0 to 7. A word is zeroed just before filling starts, and words past the
        // data stay zero from array creation, which gives the padding.
        int shift = 24;
        words[wordOffset] = 0;
        int word = wordOffset;
        for (int i = sourceOffset; i < source.Length; i++)
        {
          words[word] |= (uint)source[i] << shift;
          if (shift == 0)
          {
            word++;
            shift = 24;
            if (word < words.Length)
            {
              words[word] = 0;
            }
          }
          else
          {
            shift -= 8;
          }
        }
      }

      private void UnpackWords(uint[] words, int wordOffset, byte[] output, int outputOffset)
      {
        // Reverses the packing, writing each word's bytes most significant first until output is
        // full, so output must hold four bytes per word read from wordOffset.
        int byteIndex = 0;
        int word = wordOffset;
        for (int i = outputOffset; i < output.Length; i++)
        {
          output[i] = (byte)((words[word] >> (24 - 8 * byteIndex)) & 0xFF);
          byteIndex++;
          if (byteIndex == 4)
          {
            byteIndex = 0;
            word++;
          }
        }
      }
    }

    /// <summary>
    /// Collects an HTTP response body for tryGetAccountId. OnProgress opens a fresh BodyStream,
    /// OnData appends to it and OnStep copies it into Data; RecordMessage keeps the first error
    /// message, and the remaining interface members do nothing.
    /// </summary>
    internal sealed class ResponseBuffer : IResponseListener, IEventWriter
    {
      public Exception Error;
      public byte[] Data;
      private BodyStream body;

      public void OnProgress(int code)
      {
        body = new BodyStream();
      }

      public void OnData(int code, long position, int length, byte[] data)
      {
        // Data that arrives while no body is open is dropped.
        if (body != null)
        {
          try
          {
            body.Write(data);
          }
          catch (System.IO.IOException ex)
          {
            // Only the first error is kept, so a later failure does not hide the original cause.
            if (Error == null)
            {
              Error = ex;
            }
          }
        }
      }

      public void OnStep(int code)
      {
        // Data receives the whole body as one array. body is then set to null, so later OnData
        // calls are ignored until OnProgress opens a new stream.
        Data = body.ToArray();
        try
        {
          body.Close();
        }
        catch (System.IO.IOException)
        {
        }
        body = null;
      }

      public void RecordMessage(int code, string message)
      {
        // A message turns into an Exception only when no error has been recorded yet.
        if (Error == null)
        {
          Error = new Exception(message);
        }
      }

      public void WriteNumbered(int code, string text)
      {
      }

      public void WriteText(string name, int code, string text)
      {
      }

      public void SendHeader(int code, string header)
      {
      }

      public void OnStatusUpdate(string name, string value)
      {
      }

      public void WriteTriple(int code, string first, string second)
      {
      }

      public void SetFlags(string name, bool[] flags)
      {
      }

      public void WriteHeader(string first, string second, string third, string fourth, string fifth, bool flag)
      {
      }

      public void HandleSslData(byte[] data, string first, string second, string third, bool[] flags)
      {
      }

      public void LogConnectionMessage(string message)
      {
      }

      public void WriteEncoded(string name, int code, string text)
      {
      }
    }

    /// <summary>
    /// Turns JSON parser callbacks into name/value pairs in Values, with lowercase keys; the first
    /// coded error becomes Error, and tryGetAccountId checks it after Parse.
    /// </summary>
    internal sealed class MetadataResponseParser : IErrorSink2
    {
      public Exception Error;
      public ConnectionProperties<string, string> Values;
      private string currentKey;

      public void Reset()
      {
        // Values stays null until this runs, and LogInfo and LogDebug store nothing while it is
        // null.
        this.Values = new ConnectionProperties<string, string>();
      }

      public void LogInfo(string name)
      {
        if (this.Values != null)
        {
          // Keys are lowercased, so a lookup matches regardless of case as long as the lookup key
          // is lowercased too.
          currentKey = name.ToLower();
        }
      }

      public void LogDebug(string value)
      {
        if (this.Values != null && currentKey != null)
        {
          // A value is stored under the last name seen; LogWarning clears that name, so nothing is
          // stored until a new name arrives.
          this.Values.Set(currentKey, value);
        }
      }

      public void LogWarning(string name)
      {
        currentKey = null;
      }

      public void LogCoded(int code, string message)
      {
        // The first error wins; later messages are ignored.
        if (Error == null)
        {
          Error = new Exception(message);
        }
      }

      public void Commit()
      {
      }

      public void LogError(string text)
      {
      }

      public void LogTrace(string text)
      {
      }
    }
  }

}
