/*
 * Builds or reuses a client for a connection, configures it from m2 and connects it, then receives
 * the client's events. Connect first looks in the connection's cache under a key built from the
 * connection id. If no connected client is found there, it creates a new one. It then applies
 * logging, encoding, endian, connection-type, timeout, firewall, proxy, logon, secure-network and
 * server settings. Connect must run first: it sets myOb and myConnection, which SetFirewall,
 * SetProxy and the cache helpers use. OnError stores the last error for callers to report. The
 * structure and record events are passed to virtual hooks that do nothing here and that subclasses
 * can override.
 */
using System;

using evdefen.merge;

namespace evdefen.merge {
  class EvdeFenODBCmSAPERPConnectionBase: PxC, SapConnectionOwner, SapClientEvents {
    protected internal ConnectionContext myConnection;
    protected internal SapClient myOb = null;
    /// <summary>
    /// Set by OnError and cleared at the start of each Connect, so together with the number and
    /// message below it only reflects errors raised since the latest connect.
    /// </summary>
    protected internal bool m_bFreezeError = false;
    protected internal int m_freezeErrorNum = 0;
    protected internal string m_freezeErrorMessage = "";
    protected internal string strLogFilename = "";
    protected internal string strConnectionId = "";
    /// <summary>
    /// OnLog writes only when a log file name is set and this is 2 or more, so the default of 1
    /// logs nothing.
    /// </summary>
    protected internal int m_nVerbosity = 1;
    /// <summary>
    /// Connect assigns this only when the charset guard passes, so a value from an earlier Connect
    /// on the same instance is kept otherwise.
    /// </summary>
    protected internal string strCharacterSet = "";

    /// <summary>
    /// Each setting overwrites its field only when its guard passes, so earlier values survive when
    /// a key is absent.
    /// </summary>
    protected internal void ReadLogSettings(evdefen.merge.PiJ m2) {
      if (!LTk.Uz(m2.sz("logfile"))) {
        strLogFilename = m2.sz("logfile");
      }
      if (!LTk.Uz(m2.sz("verbosity"))) {
        m_nVerbosity = LTk.UM(m2.sz("verbosity"));
      }
    }// ReadLogSettings()

    protected internal SapClient Connect(evdefen.merge.PiJ m2) {
      myConnection = (ConnectionContext)m2.Rl("connection");
      m_bFreezeError = false;
      string transactionId = m2.sz("transaction_id");

      // Reuse the client cached on the connection when it is still connected.
      myOb = GetCachedClient(myConnection);
      // A reused client has its event sink pointed at this instance so its events reach these
      // handlers; the transaction id is applied only to a newly created client.
      if (myOb != null && myOb.IsConnected()) {
        myOb.SetIdle(false);
        myOb.SetEventSink(this);
      } else {
        myOb = new SapClient(this, new object());
        myOb.SetIdle(false);
        if (!LTk.Uz(transactionId)) {
          myOb.SetTransactionId(transactionId);
        }
      }
      strConnectionId = myConnection.GetId();
      // Must run before the logging block, which tests strLogFilename.
      ReadLogSettings(m2);

      // Logging
      bool logSapData = LTk.UB(m2.sz("LogSapData"), true);
      if (!LTk.Uz(strLogFilename)) {
        if (logSapData) {
          myOb.Config("LogPerformanceData=true");
          // Raw data logging needs a log file, LogSapData and a verbosity check above 2, so
          // verbosity 3 enables it and 2 does not.
          if (!LTk.Uz(m2.sz("verbosity")) && LTk.Ud(m2.sz("verbosity"), 1) > 2) {
            myOb.Config("LogRawData=True");
          }
        }
      }
      // Unlike the two settings above, this one does not require a log file.
      if (logSapData) {
        myOb.Config("LogStructureParse=True");
      }

      string recordToFile = m2.sz("RecordToFile");
      if (!LTk.Uz(recordToFile)) {
        myOb.Config("RecordToFile=\"" + recordToFile + "\"");
      }

      if (!LTk.Uz(m2.sz("charset"))) {
        strCharacterSet = m2.sz("charset");
      }

      // Matched case-insensitively; any value other than little or big sets no IntType here.
      if (!LTk.Uz(m2.sz("EndianType"))) {
        if (m2.sz("EndianType").ToLower().Equals("little")) {
          myOb.Config("IntType=0");
        } else if (m2.sz("EndianType").ToLower().Equals("big")) {
          myOb.Config("IntType=1");
        }
      }

      // The info object is attached now and filled by the steps below, including the later server
      // choice.
      SapConnectionInfo info = new SapConnectionInfo();
      myOb.SetConnection(info);

      if (!LTk.Uz(m2.sz("Language"))) {
        info.SetLanguage(m2.sz("Language"));
      }

      // Connection type
      bool useUnicode = true;
      if (!LTk.Uz(m2.sz("ConnectionType"))) {
        // Upper-cased, so "classic_unicode" and "Classic_Unicode" both match; an unrecognised
        // value throws with the accepted list.
        string connectionType = m2.sz("ConnectionType").ToUpper();
        if (connectionType.Equals("NETWEAVER")) {
          info.SetConnectionType(0);
        } else if (connectionType.Equals("CLASSIC")) {
          info.SetConnectionType(1);
          // Only CLASSIC turns Unicode off by default; UseUnicodeRFC below can still override this
          // in either direction, e.g. Classic with UseUnicodeRFC unset ends in
          // NonUnicodeMode=True.
          useUnicode = false;
        } else if (connectionType.Equals("CLASSIC_UNICODE")) {
          info.SetConnectionType(2);
        } else if (connectionType.Equals("SOAP")) {
          info.SetConnectionType(3);
        } else if (connectionType.Equals("JCO")) {
          info.SetConnectionType(4);
        } else {
          throw new EvdeFenOdbcException("Client Base",
            "The connection type {0} is invalid. Valid values are Netweaver, Classic, Classic_Unicode, Soap, or Jco",
            m2.sz("ConnectionType")
          );
        }
      }

      if (!LTk.Uz(m2.sz("timeout"))) {
        myOb.Config(LTk.T(m2, "timeout", "sapops"));
      }

      if (!LTk.Uz(m2.sz("UseUnicodeRFC"))) {
        useUnicode = LTk.UB(m2.sz("UseUnicodeRFC"), useUnicode);
      }
      if (!useUnicode) {
        myOb.Config("NonUnicodeMode=True");
      }

      // Firewall and proxy are configured before logon and before any Connect call below.
      SetFirewall(m2);
      SetProxy(m2);

      // Additional configuration settings
      if (m2.su("internalconfig") > 0) {
        // Each internalconfig entry, index 0 up to the count, is passed to Config as a raw string
        // after the named settings above.
        int nConfigCount = m2.Qn().RB("internalconfig");
        for (int i = 0; i < nConfigCount; i++) {
          myOb.Config(m2.dF("internalconfig", i));
        }
      }

      // Logon
      info.SetClient(m2.sz("Client"));
      // With a certificate, user and password are not set at all.
      if (!LTk.Uz(m2.sz("X509Certificate"))) {
        myOb.Config("X509Cert=" + m2.sz("X509Certificate"));
      } else {
        info.SetUser(m2.sz("User"));
        info.SetPassword(m2.sz("Password"));
      }
      info.SetSystemNumber(LTk.Ud(m2.sz("SystemNumber"), 0));

      if (!LTk.Uz(m2.sz("GatewayHost"))) {
        info.SetGatewayHost(m2.sz("GatewayHost"));
      }
      if (!LTk.Uz(m2.sz("GatewayService"))) {
        info.SetGatewayService(m2.sz("GatewayService"));
      }

      // Secure network communication
      bool sncMode = false;
      if (!LTk.Uz(m2.sz("SNCMode"))) {
        sncMode = LTk.UB(m2.sz("SNCMode"), false);
      }
      if (sncMode) {
        myOb.Config("SncMode=\"" + sncMode + "\"");
        if (!LTk.Uz(m2.sz("SNCName"))) {
          myOb.Config("SncName=\"" + m2.sz("SNCName") + "\"");
        }
        if (!LTk.Uz(m2.sz("SNCQOP"))) {
          myOb.Config("SncQop=\"" + m2.sz("SNCQOP") + "\"");
        }
        if (!LTk.Uz(m2.sz("SNCPartnerName"))) {
          myOb.Config("SncPartnerName=\"" + m2.sz("SNCPartnerName") + "\"");
        }
        if (!LTk.Uz(m2.sz("SNCLibPath"))) {
          myOb.Config("SncLibPath=\"" + m2.sz("SNCLibPath") + "\"");
        }
      }

      // Server
      if (!LTk.Uz(m2.sz("RFCUrl"))) {
        info.SetRFCUrl(m2.sz("RFCUrl"));
        info.SetConnectionType(3);
      } else if (!LTk.Uz(m2.sz("Host"))) {
        info.SetHost(m2.sz("Host"));
        try {
          myOb.Connect();
        } catch (Exception x) {
          // The failure is rethrown as EvdeFenSqlException carrying only the message text, with
          // the IntType hint replaced by one that names the EndianType property.
          string message = LTk.iA(x);
          if (message.Contains("please set the IntType config manually")) {
            message = "Unable to determine the EndianType for the server. Please set the EndianType connection property manaully.";
          }
          throw new EvdeFenSqlException(message);
        }
      } else if (!LTk.Uz(m2.sz("MessageServer"))) {
        myOb.Config("MessageServer=\"" + m2.sz("MessageServer") + "\"");
        if (!LTk.Uz(m2.sz("MessageServerService"))) {
          myOb.Config("MessageServerService=\"" + m2.sz("MessageServerService") + "\"");
        }
        string systemId = m2.sz("SystemId");
        if (!LTk.Uz(systemId)) {
          myOb.Config("SystemID=\"" + systemId + "\"");
        }
        string group = m2.sz("Group");
        if (!LTk.Uz(group)) {
          myOb.Config("Group=\"" + group + "\"");
        }
        try {
          myOb.Connect();
        } catch (Exception x) {
          string message = LTk.iA(x);
          if (message.Contains("please set the IntType config manually")) {
            message = "Unable to determine the EndianType for the server. Please set the EndianType connection property manaully.";
          }
          throw new EvdeFenSqlException(message);
        }
      } else if (!LTk.Uz(m2.sz("Destination"))) {
        info.SetDestination(m2.sz("Destination"));
        try {
          myOb.Connect();
        } catch (Exception x) {
          string message = LTk.iA(x);
          if (message.Contains("please set the IntType config manually")) {
            message = "Unable to determine the EndianType for the server. Please set the EndianType connection property manaully.";
          }
          throw new EvdeFenSqlException(message);
        }
      } else {
        // Reached when none of the four server settings passes its guard.
        throw new EvdeFenOdbcException("Client Base", "The Host, MessageServer, or RFCURL must be specified.");
      }

      // The same client stays in myOb for the subclass and the event handlers.
      return myOb;
    }// Connect()

    /// <summary>
    /// proxy_auto takes precedence: when it is on, proxy_server and the rest are ignored.
    /// </summary>
    protected internal void SetProxy(evdefen.merge.PiJ m2) {
      bool proxyAuto = LTk.UB(m2.sz("proxy_auto"), false);
      string authScheme;

      if (proxyAuto) {
        myOb.Config("RaiseProxyReadErrors=false");
        myOb.Config("ProxyAutoDetect=True");
      } else if (!LTk.Uz(m2.sz("proxy_server"))) {
        authScheme = m2.sz("");
        if (!LTk.Uz(authScheme)) {
          // The scheme names map case-insensitively to 0 through 4, and an unknown name sets no
          // scheme.
          if (authScheme.ToLower().Equals("basic")) {
            myOb.Config("ProxyAuthScheme=0");
          } else if (authScheme.ToLower().Equals("digest")) {
            myOb.Config("ProxyAuthScheme=1");
          } else if (authScheme.ToLower().Equals("proprietary")) {
            myOb.Config("ProxyAuthScheme=2");
          } else if (authScheme.ToLower().Equals("none")) {
            myOb.Config("ProxyAuthScheme=3");
          } else if (authScheme.ToLower().Equals("ntlm")) {
            myOb.Config("ProxyAuthScheme=4");
          }
        }
        // Server and port are always passed once proxy_server is set, even when proxy_port is
        // empty.
        myOb.Config("ProxyServer=" + m2.sz("proxy_server"));
        myOb.Config("ProxyPort=" + m2.sz("proxy_port"));
        // The password is sent only together with a user.
        if (!LTk.Uz(m2.sz("proxy_user"))) {
          myOb.Config("ProxyUser=" + m2.sz("proxy_user"));
          myOb.Config("ProxyPassword=" + m2.sz("proxy_password"));
        }
        if (!LTk.Uz(m2.sz("proxy_authtoken"))) {
          myOb.Config("ProxyAuthorization=" + m2.sz("proxy_authtoken"));
        }
      }
    }// SetProxy()

    /// <summary>
    /// Requires myOb from Connect; everything is skipped unless firewall_server is set, and an
    /// unknown firewall_type leaves FirewallType unset.
    /// </summary>
    protected internal void SetFirewall(evdefen.merge.PiJ m2) {
      string firewallType;

      if (!LTk.Uz(m2.sz("firewall_server"))) {
        firewallType = m2.sz("firewall_type");
        if (!LTk.Uz(firewallType)) {
          if (firewallType.ToLower().Equals("none")) {
            myOb.Config("FirewallType=0");
          } else if (firewallType.ToLower().Equals("tunnel")) {
            myOb.Config("FirewallType=1");
          } else if (firewallType.ToLower().Equals("socks4")) {
            myOb.Config("FirewallType=2");
          } else if (firewallType.ToLower().Equals("socks5")) {
            myOb.Config("FirewallType=3");
          }
        }
        myOb.Config("FirewallHost=" + m2.sz("firewall_server"));
        myOb.Config("FirewallPort=" + m2.sz("firewall_port"));
        if (!LTk.Uz(m2.sz("firewall_user"))) {
          myOb.Config("FirewallUser=" + m2.sz("firewall_user"));
          myOb.Config("FirewallPassword=" + m2.sz("firewall_password"));
        }
      }
    }// SetFirewall()

    /// <summary>
    /// Does not throw; it records only the latest error, overwriting any earlier one.
    /// </summary>
    public void OnError(int errorNum, string errorMessage) {
      m_bFreezeError = true;
      m_freezeErrorNum = errorNum;
      m_freezeErrorMessage = errorMessage;
    }// OnError()

    /// <summary>
    /// Each line is prefixed with the connection id set in Connect and written at level 2.
    /// </summary>
    public void OnLog(string message) {
      if (strLogFilename != null && strLogFilename.Length > 0 && m_nVerbosity >= 2) {
        Diag.S(strLogFilename).W(2, "[Connection: " + strConnectionId + "] " + message);
      }
    }// OnLog()

    /// <summary>
    /// Forwards to a hook that subclasses override; the base does nothing.
    /// </summary>
    public void OnStructureEnd(string tag, byte[] byteData) {
      this.structureEndCallback(tag, byteData);
    }

    /// <summary>
    /// The certificate is neither checked nor accepted here; the accept array is left as passed.
    /// </summary>
    public void OnSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
    }

    public void OnStatus(string message) {
    }

    /// <summary>
    /// Index and count are dropped; only tag and data reach the hook.
    /// </summary>
    public void OnRecordBundle(string tag, int index, int count, byte[] byteData) {
      this.recordBundleCallback(tag, byteData);
    }

    public void OnStructure(string tag, string structureName, int index, int count, byte[] byteData) {
      structureCallback(tag, structureName, byteData);
    }

    protected internal virtual void structureCallback(string tag, string structureName, byte[] byteData) {
    }

    protected internal virtual void recordBundleCallback(string tag, byte[] byteData) {
    }

    protected internal virtual void structureEndCallback(string tag, byte[] byteData) {
    }

    /// <summary>
    /// With connection id "42" the key is CLIENT_KEY + "_42"; a null connection gives the bare
    /// CLIENT_KEY.
    /// </summary>
    protected internal string GetClientKey(ConnectionContext connection) {
      string key;
      if (connection != null) {
        key = SAPConstants.CLIENT_KEY + "_" + connection.GetId();
      } else {
        key = SAPConstants.CLIENT_KEY;
      }
      return key;
    }// GetClientKey()

    /// <summary>
    /// Unlike GetCachedClient, this tolerates a null connection and returns false.
    /// </summary>
    protected internal bool IsClientCached(ConnectionContext connection) {
      if (connection != null) {
        ObjectCache cache = connection.GetCache();
        string key = GetClientKey(connection);
        if (cache != null && cache.Get(key) != null) {
          return true;
        }
      }
      return false;
    }// IsClientCached()

    private SapClient GetCachedClient(ConnectionContext connection) {
      ObjectCache cache = connection.GetCache();
      SapClientHolder holder = null;
      if (cache != null) {
        // Whatever is stored under the key must be a SapClientHolder or the cast throws.
        holder = (SapClientHolder)cache.Get(GetClientKey(connection));
      }
      if (holder != null) {
        return holder.GetClient();
      }
      return null;
    }// GetCachedClient()
  }// class EvdeFenODBCmSAPERPConnectionBase
}
